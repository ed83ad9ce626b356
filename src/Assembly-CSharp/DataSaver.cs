/*
 * Base class for a key/value string store. Subclasses supply the raw get, set and commit, while
 * setString and getString pass keys and contents through an optional IDataEncryption. With no
 * encryption set, values go through unchanged.
 */
namespace ralderix {
	public abstract class DataSaver {
	
		IDataEncryption mDataEncryption;

		protected abstract void setStringValue (string pKey, string pContent);
		protected abstract string getStringValue (string pKey, string pDefaultValue);
		public abstract void commit ();

		protected DataSaver() {
		
		}

		public DataSaver setDataEncryption (IDataEncryption pDataEncryption) {
			mDataEncryption = pDataEncryption;
			return this;
		}

		public IDataEncryption getDataEncryption() {
			return mDataEncryption;
		}

		public void setString(string pKey, string pContent) {
			setStringValue (encrypt(pKey), encrypt(pContent));
		}

		/// <summary>
		/// The default is encrypted too, so a store that returns it untouched yields
		/// decrypt(encrypt(default)).
		/// </summary>
		public string getString(string pKey, string pDefaultValue) {
			return decrypt(getStringValue (encrypt(pKey), encrypt(pDefaultValue)));
		}

		string encrypt (string pValue) {
			IDataEncryption encryption = getDataEncryption ();
			return encryption != null ? encryption.encryptValue (pValue) : pValue;
		}

		string decrypt (string pValue) {
			IDataEncryption encryption = getDataEncryption ();
			return encryption != null ? encryption.decryptValue (pValue) : pValue;
		}
	}

}
