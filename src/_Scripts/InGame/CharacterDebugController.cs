//using TMPro;
using UnityEngine;

namespace IdleDefense {
	/// <summary>
	/// Public fields here appear in the Unity Inspector as per-character debug readings.
	/// </summary>
	public class CharacterDebugController : MonoBehaviour {
		public bool showDebug;
		public int characterState;
		public int level;
		public string hp;
		public Vector2 velocity;
		public Vector2 standingPoint;
		public string counter;
		public bool canBeTarget;
		private GameCharacterController mTarget;
		public bool insideGameView;
		public string currentWeaponType;
		public string meleeWeapon;
		public string rangeWeapon;
		public int currentZOrder;

		public void init(GameCharacterController pTarget) {
			// Unity defers Destroy to the end of the frame, so the next line still runs before
			// this component is removed.
			Destroy(this);
			mTarget = pTarget;
		}

		public void onManagedUpdate(float pSecondsElapsed) {
		}
	}
}
