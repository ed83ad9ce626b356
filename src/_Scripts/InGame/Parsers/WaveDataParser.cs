/*
 * Decrypts a JSON wave table and appends each row to the list as a WaveData built from an int
 * array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense {
	public class WaveDataParser {
		public static void parser(string pFilePath, List<WaveData> pList) {
			var fileContent = ParserUtils.getTextContent(pFilePath);
			var dataList = JsonUtility.FromJson<WaveDataListHelper>(fileContent);
			for (int i = 0; i < dataList.data.Count; i++) {
				var data = dataList.data[i];
				// Fixed order: index 0 is Wave, then TypeID1 and Number1 at 1 and 2, through
				// TypeID5 and Number5 at 9 and 10.
				pList.Add(WaveData.create(new int[] {
					data.Wave,
					data.TypeID1,
					data.Number1,
					data.TypeID2,
					data.Number2,
					data.TypeID3,
					data.Number3,
					data.TypeID4,
					data.Number4,
					data.TypeID5,
					data.Number5,
				}));
			}

			// Clears the helper rows once they have been copied into WaveData.
			dataList.data.Clear();
			dataList = null;
		}
	}

	[System.Serializable]
	class WaveDataListHelper {
		public List<WaveDataHelper> data;
	}

	[System.Serializable]
	public class WaveDataHelper {
		public int Wave;
		public int TypeID1;
		public int Number1;
		public int TypeID2;
		public int Number2;
		public int TypeID3;
		public int Number3;
		public int TypeID4;
		public int Number4;
		public int TypeID5;
		public int Number5;
	}
}
