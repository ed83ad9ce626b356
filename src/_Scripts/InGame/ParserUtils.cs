/*
 * Loads a text asset from Resources by path, unloads it after copying the text, and decrypts it
 * unless told not to; toIntArray parses separated integers.
 */
using UnityEngine;

namespace IdleDefense {
	public class ParserUtils {
		public static string getTextContent(string pFilePath, bool pDecrypt = true) {
			TextAsset _loadXMLTextAsset = Resources.Load<TextAsset>(pFilePath);
			var xmlString = _loadXMLTextAsset.text;
			Resources.UnloadAsset(_loadXMLTextAsset);
			if (pDecrypt) {
				return GameData.assetEncryption.decryptValue(xmlString);
			}
			return xmlString;
		}

		public static int[] toIntArray(string pValue, char pSeparator) {
			var list = pValue.Split(pSeparator);
			var result = new int[list.Length];

			for (var i = 0; i < list.Length; i++) {
				// int.Parse throws on empty or non-numeric parts: "1,,2" fails, while "1,2" gives
				// [1,2].
				result[i] = int.Parse(list[i]);
			}

			return result;
		}
	}
}
