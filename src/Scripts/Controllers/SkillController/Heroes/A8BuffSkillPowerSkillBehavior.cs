/*
 * Passive that grants effect id 7 with the skill power and no expiry. It goes to every other
 * non-rabbit ally when its own hero spawns, and to each later spawned character of the same type.
 * When its own hero dies, it removes effect 7 given by that hero from the whole side.
 */
using UnityEngine;
using System.Collections.Generic;
namespace IdleDefense
{
	internal class A8BuffSkillPowerSkillBehavior : BaseSkillBehavior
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
					GameCharacterController target = mySideArmy [i];
					// The hero never buffs itself.
					if (target != getCharacter ()) {
						buffSkillPowerForTarget (target);
					}
				}
			} else if (character.getCharacterType () == getCharacter ().getCharacterType ()) {
				buffSkillPowerForTarget (character);
			}
		}

		public override void onAnCharacterDeath (GameCharacterDeath pEvent)
		{
			base.onAnCharacterDeath (pEvent);
			if (pEvent.character == getCharacter ()) {
				List<GameCharacterController> mySideArmy = getCharacter ().getMySideArmy ();
				for (int i = 0, count = mySideArmy.Count; i < count; i++)
					mySideArmy [i].removeEffect (getCharacter (), 7);
			}
		}
		#endregion

		private void buffSkillPowerForTarget (GameCharacterController pTarget)
		{
			if (!(pTarget is A1Rabbit)) {
				pTarget.addEffect (getCharacter (), 7, -1, getSkillPower ());
			}
		}
	}
}
