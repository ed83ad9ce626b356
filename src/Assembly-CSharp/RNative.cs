using System;

namespace ralderix {
	// The phone's own calls; off the phone, a toast is printed on the console (as the local-notification stand-in prints its
	// notices), whatever the game's log switch.
	public static class RNative {

		public static long getMillisSinceBoot () {
			return Environment.TickCount64;
		}

		// the build's version code; this is the first build
		public static int getVersionCode () {
			return 1;
		}

		public static void showToast (string pMessage) {
			Console.WriteLine ("[Toast] " + pMessage);
		}
	}
}
