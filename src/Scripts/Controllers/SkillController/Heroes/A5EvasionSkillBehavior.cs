/*
 * Passive that answers a query for effect id 6 with the skill power when it is made outside a
 * skill use and its chance roll passes; other queries go to the base. The chance is rolled on each
 * matching query.
 */
using UnityEngine;
namespace IdleDefense
{
	internal class A5EvasionSkillBehavior : BaseSkillBehavior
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

		public override long getEffectValue (int pId, bool pUseSkill)
		{
			if (!pUseSkill && pId == 6 && checkChance ())
				return getSkillPower ();
			return base.getEffectValue (pId, pUseSkill);
		}
		#endregion
	}
}
