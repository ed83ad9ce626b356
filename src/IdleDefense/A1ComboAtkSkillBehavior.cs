/*
 * A chance-based extra strike tied to normal attacks. onAttack rolls checkChance and forces the
 * skill, and the skillPassive1 animation event then hits one in-range target. The damage is the
 * caster's strongest-attack damage scaled by skill power. findTarget checks the current enemy
 * first, then the opponent army in list order, then the opponent tower.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class A1ComboAtkSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Cleared on every activation; a hit lands only when it is null or equals the newly found
		/// target.
		/// </summary>
		GameCharacterController mLastTarget;

		AttackData getWeapon()
		{
			return getCharacter().getAttackController().getAttackData(false);
		}

		protected override float onSkillActived()
		{
			mLastTarget = null;
			return base.onSkillActived();
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			var character = getCharacter();
			var animCfg = character.getAnimationController().getAnimConfig();
			// Only events from this skill's own animation count, even if other animations carry
			// the same event name.
			if(pAnimationName == getSkillAnimation() && animCfg.isConfig(AnimCfg.ANIM_SKILL, pEventName))
			{
				var weapon = getWeapon();
				if(weapon != null)
				{
					var target = findTarget(weapon);
					if(target != null)
					{
						if(mLastTarget == null || mLastTarget == target)
						{
							var attackCtr = character.getAttackController();
							var dmg = attackCtr.calcReleaseDamage(attackCtr.getData().getBiggestAttackData(), false, false).damage;
							var combo = LogicGeneral.calcPercentage(dmg, getSkillPower());
							target.getHit(new AttackInfo(getCharacter(), combo, false, true));
						}
					}
				}
			}
		}

		protected override bool hasTarget()
		{
			return findTarget(getWeapon()) != null;
		}

		GameCharacterController findTarget(AttackData pWeapon)
		{
			var character = getCharacter();
			var attackController = character.getAttackController();
			var weapon = pWeapon;
			GameCharacterController excllusiveTarget = null;
			if(weapon != null)
			{
				// The current enemy wins whenever it is valid, even if another opponent stands
				// closer.
				if(checkTarget(attackController, attackController.getCurrentEnemy(), weapon))
				{
					excllusiveTarget = attackController.getCurrentEnemy();
				}
				else
				{
					var opponents = character.getOpponentArmy();
					int count = opponents.Count;
					for(int i = 0 ; i < count ; i++)
					{
						var opp = opponents[i];
						if(checkTarget(attackController, opp, weapon))
						{
							excllusiveTarget = opp;
							break;
						}
					}
					// The tower is used only when no army member passes checkTarget.
					if(excllusiveTarget == null)
					{
						var opponent = character.getOpponentTower();
						if(checkTarget(attackController, opponent, weapon))
						{
							excllusiveTarget = opponent;
						}
					}
				}
			}
			return excllusiveTarget;
		}

		bool checkTarget(AttackController pAtkCtr, GameCharacterController pTarget, AttackData pWeapon)
		{
			// The null check covers a missing current enemy or tower before range is tested.
			return pTarget != null && pTarget.canBeTarget() && pAtkCtr.isTargetInAttackRange(pWeapon, pTarget, true);
		}

		public override bool onAttack(AttackTactics pAttackTactics)
		{
			var skillData = getSkillData();
			bool activeChance = checkChance();
			// Returns whether the strike fired, letting the caller know the attack was used by the
			// skill.
			if(activeChance)
			{
				doSkillManual();
				return true;
			}
			return false;
		}

		protected override string getSkillAnimation()
		{
			return "skillPassive1";
		}

		public override Rect getEffectRange()
		{
			var pos = getCharacter().transform.position;
			// Rect size comes from the range ellipse of the weapon's maximum attack range.
			var maxAtkRangeEllipse = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
			return new Rect(pos.x, pos.y, maxAtkRangeEllipse.x, maxAtkRangeEllipse.y);
		}
	}
}
