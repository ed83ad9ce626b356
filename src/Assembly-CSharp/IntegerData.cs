/*
 * Holds an int value only as a seed plus an encoded number, both made through ProtectedInteger and
 * decoded on every read; the default is also kept in a ProtectedInteger. Each change of value
 * draws a new seed, and the pair is saved as "seed,encoded".
 */
using System;

namespace ralderix {
	public class IntegerData : FunData {

		int mVirtualValue;
		int mXorValue;
		ProtectedInteger mDefaultValue;

		public IntegerData(int pId): this(pId, 0) {
		}

		public IntegerData(int pId, int pDefaultValue) : base(pId) {
			mDefaultValue = ProtectedInteger.create().setValue(pDefaultValue);
			seedValue (pDefaultValue);
			setDataChanged(false);
		}

		public int getValue() {
			return ProtectedInteger.getValue (mVirtualValue, mXorValue);
		}

		public IntegerData setValue(int pValue) {
			// Because decoded values are compared, setting the same number keeps the current seed
			// and does not mark a change.
			if (getValue () != pValue) {
				seedValue (pValue);
				setDataChanged (true);
			}

			return this;
		}

		public IntegerData addValue(int pValue) {
			return setValue (getValue () + pValue);
		}

		protected override string getSaveString () {
			return string.Format ("{0},{1}", mXorValue, mVirtualValue);
		}

		protected override void loadFromString (string pSaveString) {
			// Writes both fields directly, so loading does not mark the value changed; a string
			// with no comma throws on vals[1].
			string[] vals = pSaveString.Split (','); 
			mXorValue = int.Parse (vals [0]);
			mVirtualValue = int.Parse (vals [1]);
		}

		public override void resetData() {
			setValue (mDefaultValue.getValue ());
		}

		void seedValue (int pTrueValue) {
			mXorValue = ProtectedInteger.seedValue();
			mVirtualValue = ProtectedInteger.setValue (pTrueValue, mXorValue);
		}

		public static IntegerData create (int pId) {
			return new IntegerData (pId);
		}

		public static IntegerData create (int pId, int pDefaultValue) {
			return new IntegerData(pId, pDefaultValue);
		}
	}
}
