using UnityEngine;

namespace ralderix {
	// Shakes a transform (the camera) for a while, fading out; it moves the transform by an offset only, so a follower may move it too.
	public class ShakingEffect {

		Transform mTarget;
		Vector3 mOffset;
		float mDuration;
		float mRemain;
		float mStrength;

		public static ShakingEffect create (Transform pTarget) {
			ShakingEffect effect = new ShakingEffect ();
			effect.mTarget = pTarget;
			return effect;
		}

		public void shake (float pDuration, float pStrength) {
			mDuration = pDuration;
			mRemain = pDuration;
			mStrength = pStrength;
		}

		public void onManagedUpdate (float pSecondsElapsed) {
			if (mRemain <= 0 && mOffset == Vector3.zero) {
				return;
			}
			mRemain -= pSecondsElapsed;
			Vector3 offset = Vector3.zero;
			if (mRemain > 0) {
				float strength = mStrength * mRemain / mDuration;
				offset = new Vector3 (MathUtils.random (-strength, strength), MathUtils.random (-strength, strength), 0);
			}
			mTarget.localPosition += offset - mOffset;
			mOffset = offset;
		}
	}
}
