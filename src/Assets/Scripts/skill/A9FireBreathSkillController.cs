/*
 * Sometimes replaces the normal attack. When checkChance passes, onAttack plays the attack
 * animation with its own callbacks and damages every targetable opponent inside an elliptical arc
 * in front of the caster; otherwise the base attack runs. The reported effect range comes from the
 * weapon's max attack range, while the damage area comes from the skill's aoe and arc.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{

	public class A9FireBreathSkillController : BaseSkillBehavior
	{
		
		public A9FireBreathSkillController()
		{
		}

		private AttackData getWeapon()
		{
			return getCharacter().getAttackController().getAttackData(false);
		}

		public override Rect getEffectRange()
		{
			Vector3 p = getCharacter().transform.position;
			Vector2 s = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
			return new Rect(p.x, p.y, s.x, s.y);
		}

		protected override bool hasTarget()
		{
			return true;
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			
		}

		public override bool onAttack(AttackTactics pAttackTactics)
		{
			if(checkChance())
			{
				// Returning true tells the caller this skill handled the attack.
				AttackController.doAttackAnimation(getCharacter(), pAttackTactics, dealDamage, onAnimationAttackEvent);
				return true;
			}
			return base.onAttack(pAttackTactics);
		}

		private void onAnimationAttackEvent(string pAnimationName, string pEventName)
		{
			GameCharacterController character = getCharacter();
			AnimCfg config = character.getAnimationController()
				.getAnimConfig();

			// The event must be the configured attack event, raised during the melee or range
			// attack animation.
			if(config.isConfig(AnimCfg.EVENT_ATTACK, pEventName))
			{
				if(config.isConfig(AnimCfg.ANIM_ATTACK_MELEE, pAnimationName) 
					|| config.isConfig(AnimCfg.ANIM_ATTACK_RANGE, pAnimationName))
				{
					dealDamage();
				}
			}
		}

		private void dealDamage()
		{
			GameCharacterController skill = getCharacter();
			SkillData icData = getSkillData();

			Vector2 casterPosition = skill.getCollisionRect().center;
			Vector2 ellipseRange = LogicGeneral.getEllipseRange(icData.getAoe());

			List<GameCharacterController> targetList = skill.getOpponentArmy();

			// The arc is split evenly around the facing direction; for example, an arc of 90 gives
			// -45 to 45.
			float halfArc = icData.getArc() * 0.5f;
			
			AttackController attackController = skill.getAttackController();
			var maxDamage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
			var damage = LogicGeneral.calcPercentage(maxDamage, getSkillPower());
			AttackInfo attackInfo = new AttackInfo(skill, damage, false, true);
			
			for (int i = 0, iEnd = targetList.Count; i < iEnd; i++)
			{
				GameCharacterController target = targetList[i];

				// Untargetable opponents skip the ellipse test; the facing flag is true when the
				// caster faces right.
				bool intersects = target.canBeTarget() && 
				                  MathUtils.intersectOrOverlapEllipseRectangle(casterPosition, ellipseRange.x, ellipseRange.y, target.getCollisionRect(), 
													   -halfArc, halfArc, !skill.isFaceToLeft(), false);

				if(intersects)
				{
					target.getHit(attackInfo);
				}
			}
		}
	}
}
