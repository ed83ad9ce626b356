/*
 * A volley skill that fires three arrows on its cast event, or six when the bonus-shots skill's
 * chance succeeds. findTarget collects in-range opponents and the tower, sorts them by distance
 * and splits them by side of the caster. It then points mTargetList at one side and trims it to
 * three entries. The volley cycles through that list, and with no target each arrow flies straight
 * ahead to the weapon's maximum range.
 */
using UnityEngine;
using ralderix;
using System;
using System.Collections.Generic;

namespace IdleDefense
{
	public class A2TripleArrowSkillBehavior : BaseSkillBehavior
	{
		const int				MAX_TARGET = 3;
		/// <summary>
		/// After findTarget this points at one of the side lists rather than its own list.
		/// </summary>
		List<GameCharacterController>		mTargetList;
		List<GameCharacterController>		mLeftTargetList;
		List<GameCharacterController>		mRightTargetList;

		public A2TripleArrowSkillBehavior()
		{
			mTargetList = new List<GameCharacterController>();
			mLeftTargetList = new List<GameCharacterController>();
			mRightTargetList = new List<GameCharacterController>();
		}

		AttackData getWeapon()
		{
			// Uses the widest-range weapon for both range checks and the no-target flight
			// distance.
			return getCharacter().getAttackController().getWidestRangeWeapon();
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			var character = getCharacter();
			var animCfg = character.getAnimationController().getAnimConfig();
			if(animCfg.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
			{
				var weapon = getWeapon();
				findTarget(weapon);
				var caster = getCharacter();
				var attackContr = character.getAttackController();
				var dmg = attackContr.calcReleaseDamage(attackContr.getData().getBiggestAttackData(), false, false).damage;
				var tripleShotDmg = LogicGeneral.calcPercentage(dmg, getSkillPower());
				GameCharacterController target = null;
				int index = 0;
				int count = mTargetList.Count;
				// 3 shots normally, 6 when getBonusShots succeeds.
				long total = MAX_TARGET + getBonusShots();
				for(int i = 0 ; i < total ; i++)
				{
					// Round-robin over targets: 2 targets and 6 shots give A,B,A,B,A,B; with no
					// targets, target stays null.
					if(index < count)
					{
						target = mTargetList[index];
						index ++;
						if(index >= count)
						{
							index = 0;
						}
					}
					var projectileController = caster.getAttackController() as ProjectileBulletAttackController;
					if(projectileController != null)
					{
						if(target != null)
						{
							projectileController.fireBullet(projectileController.obtainBullet(1), target, false,
															tripleShotDmg, true, false, -1f);
						}
						else
						{
							// With no target, the arrow flies horizontally in the facing direction
							// with small vertical jitter.
							var casterPos = caster.transform.position;
							var x = casterPos.x;
							var y = casterPos.y + MathUtils.random(-0.2f, 0.2f);
							var dir = caster.isFaceToLeft() ? -1 : 1;
							projectileController.fireBullet(projectileController.obtainBullet(1), new Vector3(x + dir * weapon.getMaxAttackRange(), y, casterPos.z), Vector2.zero, y, null, false,
															tripleShotDmg, true, false, -1f);
						}
					}
				}
			}
		}
		
		protected override bool hasTarget()
		{
			var character = getCharacter();
			var attackController = character.getAttackController();
			var weapon = getWeapon();
			if(weapon != null)
			{
				var opponents = character.getOpponentArmy();
				int count = opponents.Count;
				for(int i = 0 ; i < count ; i++)
				{
					var opp = opponents[i];
					if(opp.canBeTarget() && attackController.isTargetInAttackRange(weapon, opp, true))
					{
						return true;
					}
				}			
			}
			return false;
		}

		public override Rect getEffectRange()
		{
			var pos = getCharacter().transform.position;
			var maxAtkRangeEllipse = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
			return new Rect(pos.x, pos.y, maxAtkRangeEllipse.x, maxAtkRangeEllipse.y);
		}

		void findTarget(AttackData pWeapon)
		{
			findTarget(pWeapon, getCharacter().getOpponentArmy());
		}

		void findTarget<T>(AttackData pWeapon, List<T> pEnemyList) where T : GameCharacterController
		{
			var character = getCharacter();
			// A fresh list replaces an alias, so that collecting into mTargetList doesn't fill a
			// side list that is then appended to while it is being read.
			if(mTargetList == mLeftTargetList || mTargetList == mRightTargetList)
			{
				mTargetList = new List<GameCharacterController>();
			}
			mTargetList.Clear();
			mLeftTargetList.Clear();
			mRightTargetList.Clear();
			var attackController = character.getAttackController();
			var weapon = pWeapon;
			if(weapon != null)
			{
				int count = pEnemyList.Count;
				for(int i = 0 ; i < count ; i++)
				{
					var opp = pEnemyList[i];
					if(opp.canBeTarget() && attackController.isTargetInAttackRange(weapon, opp, true))
					{
						mTargetList.Add(opp);
					}
				}			
				var opponent = character.getOpponentTower();
				if(attackController.isTargetInAttackRange(weapon, opponent, true))
				{
					mTargetList.Add(opponent);
				}

				mTargetList.Sort(sortTargetByDistance);
				//split
				int totalTargets = mTargetList.Count;
				bool hasExactMiddle = false;
				// Walks from farthest to nearest, so each side list ends up ordered farthest
				// first.
				for(int i = totalTargets - 1 ; i >= 0 ; i--)
				{
					var isLeft = mTargetList[i].transform.position.x < getCharacter().transform.position.x;
					if(isLeft)
					{
						mLeftTargetList.Add(mTargetList[i]);
						// hasExactMiddle is set only when the nearest target is on the left.
						if(i == 0)
						{
							hasExactMiddle = true;
						}
					}
					else
					{
						mRightTargetList.Add(mTargetList[i]);
					}
				}
				//pick up the left or right
				var leftTotal = mLeftTargetList.Count;
				var rightTotal = mRightTargetList.Count;
				// Unequal counts, unless both sides have at least three, select the larger side:
				// left 2 and right 1 picks left. Equal counts, including 0 and 0, or both sides at
				// three or more, select the nearest target's side.
				if(!(leftTotal >= MAX_TARGET && rightTotal >= MAX_TARGET) && leftTotal != rightTotal)
				{
					mTargetList = leftTotal > rightTotal ? mLeftTargetList : mRightTargetList;
				}
				else
				{
					mTargetList = hasExactMiddle ? mLeftTargetList : mRightTargetList;
				}

				if(mTargetList.Count > MAX_TARGET) //we need a maximum number of target
				{
					// Keeps the first MAX_TARGET entries of the chosen side list.
					for(int i = mTargetList.Count - 1 ; i >= MAX_TARGET ; i--)
					{
						mTargetList.RemoveAt(i);
					}
				}
			}
		}

		int sortTargetByDistance(GameCharacterController p1, GameCharacterController p2)
		{
			// Sorts in ascending order of distance from the caster.
			return getCharacter().getDistanceToTarget(p1).CompareTo(getCharacter().getDistanceToTarget(p2));
		}

		long getBonusShots()
		{
			var doubleArrow = getCharacter().getSkillController().getSkill<A2BonusShotsSkillBehaviour>();
			// The bonus skill's chance is rolled once per cast, and success adds a second full set
			// of MAX_TARGET shots.
			if(doubleArrow != null && doubleArrow.checkChance())
			{
				return MAX_TARGET;
			}
			return 0;
		}
	}
}
