/*
 * Reads the store's one string under mKey into a dictionary once, when the saver is created. The
 * get and set overrides then touch only that dictionary, and the store changes only when commit
 * serializes the whole dictionary as JSON and writes it back under the same key.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace ralderix {
	// The whole save as one string under one key of its store: values live in memory, commit() writes them all.
	public class OneKeyDataSaver : DataSaver {

		string mKey;
		PrefFileData mStore;
		Dictionary<string, string> mValues;

		OneKeyDataSaver (string pKey, PrefFileData pStore) {
			mKey = pKey;
			mStore = pStore;
			string content = pStore.getString (pKey);
			// PrefFileData returns an empty string for an absent key, and that starts an empty
			// dictionary instead of being parsed.
			mValues = content.Length > 0 ? JsonSerializer.Deserialize<Dictionary<string, string>> (content) : new Dictionary<string, string> ();
		}

		protected override void setStringValue (string pKey, string pContent) {
			mValues [pKey] = pContent;
		}

		protected override string getStringValue (string pKey, string pDefaultValue) {
			string value;
			return mValues.TryGetValue (pKey, out value) ? value : pDefaultValue;
		}

		public override void commit () {
			mStore.setString (mKey, JsonSerializer.Serialize (mValues));
		}

		public void clearData () {
			mValues.Clear ();
			// Writes at once, so the emptied save replaces the stored one without a separate
			// commit.
			commit ();
		}

		public static OneKeyDataSaver create (string pKey, PrefFileData pStore) {
			return new OneKeyDataSaver (pKey, pStore);
		}
	}
}
