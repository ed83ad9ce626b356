/*
 * Builds the saved game's root group once, through newInstance. init first parses the Data/ tables
 * into lists and a dictionary. It then adds each player group as a child with addData under a
 * fixed id, and last builds the objects that depend on those groups. The load and postLoad
 * overrides run after the base loading: load equips default units and postLoad levels enemies and
 * towers from the current wave. The other methods read the tables or hand out the groups, and
 * prestige resets chosen groups for a new run.
 */
using System.Collections.Generic;
using System.Text;
using ralderix;

namespace IdleDefense{
	// The root of the saved game: every group of the player's data, and the static tables of Resources/Data.
	public class GameData : DataGroup {
		/// <summary>
		/// Each id is given to one child's constructor in init, and no two children share one.
		/// </summary>
		private const int ID_VERSION = 0;
		private const int ID_PLAYER = 1;
		private const int ID_GAME_PLAY = 2;
		private const int ID_PLAY_TRACKING = 3;
		private const int ID_REWARD = 4;
		private const int ID_OBJECTIVE = 5;
		private const int ID_CURRENCY = 6;
		private const int ID_ALLIES = 7;
		private const int ID_ENEMIES = 8;
		private const int ID_TUT = 9;
		private const int ID_POWER_UP = 10;
		private const int ID_ARTIFACT = 11;
		private const int ID_SHOP_ITEMS = 12;
		private const int ID_DAILY_OFFER = 13;
		private const int ID_FREE_SPIN = 14;

		/// <summary>
		/// Ids for the CharacterData this class builds itself, the towers and the dummy pig; each
		/// NAME_ value is passed with its id as the second create argument.
		/// </summary>
		private const int ID_TOWER = 99;
		private const int ID_DUMMY_PIG = 100;
		private const int NAME_TOWER = 360;
		private const int NAME_DUMMY_PIG = 361;
		/// <summary>
		/// 28800 seconds is eight hours, the free-spin wait that cooldownFreeSpin starts.
		/// </summary>
		private const int FREE_SPIN_COOLDOWN_SECONDS = 28800;

		// the data files are shipped as this encrypts them
		public static GameEncryption assetEncryption = new GameEncryption (new byte[]{0,0,0,0,0,0,0,0});

		/// <summary>
		/// Set only by newInstance, so getInstance returns null before the first call, and a later
		/// call replaces the instance.
		/// </summary>
		private static GameData mInstance;

		private VersionManager mVersionManager;
		private PlayerData mPlayerData;
		private GamePlayGroup mGamePlayGroup;
		private PlayTrackingGroup mPlayTrackingGroup;
		private RewardGroup mRewardGroup;
		private ObjectiveGroup mObjectiveGroup;
		private CurrencyGroup mCurrencyGroup;
		private AlliesGroup mAlliesGroup;
		private EnemiesGroup mEnemiesGroup;
		private TutGroup mTutGroup;
		private PowerUpGroup mPowerUpGroup;
		private ArtifactGroup mArtifactGroup;
		private ShopItemsGroup mShopItemsGroup;
		private DailyOfferData mDailyOfferData;
		private TimerTask mFreeSpinTimer;
		private GameDataManifest mGameDataManifest;

		/// <summary>
		/// Built in init but not added as children with addData.
		/// </summary>
		private SkillGroup mSkillGroup;
		private ChickenEggCollection mChickenEggCollection;
		private List<WaveData> mWaves;
		private List<RouletteStaticData> mRoulettes;
		private Dictionary<int, List<ItemAtt>> mItemAtts;
		private List<ItemBonus> mItemBonus;

		private CharacterData mAlliesTower;
		private CharacterData mEnemyTower;
		public CharacterData mEB1Data;

		private GameData(int pId) : base(pId) {
		}

		public static GameData getInstance() {
			return mInstance;
		}

		/// <summary>
		/// The key and saver are set before init builds the children, and load must come after this
		/// call because it reads the groups that init creates.
		/// </summary>
		public static GameData newInstance(string pKey, DataSaver pDataSaver) {
			mInstance = new GameData (0);
			mInstance.setKey (pKey);
			mInstance.setDataSaver (pDataSaver);
			mInstance.init ();
			return mInstance;
		}

