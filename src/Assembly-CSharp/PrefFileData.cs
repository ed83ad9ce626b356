using UnityEngine;

namespace ralderix {
	// A store of strings by key, kept in the PlayerPrefs file.
	public class PrefFileData {

		public static PrefFileData create() {
			return new PrefFileData ();
		}

		public string getString (string pKey) {
			return PlayerPrefs.GetString (pKey, string.Empty);
		}

		public void setString (string pKey, string pValue) {
			PlayerPrefs.SetString (pKey, pValue);
			PlayerPrefs.Save ();
		}
	}
}
