/*
 * Holds one character card's stats, unlock state and per-session notices. create builds the object
 * and calls init, which stores the fixed stats and registers the melee and range attacks through
 * addAttackAbility. updateAttributes must run before hp, bounty and the damage fields hold level
 * values; it recomputes them from base values and artifact and item bonuses, then raises events
 * and notifies listeners. Unlock state combines the base card state, mDefaultState and a stored
 * collectable flag, and getIcon picks its sprite from that state.
 */
using UnityEngine;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense{
	public class CharacterData : CardData {
		public enum UnitType { MINION = ID.MINION, MINI_BOSS = ID.MINI_BOSS, BOSS = ID.BOSS, MAIN }

		/// <summary>
		/// Invoked after equipItem, collectCard and updateAttributes. It is null when nothing is
		/// attached, so each call site checks for null first.
		/// </summary>
		public delegate void OnInfoChangedDelegate();
		public OnInfoChangedDelegate onInfoChanged;

        /// <summary>
        /// Data id of the collectable flag entry that the constructor registers on this card.
        /// </summary>
        private const int COLLECTABLE = 4;
        /// <summary>
        /// Base and per-level values are set once in init. mBaseBounty and mBountyPerLevel stay
        /// null when both inputs are zero, and updateAttributes checks for that.
        /// </summary>
        private NetBigInteger mBaseHp;
        private NetBigInteger mHpPerLevel;
        private NetBigInteger mBaseBounty;
        private NetBigInteger mBountyPerLevel;

        /// <summary>
        /// Filled by updateAttributes. mHp is null before the first update, and mBiggestDamage
        /// stays null if the character has no attacks.
        /// </summary>
        private NetBigInteger mHp;
        private NetBigInteger mBounty;
        private NetBigInteger mBiggestDamage;
		/// <summary>
		/// Not serialized, and replaced with an empty list on ResetToBeginEvent, so its contents
		/// last only until the next reset.
		/// </summary>
		[System.NonSerialized]
		private List<ItemData> mWaitingItems = new List<ItemData>();
		[System.NonSerialized]
		private List<int> mNewEquippedSlot = new List<int>();
        private List<AttackData> mAttackAbility;
		private float mMaxMoveRange;
		private float mMoveSpeed;
		private float mRespawnTime;
		private float mMaxAttackRange;
		private int mSlot;
		private int mUnitSize;
		private int mUnitType;
		private float mBulletSpeed;
		private float mBulletGravity;
		private float mSkillBulletSpeed;
		private float mSkillBulletGravity;
		/// <summary>
		/// Values above zero make isCollectable true. Values of 2 or more make isUnlocked true and
		/// stop lockCharacter from changing anything.
		/// </summary>
		private int mDefaultState;
		private int mBaseCritChance;

        // 0: locked
        // 1: collectable
        // 2: always unlocked

        [System.NonSerialized]
		public bool rankUpNotification = false;
		/// <summary>
		/// Set by addAttackAbility from each registered attack's isMelee result.
		/// </summary>
		private bool mHasRangeAttack;
		private bool mHasMeleeAttack;
		/// <summary>
		/// The attack with the largest level damage, chosen in updateAttributes.
		/// </summary>
		private AttackData mBiggestAttackData;

		private Sprite mSprite;
		private HeroSkill mSkillData;
        private NetBigInteger mHpLevelOne;
        private BoolData mCollectable;
        private bool mHero = false;
        private int mRace;
        /// <summary>
        /// Keeps its previous value when the summed attack speed is zero.
        /// </summary>
        private float mAvergeAttackSpeed;

		private string mSfxSkill;
		private string mSfxAttackRange;
		private string mSfxAttackMelee;
		private string mSfxDie;

		/// <summary>
		/// Every instance registers its own ResetToBeginEvent listener as well as the collectable
		/// flag entry.
		/// </summary>
		public CharacterData(int pId):base(pId){
			mAttackAbility = new List<AttackData>();
			mHasRangeAttack = false;
			mHasMeleeAttack = false;
            mBounty = NetBigInteger.Zero;
            mCollectable = addData<BoolData>(BoolData.create(COLLECTABLE));
            // The listener allocates new lists, so references already taken through
            // getWaitingItems or getNewEquippedSlots keep pointing at the old lists.
            RGame.getInstance().getEventDispatcher().addListener<ResetToBeginEvent>(delegate(ResetToBeginEvent e) {
                mWaitingItems = new List<ItemData>();
                mNewEquippedSlot = new List<int>();
            });
        }

		private RGame mRGame{
			get{
				return RGame.getInstance ();
			}
		}

        public NetBigInteger getHp(){
            return mHp;
        }

        public NetBigInteger getHpLevelOne()
        {
            return mHpLevelOne;
        }

		public CharacterData setHp(NetBigInteger pHp){
			this.mHp = pHp;
			return this;
		}

		/// <summary>
		/// The sign of the buff picks bonus or penalty, and the magnitude is passed separately. For
		/// example, -20 is passed as 20 with false.
		/// </summary>
		public float getMoveSpeed(long pBuffPerentage){
			float value = LogicGeneral.calcBonusValue (mMoveSpeed, MathUtils.abs (pBuffPerentage), pBuffPerentage >= 0);
			return value;
		}

		public List<AttackData> getAttackAbility(){
			return mAttackAbility;
		}

		public float getMaxMoveRange(){
			return mMaxMoveRange;
		}

		public bool hasRangeAttack(){
			return mHasRangeAttack;
		}

		public bool hasMeleeAttack(){
			return mHasMeleeAttack;
		}

		public int getSlot(){
			return mSlot;
		}

		/// <summary>
		/// The artifact and item bonuses can push the value below zero, so the result is clamped to
		/// 0.
		/// </summary>
		public float getRespawnTime(){
			float value = LogicGeneral.calcBonusValue(mRespawnTime, getArtifactBonus(), getItemBonus(), 7);
			if(value < 0){
				value = 0;
			}
			return value;
		}

		public NetBigInteger getBounty(){
			return mBounty;
		}

		public int getRallyPointIndex(){
			return 0;
		}

		public float getMaxAttackRange(){
			return mMaxAttackRange;
		}

		/// <summary>
		/// True only for unit type values 1 or 2.
		/// </summary>
		public bool isBossOrMiniBoss(){
			return getUnitType () == 1 || getUnitType () == 2;
		}

		public bool isBoss(){
			return getUnitType () == 2;
		}

		/// <summary>
		/// The bonus is applied to a base of 100 and then 100 is subtracted, leaving only the bonus
		/// points. If the bonus call returns 115 and the base crit is 5, the result is 5 + 15 = 20.
		/// The cast to long drops any fraction.
		/// </summary>
		public long getCritChance(){
			return mBaseCritChance + (long)(LogicGeneral.calcBonusValue (100, getArtifactBonus(), getItemBonus (), 2) - 100);
		}

		public int getSkillId(){
			return getId ();
		}

		public int getUnitSize(){
			return mUnitSize;
		}

		public NetBigInteger getBiggestDamage(){
			return mBiggestDamage;
		}

		public AttackData getBiggestAttackData(){
			return mBiggestAttackData;
		}

        /// <summary>
        /// Level-1 progress value without artifact or item bonuses, unlike mHpLevelOne, which
        /// includes them.
        /// </summary>
        public NetBigInteger getBaseHp()
        {
            return LogicGeneral.calcProgressValue(this, 1, mBaseHp);
        }

		public NetBigInteger getHpPerLevel(){
			return mHpPerLevel;
		}

		public NetBigInteger getBaseBounty(){
			return mBaseBounty;
		}

		public NetBigInteger getBountyPerLevel(){
			return mBountyPerLevel;
		}

		public int getUnitType(){
			return mUnitType;
		}

		public HeroSkill getSkillData(){
			return mSkillData;
		}

		/// <summary>
		/// Links the skill back to this character, and skips that step when the skill is null.
		/// </summary>
		public CharacterData setSkillData(HeroSkill pSkillData){
			this.mSkillData = pSkillData;
			if (this.mSkillData != null) {
				this.mSkillData.setCharacter (this);
			}

			return this;
		}

		public bool isHero(){
			return mHero;
		}

		public float getBulletSpeed(){
			return mBulletSpeed;
		}

		public float getBulletGravity(){
			return mBulletGravity;
		}

		public float getSkillBulletSpeed(){
			return mSkillBulletSpeed;
		}

		public float getSkillBulletGravity(){
			return mSkillBulletGravity;
		}

		/// <summary>
		/// Duplicates are ignored, so the tutorial milestone is raised only when the item is new to
		/// the list.
		/// </summary>
		public void addWaitingItem(ItemData newItem){
			if (!mWaitingItems.Contains (newItem)) {
				mWaitingItems.Add (newItem);
				mRGame.getEventDispatcher ().raise (new ReachedTutorialMilestoneEvent(){tutorialId = TutGroup.TUT_RECIEVE_SAME_SLOT_ITEM, launchDelay = 1f});
			}
		}

		public List<ItemData> getWaitingItems(){
			return mWaitingItems;
		}

		/// <summary>
		/// Slots are not de-duplicated, and the tutorial milestone is raised on every call.
		/// </summary>
		public void addNewEquippedSlot(int slotId){
			mNewEquippedSlot.Add (slotId);
			mRGame.getEventDispatcher ().raise (new ReachedTutorialMilestoneEvent(){tutorialId = TutGroup.TUT_RECIEVE_ITEM, launchDelay = 1f});
		}

		public List<int> getNewEquippedSlots(){
			return mNewEquippedSlot;
		}

		/// <summary>
		/// Only the unlocked icon is cached in mSprite. Once cached, it is returned on every later
		/// call whatever the unlock state; the grey and lock icons are fetched again on each call.
		/// </summary>
		public Sprite getIcon(){
			if (mSprite != null) {
				return mSprite;
			}
			if (isUnlocked ()) {
				return mSprite = getUnlockedIcon ();
			} else {
				if (isCollectable ()) {
					return GetBWIcon ();
				} else {
					return getInactiveIcon ();
				}
			}
		}

		public Sprite GetBWIcon(){
			return Utils.getAlliesIconBW (this);
		}

		public Sprite getUnlockedIcon(){
			return Utils.getAlliesIcon (this);
		}

		public Sprite getInactiveIcon(){
			return SpritesCollection.instance.getCachedSprites("BgLock");
		}

		public bool isCollectable(){
			return mCollectable.getValue () || mDefaultState > 0;
		}

		public void setCollectable(bool value){
			mCollectable.setValue (value);
		}

		public float getMileStoneBonus(){
			return isHero () ? 2.5f : 3f;
		}

		public int getStepPerMilestone(){
			return isHero () ? 10 : 20;
		}

		public int getRace(){
			return mRace;
		}

		public override bool isUnlocked(){
			return base.isUnlocked () || mDefaultState >= 2;
		}

		/// <summary>
		/// Acts only on an unlocked character with default state below 2: it sets the rank to 0,
		/// clears the collectable flag and unequips the card.
		/// </summary>
		public void lockCharacter(){
			if (isUnlocked () && mDefaultState < 2) {
                setCurrentRank(0);
                this.setCollectable (false);
				setEquipped (false);
			}
		}

		/// <summary>
		/// After the base unlock, marks the card collectable and raises the new-character and
		/// equip-hero tutorial events.
		/// </summary>
		public override void unlock(){
			base.unlock ();
			setCollectable (true);
			mRGame.getEventDispatcher ().raise (new UnlockNewCharactersEvent(){newCharacter = this});
			mRGame.getEventDispatcher ().raise (new ReachedTutorialMilestoneEvent(){tutorialId = TutGroup.TUT_EQUIP_HERO, launchDelay = 1f});
		}

		public float getAverageAttackSpeed(){
			return mAvergeAttackSpeed;
		}

		public override void equipItem(int pSlotId, ItemData pData){
			base.equipItem (pSlotId, pData);
			if (onInfoChanged != null) {
				onInfoChanged ();
			}
		}

		/// <summary>
		/// At rank 0 the card is unlocked before the base class records the collected quantity.
		/// </summary>
		public override void collectCard(long pQuantity){
			int currentRank = getCurrentRank ();
			if (currentRank == 0) {
				unlock ();
			}
			base.collectCard (pQuantity);
			if (onInfoChanged != null) {
				onInfoChanged ();
			}
		}

		/// <summary>
		/// Sets the notification flag, raises a rank-up event, and sets achievement 2 to the
		/// highest rank across all allies.
		/// </summary>
		protected override void onRankUp(){
			this.rankUpNotification = true;
			EventDispatcher dispatcher = this.mRGame.getEventDispatcher ();
			dispatcher.raise (new CharacterRankedUpEvent());
			GameData gameData = GameData.getInstance ();
			AlliesGroup allies = gameData.getAlliesGroup ();
			ObjectiveGroup objectiveGroup = gameData.getObjectiveGroup ();
			objectiveGroup.setAchievementCount (2, allies.getHighestRank ());
		}

		protected override void updateAttributes(int pLevel, int pWave){
			base.updateAttributes (pLevel, pWave);

			// The previous hp is captured so the increase can be reported after recomputing.
			NetBigInteger oldHp = this.mHp;
            // mHpLevelOne and mHp use the same formula at level 1 and at the current level.
            mHpLevelOne = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this, 1, mBaseHp), getArtifactBonus(), getItemBonus(), 4);
            mHp = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this, pLevel, mBaseHp),getArtifactBonus(), getItemBonus(), 4);
            // On the first update oldHp is null, so dif is zero and no HpUpgradeEvent is raised.
            NetBigInteger dif = oldHp != null ? this.mHp.Subtract (oldHp) : NetBigInteger.Zero;

			if (mBaseBounty != null) {
				// The multiplier arguments depend on whether the unit is a boss or mini boss.
				mBounty = LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this, pLevel, mBaseBounty), getArtifactBonus(), getItemBonus(), isBossOrMiniBoss() ? 6 : 1, 12);
			} else {
				mBounty = NetBigInteger.Zero;
			}

			// Ties keep the earlier attack because only a strictly larger damage replaces it. init
			// adds the melee attack before the range attack, so melee wins a tie.
			mBiggestDamage = null;
			float total = 0;
			int size = mAttackAbility.Count;
			for (int i = 0; i < size; i++) {
				AttackData attackData = mAttackAbility [i];
                attackData.setLevel (pLevel, pWave, this);
                NetBigInteger dam = attackData.getDamage (false);
				if (mBiggestDamage == null) {
					mBiggestDamage = dam;
					mBiggestAttackData = attackData;
				} else {
					if (mBiggestDamage.CompareTo (dam) < 0) {
						mBiggestDamage = dam;
						mBiggestAttackData = attackData;
					}
				}
				// Attack speed is read with a zero buff, so the average reflects unbuffed speed.
				total += attackData.getAttackSpeed (0L);
			}
			// Skipping the division when the total is zero also avoids dividing by zero when there
			// are no attacks.
			if (total != 0) {
				this.mAvergeAttackSpeed = total / this.mAttackAbility.Count;
			}

			if (dif.CompareTo (NetBigInteger.Zero) > 0) {
                mRGame.getEventDispatcher().raise(new HpUpgradeEvent(this, dif));
			}

			if (this.mSkillData != null) {
				this.mSkillData.updateAttributes ();
			}

			if (onInfoChanged != null) {
				onInfoChanged ();
			}

			GameManager gameManager = GameManager.instance;
			// The refresh is skipped when no GameManager instance exists.
			if (gameManager) {
				gameManager.refreshCharacterInfo (this);
			}

			// Sets achievement 1 to the highest level across allies, but only when this character
			// is an unlocked hero.
			if(isHero() && isUnlocked()){
				AlliesGroup allies = GameData.getInstance().getAlliesGroup();
				ObjectiveGroup objectiveGroup = GameData.getInstance().getObjectiveGroup();
				objectiveGroup.setAchievementCount(1, allies.getHighestLevel());
			}
		}

		/// <summary>
		/// Sets the melee or range flag and raises mMaxAttackRange to the largest range seen.
		/// </summary>
		private CharacterData addAttackAbility(AttackData pAttackData){
			mAttackAbility.Add (pAttackData);
			if (pAttackData.isMelee ()) {
				mHasMeleeAttack = true;
			} else {
				mHasRangeAttack = true;
			}
			if (pAttackData.getMaxAttackRange () > mMaxAttackRange) {
				mMaxAttackRange = pAttackData.getMaxAttackRange ();
			}
			return this;
		}

		/// <summary>
		/// mHpLevelOne starts as the raw base hp until updateAttributes applies the bonuses. The
		/// bounty fields stay null when both bounty inputs are zero.
		/// </summary>
		private void init(int pNameKey, int pBaseHp, int pHpPerLevel, float pMoveSpeed, float pMaxMoveRange, 
            int pSlot, float pRespawnTime, 
			int pBaseBounty, int pBountyPerLevel, int pRarity, int pSize, AttackData pMeleeAttack, AttackData pRangeAttack, 
			int pUnitType, float pBulletSpeed, float pBulletGravity, float pSkillBulletSpeed, float pSkillBulletGravity, int pDefaultState, bool pHero, int pRace, int pBaseCritChance){
			this.init (pNameKey);
            this.mBaseHp = NetBigInteger.create(pBaseHp);
            mHpLevelOne = mBaseHp;
            this.mHpPerLevel = NetBigInteger.create(pHpPerLevel);
			this.mMoveSpeed = pMoveSpeed;
			this.mMaxMoveRange = pMaxMoveRange;
			this.mSlot = pSlot;
			this.mRespawnTime = pRespawnTime;
			if (pBaseBounty != 0 || pBountyPerLevel != 0) {
				this.mBaseBounty = NetBigInteger.create(pBaseBounty);
				this.mBountyPerLevel = NetBigInteger.create(pBountyPerLevel);
			}
			if (pMeleeAttack != null) {
				this.addAttackAbility (pMeleeAttack);
			}
			if (pRangeAttack != null) {
				this.addAttackAbility (pRangeAttack);
			}
            this.setRarity (pRarity);
			this.mUnitSize = pSize;
			this.mUnitType = pUnitType;
			this.mBulletSpeed = pBulletSpeed;
			this.mBulletGravity = pBulletGravity;
			this.mSkillBulletSpeed = pSkillBulletSpeed;
			this.mSkillBulletGravity = pSkillBulletGravity;
			this.mDefaultState = pDefaultState;
			this.mHero = pHero;
			this.mRace = pRace;
			this.mBaseCritChance = pBaseCritChance;
		}

		/// <summary>
		/// Builds the card and fills it through init. Sound settings are applied separately with
		/// setSoundConfig.
		/// </summary>
		public static CharacterData create(int pId, int pNameKey, int pBaseHp, int pHpPerLevel, float pMoveSpeed, float pMaxMoveRange, 
			int pSlot, float pRespawnTime, 
			int pBaseBounty, int pBountyPerLevel, int pRarity, int pSize, AttackData pMeleeAttack, AttackData pRangeAttack, 
			int pUnitType, float pBulletSpeed, float pBulletGravity, float pSkillBulletSpeed, float pSkillBulletGravity, int pDefaultState, bool pHero, int pRace, int pBaseCritChance){
			CharacterData data = new CharacterData (pId);
			data.init (pNameKey, pBaseHp, pHpPerLevel, pMoveSpeed, pMaxMoveRange, 
				pSlot, pRespawnTime, 
				pBaseBounty, pBountyPerLevel, pRarity, pSize, pMeleeAttack, pRangeAttack, 
				pUnitType, pBulletSpeed, pBulletGravity, pSkillBulletSpeed, pSkillBulletGravity, pDefaultState, pHero, pRace, pBaseCritChance);
			return data;
		}

		/// <summary>
		/// Returns this so it can be chained after create.
		/// </summary>
		public CharacterData setSoundConfig(string pSfxSkill, string pSfxAtkRange, string pSfxAtkMelee, string pSfxDie){
			mSfxSkill = pSfxSkill;
			mSfxAttackRange = pSfxAtkRange;
			mSfxAttackMelee = pSfxAtkMelee;
			mSfxDie = pSfxDie;
			return this;
		}

		public string getSfxDie(){
			return mSfxDie;
		}

		public string getSfxSkill(){
			return mSfxSkill;
		}

		/// <summary>
		/// True selects the range attack sound and false the melee one.
		/// </summary>
		public string getSfxAttack(bool pRange){
			return pRange ? mSfxAttackRange : mSfxAttackMelee;
		}
	}
}
