/*
 * Base class for achievements, milestones and daily quests. It is a data group that holds a saved
 * finished flag at key 0, the reward fields and an onProgressChanged callback. Its virtual methods
 * supply defaults, such as a flat reward and no tiers, which subclasses override.
 */
using System.Xml.Serialization;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public class ObjectiveData : DataGroup
	{
		public delegate void OnProgressChangedDelegate ();
		public OnProgressChangedDelegate onProgressChanged;

		public string name;
		public string description;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;

		protected BoolData mFinished;

		public ObjectiveData (int pId) : base(pId){
			mFinished = this.addData<BoolData> (BoolData.create (0, false));
		}

		public virtual string getName(){
			return name;
		}

		public virtual string getDescription(){
			return description;
		}

		public virtual float getCurrentProgress(){
			return 0;
		}

		public virtual string getCurrentProgressText(){
			return string.Empty;
		}

		public virtual bool isFinished(){
			return mFinished.getValue ();
		}

		/// <summary>
		/// Pays the reward once, saves the finished flag, refreshes the group's claimable signal,
		/// then notifies subscribers.
		/// </summary>
		public virtual void claim(){
			if (isFinished ()) {
				return;
			}
			LogicGeneral.collectRewards (rewardType, getRewardAmount (), rewardId, true);
			mFinished.setValue (true);
			mFinished.save ();
			GameData.getInstance ().getObjectiveGroup ().checkClaimableObjective ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		/// <summary>
		/// Clears only the finished flag and saves; subclasses use pAllCount to clear their
		/// counters too.
		/// </summary>
		public virtual void reset(bool pAllCount){
			mFinished.setValue (false);
			save ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		internal virtual bool hasNextTarget(){
			return false;
		}

		internal virtual int getRewardAmount(){
			return rewardAmount;
		}

		internal virtual int getCurrentTarget(){
			return 1;
		}

		internal virtual bool shouldDisplay(){
			return true;
		}

		internal void raiseEvent(){
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}
	}
}
