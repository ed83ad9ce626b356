/*
 * Reads the roulette table from a decrypted Resources JSON array and turns each entry into a
 * RouletteStaticData, field for field.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace IdleDefense {
	public class RouletteDataParser {
		[System.Serializable]
		public class RouletteDataParse {
			public int id;
			public string name;
			public int rewardType;
			public int rewardId;
			public int rewardAmount;
			public int rate;
		}

		public static void syncDatabase(string pFilePath, 
			ref List<RouletteStaticData> outputList) {
			
			// The ref list is replaced, not appended to, so whatever the caller passed in is
			// discarded.
			outputList = new List<RouletteStaticData>();
			var fileContent = ParserUtils.getTextContent(pFilePath);
			var dataList = JsonHelper.getJsonArray<RouletteDataParse>(fileContent);
			foreach (RouletteDataParse parserData in dataList) {
				var temp = new RouletteStaticData();
				temp.init(parserData.id, parserData.name, parserData.rewardType,
					parserData.rewardId, parserData.rewardAmount, parserData.rate);
				outputList.Add(temp);
			}
		}
	}
}
