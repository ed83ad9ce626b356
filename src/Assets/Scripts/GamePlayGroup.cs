/*
 * Keeps one player's persistent battle progress as a data group: five equipped ally slots, the
 * current wave, silo level, reset count, the intro flag, world unlock state, and timestamps from
 * the last gold payout in battle. Battle code calls onGoldReceivedInBattle to stamp the local boot
 * clock and the server clock. getOfflineSeconds later compares both clocks against those stamps.
 * onReachWave raises the number of unlocked worlds as stages pass thresholds, then maps a wave to
 * a world index and an archetype index. load removes duplicate ally ids after the base data is
 * read.
 */
using UnityEngine;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    /**
     * The group of fight information
     * 
     */
	public class GamePlayGroup : DataGroup {
	
		// id of fields		
		private const int ID_EQUIP_ALLIES = 0;
		private const int ID_CURRENT_WAVE = 1;
		private const int ID_MS_GOLD_IN_BATTLE = 2;
		private const int ID_SILO_LEVEL = 3;
		private const int ID_RESET_TIME = 4;
		private const int ID_SERVER_SECOND_GOLD_IN_BATTLE = 5;
		private const int ID_INTRO_PLAYED = 6;
        private const int ID_TOTAL_WORLD_UNLOCKED = 7;
        private const int ID_WORLD_DEVIATION = 8;
        
		private IntArrayString mEquippedAllies;
		private IntegerData mCurrentWave;

		private NumberData mLastLocalMsGoldReceivedInBattle;
		private IntegerData mSiloLevel;
		private IntegerData mResetTime;
		private NumberData mLastServerSecondGoldReceivedInBattle;

		private BoolData mIntroPlayed;

		private IntegerData mTotalWorldUnlocked;
		private IntegerData mWorldDeviation;

	    public GamePlayGroup (int pId) : base(pId)
	    {
			// The array is created with -1 and then five -1 entries are appended; -1 marks an
			// empty ally slot throughout this class.
			mEquippedAllies = addData<IntArrayString>(IntArrayString.create(ID_EQUIP_ALLIES, -1));
			for (int i = 0; i < 5; i++) {
				mEquippedAllies.addValue(-1);
			}
			mCurrentWave = addData<IntegerData>(IntegerData.create (ID_CURRENT_WAVE, 1)); // remember start wave at 1
			mLastLocalMsGoldReceivedInBattle = addData<NumberData>(NumberData.create(ID_MS_GOLD_IN_BATTLE));
			mSiloLevel = addData<IntegerData>(IntegerData.create(ID_SILO_LEVEL, 0));
			mResetTime = addData<IntegerData>(IntegerData.create(ID_RESET_TIME, 0));
			mLastServerSecondGoldReceivedInBattle = addData<NumberData>(NumberData.create(ID_SERVER_SECOND_GOLD_IN_BATTLE));
			mIntroPlayed = addData<BoolData>(BoolData.create(ID_INTRO_PLAYED));
            // Three worlds count as unlocked before onReachWave raises the count.
            mTotalWorldUnlocked = addData<IntegerData>(IntegerData.create(ID_TOTAL_WORLD_UNLOCKED, 3));
            mWorldDeviation = addData<IntegerData>(IntegerData.create(ID_WORLD_DEVIATION));
	    }

		/*********** EQUIP INFO ***************/
		public IntArrayString getEquippedAllies() {
			return mEquippedAllies;
		}

		/// <summary>
		/// Builds a comma-separated list of the equipped ally ids, skipping empty slots, in
		/// ascending order; slots [3, -1, 1] give "1, 3", and all-empty slots give an empty string.
		/// </summary>
		public string getIdsEquippedAllies() {
			List<int> tIds = new List<int> ();
			for (int i = 0; i < getEquippedAllies().getTotalValues(); i++) {
				if (getEquippedAllies().getValueAt(i) >= 0) tIds.Add (getEquippedAllies().getValueAt(i));
			}
			// Swaps whenever tIds[i] < tIds[j] across every pair, which leaves the list ascending:
			// [5, 2] becomes [2, 5] when i = 1, j = 0.
			for (int i = 0; i < tIds.Count; i++) {
				for (int j = 0; j < tIds.Count; j++) {
					if (tIds[i] < tIds[j]) {
						int temp = tIds[i];
						tIds[i] = tIds[j];
						tIds[j] = temp;
					}
				}
			}
			string pStr = string.Empty;
			for (int i = 0; i < tIds.Count; i++) {
				if (i < tIds.Count-1) pStr = pStr + tIds[i].ToString() + ", ";
				else pStr += tIds[i];
			}
			return pStr;
		}
		/*********** END EQUIP INFO ***************/

		/*********** WAVE ***************/
		public int getCurrentWave() {
			return mCurrentWave.getValue();
		}
		public GamePlayGroup setCurrentWave(int pWave) {
			mCurrentWave.setValue(pWave);
			return this;
		}
		/*********** END WAVE ***************/

		/*********** SILO ***************/
		public int getSiloLevel() {
			return mSiloLevel.getValue();
		}
		public void upgradeSilo() {
			// Saved at once, unlike prestige, whose changes stay in memory until a later save.
			mSiloLevel.addValue(1);
			mSiloLevel.save();
		}
		/*********** END SILO ***************/

		/*********** PITCH ***************/
		public int getResetTimes() {
			return mResetTime.getValue();
		}
		public void prestige() {
			mResetTime.addValue(1);
			// Resetting the deviation makes onReachWave count worlds from the raw world step
			// again.
			mWorldDeviation.setValue(0);
		}

        /*********** END PITCH ***************/

        /*********** OFFLINE ***************/
        public long getOfflineSeconds() {
			TimeManager tTimeManager = RGame.getInstance().getTimeManager();
			long tMinDif = 0;
			long tOldLocalMilliSec = mLastLocalMsGoldReceivedInBattle.getValue();
			if (tOldLocalMilliSec > 0) {
				// A stored value at or above the current boot clock is taken to mean the device
				// rebooted, so the time since this boot alone counts as elapsed.
				long tNewLocalMiliSec = tTimeManager.getMillisSinceBoot();
				// in case after boot is called, get dif, errr
				long tLocalDifMiliSec = (tNewLocalMiliSec > tOldLocalMilliSec) ?
					(tNewLocalMiliSec - tOldLocalMilliSec) : tNewLocalMiliSec;
				tMinDif = tLocalDifMiliSec/1000;
			}

			long tServerDif = 0;
			long tOldServerSecond = mLastServerSecondGoldReceivedInBattle.getValue();
			if (tOldServerSecond > 0) {
				long tNewServerSecond = tTimeManager.getCurrentServerSeconds();
				if (tNewServerSecond > 0) {
					tServerDif = tNewServerSecond - tOldServerSecond;
					// Moves the server stamp forward and saves it, so a second call only counts
					// server time passed since this call; the local stamp is left as it was.
					mLastServerSecondGoldReceivedInBattle.setValue(tNewServerSecond);
					mLastServerSecondGoldReceivedInBattle.save();
				}
			}

			if (tMinDif < tServerDif) {
				tMinDif = tServerDif;
			}
            return tMinDif;
		}
		/*********** END OFFLINE ***************/

		/*********** INTRO_PLAYED ***************/
		public bool isIntroPlayed() {
			return mIntroPlayed.getValue();
		}
		public void onIntroPlayed() {
			mIntroPlayed.setValue(true);
			mIntroPlayed.save();
		}
		/*********** END INTRO_PLAYED ***************/

		public long getMaxOfflineSeconds() {
            // 28800 seconds is eight hours; this method only reports that figure and
            // getOfflineSeconds does not apply it.
            return 28800L;
		}
        
        private int getTotalWorldUnlocked()
        {
            return mTotalWorldUnlocked.getValue();
        }

		public override void load () {
			base.load ();
			// Runs after base.load so the deduplication works on the loaded slot values.
			safeCheckEquipInfo();
			printEquipInfo ();
		}

		public void onGoldReceivedInBattle() {
			TimeManager tTimeManager = RGame.getInstance().getTimeManager();

			mLastLocalMsGoldReceivedInBattle.setValue(tTimeManager.getMillisSinceBoot());
			long tServerSecond = tTimeManager.getCurrentServerSeconds();
			// A server time of zero or below is treated as unknown, and the previous server stamp
			// is kept.
			if (tServerSecond > 0) {
				mLastServerSecondGoldReceivedInBattle.setValue(tServerSecond);
			}
			save();
		}

		/// <summary>
		/// Keeps the first slot holding each id and sets later repeats to -1: [4, 4, 2, 4] becomes
		/// [4, -1, 2, -1].
		/// </summary>
		public void safeCheckEquipInfo() {
			int tCount = mEquippedAllies.getTotalValues();
			for (int i = 0; i < tCount; i++) {
				int tIdI = mEquippedAllies.getValueAt(i);
				for (int j = i+1; j < tCount; j++) {
					if (mEquippedAllies.getValueAt(j) == tIdI) {
						mEquippedAllies.setValueAt(j, -1);
					}
				}
			}
		}
		
		public void printEquipInfo(){
		}

        /// <summary>
        /// Returns (world index, archetype index) for a wave, and first raises the unlocked world
        /// count when the wave's stage crosses a threshold.
        /// </summary>
        public Vector2 onReachWave(int pWave)
        {
            int tStage = LogicGeneral.calcStage(pWave);
            int tNewTotalUnlockedWorld = 0;
            int tNewDeviation = 0;
            if (tStage >= 281)
            {
                tNewTotalUnlockedWorld = 5;
                tNewDeviation = 14;
            }
            else if (tStage >= 121)
            {
                tNewTotalUnlockedWorld = 4;
                tNewDeviation = 6;
            }
            // The count only ever grows; below stage 121 the candidate is 0, so stored values stay
            // as they are.
            if (tNewTotalUnlockedWorld > getTotalWorldUnlocked())
            {
                mWorldDeviation.setValue(tNewDeviation);
                mTotalWorldUnlocked.setValue(tNewTotalUnlockedWorld);
                save();
            }
            
            int tTotalUnlockedWorld = getTotalWorldUnlocked();
            int tWorld = LogicGeneral.calcWorldStep(pWave) - mWorldDeviation.getValue();
            int tWorldIndex = tWorld % tTotalUnlockedWorld;
            // Every other cycle through the unlocked worlds shifts the archetype by 5. With 4
            // worlds and tWorld = 6, the world index is 2, and 6 % 8 = 6 ≥ 4 gives an archetype
            // index of 7.
            int tArcheIndex = (tWorld % (tTotalUnlockedWorld * 2)) >= tTotalUnlockedWorld ? (tWorldIndex + 5) : tWorldIndex;
            return new Vector2(tWorldIndex, tArcheIndex);
        }
	}
}
