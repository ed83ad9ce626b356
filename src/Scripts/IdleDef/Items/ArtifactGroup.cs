/*
 * Owns the player's unlocked artifacts as a persisted child list, the bonus info list parsed from
 * Data/ArtifactBonus, and two aggregate BuffData sets for allies and enemies. Loading recreates
 * one empty artifact per saved entry before the list loads, then sums all artifacts into the ally
 * bonus. postLoad trims the list to 30 and refunds runes. unlockNewArtifact pays runes, appends
 * and saves an artifact, then makes the allies and enemies refresh their attributes.
 */
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class ArtifactGroup : DataGroup
    {
        private const int ID_GROUP = 0;

        /// <summary>
        /// Artifact ids match their position in this list, because each new artifact is created
        /// with the current count as its id.
        /// </summary>
        private DataGroup mArtifactList;

        private BuffData mAlliesArtifactBonus;

        private BuffData mEnemiesArtifactBonus;

        private List<ArtifactBonus> mBonusInfoList;

        public ArtifactGroup(int pId) : base(pId)
        {
            mBonusInfoList = new List<ArtifactBonus>();
            BuffDataParser.parserArtifactBonus("Data/ArtifactBonus", mBonusInfoList);
            mArtifactList = this.addData(DataGroup.create(ID_GROUP));
            mAlliesArtifactBonus = new BuffData(0);
            mEnemiesArtifactBonus = new BuffData(0);
        }

        public ArtifactData getArtifactByIndex(int pIndex)
        {
            return mArtifactList.getDataByIndex<ArtifactData>(pIndex);
        }

        public int getTotalUnlocked()
        {
            return mArtifactList.size();
        }

        public BuffData getAlliesArtifactBonus()
        {
            return mAlliesArtifactBonus;
        }

        public BuffData getEnemiesArtifactBonus()
        {
            return mEnemiesArtifactBonus;
        }

        public List<ArtifactBonus> getBonusInfoList()
        {
            return mBonusInfoList;
        }

        public long getNextArtifactCost()
        {
            return LogicGeneral.calcArtifactUnlockCost(getTotalUnlocked());
        }

        public override void load()
        {
            base.load();
            // Creates an empty artifact for each entry that base.load reported through
            // getLastChildAdded, with ids 0 to n-1, so mArtifactList.load has objects to fill.
            // This must come before that load.
            for (int i = mArtifactList.getLastChildAdded(), l = 0; l < i; l++)
            {
                mArtifactList.addData(createArtifact(l));
            }
            mArtifactList.load();
            // Runs after the artifacts are loaded, so the summed bonuses reflect their stored
            // power.
            updateBonusInfo();
        }

        public override void resetData()
        {
            base.resetData();
            // Drops the artifact objects themselves, not only their values, before the aggregate
            // bonuses are reset.
            mArtifactList.getChildDatas().Clear();
            mAlliesArtifactBonus.resetData();
            mEnemiesArtifactBonus.resetData();
        }

        public override void postLoad()
        {
            base.postLoad();
            int lLimit = 30;
            int lTotalUnlocked = getTotalUnlocked();
            if (lTotalUnlocked > lLimit)
            {
                long lRefundMoney = 0;
                // Deletes from the end backwards so lower indexes stay valid, refunding the unlock
                // cost each index was bought at. With 33 artifacts it removes 32, 31 and 30 and
                // refunds calcArtifactUnlockCost of each.
                for (int i = lTotalUnlocked - 1; i >= lLimit; i--)
                {
                    lRefundMoney += LogicGeneral.calcArtifactUnlockCost(i);
                    mArtifactList.deleteDataByIndex(i);
                }
                if (lRefundMoney > 0L)
                {
                    GameData.getInstance().getCurrencyGroup().addRune(lRefundMoney);
                }
            }
        }

        public ArtifactData unlockNewArtifact(CurrencyGroup pCurrencyGroup)
        {
            // The cost depends only on how many artifacts are already unlocked.
            long lCost = getNextArtifactCost();
            // A failed payment returns null, with nothing created or saved.
            if (pCurrencyGroup.payRune(lCost))
            {
                // The new artifact's id is the current count, so it lands at that same index.
                ArtifactData lArtifact = mArtifactList.addData<ArtifactData>(createArtifact(getTotalUnlocked()));
                lArtifact.unlock(lCost);
                LogicGeneral.calcArtifactBonus(lArtifact, this, false);
                mArtifactList.save();
                // The ally and enemy groups recompute their attributes so the new artifact takes
                // effect.
                onArtifactUnlockOrUpgrade();
                return lArtifact;
            }
            else
            {
                return null;
            }
        }

        private void onArtifactUnlockOrUpgrade()
        {
            GameData lGameData = GameData.getInstance();
            lGameData.getAlliesGroup().refreshAttributes();
            lGameData.getEnemyGroup().refreshAttributes();
        }

        public bool checkUpgradeable(CurrencyGroup pCurrencyGroup, ArtifactData pArtifact)
        {
            return pArtifact.checkUpgradeable(pCurrencyGroup, this);
        }

        private ArtifactData createArtifact(int pId)
        {
            ArtifactData lArtifactData = new ArtifactData(pId, this);
            return lArtifactData;
        }

        public void updateBonusInfo()
        {
            // Only the ally set is reset; each artifact then adds its attributes into it through
            // fillTo.
            mAlliesArtifactBonus.resetAllAtt();
            for (int i = mArtifactList.size(), l = 0; l < i; l++)
            {
                ArtifactData lArtifact = mArtifactList.getDataByIndex<ArtifactData>(l);
                lArtifact.fillTo(mAlliesArtifactBonus);
            }
            // Enemies receive only revive time, armor defense and resurrect bonus, overwritten
            // with the ally totals. Other enemy attributes stay as they were.
            mEnemiesArtifactBonus.copyAttribulte((int)BuffAttributes.REVIVE_TIME, mAlliesArtifactBonus);
            mEnemiesArtifactBonus.copyAttribulte((int)BuffAttributes.ARMOR_DEFENSE, mAlliesArtifactBonus);
            mEnemiesArtifactBonus.copyAttribulte((int)BuffAttributes.RESURRECT_BONUS, mAlliesArtifactBonus);

            for (int i = 0; i< mBonusInfoList.Count; i++)
            {
                ArtifactBonus lBonus = mBonusInfoList[i];
                // Syncs each bonus info's allocation with the summed ally value, so limit checks
                // reflect all artifacts together.
                lBonus.setCurrentAlloc(mAlliesArtifactBonus.getAttribute(lBonus.getId()));
            }
        }
    }

}
