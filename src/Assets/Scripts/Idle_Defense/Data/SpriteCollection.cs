/*
 * Holds, as a Unity asset loaded lazily from Resources, the sprites the game looks up by name,
 * string keys for them, and helpers that lay out rank stars. Name lookups search the serialized
 * spriteInAtlas list first and then the runtime caches list, which only getCachedSprites fills.
 * The populateStars methods call free on the given list of star views, then obtain one view per
 * star to show. Each view gets a sprite from starRanksSprite at index 0, 1 or 2, picked by how
 * high the count reaches. The Image and SpriteRenderer overloads run the same steps.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ralderix;
using System;

[CreateAssetMenu(menuName = "Idle Defense/Create Sprites Collection")]
public class SpritesCollection : ScriptableObject
{
	#region KEYS
	
	public const string ICON_GOLD = "iconGold";
	public const string ICON_GEM = "iconGem";
	public const string ICON_RUNE = "iconFood";
	
	public const string ICON_GOLD_SMALL = "iconGoldSmall";
	public const string ICON_GEM_SMALL = "iconGemSmall";
	public const string ICON_RUNE_SMALL = "iconFoodSmall";
	
	public const string ICON_GEM_BIG = "iconGemBig";
	/// <summary>
	/// ICON_RUNE above and ICON_RUNE_BIG hold the same name, so both resolve to the same sprite.
	/// </summary>
	public const string ICON_RUNE_BIG = "iconFood";
	public const string ICON_GOLD_BIG = "iconGoldBig";
	
	public const string BTN_PURPLE_MEDIUM = "btnPurpleMedium2";
	public const string BTN_GREEN_MEDIUM = "btnGreenMedium2";
	public const string BTN_GREY_MEDIUM = "btnPurpleMedium2Disable";

	public const string BTN_GREEN_SMALL = "btnGreenSmall";
	public const string BTN_GREY_SMALL = "btnGreenSmallDisable";

	public const string BTN_GREEN_BIG = "btnGreenBig";
	public const string BTN_GREY_BIG = "btnGreenBigDisable";

	public const string ICON_CHEST_GOLDEN = "iconChestGolden";
	public const string ICON_CHEST_SILVER = "iconChestSilver";
	public const string ICON_CHEST_WOODEN = "iconChestWooden";

	public const string ICON_RARE_CARD = "reward_rare_card";
	public const string ICON_EPIC_CARD = "reward_epic_card";
	public const string ICON_NORMAL_CARD = "reward_normal_card";
	public const string ICON_ITEM = "reward_item";
	public const string ICON_BLANK_SQUARE = "square32";
	public const string ICON_LUCKY_SPIN = "iconLuckySpin";

	public const string ICON_POWER_UP_DMG = "strength";
	public const string ICON_POWER_UP_SPEED = "speed_up";
	public const string ICON_POWER_UP_GOLD = "offline_gold";
	public const string ICON_POWER_UP_AUTO_SKILL = "auto_skill";
	public const string ICON_LOCKED_CARD = "BgLock";
	public const string BTN_GREEN_SQUARE = "btnGreenSquare";
	public const string BTN_GREY_SQUARE = "btnGreenSquareDisable";
	/// <summary>
	/// Format key for string.Format: with 3 it gives "iconAchievement3", the same name as
	/// ICON_ACHIE_3.
	/// </summary>
	public const string ICON_ACHIE_ = "iconAchievement{0}";
	public const string ICON_ACHIE_0 = "iconAchievement0";
	public const string ICON_ACHIE_1 = "iconAchievement1";
	public const string ICON_ACHIE_2 = "iconAchievement2";
	public const string ICON_ACHIE_3 = "iconAchievement3";
	public const string ICON_ACHIE_4 = "iconAchievement4";
	public const string ICON_ACHIE_5 = "iconAchievement5";

	public const string ICON_DAILY_QUEST_0 = "iconDailyquest0";
	public const string ICON_DAILY_QUEST_1 = "iconDailyquest1";

	public const string ICON_MILESTONE_0 = "iconMilestone0";
	public const string ICON_MILESTONE_1 = "iconMilestone1";
	public const string BTN_PINK_SMALL = "btnPinkSmall";

	public const string ICON_PIGGY_BANK = "iconPiggyBank";

	/// <summary>
	/// Rank sprites read by the populateStars methods at indices 0, 1 and 2, so the array needs at
	/// least three entries.
	/// </summary>
	public Sprite[] starRanksSprite;

	#endregion
	/// <summary>
	/// Backing field for instance; it stays null until the first get.
	/// </summary>
	private static SpritesCollection mInstance;
	/// <summary>
	/// Searched first by getSprite; the first non-null entry whose name matches exactly wins.
	/// </summary>
	public List<Sprite> spriteInAtlas = new List<Sprite>();

	[NonSerialized]
	private List<Sprite> caches = new List<Sprite>(); // for run-time sprite only

	public static SpritesCollection instance
	{
		get
		{
			// Loads the asset at the Resources path Collections/SpritesCollection on first use; if
			// that load returns null, the next access tries again.
			if (mInstance == null)
			{
				mInstance = Resources.Load<SpritesCollection>("Collections/SpritesCollection");
			}
			return mInstance;
		}
	}

	public Sprite getSprite(string pSpriteName)
	{
		Sprite sprite = null;

		// The caches list is searched only when the atlas has no sprite with that name; null comes
		// back when neither list has it.
		if (getSprite(pSpriteName, spriteInAtlas, out sprite) || getSprite(pSpriteName, caches, out sprite))
		{
			return sprite;
		}

		return null;
	}

	/// <summary>
	/// Linear search by exact Sprite.name that skips null entries and stops at the first match;
	/// pSprite is null whenever it returns false.
	/// </summary>
	private bool getSprite(string pSpriteName, List<Sprite> pList, out Sprite pSprite)
	{
		pSprite = null;
		
		foreach(Sprite s in pList)
		{
			if(s != null && s.name == pSpriteName)
			{
				pSprite = s;
				return true;
			}
		}

		return false;
	}

	public Sprite getCachedSprites(string pSpriteName)
	{
		Sprite sp = null;
		
		// Unlike getSprite, this loop does not stop at a match, so with duplicate names the last
		// matching entry is kept.
		for (int i = 0; i < this.caches.Count; i++)
		{
			if (this.caches[i] != null && this.caches[i].name == pSpriteName)
			{
				sp = this.caches[i];
			}
		}
		
		// On a miss getSprite is asked, and since caches just failed, a hit comes from
		// spriteInAtlas and is appended, so later calls find that name in caches.
		if (sp == null)
		{
			sp = this.getSprite(pSpriteName);
			
			if (sp != null)
			{
				this.caches.Add(sp);
			}
		}

		return sp;
	}

	public static void populateStars30(List<Image> stars, int pNumberStar, HorizontalLayoutGroup starsGrid)
	{
		// free runs before the negative check, so a negative count still runs it and then shows
		// nothing.
		stars.free();
		
		if (pNumberStar < 0)
		{
			return;
		}

		// 5 stars per star entity. 6 star entities per line
		int maxStarPerLine = 5;
		int maxLinePerSection = 6;

		// number of section required
		int sectionRequire = Mathf.CeilToInt(pNumberStar / maxLinePerSection);

		// number of line required after populate sections
		int lineRequire = Mathf.CeilToInt((pNumberStar - sectionRequire * maxLinePerSection) / maxStarPerLine);

		// remaining stars to populate
		int remainStar = Mathf.CeilToInt(pNumberStar - sectionRequire * maxLinePerSection - lineRequire * maxStarPerLine);

		// The divisions above are integer divisions, so CeilToInt receives whole numbers and
		// leaves them as they are. Example for pNumberStar 14: sectionRequire 14/6 = 2,
		// lineRequire (14 - 12)/5 = 0, remainStar 14 - 12 - 0 = 2, giving two starRanksSprite[2]
		// stars and two starRanksSprite[0] stars. A count of 0 shows nothing.
		int amountPopuldated = 0;
		for (int t = 0; t < sectionRequire; t++)
		{
			amountPopuldated++;

			// Every obtain call reads stars[0], so an empty list at this point throws
			// ArgumentOutOfRangeException.
			Image star = stars.obtain(stars[0].gameObject, starsGrid.transform);

			star.sprite = instance.starRanksSprite[2];
			star.SetActive(true);
		}

		for (int t = 0; t < lineRequire; t++)
		{
			amountPopuldated++;
			
			Image star = stars.obtain(stars[0].gameObject, starsGrid.transform);
			
			star.sprite = instance.starRanksSprite[1];
			star.SetActive(true);
		}

		for (int t = 0; t < remainStar; t++)
		{
			// Remainder stars are added only while fewer than six stars have been placed; the
			// section and line loops above have no such cap.
			if (amountPopuldated > 5)
			{
				break;
			}

			amountPopuldated++;
			
			Image star = stars.obtain(stars[0].gameObject, starsGrid.transform);
			
			star.sprite = instance.starRanksSprite[0];
			star.SetActive(true);
		}
	}

    /// <summary>
    /// Same steps as the Image overload, for SpriteRenderer stars under a plain Transform; the two
    /// overloads need to change together.
    /// </summary>
    public static void populateStars30(List<SpriteRenderer> stars, int pNumberStar, Transform starsGrid)
    {
        stars.free();

        if (pNumberStar < 0)
        {
            return;
        }

        // 5 stars per star entity. 6 star entities per line
        int maxStarPerLine = 5;
        int maxLinePerSection = 6;

        // number of section required
        int sectionRequire = Mathf.CeilToInt(pNumberStar / maxLinePerSection);

        // number of line required after populate sections
        int lineRequire = Mathf.CeilToInt((pNumberStar - sectionRequire * maxLinePerSection) / maxStarPerLine);

        // remaining stars to populate
        int remainStar = Mathf.CeilToInt(pNumberStar - sectionRequire * maxLinePerSection - lineRequire * maxStarPerLine);

        int amountPopuldated = 0;
        for (int t = 0; t < sectionRequire; t++)
        {
            amountPopuldated++;

            SpriteRenderer star = stars.obtain(stars[0].gameObject, starsGrid.transform);

            star.sprite = instance.starRanksSprite[2];
            star.SetActive(true);
        }

        for (int t = 0; t < lineRequire; t++)
        {
            amountPopuldated++;

            SpriteRenderer star = stars.obtain(stars[0].gameObject, starsGrid.transform);

            star.sprite = instance.starRanksSprite[1];
            star.SetActive(true);
        }

        for (int t = 0; t < remainStar; t++)
        {
            if (amountPopuldated > 5)
            {
                break;
            }

            amountPopuldated++;

            SpriteRenderer star = stars.obtain(stars[0].gameObject, starsGrid.transform);

            star.sprite = instance.starRanksSprite[0];
            star.SetActive(true);
        }
    }

	public static void populateStars15(List<Image> stars, int pNumberStar, HorizontalLayoutGroup starsGrid)
	{
		// The float division picks the tier: counts above 10 use index 2, counts 6 to 10 use index
		// 1, and 5 or fewer use index 0, so counts above 15 still use index 2.
		int lineIndex = 0;
		if (pNumberStar/5f > 2)
		{
			lineIndex = 2;
		}
		else if (pNumberStar/5f > 1)
		{
			lineIndex = 1;
		}
		else
		{
			lineIndex = 0;
		}
		
		// Counts above 5 wrap into 1 to 5 stars: 7 gives (6 % 5) + 1 = 2, 10 gives 5, 11 gives 1.
		// A count of 0 or below shows no stars.
		int numberStarDisplay = pNumberStar > 5 ? (pNumberStar - 1)%5 + 1 : pNumberStar;

		// Unlike populateStars30, the tier and count are worked out before free is called, and a
		// negative count does not return early.
		stars.free();
		
		for (int i = 0; i < numberStarDisplay; i++)
		{
			Image star = stars.obtain(stars[0].gameObject, starsGrid.transform);
			
			star.sprite = instance.starRanksSprite[lineIndex];
			star.SetActive(true);
		}
	}

    /// <summary>
    /// Mirror of the Image overload above, for SpriteRenderer stars.
    /// </summary>
    public static void populateStars15(List<SpriteRenderer> stars, int pNumberStar, Transform starsGrid)
    {
        int lineIndex = 0;
        if (pNumberStar / 5f > 2)
        {
            lineIndex = 2;
        }
        else if (pNumberStar / 5f > 1)
        {
            lineIndex = 1;
        }
        else
        {
            lineIndex = 0;
        }

        int numberStarDisplay = pNumberStar > 5 ? (pNumberStar - 1) % 5 + 1 : pNumberStar;

        stars.free();

        for (int i = 0; i < numberStarDisplay; i++)
        {
            SpriteRenderer star = stars.obtain(stars[0].gameObject, starsGrid.transform);

            star.sprite = instance.starRanksSprite[lineIndex];
            star.SetActive(true);
        }
    }
}
