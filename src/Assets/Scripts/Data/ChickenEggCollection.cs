/*
 * Loads egg reward definitions from a JSON text resource and picks one by weighted random rate.
 * The list starts empty, so getRandomEgg and get return null until setUp has run.
 */
using UnityEngine;
using ralderix;
using System.Collections.Generic;

namespace IdleDefense{
[System.Serializable]
public class ChickenEggStaticData{
	public int id;
	public int rewardType;
	public float rewardAmount;
	public int rewardId;
	public float rate;

	public bool video;

	public ChickenEggStaticData(int pId, int pType, int pRewardId, float pAmount, float pRate, bool pVideo){
		id = pId;
		rewardType = pType;
		rewardAmount = pAmount;
		rewardId = pRewardId;
		rate = pRate;
		video = pVideo;
	}
}

[SerializeField]
public class ChickenEggCollection {
	private string PATH = "Data/ChickenEggCollection";

    private List<ChickenEggStaticData> eggs = new List<ChickenEggStaticData>();
    public ChickenEggCollection()
    {
    }

    public void setUp()
    {
		eggs = new List<ChickenEggStaticData>();
		string data = ParserUtils.getTextContent (PATH, true);
		ChickenEggStaticData[] list = JsonHelper.getJsonArray<ChickenEggStaticData> (data);
		foreach (ChickenEggStaticData d in list) {
			// Each parsed entry is copied into a new instance through the constructor.
			ChickenEggStaticData egg = new ChickenEggStaticData (d.id, d.rewardType, d.rewardId, d.rewardAmount, d.rate, d.video);
			eggs.Add (egg);
		}
    }

    /// <summary>
    /// Rolls an int in [0, truncated total), then returns the first egg whose running rate sum
    /// exceeds the roll. With rates 3 and 7, rolls 0–2 pick the first egg and 3–9 the second.
    /// Returns null when the list is empty or every rate is zero.
    /// </summary>
    public ChickenEggStaticData getRandomEgg()
    {
        float totalRate = 0;
        for (int i = 0; i < eggs.Count; i++)
        {
            totalRate += eggs[i].rate;
        }
        int random = UnityEngine.Random.Range(0, (int)totalRate);
        float eggRate = 0;
        for (int i = 0; i < eggs.Count; i++)
        {
            eggRate += eggs[i].rate;
            if (eggRate > random)
            {
                return eggs[i];                         
            }
        }
        return null;
    }

    public ChickenEggStaticData get(int id)
    {
        foreach (ChickenEggStaticData egg in eggs)
        {
            if (egg.id == id)
            {
                return egg;
            }
        }
        return null;
    }
}
}
