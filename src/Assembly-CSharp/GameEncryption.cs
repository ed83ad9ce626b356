using System;
using System.Security.Cryptography;
using System.Text;

namespace ralderix {
	// Deterministic, reversible string encryption under an 8-byte key: AES-CBC over UTF-8 with a key and iv
	// derived from the given key (so a weak DES key such as all zeros works too), Base64 out.
	public class GameEncryption : IDataEncryption {

		Aes mAes;

		public GameEncryption (byte[] pKey) {
			mAes = Aes.Create ();
			mAes.Key = SHA256.HashData (pKey);
			mAes.IV = MD5.HashData (pKey);
		}

		public string encryptValue (string pValue) {
			if (string.IsNullOrEmpty (pValue)) {
				return string.Empty;
			}
			lock (mAes) {
				return Convert.ToBase64String (mAes.EncryptCbc (Encoding.UTF8.GetBytes (pValue), mAes.IV));
			}
		}

		public string decryptValue (string pValue) {
			if (string.IsNullOrEmpty (pValue)) {
				return string.Empty;
			}
			lock (mAes) {
				return Encoding.UTF8.GetString (mAes.DecryptCbc (Convert.FromBase64String (pValue), mAes.IV));
			}
		}
	}
}
