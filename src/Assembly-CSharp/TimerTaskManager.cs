using System;
using System.Collections.Generic;

namespace ralderix {
	// Ticks every TimerTask. A frame counts its delta time, or the time that really passed if that is longer (the app was suspended).
	public class TimerTaskManager {

		RGame mGame;
		List<TimerTask> mTasks = new List<TimerTask> ();
		long mLastMillis = -1;

		public TimerTaskManager (RGame pGame) {
			mGame = pGame;
		}

		public void addTask (TimerTask pTask) {
			mTasks.Add (pTask);
		}

		public void update (float pDeltaTime) {
			long now = Environment.TickCount64;
			double seconds = mLastMillis < 0 ? pDeltaTime : Math.Max (pDeltaTime, (now - mLastMillis) / 1000.0);
			mLastMillis = now;
			for (int i = 0; i < mTasks.Count; i++) {
				mTasks [i].update (seconds);
			}
		}
	}
}
