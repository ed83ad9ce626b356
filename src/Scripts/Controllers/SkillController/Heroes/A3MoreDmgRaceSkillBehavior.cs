/*
 * Passive skill that, while enabled, replaces outgoing damage with LogicGeneral.calcPercentage of
 * that damage by the skill power whenever the target's race equals the race given to setRace. It
 * has no cast, always reports a target and has a zero-size range.
 */
using UnityEngine;
namespace IdleDefense
{
	internal class A3MoreDmgRaceSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Race id to match; it stays 0 until setRace is called.
		/// </summary>
		private int mSpecRace;

		public A3MoreDmgRaceSkillBehavior setRace(int pRace)
		{
			mSpecRace = pRace;
			return this;
		}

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

		public override void onReleaseDamage (AttackTactics pAttackTactics, bool pCrit, ref ralderix.NetBigInteger pDamage)
		{
			if (isEnable ()) {
				if (pAttackTactics.target.getData ().getRace () == mSpecRace) {
					// bonus % damage
					pDamage = LogicGeneral.calcPercentage (pDamage, getSkillPower ());
				}
			}
		}
		#endregion
	}
}
