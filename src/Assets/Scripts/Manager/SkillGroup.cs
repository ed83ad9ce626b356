/*
 * Holds skill definitions parsed from the Skills data and resolves them per unit. SkillData stores
 * base values and derives the real cooldown and power from its character's artifact and item
 * bonuses. HeroSkill groups the skills sharing one id and forwards setCharacter and
 * updateAttributes to each of them. SkillGroup parses allied and enemy skill sets into separate
 * lists at construction and looks them up by id.
 */
using System;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Base values come from create. getCooldown and getPower return the derived values, which stay
    /// at zero until updateAttributes runs after setCharacter.
    /// </summary>
    public class SkillData
    {
        private int mId;
        private int mNameKey;
        private int mDesKey;
        private long mPower;
        private float mDuration;
        private float mCooldown;
        private float mAoe;
        private long mEffectDamage;
        private int mArc;
        private float mEffectChance;
        private bool mActiveType;
        private int mSkillGroup;
        private int mRankToUnlock;
        private bool mBuffPower;
        private string mSkillIconName;
        private CharacterData mCharacter;
        /// <summary>
        /// Derived by updateAttributes from mCooldown with the character's bonuses; getBaseCooldown
        /// returns the unmodified value.
        /// </summary>
        private float mRealCooldown;
        /// <summary>
        /// Equals mPower unless mBuffPower is set, in which case the character's bonuses are
        /// applied to it.
        /// </summary>
        private long mRealPower;
        public SkillData()
        {
        }
        public string getName()
        {
            return Lang.get(this.mNameKey);
        }
        public int getId()
        {
            return this.mId;
        }
        public float getBaseCooldown()
        {
            return this.mCooldown;
        }
        public float getCooldown()
        {
            return this.mRealCooldown;
        }
        public float getDuration()
        {
            return this.mDuration;
        }
        public float getAoe()
        {
            return this.mAoe;
        }
        public bool isActiveType()
        {
            return this.mActiveType;
        }
        public long getPower()
        {
            return this.mRealPower;
        }
        /// <summary>
        /// Fills the localized template with power, effect chance and duration as format arguments
        /// 0, 1 and 2, in that order.
        /// </summary>
        public string getDescription()
        {
            return ralderix.Utils.formatString(Lang.get(this.mDesKey), new object[]
            {
                this.getPower(),
                this.getEffectChance(),
                this.getDuration()
            });
        }
        public void setCharacter(CharacterData pCharacter)
        {
            this.mCharacter = pCharacter;
        }
        public long getEffectDamage()
        {
            return this.mEffectDamage;
        }
        public int getArc()
        {
            return this.mArc;
        }
        public float getEffectChance()
        {
            return this.mEffectChance;
        }
        public int getSkillGroup()
        {
            return this.mSkillGroup;
        }
        /// <summary>
        /// Requires setCharacter to have been called. It compares the character's current rank with
        /// the required rank inclusively, so rank 3 unlocks a skill that needs rank 3.
        /// </summary>
        public bool isUnlocked()
        {
            return this.mCharacter.getCurrentRank() >= this.mRankToUnlock;
        }
        public bool isBuffPower()
        {
            return this.mBuffPower;
        }
        public string getSkillIconName()
        {
            return this.mSkillIconName;
        }
        public int getRankToUnlock()
        {
            return this.mRankToUnlock;
        }
        public CharacterData getCharacter()
        {
            return this.mCharacter;
        }
        /// <summary>
        /// Power and effect damage arrive as int and are widened to long. Note that pActiveType
        /// comes after pRankToUnlock in the parameter order.
        /// </summary>
        private void init(int pId, int pNameKey, int pDesKey, float pCooldown, float pDuration, float pAoe, int pPower, int pEffectDamage, int pArc, float pEffectChance, int pSkillGroup, int pRankToUnlock, bool pActiveType, bool pBuffPower, string pSkillIconName)
        {
            this.mId = pId;
            this.mNameKey = pNameKey;
            this.mDesKey = pDesKey;
            this.mActiveType = pActiveType;
            this.mCooldown = pCooldown;
            this.mDuration = pDuration;
            this.mAoe = pAoe;
            this.mPower = (long)pPower;
            this.mEffectDamage = (long)pEffectDamage;
            this.mEffectChance = pEffectChance;
            this.mArc = pArc;
            this.mSkillGroup = pSkillGroup;
            this.mRankToUnlock = pRankToUnlock;
            this.mBuffPower = pBuffPower;
            this.mSkillIconName = pSkillIconName;
        }
        public static SkillData create(int pId, int pNameKey, int pDesKey, float pCooldown, float pDuration, float pAoe, int pPower, int pEffectDamage, int pArc, float pEffectChance, int pSkillGroup, int pRankToUnlock, bool pActiveType, bool pBuffPower, string pSkillIconName)
        {
            SkillData skillData = new SkillData();
            skillData.init(pId, pNameKey, pDesKey, pCooldown, pDuration, pAoe, pPower, pEffectDamage, pArc, pEffectChance, pSkillGroup, pRankToUnlock, pActiveType, pBuffPower, pSkillIconName);
            return skillData;
        }
        /// <summary>
        /// Needs mCharacter set. It recomputes both derived values from the base values each time,
        /// so repeated calls do not stack bonuses. Effect damage, AOE and duration are not
        /// adjusted.
        /// </summary>
        public void updateAttributes()
        {
            this.mRealCooldown = LogicGeneral.calcBonusValue(this.mCooldown, this.mCharacter.getArtifactBonus(), this.mCharacter.getItemBonus(), new int[] {
                9
            });
            this.mRealPower = (this.isBuffPower() ? ((long)LogicGeneral.calcBonusValue((float)this.mPower, this.mCharacter.getArtifactBonus(), this.mCharacter.getItemBonus(), new int[] {
                10
            })) : this.mPower);
        }
    }
    
    /// <summary>
    /// One unit's skill set, keyed by id. The parser decides the order of the list.
    /// </summary>
    public class HeroSkill
    {
        public int id;
        public List<SkillData> skills;
        public HeroSkill()
        {
            this.skills = new List<SkillData>();
        }
        public void setCharacter(CharacterData characterData)
        {
            for (int i = 0; i < this.skills.Count; i++)
            {
                this.skills[i].setCharacter(characterData);
            }
        }
        public void updateAttributes()
        {
            for (int i = 0; i < this.skills.Count; i++)
            {
                this.skills[i].updateAttributes();
            }
        }
        /// <summary>
        /// Treats the first skill as the active one and returns null for an empty set.
        /// </summary>
        public SkillData getActiveSkill()
        {
            if (this.skills.Count > 0)
            {
                return this.skills[0];
            }
            return null;
        }

        /// <summary>
        /// Returns null for an index outside the list instead of throwing.
        /// </summary>
        public SkillData getSkillByIndex(int pIndex)
        {
            if (pIndex >= 0 && pIndex < this.skills.Count)
            {
                return this.skills[pIndex];
            }
            return null;
        }
    }

    public class SkillGroup
    {
        private List<HeroSkill> mAlliesSkills;
        private List<HeroSkill> mEnemySkills;
        public SkillGroup()
        {
            this.mAlliesSkills = new List<HeroSkill>();
            this.mEnemySkills = new List<HeroSkill>();
            // SkillParser fills both lists from the Skills data once, when the group is
            // constructed.
            SkillParser.parser("Data/Skills", this.mAlliesSkills, this.mEnemySkills);
        }
        public HeroSkill getAlliesSkillById(int pId)
        {
            return getUnitSkillById(pId, this.mAlliesSkills);
        }
        public HeroSkill getEnemySkillById(int pId)
        {
            return getUnitSkillById(pId, this.mEnemySkills);
        }
        /// <summary>
        /// Linear scan that returns the first set with a matching id, or null when none matches.
        /// </summary>
        private HeroSkill getUnitSkillById(int pId, List<HeroSkill> pList)
        {
            for (int totalAttackSkills = pList.Count, i = 0; i < totalAttackSkills; i++)
            {
                HeroSkill skillData = pList[i];
                if (skillData.id == pId)
                {
                    return skillData;
                }
            }
            return null;
        }
    }
}
