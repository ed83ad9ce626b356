/*
 * Defines stage milestones, each reached when the stage computed from the current wave hits its
 * stage value. Before any reset, progress runs from the previous milestone's stage; after a reset
 * it runs from 0. postLoad links each milestone to its predecessor. Claiming pays out, saves the
 * finished flag and has the group raise the next claimable milestone.
 */
using UnityEngine;

namespace IdleDefense
{
	using ralderix;

	[System.Serializable]
	public class MilestoneDataParse 	{
		public int id;
		public int stage;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;
	}

	public class MilestoneData : ObjectiveData{

		public int stage;
		public MilestoneData previous;

		private int mFromStage;

		public MilestoneData(int pId) : base (pId){
			// Each milestone listens for stage changes only to tell its own subscribers to
			// refresh.
			RGame.getInstance ().getEventDispatcher ().addListener<StageChangeEvent> ((e) => {
				if (this == null) {
					return;
				}
				if (onProgressChanged != null) {
					onProgressChanged ();
				}
			});
		}

		public static MilestoneData create (MilestoneDataParse fromData){
			return new MilestoneData (fromData.id) {
				stage = fromData.stage,
				rewardType = fromData.rewardType,
				rewardAmount = fromData.rewardAmount,
				rewardId = fromData.rewardId
			};
		}

		/// <summary>
		/// previous is the milestone with the highest stage below this one, and mFromStage stays 0
		/// when there is none.
		/// </summary>
		public override void postLoad ()
		{
			base.postLoad ();
			var goupObj = GameData.getInstance ().getObjectiveGroup ();
			previous = goupObj.getPreviousMilestone (stage);
			mFromStage = 0;
			if (previous != null) {
				mFromStage = previous.stage;
			}
		}


		public override string getName(){
			return string.Format("Reach stage {0}",stage);
		}

		public override string getDescription(){
			return string.Empty;
		}

		/// <summary>
		/// Take stage 20 with a previous milestone at 10: stage 15 gives 5/10 = 0.5, and stage 8 is
		/// clamped to 0. After a reset, stage 15 gives 15/20.
		/// </summary>
		public override float getCurrentProgress(){
			var currentStage = GetLastestStage ();
			if (!haveReset ()) {
				var target = stage - mFromStage;
				var current = currentStage - mFromStage > target ? target : currentStage - mFromStage;
				return (float)(current > 0 ? current : 0) / (float)target;
			} else {
				return (float)currentStage / (float)stage;
			}
		}

		public override string getCurrentProgressText(){
			if (!shouldDisplay ()) {
				return string.Empty;
			}
			var currentStage = GetLastestStage ();
			if (!haveReset ()) {
				var target = stage - mFromStage;
				var current = currentStage - mFromStage > target ? target : currentStage - mFromStage;
				current = current > 0 ? current : 0;
				// Integer division gives whole percents, so 5 of 10 shows 50%.
				return ((current*100)/target).ToString () + "%";
			} else {
				return ((currentStage*100)/stage).ToString () + "%";
			}
		}

		private int GetLastestStage(){
			var currentStage = getCurrentStage ();
			if (currentStage > stage) {
				return stage;
			}
			return currentStage;
		}

		private int getCurrentStage(){
			var currentWave = GameData.getInstance ().getGamePlayGroup ().getCurrentWave ();
			var result = LogicGeneral.calcStage (currentWave);
			return result;
		}

		/// <summary>
		/// claim and claimFromPopup differ only in the fourth argument to collectRewards. The
		/// finished flag is saved before checkClaimableMilestone so that scan skips this milestone.
		/// </summary>
		public override void claim(){
			if (isFinished ()) {
				return;
			}
			LogicGeneral.collectRewards (rewardType, getRewardAmount (), rewardId,true, null,true);
			mFinished.setValue (true);
			mFinished.save ();
			var goupObj = GameData.getInstance ().getObjectiveGroup ();
			var nextMilestone = goupObj.getMileStoneById (getId () + 1);
			goupObj.checkClaimableMilestone ();
			if (nextMilestone != null) {
				nextMilestone.raiseEvent ();
			}

			GameData.getInstance ().getObjectiveGroup ().checkClaimableObjective ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}

		}

		public void claimFromPopup(){
			if (isFinished()) {
				return;
			}
			LogicGeneral.collectRewards (rewardType, getRewardAmount (), rewardId,false,null,true);
			mFinished.setValue (true);
			mFinished.save ();
			var goupObj = GameData.getInstance ().getObjectiveGroup ();
			var nextMilestone = goupObj.getMileStoneById (getId () + 1);
			goupObj.checkClaimableMilestone ();
			if (nextMilestone != null) {
				nextMilestone.raiseEvent ();
			}
			GameData.getInstance ().getObjectiveGroup ().checkClaimableObjective ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		/// <summary>
		/// Shown when there is no predecessor, the current stage has passed the predecessor's, or
		/// the predecessor has been claimed.
		/// </summary>
		internal override bool shouldDisplay(){
			return previous == null || getCurrentStage() > previous.stage || previous.isFinished ();
		}

		internal bool haveReset(){
			return GameData.getInstance ().getGamePlayGroup ().getResetTimes () > 0;
		}
	}
}
