using System;
using System.Collections.Generic;

namespace ralderix {
	// A value that tells its listeners when it changes.
	public class ObservedValue<T> {

		T mValue;

		public event Action onValueChange;

		public ObservedValue (T pValue) {
			mValue = pValue;
		}

		public T Value {
			get { return mValue; }
			set {
				if (!EqualityComparer<T>.Default.Equals (mValue, value)) {
					mValue = value;
					if (onValueChange != null) {
						onValueChange ();
					}
				}
			}
		}
	}
}
