/*
 * Tracks one bonus bought with power points: every mValuePerStep points buy mStep units of
 * allocation, up to mMaximum, and a negative maximum means no limit. fillPowerPoint spends as many
 * whole steps as fit and hands back the points it did not use. Subclasses set the values through
 * init.
 */
using ralderix;

namespace IdleDefense
{

    public class BonusData
    {

        private int mId;
        private long mStart;
        private float mStep;
        private long mValuePerStep;
        private long mMaximum;
        private long mCurrentAlloc;
        private bool mAddToBase;
        private int mTextID;

        public BonusData()
        {
            // Bonuses add to the base value unless setAddToBase(false) is called.
            this.mAddToBase = true;
        }

        public int getId()
        {
            return mId;
        }

        public long getStart()
        {
            return mStart;
        }

        public float getStep()
        {
            return mStep;
        }

        public long getValuePerStep()
        {
            return mValuePerStep;
        }

        public long getMaximum()
        {
            return mMaximum;
        }

        public bool hasMaxValue()
        {
            return mMaximum >= 0L;
        }

        public long getCurrentAlloc()
        {
            return mCurrentAlloc;
        }

        public void setCurrentAlloc(long pValue)
        {
            mCurrentAlloc = pValue;
        }

        public bool isAddToBase()
        {
            return mAddToBase;
        }

        public BonusData setAddToBase(bool pAddToBase)
        {
            mAddToBase = pAddToBase;
            return this;
        }

        public int getTextId()
        {
            return mTextID;
        }

        public bool isLimitReached()
        {
            long lMax = getMaximum();
            // A negative maximum means unlimited, so the limit is never reached.
            if (lMax >= 0L)
            {
                return mCurrentAlloc >= lMax;
            }
            return false;
        }

        public long fillPowerPoint(long pPowerPoint)
        {
            if (isLimitReached())
            {
                return pPowerPoint;
            }
            // Integer division drops a partial step first; the float step then scales the result
            // and the cast truncates. For example, 45 points at 10 per step with step 0.5 give
            // 45/10 = 4, then 4*0.5 = 2 units, with a remainder of 5. An mValuePerStep of zero
            // throws DivideByZeroException.
            long lPower = (long)(pPowerPoint / mValuePerStep * mStep);
            long lRest = pPowerPoint % mValuePerStep;
            if (lPower > 0L)
            {
                if (hasMaxValue())
                {
                    // Overflow past the maximum is converted back to points and returned with the
                    // remainder. With maximum 5, current 4 and 2 units bought, the overflow is 1,
                    // the allocation becomes 5, and the return is 1*10/0.5 + 5 = 25.
                    long lValue = lPower - (mMaximum - mCurrentAlloc);
                    if (lValue > 0L)
                    {
                        mCurrentAlloc = mMaximum;
                        return (long)(lValue * mValuePerStep / mStep) + lRest;
                    }
                    mCurrentAlloc += lPower;
                    return lRest;
                }
                mCurrentAlloc += lPower;
                return lRest;
            }
            // Too few points for a whole unit leaves every point unspent; 15 points with the
            // values above give 1*0.5 = 0.5, which truncates to 0.
            return pPowerPoint;
        }

        protected void init(int pId, int pStart, float pStep, int pValuePerStep, int pMaximum, int pTextID)
        {
            mId = pId;
            mStart = pStart;
            mStep = pStep;
            mValuePerStep = pValuePerStep;
            mMaximum = pMaximum;
            mTextID = pTextID;
        }
    }

}
