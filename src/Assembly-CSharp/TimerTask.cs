using System;

namespace ralderix {
	// A saved countdown in seconds. It is saved as its end on the wall clock (unix milliseconds),
	// so the time the game was closed counts; it ends on the first tick after the end, and the listener gets the seconds left (0 or less).
	public class TimerTask : FunData {

		bool mRunning;
		double mRemainSeconds;
		Action<TimerTask, long> mFinishListener;

		public TimerTask (int pId, TimerTaskManager pManager) : base(pId) {
			pManager.addTask (this);
		}

		public void setTaskFinishListener (Action<TimerTask, long> pListener) {
			mFinishListener = pListener;
		}

		public void start (long pSeconds) {
			mRemainSeconds = pSeconds;
			mRunning = true;
			setDataChanged (true);
		}

		public void addTimeSeconds (int pSeconds) {
			mRemainSeconds += pSeconds;
			setDataChanged (true);
		}

		public bool isRunning () {
			return mRunning;
		}

		public long getRemainSeconds () {
			return mRunning ? Math.Max (0L, (long)Math.Ceiling (mRemainSeconds)) : 0L;
		}

		public void update (double pSeconds) {
			if (!mRunning) {
				return;
			}
			mRemainSeconds -= pSeconds;
			setDataChanged (true);
			if (mRemainSeconds <= 0) {
				mRunning = false;
				if (mFinishListener != null) {
					mFinishListener (this, (long)mRemainSeconds);
				}
			}
		}

		protected override string getSaveString () {
			return mRunning ? (nowMillis () + (long)(mRemainSeconds * 1000)).ToString () : string.Empty;
		}

		protected override void loadFromString (string pSaveString) {
			mRemainSeconds = (long.Parse (pSaveString) - nowMillis ()) / 1000.0;
			mRunning = true;
		}

		public override void resetData () {
			mRunning = false;
			mRemainSeconds = 0;
			setDataChanged (true);
		}

		static long nowMillis () {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		}
	}
}
