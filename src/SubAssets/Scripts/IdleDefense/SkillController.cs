/*
 * Holds a character's SkillBehavior instances, drives them and passes events on to them. Setup
 * order matters: setCharacter and init supply the character and animation controller that
 * equipSkill hands to each skill. onManagedUpdate ticks enabled skills, reports the cooldown fill
 * of active skills through the progress callback, counts down the cast time set by onDoSkill, then
 * tells skills the cast finished. Game events, attacks, hits and damage go only to enabled skills,
 * in list order. An optional SkillAura is shown on each cast and hidden after a delay, on death or
 * on reset.
 */
using System;
using System.Collections.Generic;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public abstract class SkillController : MonoBehaviour
	{
		private GameCharacterController mCharacter;
		private AnimationController mAnimationController;
		
		private List<SkillBehavior> mSkillList;
		private Action<float> mSkillProgressUpdate;
		private SkillAura mSkillAura;

		private float mCastingSkillSecondRemain;

		protected SkillController()
		{
		}

		public abstract void refreshEquip(CharacterData pCharacterData);

		public SkillController setCharacter(GameCharacterController pCharacter)
		{
			mCharacter = pCharacter;
			return this;
		}

		public GameCharacterController getCharacter()
		{
			return mCharacter;
		}

		public void setSkillProgressUpdate(Action<float> pSkillProgressUpdate)
		{
			this.mSkillProgressUpdate = pSkillProgressUpdate;
		}

		public SkillController setSkillAura(SkillAura pSkillAura)
		{
			mSkillAura = pSkillAura;
			return this;
		}

		/// <summary>
		/// Returns the first skill in list order that is of type T or derives from it, or null.
		/// </summary>
		public T getSkill<T>() where T : SkillBehavior
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;

				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill is T)
					{
						return skill as T;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The first equipped skill is treated as the active one.
		/// </summary>
		public SkillBehavior getActiveSkill()
		{
			if (mSkillList != null && mSkillList.Count > 0)
			{
				return mSkillList[0];
			}
			
			return null;
		}

		/// <summary>
		/// Sums the effect value of every enabled skill for pId.
		/// </summary>
		public long getEffectValue(int pId, bool pUseSkill)
		{
			long value = 0;

			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; i++)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill.isEnable())
					{
						value += skill.getEffectValue(pId, pUseSkill);
					}
				}
			}

			return value;
		}

		public void resetGame()
		{
			// Only hides the aura; skill cooldowns and cast timers are left as they are.
			UIHelper.setVisible(mSkillAura, false);
		}

		public virtual void onManagedUpdate(float pSecondsElapsed)
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; i++)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill.isEnable())
					{
						skill.onManagedUpdate(pSecondsElapsed);
						if (skill.getSkillData().isActiveType())
						{
							// With several active-type skills the callback runs once for each, so
							// the last skill updated is what a listener sees last.
							updateSkillProgress(skill.getFillPercentage());
						}
					}
				}

				if (mCastingSkillSecondRemain > 0)
				{
					mCastingSkillSecondRemain -= pSecondsElapsed;
					if (mCastingSkillSecondRemain <= 0)
					{
						onSkillCastFinished();
					}
				}
			}

			if (mSkillAura)
			{
				mSkillAura.onManagedUpdate(pSecondsElapsed);
			}
		}

		public void equipSkill(SkillBehavior pSkill)
		{
			if (mSkillList == null)
			{
				mSkillList = new List<SkillBehavior>();
			}
			
			// The skill keeps the character and animation controller held now, so a later
			// setCharacter call doesn't reach it.
			mSkillList.Add(pSkill.setUp(mCharacter, mAnimationController));
		}

		public void clearAllSkills()
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					// Animation events are unregistered before clearing so removed skills stop
					// receiving them. The cast timer is reset so no finish notice fires later.
					skill.unRegisterAnimationEvent();
				}
				mSkillList.Clear();
			}

			mCastingSkillSecondRemain = 0;
		}

		public bool doSkillManual(bool pActiveOnly)
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					// With pActiveOnly only active-type skills are considered. The first one that
					// can cast wins and the rest are skipped.
					bool castSkill = pActiveOnly ? skill.getSkillData().isActiveType() : true;
					if (castSkill && skill.canDoSkill())
					{
						skill.doSkillManual();
						return true;
					}
				}
			}

			return false;
		}

		private void updateSkillProgress(float pFillPercentage)
		{
			if (mSkillProgressUpdate != null)
			{
				mSkillProgressUpdate(pFillPercentage);
			}
		}

		public void onCharacterDeath()
		{
			if (mSkillAura)
			{
				mSkillAura.disappear();
			}
		}

		public void onDoSkill(SkillData pSkillData, float pCastSkillSeconds)
		{
			if (mSkillAura)
			{
				mSkillAura.appear(pSkillData);
				// The aura hides after the cast time, or after the skill's duration when the cast
				// has no time. A zero cast also finishes at once.
				mSkillAura.disappearDelay(pCastSkillSeconds <= 0 ? pSkillData.getDuration() : pCastSkillSeconds);
			}
			mCastingSkillSecondRemain = pCastSkillSeconds;
			if (mCastingSkillSecondRemain <= 0)
			{
				onSkillCastFinished();
			}
		}

		public virtual void init(GameManager pGameManager, AnimationController pAnimationController)
		{
			mAnimationController = pAnimationController;

			EventDispatcher eventDispatcher = RGame.getInstance().getEventDispatcher();
			// Removing before adding keeps repeated init calls from registering the handlers
			// twice.
			eventDispatcher.removeListener<GameCharacterDeath>(onAnCharacterDeath);
			eventDispatcher.removeListener<GameCharacterSpawn>(onAnCharacterSpawn);
			eventDispatcher.addListener<GameCharacterDeath>(onAnCharacterDeath);
			eventDispatcher.addListener<GameCharacterSpawn>(onAnCharacterSpawn);
		}

		protected virtual void OnDestroy()
		{
			EventDispatcher eventDispatcher = RGame.getInstance().getEventDispatcher();
			eventDispatcher.removeListener<GameCharacterDeath>(onAnCharacterDeath);
			eventDispatcher.removeListener<GameCharacterSpawn>(onAnCharacterSpawn);
		}

		private void onAnCharacterDeath(GameCharacterDeath pEvent)
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill.isEnable())
					{
						skill.onAnCharacterDeath(pEvent);
					}
				}
			}
		}

		private void onAnCharacterSpawn(GameCharacterSpawn pEvent)
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill.isEnable())
					{
						skill.onAnCharacterSpawn(pEvent);
					}
				}
			}
		}

		public bool onAttack(AttackTactics pAttackTactics)
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill.isEnable())
					{
						// The first enabled skill that handles the attack stops the search, and
						// true tells the caller it was taken.
						if (skill.onAttack(pAttackTactics))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public void onCharacterGetHit(GameCharacterController pKiller)
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill.isEnable())
					{
						skill.onCharacterGetHit(pKiller);
					}
				}
			}
		}

		public void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref NetBigInteger pDamage)
		{
			if (mSkillList != null)
			{
				int count = mSkillList.Count;
				for (int i = 0; i < count; ++i)
				{
					SkillBehavior skill = mSkillList[i];
					if (skill.isEnable())
					{
						// pDamage is passed by ref along the list, so each skill sees the damage
						// as changed by the skills before it.
						skill.onReleaseDamage(pAttackTactics, pCrit, ref pDamage);
					}
				}
			}
		}

		private void onSkillCastFinished()
		{
			if(mSkillList != null)
			{
				int count = mSkillList.Count;
				for(int i = 0; i < count; i++)
				{
					SkillBehavior skill = mSkillList[i];
					if(skill.isEnable())
					{
						skill.onSkillCastFinished();
					}
				}
			}
		}
	}
}
