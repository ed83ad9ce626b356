/*
 * Passive with no behavior of its own. A4HealingSkillBehavior reads its enabled state and its
 * chance to decide whether to heal every ally in range.
 */
using UnityEngine;
namespace IdleDefense
{
	public class A4HeallingAoeSkillBehavior : BaseSkillBehavior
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
		#endregion
	}
}
