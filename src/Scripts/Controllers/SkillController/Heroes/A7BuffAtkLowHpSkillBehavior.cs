/*
 * Passive checked again on each hit taken. Below half HP it adds effect id 1 with no expiry (-1)
 * and the skill power; otherwise it removes that effect. Healing above half keeps the buff until
 * the next hit.
 */
using UnityEngine;
namespace IdleDefense
{
	public class A7BuffAtkLowHpSkillBehavior : BaseSkillBehavior
	{
		#region implement method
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

		public override void onCharacterGetHit (GameCharacterController pKiller)
		{
			base.onCharacterGetHit (pKiller);
			if (getCharacter ().getHealthController ().getHpPercentage () < .5f) {
				getCharacter ().addEffect (this, 1, -1, getSkillPower ());
			} else {
				getCharacter ().removeEffect (this, 1);
			}
		}
		#endregion
	}
}
