/*
 * Tracks a collectible card's progression: a persisted collected count and rank, plus type,
 * rarity, wave threshold and equipped flag. collectCard feeds cards in and converts them into
 * rank-ups at thresholds of 5 * 1.5^(rank-1). It raises onRankUp for each rank-up and refreshes
 * attributes when the rank changed. A card counts as unlocked once its rank is above zero, and a
 * wave threshold of 0 unlocks it automatically at load or when the threshold is set.
 */
using ralderix;

namespace IdleDefense
{
    public class CardData : UpgradableData
    {

        private const int ID_CARD_COLLECTD = 2;
        private const int ID_CARD_RANK = 3;

        private int mNameKey;
        private int mCardType;
        private NumberData mCurrentCollected;
        private IntegerData mCurrentRank;
        private int mWaveToUnlock;
        private bool mEquipped;
        private int mRarity;

        public CardData(int pId) : base(pId)
        {
            mCurrentCollected = this.addData(NumberData.create(ID_CARD_COLLECTD));
            mCurrentRank = this.addData(IntegerData.create(ID_CARD_RANK, 0));
        }

        public int getCardType()
        {
            return mCardType;
        }

        public CardData setCardType(int pCardType)
        {
            this.mCardType = pCardType;
            return this;
        }

        public CardData setWaveToUnlock(int pWave)
        {
            mWaveToUnlock = pWave;
            // Applies the auto-unlock at once, so setting wave 0 raises the rank to at least 1 in
            // memory.
            checkAutoUnlock();
            return this;
        }

        public long getCardCollected()
        {
            return mCurrentCollected.getValue();
        }

        public int getCurrentRank()
        {
            return mCurrentRank.getValue();
        }

        public string getName()
        {
            return Lang.get(mNameKey);
        }

        public int getRarity()
        {
            return mRarity;
        }

        public string getRarityName()
        {
            if (mRarity == 0)
            {
                return "Normal";
            }
            else if (mRarity == 1)
            {
                return "Rare";
            }
            else if (mRarity == 2)
            {
                return "Epic";
            }
            return string.Empty;
        }

        public void setRarity(int pRarity)
        {
            mRarity = pRarity;
        }

        public float getCollectedProgress()
        {
            long target = getNextTarget();
            if (target <= 0)
            {
                return 1f;
            }
            // Ratio of collected cards to the next target; 3 of 5 gives 0.6.
            return getCardCollected() / (1f * getNextTarget());
        }

        public string getCardCollectStatus()
        {
            return ralderix.Utils.formatString("{0}/{1}", getCardCollected(), getNextTarget());
        }

        public long getNextTarget()
        {
            return getNextTargetOfRank(getCurrentRank());
        }

        public int getNextTargetOfRank(int rank)
        {
            // Rank 0 or below costs the same as rank 1. Values are truncated: rank 1 needs 5, rank
            // 2 needs 7 (from 7.5), rank 3 needs 11 (from 11.25) and rank 4 needs 16 (from
            // 16.875).
            if (rank <= 0)
            {
                rank = 1;
            }
            return (int)(5f * MathUtils.pow(1.5f, rank - 1));
        }

        public delegate void OnEquippedDelegate();
        public OnEquippedDelegate onEquipped;

        public CardData setEquipped(bool pEquipped)
        {
            // The callback fires only on an actual change, not when the same value is set again.
            if (isEquipped() != pEquipped)
            {
                mEquipped = pEquipped;
                if (onEquipped != null)
                    onEquipped();
            }
            return this;
        }

        public bool isEquipped()
        {
            return mEquipped;
        }

        public override void load()
        {
            base.load();
            // Applies the auto-unlock over the loaded rank; the raised rank is not saved here.
            checkAutoUnlock();
        }

        public virtual void collectCard(long pQuantity)
        {
            mCurrentCollected.addValue(pQuantity);
            int lRank = getCurrentRank();
            // A negative rank is treated as 0, which also makes isNewRank true below even without
            // a rank-up.
            if (lRank <= 0)
            {
                lRank = 0;
            }
            long lCompleteTarget = getNextTargetOfRank(lRank);
            // Loops so one large batch can cross several ranks. Rank 0 with 14 collected pays 5
            // (rank 1, 9 left), then 5 (rank 2, 4 left), then stops at target 7; onRankUp fires
            // twice.
            while (getCardCollected() >= lCompleteTarget)
            {
                mCurrentCollected.addValue(-lCompleteTarget);
                lRank += 1;
                lCompleteTarget = getNextTargetOfRank(lRank);
                onRankUp();
            }

            bool isNewRank = lRank != getCurrentRank();
            mCurrentRank.setValue(lRank);
            if (isNewRank)
            {
                refreshAttributes();
            }
            // Both counters are saved on every call, whether or not the rank changed.
            mCurrentCollected.save();
            mCurrentRank.save();
        }

        protected virtual void onRankUp()
        {
        }

        public virtual bool isUnlocked()
        {
            return mCurrentRank.getValue() > 0;
        }

        protected void init(int pNameKey)
        {
            mNameKey = pNameKey;
        }

        public bool checkToUnlock(long pCurrentWave)
        {
            // A threshold of 0 returns false here, since checkAutoUnlock handles those cards. A
            // reached threshold lifts a negative rank only to 0 and saves it. It does not set rank
            // 1, and it returns true even for an already unlocked card.
            if (pCurrentWave >= mWaveToUnlock && mWaveToUnlock > 0)
            {
                if (this.getCurrentRank() < 0)
                {
                    mCurrentRank.setValue(0);
                    mCurrentRank.save();
                }
                return true;
            }
            return false;
        }

        public virtual void unlock()
        {
            // Sets rank 1 only when the rank is 0 or below; the change is not saved here.
            if (!this.isUnlocked())
            {
                this.setCurrentRank(1);
            }
        }

        public void setCurrentRank(int value) { mCurrentRank.setValue(value); }

        private void checkAutoUnlock()
        {
            if (mWaveToUnlock == 0)
            {
                mCurrentRank.setValue(MathUtils.max(getCurrentRank(), 1));
            }
        }
    }
}
