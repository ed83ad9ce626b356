/*
 * Static game-rule helpers for an idle defense game. They cover chest and roulette reward rolling
 * and delivery, level-based cost and value curves on NetBigInteger, wave/stage/world arithmetic,
 * an offline-gold simulation, artifact and item power allocation, short unit formatting of big
 * numbers, and projectile aim prediction. Most methods read the GameData singleton. ItemBonus and
 * ArtifactBonus objects from it are reset and filled in place while a new item or artifact is
 * built, so those calls change shared bonus state. Rewards flow either through collectRewards,
 * which resolves and applies in one call, or through getRewards, then an optional
 * RewardInfoTemp.half, then collectReward, so a preview matches what is finally granted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class LogicGeneral
	{
		// reward types of chest rewards (RewardData), the values of ID.REWARD_TYPE_*; the hero card types all show a hero
		public enum RewardObjectType { NONE = 0, GEM = ID.REWARD_TYPE_GEM, GOLD = ID.REWARD_TYPE_GOLD, ITEM = ID.REWARD_TYPE_ITEM,
			CHARACTER = ID.REWARD_TYPE_NORMAL_CARD, WARRIOR = ID.REWARD_TYPE_RARE_CARD, RANGER = ID.REWARD_TYPE_EPIC_CARD, SUPPORTER = ID.REWARD_TYPE_CARDS,
			POWER_UP = ID.REWARD_TYPE_POWER_UP, RESTRICTED_ARTEFACT = ID.REWARD_TYPE_RUNE, OFFLINE_GOLD = ID.REWARD_TYPE_OFFLINE_GOLD }

		// the gift rewards (no amount shown) of a courier egg
		public enum RewardType { POWERUP = ID.REWARD_TYPE_POWER_UP, CHEST = ID.REWARD_TYPE_CHEST, FOR_RING = ID.REWARD_TYPE_FREE_SPIN }

		/// <summary>
		/// Concrete contents of one resolved reward, filled by getRewards and consumed by
		/// collectReward. Only the fields that match rewardType are set; the rest keep their
		/// defaults. For the KeyValuePair fields, a default pair means "absent", and half relies on
		/// that.
		/// </summary>
		[Serializable]
		public class RewardInfoTemp
		{
			/// <summary>
			/// Compared against RouletteStaticData.RewardType values in collectReward's switch.
			/// </summary>
			public int rewardType;
			/// <summary>
			/// -1 means getRewards picked the target at random; otherwise it is the specific id
			/// that was requested.
			/// </summary>
			public int rewardId;
			/// <summary>
			/// Set for OFFLINE_GOLD and WAVE_GOLD rewards; collectReward gifts or adds it as-is.
			/// </summary>
			public ralderix.NetBigInteger gold;
			public long gem;
			public int rune;
			/// <summary>
			/// Items already created by createNewItem, so their stats are fixed before
			/// collectReward hands them to team members.
			/// </summary>
			public List<ItemData> itemsData;

			/// <summary>
			/// Character plus card count. Filled for card and collectable-character rewards;
			/// collectReward passes Value to collectCard on Key.
			/// </summary>
			public KeyValuePair<CharacterData, int> collectedCharacterCard;
			public CharacterData unlockedCharacterCard;
			public CharacterData collectableCharacterCard;

			public KeyValuePair<PowerUpData, int> powerup;
			/// <summary>
			/// Key is the chest type id (WOODEN when the reward id was -1), Value is the number of
			/// chests.
			/// </summary>
			public KeyValuePair<int, int> chest;
			/// <summary>
			/// Key is the power-up id, kept at -1 for "any", which collectReward maps to 0. Value
			/// is the duration in seconds, taken from minutes × 60.
			/// </summary>
			public KeyValuePair<int, float> powerUpDuration;
			public int freeSpin;
			/// <summary>
			/// Set to 1 for SILO rewards; collectReward performs one upgrade whatever the value.
			/// </summary>
			public int upgradeSilo;

			/// <summary>
			/// Shallow field copy from p. The itemsData list reference is assigned, so both
			/// instances share the same List object.
			/// </summary>
			public void clone(RewardInfoTemp p)
			{
				this.rewardType = p.rewardType;
				this.rewardId = p.rewardId;

				this.gold = p.gold;
				this.gem = p.gem;
				this.rune = p.rune;

				this.itemsData = p.itemsData;

				this.collectedCharacterCard = p.collectedCharacterCard;
				this.unlockedCharacterCard = p.unlockedCharacterCard;
				this.collectableCharacterCard = p.collectableCharacterCard;

				this.powerup = p.powerup;
				this.chest = p.chest;
				this.powerUpDuration = p.powerUpDuration;
				this.freeSpin = p.freeSpin;
				this.upgradeSilo = p.upgradeSilo;
			}

			/// <summary>
			/// Halves the reward in place and returns this instance, so callers that keep the
			/// original must clone first. Integer fields use floored division and are skipped at 0
			/// or 1: gem 5 becomes 2, gem 1 stays 1, so a single-unit reward is not zeroed. Gold is
			/// divided whenever it is non-null. Items and the unlocked or collectable character
			/// fields are left untouched.
			/// </summary>
			public RewardInfoTemp half()
			{
				if (gold != null)
				{
					gold = gold.Divide(NetBigInteger.create(2));
				}
				if (this.gem > 1)
				{
					this.gem = this.gem / 2;
				}
				if (this.rune > 1)
				{
					this.rune = this.rune / 2;
				}
				if (this.freeSpin > 1)
				{
					this.freeSpin = this.freeSpin / 2;
				}
				if (this.upgradeSilo > 1)
				{
					this.upgradeSilo = this.upgradeSilo / 2;
				}
				// The default pair (0, 0f) counts as "no duration reward". A present duration of
				// 90 seconds becomes 45; a value of 1 or less is kept.
				if (!this.powerUpDuration.Equals(default(KeyValuePair<int, float>)))
				{
					this.powerUpDuration = new KeyValuePair<int, float>(powerUpDuration.Key, powerUpDuration.Value > 1 ? powerUpDuration.Value / 2f : powerUpDuration.Value);
				}
				// Chest count halves with integer division, e.g. 5 chests become 2; a single chest
				// stays 1.
				if (!this.chest.Equals(default(KeyValuePair<int, int>)))
				{
					this.chest = new KeyValuePair<int, int>(chest.Key, chest.Value > 1 ? chest.Value / 2 : chest.Value);
				}
				if (!this.powerup.Equals(default(KeyValuePair<PowerUpData, int>)))
				{
					this.powerup = new KeyValuePair<PowerUpData, int>(powerup.Key, powerup.Value > 1 ? powerup.Value / 2 : powerup.Value);
				}
				if (!this.collectedCharacterCard.Equals(default(KeyValuePair<CharacterData, int>)))
				{
					this.collectedCharacterCard = new KeyValuePair<CharacterData, int>(collectedCharacterCard.Key, collectedCharacterCard.Value > 1 ? collectedCharacterCard.Value / 2 : collectedCharacterCard.Value);
				}
				return this;
			}
		}

		#region General

		/// <summary>
		/// Returns the range as the x extent and half of it as the y extent, e.g. 8 gives (8, 4).
		/// </summary>
		public static Vector2 getEllipseRange(float pRange)
		{
			return new Vector2(pRange, pRange / 2);
		}

		//This is the ugly side of the function
		static float PredictiveAimWildGuessAtImpactTime()
		{
			// The int overload of Random.Range excludes the max, so this yields a whole number 1
			// to 4. It serves as a fallback flight time when no intercept exists.
			return UnityEngine.Random.Range(1, 5);
		}

		/// <returns>Can hit the target or not</returns>
		public static bool predictiveAim(Vector3 muzzlePosition, float projectileSpeed, Vector3 targetPosition, Vector3 targetVelocity, float gravity, out Vector3 projectileVelocity, out float pTime, float pPersonalScale = -1)
		{
			if (muzzlePosition == targetPosition)
			{
				// Avoid calculating anything else when the projectile muzzle and target are at the same position.
				projectileVelocity = projectileSpeed * (UnityEngine.Random.rotation * Vector3.forward);
				pTime = 0;
				return true;
			}

			// Quadratic equation coefficients a*(1/t)^2 + b*(1/t) + c = 0
			float a = projectileSpeed * projectileSpeed;
			// The dot product of a vector by itself is equal to the magnitude squared.
			// For some measure of optimization it's best to compare your
			// MagnitudeSquared to other MagnitudeSquared or check against your
			// Magnitude squared.
			float b = targetVelocity.sqrMagnitude;
			//Do the Sqrt once instead of many times
			float vtMagnitude = Mathf.Sqrt(b);
			// d points from the target to the muzzle. bTVar below equals 2·(d·targetVelocity),
			// built from magnitudes and the cosine between the normalized vectors.
			Vector3 d = muzzlePosition - targetPosition;
			float c = d.sqrMagnitude;
			//Do the Sqrt once instead of many times
			float dMagniture = Mathf.Sqrt(c);
			Vector3 dv = d;
			dv.Normalize();
			Vector3 vtv = targetVelocity;
			vtv.Normalize();
			// Positive when the target moves toward the muzzle, negative when it moves away.
			// Normalizing a zero target velocity leaves a zero vector, so this becomes 0.
			float projectileDotTarget = Vector3.Dot(dv, vtv);
			bool isHitPossible = true;
			float t1;

			// With equal speeds the quadratic term vanishes, leaving t = |d| / (2·|vt|·cos). A hit
			// is only possible if the target approaches the muzzle (cos > 0). Example: |d| 10,
			// |vt| 5, cos 1 gives t = 0.5 × 10 / 5 = 1.
			if (Mathf.Approximately(a, b))
			{
				if (projectileDotTarget > 0.0F)
				{
					t1 = 0.500F * dMagniture / (vtMagnitude * projectileDotTarget);
				}
				else
				{
					isHitPossible = false;
					t1 = PredictiveAimWildGuessAtImpactTime();
				}
			}
			else
			{
				// Coefficients of (s² − |vt|²)·t² + 2·(d·vt)·t − |d|² = 0, which comes from
				// requiring the distance to the target's future position to equal s·t.
				var aTVar = a - b;
				var bTVar = 2 * dMagniture * vtMagnitude * projectileDotTarget;
				var cTVar = -c;
				var discriminant = bTVar * bTVar - 4 * aTVar * cTVar;

				// A negative discriminant means no real intercept time, so the shot is marked as a
				// miss with a random guess time.
				if (discriminant < 0)
				{
					t1 = PredictiveAimWildGuessAtImpactTime();
					isHitPossible = false;
				}
				else
				{
					// A positive pPersonalScale replaces the default 0.95. Both roots are
					// multiplied by it before one is chosen.
					float personalScale = pPersonalScale > 0 ? pPersonalScale : 0.95f;
					var t1BadTvar = Mathf.Sqrt(discriminant);
					// Each root is computed as (−bTVar ± √discriminant) / aTVar, then scaled by
					// personalScale.
					var t1Plus = personalScale * (-bTVar + t1BadTvar) / aTVar;
					var t1Minus = personalScale * (-bTVar - t1BadTvar) / aTVar;
					// The smaller root is preferred. If it is not positive, the larger one is
					// used. If both are non-positive, the intercept lies in the past and the shot
					// counts as a miss.
					t1 = Mathf.Min(t1Plus, t1Minus);

					if (t1 < Mathf.Epsilon)
					{
						t1 = Mathf.Max(t1Plus, t1Minus);
					}
					if (t1 < Mathf.Epsilon)
					{
						isHitPossible = false;
						t1 = PredictiveAimWildGuessAtImpactTime();
					}
				}
			}

			// Equals (target position + targetVelocity·t1 − muzzle) / t1, the velocity that
			// reaches the target's predicted position after t1.
			projectileVelocity = targetVelocity + -d / t1;

			if (!isHitPossible)
			{
				// On a miss, the direction is kept and the magnitude is forced to projectileSpeed.
				projectileVelocity = projectileSpeed * projectileVelocity.normalized;
			}

			// Gravity compensation subtracts 0.5·g·t1 along down, adding an upward component.
			// Example: gravity 9.8, t1 2 adds 9.8 upward. The change is capped at 1000.5 ×
			// projectileSpeed in magnitude.
			if (!Mathf.Approximately(gravity, 0.0F))
			{
				Vector3 gravityVector = gravity * Vector3.down;
				//Divide in 2 part to avoid overshoot
				Vector3 delta = (0.5f * gravityVector * t1);
				float deltaLimit = 1000.5f * projectileSpeed;

				//Prevent massive swing
				if (delta.magnitude > deltaLimit)
				{
					delta = deltaLimit * delta.normalized;
				}

				projectileVelocity -= delta;
			}
			pTime = t1;
			return isHitPossible;
		}

		#endregion

		#region Calculation

		/// <summary>
		/// Builds a RewardSet for one chest type. Each ChestRewardData entry of that chest is
		/// rolled `chance` times, and each roll picks one slot of the entry's parallel arrays
		/// (type, ratio, min, max, id). Only types 3, 4, 5, 6, 8 and 11 add data; any other type
		/// adds nothing.
		/// </summary>
		public static RewardSet openChest(int pChestType)
		{
			RewardSet rewardSet = new RewardSet(0, pChestType);

			RewardGroup rewardGroup = GameData.getInstance().getRewardGroup();
			List<ChestRewardData> rawRewards = rewardGroup.getRewardOfChest(pChestType);
			foreach (ChestRewardData rawReward in rawRewards)
			{
				//random rewards in bundle
				int chance = rawReward.chance;
				int[] rewardTypes = rawReward.rewardTypes;
				int[] ratios = rawReward.ratios;
				int[] amountMins = rawReward.rewardAmountMin;
				int[] amountMaxs = rawReward.rewardAmountMax;
				int[] rewardIds = rawReward.rewardId;
				for (int i = 0; i < chance; i++)
				{
					int rewardType = rewardTypes[0];
					int amountMin = amountMins[0];
					int amountMax = amountMaxs[0];
					int rewardId = rewardIds[0];

					List<int> availableRewards = new List<int>();
					// Roll 0–99. Every slot whose ratio exceeds the roll is eligible, and one is
					// picked uniformly. Example: ratios [100, 30, 5] with roll 20 make slots 0 and
					// 1 eligible at 50% each, while roll 50 leaves only slot 0.
					int random = UnityEngine.Random.Range(0, 100);
					for (int j = 0; j < ratios.Length; j++)
					{
						if (random < ratios[j])
						{
							availableRewards.Add(j);
						}
					}
					// When the roll meets or exceeds every ratio, slot 0 is used.
					int index = availableRewards.Count > 0 ? availableRewards[UnityEngine.Random.Range(0, availableRewards.Count)] : 0;
					rewardType = rewardTypes[index];
					amountMin = amountMins[index];
					amountMax = amountMaxs[index];
					rewardId = rewardIds[index];

					// The int overload of Random.Range excludes the max, hence +1, which makes
					// amountMax inclusive.
					int amount = UnityEngine.Random.Range(amountMin, amountMax + 1);
					switch (rewardType)
					{
						// Hero card types 4, 5 and 6 map to rarity 0, 1 and 2. A -1 id means a
						// random collectable character of that rarity.
						case 4:
						case 5:
						case 6:
							if (rewardId == -1)
							{
								int rarity = -1;
								if (rewardType == 4)
								{
									rarity = 0;
								}
								if (rewardType == 5)
								{
									rarity = 1;
								}
								if (rewardType == 6)
								{
									rarity = 2;
								}
								CharacterData charForReward = getRandomCharacter(true, true, rarity, Const.STATUS_COLLECTABLE);
								// If no collectable of the rolled rarity exists, the rarity drops
								// one step at a time down to 0. If even rarity 0 has none, the
								// roll adds nothing.
								while (charForReward == null && rarity > 0)
								{
									Debug.LogError("Reroll with lower rarity!" + rarity);
									rarity--;
									charForReward = getRandomCharacter(true, true, rarity, Const.STATUS_COLLECTABLE);
								}
								if (charForReward != null)
								{
									// rewardSet.size() is taken before the add, so each entry's
									// index equals its position in insertion order.
									rewardSet.addData(RewardData.createHero(rewardSet.size(), rewardType, charForReward.getId(), amount));
								}
							}
							else
							{
								rewardSet.addData(RewardData.createHero(rewardSet.size(), rewardType, rewardId, amount));
							}
							break;
						case 8:
							if (rewardId == -1)
							{
								PowerUpGroup powerUpGroup = GameData.getInstance().getPowerUpGroup();
								PowerUpData powerData = powerUpGroup.getRandomPowerUp();
								rewardSet.addData(RewardData.createPowerUp(rewardSet.size(), powerData.getId(), amount));
							}
							else
							{
								rewardSet.addData(RewardData.createPowerUp(rewardSet.size(), rewardId, amount));
							}
							break;
						case 11:
							rewardSet.addData(RewardData.createOfflineGold(rewardSet.size(), amount));
							break;
						// For random items, the number of distinct items is drawn again from
						// [amountMin, amountMax], separately from `amount`, and each item is added
						// with `amount` as its quantity.
						case 3:
							if (rewardId == -1)
							{
								List<ItemAtt> randItems = getRandomItems(UnityEngine.Random.Range(amountMin, amountMax + 1), -1);
								foreach (ItemAtt item in randItems)
								{
									rewardSet.addData(RewardData.createItem(rewardSet.size(), item.id, amount));
								}
							}
							else
							{
								rewardSet.addData(RewardData.createItem(rewardSet.size(), rewardId, amount));
							}
							break;
					}
				}
			}
			return rewardSet;
		}

		/// <summary>
		/// Cost = base × milestoneMod × coeff^(L−1) / 100^(L−1), where coeff is a percentage per
		/// level. Dividing once at the end keeps the intermediate precision. Example: L 3, base
		/// 100, coeff 110, 4 levels per milestone, modifier 2. Since (3+1) % 4 == 0, the milestone
		/// applies: 100 × 2 × 12100 / 10000 = 242. At L 1 both powers are 1. pLevelPerMilestone 0
		/// throws DivideByZeroException in the modulo.
		/// </summary>
		public static ralderix.NetBigInteger calcCostToUpgrade
			(int pLevel, ralderix.NetBigInteger pBaseCost, int pCostCoeffience, int pLevelPerMilestone, int pMilestoneCostModifier)
		{
			NetBigInteger milestoneModifier = NetBigInteger.create((pLevel + 1) % pLevelPerMilestone == 0 ? pMilestoneCostModifier : 1);
			NetBigInteger incrementModifier = NetBigInteger.create(pCostCoeffience).Pow(pLevel - 1);
			NetBigInteger res = pBaseCost.Multiply(milestoneModifier).Multiply(incrementModifier).Divide(ralderix.NetBigInteger.OneHundred.Pow(pLevel - 1));
			return res;
		}

		/// <summary>
		/// Value = base × inc^(L−1) / 100^(L−1) × (bonus×10)^steps / 10^steps, where inc is 150 for
		/// heroes and 130 otherwise. The rank multiplier is then applied as a percentage increase.
		/// Example: a hero at level 3, base 100, bonus 1 gives 100 × 22500 / 10000 = 225.
		/// </summary>
		public static ralderix.NetBigInteger calcProgressValue(CharacterData pCharacterData, int pLevel, ralderix.NetBigInteger pBaseValue)
		{
			double rankModifier = 1f;
			int currentRank = pCharacterData.getCurrentRank();
			if (currentRank > 1)
			{
				// 1.5^(rank−1). Rank 2 gives 1.5, which is later passed as a 150% increase, so the
				// value becomes ×2.5.
				rankModifier = MathUtils.pow(1.5f, currentRank - 1);
			}

			float milestoneBonus = pCharacterData.getMileStoneBonus();
			int stepPerMilestone = pCharacterData.getStepPerMilestone();
			NetBigInteger milestoneModifier = NetBigInteger.One;
			NetBigInteger milestoneDivisor = NetBigInteger.One;
			if (milestoneBonus != 1f)
			{
				// Heroes get one milestone step per stepPerMilestone levels. Other characters
				// treat (L−1)×10 as a wave and count 20-stage worlds: level 21 maps to wave 200,
				// stage 20, step 0, and level 22 maps to wave 210, stage 21, step 1.
				int milestoneSteps = pCharacterData.isHero() ? pLevel / stepPerMilestone : calcWorldStep((pLevel - 1) * 10);
				// The bonus is truncated to one decimal, e.g. 1.25 becomes 12, so each step
				// multiplies by 12/10.
				milestoneModifier = NetBigInteger.create((int)(milestoneBonus * 10)).Pow(milestoneSteps);
				milestoneDivisor = NetBigInteger.create(10).Pow(milestoneSteps);
			}

			NetBigInteger incrementModifier = NetBigInteger.One;
			NetBigInteger increment = NetBigInteger.create(pCharacterData.isHero() ? 150 : 130);

			incrementModifier = increment.Pow(pLevel - 1);
			NetBigInteger totalCost = pBaseValue.Multiply(incrementModifier).Multiply(milestoneModifier).Divide(ralderix.NetBigInteger.OneHundred.Pow(pLevel - 1).Multiply(milestoneDivisor));
			if (rankModifier != 1f)
			{
				totalCost = calcBonusValue(totalCost, (long)(rankModifier * 100), true);
			}

			return totalCost;
		}

		/// <summary>
		/// True once the collectable characters include at least one each of rarity 2, 1 and 0,
		/// returning as soon as all three are seen.
		/// </summary>
		public static bool hasEnoughHeroes()
		{
			bool hasCommonHero = false;
			bool hasRareHero = false;
			bool hasEpicHero = false;
			AlliesGroup allies = GameData.getInstance().getAlliesGroup();
			List<CharacterData> collectableChars = allies.getCollectableCharacters();
			foreach (CharacterData hero in collectableChars)
			{
				if (!hasCommonHero && hero.getRarity() == 2)
				{
					hasCommonHero = true;
				}
				if (!hasRareHero && hero.getRarity() == 1)
				{
					hasRareHero = true;
				}
				if (!hasEpicHero && hero.getRarity() == 0)
				{
					hasEpicHero = true;
				}
				if (hasCommonHero && hasRareHero && hasEpicHero)
				{
					return true;
				}
			}
			return (hasCommonHero && hasRareHero && hasEpicHero);
		}

		public static bool checkReachStage(int pMinStage)
		{
			int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
			int currentStage = calcStage(currentWave);
			return currentStage >= pMinStage;
		}

		public static bool checkReachWave(int pMinWave)
		{
			int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
			return currentWave >= pMinWave;
		}

		/// <summary>
		/// True if any collectable character has exactly this rarity.
		/// </summary>
		public static bool hasHero(int pRarity)
		{
			AlliesGroup allies = GameData.getInstance().getAlliesGroup();
			List<CharacterData> collectableChars = allies.getCollectableCharacters();
			foreach (CharacterData hero in collectableChars)
			{
				if (hero.getRarity() == pRarity)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlocked at stage 20 or later (from wave 191) or after at least one reset.
		/// </summary>
		public static bool checkDailyGiftCondition()
		{
			if (checkReachStage(20) || GameData.getInstance().getGamePlayGroup().getResetTimes() > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Ten waves per 1-based stage: waves 1–10 give stage 1 and wave 11 gives stage 2. C#
		/// integer division truncates toward zero, so wave 0 gives 1, and more negative waves are
		/// clamped to stage 1.
		/// </summary>
		public static int calcStage(int pWave)
		{
			int stage = (pWave - 1) / 10;
			if (stage < 0)
			{
				stage = 0;
			}
			return stage + 1;
		}

		/// <summary>
		/// Stages up to 30 give 5 per stage (stage 30 gives 150). Beyond that, 400 ×
		/// ((stage−30)/30)^1.25 + 150 is raised by the bonus percentage and truncated. Example:
		/// stage 60 gives 550, or 660 with a 20% bonus. Stage 31 gives about 155.
		/// </summary>
		public static long calcRunePoint(int pResetWave, long pBonusPercentage)
		{
			int resetStage = calcStage(pResetWave);
			float percentage = (resetStage - 30) * 1f / 30;
			if (percentage > 0)
			{
				float resetCore = 400 * MathUtils.pow(percentage, 1.25f) + 150;
				long core = (long)calcBonusValue(resetCore, pBonusPercentage, true);
				return core;
			}
			else
			{
				return resetStage * 5;
			}
		}

		/// <summary>
		/// A new artifact (power ≤ 0) rolls between cost/2 and cost, e.g. cost 300 gives 150 to
		/// 300. The halving is integer division done before the float conversion. An existing
		/// artifact uses bounds of 1.5 × current and current + √cost.
		/// </summary>
		public static long calcArtifactRunePower(long pCurrentPower, long pCostBuyOrUpgrade)
		{
			if (pCurrentPower <= 0)
			{
				return (long)MathUtils.random((float)(pCostBuyOrUpgrade / 2), (float)pCostBuyOrUpgrade);
			}
			return (long)MathUtils.random(1.5f * pCurrentPower, pCurrentPower + MathUtils.pow(pCostBuyOrUpgrade, .5f));
		}

		/// <summary>
		/// 100 + 100 × 1.5^n: 0 existing artifacts cost 200, 2 cost 325.
		/// </summary>
		public static long calcArtifactUnlockCost(long pTotalArtifact)
		{
			return (long)(100 + 100 * MathUtils.pow(1.5f, pTotalArtifact));
		}

		/// <summary>
		/// Upgrade cost from base power with coefficient 1.5 and threshold 5000, capped at 16000.
		/// </summary>
		public static long calcArtifactUpgradeCost(ArtifactData pArtifact)
		{
			long upgradeCost = MathUtils.min(calcArtifactUpgradeCost(pArtifact.getBasePower(), 1.5f, 5000), 16000L);
			return upgradeCost;
		}

		/// <summary>
		/// At or below the threshold, cost is half the power. Above it, the exponent (power − em) /
		/// em is integer division on longs, so the cost rises in steps. Example: 12000 gives 7000 /
		/// 5000 = 1, so 12000 × 1.5 × 0.5 = 9000.
		/// </summary>
		private static long calcArtifactUpgradeCost(long pRunePower, float pCoeff, int pEm)
		{
			if (pRunePower > pEm)
			{
				return (long)(pRunePower * MathUtils.pow(pCoeff, (float)((pRunePower - pEm) / pEm)) * .5f);
			}
			else
			{
				return (long)(pRunePower * .5f);
			}
		}

		/// <summary>
		/// Creates a fresh artifact (id 0) whose base power is rolled from the source artifact's
		/// power and upgrade cost, then assigns its bonuses.
		/// </summary>
		public static ArtifactData calcRerollArtifact(ArtifactData pFromArtifact, ArtifactGroup pArtifactGroup, bool pFirstTimeReRoll)
		{

			ArtifactData result = new ArtifactData(0, pArtifactGroup);
			result.setBasePower(calcArtifactRunePower(pFromArtifact.getBasePower(), pFromArtifact.getUpgradeCost()));

			calcArtifactBonus(result, pArtifactGroup, pFirstTimeReRoll);

			return result;
		}

		/// <summary>
		/// Picks the bonuses for the artifact and fills them with its base power through the
		/// group's shared ArtifactBonus objects. The artifact keeps only each bonus's allocation
		/// increase. The group's bonus info is refreshed after the artifact's attributes are
		/// cleared, and the lists read below come from that refreshed data.
		/// </summary>
		public static void calcArtifactBonus(ArtifactData pArtifact, ArtifactGroup pArtifactGroup, bool pFirstTimeReroll)
		{
			pArtifact.resetAllAtt();
			pArtifactGroup.updateBonusInfo();

			List<ArtifactBonus> randomBonus = new List<ArtifactBonus>();
			List<ArtifactBonus> availableBuffs = pArtifactGroup.getBonusInfoList();
			// The first reroll offers every available bonus whose id is ALTER_DPS or ALTER_POWER.
			if (pFirstTimeReroll)
			{
				foreach (ArtifactBonus bonus in availableBuffs)
				{
					int bonusId = bonus.getId();
					if (bonusId == (int)ArtifactType.ALTER_DPS || bonusId == (int)ArtifactType.ALTER_POWER)
					{
						randomBonus.Add(bonus);
					}
				}
			}
			else
			{
				// Other rerolls take one primary bonus below its limit plus one more from the
				// remaining bonuses below their limit, two in total. The pair is then shuffled, so
				// the primary is not necessarily at index 0.
				List<ArtifactBonus> availableBuffsNotReachedLimit = new List<ArtifactBonus>();
				List<ArtifactBonus> primaryAvailableBuffsNotReachedLimit = new List<ArtifactBonus>();
				foreach (ArtifactBonus buff in availableBuffs)
				{
					if (!buff.isLimitReached())
					{
						availableBuffsNotReachedLimit.Add(buff);
						if (buff.isPrimary())
						{
							primaryAvailableBuffsNotReachedLimit.Add(buff);
						}
					}
				}
				//First pick 1 for primary
				int totalBonus = 2;
				ArtifactBonus pickPrimaryBonus = MathUtils.random(primaryAvailableBuffsNotReachedLimit);
				randomBonus.Add(pickPrimaryBonus);
				primaryAvailableBuffsNotReachedLimit.Remove(pickPrimaryBonus);
				availableBuffsNotReachedLimit.Remove(pickPrimaryBonus);
				//Finish 1 for primary
				while (randomBonus.Count < totalBonus)
				{
					ArtifactBonus bonus = MathUtils.random<ArtifactBonus>(availableBuffsNotReachedLimit);
					randomBonus.Add(bonus);
					availableBuffsNotReachedLimit.Remove(bonus);
				}
				Utils.shuffle<ArtifactBonus>(randomBonus);
			}

			// Snapshot of each picked bonus's allocation before filling. fillPowerPoint adds to
			// these shared objects, and the difference afterwards is this artifact's share.
			long[] distributionCache = new long[randomBonus.Count];
			for (int i = 0; i < distributionCache.Length; i++)
			{
				distributionCache[i] = randomBonus[i].getCurrentAlloc();
			}

			long basePower = pArtifact.getBasePower();
			//Find the main bonus first:
			long mainJarPower = basePower * 60 / 100;
			long subJarPower = basePower - mainJarPower;

			long[] powerSplit = new long[randomBonus.Count];
			powerSplit[0] = mainJarPower;
			powerSplit[1] = subJarPower;
			int unfinishedBuff = randomBonus.Count;
			while (unfinishedBuff > 0)
			{
				for (int i = 0; i < randomBonus.Count; i++)
				{
					// The return value is treated as power the bonus did not take. It is removed
					// from this bonus's share and, if another picked bonus is below its limit,
					// handed on.
					long result = randomBonus[i].fillPowerPoint(powerSplit[i]);
					powerSplit[i] -= result;

					if (result > 0)
					{
						int numberOfUnfull = 0;
						for (int j = 0; j < randomBonus.Count; j++)
						{
							if (j != i && !randomBonus[j].isLimitReached())
							{
								numberOfUnfull++;
							}
						}
						// A bonus counts as finished when nothing was left over, or when no other
						// picked bonus can accept its leftover. The loop ends when the finished
						// count reaches the number of bonuses.
						if (numberOfUnfull <= 0)
						{
							//There is no way to give power>>>Mark as finish
							unfinishedBuff--;
						}
						else
						{
							//Instead of apply the same fraction to all the jar. Force the remain of the 1st jar to the new 1
							long power = result / numberOfUnfull;
							int forceForwardIndex = -1;
							for (int j = 0; j < randomBonus.Count; j++)
							{
								if (j != i && !randomBonus[j].isLimitReached())
								{
									forceForwardIndex = j;
									powerSplit[j] += power;
									result -= power;
								}
							}
							if (forceForwardIndex >= 0)
							{
								powerSplit[forceForwardIndex] += result;
							}
						}
					}
					else
					{
						unfinishedBuff--;
					}
				}
			}
			// The artifact's attributes are cleared again and only positive allocation increases
			// are written. The first picked bonus's id becomes the artifact's info id.
			pArtifact.resetAllAtt();
			for (int i = 0; i < randomBonus.Count; i++)
			{
				int id = randomBonus[i].getId();
				long power = randomBonus[i].getCurrentAlloc();
				long newPower = (long)(power - distributionCache[i]);
				if (newPower > 0)
				{
					pArtifact.setAttribute(id, newPower);
				}
			}
			pArtifact.setInfoId(randomBonus[0].getId());
			pArtifact.save();
			pArtifactGroup.updateBonusInfo();
		}

		public static string formatUnit(ralderix.NetBigInteger pValue)
		{
			// Three significant digits from the decimal string form.
			return formatUnit(pValue.ToString(), 3);
		}

		/// <summary>
		/// Short form of a plain digit string: 4–6 digits get K, 7–9 M, 10–12 B, 13–15 T. Longer
		/// values get a repeated letter, which advances every 3 digits starting with "AA" at 16
		/// digits and gains one extra letter every 78 digits (26 letters × 3). The result shows
		/// maxNum leading digits. Example: "1234567" gives "1.23M", and "123456" gives "123K".
		/// </summary>
		public static string formatUnit(string pValue, int maxNum = 3)
		{
			int length = pValue.Length;
			if (length <= 3)
			{
				return pValue;
			}
			StringBuilder unitBuilder = new StringBuilder();
			if (length > 15)
			{
				// 16–18 digits give "AA", 19–21 give "BB", and 94 digits wrap back to letter A
				// with three letters, "AAA".
				int numberOfLetters = (length - 16) / 78 + 2;
				int letterIndex = ((int)(length - 16) / 3) % 26;
				char letter = (char)(65 + letterIndex);
				for (int i = 0; i < numberOfLetters; i++)
				{
					unitBuilder.Append(letter);
				}
			}
			else if (length > 12)
			{
				unitBuilder.Append("T");
			}
			else if (length > 9)
			{
				unitBuilder.Append("B");
			}
			else if (length > 6)
			{
				unitBuilder.Append("M");
			}
			else if (length > 3)
			{
				unitBuilder.Append("K");
			}
			// The digit count of the leading group, 1 to 3. The remaining shown digits follow a
			// decimal point only when the group is shorter than maxNum.
			int beforePoint = (length - 1) % 3 + 1;
			string left = pValue.Substring(0, beforePoint);
			if (beforePoint < maxNum)
			{
				string right = pValue.Substring(beforePoint, maxNum - beforePoint);
				return String.Format("{0}.{1}{2}", left, right, unitBuilder);
			}
			else
			{
				return String.Format("{0}{1}", left, unitBuilder);
			}
		}

		/// <summary>
		/// Inverse of formatUnit. Digits are collected until the first non-digit that is not the
		/// first '.', and the rest becomes the suffix. K/M/B/T in either case add 3/6/9/12 zeros. A
		/// multi-letter suffix adds (len−2)×78 + 15 + (letter−'A')×3 zeros, so "AA" adds 15 and
		/// "BB" adds 18. An unknown single letter adds none.
		/// </summary>
		public static NetBigInteger toNumber(string pFormatValue)
		{
			int pointIndex = pFormatValue.IndexOf(".");

			StringBuilder numbers = new StringBuilder();
			string letter = string.Empty;
			for (int i = 0, length = pFormatValue.Length; i < length; i++)
			{
				string character = pFormatValue[i].ToString();
				int charNumber = 0;
				if (Int32.TryParse(character, out charNumber))
				{
					numbers.Append(character);
				}
				else
				{
					if (i != pointIndex)
					{
						letter = pFormatValue.Substring(i);
						break;
					}
				}
			}
			int letterLength = letter.Length;
			if (letterLength > 0)
			{
				int zeros = 0;
				if (letterLength == 1)
				{
					if (letter == "k" || letter == "K")
					{
						zeros = 3;
					}
					else if (letter == "m" || letter == "M")
					{
						zeros = 6;
					}
					else if (letter == "b" || letter == "B")
					{
						zeros = 9;
					}
					else if (letter == "t" || letter == "T")
					{
						zeros = 12;
					}
				}
				else
				{
					int fromA = letter[0].ToString().ToUpper()[0] - 65;
					zeros = (letterLength - 2) * 78 + 15 + fromA * 3;
				}

				// Digits after the point reduce the zero count. For "1.23M" the collected digits
				// are "123", the substring from pointIndex is "23", so 6 − 2 = 4 zeros give
				// 1230000. This relies on every character before the point being a digit.
				zeros = pointIndex > 0 ? zeros - numbers.ToString().Substring(pointIndex).Length : zeros;

				for (int i = 0; i < zeros; i++)
				{
					numbers.Append(0);
				}
			}
			return new NetBigInteger(numbers.ToString());
		}

		/// <summary>
		/// Outline color for rarities 0, 1 and 2; any other rarity gets white.
		/// </summary>
		public static Color getRarityColorOutline(int pRarity)
		{
			if (pRarity == 0)
				return Utils.hexToColor("035b9a");
			if (pRarity == 1)
				return Utils.hexToColor("810096");
			if (pRarity == 2)
				return Utils.hexToColor("974000");
			return Color.white;
		}

		/// <summary>
		/// Fill color per rarity on the same 0/1/2 numbering, with white for anything else.
		/// </summary>
		public static Color getRarityColor(int pRarity)
		{
			if (pRarity == 0)
			{
				return Utils.hexToColor("57d2ff");
			}
			if (pRarity == 1)
			{
				return Utils.hexToColor("ec6cff");
			}
			if (pRarity == 2)
			{
				return Utils.hexToColor("f6c547");
			}
			return Color.white;
		}

		/// <summary>
		/// Labels the same 0/1/2 rarity numbering used by openChest and the card rewards.
		/// </summary>
		public static string getRarityName(int pRarity)
		{
			if (pRarity == 0)
			{
				return "NORMAL";
			}
			if (pRarity == 1)
			{
				return "RARE";
			}
			if (pRarity == 2)
			{
				return "EPIC";
			}
			return "NONE";
		}

		/// <summary>
		/// value × pct / 100 with integer division, e.g. 250 at 40 gives 100.
		/// </summary>
		public static ralderix.NetBigInteger calcPercentage(ralderix.NetBigInteger pCurrentValue, ralderix.NetBigInteger pPercentage)
		{
			return pCurrentValue.Multiply(pPercentage).Divide(NetBigInteger.OneHundred);
		}

		/// <summary>
		/// 0% returns Zero and 100% returns pCurrentValue itself without arithmetic.
		/// </summary>
		public static ralderix.NetBigInteger calcPercentage(ralderix.NetBigInteger pCurrentValue, long pPercentage)
		{
			if (pPercentage == 0)
			{
				return NetBigInteger.Zero;
			}
			NetBigInteger result = pCurrentValue;
			if (pPercentage != 100)
			{
				result = calcPercentage(pCurrentValue, NetBigInteger.create(pPercentage));
			}
			return result;
		}

		/// <summary>
		/// Start waves of the previous, current and next stage, packed into a Vector3 as floats.
		/// Wave 27 gives (11, 21, 31). Wave 5 gives (1, 1, 11) because the previous start is
		/// clamped to 1.
		/// </summary>
		public static Vector3 calcStartWaveStage(int currentWave)
		{
			int stackWave = 10;
			int stageIndex = MathUtils.floorToInt((currentWave - 1) / stackWave);
			if (stageIndex < 0)
			{
				stageIndex = 0;
			}
			int startWaveCurrent = stageIndex * stackWave + 1;
			int startWavePrevious = startWaveCurrent - stackWave;
			int startWaveNext = startWaveCurrent + stackWave;
			if (startWavePrevious < 1)
			{
				startWavePrevious = 1;
			}
			return new Vector3(startWavePrevious, startWaveCurrent, startWaveNext);
		}

		/// <summary>
		/// Fraction of the stage reached, counting the current wave: wave 25 in stage 21–31 gives
		/// 5/10 = 0.5, and wave 30 gives 1.0. Equal start waves divide by zero in float math,
		/// giving infinity or NaN rather than an exception.
		/// </summary>
		public static float calcStageProgress(int pCurrentWave, int pStartWaveOfCurrentStage, int pStartWaveOfNextStage)
		{
			float collectedWaves = pCurrentWave - pStartWaveOfCurrentStage + 1;
			float totalWaves = pStartWaveOfNextStage - pStartWaveOfCurrentStage;
			return collectedWaves / totalWaves;
		}

		/// <summary>
		/// The last wave before the next stage starts, e.g. 30 when the next stage starts at 31.
		/// </summary>
		public static bool isBossWave(int pCurrentWave, int pStartWaveOfNextStage)
		{
			return pCurrentWave == (pStartWaveOfNextStage - 1);
		}

		/// <summary>
		/// System will gain gold to make the Allies survive until the Enemies run out of check points
		/// 
		/// ---pSpecSeconds: specified time in seconds. Default is player's offline time, capped by the maximum offline time.
		/// ---pSpecWave: specified wave. Default is player's current wave.
		/// </summary>
		public static ralderix.NetBigInteger calcOfflineGold(long pSpecSeconds = -1, int pSpecWave = -1)
		{
			// Simulates waves from the current one. While the equipped allies' power is strictly
			// greater than a wave's, that wave's full gold is earned and its kill time plus 25
			// seconds is spent. The first wave they cannot beat earns a time-proportional share,
			// and the simulation stops. It needs a non-zero allies dps, which it divides by. It
			// returns null when no time is available, so callers must handle null.
			GameData data = GameData.getInstance();
			GamePlayGroup gameGroup = data.getGamePlayGroup();
			long seconds = 0;
			// An explicit positive duration is used uncapped; otherwise the stored offline time is
			// capped at the maximum.
			if (pSpecSeconds > 0)
			{
				seconds = pSpecSeconds;
			}
			else
			{
				seconds = gameGroup.getOfflineSeconds();
				long maxOfflineSeconds = gameGroup.getMaxOfflineSeconds();
				if (seconds > maxOfflineSeconds)
				{
					seconds = maxOfflineSeconds;
				}
			}
			int currentWave = pSpecWave < 0 ? gameGroup.getCurrentWave() : pSpecWave;

			if (seconds <= 0)
			{
				return null;
			}
			ralderix.NetBigInteger alliesDps, alliesPower;
			List<CharacterData> equippedAllies = new List<CharacterData>();

			AlliesGroup allies = data.getAlliesGroup();
			IntArrayString ids = data.getGamePlayGroup().getEquippedAllies();
			// Ids with no matching unit are skipped.
			for (int i = 0; i < ids.getTotalValues(); i++)
			{
				CharacterData c = allies.getUnitById(ids.getValueAt(i));
				if (c != null)
				{
					equippedAllies.Add(c);
				}
			}

			LogicGeneral.calcAlliesPower(equippedAllies, out alliesDps, out alliesPower);

			NetBigInteger waveAtk, waveHp, wavePower, waveGold;
			ralderix.NetBigInteger result = ralderix.NetBigInteger.Zero;
			ralderix.NetBigInteger tempTime = ralderix.NetBigInteger.create(seconds);
			do
			{
				calcEnemiesPower(data, currentWave, out waveAtk, out waveHp, out wavePower, out waveGold);

				// A tie in power goes to the partial-gold branch.
				if (alliesPower.CompareTo(wavePower) > 0)
				{
					result = result.Add(waveGold);
					tempTime = tempTime.Subtract(waveHp.Divide(alliesDps)).Subtract(ralderix.NetBigInteger.create(25));
					currentWave++;
				}
				else
				{
					NetBigInteger winTime = waveHp.Divide(alliesDps);
					NetBigInteger loseTime = wavePower.Divide(alliesPower);
					// Gold is pro-rated over the slower of the win and loss times plus 25.
					// Example: 100 seconds left, wave gold 50, times 30 and 45 give 100 × 50 / 70
					// = 71.
					NetBigInteger goldPart = tempTime.Multiply(waveGold).Divide(NetBigInteger.max(winTime, loseTime).Add(NetBigInteger.create(25)));
					result = result.Add(goldPart);
					tempTime = ralderix.NetBigInteger.Zero;
				}
			} while (tempTime.CompareTo(ralderix.NetBigInteger.Zero) > 0);

			// The total gets artifact bonus 11, then × 0.75, or × 1.5 when the silo level is above
			// 0. multiply turns these factors into 75/100 and 150/100.
			return multiply(calcBonusValue(result, data.getArtifactGroup().getAlliesArtifactBonus(), BuffData.ZERO, 11), 0.75f * (data.getGamePlayGroup().getSiloLevel() > 0 ? 2 : 1));
		}

		/// <summary>
		/// Sums per-wave damage, hp, gold and power over the wave's enemies. Each enemy's power is
		/// damage / attack speed + hp: damage 20, speed 0.5, hp 100 give 40 + 100 = 140. The
		/// `first` flag makes the first enemy assign instead of add. An empty wave leaves all four
		/// at Zero.
		/// </summary>
		private static void calcEnemiesPower(GameData pGameData, int pCurrentWave, out ralderix.NetBigInteger pWaveAtk, out ralderix.NetBigInteger pWaveHp, out ralderix.NetBigInteger pWavePower, out ralderix.NetBigInteger pWaveGold)
		{
			int stage = calcStage(pCurrentWave);
			NetBigInteger pStage = NetBigInteger.create(stage);
			WaveData gameWave = pGameData.getEnemyWave(pCurrentWave);
			List<CharacterData> enemies = new List<CharacterData>();
			gameWave.fillEnemies(enemies, pGameData.getEnemyGroup());

			pWaveAtk = pWaveHp = pWavePower = pWaveGold = ralderix.NetBigInteger.Zero;
			bool first = false;
			for (int i = 0, len = enemies.Count; i < len; i++)
			{
				CharacterData enemy = enemies[i];
				AttackData attackData = enemy.getBiggestAttackData();
				ralderix.NetBigInteger dmgPs = attackData.getDamage(false);
				ralderix.NetBigInteger hp = enemy.getHp();
				ralderix.NetBigInteger bounty = enemy.getBounty();

				ralderix.NetBigInteger tempTotalDmg = divide(dmgPs, attackData.getAttackSpeed());
				ralderix.NetBigInteger tempEnemyPower = tempTotalDmg.Add(hp);

				pWaveAtk = first ? pWaveAtk.Add(dmgPs) : dmgPs;
				pWaveHp = first ? pWaveHp.Add(hp) : hp;
				pWaveGold = first ? pWaveGold.Add(bounty) : bounty;
				pWavePower = first ? pWavePower.Add(tempEnemyPower) : tempEnemyPower;
				first = true;
			}
		}

		/// <summary>
		/// Total bounty of every enemy in the given wave.
		/// </summary>
		public static NetBigInteger calcGoldOfWave(int wave)
		{
			NetBigInteger pWaveGold = NetBigInteger.Zero;
			int stage = calcStage(wave);
			NetBigInteger pStage = NetBigInteger.create(stage);
			GameData gameData = GameData.getInstance();
			WaveData gameWave = gameData.getEnemyWave(wave);
			List<CharacterData> enemies = new List<CharacterData>();
			gameWave.fillEnemies(enemies, gameData.getEnemyGroup());

			string data = string.Empty;
			bool first = false;
			foreach (CharacterData enemy in enemies)
			{
				NetBigInteger pBounty = enemy.getBounty();

				pWaveGold = first ? pWaveGold.Add(pBounty) : pBounty;
				first = true;
				data += enemy.getName() + ":" + formatUnit(enemy.getBounty()) + " ";
			}
			return pWaveGold;
		}

		/// <summary>
		/// Calculate the sum damage of all allies and report how fast can they kill one enemy 
		/// </summary>
		/// <param name="pAlliesPower">(Multiply by enemy Power) Time = Power/Damage</param>
		private static void calcAlliesPower(List<CharacterData> pEquippedAllies, out ralderix.NetBigInteger pAlliesDps, out ralderix.NetBigInteger pAlliesPower)
		{
			// Dps and hp are summed over the allies, and power is their sum. With no allies, both
			// outputs stay Zero.
			pAlliesDps = ralderix.NetBigInteger.Zero;
			bool first = false;
			ralderix.NetBigInteger totalHp = ralderix.NetBigInteger.Zero;
			foreach (CharacterData ally in pEquippedAllies)
			{
				ralderix.NetBigInteger tempDps, tempHp;
				tempHp = ally.getHp();
				tempDps = calcAlliesDps(ally);
				totalHp = first ? totalHp.Add(tempHp) : tempHp;
				pAlliesDps = first ? pAlliesDps.Add(tempDps) : tempDps;
				first = true;
			}
			pAlliesPower = pAlliesDps.Add(totalHp);
		}

		/// <summary>
		/// Damage per second of one ally. Base damage gets artifact and item bonuses 0 and 15
		/// (melee) or 17 (ranged), then a crit factor, and is divided by the attack rate.
		/// </summary>
		private static NetBigInteger calcAlliesDps(CharacterData pCharacter)
		{
			BuffData itemBonus = pCharacter.getItemBonus();
			BuffData artifactBonus = pCharacter.getArtifactBonus();
			AttackData atkBonus = pCharacter.getBiggestAttackData();
			float attackRate = atkBonus.getAttackSpeed();
			NetBigInteger tempTotalDmgPs = atkBonus.getDamage(false);
			NetBigInteger atkBeforeCri = LogicGeneral.calcBonusValue(tempTotalDmgPs, artifactBonus, itemBonus,
				0,
				atkBonus.isMelee() ? 15 : 17);
			long chance = pCharacter.getCritChance();
			// The crit percentage comes from bonus id 3 applied to 100, minus 100, times 1.5.
			long criPercent = (long)((LogicGeneral.calcBonusValue(100f, artifactBonus, itemBonus, 3) - 100) * 1.5f);
			// Long integer math, so the factor is a whole number. Chance 50 with crit 300 gives 1
			// + 50×200/10000 = 2, while chance 20 gives 1 + 0 = 1.
			NetBigInteger chanceBonus = NetBigInteger.create(1 + chance * (criPercent - 100) / 10000);
			NetBigInteger dpsPerSec = divide(atkBeforeCri.Multiply(chanceBonus), attackRate);
			return dpsPerSec;
		}

		/// <summary>
		/// base + perLevel × stage.
		/// </summary>
		private static ralderix.NetBigInteger calcNextValue(ralderix.NetBigInteger pBaseValue, ralderix.NetBigInteger pValuePerLevel, ralderix.NetBigInteger pStage)
		{
			return pBaseValue.Add(pValuePerLevel.Multiply(pStage));
		}
		/// <summary>
		/// Divides by a float using two-decimal fixed point: value × 100 / floor(v × 100). 0.5
		/// becomes 50, which doubles the value. A pValue below 0.01 floors to a divisor of 0.
		/// </summary>
		public static ralderix.NetBigInteger divide(ralderix.NetBigInteger pDividen, float pValue)
		{
			return pDividen.Multiply(NetBigInteger.OneHundred).Divide(NetBigInteger.create(MathUtils.floorToInt(pValue * 100)));
		}

		/// <summary>
		/// Multiplies by a float truncated to two decimals: 0.755 becomes 75/100.
		/// </summary>
		private static ralderix.NetBigInteger multiply(ralderix.NetBigInteger pNumber, float pValue)
		{
			return pNumber.Multiply(NetBigInteger.create(MathUtils.floorToInt(pValue * 100))).Divide(NetBigInteger.OneHundred);
		}

		/// <summary>
		/// 30% for BOSS units, 0 for every other unit type.
		/// </summary>
		public static float calcItemDropRate(int pUnitType)
		{
			if (pUnitType == (int)CharacterData.UnitType.BOSS)
			{
				return 30f;
			}
			if (pUnitType == (int)CharacterData.UnitType.MAIN)
			{
				return 0f;
			}
			return 0f;
		}

		/// <summary>
		/// Rolls an item drop from a defeated character, with drop rate raised by artifact bonus
		/// 13. On a hit, it creates an item for a random unlocked character's random slot and
		/// equips it, or queues it as waiting if the slot is occupied. It then raises
		/// AchievedNewItemsEvent and counts the achievement. It returns an empty map when nothing
		/// drops and null when item creation fails.
		/// </summary>
		public static Dictionary<CharacterData, List<ItemData>> dropItem(GameCharacterController pFromCharacter)
		{
			Dictionary<CharacterData, List<ItemData>> result = new Dictionary<CharacterData, List<ItemData>>();
			GameData data = GameData.getInstance();
			float dropRate = calcBonusValue(LogicGeneral.calcItemDropRate(pFromCharacter.getData().getUnitType()), data.getArtifactGroup().getAlliesArtifactBonus(), BuffData.ZERO, 13);
			if (MathUtils.randomChance(dropRate, 100))
			{
				CharacterData c = LogicGeneral.getRandomCharacter(true, true);
				int itemType = MathUtils.random(0, 2);
				ItemAtt itemAtt = LogicGeneral.calcItemAtt(itemType, data, c);
				ItemData itemData = LogicGeneral.createNewItem(itemAtt);
				if (itemData == null)
				{
					return null;
				}
				ItemData currentItem = c.getEquippedItemAtSlot(itemType);
				if (currentItem == null)
				{
					c.equipItem(itemType, itemData);
				}
				else
				{
					c.addWaitingItem(itemData);
				}
				if (result.ContainsKey(c))
				{
					result[c].Add(itemData);
				}
				else
				{
					result.Add(c, new List<ItemData>() { itemData });
				}
				c.addNewEquippedSlot(itemType);
				EventDispatcher dispatcher = RGame.getInstance().getEventDispatcher();
				dispatcher.raise(new AchievedNewItemsEvent(result));
				GameData.getInstance().getObjectiveGroup().addAchievementCount((int)AchievementData.AchievementType.ITEM_DROP, 1);
			}
			return result;
		}

		/// <summary>
		/// Builds an item from a base power split across shared ItemBonus objects. A share of
		/// mainJarFract percent fills the subAtt bonus, the remainder fills the mainAtt bonus, and
		/// any overflow goes to bonus id 4. Example: power 20 and fraction 30 offer 6 to sub; if
		/// sub takes all 6, 14 is offered to main. Allocations are reset first so the read-back is
		/// this item's alone. Returns null when neither main nor sub took any power.
		/// </summary>
		public static ItemData createNewItem(ItemAtt itemAtt, long pSpecPower = -1, ralderix.LongArrayString pPowerDistribution = null)
		{
			GameData data = GameData.getInstance();
			ItemBonus mainBonus = data.getItemBonus(itemAtt.mainAtt);
			ItemBonus subBonus = data.getItemBonus(itemAtt.subAtt);
			mainBonus.setCurrentAlloc(0);
			subBonus.setCurrentAlloc(0);
			long basePower = pSpecPower;
			if (basePower < 0)
			{
				int currentWave = data.getGamePlayGroup().getCurrentWave();
				int stage = calcStage(currentWave);
				// Default power is 5 per stage: wave 35 is stage 4, giving 20.
				basePower = 5 * stage;
			}
			long mainBonusFraction = pPowerDistribution != null ? pPowerDistribution.getValueAt((int)ItemData.PowerDistribution.MAIN) : 0;
			// A stored positive fraction is reused; otherwise one is rolled from
			// MathUtils.random(20, 40). The value is saved on the item at 1108.
			long mainJarFract = mainBonusFraction > 0 ? mainBonusFraction : MathUtils.random(20, 40);
			long mainJarPower = basePower * mainJarFract / 100;
			long subJarRemainingPower = subBonus.fillPowerPoint(mainJarPower);
			// fillPowerPoint returns the untaken power, so the amount taken is the offer minus the
			// return.
			long subJarTaken = mainJarPower - subJarRemainingPower;
			long flexableBonusJarPower = basePower - subJarTaken;

			long flexableJarRemainingPower = mainBonus.fillPowerPoint(flexableBonusJarPower);
			ItemBonus flexableBonus = null;
			if (flexableJarRemainingPower > 0)
			{
				flexableBonus = data.getItemBonus(4);
				flexableBonus.setCurrentAlloc(0);
				flexableBonus.fillPowerPoint(flexableJarRemainingPower);
			}
			if (mainBonus.getCurrentAlloc() > 0 || subBonus.getCurrentAlloc() > 0)
			{
				ItemData newItem = new ItemData(0);
				newItem.setBasePower(basePower);
				newItem.setInfoId(itemAtt.id);
				newItem.getPowerDistribution().setValueAt((int)ItemData.PowerDistribution.MAIN, mainJarFract);
				newItem.setAttribute(mainBonus.getId(), mainBonus.getCurrentAlloc());
				newItem.setAttribute(subBonus.getId(), subBonus.getCurrentAlloc());
				if (flexableBonus != null && flexableBonus.getCurrentAlloc() > 0)
				{
					newItem.setAttribute(flexableBonus.getId(), flexableBonus.getCurrentAlloc());
				}
				return newItem;
			}
			else
			{
				Debug.Log(CLogger.CString("mainBonus.getCurrentAlloc(): "
					+ (mainBonus.getCurrentAlloc())
					+ ", subBonus.getCurrentAlloc(): "
					+ (subBonus.getCurrentAlloc()),
					CLogger.LogColor.yellow, "#Mine"));

			}
			return null;
		}

		/// <summary>
		/// Uniform random pick from the list.
		/// </summary>
		private static CharacterData calcCharacterReceivedItem(List<CharacterData> pCharList)
		{
			return MathUtils.random<CharacterData>(pCharList);
		}

		/// <summary>
		/// Chooses the source list by status; an unrecognized status leaves it empty. pRarity -1
		/// accepts any rarity. When both flags are set, no attack filter applies; with only range
		/// or only melee, the matching attack is required; with neither, nothing is eligible.
		/// Returns null when nothing qualifies, otherwise a uniform pick.
		/// </summary>
		public static CharacterData getRandomCharacter(bool pIsMelee, bool pIsRange, int pRarity = -1, int pStatus = Const.STATUS_UNLOCKED)
		{
			List<CharacterData> characters = new List<CharacterData>();
			if (pStatus == Const.STATUS_ALL)
			{
				characters = GameData.getInstance().getAlliesGroup().getAllCharacters();
			}
			else if (pStatus == Const.STATUS_COLLECTABLE)
			{
				characters = GameData.getInstance().getAlliesGroup().getCollectableCharacters();
			}
			else if (pStatus == Const.STATUS_UNLOCKED)
			{
				characters = GameData.getInstance().getAlliesGroup().getUnlockedCharacters();
			}
			else if (pStatus == Const.STATUS_TEAM)
			{
				characters = GameData.getInstance().getAlliesGroup().getTeamMambers();
			}
			List<int> availableChars = new List<int>();
			bool isMeleeAndRange = pIsRange && pIsMelee;
			for (int i = characters.Count - 1; i >= 0; i--)
			{
				CharacterData c = characters[i];
				if (pRarity != -1 && c.getRarity() != pRarity)
				{
					continue;
				}
				if (isMeleeAndRange)
				{
					availableChars.Add(i);
				}
				else if (pIsRange && c.hasRangeAttack())
				{
					availableChars.Add(i);
				}
				else if (pIsMelee && c.hasMeleeAttack())
				{
					availableChars.Add(i);
				}
			}
			if (availableChars.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, availableChars.Count);
				return characters[availableChars[index]];
			}
			return null;
		}

		/// <summary>
		/// Candidate item attributes for a slot type. For type 0, ranged characters get range-only
		/// entries and others get melee-only entries. Entries matching the character's currently
		/// equipped item id are removed so the new item differs. Returns null when the type is
		/// unknown or nothing remains.
		/// </summary>
		public static ItemAtt calcItemAtt(int pItemType, GameData pGameData, CharacterData pReceivedCharacterData)
		{
			List<ItemAtt> itemAtts = pGameData.getItemAttsByType(pItemType);
			if (itemAtts != null)
			{
				if (pItemType == 0)
				{
					CharacterData character = pReceivedCharacterData;
					List<ItemAtt> temp = new List<ItemAtt>();
					foreach (ItemAtt itemIter in itemAtts)
					{
						bool b = character.hasRangeAttack() ? itemIter.isEquipForRangeCharOnly() : itemIter.isEquipForMeleeCharOnly();
						if (b)
						{
							temp.Add(itemIter);
						}
					}
					itemAtts = temp;
				}
				ItemData itemAtSlot = pReceivedCharacterData.getEquippedItemAtSlot(pItemType);
				int length = itemAtts.Count;
				for (int i = length - 1; i >= 0; i--)
				{
					ItemAtt itemIter = itemAtts[i];
					bool isSame = itemAtSlot != null && itemAtSlot.getInfoId() == itemIter.id;
					if (isSame)
					{
						itemAtts.RemoveAt(i);
					}
				}
				if (itemAtts.Count > 0)
				{
					return MathUtils.random<ItemAtt>(itemAtts);
				}
				else
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Bonus ids are passed together to getAttribute, but the increase/decrease flag and the
		/// add-to-base flag come from the first id only.
		/// </summary>
		public static float calcBonusValue(float pOrignValue, BuffData pArtifact, BuffData pItem, params int[] pBonusIds)
		{
			bool increase = BuffData.isIncrease(pBonusIds[0]);
			bool addToBase = true;
			ItemBonus temp = GameData.getInstance().getItemBonus(pBonusIds[0]);
			if (temp != null)
			{
				addToBase = temp.isAddToBase();
			}
			return calcBonusValue(pOrignValue, pArtifact.getAttribute(pBonusIds), pItem.getAttribute(pBonusIds), addToBase, increase);
		}

		/// <summary>
		/// With add-to-base, artifact and item percentages are summed and applied once; otherwise
		/// they compound. Example: 100 with artifact 20 and item 30 gives 150 summed, or 120 then
		/// 156 compounded.
		/// </summary>
		private static float calcBonusValue(float pOrignValue, long pArtifactBonus, long pItemBonus, bool pItemAddToBase, bool pIncrease)
		{
			return pItemAddToBase ? calcBonusValue(pOrignValue, pArtifactBonus + pItemBonus, pIncrease) : calcBonusValue(calcBonusValue(pOrignValue, pArtifactBonus, pIncrease), pItemBonus, pIncrease);
		}

		/// <summary>
		/// Apply bonus to a value
		/// </summary>
		public static float calcBonusValue(float pOrignValue, long pBonusPercentage, bool pIncrease)
		{
			if (pBonusPercentage != 0)
			{
				if (pIncrease)
				{
					return pOrignValue * (1 + (pBonusPercentage / 100f));
				}
				return pOrignValue / (1 + (pBonusPercentage / 100f));
			}
			return pOrignValue;
		}

		/// <summary>
		/// Big-integer version; flags come from the first bonus id, as in the float overload.
		/// </summary>
		public static ralderix.NetBigInteger calcBonusValue(ralderix.NetBigInteger pOrignValue, BuffData pArtifact, BuffData pItem, params int[] pBonusIds)
		{
			bool increase = BuffData.isIncrease(pBonusIds[0]);
			bool addToBase = true;
			ItemBonus temp = GameData.getInstance().getItemBonus(pBonusIds[0]);
			if (temp != null)
			{
				addToBase = temp.isAddToBase();
			}
			return calcBonusValue(pOrignValue, pArtifact.getAttribute(pBonusIds), pItem.getAttribute(pBonusIds), addToBase, increase);
		}

		private static ralderix.NetBigInteger calcBonusValue(ralderix.NetBigInteger pOrignValue, long pArtifactBonus, long pItemBonus, bool pItemAddToBase, bool pIncrease)
		{
			return pItemAddToBase ? calcBonusValue(pOrignValue, pArtifactBonus + pItemBonus, pIncrease) : calcBonusValue(calcBonusValue(pOrignValue, pArtifactBonus, pIncrease), pItemBonus, pIncrease);
		}

		/// <summary>
		/// Increase adds value × p / 100 with integer division, so 7 at 10% stays 7. Decrease gives
		/// value × 100 / (100 + p), e.g. 100 at 25 gives 80.
		/// </summary>
		public static ralderix.NetBigInteger calcBonusValue(ralderix.NetBigInteger pOrignValue, long pBonusPercentage, bool pIncrease)
		{
			if (pBonusPercentage != 0)
			{
				if (pIncrease)
				{
					return pOrignValue.Add(pOrignValue.Multiply(ralderix.NetBigInteger.create(pBonusPercentage)).Divide(NetBigInteger.OneHundred));
				}
				return pOrignValue.Multiply(NetBigInteger.OneHundred).Divide(NetBigInteger.OneHundred.Add(ralderix.NetBigInteger.create(pBonusPercentage)));
			}
			return pOrignValue;
		}

		/// <summary>
		/// Weighted roulette pick. A roll in [0, total) is taken, with total truncated to int, and
		/// the first reward whose running rate sum exceeds it wins. Example: rates 50, 30, 20 with
		/// roll 60 pick the second. Card rewards are redrawn recursively while the player has no
		/// collectable hero of that card's rarity.
		/// </summary>
		public static RouletteStaticData calRouletteReward()
		{
			GameData data = GameData.getInstance();
			RouletteStaticData reward = null;
			List<RouletteStaticData> rewards = data.getRoulettesData();
			float totalRate = 0;
			for (int i = 0; i < rewards.Count; i++)
			{
				totalRate += rewards[i].rate;
			}
			int rand = UnityEngine.Random.Range(0, (int)totalRate);
			float temp = 0f;
			for (int i = 0; i < rewards.Count; i++)
			{
				temp += rewards[i].rate;
				if (temp > rand)
				{
					reward = rewards[i];
					break;
				}
			}
			if (reward != null)
			{
				if (reward.rewardType == (int)RouletteStaticData.RewardType.RARE_CARD && !hasHero(1))
				{
					return calRouletteReward();
				}
				if (reward.rewardType == (int)RouletteStaticData.RewardType.EPIC_CARD && !hasHero(2))
				{
					return calRouletteReward();
				}
				if (reward.rewardType == (int)RouletteStaticData.RewardType.NORMAL_CARD && !hasHero(0))
				{
					return calRouletteReward();
				}
			}
			return reward;
		}

		/// <summary>
		/// Builds daily hero offers. With 60% chance, one collectable character fewer than 5 cards
		/// from its next target is offered first and marks its rarity as covered. Then one random
		/// character is added for each uncovered rarity 0, 1 and 2, skipping a rarity when none is
		/// returned.
		/// </summary>
		public static List<CharacterData> calcDailyOffers()
		{
			List<CharacterData> offerList = new List<CharacterData>();
			List<CharacterData> completeSoonList = new List<CharacterData>();
			GameData data = GameData.getInstance();
			AlliesGroup alliesGroup = data.getAlliesGroup();
			bool haveNormal = false;
			bool haveRare = false;
			bool haveEpic = false;
			int random = UnityEngine.Random.Range(0, 100);
			if (random < 60)
			{
				List<CharacterData> existCharacters = alliesGroup.getCollectableCharacters();
				for (int i = 0; i < existCharacters.Count; i++)
				{
					long cardCollected = existCharacters[i].getCardCollected();
					long cardTarget = existCharacters[i].getNextTarget();
					long cardRemaining = cardTarget - cardCollected;
					if (cardRemaining < 5)
					{
						completeSoonList.Add(existCharacters[i]);
					}
				}

				// Choose 1 guy which is complete soon
				if (completeSoonList.Count > 0)
				{
					CharacterData character = completeSoonList[UnityEngine.Random.Range(0, completeSoonList.Count)];
					if (character.getRarity() == 0)
					{
						haveNormal = true;
					}
					if (character.getRarity() == 1)
					{
						haveRare = true;
					}
					if (character.getRarity() == 2)
					{
						haveEpic = true;
					}
					offerList.Add(character);
				}
			}
			if (!haveNormal || !haveRare || !haveEpic)
			{
				// Select remaining characters (1 normal, 1 rare, 1 epic)
				if (!haveNormal)
				{
					CharacterData normalHero = alliesGroup.getRandomCharacter(0);
					if (normalHero != null)
					{
						offerList.Add(normalHero);
					}
				}
				if (!haveRare)
				{
					CharacterData rareHero = alliesGroup.getRandomCharacter(1);
					if (rareHero != null)
					{
						offerList.Add(rareHero);
					}
				}
				if (!haveEpic)
				{
					CharacterData epicHero = alliesGroup.getRandomCharacter(2);
					if (epicHero != null)
					{
						offerList.Add(epicHero);
					}
				}
			}
			return offerList;
		}

		/// <summary>
		/// Sums base + perLevel × i for i from `from` up to `to` − 1. Rarity 1 from 2 to 4 costs
		/// 120 + 130 = 250. An unknown rarity costs 0 per level, and from ≥ to gives 0.
		/// </summary>
		public static int calcDailyOfferCosts(int rarity, int from, int to)
		{
			int baseCost = 0;
			int costPerLevel = 0;
			switch (rarity)
			{
				case 0:
					baseCost = 25;
					costPerLevel = 5;
					break;
				case 1:
					baseCost = 100;
					costPerLevel = 10;
					break;
				case 2:
					baseCost = 200;
					costPerLevel = 25;
					break;
			}
			int sum = 0;
			for (int i = from; i < to; i++)
			{
				sum += baseCost + costPerLevel * i;
			}
			return sum;
		}

		/// <summary>
		/// Zero-based world of 20 stages: wave 200 (stage 20) is world 0 and wave 201 (stage 21) is
		/// world 1.
		/// </summary>
		public static int calcWorldStep(int pCurrentWave)
		{
			int stage = calcStage(pCurrentWave);
			int worldIndex = (int)(stage - 1) / 20;
			return worldIndex;
		}

		public static int calcStartStageOfWorld(int pCurrentStage, int pCurrentWorld)
		{
			// First stage of a world: world 0 starts at stage 1, world 1 at stage 21.
			return pCurrentWorld * 20 + 1;
		}

		/// <summary>
		/// Items that createNewItem cannot build are dropped, so the result may be shorter than the
		/// input.
		/// </summary>
		public static List<ItemData> createNewItems(List<ItemAtt> pItemsAtt)
		{
			List<ItemData> result = new List<ItemData>();
			for (int i = 0; i < pItemsAtt.Count; i++)
			{
				ItemData newItem = createNewItem(pItemsAtt[i]);
				if (newItem != null)
				{
					result.Add(newItem);
				}
			}
			return result;
		}

		public static void addItemsToCharacter(List<ItemAtt> pBaseItems, int pStatus = Const.STATUS_UNLOCKED)
		{
			List<ItemData> items = createNewItems(pBaseItems);
			addItemsToCharacter(items, pStatus);
		}

		/// <summary>
		/// Gives each item to a random character from the status list that fits the item's
		/// melee-only or range-only restriction. An item with no fitting character is skipped. The
		/// item is equipped if that slot is empty, otherwise queued as waiting. Results are grouped
		/// per character, one event is raised for the whole batch, and the achievement count grows
		/// by the input count.
		/// </summary>
		public static Dictionary<CharacterData, List<ItemData>> addItemsToCharacter(List<ItemData> pItemsData, int pStatus = Const.STATUS_UNLOCKED)
		{
			Dictionary<CharacterData, List<ItemData>> equippedItemData = new Dictionary<CharacterData, List<ItemData>>();
			for (int i = 0; i < pItemsData.Count; i++)
			{
				ItemData item = pItemsData[i];
				int itemType = pItemsData[i].getItemType();
				CharacterData characterForReward = null;
				while (true)
				{
					if (pItemsData[i].getInfoData().isEquipForMeleeCharOnly())
					{
						characterForReward = getRandomCharacter(true, false, -1, pStatus);
					}
					else if (pItemsData[i].getInfoData().isEquipForRangeCharOnly())
					{
						characterForReward = getRandomCharacter(false, true, -1, pStatus);
					}
					else
					{
						characterForReward = getRandomCharacter(true, true, -1, pStatus);
					}
					break;
				}
				if (characterForReward == null)
				{
					continue;
				}
				ItemData currentItem = characterForReward.getEquippedItemAtSlot(itemType);
				if (currentItem == null)
				{
					characterForReward.equipItem(itemType, item);
				}
				else
				{
					characterForReward.addWaitingItem(item);
				}
				if (equippedItemData.ContainsKey(characterForReward))
				{
					equippedItemData[characterForReward].Add(item);
				}
				else
				{
					equippedItemData.Add(characterForReward, new List<ItemData>() { item });
				}
				characterForReward.addNewEquippedSlot(itemType);
			}
			EventDispatcher dispatcher = RGame.getInstance().getEventDispatcher();
			dispatcher.raise(new AchievedNewItemsEvent(equippedItemData));
			GameData.getInstance().getObjectiveGroup().addAchievementCount((int)AchievementData.AchievementType.ITEM_DROP, pItemsData.Count);
			return equippedItemData;
		}

		/// <summary>
		/// Same equip-or-queue step for a chosen character, without raising an event or counting an
		/// achievement.
		/// </summary>
		public static void addItemDirectly(CharacterData character, ItemAtt pItem)
		{
			ItemData itemData = createNewItem(pItem);
			if (itemData == null)
			{
				return;
			}
			int itemType = pItem.itemType;
			ItemData currentItem = character.getEquippedItemAtSlot(itemType);
			if (currentItem == null)
			{
				character.equipItem(itemType, itemData);
			}
			else
			{
				character.addWaitingItem(itemData);
			}
			character.addNewEquippedSlot(itemType);
		}

		/// <summary>
		/// Up to pQuantity distinct entries after a shuffle. itemType -1 pools every type; a type
		/// index at or above the number of types returns an empty list.
		/// </summary>
		public static List<ItemAtt> getRandomItems(int pQuantity, int itemType = -1)
		{
			List<ItemAtt> result = new List<ItemAtt>();
			GameData pGameData = GameData.getInstance();
			Dictionary<int, List<ItemAtt>> itemAtts = pGameData.getItemAtts();
			if (itemType < itemAtts.Count)
			{
				if (itemType >= 0)
				{
					List<ItemAtt> itemArray = itemAtts[itemType];
					RandomExtension.Shuffle(new System.Random(), itemArray);
					for (int i = 0; i < itemArray.Count; i++)
					{
						if (i >= pQuantity)
						{
							break;
						}
						result.Add(itemArray[i]);
					}
				}
				else
				{
					List<ItemAtt> itemArray = new List<ItemAtt>();
					foreach (var e in itemAtts)
					{
						itemArray.AddRange(e.Value);
					}
					RandomExtension.Shuffle(new System.Random(), itemArray);
					for (int i = 0; i < itemArray.Count; i++)
					{
						if (i >= pQuantity)
						{
							break;
						}
						result.Add(itemArray[i]);
					}
				}
			}
			return result;
		}

		/// <param name="rewardId">Apply for rule: 3, 4, 5, 6, 7, 8, 10, 12, 14, 16</param>
		/// <param name="fromMilestone">Apply only for Rune currency type (9)</param>
		public static string collectRewards(int rewardType, float rewardAmount, int rewardId, bool immediately, Transform eggTransform = null, bool fromMilestone = false)
		{
			GameData data = GameData.getInstance();
			PowerUpGroup powerGroup = data.getPowerUpGroup();
			AlliesGroup allies = data.getAlliesGroup();
			CurrencyGroup currency = data.getCurrencyGroup();
			GamePlayGroup gamePlay = data.getGamePlayGroup();
			RewardGroup rewardGroup = data.getRewardGroup();

			string value = formatUnit(rewardAmount.ToString());
			switch (rewardType)
			{
				case (int)RouletteStaticData.RewardType.GOLD:
					Debug.Log("Not available yet!");
					break;
				case (int)RouletteStaticData.RewardType.OFFLINE_GOLD:
					// The amount is in minutes: 30 becomes 1800 seconds, used uncapped by
					// calcOfflineGold.
					float seconds = rewardAmount * 60f;
					NetBigInteger cost = LogicGeneral.calcOfflineGold((int)seconds);
					if (!immediately)
					{
						GiftsManager.instance.giftGold(cost, eggTransform, false);
					}
					else
					{
						currency.addGold(cost);
					}
					value = formatUnit(cost);
					break;
				case (int)RouletteStaticData.RewardType.GEM:
					if (!immediately)
					{
						GiftsManager.instance.giftGem(NetBigInteger.create((int)rewardAmount), eggTransform, false);
					}
					else
					{
						currency.addGem(NetBigInteger.create((int)rewardAmount));
					}
					break;
				case (int)RouletteStaticData.RewardType.RUNE:
					if (!fromMilestone)
					{
						if (!immediately)
						{
							GiftsManager.instance.giftRune((int)rewardAmount, eggTransform);
						}
						else
						{
							currency.addRune((int)rewardAmount);
						}
					}
					else
					{
						// Milestone runes are saved in the reward group rather than added to
						// currency.
						rewardGroup.saveRune((int)rewardAmount);
					}
					break;
				case (int)RouletteStaticData.RewardType.ITEM:
					if (rewardId == -1)
					{
						List<ItemAtt> itemList = getRandomItems((int)rewardAmount);
						List<ItemData> items = createNewItems(itemList);
						// Items go only to team members, and the notification is shown at the egg
						// when one is given.
						Dictionary<CharacterData, List<ItemData>> equippedItemData = addItemsToCharacter(items, Const.STATUS_TEAM);
						MenuScene.instance.showNewItemsNotification(equippedItemData, eggTransform == null, eggTransform);
					}
					else
					{
						ItemAtt itemAtt = data.getItemAtt(rewardId);
						if (itemAtt != null)
						{
							ItemData itemData = createNewItem(itemAtt);
							Dictionary<CharacterData, List<ItemData>> equippedItemData = addItemsToCharacter(new List<ItemData>() { itemData }, Const.STATUS_TEAM);
							MenuScene.instance.showNewItemsNotification(equippedItemData, eggTransform == null, eggTransform);
						}
					}
					break;
				case (int)RouletteStaticData.RewardType.COLLECTABLE_CHARACTER:
					CharacterData charForReward = null;
					if (rewardId == -1)
					{
						charForReward = getRandomCharacter(true, true, -1, Const.STATUS_COLLECTABLE);
					}
					else
					{
						charForReward = allies.getCharacterById(rewardId);
					}
					if (charForReward != null)
					{
						MenuScene.instance.showPurchaseCharacterPanel(charForReward);
						MenuScene.instance.purchaseCharacterPopup.rewardCharacter((int)rewardAmount);
					}
					break;
				case (int)RouletteStaticData.RewardType.NORMAL_CARD:
				case (int)RouletteStaticData.RewardType.RARE_CARD:
				case (int)RouletteStaticData.RewardType.EPIC_CARD:
					int rarity = 0;
					if (rewardType == (int)RouletteStaticData.RewardType.NORMAL_CARD)
					{
						rarity = 0;
					}
					if (rewardType == (int)RouletteStaticData.RewardType.RARE_CARD)
					{
						rarity = 1;
					}
					if (rewardType == (int)RouletteStaticData.RewardType.EPIC_CARD)
					{
						rarity = 2;
					}
					CharacterData cardCharacter = null;
					if (rewardId == -1)
					{
						cardCharacter = allies.getRandomCharacter(rarity);
					}
					else
					{
						cardCharacter = allies.getCharacterById(rewardId);
					}
					if (cardCharacter != null)
					{
						MenuScene.instance.showPurchaseCharacterPanel(cardCharacter);
						MenuScene.instance.purchaseCharacterPopup.rewardCharacter((int)rewardAmount);
					}
					break;
				// With an egg, the power-up is used rewardAmount times, and a random one is drawn
				// on each pass. Without an egg, one power-up gets the whole amount added to stock.
				case (int)RouletteStaticData.RewardType.POWERUP:
					if (eggTransform != null)
					{
						for (int i = 0; i < rewardAmount; i++)
						{
							if (rewardId == -1)
							{
								powerGroup.getRandomPowerUp().use(0, eggTransform);
								SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
							}
							else
							{
								powerGroup.getPowerUpById(rewardId).use(0, eggTransform);
							}
						}
					}
					else
					{
						if (rewardId == -1)
						{
							PowerUpData p = powerGroup.getRandomPowerUp();
							p.addToStock((int)rewardAmount);
						}
						else
						{
							PowerUpData p = powerGroup.getPowerUpById(rewardId);
							p.addToStock((int)rewardAmount);
						}
					}
					break;
				case (int)RouletteStaticData.RewardType.CHEST:
					if (rewardId == -1)
					{
						rewardGroup.addChestToStock((int)ChestVariantsData.ChestType.WOODEN, (int)rewardAmount);
					}
					else
					{
						rewardGroup.addChestToStock(rewardId, (int)rewardAmount);
					}
					break;
				case (int)RouletteStaticData.RewardType.UNLOCKED_CHARACTER:
					if (rewardId != -1)
					{
						CharacterData charcterUnLock = allies.getCharacterById(rewardId);
						charcterUnLock.unlock();
					}
					else
					{
						CharacterData unLockChar = allies.getRandomLockCharacter();
						unLockChar.unlock();
					}
					break;
				case (int)RouletteStaticData.RewardType.INCOMPLETE_CARD:
					if (rewardId != -1)
					{
						CharacterData incompletedChar = allies.getCharacterById(rewardId);
						incompletedChar.setCollectable(true);
					}
					else
					{
						CharacterData incompleteChar = allies.getRandomInactiveCharacter();
						incompleteChar.setCollectable(true);
					}
					break;
				case (int)RouletteStaticData.RewardType.POWERUP_DURATION:
					if (rewardId == -1)
					{
						// Minutes become seconds, and a -1 id is sent as power-up 0.
						powerGroup.onPowerUpUse(0, (int)rewardAmount * 60, eggTransform);
					}
					else
					{
						powerGroup.onPowerUpUse(rewardId, (int)rewardAmount * 60, eggTransform);
					}
					break;
				case (int)RouletteStaticData.RewardType.FREE_SPIN:
					data.getRewardGroup().addSpinToStock((int)rewardAmount);
					break;
				case (int)RouletteStaticData.RewardType.WAVE_GOLD:
					int currentWave = gamePlay.getCurrentWave();
					NetBigInteger waveGold = calcGoldOfWave(currentWave);
					// The amount multiplies the current wave's gold to two decimals: 1.5 gives
					// ×150/100. This gold is gifted whatever `immediately` is.
					NetBigInteger finalGold = waveGold.Multiply(NetBigInteger.create((long)(rewardAmount * 100))).Divide(NetBigInteger.create(100));
					GiftsManager.instance.giftGold(finalGold, eggTransform, false);
					value = formatUnit(finalGold);
					break;
				case (int)RouletteStaticData.RewardType.SILO:
					// One silo upgrade, whatever the amount.
					gamePlay.upgradeSilo();
					break;
			}
			return value;
		}

		/// <summary>
		/// Resolves a reward into a RewardInfoTemp without applying it. Random characters, items,
		/// power-ups and gold are fixed here, so collectReward later grants exactly this preview.
		/// When no character is found, the card fields can hold null.
		/// </summary>
		public static RewardInfoTemp getRewards(int rewardType, float rewardAmount, int rewardId)
		{
			RewardInfoTemp info = new RewardInfoTemp();
			info.rewardType = rewardType;
			info.rewardId = rewardId;
			GameData data = GameData.getInstance();
			PowerUpGroup powerGroup = data.getPowerUpGroup();
			AlliesGroup allies = data.getAlliesGroup();
			CurrencyGroup currency = data.getCurrencyGroup();
			GamePlayGroup gamePlay = data.getGamePlayGroup();
			RewardGroup rewardGroup = data.getRewardGroup();
			switch (rewardType)
			{
				case (int)RouletteStaticData.RewardType.GOLD:
					Debug.Log("Not available yet!");
					break;
				case (int)RouletteStaticData.RewardType.OFFLINE_GOLD:
					float seconds = rewardAmount * 60f;
					// Uses the same minutes-to-seconds conversion as collectRewards.
					NetBigInteger cost = LogicGeneral.calcOfflineGold((int)seconds);
					info.gold = cost;
					break;
				case (int)RouletteStaticData.RewardType.GEM:
					info.gem = (long)rewardAmount;
					break;
				case (int)RouletteStaticData.RewardType.RUNE:
					info.rune = (int)rewardAmount;

					break;
				case (int)RouletteStaticData.RewardType.ITEM:
					// An empty list is set first, so a specific id yields a one-entry list; a
					// random request replaces it with the created items.
					info.itemsData = new List<ItemData>();
					if (rewardId == -1)
					{
						List<ItemAtt> itemList = getRandomItems((int)rewardAmount);
						info.itemsData = createNewItems(itemList);
					}
					else
					{
						ItemAtt itemAtt = data.getItemAtt(rewardId);
						info.itemsData.Add(createNewItem(itemAtt));
					}
					break;
				case (int)RouletteStaticData.RewardType.COLLECTABLE_CHARACTER:
					CharacterData charForReward = null;
					if (rewardId == -1)
					{
						charForReward = getRandomCharacter(true, true, -1, Const.STATUS_COLLECTABLE);
					}
					else
					{
						charForReward = allies.getCharacterById(rewardId);
					}
					info.collectedCharacterCard = new KeyValuePair<CharacterData, int>(charForReward, (int)rewardAmount);

					break;
				case (int)RouletteStaticData.RewardType.NORMAL_CARD:
				case (int)RouletteStaticData.RewardType.RARE_CARD:
				case (int)RouletteStaticData.RewardType.EPIC_CARD:
					int rarity = 0;
					if (rewardType == (int)RouletteStaticData.RewardType.NORMAL_CARD)
					{
						rarity = 0;
					}
					if (rewardType == (int)RouletteStaticData.RewardType.RARE_CARD)
					{
						rarity = 1;
					}
					if (rewardType == (int)RouletteStaticData.RewardType.EPIC_CARD)
					{
						rarity = 2;
					}
					CharacterData cardCharacter = null;
					if (rewardId == -1)
					{
						cardCharacter = allies.getRandomCharacter(rarity);
					}
					else
					{
						cardCharacter = allies.getCharacterById(rewardId);
					}
					info.collectedCharacterCard = new KeyValuePair<CharacterData, int>(cardCharacter, (int)rewardAmount);
					break;
				case (int)RouletteStaticData.RewardType.POWERUP:
					PowerUpData p = null;
					if (rewardId == -1)
					{
						p = powerGroup.getRandomPowerUp();
					}
					else
					{
						p = powerGroup.getPowerUpById(rewardId);
					}
					info.powerup = new KeyValuePair<PowerUpData, int>(p, (int)rewardAmount);
					break;
				case (int)RouletteStaticData.RewardType.CHEST:
					int chestId = rewardId == -1 ? (int)ChestVariantsData.ChestType.WOODEN : rewardId;
					info.chest = new KeyValuePair<int, int>(chestId, (int)rewardAmount);
					break;
				case (int)RouletteStaticData.RewardType.UNLOCKED_CHARACTER:
					if (rewardId != -1)
					{
						info.unlockedCharacterCard = allies.getCharacterById(rewardId);
					}
					else
					{
						info.unlockedCharacterCard = allies.getRandomLockCharacter();
					}
					break;
				case (int)RouletteStaticData.RewardType.INCOMPLETE_CARD:
					if (rewardId != -1)
					{
						info.collectableCharacterCard = allies.getCharacterById(rewardId);
					}
					else
					{
						info.collectableCharacterCard = allies.getRandomInactiveCharacter();
					}
					break;
				case (int)RouletteStaticData.RewardType.POWERUP_DURATION:
					// Keeps a -1 id as-is; collectReward maps it to power-up 0.
					info.powerUpDuration = new KeyValuePair<int, float>(rewardId, rewardAmount * 60f);
					break;
				case (int)RouletteStaticData.RewardType.FREE_SPIN:
					info.freeSpin = (int)rewardAmount;
					break;
				case (int)RouletteStaticData.RewardType.WAVE_GOLD:
					int currentWave = gamePlay.getCurrentWave();
					NetBigInteger waveGold = calcGoldOfWave(currentWave);
					NetBigInteger finalGold = waveGold.Multiply(NetBigInteger.create((long)(rewardAmount * 100))).Divide(NetBigInteger.create(100));
					info.gold = finalGold;
					break;
				case (int)RouletteStaticData.RewardType.SILO:
					info.upgradeSilo = 1;
					break;
			}
			return info;
		}

		/// <summary>
		/// Applies a RewardInfoTemp built by getRewards. All card types, and collectable
		/// characters, add cards directly through collectCard instead of opening the purchase panel
		/// as collectRewards does. Items go to team members, and `immediately` chooses between
		/// gifting from the egg and adding currency directly.
		/// </summary>
		public static void collectReward(RewardInfoTemp rewardInfo, bool immediately, Transform eggTransform = null, bool fromMilestone = false)
		{
			GameData data = GameData.getInstance();
			PowerUpGroup powerGroup = data.getPowerUpGroup();
			AlliesGroup allies = data.getAlliesGroup();
			CurrencyGroup currency = data.getCurrencyGroup();
			GamePlayGroup gamePlay = data.getGamePlayGroup();
			RewardGroup rewardGroup = data.getRewardGroup();
			switch (rewardInfo.rewardType)
			{
				case (int)RouletteStaticData.RewardType.GOLD:
					Debug.Log("Not available yet!");
					break;
				case (int)RouletteStaticData.RewardType.OFFLINE_GOLD:
					if (!immediately)
					{
						GiftsManager.instance.giftGold(rewardInfo.gold, eggTransform, false);
					}
					else
					{
						currency.addGold(rewardInfo.gold);
					}
					break;
				case (int)RouletteStaticData.RewardType.GEM:
					if (!immediately)
					{
						GiftsManager.instance.giftGem(NetBigInteger.create((int)rewardInfo.gem), eggTransform, false);
					}
					else
					{
						currency.addGem(NetBigInteger.create((int)rewardInfo.gem));
					}
					break;
				case (int)RouletteStaticData.RewardType.RUNE:
					if (!fromMilestone)
					{
						if (!immediately)
						{
							GiftsManager.instance.giftRune(rewardInfo.rune, eggTransform);
						}
						else
						{
							currency.addRune(rewardInfo.rune);
						}
					}
					else
					{
						rewardGroup.saveRune(rewardInfo.rune);
					}
					break;
				case (int)RouletteStaticData.RewardType.ITEM:
					Dictionary<CharacterData, List<ItemData>> equippedItemData = addItemsToCharacter(rewardInfo.itemsData, Const.STATUS_TEAM);
					MenuScene.instance.showNewItemsNotification(equippedItemData, eggTransform == null, eggTransform);
					break;
				case (int)RouletteStaticData.RewardType.NORMAL_CARD:
				case (int)RouletteStaticData.RewardType.RARE_CARD:
				case (int)RouletteStaticData.RewardType.COLLECTABLE_CHARACTER:
				case (int)RouletteStaticData.RewardType.EPIC_CARD:
					rewardInfo.collectedCharacterCard.Key.collectCard(rewardInfo.collectedCharacterCard.Value);
					break;
				case (int)RouletteStaticData.RewardType.POWERUP:
					if (eggTransform != null)
					{
						// With an egg, the stored power-up is used Value times; otherwise Value is
						// added to its stock.
						int clamping = rewardInfo.powerup.Value;
						for (int i = 0; i < clamping; i++)
						{
							rewardInfo.powerup.Key.use(0, eggTransform);
							SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
						}
					}
					else
					{
						rewardInfo.powerup.Key.addToStock(rewardInfo.powerup.Value);
					}
					break;
				case (int)RouletteStaticData.RewardType.CHEST:
					rewardGroup.addChestToStock(rewardInfo.chest.Key, rewardInfo.chest.Value);
					break;
				case (int)RouletteStaticData.RewardType.UNLOCKED_CHARACTER:
					rewardInfo.unlockedCharacterCard.unlock();
					break;
				case (int)RouletteStaticData.RewardType.INCOMPLETE_CARD:
					rewardInfo.collectableCharacterCard.setCollectable(true);
					break;
				case (int)RouletteStaticData.RewardType.POWERUP_DURATION:
					if (rewardInfo.powerUpDuration.Key == -1)
					{
						powerGroup.onPowerUpUse(0, (int)rewardInfo.powerUpDuration.Value, eggTransform);
					}
					else
					{
						powerGroup.onPowerUpUse(rewardInfo.powerUpDuration.Key, (int)rewardInfo.powerUpDuration.Value, eggTransform);
					}
					break;
				case (int)RouletteStaticData.RewardType.FREE_SPIN:
					GameData.getInstance().getRewardGroup().addSpinToStock(rewardInfo.freeSpin);
					break;
				case (int)RouletteStaticData.RewardType.WAVE_GOLD:
					if (!immediately)
					{
						GiftsManager.instance.giftGold(rewardInfo.gold, eggTransform, false);
					}
					else
					{
						currency.addGold(rewardInfo.gold);
					}
					break;
				case (int)RouletteStaticData.RewardType.SILO:
					gamePlay.upgradeSilo();
					break;
			}
		}

		#endregion

		/// <summary>
		/// n × 10^15, the smallest "AA" magnitude in formatUnit: 1 formats as "1.00AA".
		/// </summary>
		public static ralderix.NetBigInteger createBig_aa(int numberOf_aa)
		{
			ralderix.NetBigInteger baseValue = ralderix.NetBigInteger.Ten;
			return baseValue.Pow(15).Multiply(NetBigInteger.create(numberOf_aa));
		}

		/// <summary>
		/// n × 10^18, the first "BB" magnitude: 1 formats as "1.00BB".
		/// </summary>
		public static ralderix.NetBigInteger createBig_bb(int numberOf_bb)
		{
			ralderix.NetBigInteger baseValue = ralderix.NetBigInteger.Ten;
			return baseValue.Pow(18).Multiply(NetBigInteger.create(numberOf_bb));
		}

		public static void dropItems(int pQuantity)
		{
			// Requests one random item, gives it to a team member and shows the notification
			// without an egg position.
			List<ItemAtt> dropItems = LogicGeneral.getRandomItems(1);
			List<ItemData> items = LogicGeneral.createNewItems(dropItems);
			Dictionary<CharacterData, List<ItemData>> equippedItemData = LogicGeneral.addItemsToCharacter(items, Const.STATUS_TEAM);
			MenuScene.instance.showNewItemsNotification(equippedItemData, false, null);
		}

		/// <summary>
		/// Adds the current wave's total bounty to gold and returns the amount added.
		/// </summary>
		public static ralderix.NetBigInteger addGoldOfCurrentWave()
		{
			GameData data = GameData.getInstance();
			NetBigInteger gain = calcGoldOfWave(data.getGamePlayGroup().getCurrentWave());
			data.getCurrencyGroup().addGold(gain);
			return gain;
		}

		/// <summary>
		/// Maps a reward type and id to a cached sprite. A specific item, character or power-up id
		/// uses that object's own icon; chests of an unknown type use the wooden icon. Duration
		/// rewards map known power-up types and id 0 to named icons, and any other id, including
		/// -1, falls through to null, as do unknown types and missing items or characters.
		/// </summary>
		public static Sprite getRewardIcon(int rewardyType, int rewardId = -1)
		{
			GameData data = GameData.getInstance();
			AlliesGroup allies = data.getAlliesGroup();
			switch (rewardyType)
			{
				case (int)RouletteStaticData.RewardType.GEM:
					return getRewardIcon("iconGemBig");
				case (int)RouletteStaticData.RewardType.GOLD:
				case (int)RouletteStaticData.RewardType.WAVE_GOLD:
				case (int)RouletteStaticData.RewardType.OFFLINE_GOLD:
					return getRewardIcon("iconGoldBig");
				case (int)RouletteStaticData.RewardType.RUNE:
					return getRewardIcon("iconFood");
				case (int)RouletteStaticData.RewardType.CHEST:
					if (rewardId == (int)ChestVariantsData.ChestType.WOODEN)
					{
						return getRewardIcon("iconChestWooden");
					}
					if (rewardId == (int)ChestVariantsData.ChestType.SILVER)
					{
						return getRewardIcon("iconChestSilver");
					}
					if (rewardId == (int)ChestVariantsData.ChestType.GOLDEN)
					{
						return getRewardIcon("iconChestGolden");
					}
					return getRewardIcon("iconChestWooden");
				case (int)RouletteStaticData.RewardType.ITEM:
					if (rewardId == -1)
					{
						return getRewardIcon("reward_item");
					}
					else
					{
						ItemAtt itemAtt = data.getItemAtt(rewardId);
						if (itemAtt != null)
						{
							return itemAtt.getIcon();
						}
					}
					break;
				case (int)RouletteStaticData.RewardType.NORMAL_CARD:
				case (int)RouletteStaticData.RewardType.RARE_CARD:
				case (int)RouletteStaticData.RewardType.EPIC_CARD:
				case (int)RouletteStaticData.RewardType.COLLECTABLE_CHARACTER:
				case (int)RouletteStaticData.RewardType.UNLOCKED_CHARACTER:
					if (rewardId == -1)
					{
						if (rewardyType == (int)RouletteStaticData.RewardType.NORMAL_CARD)
						{
							return getRewardIcon("reward_normal_card");
						}
						if (rewardyType == (int)RouletteStaticData.RewardType.RARE_CARD)
						{
							return getRewardIcon("reward_rare_card");
						}
						if (rewardyType == (int)RouletteStaticData.RewardType.EPIC_CARD)
						{
							return getRewardIcon("reward_epic_card");
						}
						Debug.Log("this type does not have icon yet!");
						return getRewardIcon("square32");
					}
					else
					{
						CharacterData character = allies.getCharacterById(rewardId);
						if (character != null)
						{
							return character.getUnlockedIcon();
						}
					}
					break;
				case (int)RouletteStaticData.RewardType.INCOMPLETE_CARD:
					if (rewardId == -1)
					{
						Debug.Log("this type does not have icon yet!");
						return getRewardIcon("BgLock");
					}
					else
					{
						CharacterData character = allies.getCharacterById(rewardId);
						if (character != null)
						{
							return character.GetBWIcon();
						}
					}
					break;
				case (int)RouletteStaticData.RewardType.POWERUP:
					if (rewardId == -1)
					{
						Debug.Log("this type does not have icon yet!");
						return getRewardIcon("square32");
					}
					else
					{
						PowerUpGroup powerGroup = data.getPowerUpGroup();
						PowerUpData powerData = powerGroup.getPowerUpById(rewardId);
						return powerData.getIcon();
					}
				case (int)RouletteStaticData.RewardType.FREE_SPIN:
					return getRewardIcon("iconLuckySpin");
				case (int)RouletteStaticData.RewardType.POWERUP_DURATION:
					if (rewardId == (int)PowerUpData.PowerUpType.AUTO_SKILL)
					{
						return getRewardIcon("auto_skill");
					}
					if (rewardId == (int)PowerUpData.PowerUpType.DEAMAGE_ONE_MINUTE)
					{
						return getRewardIcon("strength");
					}
					if (rewardId == (int)PowerUpData.PowerUpType.OFFLINE_GOLD)
					{
						return getRewardIcon("offline_gold");
					}
					if (rewardId == 0)
					{
						return getRewardIcon("speed_up");
					}
					break;
				case (int)RouletteStaticData.RewardType.SILO:
					return getRewardIcon("iconPiggyBank");
			}
			return null;
		}

		private static Sprite getRewardIcon(string pIconName)
		{
			// Named sprite from the shared sprite cache.
			return SpritesCollection.instance.getCachedSprites(pIconName);
		}
	}
}
