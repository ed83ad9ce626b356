/*
 * Passive that raises max HP on spawn events. When its own hero spawns, it resets every ally,
 * itself included. Afterwards it resets each newly spawned character of the same character type.
 */
using UnityEngine;
using System.Collections.Generic;
namespace IdleDefense
{
	internal class A8BuffMaxHpSkillBehavior : BaseSkillBehavior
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

		public override void onAnCharacterSpawn (GameCharacterSpawn pEvent)
		{
			base.onAnCharacterSpawn (pEvent);
			GameCharacterController character = pEvent.character;
			if (character == getCharacter ()) {
				// buff for all in team
				List<GameCharacterController> mySideArmy = getCharacter ().getMySideArmy ();
				for (int i = 0, count = mySideArmy.Count; i < count; i++) {
					buffMaxHpForTarget (mySideArmy [i]);
				}
			} else if (character.getCharacterType () == getCharacter ().getCharacterType ()) {
				buffMaxHpForTarget (character);
			}
		}
		#endregion

		private void buffMaxHpForTarget (GameCharacterController pTarget)
		{
			// Max HP is computed from the data HP each time, by calcPercentage with the skill
			// power. resetData then receives Zero as its second argument while the target is
			// inside the game view, and null otherwise.
			ralderix.NetBigInteger maxHp = LogicGeneral.calcPercentage (pTarget.getData ().getHp (), getSkillPower ());
			pTarget.getHealthController ().resetData (maxHp, pTarget.isInsideGameView () ? ralderix.NetBigInteger.Zero : null);
		}
	}
}
