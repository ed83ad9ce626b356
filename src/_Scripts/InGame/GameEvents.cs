/*
 * Payload classes derived from GameEvent; their fields carry the data, and classes with no fields
 * convey a signal by their type alone.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense {
	public class CollectOfflineGoldEvent : GameEvent {
		public bool afterSleep;
		public bool bonusWithAds;
		/// <summary>
		/// Starts at 0, so the amount is not null unless it is reassigned.
		/// </summary>
		public NetBigInteger offlineGold = NetBigInteger.create(0);
	}

	public class EndOfDayEvent : GameEvent {
		public bool skipDay;
	}

	/// <summary>
	/// Gold, gem and rune amounts travel as strings, so listeners get text rather than a number to
	/// compute with.
	/// </summary>
	public class GoldChangeEvent : GameEvent {
		public string gold;

		public GoldChangeEvent(string pGold) {
			gold = pGold;
		}
	}

	public class GemChangeEvent : GameEvent {
		public string gem;

		public GemChangeEvent(string pGem) {
			gem = pGem;
		}
	}

	public class RuneChangeEvent : GameEvent {
		public string rune;

		public RuneChangeEvent(string pRune) {
			rune = pRune;
		}
	}

	public class WaveChangeEvent : GameEvent {
		/// <summary>
		/// Private with only a getter, so the wave number is fixed at construction.
		/// </summary>
		private long mCurrentWave;
		public WaveChangeEvent(long pCurrentWave) {
			mCurrentWave = pCurrentWave;
		}

		public long getCurrentWave() {
			return mCurrentWave;
		}
	}

	public class StageChangeEvent : GameEvent {
		public int currentStage;
	}

	public class FinishedMilestoneEvent : GameEvent {
		public MilestoneData milestoneData;
	}

	public class FinishedObjectiveEvent : GameEvent {
		public int objectiveType;
	}


	/// <summary>
	/// No fields: the type itself is the message, as with the reset, offers, silo and rank-up
	/// events.
	/// </summary>
	public class WorldChangedEvent : GameEvent {
	}

	public class UsedPowerUpEvent : GameEvent {
		/// <summary>
		/// Both fields are left at their defaults unless whoever raises the event sets them.
		/// </summary>
		public int powerUpType;
		public Transform source;
	}

	public class ResetToBeginEvent : GameEvent {
		
	}

	public class UpdateDailyOffersEvent : GameEvent {
	}

	public class UpgradeSiloEvent : GameEvent {
		
	}

	public class OpenedChestEvent : GameEvent {
		public int chestType;
	}

	public class AchievedNewItemsEvent : GameEvent {
		/// <summary>
		/// The constructor stores the caller's dictionary reference, so later changes to that
		/// dictionary show through the event.
		/// </summary>
		public Dictionary<CharacterData, List<ItemData>> achievedItems;

		public AchievedNewItemsEvent(Dictionary<CharacterData, List<ItemData>> pAchievedItems) {
			achievedItems = pAchievedItems;
		}
	}

	/// <summary>
	/// Character events hold the controller reference, which lets listeners query its live state.
	/// </summary>
	public class GameCharacterGetHit : GameEvent {
		public GameCharacterController character;

		public GameCharacterGetHit(GameCharacterController pCharacter) {
			character = pCharacter;
		}
	}

	public class GameCharacterDeath : GameEvent {
		public GameCharacterController character;

		public GameCharacterDeath(GameCharacterController pCharacter) {
			character = pCharacter;
		}
	}

	public class GameCharacterSpawn : GameEvent {
		public GameCharacterController character;

		public GameCharacterSpawn(GameCharacterController pCharacter) {
			character = pCharacter;
		}
	}

	public class CharacterRankedUpEvent : GameEvent {
		
	}
	
	/// <summary>
	/// newCharacter stays null unless the raiser sets it.
	/// </summary>
	public class UnlockNewCharactersEvent : GameEvent {
		public CharacterData newCharacter;
	}
	
	public class HpUpgradeEvent : GameEvent {
		public CharacterData character;
		public NetBigInteger additionHp;

		public HpUpgradeEvent(CharacterData pCharacter, NetBigInteger pAdditionHp) {
			character = pCharacter;
			additionHp = pAdditionHp;
		}
	}
	
	/// <summary>
	/// Both fields default to 0 unless set by whoever raises the event.
	/// </summary>
	public class ReachedTutorialMilestoneEvent : GameEvent {
		public int tutorialId;
		public float launchDelay;
	}
	
	public class StartTutorialEvent : GameEvent {
		public int tutorialId;
	}
}
