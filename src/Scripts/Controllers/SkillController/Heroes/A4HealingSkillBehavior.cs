/*
 * Active heal that picks allies within the hero's main weapon range and sends a healing projectile
 * to each through the hero's ProjectileBulletAttackController. The amount is
 * LogicGeneral.calcPercentage of the hero's computed damage by the skill power. findHealingTarget
 * fills the shared mTargets list; hasTarget reads its first entry and the cast event reads all of
 * it. When A4HeallingAoeSkillBehavior is enabled and its chance passes, every ally in range is
 * healed; otherwise one target is chosen.
 */
using UnityEngine;
using System.Collections.Generic;
namespace IdleDefense
{
	public class A4HealingSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Rebuilt by every findHealingTarget call; holds the allies to heal.
		/// </summary>
		private List<GameCharacterController> mTargets;

		public A4HealingSkillBehavior ()
		{
			mTargets = new List<GameCharacterController> ();
		}

		private AttackData getWeapon ()
		{
			return getCharacter ().getAttackController ().getAttackData (true);
		}

		#region implement method
		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
			GameCharacterController gameCharacter = getCharacter ();
			AnimCfg animCfg = gameCharacter.getAnimationController ().getAnimConfig ();
			if (animCfg.isConfig (8, new string[]{ pAnimationName, pEventName })) {
				findHealingTarget ();
				if (mTargets.Count > 0) {
					AttackController attackController = gameCharacter.getAttackController ();
					ralderix.NetBigInteger damage = attackController.calcReleaseDamage (attackController.getData ().getBiggestAttackData (), false).damage;
					ralderix.NetBigInteger healing = LogicGeneral.calcPercentage (damage, getSkillPower ());
					ProjectileBulletAttackController projectileBulletAttackHandler = getCharacter ().getAttackController () as ProjectileBulletAttackController;
					// Heals are sent only when the attack controller fires projectiles; otherwise
					// the cast has no effect.
					if (projectileBulletAttackHandler != null) {
						for (int i = mTargets.Count, j = 0; j < i; j++) {
							GameCharacterController healingTarget = mTargets [j];
							// When the hero heals itself, the bullet uses the melee bullet z
							// order; for others it uses -1.
							projectileBulletAttackHandler.fireBullet (projectileBulletAttackHandler.obtainBullet (1), healingTarget, true, healing, true, false, healingTarget == gameCharacter ? (int)ZOrderConfig.MELEE_BULLET : -1);
						}
					}
				}
			}
		}

		protected override bool hasTarget ()
		{
			// Passes true so the AOE chance is not rolled here, and only a first target that has
			// lost HP counts.
			findHealingTarget (true);
			return (mTargets.Count > 0 && mTargets [0].getHealthController ().isLostHp ());
		}
		#endregion

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			Vector2 range = LogicGeneral.getEllipseRange (getWeapon ().getMaxAttackRange ());
			return new Rect (position.x, position.y, range.x, range.y);
		}

		private void findHealingTarget (bool pIgnorePassiveSkillCheck = false)
		{
			AttackController attackController = getCharacter ().getAttackController ();
			// healingTarget is the injured non-rabbit ally with the lowest HP. healingTarget2 is
			// the injured A1Rabbit with the lowest HP. healingTarget1 is the nearest other ally
			// found before any injured non-rabbit.
			GameCharacterController healingTarget = null;
			GameCharacterController healingTarget1 = null;
			GameCharacterController healingTarget2 = null;
			AttackData weapon = getWeapon ();
			float minHpPercentage = float.MaxValue, minHpPercentage1 = float.MaxValue, minDistance = float.MaxValue;
			mTargets.Clear ();
			bool aoeHealing = false;
			if (!pIgnorePassiveSkillCheck) {
				A4HeallingAoeSkillBehavior aoeHealingSkill = getCharacter ().getSkillController ().getSkill<A4HeallingAoeSkillBehavior> ();
				if (aoeHealingSkill != null && aoeHealingSkill.isEnable ()) {
					aoeHealing = aoeHealingSkill.checkChance ();
				}
			}
			List<GameCharacterController> mySideArmy = getCharacter ().getMySideArmy ();
			for (int i = 0, count = mySideArmy.Count; i < count; i++) {
				GameCharacterController gameCharacterController = mySideArmy [i];
				// The hero itself always qualifies, even though it skips the range check.
				if (gameCharacterController == getCharacter () || gameCharacterController.canBeTarget () && attackController.isTargetInAttackRange (weapon, gameCharacterController, true)) {
					if (aoeHealing) {
						mTargets.Add (gameCharacterController);
					} else {
						HealthController healthController = gameCharacterController.getHealthController ();
						if (healthController.isLostHp ()) {
							float hpPercentage = healthController.getHpPercentage ();
							if (gameCharacterController is A1Rabbit) {
								if (hpPercentage < minHpPercentage) {
									minHpPercentage = hpPercentage;
									healingTarget2 = gameCharacterController;
								}
							} else {
								if (hpPercentage < minHpPercentage1) {
									minHpPercentage1 = hpPercentage;
									healingTarget = gameCharacterController;
								}
							}
						}
						// Nearest-ally tracking ignores HP and stops once an injured non-rabbit
						// has been found.
						if (healingTarget == null && gameCharacterController != getCharacter ()) {
							float distance = getCharacter ().getDistanceToTarget (gameCharacterController);
							if (distance < minDistance) {
								minDistance = distance;
								healingTarget1 = gameCharacterController;
							}
						}
					}
				}
			}
			// Priority runs injured non-rabbit, then nearest other ally, then injured rabbit, then
			// the hero itself. For example, a rabbit at 20% with a full-HP ally in range picks the
			// full-HP ally.
			GameCharacterController healingTarget3 = getCharacter ();
			if (healingTarget2 != null) {
				healingTarget3 = healingTarget2;
			}
			if (healingTarget != null) {
				healingTarget3 = healingTarget;
			} else if (healingTarget1 != null) {
				healingTarget3 = healingTarget1;
			}
			// Avoids a duplicate when AOE mode has already added the chosen hero.
			if (!mTargets.Contains (healingTarget3)) {
				mTargets.Add (healingTarget3);
			}
		}
	}
}
