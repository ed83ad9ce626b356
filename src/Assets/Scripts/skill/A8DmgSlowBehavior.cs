/*
 * Sets up two effect pools, then on the skill animation's cast event hits every targetable
 * opponent with a share of the caster's strongest attack damage. Opponents that survive the hit
 * get two timed effects and a shrunken effect shown on them. The caster's own effect is shown for
 * the activation duration. setInfo must run before the skill casts, because both effect prefabs
 * and their pools come from it; A8SkillController calls it after equipping. The effect range is a
 * fixed rectangle at the caster rather than one taken from skill data.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// This Skill Deal AoE Damage to the Enemy Only!
	/// </summary>
	public class A8DmgSlowBehavior : BaseSkillBehavior
	{
		public Transform mSlowFx;
		public ParticleSystem mSelfFx;
		/// <summary>
		/// Stores both prefabs and creates a transform pool for each under the pools manager's
		/// battle view, so this needs a character that is already attached.
		/// </summary>
		public void setInfo(ParticleSystem pSelfFx, Transform pSlowFx)
		{
			mSelfFx = pSelfFx;
			mSlowFx = pSlowFx;
			PoolsManager pool = getCharacter().getGameManager().getPoolsManager();
			pool.createTransformPool<ParticleSystem>(mSelfFx, pool.battleView);
			pool.createTransformPool<Transform>(mSlowFx, pool.battleView);
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			GameCharacterController character = getCharacter();
			AnimCfg config = character.getAnimationController()
				.getAnimConfig();

			// With BASE_CONFIG both names must equal "skill", since isConfig compares the slot
			// against every value passed; other animation events are ignored.
			if (config.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
			{
				dealSkill<GameCharacterController>(character.getOpponentArmy(), getSkillData());
			}
		}

		protected override bool hasTarget()
		{
			// Targetability is not checked here; any opponent in the list counts, and dealSkill
			// filters later.
			return getCharacter().getOpponentArmy().Count > 0;
		}

		public override Rect getEffectRange()
		{
			Vector3 p = getCharacter().transform.position;
			// Fixed 1000 by 1000 rectangle anchored at the caster's position.
			return new Rect(p.x, p.y, 1000, 1000);
		}
		

        protected override float onSkillActived()
        {
			// The base duration sets the self effect's lifetime and is also the value returned.
			float duration = base.onSkillActived();

			ParticleSpineFX coloredFx = getCharacter().showFx(mSelfFx.transform, duration);
			
			return duration;
        }

        private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
		{
			SkillData skillData = getSkillData();
			GameCharacterController character = getCharacter();
			AttackController attackController = character.getAttackController();

			//deal Dmg
			var maxDamage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
			// Damage is worked out once per cast from the biggest attack's release damage, scaled
			// by skill power, and the same AttackInfo goes to every target.
			var damage = LogicGeneral.calcPercentage(maxDamage, getSkillPower());
			AttackInfo attackInfo = new AttackInfo(getCharacter(), damage, false, true);

			// The skill duration sets both effects' lifetime and the shown effect's lifetime on
			// each target.
			float slowDuration = getSkillDuration();



			for (int i = 0, iEnd = pTargetList.Count; i < iEnd; i++)
			{
				GameCharacterController character2 = pTargetList[i];

				if (character2.canBeTarget())
				{
					character2.getHit(attackInfo);
					// Effects and the effect visual are only added to targets still alive after
					// the hit.
					if (!character2.getCharacterState().isDead())
					{
						character2.addEffect(getCharacter(), 1, slowDuration,
							-200);
						character2.addEffect(getCharacter(), 5, slowDuration,
													-200);

						ParticleSpineFX slowFx = character2.showFx(mSlowFx, slowDuration);
						// Shrinks the shown effect to 0.6 scale after showFx returns it.
						slowFx.transform.localScale = new Vector3(
							0.6f, 0.6f, 0.6f);
					}
				}
			}
		}
	}
}
