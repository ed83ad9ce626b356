/*
 * Growable list of values saved as one comma-joined string, for example [1,2,3] as "1,2,3";
 * subclasses parse each piece back. Reads outside the list return the default, and every edit
 * marks the data changed.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ralderix {
	public abstract class ValueArrayString<T> : FunData {
	
		List<T> mValueList;
		T mDefaultValue;

		protected abstract T parserValue (string pSaveContent);

		public ValueArrayString (int pId, T pDefaultValue) : base(pId) {
			mValueList = new List<T>();
			mDefaultValue = pDefaultValue;
		}

		public int getIndexOf (T pValue) {
			return mValueList.IndexOf (pValue);
		}

		public T getValueAt (int idx) {
			if ((idx >= 0) && (idx < mValueList.Count)) {
				return mValueList [idx];
			}
			return mDefaultValue;
		}

		/// <summary>
		/// A negative index is ignored. Past the end, the gap is filled with the default first; for
		/// example, [5] with setValueAt(3, 9) and default 0 gives [5,0,0,9].
		/// </summary>
		public bool setValueAt (int idx, T pValue) {
			if (idx >= 0) {
				if (idx < mValueList.Count) {
					mValueList [idx] = pValue;
				} else {
					for (int i = mValueList.Count; i < idx; i ++) {
						mValueList.Add (mDefaultValue);
					}
					mValueList.Add (pValue);
				}
				setDataChanged (true);
			}

			return false;
		}

		public ValueArrayString<T> addValue (T pValue) {
			mValueList.Add (pValue);
			setDataChanged (true);
			return this;
		}

		public ValueArrayString<T> clearValue() {
			mValueList.Clear ();
			setDataChanged (true);
			return this;
		}

		public bool containValue(T value) {
			return mValueList.Contains (value);
		}

		public int getTotalValues() {
			return mValueList.Count;
		}

		protected override string getSaveString () {
			if (mValueList != null) {
				int total = mValueList.Count;
				StringBuilder sb = new StringBuilder ();
				for (int i = 0; i < total; i ++) {
					sb.Append (mValueList [i]);
					if (i < total - 1) {
						sb.Append (",");
					}
				}

				return sb.ToString();
			}

			return null;
		}
			
		/// <summary>
		/// The list is cleared only once there is text to parse, so an empty string keeps the
		/// current values; a bad piece throws from parserValue after the clear.
		/// </summary>
		protected override void loadFromString (string pSaveString) {
			if (pSaveString != null && pSaveString.Length > 0) {
				string[] values = pSaveString.Split (',');
				mValueList.Clear ();
				for (int i = 0; i < values.Length; i++) {
					mValueList.Add (parserValue(values[i]));
				}
			}
		}

		/// <summary>
		/// Empties the list rather than filling it with the default.
		/// </summary>
		public override void resetData() {
			mValueList.Clear ();
			setDataChanged (true);
		}

		/// <summary>
		/// Returns the live list; edits made through it do not mark the data changed.
		/// </summary>
		public List<T> listValues() {
			return mValueList;
		}

		public void copy (ValueArrayString<T> pValue) {
			clearValue ();
			List<T> values = pValue.listValues ();
			for (int i = 0; i < values.Count; i ++) {
				mValueList.Add (values [i]);
			}
			setDataChanged (true);
		}
	}
}
