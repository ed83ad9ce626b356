using UnityEngine;

namespace ralderix {
	// An effect on screen that a panel can stop or clear (CanvasFX's particles are one).
	public abstract class CustomFX : MonoBehaviour {

		public abstract void stop ();

		public abstract void clear ();
	}
}
