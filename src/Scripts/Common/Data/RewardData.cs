/*
 * Holds the reward data model. RewardData encodes one reward as a type code, an item id and a
 * quantity, saved as a comma-separated string, and RewardSet collects them. DailyRewardData and
 * ChestRewardData are built from JSON records and hold the check-in schedule and chest tables.
 * RewardGroup keeps chest and spin stock, saved runes, a free-chest cooldown and the check-in
 * state. An EndOfDayEvent reaches onEndOfDay, which may clear claims, re-derives the current
 * reward kind and marks a reward claimable. claimCheckinReward then pays it out and clears the
 * claimable flag.
 */
namespace IdleDefense
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ralderix;

	public class RewardData : FunData {

		// = fields ==//
        private int mRewardType;
		private int mRewardItemId;
        private int mRewardQuantity;

        public RewardData(int pId):base(pId) { }

        /// <summary>
        /// Empty override: a reset leaves type, item and quantity unchanged.
        /// </summary>
        public override void resetData() { }

        //= getters =//

		public int getRewardType() { return mRewardType; }
		public int getItemId() { return mRewardItemId; }
		public int getRewardQuantity() { return mRewardQuantity; }
		public bool hasReward(){ return getRewardQuantity() > 0; }

        /// <summary>
        /// Type 3, item 12 and quantity 5 save as "3,12,5", the order in which loadFromString reads
        /// them back.
        /// </summary>
        protected override string getSaveString() {
            return Utils.formatString("{0},{1},{2}", mRewardType, mRewardItemId, mRewardQuantity);
        }

        /// <summary>
        /// Null or empty input leaves the fields untouched. Otherwise at least three
        /// comma-separated integers are needed: fewer parts throw IndexOutOfRangeException, and
        /// non-numeric parts make int.Parse throw FormatException.
        /// </summary>
        protected override void loadFromString(string pSaveString) {
            if (pSaveString != null && pSaveString.Length > 0) {
                string[] data = pSaveString.Split(',');
                mRewardType = int.Parse(data[0]);
                mRewardItemId = int.Parse(data[1]);
                mRewardQuantity = int.Parse(data[2]);
            }
        }

        private RewardData init(int pRewardType, int pItemId, int pQuantity) {
            mRewardType = pRewardType;
            mRewardItemId = pItemId;
            mRewardQuantity = pQuantity;
            return this;
        }

		public static RewardData create(int pId, int pRewardType, int pItemId, int pQuantity) {
            return (new RewardData(pId)).init(pRewardType, pItemId, pQuantity);
        }

		/// <summary>
		/// Each factory fixes the type code: gold 2, gem 1, item 3, power-up 8, rune 9, chest 10,
		/// offline gold 11. Gold, gem, rune and offline gold always use item id 0.
		/// </summary>
		public static RewardData createGold(int pId, int pQuantity) {
            return create(pId, 2, 0, pQuantity);
		}
		public static RewardData createGem(int pId, int pQuantity) {
			return create(pId, 1, 0, pQuantity);
		}
        public static RewardData createRune(int pId, int pQuantity) {
            return create(pId, 9, 0, pQuantity);
        }
        /// <summary>
        /// Unlike the other factories, this one takes its type code from the caller.
        /// </summary>
        public static RewardData createHero(int pId, int rewardType, int pItemId, int pQuantity) {
            return create(pId, rewardType, pItemId, pQuantity);
        }
		public static RewardData createItem(int pId, int pItemId, int pQuantity){
			return create (pId, 3, pItemId, pQuantity);
		}
        public static RewardData createPowerUp(int pId, int pItemId, int pQuantity)
        {
            return create(pId, 8, pItemId, pQuantity);
        }
        public static RewardData createChest(int pId, int pItemId, int pQuantity)
        {
            return create(pId, 10, pItemId, pQuantity);
        }
        /// <summary>
        /// Here the quantity field holds minutes.
        /// </summary>
        public static RewardData createOfflineGold(int pId, int pMinutes)
        {
            return create(pId, 11, 0, pMinutes);
        }
	}

    /// <summary>
    /// These values are compared with DailyRewardData.rewardKind and
    /// RewardGroup.currentCheckinRewardKind.
    /// </summary>
    public class CheckinRewardKind
    {
        public const int FIRST_WEEK = 0;
        public const int WEEKLY = 1;
        public const int MONTHLY = 2;
    }

    [System.Serializable]
    public class DailyRewardDataParse
    {
        public int id;
        public int day;
        public int rewardKind;
        public int rewardType;
        public int rewardId;
        public float rewardAmount;

        public int idDescription;
        public string defaultDescription;
    }

    /// <summary>
    /// Only the claimed flag is child data; the schedule fields are plain fields that create fills
    /// from the parsed record.
    /// </summary>
    public class DailyRewardData : DataGroup
    {
        public Action onClaimed;

        public int day;
        public int rewardKind;

        public int rewardType;
        public int rewardId;
        public float rewardAmount;

        public int idDescription;
        public string defaultDescription;

        public BoolData claimed;

        public DailyRewardData(int pId) : base(pId) {
            claimed = addData(BoolData.create(0, false));
        }

        /// <summary>
        /// The claimed flag is not checked first, so a second call collects the reward again. The
        /// flag is saved before the reward is collected and before onClaimed runs.
        /// </summary>
        public void claim(){
            claimed.setValue(true);
            save();
            LogicGeneral.collectRewards(rewardType, rewardAmount, rewardId, true, null, false);
            if (onClaimed != null)
                onClaimed();
        }

        public bool isClaimed(){
            return claimed.getValue();
        }

        public static DailyRewardData create(DailyRewardDataParse fromData){
            DailyRewardData data = new DailyRewardData(fromData.id);
            data.day = fromData.day;
            data.rewardKind = fromData.rewardKind;
            data.rewardType = fromData.rewardType;
            data.rewardId = fromData.rewardId;
            data.rewardAmount = fromData.rewardAmount;
            data.defaultDescription = fromData.defaultDescription;
            data.idDescription = fromData.idDescription;
            return data;
        }
    }

    /// <summary>
    /// Each string field holds '#'-separated integers, which ChestRewardData.create turns into int
    /// arrays.
    /// </summary>
    [System.Serializable]
    public class ChestRewardDataParse
    {
        public int id;
        public int chestId;
        public string name;
        public int chance;

        public string rewardTypes;
        public string ratios;
        public string rewardAmountMin;
        public string rewardAmountMax;
        public string rewardId;

        public string description;
    }

    public class ChestRewardData : DataGroup
    {
        public int chestId;
        public string name;
        public int chance;

        public int[] rewardTypes;
        public int[] ratios;
        public int[] rewardAmountMin;
        public int[] rewardAmountMax;
        public int[] rewardId;

        public string description;

        public ChestRewardData(int pId) : base(pId)
        {

        }

        public static ChestRewardData create(ChestRewardDataParse fromData)
        {
            ChestRewardData data = new ChestRewardData(fromData.id);
            data.chestId = fromData.chestId;
            data.name = fromData.name;
            data.chance = fromData.chance;
            data.rewardTypes = getIntArray(fromData.rewardTypes);
            data.ratios = getIntArray(fromData.ratios);
            data.rewardAmountMin = getIntArray(fromData.rewardAmountMin);
            data.rewardAmountMax = getIntArray(fromData.rewardAmountMax);
            data.rewardId = getIntArray(fromData.rewardId);
            data.description = fromData.description;
            return data;
        }

        /// <summary>
        /// Splits on '#', so "1#5#20" gives {1, 5, 20}. A null string throws
        /// NullReferenceException; an empty string yields one empty part, which makes int.Parse
        /// throw FormatException.
        /// </summary>
        private static int[] getIntArray(string str)
        {
            string[] values = str.Split('#');
            int[] ints = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                ints[i] = int.Parse(values[i]);
            }
            return ints;
        }
    }

    public class RewardGroup : DataGroup, IDisposable {
        private const string CHEST_REWARD_PATH = "Data/ChestRewardsData";
        private const string DAILY_REWARD_PATH = "Data/DailyCheckinData";

        //=== [ DATA START ] =====//
        private IntegerData mWoodenChestQuantity;
        private IntegerData mSilverChestQuantity;
        private IntegerData mGoldenChestQuantity;

        private IntegerData mFreeSpinQuatity;

        //=== [ DATA START ] =====//
        private DataGroup mChestRewards;

        private IntegerData mSavedRune;

        //=== [ DAILY REWARD ] =====//
        private DataGroup mDailyRewards;

        private IntegerData mCurrentCheckinRewardKind;
        //=== [ DATA ENDS ] =====//
        private TimerTask mTimerFreeChest;

        private BoolData mClaimableCheckinReward;


		public Action<int> onFreeSpinQuantityChanged;

        public Action onHasNewCheckinReward;
        public Action onRefeshCheckinRewards;

        private BoolData mFirstTime;

		/// <summary>
		/// Each value has a fixed child id. The two init calls run after their child groups are
		/// added because they fill those groups. The check-in init also subscribes to
		/// EndOfDayEvent, and Dispose removes that listener.
		/// </summary>
		public RewardGroup(int pId) : base(pId) {
			mWoodenChestQuantity = addData (IntegerData.create (0, 0));
			mSilverChestQuantity = addData (IntegerData.create (1, 0));
			mGoldenChestQuantity = addData (IntegerData.create (2, 0));

			mChestRewards = addData (DataGroup.create (3));
            
			mFreeSpinQuatity = addData (IntegerData.create (5, 0));

            mSavedRune = addData(IntegerData.create(6, 0));

            mDailyRewards = addData(DataGroup.create(7));

            mTimerFreeChest = addData(new TimerTask(9, RGame.getInstance().getTimerTaskManager()));

            // Starts as true, so a new save can claim a check-in reward at once.
            mClaimableCheckinReward = addData(BoolData.create(10, true));
            mFirstTime = addData(BoolData.create(11, true));

            mCurrentCheckinRewardKind = addData(IntegerData.create(12, 0));

            initChestData();
            initDailyCheckinData();
		}

        public int currentCheckinRewardKind { get { return mCurrentCheckinRewardKind.getValue(); } set { mCurrentCheckinRewardKind.setValue(value); } }
        public bool claimableCheckinReward { get { return mClaimableCheckinReward.getValue(); } set { mClaimableCheckinReward.setValue(value); } }

        /// <summary>
        /// While the stored first-time flag is true, starts the free-chest cooldown at 28800
        /// seconds (8 hours) and clears the flag, so this runs once. After that it re-derives the
        /// check-in kind from the saved claims.
        /// </summary>
        public override void postLoad()
        {
            base.postLoad();

            if (mFirstTime.getValue())
            {
                mFirstTime.setValue(false);
                mTimerFreeChest.start(28800);
                save();
            }

            checkCheckinRewards();
        }

        public void Dispose()
        {
            RGame.getInstance().getEventDispatcher().removeListener<EndOfDayEvent>(onEndOfDay);
        }

        private void initChestData()
        {
            string jsonContent = ParserUtils.getTextContent(CHEST_REWARD_PATH, true);
            ChestRewardDataParse[] dataArray = JsonHelper.getJsonArray<ChestRewardDataParse>(jsonContent);

            for (int i = 0; i < dataArray.Length; i++)
            {
                ChestRewardData data = ChestRewardData.create(dataArray[i]);
                mChestRewards.addData(data);
            }
        }

        /// <summary>
        /// Returns the entries whose chestId matches, in group order, or an empty list when none
        /// match.
        /// </summary>
        public List<ChestRewardData> getRewardOfChest(int pChestId)
        {
            List<ChestRewardData> datas = new List<ChestRewardData>();
            foreach(ChestRewardData data in mChestRewards.getChildDatas())
            {
                if (data.chestId == pChestId)
                    datas.Add(data);
            }
            return datas;
        }

        /// <summary>
        /// With reset, the timer starts at zero remaining; otherwise it starts the full
        /// 28800-second cooldown.
        /// </summary>
        public void cooldownFreeChest(bool reset = false){
            if(reset){
                mTimerFreeChest.start(0);
            }else{
                mTimerFreeChest.start(28800);
            }
        }

        internal float getFreechestRemainingSeconds()
        {
            return mTimerFreeChest.getRemainSeconds();
        }

        /// <summary>
        /// Chest types are 0 wooden, 1 silver and 2 golden; any other type reports 0.
        /// </summary>
        public int getChestQuantity(int pChestType)
        {
            switch (pChestType)
            {
                case 0:
                    return mWoodenChestQuantity.getValue();
                case 1:
                    return mSilverChestQuantity.getValue();
                case 2:
                    return mGoldenChestQuantity.getValue();
            }
            return 0;
        }

        /// <summary>
        /// Unknown types are ignored. Totals are not clamped, saved or announced here.
        /// </summary>
        public void addChestToStock(int pChestType, int pQuantity)
        {
            switch (pChestType)
            {
                case 0:
                    mWoodenChestQuantity.addValue(pQuantity);
                    break;
                case 1:
                    mSilverChestQuantity.addValue(pQuantity);
                    break;
                case 2:
                    mGoldenChestQuantity.addValue(pQuantity);
                    break;
            }
        }

		public int getSpinQuantity() { return mFreeSpinQuatity.getValue(); }

		/// <summary>
		/// The total always changes, but listeners hear only about non-zero changes and receive the
		/// new total.
		/// </summary>
		public void addSpinToStock(int pQuantity){
			mFreeSpinQuatity.addValue (pQuantity);
			if (pQuantity != 0) 
				if (onFreeSpinQuantityChanged != null) 
					onFreeSpinQuantityChanged (mFreeSpinQuatity.getValue ());
		}

        /// <summary>
        /// Runes add up until receivedRune sets the total back to zero.
        /// </summary>
        public void saveRune(int pValue)
        {
            mSavedRune.addValue(pValue);
        }

        public void receivedRune(){
            mSavedRune.setValue(0);
        }

        public int getSavedRune(){
            return mSavedRune.getValue();
        }

        #region [CHECKIN_AND_FREE_GIFT]
        /// <summary>
        /// Clears the claims of every kind and returns to the first week, unlike
        /// resetCheckinRewards, which clears one kind.
        /// </summary>
        public void resetCheckinReward()
        {
            foreach (DailyRewardData data in mDailyRewards.getChildDatas())
            {
                data.claimed.setValue(false);
            }
            currentCheckinRewardKind = CheckinRewardKind.FIRST_WEEK;
            save();
        }

        public void setCurrentCheckinCircle(int pValue)
        {
            currentCheckinRewardKind = pValue;
            save();
        }

        private void initDailyCheckinData()
        {
            string jsonContent = ParserUtils.getTextContent(DAILY_REWARD_PATH, true);
            DailyRewardDataParse[] dataArray = JsonHelper.getJsonArray<DailyRewardDataParse>(jsonContent);

            for (int i = 0; i < dataArray.Length; i++)
            {
                DailyRewardData data = DailyRewardData.create(dataArray[i]);
                mDailyRewards.addData(data);
            }

            RGame.getInstance().getEventDispatcher().addListener<EndOfDayEvent>(onEndOfDay);
        }

        /// <summary>
        /// A skipped day restarts the current cycle by clearing its claims. The first week is the
        /// exception and keeps its progress. The kind is then re-derived, and the new day is made
        /// claimable with a notification.
        /// </summary>
        private void onEndOfDay(EndOfDayEvent e)
        {
            if (e.skipDay && currentCheckinRewardKind != CheckinRewardKind.FIRST_WEEK) {
                resetCheckinRewards(currentCheckinRewardKind);
            }
            checkCheckinRewards();
            setNewDay(true);
        }

        /// <summary>
        /// Picks the claimed entry with the highest id across all kinds, so progress follows ids,
        /// not day numbers. Returns null when nothing is claimed.
        /// </summary>
        private DailyRewardData getLastClaimedCheckinReward()
        {
            int lastClaimedId = -1;
            for (int i = 0; i < mDailyRewards.getChildDatas().Count; i++) { 
                DailyRewardData data = mDailyRewards.getDataByIndex<DailyRewardData>(i);
                if (data.isClaimed() && data.getId() > lastClaimedId){
                    lastClaimedId = data.getId();
                }
            }

            if(lastClaimedId > -1)
                return mDailyRewards.getDataById<DailyRewardData>(lastClaimedId);
            return null;
        }

        /// <summary>
        /// With nothing claimed, returns the entry at index 0. Otherwise returns the first entry by
        /// index that is unclaimed and has an id above the last claimed one: if ids 0 to 2 are
        /// claimed, that is the first unclaimed entry with id 3 or higher. Returns null when none
        /// remains.
        /// </summary>
        private DailyRewardData getNextCheckinReward()
        {
            DailyRewardData LastClaimed = getLastClaimedCheckinReward();
            for (int i = 0; i < mDailyRewards.getChildDatas().Count; i++)
            {
                DailyRewardData data = mDailyRewards.getDataByIndex<DailyRewardData>(i);
                if (LastClaimed == null)
                {
                    return data;
                }
                else if (!data.isClaimed() && data.getId() > LastClaimed.getId())
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// A rewardKind of -1 means the current kind. Returns the first entry matching both kind
        /// and day, or null.
        /// </summary>
        public DailyRewardData getCheckinRewardData(int day, int rewardKind = -1) {
            if (rewardKind == -1) {
                rewardKind = currentCheckinRewardKind;
            }

            foreach (DailyRewardData data in mDailyRewards.getChildDatas()) {
                if (data.rewardKind == rewardKind && data.day == day)
                    return data;
            }
            return null;
        }

        public List<DailyRewardData> getCheckinRewardsData(int rewardKind = -1)
        {
            if (rewardKind == -1)
            {
                rewardKind = currentCheckinRewardKind;
            }

            List<DailyRewardData> rewards = new List<DailyRewardData>();
            foreach (DailyRewardData data in mDailyRewards.getChildDatas())
            {
                if (data.rewardKind == rewardKind)
                    rewards.Add(data);
            }
            // OrderBy is stable, so entries with the same day keep their group order.
            return rewards.OrderBy(m => m.day).ToList<DailyRewardData>();
        }

        /// <summary>
        /// Returns null once today's reward has been claimed. Otherwise it first refreshes the
        /// kind, which may clear weekly claims, and then picks the next entry.
        /// </summary>
        public DailyRewardData getToDayCheckinRewardData()
        {
            if (claimableCheckinReward){
                checkCheckinRewards();
                return getNextCheckinReward();
            }
            return null;
        }

        /// <summary>
        /// claimableCheckinReward is not tested here, only cleared, so getToDayCheckinRewardData
        /// returns null until setNewDay sets it again.
        /// </summary>
        public void claimCheckinReward(DailyRewardData pRewardData)
        {
            pRewardData.claim();
            claimableCheckinReward = false;
            save();
        }

        public void setNewDay(bool pSendEvent = true) {
            claimableCheckinReward = true;

            save();

            if(pSendEvent && onHasNewCheckinReward != null){
                onHasNewCheckinReward();
            }
        }

        /// <summary>
        /// When the daily gift condition fails now, adds a StageChangeEvent listener that notifies
        /// once the condition holds and a reward is claimable. The listener stays registered, so it
        /// can notify on later stage changes too, and each such call adds another listener.
        /// </summary>
        public void checkClaimableDailyReward(){
            if(!LogicGeneral.checkDailyGiftCondition())
                RGame.getInstance().getEventDispatcher().addListener<StageChangeEvent>((e) =>
                {
                    if(LogicGeneral.checkDailyGiftCondition() && claimableCheckinReward){
                        if (onHasNewCheckinReward != null)
                            onHasNewCheckinReward();
                    }   
                });
            else
                if(claimableCheckinReward){
                    if (onHasNewCheckinReward != null)
                        onHasNewCheckinReward();
                }
        }

        /// <summary>
        /// Clears claims only for the given kind; other kinds keep their flags.
        /// </summary>
        private void resetCheckinRewards(int pRewardKind)
        {
            foreach (DailyRewardData data in mDailyRewards.getChildDatas())
            {
                if (data.rewardKind == pRewardKind)
                {
                    data.claimed.setValue(false);
                }
            }
            save();
        }

        /// <summary>
        /// Sets the current kind to the kind of the last claimed entry. When day 7 or later of the
        /// first week or of a weekly cycle is claimed, it switches to weekly, clears the weekly
        /// claims and raises onRefeshCheckinRewards. Monthly entries are never reset here. The
        /// group is always saved.
        /// </summary>
        private void checkCheckinRewards()
        {
            DailyRewardData lastClaimedCheckin = getLastClaimedCheckinReward();
            if (lastClaimedCheckin != null)
            {
                currentCheckinRewardKind = lastClaimedCheckin.rewardKind;
                if (lastClaimedCheckin.day >= 7) {
                    if (lastClaimedCheckin.rewardKind == CheckinRewardKind.WEEKLY || lastClaimedCheckin.rewardKind == CheckinRewardKind.FIRST_WEEK) {
						currentCheckinRewardKind = CheckinRewardKind.WEEKLY;
						resetCheckinRewards(currentCheckinRewardKind);
						if (onRefeshCheckinRewards != null)
							onRefeshCheckinRewards();
                    }
                }
            }
            save();
        }
        #endregion
	}

	/// <summary>
	/// An ordered list of RewardData children built through the add methods. The set type is a
	/// plain field set only by the constructor.
	/// </summary>
	public class RewardSet : DataGroup {

        private int mSetType;
        private IntegerData mQuantity;

		public RewardSet(int pId, int pSetType):base(pId){
            mSetType = pSetType;
        }

        public int getSetType() {
            return mSetType;
        }

		/// <summary>
		/// After loading, adds empty RewardData children from the current size up to
		/// getLastChildAdded and loads each one. With size 2 and getLastChildAdded 4, ids 2 and 3
		/// are added.
		/// </summary>
		public override void load () {
			base.load ();

			int requiredSize = getLastChildAdded();
			int currentSize  = size();
			for(int i = currentSize; i < requiredSize; i++){
				addData (RewardData.create (i, 0, 0, 0)).load ();
			}
		}

		public static RewardSet createRewardSet(int pId, int pSetType){ 
            return new RewardSet(pId, pSetType); 
        }

		/// <summary>
		/// Each add uses size() as the new id, so ids follow the order of the calls:
		/// createRewardSet(0, t).addGold(100).addGem(5) puts gold at id 0 and gem at id 1. Each add
		/// method returns this, so calls can be chained.
		/// </summary>
		public RewardSet addGold(int pQuantity){ 
            addData(RewardData.createGold (size(), pQuantity)); 
            return this; 
        }

		public RewardSet addGem(int pQuantity){ 
            addData (RewardData.createGem (size(), pQuantity)); 
            return this; 
        }

        public RewardSet addRune(int pQuantity)
        {
            addData(RewardData.createRune(size(), pQuantity));
            return this;
        }

        public RewardSet addHero(int type, int pItemId, int pQuantity)
        {
            addData(RewardData.createHero(size(), type, pItemId, pQuantity));
            return this;
        }

        public RewardSet addItem(int pItemId, int pQuantity){ 
            addData(RewardData.createItem(size(), pItemId, pQuantity));
            return this;
        }

        public RewardSet addPowerUp(int pItemId, int pQuantity)
        {
            addData(RewardData.createPowerUp(size(), pItemId, pQuantity));
            return this;
        }

        public RewardSet addChest(int pItemId, int pQuantity)
        {
            addData(RewardData.createChest(size(), pItemId, pQuantity));
            return this;
        }
	}
}
