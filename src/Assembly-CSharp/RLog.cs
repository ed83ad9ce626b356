using UnityEngine;

namespace ralderix {
	public static class RLog {

		// a release build logs nothing
		public static void setEnable (bool pEnable) {
			Debug.unityLogger.logEnabled = pEnable;
		}
	}
}
