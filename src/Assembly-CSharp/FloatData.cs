/*
 * Keeps a float value, saved as an invariant-culture string (1.5 is saved as "1.5"), with a
 * default it can reset to.
 */
using System.Globalization;

namespace ralderix {
	public class FloatData: FunData {
		float mValue;
		float mDefaulValue;

		public FloatData(int pId): this(pId, 0) {
		}

		public FloatData(int pId, float pDefaultValue) : base(pId) {
			mDefaulValue = pDefaultValue;
			// mValue starts at 0, so a nonzero default marks the value changed; the next line
			// clears that so construction never counts as an edit.
			setValue (pDefaultValue);
			setDataChanged(false);
		}

		public float getValue() {
			return mValue;
		}

		public FloatData setValue(float pValue) {
			if (mValue != pValue) {
				mValue = pValue;
				setDataChanged (true);
			}
			return this;
		}

		public FloatData addValue(float pValue) {
			return setValue (getValue () + pValue);
		}

		protected override string getSaveString () {
			return getValue ().ToString (CultureInfo.InvariantCulture);
		}

		protected override void loadFromString (string pSaveString) {
			float tValue;
			// Tries the invariant format first, then float.Parse with the current culture, which
			// throws if that also fails.
			if (!float.TryParse(pSaveString, NumberStyles.Float, CultureInfo.InvariantCulture, out tValue)) {
				tValue = float.Parse(pSaveString);
			}
			setValue (tValue);
		}

		public override void resetData() {
			setValue (mDefaulValue);
		}

		public static FloatData create(int pId) {
			return new FloatData (pId);
		}

		public static FloatData create(int pId, float pDefaultValue) {
			return new FloatData (pId, pDefaultValue);
		}
	}
}
