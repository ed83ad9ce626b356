/*
 * Active cast that, on the config-8 event, adds effect id 4 from this skill to every targetable
 * ally except A1Rabbit. It also shows an atk buff effect on each for the skill duration.
 */
using UnityEngine;
using System.Collections.Generic;
namespace IdleDefense
{
	public class A7BuffDmgSkillBehavior : BaseSkillBehavior
	{
		#region implement method
		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
			GameCharacterController gameCharacter = getCharacter ();
			AnimCfg animCfg = gameCharacter.getAnimationController ().getAnimConfig ();
			if (animCfg.isConfig (8, new string[]{ pAnimationName, pEventName })) {
				List<GameCharacterController> mySideArmy = gameCharacter.getMySideArmy ();
				buffDmgForTargets (mySideArmy);
			}
		}

		protected override bool hasTarget ()
		{
			return true;
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			// A large fixed rect instead of weapon range, since allies anywhere on the side are
			// buffed.
			return new Rect (position.x, position.y, 1000f, 1000f);
		}
		#endregion

		private void buffDmgForTargets (List<GameCharacterController> pTargetList)
		{
			for (int i = 0, count = pTargetList.Count; i < count; i++) {
				GameCharacterController target = pTargetList [i];
				if (target.canBeTarget () && !(target is A1Rabbit)) {
					target.addEffect (getCharacter (), 4, this);
					target.showPassiveBuffFx ("atk");
					ParticleSpineFX fx = target.showFx (target.getGameManager ().getPoolsManager ().getAtkFxPrefab (), getSkillDuration ());
					// Lifts the pooled effect one unit above the ally's origin.
					fx.container.transform.localPosition = new Vector3 (0, 1, 0);
				}
			}
		}
	}
}
