/*
 * Fires a healing projectile at each targetable ally when the skill's configured cast event
 * arrives. The heal amount is the caster's strongest-attack damage scaled by skill power through
 * calcPercentage.
 */
using UnityEngine;
using ralderix;
namespace IdleDefense
{
	public class A14HealingSkillBehavior : BaseSkillBehavior
	{
		Pool<ProjectileBulletController> mBulletPool;

		public A14HealingSkillBehavior setUp(Pool<ProjectileBulletController> pBulletPool)
		{
			mBulletPool = pBulletPool;
			return this;
		}

		protected override bool hasTarget()
		{
			// Usable only while at least one opponent exists, even though the skill aims at
			// allies.
			return getCharacter().getOpponentArmy().Count > 0;
		}
		
		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			var character = getCharacter();
			var animCfg = character.getAnimationController().getAnimConfig();
			if(animCfg.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
			{
				var caster = getCharacter();
				var pos = caster.transform.position;
				var allies = caster.getMySideArmy();
				var attackContr = character.getAttackController();
				// Recomputed on each cast, so the heal tracks the caster's current attack stats.
				var dmg = attackContr.calcReleaseDamage(attackContr.getData().getBiggestAttackData(), false, false).damage;
				var healing = LogicGeneral.calcPercentage(dmg, getSkillPower());
				int count = allies.Count;
				for(int i = 0 ; i < count ; i++)
				{
					var target = allies[i];
					if(target.canBeTarget())
					{
						var center = target.getTouchRect().center;
						// Each ally gets its own pooled bullet aimed at its touch-rect centre and
						// current velocity; the caster's own bullet gets 5 as the last argument
						// and every other ally gets -1.
						ProjectileBulletAttackController.fireBullet(mBulletPool.obtain(), caster,
							center, target.getMovementController().getVelocity(),
							target.transform.position.y, target, true,
							healing, true, false, target == character ? 5 : -1);
					}
				}
			}
		}

		public override Rect getEffectRange()
		{
			var pos = getCharacter().transform.position;
			// Fixed 1000 by 1000 rect from the caster's position, independent of any weapon range.
			return new Rect(pos.x, pos.y, 1000f, 1000f);
		}
	}
}
