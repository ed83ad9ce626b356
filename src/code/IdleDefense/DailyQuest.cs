/*
 * Defines daily quests and their JSON record. Each quest has a saved counter measured against a
 * fixed count, and the counter is cleared each new day. Claiming any quest other than quest 6
 * recounts the finished quests and stores that number as quest 6's progress.
 */
using UnityEngine;

namespace IdleDefense
{
	using ralderix;

	[System.Serializable]
	public class DailyQuestDataParse {
		public int id;
		public string name;
		public string description;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;
		public int count;
	}

	/// <summary>
	/// Daily quest.
	/// </summary>
	public class DailyQuestData : ObjectiveData
	{
		/// <summary>
		/// The count.
		/// </summary>
		public int count;

		/// <summary>
		/// Saved counter at key 1, beside the base finished flag at key 0.
		/// </summary>
		private IntegerData mCurrentCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="IdleDefense.DailyQuestData"/> class.
		/// </summary>
		/// <param name="pId">P identifier.</param>
		public DailyQuestData (int pId) : base(pId){
			mCurrentCount = this.addData<IntegerData> (IntegerData.create(1,0));
		}

		public override string getDescription(){
			if (!string.IsNullOrEmpty (description)) {
				// {0} in description receives count.
				return string.Format (description, count);
			}
			return string.Empty;
		}

		public override float getCurrentProgress(){
			// A count of 0 counts as already complete, which also avoids dividing by zero.
			if(count == 0){
				return 1;
			}
			return (float)mCurrentCount.getValue () / (float)count;
		}

		public override string getCurrentProgressText(){
			var result = mCurrentCount.getValue () > count ? count: mCurrentCount.getValue ();
			return string.Format ("{0}/{1}", result, count);
		}

		public void addCount(int pValue){
			mCurrentCount.addValue(pValue);
			mCurrentCount.save ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		public void setCount(int pValue){
			mCurrentCount.setValue (pValue);
			mCurrentCount.save ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		/// <summary>
		/// Clears the counter and the finished flag so the quest can be done and claimed again;
		/// false does nothing.
		/// </summary>
		public void setNewDay(bool pIsNewDay){
			if (pIsNewDay) {
				mCurrentCount.setValue (0);
				mFinished.setValue (false);
				save ();
				if (onProgressChanged != null) {
					onProgressChanged ();
				}
			}
		}

		public override void claim(){
			if (isFinished ()) {
				return;
			}
			// base.claim marks this quest finished first, so it is included in the tally below.
			base.claim ();
			var finalQuest = 6;
			if (getId () != finalQuest) {
				var finishCounter = 0;
				var group = GameData.getInstance ().getObjectiveGroup ().dailyQuestsData;
				// Quest 6 is left out of its own tally. If quest 6 has count 5, three other
				// finished quests give it 0.6 progress.
				foreach (DailyQuestData quest in group.getChildDatas ()) {
					if (quest.isFinished ()) {
						if (quest.getId () != finalQuest) {
							finishCounter++;
						}
					}
				}
				var pDailyQuestData = group.getDataById<DailyQuestData> (finalQuest);
				if (pDailyQuestData != null) {
					pDailyQuestData.setCount (finishCounter);
				} else {
					Debug.LogError ("Daily Quest " + finalQuest + " is null");
				}
			}
		}

		public override void reset(bool pAllCount){
			base.reset (pAllCount);
			if (pAllCount) {
				mCurrentCount.setValue (0);
				save ();
			}
		}

		public static DailyQuestData create(DailyQuestDataParse fromData){
			return new DailyQuestData (fromData.id) {
				name = fromData.name,
				description = fromData.description,
				count = fromData.count,
				rewardType = fromData.rewardType,
				rewardAmount = fromData.rewardAmount,
				rewardId = fromData.rewardId
			};
		}

		/// <summary>
		/// Sets the counter to the target without notifying anyone, so the quest reads complete but
		/// unclaimed.
		/// </summary>
		public void cheatFinish(){
			mCurrentCount.setValue (count);
			mCurrentCount.save ();
		}
	}
}
