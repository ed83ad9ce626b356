/*
 * A boolean saved setting built on FunData. It is saved as 1 or 0 and marked changed only when its
 * value actually changes. The constructor clears the changed flag after applying the default, so a
 * fresh value does not count as modified.
 */
using ralderix;

namespace ralderix {
	public class BoolData : FunData {
		public BoolData (int pId) : this(pId, false){
		}

		public BoolData (int pId, bool pDefaultValue) : base (pId) {
			mDefaultValue = pDefaultValue;
			setValue (pDefaultValue);
			setDataChanged (false);
		}

		public bool getValue () {
			return mValue;
		}

		public BoolData setValue (bool pValue) {
			if (getValue () != pValue) {
				mValue = pValue;
				setDataChanged (true);
			}
			return this;
		}

		protected override string getSaveString () {
			return getValue () ? "1" : "0";
		}

		protected override void loadFromString (string pSaveString) {
			// Any nonzero integer loads as true. Text that is not an integer makes int.Parse
			// throw.
			setValue (!int.Parse (pSaveString).Equals (0));
		}

		public override void resetData () {
			// Resetting marks the data changed only if the current value differs from the default.
			setValue (mDefaultValue);
		}

		public new static BoolData create(int pId) { return new BoolData(pId); }
		public new static BoolData create(int pId, bool pDefaultValue) { return new BoolData(pId, pDefaultValue); }

		private bool mDefaultValue;
		private bool mValue;
	}
}
