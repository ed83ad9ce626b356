using System;

namespace ralderix {
	// An int kept in memory xor'ed with a random seed, so that its true value is never stored as is.
	public class ProtectedInteger {

		static Random mRandom = new Random ();

		int mVirtualValue;
		int mXorValue;

		public static ProtectedInteger create() {
			return new ProtectedInteger ().setValue (0);
		}

		public static int seedValue() {
			lock (mRandom) {
				return mRandom.Next ();
			}
		}

		public static int setValue(int pTrueValue, int pXorValue) {
			return pTrueValue ^ pXorValue;
		}

		public static int getValue(int pVirtualValue, int pXorValue) {
			return pVirtualValue ^ pXorValue;
		}

		public ProtectedInteger setValue(int pValue) {
			mXorValue = seedValue ();
			mVirtualValue = setValue (pValue, mXorValue);
			return this;
		}

		public int getValue() {
			return getValue (mVirtualValue, mXorValue);
		}
	}
}