		private void init() {
			mWaves = new List<WaveData> ();
			WaveDataParser.parser ("Data/Waves", mWaves);
			RouletteDataParser.syncDatabase ("Data/Roulette", ref mRoulettes);
			mItemAtts = new Dictionary<int, List<ItemAtt>> ();
			ItemAttributesParser.parser ("Data/ItemAttributes", mItemAtts);
			mItemBonus = new List<ItemBonus> ();
			BuffDataParser.parserItemBonus ("Data/ItemBonus", mItemBonus);

			mVersionManager = addData (new VersionManager (ID_VERSION));
			mPlayerData = addData (new PlayerData (ID_PLAYER));
			mGamePlayGroup = addData (new GamePlayGroup (ID_GAME_PLAY));
			mPlayTrackingGroup = addData (new PlayTrackingGroup (ID_PLAY_TRACKING));
			mRewardGroup = addData (new RewardGroup (ID_REWARD));
			mObjectiveGroup = addData (new ObjectiveGroup (ID_OBJECTIVE));
			mCurrencyGroup = addData (new CurrencyGroup (ID_CURRENCY));
			mAlliesGroup = addData (new AlliesGroup (ID_ALLIES));
			mEnemiesGroup = addData (new EnemiesGroup (ID_ENEMIES));
			mTutGroup = addData (new TutGroup (ID_TUT));
			mPowerUpGroup = addData (new PowerUpGroup (ID_POWER_UP));
			mArtifactGroup = addData (new ArtifactGroup (ID_ARTIFACT));
			mShopItemsGroup = addData (new ShopItemsGroup (ID_SHOP_ITEMS));
			mDailyOfferData = addData (new DailyOfferData (ID_DAILY_OFFER));
			// The timer registers itself with the game's TimerTaskManager in its constructor, so
			// RGame's instance and its manager must exist before newInstance is called.
			mFreeSpinTimer = addData (new TimerTask (ID_FREE_SPIN, RGame.getInstance ().getTimerTaskManager ()));

			// Needs the artifact group already created, because it supplies the bonus objects for
			// allies and enemies.
			mAlliesGroup.setArtifactBonus (mArtifactGroup.getAlliesArtifactBonus ());
			mEnemiesGroup.setArtifactBonus (mArtifactGroup.getEnemiesArtifactBonus ());
			mSkillGroup = new SkillGroup ();
			mChickenEggCollection = new ChickenEggCollection ();
			mChickenEggCollection.setUp ();

			// Two separate objects with the same arguments, so a level set on one does not touch
			// the other.
			mAlliesTower = createTower ();
			mEnemyTower = createTower ();
		}

		private CharacterData createTower() {
			return CharacterData.create (ID_TOWER, NAME_TOWER, 500, 0, 0f, 0f, 0, 0f, 0, 0, 0, 4, null, null, 0, 0f, 0f, 0f, 0f, 2, false, 0, 0);
		}

		/// <summary>
		/// After the children load, the save counts as a new game unless some equipped-ally value
		/// is 0 or above. An empty list also counts as new. For [-1, -1, -1] the list itself goes
		/// to defaultEquip; for [-1, 3, -1] null goes instead. Enemies always get null.
		/// </summary>
		public override void load() {
			base.load ();
			IntArrayString lEquipped = mGamePlayGroup.getEquippedAllies ();
			bool lNewGame = true;
			for (int i = 0; i < lEquipped.getTotalValues (); i++) {
				if (lEquipped.getValueAt (i) >= 0) {
					lNewGame = false;
				}
			}
			mAlliesGroup.defaultEquip (lNewGame ? lEquipped : null, mSkillGroup);
			mEnemiesGroup.defaultEquip (null, mSkillGroup);
		}

		public override void postLoad() {
			base.postLoad ();
			// This must follow base.postLoad so the level matches the restored current wave.
			updateEnemyAndTowerLevel (mGamePlayGroup.getCurrentWave ());
		}

		public void saveGame() {
			save ();
		}

		// a new run from wave 1: levels, items, gold and the milestones start again; ranks, cards, gems, runes, artifacts and achievements stay
		public void prestige() {
			mGamePlayGroup.prestige ();
			mGamePlayGroup.setCurrentWave (1);
			mCurrencyGroup.prestige ();
			mAlliesGroup.prestige ();
			mObjectiveGroup.resetMilestone (false);
			// Runs last so that enemies and both towers take the level of wave 1.
			updateEnemyAndTowerLevel (1);
		}

		public VersionManager getVersionManager() { return mVersionManager; }
		public PlayerData getPlayerData() { return mPlayerData; }
		public GamePlayGroup getGamePlayGroup() { return mGamePlayGroup; }
		public PlayTrackingGroup getPlayTrackingGroup() { return mPlayTrackingGroup; }
		public RewardGroup getRewardGroup() { return mRewardGroup; }
		public ObjectiveGroup getObjectiveGroup() { return mObjectiveGroup; }
		public CurrencyGroup getCurrencyGroup() { return mCurrencyGroup; }
		public AlliesGroup getAlliesGroup() { return mAlliesGroup; }
		public EnemiesGroup getEnemyGroup() { return mEnemiesGroup; }
		public TutGroup getTutGroup() { return mTutGroup; }
		public PowerUpGroup getPowerUpGroup() { return mPowerUpGroup; }
		public ArtifactGroup getArtifactGroup() { return mArtifactGroup; }
		public ShopItemsGroup getShopItemsGroup() { return mShopItemsGroup; }
		public DailyOfferData getDailyOfferData() { return mDailyOfferData; }
		public ChickenEggCollection getChickenEggsCollection() { return mChickenEggCollection; }
		public CharacterData getAlliesTower() { return mAlliesTower; }
		public CharacterData getEnemyTower() { return mEnemyTower; }
		public List<RouletteStaticData> getRoulettesData() { return mRoulettes; }

