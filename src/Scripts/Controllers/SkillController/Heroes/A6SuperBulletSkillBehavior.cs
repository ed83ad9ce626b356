/*
 * Active shot fired through the hero's ProjectileBulletAttackController on the config-8 cast
 * event. findTarget prefers the first boss or mini-boss in weapon range; otherwise it picks at
 * random among in-range enemies and the opposing tower. A boss receives
 * LogicGeneral.calcPercentage of the hero's computed damage by the skill power, and any other
 * target receives the full damage. With no target, a default bullet is shot straight ahead to the
 * weapon's max range.
 */
using UnityEngine;
using System.Collections.Generic;
namespace IdleDefense
{
	public class A6SuperBulletSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Scratch list of non-boss candidates, cleared on each findTarget call.
		/// </summary>
		private List<GameCharacterController> mTargetList;

		public A6SuperBulletSkillBehavior ()
		{
			mTargetList = new List<GameCharacterController> ();
		}

		private AttackData getWeapon ()
		{
			return getCharacter ().getAttackController ().getAttackData (true);
		}

		#region implement method
		protected override bool hasTarget ()
		{
			GameCharacterController gameCharacter = getCharacter ();
			AttackController attackController = gameCharacter.getAttackController ();
			AttackData weapon = getWeapon ();
			List<GameCharacterController> opponentArmy = gameCharacter.getOpponentArmy ();
			// Checks only enemy units, not the tower, so the cast waits for an enemy in range even
			// though findTarget may then pick the tower.
			for (int i = 0, count = opponentArmy.Count; i < count; i++) {
				GameCharacterController gameCharacterController = opponentArmy [i];
				if (gameCharacterController.canBeTarget () && attackController.isTargetInAttackRange (weapon, gameCharacterController, true))
					return true;
			}
			return false;
		}

		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
			GameCharacterController gameCharacter = getCharacter ();
			AnimCfg animCfg = gameCharacter.getAnimationController ().getAnimConfig ();
			if (animCfg.isConfig (8, new string[]{ pAnimationName, pEventName })) {
				AttackData weapon = getWeapon ();
				GameCharacterController target = findTarget (weapon);
				GameCharacterController ano = getCharacter ();
				ProjectileBulletAttackController projectileBulletAttackController = ano.getAttackController () as ProjectileBulletAttackController;
				if (projectileBulletAttackController != null) {
					AttackController attackController = gameCharacter.getAttackController ();
					ralderix.NetBigInteger damage = attackController.calcReleaseDamage (attackController.getData ().getBiggestAttackData (), false).damage;
					ralderix.NetBigInteger healing = LogicGeneral.calcPercentage (damage, getSkillPower ());
					if (target != null) {
						// The value named healing is used as damage here, and only for bosses.
						projectileBulletAttackController.fireBullet (projectileBulletAttackController.obtainBullet (1), target, false, target.getData ().isBossOrMiniBoss () ? healing : damage, true, false);
					} else {
						Vector3 position = ano.transform.position;
						float xfire = position.x;
						// Aim height varies randomly by up to 0.2 either way. The x position is
						// max range in the facing direction, so range 3 while facing left lands 3
						// units left.
						float yfire = position.y + ralderix.MathUtils.random (-0.2f, 0.2f);
						int dir = ano.isFaceToLeft () ? -1 : 1;
						projectileBulletAttackController.fireBullet (projectileBulletAttackController.obtainDefaultBullet (), new Vector3 (xfire + dir * weapon.getMaxAttackRange (), yfire, position.z), Vector2.zero, yfire, null, false, damage, true, false);
					}
				}
			}
		}
		#endregion

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			Vector2 range = LogicGeneral.getEllipseRange (getWeapon ().getMaxAttackRange ());
			return new Rect (position.x, position.y, range.x, range.y);
		}

		private GameCharacterController findTarget (AttackData pWeapon)
		{
			return findTarget<GameCharacterController> (pWeapon, getCharacter ().getOpponentArmy ());
		}

		private GameCharacterController findTarget<T> (AttackData pWeapon, List<T> pEnemyList) where T : GameCharacterController
		{
			GameCharacterController gameCharacter = getCharacter ();
			mTargetList.Clear ();
			GameCharacterController bossTarget = null;
			AttackController attackController = gameCharacter.getAttackController ();
			AttackData bulletAttackData = pWeapon;
			// A null weapon yields no target.
			if (bulletAttackData != null) {
				for (int i = 0, size = pEnemyList.Count; i < size; i++) {
					GameCharacterController gameCharacterController = (GameCharacterController)pEnemyList [i];
					if (gameCharacterController.canBeTarget ()) {
						if (attackController.isTargetInAttackRange (bulletAttackData, gameCharacterController, true)) {
							// The first boss ends the scan, so non-bosses seen before it are
							// dropped.
							if (gameCharacterController.getData ().isBossOrMiniBoss ()) {
								bossTarget = gameCharacterController;
								break;
							} else {
								mTargetList.Add (gameCharacterController);
							}
						}
					}
				}
				// The tower joins the random pool only when no boss is in range.
				if (bossTarget == null) {
					TowerController oppositedTower = gameCharacter.getOpponentTower ();
					if (attackController.isTargetInAttackRange (bulletAttackData, oppositedTower, true)) {
						mTargetList.Add (oppositedTower);
					}
					if (mTargetList.Count > 0) {
						bossTarget = ralderix.MathUtils.random (mTargetList);
					}
				}
			}
			return bossTarget;
		}
	}
}
