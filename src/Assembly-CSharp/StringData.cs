/*
 * String value saved exactly as it is, with a default that resetData restores.
 */
namespace ralderix {
	public class StringData : FunData {
		string mValue = string.Empty;
		string mDefaultValue;

		public StringData(int pId): this(pId, string.Empty) {
		}

		public StringData(int pId, string pDefaultValue) : base(pId) {
			mDefaultValue = pDefaultValue;
			setValue (pDefaultValue);
			setDataChanged(false);
		}

		public string getValue() {
			return mValue;
		}

		public StringData setValue(string pValue) {
			// A null current value always takes the new one; otherwise an ordinal compare skips
			// equal strings so they do not mark a change.
			if ((getValue() == null)||(string.CompareOrdinal(getValue(), pValue) != 0)) {
				mValue = pValue;
				setDataChanged (true);
			}
			return this;
		}

		protected override string getSaveString () {
			return getValue();
		}

		/// <summary>
		/// FunData.load never passes an empty string, so a saved empty value leaves the current
		/// one.
		/// </summary>
		protected override void loadFromString (string pSaveString) {
			setValue(pSaveString);
		}

		public override void resetData() {
			setValue (mDefaultValue);
		}

		public static StringData create(int pId) {
			return new StringData (pId);
		}

		public static StringData create(int pId, string pDefaultValue) {
			return new StringData (pId, pDefaultValue);
		}
	}
}
