using System;

namespace ralderix {
	// The times the game asks for: since the device booted, the wall clock, now.
	public class TimeManager {

		RGame mGame;

		public TimeManager (RGame pGame) {
			mGame = pGame;
		}

		public long getMillisSinceBoot () {
			return Environment.TickCount64;
		}

		// no time server answers this build: the device's clock stands for it
		public long getCurrentServerSeconds () {
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
		}

		public DateTime getNow () {
			return DateTime.Now;
		}

		public void onApplicationFocus (bool pFocus) {
			// the clocks are read when asked, and TimerTaskManager counts the time spent away: nothing to resync
		}
	}
}
