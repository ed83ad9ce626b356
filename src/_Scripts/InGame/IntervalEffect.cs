/*
 * Ticks a timed effect at most once per update, and only while it is still active after the
 * countdown, keeping leftover time. For example, interval 1 with 0.6 s frames ticks on frame 2 and
 * keeps 0.2.
 */
using UnityEngine;

namespace IdleDefense {
	public abstract class IntervalEffect : DurationEffect {
		private float mInterval;
		private float mSecondsElapsed;

		public override void onManagedUpdate(float pSecondsElapsed) {
			base.onManagedUpdate(pSecondsElapsed);
			if (isActive()) {
				mSecondsElapsed += pSecondsElapsed;
				if (mSecondsElapsed >= mInterval) {
					mSecondsElapsed -= mInterval;
					onIntervalEffect();
				}
			}
		}

		protected abstract void onIntervalEffect();

		public IntervalEffect(int pId, float pInterval) : base(pId) {
			mInterval = pInterval;
		}
	}
}
