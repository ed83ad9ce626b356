/*
 * Builds, from a fixed table of names, a list of data collections and one combined "All"
 * collection that holds the same GameDataInfo objects. In each row of COLLECTIONS the first string
 * is the collection's name and the rest are file names, each mapped to the path "Data/" plus the
 * name. Collections are found by their position in the table or by name. Since each GameDataInfo
 * is shared, loading a file through one collection also loads it in "All".
 */
using System.Collections.Generic;

namespace IdleDefense{
	// The game's data files as GameData loads them, grouped in collections: GameData's own tables, its groups' tables, the texts.
	public class GameDataManifest {
		/// <summary>
		/// Only entries after the first in each row become files; the first is the collection's
		/// name.
		/// </summary>
		private static readonly string[][] COLLECTIONS = {
			new string[]{ "Tables", "Waves", "Roulette", "ItemAttributes", "ItemBonus" },
			new string[]{ "Groups", "Allies", "Enemies", "Skills", "ArtifactBonus", "PowerUpData", "ChestRewardsData", "DailyCheckinData",
				"AchievementData", "MilestoneData", "DailyQuestData", "ShopItemsData", "ChickenEggCollection" },
			new string[]{ "Texts", "lang" }
		};
		// the time a file takes on the loading bar
		private const float SECONDS_PER_FILE = 1f;

		private List<GameDataCollection> mCollections = new List<GameDataCollection> ();
		private GameDataCollection mAllData = new GameDataCollection ("All");

		public GameDataManifest() {
			foreach (string[] lNames in COLLECTIONS) {
				GameDataCollection lCollection = new GameDataCollection (lNames [0]);
				// Starts at 1 to skip the name in index 0.
				for (int i = 1; i < lNames.Length; i++) {
					GameDataInfo lInfo = new GameDataInfo (lNames [i], "Data/" + lNames [i]);
					lCollection.getInfos ().Add (lInfo);
					mAllData.getInfos ().Add (lInfo);
				}
				mCollections.Add (lCollection);
			}
		}

		/// <summary>
		/// Index follows the order of COLLECTIONS (0 Tables, 1 Groups, 2 Texts); any other index
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public GameDataCollection getDataByIndex(int pIndex) { return mCollections [pIndex]; }
		public GameDataCollection getAllData() { return mAllData; }

		public GameDataCollection getData(string pName) {
			// Returns null when no collection has the name.
			return mCollections.Find (c => c.getName () == pName);
		}

		public static float getEstimateLoadingTime(GameDataCollection pDataCollection) {
			// For example, Tables lists 4 files, so its estimate is 4 seconds.
			return pDataCollection.getDataSize () * SECONDS_PER_FILE;
		}
	}

	public class GameDataCollection {
		private string mName;
		private List<GameDataInfo> mInfos = new List<GameDataInfo> ();

		public GameDataCollection(string pName) { mName = pName; }

		public string getName() { return mName; }
		public List<GameDataInfo> getInfos() { return mInfos; }
		public int getDataSize() { return mInfos.Count; }

		public GameDataInfo getDataInfo(string pName) {
			// Null when no file in this collection has the name.
			return mInfos.Find (i => i.getName () == pName);
		}
	}

	// A data file: load() reads it as ParserUtils does, decrypted.
	public class GameDataInfo {
		private string mName;
		private string mPath;
		private string mContent;

		public GameDataInfo(string pName, string pPath) { mName = pName; mPath = pPath; }

		public string getName() { return mName; }

		public void load() {
			mContent = ParserUtils.getTextContent (mPath, true);
		}
	}
}
