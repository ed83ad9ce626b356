/*
 * Decrypts a JSON spell list and adds one SpellData per entry to the given SpellGroup; the parser
 * is static, so no component instance is required.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense {
	public class SpellParser : MonoBehaviour {
		public static void parser(string pFilePath, SpellGroup pGroup) {
			var fileContent = ParserUtils.getTextContent(pFilePath);
			var dataList = JsonUtility.FromJson<SpellDataListHelper>(fileContent);
			for (var i = 0; i < dataList.data.Count; i++) {
				var data = dataList.data[i];
				// Name is an int and is passed as read; entries are added in file order.
				var spellData = SpellData.create(data.ID, data.Name, data.Dmg, data.ManaCost, data.WaveToUnlock);
				pGroup.addData(spellData);
			}
		}
	}

	[Serializable]
	class SpellDataListHelper {
		public List<SpellDataHelper> data;
	}

	[Serializable]
	class SpellDataHelper {
		public int ID;
		public int Name;
		public int Dmg;
		public int ManaCost;
		public int WaveToUnlock;
		public string CardNextStar;
	}
}
