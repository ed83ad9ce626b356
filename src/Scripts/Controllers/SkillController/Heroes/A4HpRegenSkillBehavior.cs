/*
 * Passive regen that, while enabled, adds the skill power as an HP percentage to every targetable
 * ally once per accumulated second.
 */
using UnityEngine;
using System.Collections.Generic;
namespace IdleDefense
{
	public class A4HpRegenSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Carries elapsed time between frames.
		/// </summary>
		private float mSecondsElapsed = 0;

		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
		}

		protected override bool hasTarget ()
		{
			return true;
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			return new Rect (position.x, position.y, 0, 0);
		}

		public override void onManagedUpdate (float pSecondsElapsed)
		{
			base.onManagedUpdate (pSecondsElapsed);
			if (isEnable ()) {
				mSecondsElapsed += pSecondsElapsed;
				// Ticks at most once per call and keeps the remainder, so frames of 0.7 s and 0.5
				// s tick once and leave 0.2 s.
				if (mSecondsElapsed >= 1f) {
					mSecondsElapsed -= 1f;
					List<GameCharacterController> mySideArmy = getCharacter ().getMySideArmy ();
					ralderix.NetBigInteger hpRegenInt = ralderix.NetBigInteger.create (getSkillPower ());
					for (int i = 0, count = mySideArmy.Count; i < count; i++) {
						GameCharacterController gameCharacterController = mySideArmy [i];
						if (gameCharacterController.canBeTarget ()) {
							gameCharacterController.getHealthController ().addHpPercentage (hpRegenInt);
						}
					}
				}
			}
		}
	}
}
