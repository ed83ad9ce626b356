/*
 * Holds a long as its xor with a fresh seed from ProtectedInteger's shared Random. setValue draws
 * a new seed on every write, and getValue xors the same seed back, so the two static helpers undo
 * each other.
 */
namespace ralderix {
	// A long kept in memory xor'ed with a random seed (see ProtectedInteger).
	public class ProtectedLong {

		long mVirtualValue;
		int mXorValue;

		public static ProtectedLong create() {
			return new ProtectedLong ().setValue (0);
		}

		public static long setValue(long pTrueValue, int pXorValue) {
			return pTrueValue ^ pXorValue;
		}

		public static long getValue(long pVirtualValue, int pXorValue) {
			return pVirtualValue ^ pXorValue;
		}

		public ProtectedLong setValue(long pValue) {
			mXorValue = ProtectedInteger.seedValue ();
			mVirtualValue = setValue (pValue, mXorValue);
			return this;
		}

		public long getValue() {
			return getValue (mVirtualValue, mXorValue);
		}
	}
}
