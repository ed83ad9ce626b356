/*
 * Tracks one timed, stackable effect: mSecondsRemain above 0 counts down, 0 means inactive, and
 * below 0 means permanent. Subclasses hook into start and finish.
 */
using UnityEngine;

namespace IdleDefense {
	public class DurationEffect {
		private int mId;
		private float mSecondsRemain;
		private long mEffectPower;

		public DurationEffect(int pId) {
			mId = pId;
		}

		public bool isActive() {
			return mSecondsRemain != 0;
		}

		public int getId() {
			return mId;
		}

		public long getEffectValue()
		{
			return isActive() ? mEffectPower : 0;
		}

		public virtual void onManagedUpdate(float pSecondsElapsed) {
			if (mSecondsRemain > 0) {
				mSecondsRemain -= pSecondsElapsed;

				if (mSecondsRemain <= 0) {
					onSkillFinished();
				}
			}
		}

		public void reset() {
			mSecondsRemain = 0;
			mEffectPower = 0;
		}

		/// <summary>
		/// Start
		/// </summary>
		/// <param name="pDuration">lasting time, pass -1 to last for the entire game</param>
		/// <param name="pPower">power</param>
		public DurationEffect startEffect(float pDuration, long pPower) {
			// A permanent effect restarted with a duration becomes timed; otherwise positive
			// durations stack, e.g. 3 s left plus 5 gives 8, while power is replaced rather than
			// added.
			if (mSecondsRemain < 0)
				mSecondsRemain = 0;

			if (pDuration < 0) {
				mSecondsRemain = pDuration;
			} else {
				mSecondsRemain += pDuration;
			}

			mEffectPower = pPower;
			onSkillStart();
			return this;
		}

		protected virtual void onSkillStart() {
		}

		protected virtual void onSkillFinished() {
			// The countdown can overshoot below zero; forcing 0 keeps that from reading as
			// permanent, so overrides must call base.
			mSecondsRemain = 0;
		}
	}
}
