/*
 * Process-wide runtime settings held in one lazily created instance: game speed, auto skill, bonus
 * damage and auto upgrade. getGameTimeDelta scales Unity's frame time by the speed, so speed
 * changes reach whatever uses it.
 */
using UnityEngine;

namespace IdleDefense
{
    public class GameProperties
    {
        private float mGameSpeed = 1f;

        private bool mAutoSkill;

		private int mBonusDamage;

        private static GameProperties mInstance;

		private bool mAutoUpgrade;

		public static GameProperties getInstance()
		{
			if(mInstance == null)
			{
				mInstance = new GameProperties();
			}
			return mInstance;
		}

        /// <summary>
        /// Every setter except setAutoUpgrade returns the instance, so calls can be chained.
        /// </summary>
        public GameProperties setGameSpeed(float pGameSpeed)
        {
            mGameSpeed = pGameSpeed;
            return this;
        }

        public float getGameSpeed()
        {
            return mGameSpeed;
        }

        public float getGameTimeDelta()
        {
            // Example: speed 2 with a 0.016 s frame gives 0.032, and speed 0 gives 0.
            return getGameSpeed() * Time.deltaTime;
        }

        public GameProperties setAutoSkill(bool pAutoSkill)
        {
            this.mAutoSkill = pAutoSkill;
            return this;
        }

        public bool isAutoSkill()
        {
            return mAutoSkill;
        }

		public GameProperties setBonusDamage(int pBonusDamage)
		{
			this.mBonusDamage = pBonusDamage;
			return this;
		}

		public int getBonusDamage()
		{
			return mBonusDamage;
		}
		public void setAutoUpgrade(bool pValue)
		{
			mAutoUpgrade = pValue;
		}

		public bool isAutoUpgrade()
		{
			return mAutoUpgrade;
		}
    }
}
