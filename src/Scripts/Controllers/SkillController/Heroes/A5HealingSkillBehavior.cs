/*
 * Self-heal cast. On the config-8 cast event it adds the skill power as an HP percentage to the
 * hero.
 */
using UnityEngine;
namespace IdleDefense
{
	public class A5HeallingSkillBehavior : BaseSkillBehavior
	{
		#region implement method
		protected override bool hasTarget ()
		{
			// Casting is allowed at or below 0.5, so a hero at exactly half HP qualifies.
			return getCharacter ().getHealthController ().getHpPercentage () <= 0.5f;
		}

		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
			GameCharacterController gameCharacter = getCharacter ();
			AnimCfg animCfg = gameCharacter.getAnimationController ().getAnimConfig ();
			if (animCfg.isConfig (8, new string[]{ pAnimationName, pEventName })) {
				gameCharacter.getHealthController ().addHpPercentage (ralderix.NetBigInteger.create (getSkillPower ()));
			}
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			return new Rect (position.x, position.y, 0, 0);
		}
		#endregion
	}
}
