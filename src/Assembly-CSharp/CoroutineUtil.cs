using System.Collections;
using UnityEngine;

namespace ralderix {
	public static class CoroutineUtil {

		// runs on RGame, which lives through every scene
		public static Coroutine StartCoroutine (IEnumerator pRoutine) {
			return RGame.getInstance ().StartCoroutine (pRoutine);
		}

		// waits in real time, also while the game is paused (timeScale 0)
		public static IEnumerator WaitForRealSeconds (float pSeconds) {
			while (pSeconds > 0) {
				yield return null;
				pSeconds -= Time.unscaledDeltaTime;
			}
		}
	}
}
