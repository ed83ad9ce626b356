using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ralderix {
	// Not static: IdleDefense.Utils extends it, so the game's plain Utils.x calls reach these too.
	public class Utils {

		static System.Random mRandom = new System.Random (UnityEngine.Random.Range (0, int.MaxValue));  // UnityEngine.Random: seeded where a run must repeat

		public static string formatString (string pFormat, params object[] pArgs) {
			return string.Format (pFormat, pArgs);
		}

		// "RRGGBB" or "RRGGBBAA", with or without a leading '#'
		public static Color hexToColor (string pHex) {
			pHex = pHex.TrimStart ('#');
			float a = pHex.Length >= 8 ? hexByte (pHex, 6) : 1f;
			return new Color (hexByte (pHex, 0), hexByte (pHex, 2), hexByte (pHex, 4), a);
		}

		static float hexByte (string pHex, int pIndex) {
			return int.Parse (pHex.Substring (pIndex, 2), NumberStyles.HexNumber) / 255f;
		}

		public static string FormatTimeHHMMss (long pSeconds) {
			pSeconds = Math.Max (0, pSeconds);
			return string.Format ("{0:00}:{1:00}:{2:00}", pSeconds / 3600, pSeconds / 60 % 60, pSeconds % 60);
		}

		public static string FormatTImeHM (float pSeconds) {
			long minutes = (long)Math.Max (0, pSeconds) / 60;
			return string.Format ("{0:00}:{1:00}", minutes / 60, minutes % 60);
		}

		// "1h 30m", "45s": the units that are not zero
		public static string FormatTimeHMsFull (int pSeconds) {
			string result = (pSeconds >= 3600 ? pSeconds / 3600 + "h " : string.Empty)
				+ (pSeconds % 3600 >= 60 ? pSeconds / 60 % 60 + "m " : string.Empty)
				+ (pSeconds % 60 > 0 || pSeconds == 0 ? pSeconds % 60 + "s" : string.Empty);
			return result.Trim ();
		}

		// "12.5K" gives "12.5" and "K"
		public static void SeparateStringAndNum (string pValue, out string pNumber, out string pText) {
			int i = 0;
			while (i < pValue.Length && (char.IsDigit (pValue [i]) || pValue [i] == '.' || pValue [i] == '-')) {
				i++;
			}
			pNumber = pValue.Substring (0, i);
			pText = pValue.Substring (i);
		}

		public static void shuffle<T> (List<T> pList) {
			RandomExtension.Shuffle (mRandom, pList);
		}
	}
}
