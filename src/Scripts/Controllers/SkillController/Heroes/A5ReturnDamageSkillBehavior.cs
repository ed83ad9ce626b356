/*
 * Passive that listens for its hero being hit. When it is enabled, its chance passes and the
 * attacker stands closer than MIN_DISTANCE, it puts effect id 3 on the attacker for the skill
 * duration and shows a burn effect. The effect carries LogicGeneral.calcPercentage of the received
 * damage by the skill power. setUp subscribes the handler and Dispose unsubscribes it, so the
 * handler stays attached to the hero until Dispose runs.
 */
using UnityEngine;
namespace IdleDefense
{
	public class A5ReturnDamageSkillBehavior : BaseSkillBehavior, System.IDisposable
	{
		private const float MIN_DISTANCE = 1.1f;

		#region implement method
		protected override float onSkillActived ()
		{
			return 0;
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			return new Rect (position.x, position.y, 0, 0);
		}

		protected override bool hasTarget ()
		{
			return true;
		}

		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
		}
		#endregion

		public override SkillBehavior setUp (GameCharacterController pCharacter, AnimationController pAnimationController)
		{
			SkillBehavior behavior = base.setUp (pCharacter, pAnimationController);
			getCharacter ().onGetHitEvent += onGetHitEvent;
			return behavior;
		}

		private void onGetHitEvent (AttackInfo pAttackInfo)
		{
			if (isEnable () && checkChance ()) {
				float distance = getCharacter ().getDistanceToTarget (pAttackInfo.killer);
				if (distance < MIN_DISTANCE) {
					ralderix.NetBigInteger returnDamage = LogicGeneral.calcPercentage (pAttackInfo.damage, getSkillPower ());
					float skillDuration = getSkillDuration ();
					DurationEffect burn = pAttackInfo.killer.addEffect (getCharacter (), 3, skillDuration, getSkillPower ());
					(burn as EffectHp).setInfo (getCharacter (), returnDamage);
					pAttackInfo.killer.showBurnFx (skillDuration);
				}
			}
		}

		/// <summary>
		/// Left empty, so the base per-frame update does not run.
		/// </summary>
		public override void onManagedUpdate (float pSecondsElapsed)
		{
		}

		public void Dispose ()
		{
			getCharacter ().onGetHitEvent -= onGetHitEvent;
		}
	}
}
