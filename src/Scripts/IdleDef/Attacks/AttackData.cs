/*
 * Holds one unit's attack profile: melee or ranged, base damage, base attack speed, attack ranges
 * and sight. Instances come from createMelee or createRange, which fill the raw values through
 * init. setLevel must run before getDamage, getDmgLevelOne or getBaseDps. It stores the owning
 * character and derives level-scaled damage, crit damage and bonus-adjusted attack speed from that
 * character's artifact and item bonuses. setRangeAddition shifts both attack ranges at the moment
 * they are read.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class AttackData
    {

        private bool mMelee;

        private NetBigInteger mBaseDamage;
        private NetBigInteger mDamagePerLevel;

        private float mBaseAttackSpeed;

        private float mLookingSight;

        private float mMinAttackRange;
        private float mMaxAttackRange;

        /// <summary>
        /// setLevel derives these from the base values above and the character's bonuses.
        /// </summary>
        private NetBigInteger mDamage;
        private NetBigInteger mCritDamage;
        private NetBigInteger mDmgLevelOne;
        private float mAttackSpeed;
        private CharacterData mCharacter;
        /// <summary>
        /// Added to both the min and max range when they are read; the getters clamp the sum at
        /// zero.
        /// </summary>
        private float mRangeAddition;

        public AttackData()
        {

        }

        public float getAttackSpeed(long pBuffPerentage = 0)
        {
            // The buff's magnitude is passed with a flag that is true only for a negative
            // percentage, and the result is clamped so it never drops below zero.
            float lValue = LogicGeneral.calcBonusValue(mAttackSpeed, MathUtils.abs(pBuffPerentage), pBuffPerentage >= 0L ? false : true);
            if (lValue < 0)
            {
                lValue = 0;
            }
            return lValue;
        }

        public float getBaseAttackSpeed()
        {
            return mBaseAttackSpeed;
        }

        public NetBigInteger getDamage(bool pCrit)
        {
            return pCrit ? mCritDamage : mDamage;
        }

        public bool isMelee()
        {
            return mMelee;
        }

        public bool isRange()
        {
            return !isMelee();
        }

        public float getMinAttackRange()
        {
            float lRange = mMinAttackRange + mRangeAddition;
            if (lRange < 0)
            {
                lRange = 0;
            }
            return lRange;
        }

        public float getMaxAttackRange()
        {
            float lRange = mMaxAttackRange + mRangeAddition;
            if (lRange < 0)
            {
                lRange = 0;
            }
            return lRange;
        }

        public float getLookingSight()
        {
            return mLookingSight;
        }

        public void setLevel(int pLevel, int pWave, CharacterData pCharacter)
        {
            mCharacter = pCharacter;
            bool lIsHero = mCharacter.isHero();
            // Level-one damage goes through the same bonus attributes as the current level. Melee
            // attacks take MELEE_DAMAGE and ranged ones take RANGED_DAMAGE, in addition to DAMAGE.
            mDmgLevelOne = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(mCharacter, 1, mBaseDamage),
                mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), (int)BuffAttributes.DAMAGE, (int)(isMelee() ? BuffAttributes.MELEE_DAMAGE : BuffAttributes.RANGED_DAMAGE));
            mDamage = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(mCharacter, pLevel, mBaseDamage),
                mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), (int)BuffAttributes.DAMAGE, (int)(isMelee() ? BuffAttributes.MELEE_DAMAGE : BuffAttributes.RANGED_DAMAGE));
            // Crit damage starts from double the bonused damage, then receives CRIT_DAMAGE bonuses
            // on top.
            mCritDamage = LogicGeneral.calcBonusValue(mDamage.Multiply(NetBigInteger.Two),
                mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), (int)BuffAttributes.CRIT_DAMAGE);
            mAttackSpeed = LogicGeneral.calcBonusValue(getBaseAttackSpeed(), mCharacter.getArtifactBonus(), mCharacter.getItemBonus(),
                (int)BuffAttributes.ATTACK_SPEED, (int)(isMelee() ? BuffAttributes.MELEE_ATTACK_SPEED : BuffAttributes.RANGED_ATTACK_SPEED));
            // The cap keeps the bonused attack speed no lower than a quarter of the base value.
            // For example, base 2.0 with a computed 0.4 gives 2*100/0.4 = 500 > 400, so the speed
            // becomes 2/4 = 0.5. A zero or negative result falls back to the same floor.
            float cap = 300f;
            if (mAttackSpeed <= 0f || (mBaseAttackSpeed * 100f / mAttackSpeed) > (100f + cap) )
            {
                mAttackSpeed = mBaseAttackSpeed / (1f + cap / 100f);
            }
        }

        public NetBigInteger getBaseDps(bool isHero)
        {
            // Uses level-one progress damage without any bonuses, divided by the unbonused base
            // attack speed.
            NetBigInteger levelOneDmg = LogicGeneral.calcProgressValue(mCharacter,1, mBaseDamage);
            return LogicGeneral.divide(levelOneDmg,getBaseAttackSpeed());
        }

        public NetBigInteger getBaseDamage()
        {
            return mBaseDamage;
        }
        public NetBigInteger getDamagePerLevel()
        {
            return mDamagePerLevel;
        }

        public NetBigInteger getDmgLevelOne()
        {
            return mDmgLevelOne;
        }

        public string getAttackSpeedDescription()
        {
            // Thresholds apply to the unbonused value: 0.8 is FAST, 1.5 is NORMAL and 2.0 is SLOW.
            float baseAS = getBaseAttackSpeed();
            if (baseAS <= 1f)
            {
                return "FAST";
            }
            else if (baseAS >= 2f)
            {
                return "SLOW";
            }
            else
            {
                return "NORMAL";
            }
        }

        public AttackData setRangeAddition(float pAdd)
        {
            mRangeAddition = pAdd;
            // Returns this so the call can be chained after a create call.
            return this;
        }

        private void init(bool pMelee, int pBaseDamage, int pDamagePerLevel, float pAttackSpeed, float pMinAttackRange, float pMaxAttackRange, float pLookingSight)
        {
            mMelee = pMelee;

            mBaseDamage = NetBigInteger.create(pBaseDamage);
            mDamagePerLevel = NetBigInteger.create(pDamagePerLevel);
            mBaseAttackSpeed = pAttackSpeed;
            mMinAttackRange = pMinAttackRange;
            mMaxAttackRange = pMaxAttackRange;
            mLookingSight = pLookingSight;
        }

        public static AttackData createMelee(int pMinDamage, int pMaxDamage, float pAttackSpeed, float pMaxAttackRange, float pLookingSight)
        {
            AttackData lAttackData = new AttackData();
            // The two damage arguments become base damage and damage per level, in that order, and
            // the melee minimum range is 0.
            lAttackData.init(true, pMinDamage, pMaxDamage, pAttackSpeed, 0f, pMaxAttackRange, pLookingSight);
            return lAttackData;
        }

        public static AttackData createRange(int pMinDamage, int pMaxDamage, float pAttackSpeed, float pMinAttackRange, float pMaxAttackRange)
        {
            AttackData lAttackData = new AttackData();
            // Ranged attacks use their maximum attack range as looking sight.
            lAttackData.init(false, pMinDamage, pMaxDamage, pAttackSpeed, pMinAttackRange, pMaxAttackRange, pMaxAttackRange);
            return lAttackData;
        }

        public void drawDebug(GameCharacterController pTarget)
        {
            Vector3 c = pTarget.getCollisionRect().center;
            // Melee draws one cyan ellipse at max range. Ranged draws red ellipses at both min and
            // max range, centred on the target's collision rectangle.
            if (this.isMelee())
            {
                Vector2 range = LogicGeneral.getEllipseRange(getMaxAttackRange());
                DebugDraw.drawEllipse(c, range.x, range.y, Color.cyan);
            }
            else
            {
                Vector2 range = LogicGeneral.getEllipseRange(getMaxAttackRange());
                DebugDraw.drawEllipse(c, range.x, range.y, Color.red);
                range = LogicGeneral.getEllipseRange(getMinAttackRange());
                DebugDraw.drawEllipse(c, range.x, range.y, Color.red);
            }
        }
    }
}
