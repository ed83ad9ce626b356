/*
 * Defines tiered achievements and the JSON record they are built from. Each achievement has a tier
 * starting at 1. The tier's target grows from count by grow, added or multiplied per tier, and the
 * reward grows the same way from rewardAmount. Progress is an integer counter, except for
 * achievement 12, which tracks a big-integer gold total saved as a decimal string. claim pays the
 * current tier, advances it, and finishes the achievement once the tier passes max.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// Serializable record that JsonHelper fills from the achievement file; create copies it into
	/// an AchievementData.
	/// </summary>
	[System.Serializable]
	public class AchievementDataParse
	{
		public int id;
		public string name;
		public string description;
		public int rewardType;
		public int rewardAmount;
		public int rewardId;
		public int rewardGrow;
		public string rewardGrowType;
		public bool shouldReset;
		public int count;
		public int grow;
		public string type;
		public int max;
	}

	public class AchievementData: ObjectiveData{
		public enum AchievementType { ITEM_DROP = ID.ID_ACHI_GET_ITEMS }

		public bool shouldReset;
		public int count;
		public int grow;
		public string type;
		public int max;
		public int rewardGrow;
		public string rewardGrowType;

		/// <summary>
		/// Saved values at keys 1 to 3, next to the base class's finished flag at key 0; the tier
		/// starts at 1 and the gold string at "0".
		/// </summary>
		private IntegerData mCurrentCount;
		private IntegerData mCurrentTarget;
		private StringData mCurrentGoldCountStr;
		/// <summary>
		/// Working copy of the gold total. Only the string is a registered data entry, so every
		/// change writes both, and postLoad rebuilds this value from the string.
		/// </summary>
		private NetBigInteger mCurrentGoldCount;

		public AchievementData(int pId) : base(pId){
			mCurrentCount = this.addData<IntegerData>(IntegerData.create(1,0));
			mCurrentTarget = this.addData<IntegerData>(IntegerData.create(2,1));
			mCurrentGoldCountStr = this.addData<StringData>(StringData.create(3,"0"));
			mCurrentGoldCount = NetBigInteger.create(0);
		}

		public bool shouldAdd{
			get{ 
				return type == "add";
			}
		}

		public bool shouldMultiply{
			get{ 
				return type == "multiply";
			}
		}

		public bool shouldAddReward{
			get{ 
				return rewardGrowType == "add";
			}
		}

		public bool shouldMultiplyReward{
			get{ 
				return rewardGrowType == "multiply";
			}
		}

		/// <summary>
		/// With count 10, grow 5 and type add, tier 3 gives 10 + 5*2 = 20; with grow 2 and multiply
		/// it gives 10*2^2 = 40. From tier max onward the formula is pinned to tier max, so the
		/// target stops growing. If grow is 0 or below before the last tier, or type is neither
		/// value, count itself is returned.
		/// </summary>
		public int getNextTarget(){
			float result = count;
			if (grow > 0 && hasNextTarget()) {
				if (shouldAdd) {
					result = mCurrentTarget.getValue () == 1 ? count : count + (grow * (mCurrentTarget.getValue () - 1));
				} else if (shouldMultiply) {
					result = count * Mathf.Pow(grow, mCurrentTarget.getValue() - 1);
				}
			} else if(!hasNextTarget()){
				if (shouldAdd) {
					result = count + (max-1) * grow;
				} else if (shouldMultiply) {
					result = count * Mathf.Pow(grow, max - 1);
				}
			}
			return (int)result;
		}

		/// <summary>
		/// Same tier formula in NetBigInteger so large gold targets fit; any type other than add
		/// takes the multiply branch here.
		/// </summary>
		public NetBigInteger getNextGoldTarget(){
			NetBigInteger result = NetBigInteger.create(1);
			if (grow > 0 && hasNextTarget()) {
				if (shouldAdd) {
					result = mCurrentTarget.getValue () == 1 ? NetBigInteger.create(count) : NetBigInteger.create(count).Add(NetBigInteger.create(grow).Multiply(NetBigInteger.create(mCurrentTarget.getValue() -1)));
				} else {
					result = (NetBigInteger.create(count).Multiply(NetBigInteger.create(grow).Pow(mCurrentTarget.getValue()-1)));
				}
			} else if(!hasNextTarget()){
				if (shouldAdd) {
					result = NetBigInteger.create(count).Add(NetBigInteger.create(max-1).Multiply(NetBigInteger.create(grow)));
				} else {
					result = NetBigInteger.create(count).Multiply(NetBigInteger.create(grow).Pow(max - 1));
				}
			}
			return result;
		} 

		public override void claim(){
			if (isFinished ()) {
				return;
			}
			if (getId () != 12) {
				// The met target is taken off the counter so the surplus carries over: 27 against
				// a target of 20 leaves 7 for the next tier.
				if (shouldReset) {
					mCurrentCount.addValue (-getNextTarget ());
				}
			} else {
				// Achievement 12 spends from its gold total instead, then rewrites and saves the
				// string form.
				if (shouldReset) {
					mCurrentGoldCount = mCurrentGoldCount.Subtract (getNextGoldTarget ());
					mCurrentGoldCountStr.setValue (mCurrentGoldCount.ToString ());
					mCurrentGoldCountStr.save ();
				}
			}

			// Both the subtraction above and this reward read the tier before it is advanced
			// below.
			LogicGeneral.collectRewards (rewardType, getRewardAmount(), rewardId,true);
			mCurrentTarget.addValue (1);
			mCurrentTarget.save ();
			// Tier max is the last one; passing it finishes the achievement, and the early return
			// then blocks further claims.
			if (mCurrentTarget.getValue () > max) {
				mFinished.setValue (true);
			}
			GameData.getInstance ().getObjectiveGroup ().checkClaimableObjective ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		/// <summary>
		/// Achievements 9, 10 and 11 are measured against fixed totals of 5, 3 and 2, not the tier
		/// target; checkAchievements sets their counters. Results can exceed 1.
		/// </summary>
		public override float getCurrentProgress(){
			if (getId () == 9) {
				return (float)mCurrentCount.getValue () / (float)5;
			} else if (getId () == 10) {
				return (float)mCurrentCount.getValue () / (float)3;
			} else if (getId () == 11) {
				return (float)mCurrentCount.getValue () / (float)2;
			} else if (getId () == 12) {
				var target = getNextGoldTarget ();
				var percentage = mCurrentGoldCount.Divide(target);
				// Integer division: 450 gold against 1000 gives 0 whole, then 45000/1000 = 45,
				// returned as 0.45, so progress moves in whole percents.
				if (percentage.CompareTo (NetBigInteger.create (1)) >= 0) {
					return 1;
				} else {
					var all = mCurrentGoldCount.Multiply (NetBigInteger.create (100));
					percentage = all.Divide (target);
					var result = ((float)percentage.IntValue) / 100f;
					return result;
				}
			}
			return (float)mCurrentCount.getValue () / (float)getNextTarget();
		}

		/// <summary>
		/// The current value is clamped to the target, so 7 against 5 reads 5/5.
		/// </summary>
		public override string getCurrentProgressText(){
			if (getId () == 9) {
				return string.Format ("{0}/{1}", mCurrentCount.getValue () > 5 ? 5 : mCurrentCount.getValue (), 5);
			} else if (getId () == 10) {
				return string.Format ("{0}/{1}", mCurrentCount.getValue () > 3 ? 3 : mCurrentCount.getValue (), 3);
			} else if (getId () == 11) {
				return string.Format ("{0}/{1}", mCurrentCount.getValue () > 2 ? 2 : mCurrentCount.getValue (), 2);
			} else if (getId () == 12) {
				var target = getNextGoldTarget ();
				var current = mCurrentGoldCount.CompareTo(target) > 0 ? target : mCurrentGoldCount;
				return string.Format ("{0}/{1}", LogicGeneral.formatUnit (current), LogicGeneral.formatUnit (getNextGoldTarget().ToString(),3));
			}
			var target2 = getNextTarget ();
			var result = mCurrentCount.getValue () > target2 ? target2: mCurrentCount.getValue ();
			return string.Format ("{0}/{1}", LogicGeneral.formatUnit(result.ToString(),3), LogicGeneral.formatUnit (getNextTarget().ToString(), 3));
		}

		public override string getName(){
			return name;
		}

		/// <summary>
		/// description is a format string whose {0} receives the formatted current target; an empty
		/// description gives an empty string.
		/// </summary>
		public override string getDescription(){
			if (getId () == 12) {
				if (!string.IsNullOrEmpty (description)) {
					return string.Format (description, LogicGeneral.formatUnit (getNextGoldTarget ()));
				}
			
			} else {
				if (!string.IsNullOrEmpty (description)) {
					return string.Format (description, LogicGeneral.formatUnit (getNextTarget().ToString(), 3));
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Saves and notifies at once; claimability is rechecked by the caller, not here.
		/// </summary>
		public void addCount(int value){
			mCurrentCount.addValue (value);
			mCurrentCount.save ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		public void addGoldCount(NetBigInteger gold){
			mCurrentGoldCount = mCurrentGoldCount.Add (gold);
			mCurrentGoldCountStr.setValue (mCurrentGoldCount.ToString ());
			mCurrentGoldCountStr.save ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		public void setCount(int value){
			mCurrentCount.setValue (value);
			mCurrentCount.save ();
			if (onProgressChanged != null) {
				onProgressChanged ();
			}
		}

		public override void postLoad ()
		{
			mCurrentGoldCount = new NetBigInteger (mCurrentGoldCountStr.getValue ());
			base.postLoad ();
		}

		/// <summary>
		/// True below tier max; at max and beyond, targets and rewards use the final tier.
		/// </summary>
		internal override bool hasNextTarget(){
			return mCurrentTarget.getValue () < max;
		}

		/// <summary>
		/// With rewardAmount 100, rewardGrow 50 and add, tier 3 gives 100 + 2*50 = 200.
		/// </summary>
		internal override int getRewardAmount(){
			float result = rewardAmount;
			if (rewardGrow > 0 && hasNextTarget ()) {
				if (shouldAddReward) {
					result = mCurrentTarget.getValue () == 1 ? rewardAmount : rewardAmount + ((mCurrentTarget.getValue () - 1) * rewardGrow);
				} else if (shouldMultiplyReward) {
					result = mCurrentTarget.getValue () == 1 ? rewardAmount : rewardAmount * Mathf.Pow(rewardGrow, mCurrentTarget.getValue() - 1);
				}
			} else if(!hasNextTarget()){
				if (shouldAddReward) {
					result = rewardAmount + (max-1) * rewardGrow;
				} else if (shouldMultiplyReward) {
					result = rewardAmount * (int)Mathf.Pow(rewardGrow, max - 1);
				}
			}
			return (int)result;
		}

		/// <summary>
		/// Goes back to tier 1. With pAllCount the counter and gold total are also cleared and
		/// saved; otherwise progress is kept.
		/// </summary>
		public override void reset(bool pAllCount){
			base.reset (pAllCount);
			mCurrentTarget.setValue (1);
			if (pAllCount) {
				mCurrentCount.setValue (0);
				mCurrentGoldCount = NetBigInteger.create(0);
				mCurrentGoldCountStr.setValue ("0");
				save ();
			}
		}

		/// <summary>
		/// Claiming the last tier stores max + 1, so the value is clamped to max here.
		/// </summary>
		internal override int getCurrentTarget(){
			var result = mCurrentTarget.getValue ();
			return result > max ? max : result;
		}

		public static AchievementData create(AchievementDataParse fromData){
			return new AchievementData (fromData.id) {
				name = fromData.name,
				description = fromData.description,
				count = fromData.count,
				grow = fromData.grow,
				type = fromData.type,
				rewardType = fromData.rewardType,
				rewardAmount = fromData.rewardAmount,
				rewardId = fromData.rewardId,
				shouldReset = fromData.shouldReset,
				max = fromData.max,
				rewardGrow = fromData.rewardGrow,
				rewardGrowType = fromData.rewardGrowType

			};
		}
	}
}