		public GameDataManifest getGameDataManifest() {
			// Created on the first call and kept from then on.
			if (mGameDataManifest == null) {
				mGameDataManifest = new GameDataManifest ();
			}
			return mGameDataManifest;
		}
		public Dictionary<int, List<ItemAtt>> getItemAtts() { return mItemAtts; }

		public void checkDailyOfferData(bool pResetOffers) {
			mDailyOfferData.checkDailyOffer (pResetOffers);
		}

		// ten waves a stage, the last one the boss wave: the rows of Data/Waves repeat every stage
		public WaveData getEnemyWave(int pWave) {
			// Waves below 1 count as wave 1. With 10 rows, wave 1 reads index 0, wave 10 reads
			// index 9 and wave 11 reads index 0 again.
			return mWaves [(System.Math.Max (1, pWave) - 1) % mWaves.Count];
		}

		// enemies and towers grow a level a stage
		public void updateEnemyAndTowerLevel(int pWave) {
			// calcStage turns the wave into a stage, and every enemy unit and both towers get that
			// stage as their level.
			int lLevel = LogicGeneral.calcStage (pWave);
			for (int i = 0; i < mEnemiesGroup.getTotalUnit (); i++) {
				mEnemiesGroup.getUnitByIndex (i).setLevel (lLevel);
			}
			mAlliesTower.setLevel (lLevel);
			mEnemyTower.setLevel (lLevel);
		}

		// what A3's skill turns an enemy into: a pig with a weak bite at the enemy's own pace
		public CharacterData getDummyPig(float pAttackSpeed) {
			// Each call builds a new pig at level 1; only the attack speed comes from the caller.
			CharacterData lPig = CharacterData.create (ID_DUMMY_PIG, NAME_DUMMY_PIG, 1, 0, 1f, 1f, 0, 0f, 0, 0, 0, 1,
				AttackData.createMelee (1, 0, pAttackSpeed, 1.5f, 5f), null, 0, 0f, 0f, 0f, 0f, 2, false, 0, 0);
			lPig.setLevel (1);
			return lPig;
		}

		public float getFreeSpinCooldown() {
			// A stopped timer reports 0, so 0 means a spin is free; while running, part seconds
			// are rounded up.
			return mFreeSpinTimer.getRemainSeconds ();
		}

		public void cooldownFreeSpin() {
			mFreeSpinTimer.start (FREE_SPIN_COOLDOWN_SECONDS);
			// Saves the timer right away instead of waiting for saveGame.
			mFreeSpinTimer.save ();
		}

		public ItemAtt getItemAtt(int pId) {
			// Searches every type's list in turn; the first item with the id wins, and null is
			// returned when none matches.
			foreach (List<ItemAtt> lList in mItemAtts.Values) {
				foreach (ItemAtt lItemAtt in lList) {
					if (lItemAtt.id == pId) {
						return lItemAtt;
					}
				}
			}
			return null;
		}

		// a copy: drops remove the candidates they don't take
		public List<ItemAtt> getItemAttsByType(int pItemType) {
			List<ItemAtt> lList;
			// Gives null, not an empty list, when the type has no entry.
			return mItemAtts.TryGetValue (pItemType, out lList) ? new List<ItemAtt> (lList) : null;
		}

		public ItemBonus getItemBonus(int pId) {
			for (int i = 0; i < mItemBonus.Count; i++) {
				// Returns the first bonus with the id, or null.
				if (mItemBonus [i].getId () == pId) {
					return mItemBonus [i];
				}
			}
			return null;
		}

		/// <summary>
		/// Adds one line for each attribute of the buff whose value is above zero and that has an
		/// ItemBonus. Lang.get of the bonus's text id gives the format, and the value fills it, so
		/// a value of 15 with a format "+{0}" gives "+15" and a newline. A result that is not empty
		/// ends with a newline, and it is empty when no attribute qualifies.
		/// </summary>
		public string getItemInfo(BuffData pBuffData) {
			StringBuilder lInfo = new StringBuilder ();
			List<int> lAttIds = pBuffData.getAttIdList ();
			for (int i = 0; i < lAttIds.Count; i++) {
				long lValue = pBuffData.getAttribute (lAttIds [i]);
				ItemBonus lBonus = getItemBonus (lAttIds [i]);
				if (lValue > 0L && lBonus != null) {
					lInfo.Append (ralderix.Utils.formatString (Lang.get (lBonus.getTextId ()), lValue));
					lInfo.Append (System.Environment.NewLine);
				}
			}
			return lInfo.ToString ();
		}
	}
}
