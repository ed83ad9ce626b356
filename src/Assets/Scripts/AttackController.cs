/*
 * Runs a character's combat loop: each update ticks the attack cooldown, waits for the running
 * animation, then keeps attacking a valid in-range target or searches for new tactics (target,
 * weapon, approach point, move distance, in-range flag) built from the attack abilities and
 * ellipse ranges. Tactics either start an attack at once or send the character to the approach
 * point. Each controller lists the characters currently targeting its own, and the search reads
 * those counts to spread attackers. Damage gets crit and effect bonuses before the subclass's
 * releaseDamage. Call setInfo before setCharacterData, and init before updates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

namespace IdleDefense {
    /// <summary>
    /// Carries one hit to the target: who dealt it, the final damage after crit, effect and skill
    /// adjustments, whether it crit, and whether a skill produced it (dealDamage here passes
    /// false).
    /// </summary>
    public struct AttackInfo {
        public GameCharacterController killer;
        public ralderix.NetBigInteger	damage;
        public bool crit;
        public bool fromSkill;

        public AttackInfo( GameCharacterController pKiller, ralderix.NetBigInteger pDamage, bool pCrit, bool pFromSkill ) {
            this.killer = pKiller;
            this.damage = pDamage;
            this.crit = pCrit;
            this.fromSkill = pFromSkill;
        }
    }

    /// <summary>
    /// Result of calcReleaseDamage before any skill adjustment: the damage value and whether the
    /// crit roll succeeded.
    /// </summary>
    public struct DamageInfo
    {
        public ralderix.NetBigInteger damage;
        public bool crit;

        public DamageInfo(ralderix.NetBigInteger pDamage, bool pCrit) {
            this.damage = pDamage;
            this.crit = pCrit;
        }
    }

    public abstract class AttackController : MonoBehaviour {
        /// <summary>
        /// Seconds left before doAttack may start another attack; it ticks down in onManagedUpdate
        /// even while an animation plays, and is reloaded from the weapon's attack speed.
        /// </summary>
        float mSecondsAttackCoolDown;
        AttackTactics mCurrentAttackTactics;
        CharacterData mCharacterData;
        AnimationController mAnimationController;
        CritAttackController mCritAttackController;
        GameCharacterController mCharacter;
        /// <summary>
        /// Characters whose current tactics target this character; filled by their addCounter
        /// calls, emptied by their releaseTarget, and read by findTarget to spread attackers.
        /// </summary>
        List<GameCharacterController> mEnemiesCounterList;
        /// <summary>
        /// Requested target from setHighPiorityTarget; while it can be targeted it blocks attacking
        /// anything else, and it is cleared at the end of every findTarget&lt;T&gt; run.
        /// </summary>
        GameCharacterController mHighPiorityTarget;

        /// <summary>
        /// Subclasses apply the hit to the target in pAttackTactics; dealDamage calls this with the
        /// damage already finalized.
        /// </summary>
        public abstract void releaseDamage( AttackInfo pInfo, AttackTactics pAttackTactics );

        /// <summary>
        /// Returns the first attack ability of the requested kind (range when pRange, melee
        /// otherwise), or null when none matches.
        /// </summary>
        public AttackData getAttackData( bool pRange ) {
            List<AttackData> attackAbility = getData().getAttackAbility();
            for (int i = 0; i < attackAbility.Count; i++)
			{
                if ( (attackAbility[i].isRange() && pRange) || 
                     (attackAbility[i].isMelee() && !pRange) )
                     return attackAbility[i];
			}

            return null;
        }

        /// <summary>
        /// Also forwards the data to the crit controller, so setInfo must have supplied that
        /// controller first.
        /// </summary>
        public AttackController setCharacterData(CharacterData pData) {
            mCharacterData = pData;
            mCritAttackController.setCharacterData( pData );
            return this;
        }

        public CharacterData getData() {
            return mCharacterData;
        }

        int getEnemyCounterTotal() {
            return mEnemiesCounterList.Count;
        }

        /// <summary>
        /// Returns the attacker in the counter list closest to this character, or null when the
        /// list is empty. Entries from the end back to index 1 are compared against entry 0 with a
        /// strict less-than, so on equal distances the entry already held wins.
        /// </summary>
        GameCharacterController getNearestCounter() {
            List<GameCharacterController> counterList = mEnemiesCounterList;
            int total = counterList.Count;

            if( total <= 0 )
                return null;
            if( total == 1 )
                return counterList[0];

            GameCharacterController nearest = counterList[0];
            float distance = mCharacter.getDistanceToTarget( nearest );

            for( int i = total-1; i > 0; --i ) {
                GameCharacterController checkEnemy = counterList[i];
                float tempDistance = mCharacter.getDistanceToTarget( checkEnemy );
                if (tempDistance < distance) {
                    distance = tempDistance;
                    nearest = checkEnemy;
                }
            }

            return nearest;
        }

        /// <summary>
        /// Computes where this character should stand to hit pTarget with pAttackData. It aims at
        /// point D on the target's near vertical edge, steps back from D toward this character by
        /// the radius R of the chosen range ellipse at the angle of the line joining them, then
        /// offsets by the collision deviation.
        /// </summary>
        Vector3 getPositionToAttack(GameCharacterController pTarget, AttackData pAttackData) {
            //Collision Rectangle
            GameCharacterController self = this.getCharacter();
            Vector2 selfCenter = self.getCollisionRect().center;
            Rect targetRect = pTarget.getCollisionRect();
            Vector2 targetCenter = targetRect.center;

            ///Find enemy face to 
            bool isEnemyFaceRight = targetCenter.x <= selfCenter.x;
            //Calculate (tx, ty) = desired position
            float myPositionY = pTarget is TowerController ? self.getStandingPosition().y : selfCenter.y;

            //        myPositionY
            //         *   .
            //         * .  \
            //         *.    \   Minimum Attack Range radius
            //         *.     \  T0                     
            // ........T4......D.........TargetHeight/2 ty
            //         *.      \ |        
            //         * .      \|    
            //         *  .     O                      
            //         *   .  /
            //         *    ./ MaxAttackRange radius
            //         *     
            //   AttackPosition
            float minimumAttackRange = pAttackData.getMinAttackRange();
            // The target counts as inside the minimum range only when its whole rect lies in the
            // minimum-range ellipse; the character then backs out instead of closing in.
            bool insideMinimumRange = false;
            if (minimumAttackRange > 0) {
                Vector2 minAttackRangeEllipse = LogicGeneral.getEllipseRange(minimumAttackRange);
                insideMinimumRange = ralderix.MathUtils.rectInsideEllipse(selfCenter, minAttackRangeEllipse.x, minAttackRangeEllipse.y, targetRect);
            }

            float t4Height = targetRect.height * 0.5f;
            // T0 shifts D vertically by the height difference times t4Height * 0.5, clamped to
            // half the target height. Example: rect height 4 gives t4Height 2; a difference of 1
            // gives T0 = 1 * 2 * 0.5 = 1, a difference of 3 gives 3, clamped to 2.
            float T0 = (targetCenter.y - myPositionY) * t4Height * 0.5f;
            if (T0 > t4Height) {
                T0 = t4Height;
            }
            if (T0 < -t4Height) {
                T0 = -t4Height;
            }

            //Calculates distance to enemy
            Vector2 D = new Vector3( isEnemyFaceRight ? targetRect.xMax : targetRect.xMin, targetCenter.y - T0);

            float lineAngle = ralderix.MathUtils.atanRad(D.y - myPositionY, D.x - selfCenter.x);

            Vector2 targetAttackRangeEllipse = LogicGeneral.getEllipseRange(insideMinimumRange ? minimumAttackRange : pAttackData.getMaxAttackRange());
            // Inside the minimum range the ellipse grows by 0.1 so the point lands just outside
            // it; otherwise the maximum-range ellipse shrinks by 0.1 so the point lands just
            // within reach.
            int direction = insideMinimumRange ? 1 : -1;
            float ellipseX = targetAttackRangeEllipse.x + 0.1f * direction;
            float ellipseY = targetAttackRangeEllipse.y + 0.1f * direction;
            //Calculates R on Ellipse
            float sin = ralderix.MathUtils.sinRad(lineAngle);
            float cos = ralderix.MathUtils.cosRad(lineAngle);
            // Polar radius of an ellipse with semi-axes ellipseX and ellipseY at lineAngle; with
            // both axes 5 the ellipse is a circle and R is 5 at any angle.
            float R = ralderix.MathUtils.sqrt(1f / (cos * cos / (ellipseX * ellipseX) + sin * sin / (ellipseY * ellipseY) ));
            float RcosTy = R * cos;
            float RsinTy = R * sin;

            //Calculates result position
            Vector2 collisionDeviation = self.getGameCharacterInfo().getCollisionDeviation();
            Vector2 localResultPos = new Vector2 ( D.x - RcosTy, D.y - RsinTy );
            Vector2 resultPos = localResultPos;
            // The collision deviation is subtracted when the result lies at or right of this
            // character's center, and added with y negated otherwise.
            if (localResultPos.x >= selfCenter.x) {
                resultPos = localResultPos - new Vector2( collisionDeviation.x, collisionDeviation.y );
            } else {
                resultPos = localResultPos + new Vector2( collisionDeviation.x, -collisionDeviation.y );
            }

            return resultPos;
        }

        public AttackTactics getCurrentAttackTactics() {
            return mCurrentAttackTactics;
        }

        public GameCharacterController getCurrentEnemy() {
            return mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
        }

        /// <summary>
        /// Returns the last attack ability in the list; an empty list throws.
        /// </summary>
        public AttackData getWidestRangeWeapon() {
            List<AttackData> attackAbility = getData().getAttackAbility();
            return attackAbility[attackAbility.Count-1];
        }

        /// <summary>
        /// True when the maximum-range ellipse around this character's collision center touches or
        /// overlaps the target rect, unless a positive minimum range exists and the target rect
        /// lies wholly inside its ellipse; pIgnoreInsideMinRange skips that second test.
        /// </summary>
        public bool isTargetInAttackRange(AttackData pAttackData, GameCharacterController pTarget, bool pIgnoreInsideMinRange = false) {
            Vector2 selfCenter = getCharacter().getCollisionRect().center;
            Rect targetRect = pTarget.getCollisionRect();

            Vector2 ellipse = LogicGeneral.getEllipseRange(pAttackData.getMaxAttackRange());
            bool isInAttackRange = ralderix.MathUtils.intersectOrOverlapEllipseRectangle( selfCenter, ellipse.x, ellipse.y, targetRect );
            if (isInAttackRange && !pIgnoreInsideMinRange) {
                float minimumAttackRange = pAttackData.getMinAttackRange();
                if (minimumAttackRange > 0) {
                    ellipse = LogicGeneral.getEllipseRange(minimumAttackRange);
                    isInAttackRange = !ralderix.MathUtils.rectInsideEllipse( selfCenter, ellipse.x, ellipse.y, targetRect );
                }
            }
            return isInAttackRange;
        }

        public GameCharacterController getCharacter() {
            return mCharacter;
        }

        public AttackController setHighPiorityTarget(GameCharacterController pTarget) {
            // Accepts the request only when there is no current target, or the current target
            // differs from pTarget and is out of range of the current weapon; otherwise the call
            // changes nothing.
            if (mCurrentAttackTactics == null ||
                mCurrentAttackTactics.target == null ||
                (mCurrentAttackTactics.target != pTarget && !isTargetInAttackRange(mCurrentAttackTactics.weapon, mCurrentAttackTactics.target))) {
                //Only give property when this character doesn't attack any character.
                mHighPiorityTarget = pTarget;
            }
            return this;
        }

        /// <summary>
        /// Stores the owning character and crit controller; must precede setCharacterData, which
        /// forwards data to the crit controller.
        /// </summary>
        public virtual void setInfo(GameCharacterController pCharacter, CritAttackController pCritAttackController ) {
            this.mCharacter = pCharacter;
            this.mCritAttackController =  pCritAttackController;
        }

        /// <summary>
        /// Creates the counter list that addCounter, removeCounter and the update loop rely on, so
        /// init must run before them.
        /// </summary>
        public virtual void init( GameManager pGameManager, AnimationController pAnimationController ) {
            mEnemiesCounterList = new List<GameCharacterController>();
            mAnimationController = pAnimationController;
        }

        /// <summary>
        /// Animation callback given to playAnimation: damage is dealt only when the event is the
        /// configured attack event and the animation is the configured melee or range attack.
        /// </summary>
        void onAnimationAttackEvent( string pAnimationName, string pEventName ) {
            AnimCfg animCfg = mCharacter.getAnimationController().getAnimConfig();
            if ( animCfg.isConfig(AnimCfg.EVENT_ATTACK, pEventName) ) {
                if ( animCfg.isConfig(AnimCfg.ANIM_ATTACK_MELEE, pAnimationName) || animCfg.isConfig(AnimCfg.ANIM_ATTACK_RANGE, pAnimationName) ) {
                    dealDamage();
                }
            }
        }

        /// <summary>
        /// Rolls crit only when pCalcCrit, and pForceCrit sets crit regardless of the roll. Base
        /// damage comes from the weapon for that crit state; on crit the value of effect 9 is
        /// applied as a bonus first, then effect 4 plus, for character type 0, the global bonus
        /// damage is applied when that sum is nonzero.
        /// </summary>
        public DamageInfo calcReleaseDamage( AttackData pWeapon, bool pCalcCrit, bool pForceCrit = false ) {
            bool crit = pCalcCrit ? mCritAttackController.onAttack( this.getCharacter() ) : false;
            crit = pForceCrit ? true : crit;
            ralderix.NetBigInteger damage = pWeapon.getDamage(crit);
            if ( crit ) {
                damage = LogicGeneral.calcBonusValue(damage, this.getCharacter().getDurationEffectManager().getEffectValue(9), true);
            }
                        
            long damageBonus = this.getCharacter().getDurationEffectManager().getEffectValue(4) + (this.getCharacter().getCharacterType() == 0 ? GameProperties.getInstance ().getBonusDamage() : 0);
            if ( damageBonus != 0 ) {
                damage = LogicGeneral.calcBonusValue(damage, damageBonus, true);
            }

            return new DamageInfo( damage, crit );
        }

        /// <summary>
        /// Does nothing without current tactics. The skill controller may change the damage by
        /// reference before releaseDamage receives it, while the crit flag stays the one rolled
        /// here.
        /// </summary>
        void dealDamage() {
            if (mCurrentAttackTactics != null) {
                DamageInfo damageInfo = this.calcReleaseDamage( mCurrentAttackTactics.weapon, true, false );
                ralderix.NetBigInteger damage = damageInfo.damage;
                bool crit = damageInfo.crit;

                SkillController skillController = this.getCharacter().getSkillController();
                if (skillController) {
                    skillController.onReleaseDamage( mCurrentAttackTactics, crit, ref damage );
                }

                this.releaseDamage( new AttackInfo ( this.getCharacter(), damage,  damageInfo.crit, false ), mCurrentAttackTactics );
                SoundManager.getInstance().onCharacterAttack( getCharacter(), mCurrentAttackTactics.weapon );
                
            }
        }

        /// <summary>
        /// Per-frame entry point, skipped when there is no data or no attack ability.
        /// </summary>
        public void onManagedUpdate(float pSecondsElapsed) {
            if (getData() == null || getData().getAttackAbility().Count <= 0) {
                return;
            }

            // The cooldown ticks before the animation check, so time spent in an animation still
            // counts toward the next attack.
            if (mSecondsAttackCoolDown > 0) {
                mSecondsAttackCoolDown -= pSecondsElapsed;
            }

            bool IsfinishAnimation = getCharacter().isAnimationFinished();
            if (!IsfinishAnimation) {
                return;
            }

            switch (mCharacter.getCharacterState().getCurrentState()) {
                case CHARACTER_STATE.ATTACK:
                    GameCharacterController target = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
                    // A target equal to the opponent tower, or an empty opponent army, fails this
                    // test, so tower attacks pass through releaseTarget and findTarget each time;
                    // that search can choose the tower again and attack through doAttackTactics.
                    bool canAttack = target != null && target != mCharacter.getOpponentTower() && mCharacter.getOpponentArmy().Count > 0 && target.canBeTarget() && this.isTargetInAttackRange(mCurrentAttackTactics.weapon, target);
                    if (canAttack) {
                        // A high-priority target that can still be targeted stops the attack here
                        // so the search below can switch to it.
                        if (mHighPiorityTarget == null || !mHighPiorityTarget.canBeTarget()) {
                            doAttack();
                        } else {
                            canAttack = false;
                        }
                    }

                    if (!canAttack) {
                        releaseTarget();
                        findTarget();

                        // The character resumes moving only when no tactics were found.
                        if (mCurrentAttackTactics == null) {
                            mCharacter.continueMoving();
                        }
                    }
                    break;
                case CHARACTER_STATE.IDLE:
                case CHARACTER_STATE.MOVE:
                    bool canPrepareToAttack = false;
                    GameCharacterController lastTarget = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;

                    // In idle or move state an existing target that is still targetable and in
                    // range resumes the attack; otherwise a new search runs.
                    if (lastTarget != null) {
                        canPrepareToAttack = lastTarget.canBeTarget() && this.isTargetInAttackRange(mCurrentAttackTactics.weapon, lastTarget);
                    }

                    if (canPrepareToAttack) {
                        setReadyToFight();
                    } else {
                        findTarget();

                        if (mCurrentAttackTactics == null) {
                            mCharacter.continueMoving();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes this character from the old target's counter list and drops the tactics, keeping
        /// both sides' bookkeeping in step.
        /// </summary>
        void releaseTarget() {
            GameCharacterController target = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;
            if (target != null) {
                target.getAttackController().removeCounter(mCharacter);
            }
            mCurrentAttackTactics = null;
        }

        void removeCounter(GameCharacterController pEnemy) {
            if (pEnemy != null) {
                mEnemiesCounterList.Remove(pEnemy);
            }
        }

        /// <summary>
        /// Duplicates are ignored, so an attacker appears at most once.
        /// </summary>
        void addCounter(GameCharacterController pEnemy) {
            if (!mEnemiesCounterList.Contains(pEnemy)) {
                mEnemiesCounterList.Add(pEnemy);
            }
        }

        /// <summary>
        /// Builds the attackers' names, then "x " and the current target's name or "nil"; for
        /// example "A B x C".
        /// </summary>
        public String toCounterList() {
            StringBuilder builder = new StringBuilder();
            for (int i = 0, size = mEnemiesCounterList.Count; i < size; i++) {
                builder.Append( mEnemiesCounterList[i].name );
                builder.Append(" ");
            }
            builder.Append("x ");
            builder.Append(mCurrentAttackTactics != null ? mCurrentAttackTactics.target.name : "nil" );
            return builder.ToString();
        }

        void clearCounterList() {
            mEnemiesCounterList.Clear();
        }

        /// <summary>
        /// Searches the opponent army only when the character has an attack ability.
        /// </summary>
        void findTarget() {
            if (getData().getAttackAbility().Count > 0) {
                findTarget<GameCharacterController>(mCharacter.getOpponentArmy());
            }
        }

        /// <summary>
        /// Chooses tactics against pAlliveEnemies in the steps marked below. A last target that can
        /// no longer be targeted, or is the opponent tower, is released first, so the tower is
        /// never kept as a last target and is reconsidered on every search.
        /// </summary>
        void findTarget<T>(List<T> pAlliveEnemies) where T : GameCharacterController {
            TowerController opponentTower = mCharacter.getOpponentTower();
            GameCharacterController lastTarget = mCurrentAttackTactics != null ? mCurrentAttackTactics.target : null;

            if (lastTarget != null) {
                bool canAttackNormally = lastTarget.canBeTarget() && lastTarget != opponentTower;
                if (!canAttackNormally) {
                    releaseTarget();
                    lastTarget = null;
                    mCurrentAttackTactics = null;
                }
            }

            List<T> alliveEnemies = pAlliveEnemies;
            int total = alliveEnemies.Count;
            AttackTactics bestTactics = null;

            // A new search runs when there is no last target, when the last target has more than
            // one attacker while more than one enemy is alive, or when a priority target is
            // pending; otherwise only step 4 runs.
            if (lastTarget == null ||
                ( lastTarget.getAttackController().getEnemyCounterTotal() > 1 && total > 1 ||
                mHighPiorityTarget != null)) // Last target has more than one attacker
            {
                if (total > 0) {
                    //1. Calculate nearest enemy in list
                    float bestDistance = float.MaxValue;
                    // Candidates are scanned from the end of the list; tactics distance is the
                    // move to the approach point, 0 for enemies already in range, and the strict
                    // less-than keeps the first candidate found on ties.
                    for (int j = total-1; j >= 0 ; j--) {
                        GameCharacterController checkEnemy = alliveEnemies[j];

                        if (!checkEnemy.canBeTarget()) {
                            continue;
                        }

                        // With a last target, a candidate qualifies only if it is another enemy
                        // nobody attacks yet and the nearest-attacker check on the last target
                        // passes, or if it is the priority target.
                        bool isDifferent = lastTarget == null || 
                                           ( checkEnemy != lastTarget &&
                                             checkEnemy.getAttackController().getEnemyCounterTotal() <= 0 &&
                                             lastTarget.getAttackController().getNearestCounter() != this);
                        isDifferent |= checkEnemy == mHighPiorityTarget;
                        if (isDifferent) {
                            AttackTactics tactics = findAttackTactics(checkEnemy);
                            if (tactics != null) {
                                // When the priority target is an A1Rabbit, the first candidate
                                // yielding tactics is taken and the scan stops; otherwise the
                                // priority target, if in range, is taken only when nearer than the
                                // current tactics' distance.
                                bool priorityRabbit = mHighPiorityTarget != null && mHighPiorityTarget is A1Rabbit;
                                bool maybe = priorityRabbit || (tactics.inAttackRange  && tactics.target == mHighPiorityTarget);
                                if (maybe && !priorityRabbit) {
                                    float lastAttackDis = mCurrentAttackTactics != null ? mCurrentAttackTactics.distance : float.MaxValue;
                                    maybe = tactics.distance < lastAttackDis;//Lazy attack more near enemy.
                                }
                                if (maybe || tactics.distance < bestDistance) {
                                    bestDistance = tactics.distance;
                                    bestTactics = tactics;
                                    //Just get one priority target.
                                    if (maybe) {
                                        break;
                                    }
                                }
                            }
                        }
                    }


                    //2. Set target to new nearest enemy
                    if (bestTactics != null) {
                        // Releasing first updates the old target's counter list before
                        // doAttackTactics registers this character with the new one.
                        releaseTarget();
                        doAttackTactics(bestTactics);
                    }
                }


                //3. If has no enemy, set target to tower
                if (mCurrentAttackTactics == null && opponentTower != null && opponentTower.canBeTarget()) {
                    bestTactics = findAttackTactics(opponentTower);
                    if (bestTactics != null) {
                        doAttackTactics(bestTactics);
                    }
                }
            }
            // The priority request is consumed by every search, whether or not it was chosen.
            mHighPiorityTarget = null;

            //4. All cases can not change target, wait until target die.
            if (bestTactics == null && lastTarget != null) {
                // Rebuilds tactics for the kept target, so weapon and approach point follow its
                // current position.
                AttackTactics lastTactics = findAttackTactics(lastTarget);
                if (lastTactics != null) {
                    doAttackTactics(lastTactics);
                }
            }
        }

        /// <summary>
        /// Registers this character in the target's counter list, then attacks at once when in
        /// range or moves to the approach point otherwise.
        /// </summary>
        void doAttackTactics(AttackTactics pAttackTactics) {
            mCurrentAttackTactics = pAttackTactics;
            mCurrentAttackTactics.target.getAttackController().addCounter(mCharacter);
            if (mCurrentAttackTactics.inAttackRange) {
                setReadyToFight();
            } else {
                mCharacter.moveToTarget(mCurrentAttackTactics.moveToPosition);
            }
        }

        /// <summary>
        /// Tries every attack ability from last to first: one already in range costs no movement
        /// (current position), others use the computed approach point. The shortest move wins, ties
        /// going to the later list entry. Example: melee at index 0 needing 3 units and range at
        /// index 1 in range give 3 and 0, so range is chosen. Returns null when no ability
        /// qualifies, including an empty list.
        /// </summary>
        AttackTactics findAttackTactics(GameCharacterController pEnemy) {
            AttackData bestData = null;
            GameCharacterController bestEnemy = null;
            Vector3 bestMovePosition = Vector3.zero;
            bool bestIsInAttackRange = false;
            List<AttackData> attackAbility = getData().getAttackAbility();

            bool result = false;
            AttackData checkData = null;
            Vector3 nextPosition = Vector3.zero;
            bool checkIsInAttackRange = false;
            float recommendDistance = float.MaxValue;
            int total = attackAbility.Count;
            for (int i = total-1; i >= 0; --i) {
                checkData = attackAbility[i];
                checkIsInAttackRange = isTargetInAttackRange(checkData, pEnemy);
                if (checkIsInAttackRange) {
                    nextPosition = this.transform.position;
                    result = true;
                } else {
                    nextPosition = getPositionToAttack(pEnemy, checkData);
                    result = inMovingRange(nextPosition);
                }

                if (result) {
                    float distanceToIdeaPosition = ralderix.MathUtils.distance(this.transform.position, nextPosition);
                    if (distanceToIdeaPosition < recommendDistance) {
                        recommendDistance = distanceToIdeaPosition;
                        bestData = checkData;
                        bestEnemy = pEnemy;
                        bestMovePosition = nextPosition;
                        bestIsInAttackRange = checkIsInAttackRange;
                    }
                }
            }

            if (bestEnemy != null && bestData != null) {
                return new AttackTactics() { target = bestEnemy, weapon = bestData, moveToPosition = bestMovePosition, distance = recommendDistance, inAttackRange = bestIsInAttackRange };
            }

            return null;
        }

        bool inMovingRange( Vector3 pNextPosition ) {
            return true;
        }

        /// <summary>
        /// Releases this character's target and forgets its attackers; the attackers' own tactics
        /// are left as they are.
        /// </summary>
        public void onBlocked() {
            releaseTarget();
            clearCounterList();
        }

        /// <summary>
        /// Besides releasing the target and counters, clears the cooldown and any pending priority
        /// target.
        /// </summary>
        public virtual void resetGame() {
            releaseTarget();
            clearCounterList();
            mSecondsAttackCoolDown = 0;
            mHighPiorityTarget = null;
            mCurrentAttackTactics = null;
        }

        /// <summary>
        /// Gated by the cooldown. The cooldown is reloaded from the weapon's attack speed, adjusted
        /// by effect 1, whether or not a skill takes this attack; when the skill controller's
        /// onAttack returns true no attack animation starts.
        /// </summary>
        void doAttack() {
            if (this.mSecondsAttackCoolDown > 0) {
                return;
            }
            AttackData weapon = mCurrentAttackTactics.weapon;
            long increaseAttackSpeed = mCharacter.getDurationEffectManager ().getEffectValue(1);
            float attackSpeed = weapon.getAttackSpeed(increaseAttackSpeed);
            
            SkillController skillController = getCharacter().getSkillController();
            if ( skillController != null && skillController.onAttack( mCurrentAttackTactics ) ) {
                mSecondsAttackCoolDown = attackSpeed;
                return;
            }

            mSecondsAttackCoolDown = attackSpeed;

            // Damage then comes from the animation event callback, or at once via dealDamage when
            // the attack has no animation.
            startAttackAnimation(mCharacter, mCurrentAttackTactics, dealDamage, onAnimationAttackEvent);
        }

        /// <summary>
        /// Override point for subclasses that animate attacks differently; the base runs
        /// doAttackAnimation.
        /// </summary>
        protected virtual void startAttackAnimation(GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, System.Action pDealDamage, System.Action<string, string> pAnimEvent) {
            doAttackAnimation(pCharacter, pCurrentAttackTactics, pDealDamage, pAnimEvent );
        }

        /// <summary>
        /// Turns the character to the target, plays the melee (type 0) or other (type 1) attack
        /// clip, and tells the character how long to wait before the animation counts as finished.
        /// </summary>
        public static void doAttackAnimation(GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, System.Action pDealDamage, System.Action<string, string> pAnimEvent) {
            AnimationController animationController = pCharacter.getAnimationController();
            GameCharacterController target = pCurrentAttackTactics.target;
            AttackData weapon = pCurrentAttackTactics.weapon;
            long increaseAttackSpeed = pCharacter.getDurationEffectManager().getEffectValue(1);
            float attackSpeed = weapon.getAttackSpeed(increaseAttackSpeed);
            float secondsDelayToFinishAnimation;
            
            pCharacter.turnFaceToTarget(target);
            int attackType = weapon.isMelee() ? 0 : 1;
            float animDuration = animationController.getAnimationSecondDuration(attackType);
            secondsDelayToFinishAnimation = animDuration;

            if (animDuration > 0) {
                float animSpeed = 1;
                // A clip at least as long as the attack interval is sped up to fit. Example: a 1.2
                // s clip with attack speed 0.8 plays at 1.5x and the wait is 0.8 s; a 0.5 s clip
                // plays at 1x and the wait is 0.5 s.
                if (animDuration >= attackSpeed) {
                    secondsDelayToFinishAnimation = attackSpeed;
                    animSpeed = animDuration / attackSpeed;
                }
                
                animationController.playAnimation( attackType, false, animSpeed, 4, 0, pAnimEvent );
            } else {
                // A clip duration of zero or less deals damage here and passes that same duration
                // on as the wait.
                pDealDamage(); //Release damage without animation
            }

            pCharacter.setSecondsDelayToFinishAnimation(secondsDelayToFinishAnimation);
        }

        /// <summary>
        /// Stops movement and enters the ATTACK state before trying to attack, so onManagedUpdate
        /// takes the attack branch afterwards.
        /// </summary>
        void setReadyToFight() {
            mCharacter.getMovementController().stopMoving();
            mCharacter.getCharacterState().setCurrentState(CHARACTER_STATE.ATTACK);
            doAttack();
        }
    }

    /// <summary>
    /// Plain result of findAttackTactics; clone copies each field, sharing the target and weapon
    /// references.
    /// </summary>
    public class AttackTactics {
        public GameCharacterController target;
        public AttackData	weapon;
        public Vector3	moveToPosition;
        public float	distance;
        public bool inAttackRange;
        public AttackTactics() { }
        public AttackTactics clone() {
            return new AttackTactics() {
                target = this.target,
                weapon = this.weapon,
                moveToPosition = this.moveToPosition,
                distance = this.distance,
                inAttackRange = this.inAttackRange
            };
        }
    }
}
