/*
 * Active skill that turns one enemy into a pooled dummy pig, hits it and briefly blocks it.
 * setUp(Transform) supplies the effect prefab, and the overriding setUp caches the pig prefab used
 * in the eligibility check, so both must run before a cast; A3SkillController makes the first call
 * after equipping. Targets are scanned from the end of the opponent army. Each must be targetable,
 * able to transform into the pig, not an A1Rabbit, and within range of the widest-range weapon.
 */
using UnityEngine;

namespace IdleDefense
{
	public class A3PigTransformSkillBehavior : BaseSkillBehavior
	{
		private GameCharacterInfo mDummyPig;
		private Transform mSkillFx;

		public A3PigTransformSkillBehavior setUp (Transform pSkillFx)
		{
			mSkillFx = pSkillFx;
			return this;
		}

		private AttackData getWeapon ()
		{
			return getCharacter ().getAttackController ().getWidestRangeWeapon ();
		}

		public override SkillBehavior setUp (GameCharacterController pCharacter, AnimationController pAnimationController)
		{
			SkillBehavior result = base.setUp (pCharacter, pAnimationController);
			mDummyPig = pCharacter.getGameManager ().getPoolsManager ().getDummyPigPrefab ();
			return result;
		}

		#region implement method
		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
			GameCharacterController gameCharacter = getCharacter ();
			AnimCfg animCfg = gameCharacter.getAnimationController ().getAnimConfig ();
			// Acts only on the cast animation event matching config 8; other events are ignored.
			if (animCfg.isConfig (8, new string[]{ pAnimationName, pEventName })) {
				GameCharacterController target = findTarget ();
				if (target != null) {
					PoolsManager poolsManager = gameCharacter.getGameManager ().getPoolsManager ();
					GameCharacterInfo pigInfo = poolsManager.spawnDummyPig ();
					// The pig is parented under the target with a reset transform, so it sits on
					// the target.
					pigInfo.transform.SetParent (target.transform);
					ralderix.UIHelper.resetTransform (pigInfo.transform);
					// The pig's stats come from GameData, chosen by the target's average attack
					// speed.
					target.transformTo (pigInfo, GameData.getInstance ().getDummyPig (target.getData ().getAverageAttackSpeed ()), this);
					ralderix.NetBigInteger damage = gameCharacter.getAttackController ().getAttackData (true).getDamage (false);
					// The bonus uses half the skill power with integer division, so a power of 7
					// uses 3.
					ralderix.NetBigInteger bonusValue = LogicGeneral.calcBonusValue (damage, getSkillPower () / 2L, true);
					target.getHit (new AttackInfo (gameCharacter, bonusValue, false, true));
					// The block lasts a fixed 1.5 seconds, separate from the skill duration.
					target.onBlocked (1.5f);
					OneTimeFxController fx = poolsManager.obtainHitFx (mSkillFx);
					fx.show (target.transform.position, target.getCurrentZOrder () + 1);
				}
			}
		}

		protected override bool hasTarget ()
		{
			// Skips the transform check, so it can report a target that the cast then rejects, in
			// which case the cast does nothing.
			return findTarget (true) != null;
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			Vector2 range = LogicGeneral.getEllipseRange (getWeapon ().getMaxAttackRange ());
			return new Rect (position.x, position.y, range.x, range.y);
		}
		#endregion

		private GameCharacterController findTarget (bool pIgnoreTransformCheck = false)
		{
			return findTarget<GameCharacterController> (getCharacter ().getOpponentArmy (), pIgnoreTransformCheck);
		}

		private GameCharacterController findTarget<T> (System.Collections.Generic.List<T> pTargetList, bool pIgnoreTransformCheck = false) where T : GameCharacterController
		{
			int size = pTargetList.Count;
			if (size > 0) {
				GameCharacterController holder = getCharacter ();
				AttackController craig = holder.getAttackController ();
				AttackData biggestAttackData = getWeapon ();

				// Walks backwards and returns the first match, so later entries in the list take
				// priority.
				for (int i = size - 1; i >= 0; i--) {
					GameCharacterController target = pTargetList [i];
					if (target.canBeTarget ()) {
						if (pIgnoreTransformCheck || target.canTransformTo (mDummyPig)) {
							if (!(target is A1Rabbit)) {
								if (craig.isTargetInAttackRange (biggestAttackData, target, true)) {
									return target;
								}
							}
						}
					}
				}
			}
			return null;
		}
	}
}
