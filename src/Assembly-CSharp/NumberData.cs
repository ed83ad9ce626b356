/*
 * Holds a long value as an int seed from ProtectedInteger plus a long encoded by ProtectedLong,
 * decoded on each read; the default lives in a ProtectedLong. A new value draws a new seed, and
 * the pair is saved as "seed,encoded".
 */
using System;

namespace ralderix {
	public class NumberData: FunData {

		long mVirtualValue;
		int mXorValue;
		ProtectedLong mDefaultValue;

		public NumberData(int pId): this(pId, 0) {
		}

		public NumberData(int pId, long pDefaultValue) : base(pId) {
			mDefaultValue = ProtectedLong.create().setValue(pDefaultValue);
			seedValue (pDefaultValue);
			setDataChanged(false);
		}

		public long getValue() {
			return ProtectedLong.getValue (mVirtualValue, mXorValue);
		}

		public NumberData setValue(long pValue) {
			// Equal values leave the seed as it is and the changed flag untouched.
			if (getValue () != pValue) {
				seedValue (pValue);
				setDataChanged (true);
			}

			return this;
		}

		public NumberData addValue(long pValue) {
			return setValue (getValue () + pValue);
		}

		protected override string getSaveString () {
			return string.Format ("{0},{1}", mXorValue, mVirtualValue);
		}

		/// <summary>
		/// Sets both fields without marking a change; the seed parses as an int and the encoded
		/// part as a long.
		/// </summary>
		protected override void loadFromString (string pSaveString) {
			string[] vals = pSaveString.Split (','); 
			mXorValue = int.Parse (vals [0]);
			mVirtualValue = long.Parse (vals [1]);
		}

		public override void resetData() {
			setValue (mDefaultValue.getValue ());
		}

		void seedValue (long pTrueValue) {
			mXorValue = ProtectedInteger.seedValue();
			mVirtualValue = ProtectedLong.setValue (pTrueValue, mXorValue);
		}

		public static NumberData create (int pId) {
			return new NumberData (pId);
		}

		public static NumberData create (int pId, long pDefaultValue) {
			return new NumberData(pId, pDefaultValue);
		}
	}
}
