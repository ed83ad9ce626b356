//using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using UnityEngine.SceneManagement;

namespace IdleDefense {
	/// <summary>
	/// Debug panel holding Inspector references to wave labels and to cheat buttons and toggles;
	/// Start destroys its GameObject, children included, in the first frame the object is active.
	/// </summary>
	public class DebugManager : MonoBehaviour {
		private static DebugManager mInstance;

		public static DebugManager instance {
			get { return mInstance; }
		}

		public GameObject debugUI;
		public Toggle toggleShowDebug;
		public Text waveCurrent;
		public Text waveCoolDown;
		public Text txtRemainSecondsOfDay;
		private CharacterDebugController currentTarget;
		private WaitForSeconds mDelayUpdate = new WaitForSeconds(1f);
		
		/// <summary>
		/// Header only adds a label above these fields in the Inspector; it changes no runtime
		/// behaviour.
		/// </summary>
		[Header("* Cheats")]
		public Button btnCheat_1mGold;
		public Button btnCheat_1kGem;
		public Button btnCheat_1kRune;
		public Button btnCheat_SkipStage;
		public Button btnCheat_UnlockAllAllies;
		public Button btnCheat_CollectableAll;

		public Button btnCheat_LockAllAllies;
		public Button btnCheat_ResetAchs;
		public Button btnCheat_ResetMilestone;
		public Button btnCheat_ResetDailyQ;
		public Button btnCheat_UnlockAllItems;
		public Button btnCheat_ResetFreeSpin;
		public Button btnCheat_ResetObjectives;

		public Button btnTest_SendMailSMTP;
		public Button btnTest_SkipDayTime;

		public Toggle chkCheat_AutoSkill;
		public Toggle chkCheat_X2Speed;
		public Toggle chkCheat_AutoUpgrade;
		public Toggle chkCheat_AutoCatchChicken;
		public Toggle chkCheat_AutoWatchAds;
		public Toggle chkCheat_60sPerDay;

		private GameManager mGameManager;

		private void OnEnable() {
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, after which the panel, its children and the
		/// UI references above are gone.
		/// </summary>
		void Start() {
			Destroy(gameObject);
		}

		/// <summary>
		/// Takes the play-tracking group from GameData.getInstance() and starts its daily timer
		/// task with an argument of 60.
		/// </summary>
		void btnTest_SkipDayTime_Pressed() {
			var playTracking = GameData.getInstance().getPlayTrackingGroup();
			(playTracking.getDailyTimerTask()).start(60);
		}

		public void onClickPause() {
		}

		private void btnCheat_10mGold_Pressed() {
		}

		void btnCheat_1kGem_Pressed() {
		}

		void btnCheat_1kRune_Pressed() {
		}

		void btnCheat_SkipStage_Pressed() {
		}

		private void btnCheat_UnlockAllAllies_Pressed() {
		}

		private void btnCheat_CollectableAll_Pressed() {
		}

		private void btnChest_LockAllAllies_Pressed() {
		}

		void btnCheat_UnclaimMilestone_Pressed() {
		}

		void btnCheat_UnclaimDailyQ_Pressed() {
		}

		void btnCheat_UnclaimAchs_Pressed() {
		}

		private void btnCheat_UnlockAllItems_Pressed() {
		}

		private void btnCheat_ResetFreeSpin_Pressed() {
		}

		private void btnCheat_ResetObjectives_Pressed() {
		}

		void LoadCurrentScene() {
		}

		void btnTest_SendMailSMTP_Pressed() {
		}

		public void updateWaveInfo(string pInfo) {
		}

		private void onWaveChanged(WaveChangeEvent pEvent) {
		}
	}
}
