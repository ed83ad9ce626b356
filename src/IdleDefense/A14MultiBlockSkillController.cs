/*
 * Gives a normal hit a chance to strike one extra unit from the target's own army. getEffectRange
 * places a box at the caster's position, sized by the ellipse of the weapon's maximum attack
 * range. hasTarget always reports true.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	class A14MultiBlockSkillController : BaseSkillBehavior
	{
		AttackData getWeapon()
		{
			return getCharacter().getAttackController().getAttackData(false);
		}

		public override Rect getEffectRange()
		{
			var pos = getCharacter().transform.position;
			var maxAtkRangeEllipse = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
			return new Rect(pos.x, pos.y, maxAtkRangeEllipse.x, maxAtkRangeEllipse.y);
		}

		protected override bool hasTarget()
		{
			return true;
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{

		}

		public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref NetBigInteger pDamage)
		{
			base.onReleaseDamage(pAttackTactics, pCrit, ref pDamage);
			// The extra hit is tried only after the base damage has been released, and only when
			// the chance roll succeeds.
			if(checkChance())
			{
				var target = pAttackTactics.target as GameCharacterController;
				var opponents = target.getMySideArmy();
				var attackController = getCharacter().getAttackController();
				var casterX = getCharacter().getCollisionRect().center.x;
				// This holds the signed horizontal offset of the target from the caster, not a
				// bool; its sign gives the side of the caster the target stands on.
				var isTargetBehind = target.getCollisionRect().center.x - casterX;

				int count = opponents.Count;
				for(int i = 0 ; i < count ; i++)
				{
					var opp = opponents[i];
					if(opp != target && opp.canBeTarget())
					{
						var oppX = opp.getCollisionRect().center.x;
						// A product of zero or more means the opponent is on the target's side of
						// the caster, or level with the caster. For example, with the caster at
						// x=0 and the target at x=5, an opponent at x=3 gives 15 and qualifies,
						// while one at x=-2 gives -10 and is skipped.
						var isBehind = isTargetBehind * (oppX - casterX) >= 0;
						if(isBehind && attackController.isTargetInAttackRange(pAttackTactics.weapon, opp, false))
						{
							// The tactics are cloned so that retargeting leaves the original hit's
							// target unchanged.
							var clonePack = pAttackTactics.clone() as AttackTactics;
							clonePack.target = opp;
							attackController.releaseDamage(new AttackInfo(getCharacter(), pDamage, pCrit, true), clonePack);
							// Only the first qualifying opponent in list order gets the extra hit.
							break;
						}
					}
				}
			}
		}
	}
}
