/*
 * Base for one character skill, holding its cooldown, cast timer and enablement and the shared
 * path for casting. SkillController calls setUp when equipping and onManagedUpdate each frame; the
 * update counts down cooldown and cast time and, for auto-cast skills, tries doSkill. doSkill
 * starts the cooldown, asks the subclass for its cast duration and reports the cast to the
 * character's SkillController. Subclasses supply the cast, animation-event handling, target checks
 * and effect range, and may hook the optional events.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public abstract class SkillBehavior
	{
		private GameCharacterController mCharacter;
		private AnimationController mAnimController;
		
		private SkillData mSkillData;
		private float mSkillCooldownSeconds;
		private float mSkillCastingSecondsRemain;
		private float mFillPercentage;

		/// <summary>
		/// Must run before any other call, since canDoSkill and doSkill use the character.
		/// </summary>
		public virtual SkillBehavior setUp(GameCharacterController pCharacter, AnimationController pAnimationController)
		{
			mCharacter = pCharacter;
			mAnimController = pAnimationController;
			return this;
		}

		public SkillBehavior setSkillData(SkillData pSkillData)
		{
			this.mSkillData = pSkillData;
			mSkillCooldownSeconds = 0;
			return this;
		}

		public SkillData getSkillData()
		{
			return mSkillData;
		}

		/// <summary>
		/// Requires an unlocked skill, a ready character and a finished cooldown, with the
		/// character not attacking, moving or swapping.
		/// </summary>
		public bool canDoSkill()
		{
			if (isEnable() && mCharacter.isCharacterReady())
			{
				CharacterStateController state = mCharacter.getCharacterState();

				return mSkillData != null
				       && mSkillCooldownSeconds <= 0
				       && state.notState(CharState.ATTACKING)
				       && state.notState(CharState.MOVE)
				       && state.notState(CharState.SWAPING);
			}
			
			return false;
		}

		private bool isSkillCasting()
		{
			return mSkillCastingSecondsRemain > 0;
		}

		protected GameCharacterController getCharacter()
		{
			return mCharacter;
		}

		protected AnimationController getAnimationController()
		{
			return mAnimController;
		}

		public float getFillPercentage()
		{
			return mFillPercentage;
		}

		public virtual long getEffectValue(int pId, bool pUseSkill)
		{
			return 0;
		}

		public bool isEnable()
		{
			return mSkillData != null && mSkillData.isUnlocked();
		}

		public long getSkillPower()
		{
			if (mSkillData != null)
			{
				// Buff-power and active skills have their power raised by the character's
				// BUFF_POWER duration effect. Other skills return their stored power.
				return (mSkillData.isBuffPower() || mSkillData.isActiveType()) ? (long)LogicGeneral.calcBonusValue((float)mSkillData.getPower(), getCharacter().getDurationEffectManager().getEffectValue(CurentType.BUFF_POWER, false), true) : mSkillData.getPower();
			}

			return 0;
		}

		public float getSkillDuration()
		{
			return getSkillData().getDuration();
		}

		public virtual void onManagedUpdate(float pSecondsElapsed)
		{
			if (isEnable())
			{
				SkillData skillData = getSkillData();
				if (skillData != null)
				{
					if (mSkillCooldownSeconds > 0)
					{
						mSkillCooldownSeconds -= pSecondsElapsed;
						// Fill is remaining cooldown over full cooldown, clamped to 0..1, e.g. 4 s
						// left of 10 gives 0.4. A value of 1 means just used and 0 means ready.
						mFillPercentage = mSkillCooldownSeconds/skillData.getCooldown();
						if (mFillPercentage > 1)
						{
							mFillPercentage = 1;
						}
						if (mFillPercentage < 0)
						{
							mFillPercentage = 0;
						}
					}

					if (mSkillCastingSecondsRemain > 0)
					{
						mSkillCastingSecondsRemain -= pSecondsElapsed;
						// When the cast time runs out the character returns to idle.
						if (mSkillCastingSecondsRemain <= 0)
						{
							mCharacter.setToIdle();
						}
					}

					bool autoSkill = isSkillAutoActive();
					if (autoSkill)
					{
						onAutoActiveUpdate(pSecondsElapsed);
					}
				}
			}
		}

		protected void doSkill()
		{
			SkillData skillData = getSkillData();

			if (skillData != null)
			{
				mSkillCooldownSeconds = skillData.getCooldown();
				// The subclass's return value is the cast duration. Zero or less makes
				// SkillController finish the cast at once.
				mSkillCastingSecondsRemain = onSkillActived();
				getCharacter().getSkillController().onDoSkill(skillData, mSkillCastingSecondsRemain);
				// Only heroes casting active skills count toward the skill-use achievement and
				// send the hero_use_skill analytics event.
				if (mCharacter.getData().isHero() && getSkillData().isActiveType())
				{
					GameData.getInstance().getObjectiveGroup().addAchievementCount(AchievementsGroupType.SKILL_USE, 1);
					RFirebaseAnalytics.LogEvent("hero_use_skill", new Firebase.Analytics.Parameter("hero_name", mCharacter.getData().getName()));
				}
				SoundManager.getInstance().onCharacterSkillCast(mCharacter, getSkillData());
			}
		}

		public void resetGame()
		{
			mSkillCooldownSeconds = 0;
			mSkillCastingSecondsRemain = 0;
		}

		protected void onSkillEvent(string pAnimationName, string pEventName)
		{
			// Animation events that arrive outside a cast are dropped.
			if (isSkillCasting())
			{
				onSkillCastEventHandle(pAnimationName, pEventName);
			}
		}

		protected abstract float onSkillActived();
		protected abstract void onSkillCastEventHandle(string pAnimationName, string pEventName);

		protected virtual void onAutoActiveUpdate(float pSecondsElapsed)
		{
			if (canCastSkill())
			{
				doSkill();
			}
		}

		public void doSkillManual()
		{
			if (isEnable())
			{
				doSkill();
			}
		}

		protected virtual bool isSkillAutoActive()
		{
			return GameProperties.getInstance().isAutoSkill() && getSkillData().isActiveType();
		}

		protected abstract bool hasTarget();

		/// <summary>
		/// Called by SkillController.clearAllSkills before the list is cleared.
		/// </summary>
		public void unRegisterAnimationEvent()
		{
			mAnimController.removeAnimationEvent(onSkillEvent);
		}

		public virtual void onAnCharacterDeath(GameCharacterDeath pEvent){}

		public virtual void onAnCharacterSpawn(GameCharacterSpawn pEvent){}

		public virtual void onCharacterGetHit(GameCharacterController pKiller){}

		public virtual bool onAttack(AttackTactics pAttackTactics)
		{
			return false;
		}

		public virtual void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref NetBigInteger pDamage){}
        
		public virtual void onSkillCastFinished()
		{
		
		}

		public abstract Rect getEffectRange();

        public bool checkChance()
        {
            if (!isEnable())
            {
                return false;
            }

            float chance = getSkillData().getEffectChance();
            // The effect chance is read as a value out of 100.
            return MathUtils.randomChance(chance, 100);
        }

		public bool canCastSkill()
		{
            return canDoSkill() && hasTarget();
        }
	}
}
