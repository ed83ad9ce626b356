/*
 * Runs one pooled combatant on a lane: it picks up its per-character parts from a swappable
 * character-info object, moves toward a standing position, handles incoming hits and death, and
 * returns itself to its pool. onCreate must run first, because it adds the state, health,
 * movement, crit and z-order components that setCharacterInfo and the getters rely on. Each frame
 * Update passes game-time delta to onManagedUpdate, which ticks the sub-controllers, then
 * updateBaseInfo (facing, view entry, death countdown, FX sorting), then updateBattleLogic when
 * the game is running. getHit and lostHp lower HP and lead into onDeath, whose countdown ends in
 * freeCharacter and the pool's onItemFree/onItemObtain cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;
using Spine.Unity;

namespace IdleDefense
{
    /// <summary>
    /// Subclasses only supply onCharacterGetDeath; everything else is shared. The class implements
    /// the pool callbacks, so instances are reused rather than destroyed.
    /// </summary>
    public abstract class GameCharacterController : MonoBehaviour, IPoolItem
    {
        /// <summary>
        /// Active character-info object; it owns the view, the collision, visible and touch rects,
        /// FX anchor points and the animation, attack and skill controllers that get copied into
        /// the fields below.
        /// </summary>
        private GameCharacterInfo mCharacterInfo;
        private CharacterStateController mCharacterState;
        private HealthController mHealthController;
        private MovementController mMovementController;
        private ZOrderController mZOrderController;

        /// <summary>
        /// These three are replaced every time setCharacterInfo swaps the info object, so
        /// references to them held elsewhere can go stale after a transform.
        /// </summary>
        private AnimationController mAnimationController;
        private AttackController mAttackController;
        /// <summary>
        /// Created once in onCreate and handed to each new attack controller in setCharacterInfo.
        /// </summary>
        private CritAttackController mCritAttackController;
        private SkillController mSkillController;
        /// <summary>
        /// Only created when GameConfig enables character debugging; null otherwise, so every use
        /// is guarded.
        /// </summary>
        private CharacterDebugController mCharacterDebugController;

        private CharacterData mCharacterData;
        private GameManager mGameManager;

        private GameCharacterType mCharacterType;
        private bool mCharacterReady;
        /// <summary>
        /// World-space rects, rebuilt from the info rects and the current transform on every getter
        /// call.
        /// </summary>
        private Rect mCollisionRect;
        private Rect mVisibleRect;
        private Rect mTouchRect;

        /// <summary>
        /// True when the view's x scale was last set negative by turnFaceTo; it mirrors rect
        /// offsets in updateRectTransform.
        /// </summary>
        private bool mFlipHorizontal;
        /// <summary>
        /// Countdown set by onDeath to the die-animation length; reaching zero in updateBaseInfo
        /// frees the character to its pool.
        /// </summary>
        private float mSecondsDelayToFree;
        /// <summary>
        /// Remaining stun time while in BLOCK; updateBattleLogic counts it down and returns to idle
        /// at zero or below.
        /// </summary>
        private float mSecondsBlocked;
        /// <summary>
        /// Counted down in updateBaseInfo; isAnimationFinished reports true once it is zero or
        /// below.
        /// </summary>
        private float mSecondsToFinishAnimation;

        private int mLane;
        /// <summary>
        /// Latched true in updateBaseInfo once the character is far enough in front of its own
        /// tower; battle logic, targeting and manual skills all require it.
        /// </summary>
        private bool mInsideGameView;

        private Vector3 mStandPosition;
        /// <summary>
        /// Pending standing position from setNextStandingPosition; it is applied only when the
        /// character goes idle or stops moving while still outside the view.
        /// </summary>
        private bool mStandingPointChange;
        private Vector3 mNewStandingPosition;

        /// <summary>
        /// Multiplies the flip sign in turnFaceTo; onCreate sets it to 1.
        /// </summary>
        private int mInitDirection;
        /// <summary>
        /// +1 for ALLIES and -1 for any other type, set in setCharacterType; used to measure
        /// distance ahead of the own tower.
        /// </summary>
        private int mAttackDirection;

        private DurationEffectManager mDurationEffectManager;

        private GameCharacterInfo mLastCharacterInfo;
        /// <summary>
        /// Info passed to onCreate; the pool's obtain step and transformAgain both restore it.
        /// </summary>
        private GameCharacterInfo mDefaultCharacterInfo;

        private Pool<GameCharacterController> mPool;

        private A13TinkerBell mTinkerBell;
        /// <summary>
        /// While true, an attached tinker bell does not absorb damage in getHit.
        /// </summary>
        private bool mHoldingForTinkerBell;

        public delegate void onGetHitDelegate(AttackInfo pAttackInfo);

        /// <summary>
        /// Invoked at the end of getHit for every hit that is neither blocked, missed nor fully
        /// cancelled, after death handling if the hit killed.
        /// </summary>
        public onGetHitDelegate onGetHitEvent;

        /// <summary>
        /// When set, canReceiveDamage returns false, so getHit ignores the hit entirely.
        /// </summary>
        public bool mInvincible;

        protected GameCharacterController()
        {
        }

        public int getCurrentZOrder()
        {
            // Falls back to 0 before onCreate has added the z-order component.
            return mZOrderController != null ? mZOrderController.getCurrentZOrder() : 0;
        }

        public GameCharacterController setPool(Pool<GameCharacterController> pPool)
        {
            this.mPool = pPool;
            return this;
        }

        public DurationEffectManager getDurationEffectManager()
        {
            return this.mDurationEffectManager;
        }

        public GameCharacterInfo getGameCharacterInfo()
        {
            return this.mCharacterInfo;
        }

        public CharacterData getData()
        {
            return this.mCharacterData;
        }

        public CharacterStateController getCharacterState()
        {
            return this.mCharacterState;
        }

        public MovementController getMovementController()
        {
            return this.mMovementController;
        }

        public HealthController getHealthController()
        {
            return this.mHealthController;
        }

        public AnimationController getAnimationController()
        {
            return this.mAnimationController;
        }

        public AttackController getAttackController()
        {
            return this.mAttackController;
        }

        public SkillController getSkillController()
        {
            return this.mSkillController;
        }

        public GameManager getGameManager()
        {
            return this.mGameManager;
        }

        /// <summary>
        /// Returns the gap between the facing edges of the two collision rects, each taken at its
        /// own centre height. Example: this rect spans x 5..7 and the target 1..3 at the same y;
        /// this centre 6 is right of 2, so the points are x 5 and x 3, giving 2.
        /// </summary>
        public float getDistanceToTarget(GameCharacterController pTarget)
        {
            Rect lCollRect = getCollisionRect();
            Rect lOtherCollRect = pTarget.getCollisionRect();

            Vector2 lCollCenter = this.getCollisionRect().center;
            Vector2 lOtherCollCenter = pTarget.getCollisionRect().center;
            // A tie in centre x counts as this character being on the right.
            bool lThisAtRight = (lCollCenter.x >= lOtherCollCenter.x);

            Vector3 lThisPoint = lThisAtRight ?
                new Vector3(lCollRect.xMin, lCollCenter.y) : new Vector3(lCollRect.xMax, lCollCenter.y);

            Vector3 lOtherPoint = lThisAtRight ?
                new Vector3(lOtherCollRect.xMax, lOtherCollCenter.y) : new Vector3(lOtherCollRect.xMin, lOtherCollCenter.y);

            return MathUtils.distance(lThisPoint, lOtherPoint);
        }

        public GameCharacterController setCharacterReady(bool pReady)
        {
            this.mCharacterReady = pReady;
            return this;
        }

        public bool isCharacterReady()
        {
            return this.mCharacterReady;
        }

        public virtual bool canBeTarget()
        {
            // Not ready, or not yet inside the game view, means untargetable whatever the state.
            if (isCharacterReady() && mInsideGameView)
            {
                CharacterStateController characterState = getCharacterState();
                return characterState.notState(CHARACTER_STATE.DIE)
                    && characterState.notState(CHARACTER_STATE.STORE);
            }
            return false;
        }

        public GameCharacterType getCharacterType()
        {
            return this.mCharacterType;
        }

        public virtual GameCharacterController setCharacterType(GameCharacterType pCharacterType)
        {
            this.mCharacterType = pCharacterType;
            // Direction must be set here, as updateBaseInfo uses it to decide when the character
            // enters the view; onCreate must have run because the health controller is used next.
            mAttackDirection = mCharacterType == GameCharacterType.ALLIES ? 1 : -1;
            getHealthController().updateHpProgressColor(mCharacterType);
            return this;
        }

        private int getAttackDirection()
        {
            return mAttackDirection;
        }

        public Rect getCollisionRect()
        {
            // The info rect is passed by ref, so this requires a non-null mCharacterInfo.
            updateRectTransform(ref this.mCollisionRect, ref this.mCharacterInfo.collisionRect);
            return this.mCollisionRect;
        }

        public Rect getVisibleRect()
        {
            updateRectTransform(ref this.mVisibleRect, ref this.mCharacterInfo.visibleRect);
            return this.mVisibleRect;
        }

        public Rect getTouchRect()
        {
            updateRectTransform(ref this.mTouchRect, ref this.mCharacterInfo.touchRect);
            return this.mTouchRect;
        }

        /// <summary>
        /// Offsets pBaseRect by the transform position, mirroring the x offset when facing left.
        /// Example: base x 0.5, width 1, position x 10 gives 10.5..11.5 unflipped and 10 - 0.5 - 1
        /// = 8.5, so 8.5..9.5, when flipped.
        /// </summary>
        private void updateRectTransform(ref Rect pUpdateRect, ref Rect pBaseRect)
        {
            Vector3 wPos = this.transform.position;
            if (this.mFlipHorizontal)
            {
                pUpdateRect.Set(wPos.x - pBaseRect.x - pBaseRect.width, wPos.y + pBaseRect.y,
                    pBaseRect.width, pBaseRect.height);
            }
            else
            {
                pUpdateRect.Set(wPos.x + pBaseRect.x, wPos.y + pBaseRect.y, pBaseRect.width, pBaseRect.height);
            }
        }

        public bool checkTouchCollision(Vector2 pTouchPosition)
        {
            return this.getTouchRect().Contains(pTouchPosition);
        }

        public int getLane()
        {
            return this.mLane;
        }

        public GameCharacterController setLane(int pLane)
        {
            this.mLane = pLane;
            return this;
        }

        public Vector3 getStandingPosition()
        {
            return this.mStandPosition;
        }

        public GameCharacterController setStandingPosition(Vector3 pPosition)
        {
            this.mStandPosition = pPosition;
            return this;
        }

        /// <summary>
        /// Does not move the character now; setToIdle or updateBaseInfo applies the position later.
        /// </summary>
        public GameCharacterController setNextStandingPosition(Vector3 pPosition)
        {
            this.mNewStandingPosition = pPosition;
            this.mStandingPointChange = true;
            return this;
        }

        public GameCharacterController setInsideGameView(bool pInside)
        {
            this.mInsideGameView = pInside;
            return this;
        }

        public bool isInsideGameView()
        {
            return this.mInsideGameView;
        }

        /// <summary>
        /// Starts the countdown that isAnimationFinished checks; updateBaseInfo decrements it by
        /// the frame time.
        /// </summary>
        public GameCharacterController setSecondsDelayToFinishAnimation(float pSeconds)
        {
            this.mSecondsToFinishAnimation = pSeconds;
            return this;
        }

        public bool isAnimationFinished()
        {
            return this.mSecondsToFinishAnimation <= 0;
        }

        /// <summary>
        /// Faces the current enemy if there is one; otherwise ALLIES face right (turnFaceTo(false))
        /// and other types face left.
        /// </summary>
        public void setToIdle()
        {
            this.getCharacterState().setCurrentState(CHARACTER_STATE.IDLE);
            this.getMovementController().stopMoving();
            GameCharacterController lCurrentEnemy = this.getAttackController().getCurrentEnemy();
            if (lCurrentEnemy != null)
            {
                turnFaceToTarget(lCurrentEnemy);
            }
            else
            {
                turnFaceTo(this.getCharacterType() == GameCharacterType.ALLIES ? false : true);
            }
            // A pending standing position takes effect here, so the next continueMoving heads to
            // it.
            if (this.mStandingPointChange)
            {
                this.mStandPosition = this.mNewStandingPosition;
                this.mStandingPointChange = false;
            }
        }

        public void setToCastingSkill()
        {
            // SKILL state also makes canReceiveDamage and onBlocked refuse, so casting cannot be
            // interrupted by hits or stuns.
            this.getCharacterState().setCurrentState(CHARACTER_STATE.SKILL);
            this.getMovementController().stopMoving();
        }

        /// <summary>
        /// The stored data and HP are replaced only when pResetHp is true; the attack controller
        /// always receives pCharacterData, and skills are cleared and re-equipped only when a skill
        /// controller exists and pResetSkill is true.
        /// </summary>
        public GameCharacterController setData(CharacterData pCharacterData, bool pResetHp = true, bool pResetSkill = true)
        {
            if (pResetHp)
            {
                this.mCharacterData = pCharacterData;
                this.mHealthController.resetData(this.mCharacterData.getHp());
            }

            this.getAttackController().setCharacterData(pCharacterData);
            if (this.mSkillController != null && pResetSkill)
            {
                this.mSkillController.clearAllSkills();
                this.mSkillController.refreshEquip(pCharacterData);
            }
            return this;
        }

        /// <summary>
        /// Swaps the active info object by reference; passing the current one does nothing. The old
        /// object is hidden and its animation and attack controllers reset before the fields are
        /// pointed at the new object's controllers, and the new ones are then wired to this
        /// character.
        /// </summary>
        private void setCharacterInfo(GameCharacterInfo pCharacterInfo)
        {
            if (this.mCharacterInfo == null || this.mCharacterInfo != pCharacterInfo)
            {
                this.mLastCharacterInfo = this.mCharacterInfo;

                if (this.mLastCharacterInfo != null)
                {
                    this.mLastCharacterInfo.gameObject.SetActive(false);
                }

                this.mCharacterInfo = pCharacterInfo;
                this.mCharacterInfo.gameObject.SetActive(true);
                // Must run before the controllers are read from the info, because it receives the
                // game manager.
                this.mCharacterInfo.init(getGameManager());

                if (this.mAnimationController != null)
                {
                    this.mAnimationController.resetGame();
                }
                if (this.mAttackController != null)
                {
                    this.mAttackController.resetGame();
                }

                this.mAnimationController = this.mCharacterInfo.getAnimationController();
                this.mAttackController = this.mCharacterInfo.getAttackController();
                this.mSkillController = this.mCharacterInfo.getSkillController();
                // The health controller outlives every swap; only its HP frame and bar visuals are
                // rebound to the new info.
                this.mHealthController.hpFrame = this.mCharacterInfo.hpFrame;
                this.mHealthController.hpProgress = this.mCharacterInfo.hpProgress;

                // mCharacterState must already exist, which is why onCreate adds it before calling
                // setCharacterInfo.
                this.getAnimationController().setCharacterStateController(mCharacterState);
                this.mAttackController.setInfo(this, mCritAttackController);

                if (this.mSkillController != null)
                {
                    this.mSkillController.setCharacter(this);
                }
            }
        }

        /// <summary>
        /// Compares by name, not by reference, so a different info object with the same name is
        /// refused here even though setCharacterInfo would accept it.
        /// </summary>
        public bool canTransformTo(GameCharacterInfo pCharacterInfo)
        {
            return this.mCharacterInfo == null || this.mCharacterInfo.name != pCharacterInfo.name;
        }

        public Vector3 getAttackTriggerPoint()
        {
            return this.getAnimationController().getAttackTriggerPoint(this);
        }

        public bool isFaceToLeft()
        {
            return this.mFlipHorizontal;
        }

        public void setInitDirection(int pDirection)
        {
            this.mInitDirection = pDirection;
        }

        /// <summary>
        /// All four army and tower lookups are keyed by the character type, so setCharacterType
        /// must have been called first.
        /// </summary>
        public List<GameCharacterController> getMySideArmy()
        {
            return this.getGameManager().getMySideArmy(getCharacterType());
        }

        public List<GameCharacterController> getOpponentArmy()
        {
            return this.getGameManager().getOpponentArmy(getCharacterType());
        }

        public TowerController getMyTower()
        {
            return this.getGameManager().getMyTower(getCharacterType());
        }

        public TowerController getOpponentTower()
        {
            return this.getGameManager().getOpponentTower(getCharacterType());
        }

        public GameCharacterController setTinkerBell(A13TinkerBell pTinkerBell, bool pHolding)
        {
            this.mTinkerBell = pTinkerBell;
            this.mHoldingForTinkerBell = pHolding;
            return this;
        }

        /// <summary>
        /// Clears only the reference; mHoldingForTinkerBell keeps its last value.
        /// </summary>
        public GameCharacterController releaseTinker()
        {
            this.mTinkerBell = null;
            return this;
        }

        public bool hasTinkerBell()
        {
            return this.mTinkerBell != null;
        }

        public ZOrderController getZOrderController()
        {
            return this.mZOrderController;
        }

        public GameCharacterController setInvincible(bool pEnable)
        {
            this.mInvincible = pEnable;
            return this;
        }

        private List<ParticleSpineFX> mCurrentFXs = new List<ParticleSpineFX>();

        void Update()
        {
            // Uses the game's scaled time delta rather than Unity's raw frame time, so pausing or
            // speeding up the game affects every countdown below.
            this.onManagedUpdate(GameProperties.getInstance().getGameTimeDelta());
        }

        #region pool

        /// <summary>
        /// Order matters: resetCharacter works on the current info's controllers before the default
        /// info is restored; the current info is also handed to freeDummyPig first.
        /// </summary>
        public virtual void onItemObtain()
        {
            gameObject.SetActive(true);
            resetCharacter();
            mGameManager.getPoolsManager().freeDummyPig(mCharacterInfo);
            setCharacterInfo(mDefaultCharacterInfo);
        }

        /// <summary>
        /// Clears FX before deactivating, since deactivation stops this object's coroutines and the
        /// FX would otherwise stay enabled. STORE plus not ready keeps the character from being
        /// targeted or updated.
        /// </summary>
        public virtual void onItemFree()
        {
            clearAllFx();
            this.getAttackController().resetGame();
            this.getMovementController().stopMoving();
            this.setCharacterReady(false);
            this.mCharacterState.setCurrentState(CHARACTER_STATE.STORE);
            this.gameObject.SetActive(false);
        }

        #endregion pool

        /// <summary>
        /// One-time setup that must run before any other call. Components are added in the order
        /// the later steps need: state and health before setCharacterInfo, z-order before updates.
        /// </summary>
        public virtual GameCharacterController onCreate(GameManager pGameManager, GameCharacterInfo pCharacterInfo)
        {
            this.mGameManager = pGameManager;
            this.mInitDirection = 1;
            GameObject wMyGO = this.gameObject;
            this.mCharacterState = wMyGO.AddComponent<CharacterStateController>();
            this.mHealthController = wMyGO.AddComponent<HealthController>().init(this);
            this.mMovementController = wMyGO.AddComponent<MovementController>();
            this.mCritAttackController = wMyGO.AddComponent<CritAttackController>();
            if (GameConfig.isCharacterDebugEnable())
            {
                this.mCharacterDebugController = wMyGO.AddComponent<CharacterDebugController>();
                this.mCharacterDebugController.init(this);
            }
            mZOrderController = wMyGO.AddComponent<ZOrderController>();
            mZOrderController.init(this);

            // Kept so pooled reuse and transformAgain can return to this info.
            this.mDefaultCharacterInfo = pCharacterInfo;
            this.setCharacterInfo(pCharacterInfo);

            this.mDurationEffectManager = new DurationEffectManager(this);

            // Rect is a struct; these start at zero and are filled by updateRectTransform on first
            // use.
            this.mCollisionRect = new Rect();
            this.mVisibleRect = new Rect();
            this.mTouchRect = new Rect();
            return this;
        }

        /// <summary>
        /// Swaps to another info while keeping current HP (setData is called with pResetHp false)
        /// and optionally the skills. The transform effect is recorded only when a skill drove the
        /// change; the character then goes idle and its z-order is forced to refresh.
        /// </summary>
        public void transformTo(GameCharacterInfo pCharacterInfo, CharacterData pCharacterData, SkillBehavior pSkill, bool pResetSkill = true)
        {
            this.setCharacterInfo(pCharacterInfo);
            if (pSkill != null)
            {
                this.addEffect(this, BEGameCharacterInfo.EFFECT_ID_TRANSFORM, pSkill);
            }

            this.getAttackController().resetGame();

            this.setData(pCharacterData, false, pResetSkill);
            this.mHealthController.refresh();
            this.setToIdle();
            mZOrderController.updateZ(true);
        }

        public void transformAgain()
        {
            // Hands the current info to freeDummyPig before returning to the default info, keeping
            // the present data and skills.
            mGameManager.getPoolsManager().freeDummyPig(mCharacterInfo);
            transformTo(mDefaultCharacterInfo, getData(), null, false);
        }

        /// <summary>
        /// Clears per-life state but not the info object, lane, type or standing position.
        /// </summary>
        protected virtual GameCharacterController resetCharacter()
        {
            this.getAnimationController().resetGame();
            this.getAttackController().resetGame();
            SkillController lSkil = this.getSkillController();
            // Unity object truthiness: false for null or a destroyed component.
            if (lSkil)
            {
                lSkil.resetGame();
            }
            this.mTinkerBell = null;
            this.mInsideGameView = false;
            this.mSecondsDelayToFree = 0;
            this.mSecondsBlocked = 0;
            this.setSecondsDelayToFinishAnimation(0);
            this.mStandingPointChange = false;
            clearAllFx();
            this.mDurationEffectManager.reset();
            return this;
        }

        public void turnFaceTo(bool pLeft)
        {
            // Example: with mInitDirection 1, facing left gives -1, a negative x scale and
            // mFlipHorizontal true; with mInitDirection -1 the signs invert, so mFlipHorizontal
            // tracks the scale sign rather than the requested side.
            float lFlipCode = (pLeft ? -1 : 1) * mInitDirection;
            Vector3 lScale = this.mCharacterInfo.characterView.transform.localScale;
            this.mCharacterInfo.characterView.transform.localScale = new Vector3(MathUtils.abs(lScale.x) * lFlipCode, lScale.y, lScale.z);
            this.mFlipHorizontal = lFlipCode < 0;
        }

        public void turnFaceToTarget(GameCharacterController pTarget)
        {
            // Equal x counts as the target being on the right.
            turnFaceTo(pTarget.transform.position.x < this.transform.position.x);
        }

        protected virtual void onManagedUpdate(float pSecondsElapsed)
        {
            // Sub-controllers tick whenever the character is ready, even outside the view or while
            // dying, so animations and HP bars keep updating.
            if (isCharacterReady())
            {
                this.getAnimationController().onManagedUpdate(pSecondsElapsed);
                this.getHealthController().onManagedUpdate(pSecondsElapsed);
                this.getMovementController().onManagedUpdate(pSecondsElapsed);
                if (this.mCharacterDebugController != null)
                {
                    this.mCharacterDebugController.onManagedUpdate(pSecondsElapsed);
                }
                updateBaseInfo(pSecondsElapsed);
                bool wIsGameRunning = getGameManager().isGameRunning();
                // Battle logic needs a running game, a character inside the view and a state other
                // than DIE.
                if (wIsGameRunning && isInsideGameView() && getCharacterState().notState(CHARACTER_STATE.DIE))
                {
                    updateBattleLogic(pSecondsElapsed);
                }
            }
        }

        /// <summary>
        /// Handles work that runs in every state: entering the view, the animation timer, facing
        /// while moving, the death countdown and FX sorting order.
        /// </summary>
        private void updateBaseInfo(float pSecondsElapsed)
        {
            bool isLeft = true;
            // Once true, mInsideGameView is only cleared by resetCharacter or setInsideGameView.
            if (!mInsideGameView)
            {
                Vector3 lMyTowerPos = this.getGameManager().getMyTower(this.getCharacterType()).transform.position;
                float lCheckingConstant = 1.0f;
                // Distance ahead of the own tower along the attack direction must reach 1.
                // Example: ally (direction 1), tower at x -8, character at -6.5 gives 1.5, so
                // inside; enemy (direction -1), tower at 8, character at 7.5 gives 0.5, so not
                // yet.
                mInsideGameView = (this.transform.position.x - lMyTowerPos.x) * getAttackDirection() >= lCheckingConstant;
            }
            if (mSecondsToFinishAnimation > 0)
            {
                mSecondsToFinishAnimation -= pSecondsElapsed;
            }

            switch (this.getCharacterState().getCurrentState())
            {
                case CHARACTER_STATE.MOVE:
                    float pVelX = this.getMovementController().getVelocity().x;
                    // isLeft is always true, so this keeps the current facing; zero horizontal
                    // velocity therefore leaves the character turned as it was.
                    bool pTargetLeft = this.mFlipHorizontal == isLeft;
                    if (pVelX > 0)
                    {
                        pTargetLeft = false;
                    }
                    else if (pVelX < 0)
                    {
                        pTargetLeft = true;
                    }
                    if (pTargetLeft != this.mFlipHorizontal)
                    {
                        this.turnFaceTo(pTargetLeft);
                    }

                    // Outside the view a stopped character is sent on again, applying any pending
                    // standing position first, so it keeps walking until it enters the view.
                    if (!this.mInsideGameView)
                    {
                        if (!this.getMovementController().isMoving())
                        {
                            if (mStandingPointChange)
                            {
                                mStandPosition = mNewStandingPosition;
                                mStandingPointChange = false;
                            }
                            this.continueMoving();
                        }
                    }
                    break;
                case CHARACTER_STATE.DIE:
                    // onDeath always sets a positive delay, so the character is freed at least one
                    // frame after dying.
                    if (mSecondsDelayToFree > 0)
                    {
                        mSecondsDelayToFree -= pSecondsElapsed;
                        if (mSecondsDelayToFree <= 0)
                        {
                            this.freeCharacter();
                        }
                    }
                    break;

                default:
                    break;
            }

            // FX are re-sorted only on frames when updateZ reports a change, and stay one order
            // above the character.
            if (mZOrderController != null && mZOrderController.updateZ(false))
            {
                int lCurFX = mCurrentFXs.Count;
                for (int i = lCurFX - 1; i >= 0; i--)
                {
                    ParticleSpineFX lFX = mCurrentFXs[i];
                    if (lFX != null)
                    {
                        lFX.setSortingOrder(getCurrentZOrder() + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Only called while alive, inside the view and with the game running.
        /// </summary>
        protected virtual void updateBattleLogic(float pSecondsElapsed)
        {
            int lCurrentState = this.getCharacterState().getCurrentState();
            switch (lCurrentState)
            {
                case CHARACTER_STATE.BLOCK:
                    if (this.mSecondsBlocked > 0)
                    {
                        this.mSecondsBlocked -= pSecondsElapsed;
                    }

                    // A block of zero or negative seconds ends on the first update.
                    if (this.mSecondsBlocked <= 0)
                    {
                        this.setToIdle();
                    }
                    break;
            }

            // Runs every frame, passing duration -1 and the item bonus REGEN_HP_PERCENT as power;
            // what that duration means is up to DurationEffectManager.
            addEffect(this, BEGameCharacterInfo.EFFECT_ID_REGEN_HP_BONUS_ITEM, -1, getData().getItemBonus().getAttribute(e_SpecialAttribute.REGEN_HP_PERCENT));
            this.mDurationEffectManager.onManagedUpdate(pSecondsElapsed);

            // Death is checked again because the effect update above may change state; skills and
            // attacks are skipped once dead.
            if (!this.getCharacterState().isDead())
            {
                if (this.mSkillController != null)
                {
                    this.mSkillController.onManagedUpdate(pSecondsElapsed);
                }
                this.getAttackController().onManagedUpdate(pSecondsElapsed);
            }
        }

        /// <summary>
        /// Call after setup and placement; the random animation start time in 0..1.8 seconds
        /// staggers idle cycles between characters.
        /// </summary>
        public GameCharacterController startGame()
        {
            this.setCharacterReady(true);
            this.getAnimationController().setAnimationStartTime(MathUtils.random(0, 1.8f));
            this.continueMoving();
            return this;
        }

        /// <summary>
        /// Direct HP loss: skips the invincibility, miss, reduction and tinker bell steps of getHit
        /// and never blinks or stuns.
        /// </summary>
        public void lostHp(GameCharacterController pKiller, NetBigInteger pHp)
        {
            mHealthController.subtractHp(pHp);
            mGameManager.getPoolsManager().obtainDmgText(LogicGeneral.formatUnit(pHp.ToString()), this.calcDmgTextPosition());
            if (mHealthController.isOutOfHp())
            {
                onDeath(pKiller);
            }
        }

        /// <summary>
        /// Invincibility, DIE and SKILL all block damage; getHit returns before doing anything else
        /// in these cases.
        /// </summary>
        public bool canReceiveDamage()
        {
            if (mInvincible)
            {
                return false;
            }

            CharacterStateController wState = getCharacterState();
            return !(wState.isState(CHARACTER_STATE.DIE)
                  || wState.isState(CHARACTER_STATE.SKILL));
        }

        /// <summary>
        /// Order of steps: damage gate, retarget the attacker, miss roll, damage reduction, tinker
        /// bell absorption, damage text, HP loss, then death or hit reaction, and finally the
        /// notifications.
        /// </summary>
        public virtual void getHit(AttackInfo pInfo)
        {
            if (!canReceiveDamage())
            {
                return;
            }
            AttackController lAttackController = getAttackController();
            // Set before the miss roll, so even a missed attack makes the attacker a priority
            // target.
            lAttackController.setHighPiorityTarget(pInfo.killer);
            NetBigInteger lDamage = pInfo.damage;

            // Computed on a base of 100 and then reduced by 100, so a helper result of 115 gives a
            // 15 point miss chance before the skill-based effect value is added. The bonuses come
            // from the attack controller's data, which is this character's own.
            float lMissChance = LogicGeneral.calcBonusValue(100, lAttackController.getData().getArtifactBonus(), lAttackController.getData().getItemBonus(), e_SpecialAttribute.MISS_CHANCE_PERCENT) - 100;
            lMissChance += getDurationEffectManager().getEffectValue(BEGameCharacterInfo.EFFECT_ID_MISSCHANCE, pInfo.fromSkill);
            if (MathUtils.randomChance(lMissChance, 100))
            {
                mGameManager.getPoolsManager().obtainMissText("miss", this.transform.position + new Vector3(0, getTouchRect().height, 0));
                return;
            }
            long lGetHitBonus = (long)LogicGeneral.calcBonusValue(100, lAttackController.getData().getArtifactBonus(), lAttackController.getData().getItemBonus(), e_SpecialAttribute.GET_HIT_PERCENT) - 100;
            lGetHitBonus += mDurationEffectManager.getEffectValue(BEGameCharacterInfo.EFFECT_ID_INCOMING_DAMAGE, false);
            // A reduction of 100 or more cancels the hit with no text, no reaction and no events.
            if (lGetHitBonus >= 100)
            {
                return;
            }
            // Example: a combined reduction of 30 passes -30 to the bonus helper for the incoming
            // damage.
            lDamage = LogicGeneral.calcBonusValue(lDamage, -lGetHitBonus, true);
            // Absorption happens after reduction, so the tinker bell sees the already reduced
            // damage; the text below shows what remains.
            if (hasTinkerBell() && !mHoldingForTinkerBell)
            {
                lDamage = mTinkerBell.absorbDamage(pInfo.killer, lDamage);
            }
            if (pInfo.crit)
            {
                mGameManager.getPoolsManager().obtainCritText(LogicGeneral.formatUnit(lDamage.ToString()), this.calcDmgTextPosition());
            }
            else
            {
                mGameManager.getPoolsManager().obtainDmgText(LogicGeneral.formatUnit(lDamage.ToString()), this.calcDmgTextPosition());
            }
            // lIsFinished comes from subtractHp and selects between a full get-hit reaction and a
            // plain blink below.
            bool lIsFinished = mHealthController.subtractHp(lDamage);
            if (mHealthController.isOutOfHp())
            {
                onDeath(pInfo.killer);
            }
            else
            {
                if (this.getCharacterState().isState(CHARACTER_STATE.IDLE)
                    || this.getCharacterState().isState(CHARACTER_STATE.MOVE))
                {
                    // The get-hit animation only interrupts IDLE or MOVE; a positive duration
                    // blocks the character for that long without stun FX.
                    if (lIsFinished)
                    {
                        float lAnimationDuration = this.getAnimationController().onGetHit();
                        if (lAnimationDuration > 0)
                        {
                            this.blinkRed();
                            this.onBlocked(lAnimationDuration, false);
                        }
                    }
                    else
                    {
                        this.blinkRed();
                    }
                }
                else
                {
                    this.blinkRed();
                }
                // Hit sound plays only when the hit does not kill.
                SoundManager.getInstance().onCharacterGetHit(this);
            }
            if (this.onGetHitEvent != null)
            {
                this.onGetHitEvent(pInfo);
            }
            // Listeners, the global dispatcher and the skill controller are notified after death
            // handling, so they can see a character already in DIE.
            RGame.getInstance().getEventDispatcher().raise(new GameCharacterGetHit(this));
            if (this.mSkillController != null)
            {
                this.mSkillController.onCharacterGetHit(pInfo.killer);
            }
        }

        /// <summary>
        /// Also reachable from lostHp. Sets DIE and starts the free countdown that updateBaseInfo
        /// finishes.
        /// </summary>
        public void onDeath(GameCharacterController pKiller)
        {
            clearAllFx();
            if (mSkillController != null)
            {
                mSkillController.onCharacterDeath();
            }
            this.getAttackController().resetGame();
            this.getMovementController().stopMoving();
            this.mCharacterState.setCurrentState(CHARACTER_STATE.DIE);

            // A zero or negative die-animation length is raised to 0.001 so the countdown still
            // fires.
            this.mSecondsDelayToFree = this.getAnimationController().getAnimationSecondDuration(AnimCfg.ANIM_DIE);
            if (this.mSecondsDelayToFree <= 0)
            {
                this.mSecondsDelayToFree = 0.001f;
            }

            this.blinkRed();
            NetBigInteger lBounty = this.getData().getBounty();
            // Only a positive bounty pays out gold, shows gold text and spawns coins: a random
            // count between 3 and 5 for bosses or mini bosses, otherwise 1.
            if (lBounty.CompareTo(NetBigInteger.Zero) > 0)
            {
                GameData.getInstance().getCurrencyGroup().addGold(lBounty);
                mGameManager.getPoolsManager().obtainGoldText(LogicGeneral.formatUnit(lBounty.ToString()), this.transform.position + this.getGameCharacterInfo().goldPosition);
                mGameManager.getPoolsManager().obtainBountyGold(getData().isBossOrMiniBoss() ? MathUtils.random(3, 5) : 1, this.transform.position, getVisibleRect().yMin);
            }
            // The subclass hook runs after the bounty and before the death sound.
            this.onCharacterGetDeath(pKiller);

            SoundManager.getInstance().onCharacterDeath(this);
        }

        protected virtual void blinkRed()
        {
            // Skipped while the object is inactive, for example after it has been returned to the
            // pool.
            if (this.gameObject.activeSelf)
            {
                this.getAnimationController().blink();
            }
        }

        /// <summary>
        /// Returns false without effect in DIE or SKILL. A new block replaces any remaining block
        /// time rather than adding to it.
        /// </summary>
        public bool onBlocked(float pBlockSeconds, bool pShowStunFx = true)
        {
            CharacterStateController lState = getCharacterState();
            if (lState.isState(CHARACTER_STATE.DIE)
                || lState.isState(CHARACTER_STATE.SKILL))
            {
                return false;
            }
            this.mSecondsBlocked = pBlockSeconds;
            this.getMovementController().stopMoving();
            this.getCharacterState().setCurrentState(CHARACTER_STATE.BLOCK);

            this.getAttackController().onBlocked();
            if (pShowStunFx)
            {
                showStunFx(pBlockSeconds);
            }
            return true;
        }

        /// <summary>
        /// Sets MOVE and passes the movement controller the move speed, raised by any speed-percent
        /// effect; its return value is passed through.
        /// </summary>
        public float moveToTarget(Vector3 pPosition)
        {
            this.getCharacterState().setCurrentState(CHARACTER_STATE.MOVE);
            long lSpeedBonus = this.getDurationEffectManager().getEffectValue(BEGameCharacterInfo.EFFECT_ID_SPEED_PERCENT, false);
            return this.getMovementController().moveToTarget(pPosition, this.getData().getMoveSpeed(lSpeedBonus));
        }

        public void retreat(Vector3 pPosition)
        {
            this.moveToTarget(pPosition);
        }

        /// <summary>
        /// Heads to the current standing position; a pending one is only used once setToIdle or
        /// updateBaseInfo has applied it.
        /// </summary>
        public void continueMoving()
        {
            this.moveToTarget(this.getStandingPosition());
        }

        public DurationEffect addEffect(object pCastSource, int pId, SkillBehavior pSkill)
        {
            // Takes duration and power from the skill; pSkill must be non-null.
            return this.addEffect(pCastSource, pId, pSkill.getSkillDuration(), pSkill.getSkillPower());
        }

        public DurationEffect addEffect(object pCastSource, int pId, float pDuration, long pPower)
        {
            return mDurationEffectManager.startEffect(pCastSource, pId, pDuration, pPower);
        }

        public void removeEffect(object pCastSource, int pId)
        {
            mDurationEffectManager.removeEffect(pCastSource, pId);
        }

        /// <summary>
        /// Only succeeds while the game runs, the character is not blocked, dead or stored, has a
        /// skill controller and is inside the view; the result otherwise comes from the skill
        /// controller.
        /// </summary>
        public bool doSkillManual()
        {
            if (this.getGameManager().isGameRunning())
            {
                CharacterStateController lCurState = this.getCharacterState();
                if (lCurState.isState(CHARACTER_STATE.BLOCK)
                    || lCurState.isState(CHARACTER_STATE.DIE)
                    || lCurState.isState(CHARACTER_STATE.STORE))
                {
                    return false;
                }
                if (this.mSkillController != null && isInsideGameView())
                {
                    return this.mSkillController.doSkillManual(true);
                }
            }
            return false;
        }

        public void freeCharacter()
        {
            // Without a pool nothing happens and the dead character stays where it is.
            if (this.mPool != null)
            {
                this.mPool.free(this);
            }
        }

        public virtual Vector3 calcDmgTextPosition()
        {
            return this.transform.position + new Vector3(0, getTouchRect().height, 0);
        }

        public void showPassiveBuffFx(string pSkinName)
        {
            SkillAura lFX = getGameCharacterInfo().skillAura;
            if (lFX)
            {
                lFX.onPassiveBuff(pSkinName);
            }
        }

        /// <summary>
        /// Attaches a pooled FX to this character at its origin with the prefab's scale, sorts it
        /// one above the character and tracks it in mCurrentFXs until the timed coroutine or
        /// clearAllFx disables it. Callers may move it afterwards, as the stun, burn and poison
        /// helpers do.
        /// </summary>
        public ParticleSpineFX showFx(Transform pPrefab, float pDuration)
        {
            ParticleSpineFX lFX = mGameManager.getPoolsManager().obtainFX(pPrefab, this.transform);
            lFX.transform.parent = this.transform;
            lFX.transform.localPosition = Vector3.zero;
            lFX.transform.localScale = pPrefab.transform.localScale;
            lFX.play();
            lFX.setSortingOrder(getCurrentZOrder() + 1);
            StartCoroutine(iEDeactiveFX(lFX, pDuration));
            mCurrentFXs.Add(lFX);
            return lFX;
        }

        /// <summary>
        /// Counts Unity frame time scaled by game speed, so FX last longer when the game is slowed.
        /// Removing an FX that clearAllFx already dropped has no effect.
        /// </summary>
        IEnumerator iEDeactiveFX(ParticleSpineFX fx, float pTime)
        {
            float eslapedTime = 0;
            while (eslapedTime < pTime)
            {
                eslapedTime += Time.deltaTime * GameProperties.getInstance().getGameSpeed();
                yield return null;
            }
            fx.enabled = false;
            mCurrentFXs.Remove(fx);
        }

        public void showStunFx(float pDuration)
        {
            ParticleSpineFX lFX = this.showFx(mGameManager.getPoolsManager().getStunFx(), pDuration);
            lFX.transform.localPosition = this.getGameCharacterInfo().stunPosition;
        }

        public void showBurnFx(float pDuration)
        {
            ParticleSpineFX lFX = this.showFx(mGameManager.getPoolsManager().getBurnFx(), pDuration);
            lFX.transform.localPosition = this.getGameCharacterInfo().burnPosition;
        }

        public void showPoisonFx(float pDuration)
        {
            ParticleSpineFX lFX = this.showFx(mGameManager.getPoolsManager().getPoisonFx(), pDuration);
            lFX.transform.localPosition = this.getGameCharacterInfo().poisonPosition;
        }

        /// <summary>
        /// Only disables the FX and forgets them; pending coroutines still reach their end and find
        /// nothing left to remove.
        /// </summary>
        private void clearAllFx()
        {
            for (int i = 0; i < mCurrentFXs.Count; i++)
            {
                mCurrentFXs[i].enabled = false;
            }
            mCurrentFXs.Clear();
        }

        /// <summary>
        /// Called from onDeath once the character is in DIE and its bounty has been paid.
        /// </summary>
        protected abstract void onCharacterGetDeath(GameCharacterController pKiller);
    }
}
