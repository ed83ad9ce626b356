using System;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// Singleton that forwards game events to Firebase Analytics. Every static log method drops the
	/// call unless an instance exists and the dependency check reported Available.
	/// </summary>
	public class RFirebaseAnalytics : MonoBehaviour {

		internal const string EVENT_PASS_HOME = "pass_home";
		internal const string EVENT_START_TUTORIAL = "start_tutorial";
		internal const string EVENT_PASS_TUTORIAL = "pass_tutorial";
		internal const string EVENT_BUY_HERO = "buy_hero";
		internal const string EVENT_OPEN_CHEST_FREE = "open_chest_free";
		internal const string EVENT_BUY_CHEST = "buy_chest";
		internal const string EVENT_USE_FREE_SPIN = "use_casino_spin_free";
		internal const string EVENT_BUY_SPIN = "buy_casino_spin";
		internal const string EVENT_BUY_POWER_UP = "buy_power_up";
		internal const string EVENT_HERO_USE_SKILL = "hero_use_skill";

		internal const string EVENT_PASS_STAGE = "pass_stage";
		internal const string EVENT_CHICKEN_APPEAR = "chicken_appear";
		internal const string EVENT_CHICKEN_TAPPED = "chicken_tapped";
		internal const string EVENT_CHICKEN_WATCH_ADS_GOLD = "chicken_reward_gold_video";
		internal const string EVENT_CHICKEN_WATCH_ADS_GEM = "chicken_reward_gem_video";
		internal const string EVENT_CHICKEN_WATCH_ADS_ITEM = "chicken_reward_item_video";
		internal const string EVENT_X2_OFFLINE_GOLD = "x2_offline_gold";

		internal const string EVENT = "reset";
		internal const string EVENT_REROLL_ARTIFACT = "reroll_artifact";
		internal const string EVENT_BUY_ARTIFACT = "buy_artifact";
		internal const string EVENT_UNLOCK_HERO = "unlock_hero";
		internal const string EVENT_PLAY_TIME = "play_time";

		internal const string EVENT_RESET_AT_N_TIME = "reset_at_n_time";
		internal const string EVENT_CHICKEN_SHOW_ADS_GEM = "chicken_show_ads_gem";
		internal const string EVENT_CHICKEN_SHOW_ADS_GOLD = "chicken_show_ads_gold";
		internal const string EVENT_CHICKEN_SHOW_ADS_POWER_SPEED_UP = "chicken_show_ads_fastforward";
		internal const string EVENT_CHICKEN_WATCH_ADS_POWER_SPEED_UP = "chicken_watch_ads_fastforward";
		internal const string EVENT_CHICKEN_SHOW_ADS_POWER_DMG = "chicken_show_ads_attack_up";
		internal const string EVENT_CHICKEN_WATCH_ADS_POWER_DMG = "chicken_watch_ads_attack_up";
		internal const string EVENT_CHICKEN_SHOW_ADS_ITEM = "chicken_show_ads_item";

		internal const string EVENT_TOTAL_GEM_CHICKEN = "total_gem_from_chicken";
		internal const string EVENT_TOTAL_GEM_CHICKEN_ADS = "total_gem_from_chicken_ads";
		internal const string EVENT_TOTAL_GEM_ACHIEVEMENT = "total_gem_from_achievements";
		internal const string EVENT_TOTAL_GEM_DAILY_QUEST = "total_gem_from_daily_quests";
		internal const string EVENT_TOTAL_GEM_MILESTONE = "total_gem_from_milestones";
		internal const string EVENT_TOTAL_GEM_DAILY_CHECKIN = "total_gem_from_daily_checkin";
		internal const string EVENT_TOTAL_GEM_SPENT_CHEST = "total_gem_spent_to_chests";

		internal const string EVENT_TOTAL_GEM_SPENT_OFFER = "total_gem_spent_to_offer";
		internal const string EVENT_TOTAL_GEM_SPENT_POWER_UP_SPEED = "total_gem_spent_to_speed_up";
		internal const string EVENT_TOTAL_GEM_SPENT_POWER_UP_DMG = "total_gem_spent_to_boost_dmg";
		internal const string EVENT_TOTAL_GEM_SPENT_GOLD_PACK = "total_gem_spent_to_gold";
		internal const string EVENT_TOTAL_GEM_SPENT_POWER_UP_AUTO_SKILL = "total_gem_spent_to_auto_skill";
		internal const string EVENT_QUIT_GAME = "quit_game";


		internal const string PARAM_TOTAL_GEM = "total_gem";
		internal const string PARAM_HERO_NAME = "hero_name";
		internal const string PARAM_HERO_RARITY = "hero_rarity";
		internal const string PARAM_STAGE = "stage";
		internal const string PARAM_POWER_UP_NAME = "power_up_name";
		internal const string PARAM_CHEST_NAME = "chest_name";
		internal const string PARAM_PLAY_TIME = "play_time";
		internal const string PARAM_RESET_TIME_AND_CURRENT_TEAM = "reset_time_and_current_team";
		internal const string PARAM_TUTORIAL_ID = "tutorial_id";
		internal const string PARAM_QUIT_GAME_DATA = "quit_game_data";




		internal const string USER_PROP_STATE = "player_state";
		internal const string USER_PROP_RESET_TIMES = "reset_times";

		static RFirebaseAnalytics mInstance;

		Firebase.DependencyStatus mDependencyStatus;

		public static RFirebaseAnalytics instance { get { return mInstance; } }

		private EventDispatcher eventDispatcher { get { return RGame.getInstance().getEventDispatcher(); } }

		/// <summary>
		/// Stages whose completion is logged once. onStageChanged tests currentStage - 1 against
		/// this list, so reaching stage 21 logs stage 20. ResetDailyLogStages clears the flags of
		/// exactly these stages.
		/// </summary>
		static List<int> stagesNeedToLog = new List<int>
		{
			10, 20, 30, 40, 50, 60, 70, 80, 90, 100,
			110, 120, 130, 140, 150, 160, 170, 180, 190, 200,
			220, 240, 260, 280, 300, 320, 340, 360, 380, 400,
			450, 500, 550, 600, 650, 700, 750, 800, 850, 900,
			950, 1000,
		};

		static GameEncryption encription = new GameEncryption(new byte[]{0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00});

		/// <summary>
		/// The first instance survives scene loads and later copies destroy themselves. This keeps
		/// the listeners in Initialize registered only once.
		/// </summary>
		void Awake()
		{
			if (mInstance == null) {
				mInstance = this;
				DontDestroyOnLoad(gameObject);
			} else if (mInstance != this) {
				Destroy(gameObject);
			}
		}

		// Use this for initialization
		void Start () {
			// The continuation runs when the check completes. Until then the static log methods
			// compare against whatever mDependencyStatus holds at that moment.
			FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {

				mDependencyStatus = task.Result;
				if (mDependencyStatus == DependencyStatus.Available) {
					Initialize();
				} else {
					Debug.LogError(
						"Could not resolve all Firebase dependencies: " + mDependencyStatus);
				}
			});
		}

		void OnApplicationQuit () {
			// Sends stage and check-in count as one formatted string, e.g. "day: 3, stage: 12".
			int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
			int stageNumber = LogicGeneral.calcStage(currentWave);
			int dayCheckin = GameData.getInstance().getPlayTrackingGroup().dailyCheckinCount;
			string data = string.Format("day: {0}, stage: {1}", dayCheckin, stageNumber);

			LogEvent(EVENT_QUIT_GAME, new Parameter(PARAM_QUIT_GAME_DATA, data));
		}
			
		/// <summary>
		/// Listeners are added only after dependencies resolve, so stage and unlock events are
		/// never logged on a device where Firebase is unavailable.
		/// </summary>
		private void Initialize() {
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

			LogEvent(FirebaseAnalytics.EventLogin);

			SetUserProperty(USER_PROP_STATE, "release");

			eventDispatcher.addListener<StageChangeEvent>(onStageChanged);
			eventDispatcher.addListener<UnlockNewCharactersEvent>(onUnlocdkNewCharacter);
		}

		void onUnlocdkNewCharacter (UnlockNewCharactersEvent e) {
			// this method is called after clicking on other screen if this object has been destroyed
			// so we prevent checking by this line
			if (this == null) {
				return;
			}
			LogEvent(EVENT_UNLOCK_HERO, new Parameter(PARAM_HERO_NAME, e.newCharacter.getName()));
		}

		void onStageChanged (StageChangeEvent e) {
			// this method is called after clicking on other screen if this object has been destroyed
			// so we prevent checking by this line
			if (this == null) {
				return;
			}

			// - because we occur this event when a new stage has beeb started
			if (!stagesNeedToLog.Contains(e.currentStage - 1)) {
				return;
			}

			// The flag key is "pass_stage" plus the stage, e.g. "pass_stage20". A stage is logged
			// once per device until ResetDailyLogStages sets its flag back to "false".
			if (!IsSaved("pass_stage" + (e.currentStage - 1))) {
				LogEvent(EVENT_PASS_STAGE, new Parameter(PARAM_STAGE, (e.currentStage - 1).ToString()));
				Save("pass_stage" + (e.currentStage - 1));
			}
		}

		public void PrepareEvents() {
			
		}

		/// <summary>
		/// All LogEvent overloads share the same guard: an event sent before initialization or
		/// without Firebase is dropped, not queued.
		/// </summary>
		public static void LogEvent(string name, string parameterName, string parameterValue) {
			if (instance == null) {
				return;
			}
			if (instance.mDependencyStatus != Firebase.DependencyStatus.Available) {
				return;
			}
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}

		public static void LogEvent(string name, string parameterName, double parameterValue) {
			if (instance == null) {
				return;
			}
			if (instance.mDependencyStatus != Firebase.DependencyStatus.Available) {
				return;
			}
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}

		public static void LogEvent(string name, params Parameter[] parameters) {
			if (instance == null) {
				return;
			}
			if (instance.mDependencyStatus != Firebase.DependencyStatus.Available) {
				return;
			}
			FirebaseAnalytics.LogEvent(name, parameters);
		}

		public static void LogEvent(string name) {
			if (instance == null) {
				return;
			}
			if (instance.mDependencyStatus != Firebase.DependencyStatus.Available) {
				return;
			}
			FirebaseAnalytics.LogEvent(name);
		}

		public static void LogEvent(string name, string parameterName, int parameterValue) {
			if (instance == null) {
				return;
			}
			if (instance.mDependencyStatus != Firebase.DependencyStatus.Available) {
				return;
			}
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}

		public static void LogEvent(string name, string parameterName, long parameterValue) {
			if (instance == null) {
				return;
			}
			if (instance.mDependencyStatus != Firebase.DependencyStatus.Available) {
				return;
			}
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}

		public static void SetUserProperty(string name, string property) {
			if (instance == null) {
				return;
			}
			if (instance.mDependencyStatus != Firebase.DependencyStatus.Available) {
				return;
			}
			FirebaseAnalytics.SetUserProperty(name, property);
		}

		/// <summary>
		/// Writes each flag without flushing and calls PlayerPrefs.Save once at the end.
		/// </summary>
		public static void ResetDailyLogStages () {
			foreach (int stage in stagesNeedToLog) {
				Reset("pass_stage" + stage, false);
			}
			PlayerPrefs.Save();
		}

		bool IsSaved (string pKey) {
			// Key and value are both stored encrypted. A missing key or any value other than a
			// decrypted "true" reads as not saved.
			string savedValue = encription.decryptValue(PlayerPrefs.GetString(encription.encryptValue(pKey)));
			return savedValue == "true" ? true : false;
		}

		void Save (string pKey) {
			// Flushes right away so the flag is written to disk as soon as it is set.
			PlayerPrefs.SetString(encription.encryptValue(pKey), encription.encryptValue("true"));
			PlayerPrefs.Save();
		}

		static void Reset (string pKey, bool pSaveImediately) {
			// check to prevent creating key
			if (PlayerPrefs.HasKey(encription.encryptValue(pKey))) {
				PlayerPrefs.SetString(encription.encryptValue(pKey), encription.encryptValue("false"));
				if (pSaveImediately) {
					PlayerPrefs.Save();
				}
			}
		}
	}
}
