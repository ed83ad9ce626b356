/*
 * Base for one persisted value. It has an id, an optional storage key, a changed flag and a
 * DataSaver, and subclasses turn their value into a string and back. load reads only when a saver
 * and a non-empty key are set, and save writes only changed values. deleteData writes an empty
 * string, which load then treats as nothing saved.
 */
namespace ralderix {
	public abstract class FunData {
	
		/// <summary>
		/// Static, so setCommitEnable on any instance switches commits for all of them.
		/// </summary>
		protected static bool mEnableCommit = true;

		int mId;
		string mKey;
		bool mDataChanged;
		DataSaver mDataSaver;

		protected abstract void loadFromString (string pSaveString);
		protected abstract string getSaveString ();
		public abstract void resetData();

		public FunData(int pId) {
			mId = pId;
			mKey = null;
			mDataChanged = false;
			mDataSaver = null;
		}

		public int getId() {
			return mId;
		}

		public string getKey() {
			return mKey;
		}

		public virtual FunData setKey(string pKey) {
			mKey = pKey;
			return this;
		}

		public bool hasKey() {
			return ((mKey != null) && (mKey.Length > 0));
		}

		public DataSaver getDataSaver() {
			return mDataSaver;
		}

		public virtual FunData setDataSaver(DataSaver pDataSaver) {
			mDataSaver = pDataSaver;
			return this;
		}

		public bool isEnableCommit() {
			return mEnableCommit;
		}

		public void setCommitEnable(bool pEnable) {
			mEnableCommit = pEnable;
		}

		public bool isDataChanged() {
			return mDataChanged;
		}

		public virtual FunData setDataChanged (bool pChanged) {
			mDataChanged = pChanged;
			return this;
		}

		public virtual void postLoad() {
			//ignore
		}

		public virtual void load() {
			DataSaver saver = getDataSaver();
			if (saver != null && hasKey()) {
				// An empty or missing stored string leaves the current value in place.
				string strSave = saver.getString (getKey(), string.Empty);
				if ((strSave != null)&&(strSave.Length > 0)) {
					loadFromString (strSave);
				}
			}
		}

		public virtual void save() {
			if (isDataChanged()) {
				DataSaver saver = getDataSaver ();
				if (saver != null && hasKey ()) {
					string saveContent = getSaveString ();
					// A null save string writes nothing, yet the changed flag is still cleared
					// below.
					if (saveContent != null) {
						saver.setString (getKey (), getSaveString ());
						if (isEnableCommit ()) {
							commit ();
						}
					}
					setDataChanged(false);
				}
			}
		}

		public void commit() {
			DataSaver saver = getDataSaver();
			if (saver != null) {
				saver.commit();
			}
		}

		public virtual void deleteData() {
			DataSaver saver = getDataSaver();
			if ((saver != null)&&(hasKey())) {
				saver.setString(getKey(), string.Empty);
			}
		}
	}
}
