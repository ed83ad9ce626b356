/*
 * A companion character that hovers above an owner character, counts down a lifetime, and moves to
 * guard a same-type character that gets hit. setUp links it to its owner and to a caller-owned
 * list, which it removes itself from on death. onItemObtain and onItemFree add and remove the hit
 * listener, so they must come in pairs across pool reuse. Each battle update runs a small state
 * machine: state 0 hovers at the owner, state 1 travels to an anchor, and state 2 follows the
 * guarded character. absorbDamage takes half of an incoming hit onto the companion.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class A13TinkerBell : GameCharacterController
	{
		const string ACTION_STANDING = "idle";
		const string ACTION_DEATH = "die";

		/// <summary>
		/// Anchor character: its death ends the companion early, and its skill controller supplies
		/// the revenge damage.
		/// </summary>
		GameCharacterController		mOwer;
		/// <summary>
		/// Character being guarded; it is bound through setTinkerBell and cleared through
		/// releaseProtectTarget.
		/// </summary>
		GameCharacterController		mProtectedTarget;
		/// <summary>
		/// List owned by the caller; the companion removes itself from it in onCharacterGetDeath.
		/// </summary>
		List<A13TinkerBell>			mTinkerList;

		/// <summary>
		/// Lifetime countdown; once it is not positive, updateBattleLogic stops doing anything
		/// beyond the base update.
		/// </summary>
		float						mExistsSecondsRemain;
		Vector3						mCenterDeviation;
		Vector2						mEllipseSize;
		float						mSpeed;
		float						mAngle;

		public A13TinkerBell setUp(GameCharacterController pOwer, List<A13TinkerBell> pList, float pExistSeconds)
		{
			mOwer = pOwer;
			mTinkerList = pList;
			mExistsSecondsRemain = pExistSeconds;

			setCharacterReady(true).setInsideGameView(true);
			mEllipseSize = new Vector2(1 + MathUtils.random(0, 0.2f), 0.5f + MathUtils.random(0, 0.2f));
			// Small random offsets give each companion a slightly different hover point; the
			// Vector2 converts to a Vector3 with z = 0.
			mCenterDeviation = new Vector2(MathUtils.random(0f, 0.2f), MathUtils.random(0f, 0.2f));
			mAngle = MathUtils.random(0, 360);
			// Places the companion on the owner's anchor right away, before the first update runs.
			flyingAround(mOwer, 0f);
			getZOrderController().setDeviation(new Vector3(0, -5, 0));

			return this;
		}

		Vector3 getTargetAnchorPoint(GameCharacterController pTarget)
		{
			// Anchor is the top of the target's touch rect plus the offset: a target at (2,0,0)
			// with rect height 1.5 and offset (0.1,0.1,0) gives (2.1,1.6,0).
			return pTarget.transform.position + new Vector3(0, pTarget.getTouchRect().height, 0) + mCenterDeviation;
		}

		public override GameCharacterController setCharacterType(GameCharacterType pCharacterType)
		{
			var ret = base.setCharacterType(pCharacterType);
			getAnimationController().setAnimCfg(
				new AnimCfg(new string[]{
					ACTION_STANDING, 	//idel 			= 0,
					ACTION_STANDING, 	//jumpEnter 	= 1,
					ACTION_STANDING, 	//jumpLoop 		= 2,
					ACTION_STANDING,	//hit 			= 3,
					ACTION_STANDING, 	//footstep 		= 4,
					"skillRun",			//die 			= 5,
					ACTION_DEATH,		//skillRun 		= 6,
					ACTION_STANDING,	//skillAppear 	= 7,
					ACTION_STANDING,	//skillDisappear= 8,
				}));
			return ret;
		}

		protected override void onCharacterGetDeath(GameCharacterController pKiller)
		{
			// Revenge damage needs a known killer; lifetime expiry calls onDeath(null) and skips
			// it.
			if(pKiller != null)
			{
				var skillController = mOwer.getSkillController();
				if(skillController)
				{
					var fairyRevengeSkill = skillController.getSkill<A13FairyRevengeSkillBehavior>();
					if(fairyRevengeSkill != null && fairyRevengeSkill.isEnable())
					{
						var dmg = fairyRevengeSkill.calcDmgForKiller();
						if(dmg != null)
						{
							pKiller.getHit(new AttackInfo(this, dmg, false, true));
						}
					}
				}
			}

			// Unbind before leaving the list so the guarded character stops referencing this
			// companion.
			releaseProtectTarget();

			mTinkerList.Remove(this);
		}

		public override void onItemObtain()
		{
			base.onItemObtain();

			// Reset on each obtain so a reused instance starts with nothing to guard.
			mProtectedTarget = null;
			RGame.getInstance().getEventDispatcher().addListener<GameCharacterGetHit>(onAnCharacterGetHit);
		}

		public override void onItemFree()
		{
			base.onItemFree();

			releaseProtectTarget();

			RGame.getInstance().getEventDispatcher().removeListener<GameCharacterGetHit>(onAnCharacterGetHit);
		}

		protected override void updateBattleLogic(float pSecondsElapsed)
		{
			base.updateBattleLogic(pSecondsElapsed);

			if(mExistsSecondsRemain > 0)
			{
				mExistsSecondsRemain -= pSecondsElapsed;
				// The owner's death also ends the companion, even with time left.
				if(mExistsSecondsRemain <= 0 || mOwer.getCharacterState().isDead())
				{
					onDeath(null);
				}
				else
				{
					switch(getCharacterState().getCurrentState())
					{
						case 0:
						{
							flyingAround(mOwer, pSecondsElapsed);
						}
						break;
						// State 1: travel to the guarded character if it is still targetable, else
						// to the owner; on arrival, with 0 or less distance left, start guarding
						// or go idle.
						case 1:
						{
							var target = mProtectedTarget != null && mProtectedTarget.canBeTarget() ? mProtectedTarget : mOwer;
							var point = getTargetAnchorPoint(target);
							var remainDistance = moveToTarget(point);
							if(remainDistance <= 0)
							{
								if(mProtectedTarget != null) {
									setToProtect();
								} else {
									setToIdle();
									playIdleAnimation();
								}
							}
						}
						break;
						// State 2: follow the guarded character; once it can't be targeted, unbind
						// it and head back toward the owner.
						case 2:
						{
							if(mProtectedTarget != null && mProtectedTarget.canBeTarget())
							{
								flyingAround(mProtectedTarget, pSecondsElapsed);
							} 
							else
							{
								releaseProtectTarget();
								moveToTarget(getTargetAnchorPoint(mOwer));	
							}
						}
						break;
					}
				}
			}
		}

		void onAnCharacterGetHit(GameCharacterGetHit pEvent)
		{
			var character = pEvent.character;
			// Reacts only while alive and only to same-type characters, and ignores other
			// companions, rabbits and anything already guarded.
			if( ! getCharacterState().isDead() && character.getCharacterType() == getCharacterType() &&
				! (character is A13TinkerBell) && ! (character is A1Rabbit) && ! character.hasTinkerBell())
			{
				// Keeps its current charge until that charge is gone or untargetable, so it guards
				// one character at a time.
				if(mProtectedTarget == null || ! mProtectedTarget.canBeTarget())
				{
					mProtectedTarget = character;
					// An owner hit while hovering in state 0 is already in place, so guarding
					// starts at once; any other target is reserved with setTinkerBell(this, true)
					// and flown to.
					if(mProtectedTarget == mOwer && getCharacterState().getCurrentState() == 0)
					{
						setToProtect();
					}
					else
					{
						mProtectedTarget.setTinkerBell(this, true);
						moveToTarget(getTargetAnchorPoint(mProtectedTarget));
					}
				}
			}
		}

		public NetBigInteger absorbDamage(GameCharacterController pKiller, NetBigInteger pDamage)
		{
			// Half goes to the companion as a hit from the killer, and the caller gets pDamage
			// minus that half, so the two parts always add up to the original.
			var dmg = pDamage.Divide(NetBigInteger.Two);
			getHit(new AttackInfo(pKiller, dmg, false, false));
			return pDamage.Subtract(dmg);
		}

		void flyingAround(GameCharacterController pCharacter, float pSecondsElapsed)
		{
			transform.position = getTargetAnchorPoint(pCharacter);
			playIdleAnimation();
		}

		void releaseProtectTarget()
		{
			if(mProtectedTarget != null)
			{
				mProtectedTarget.releaseTinker();
			}
			mProtectedTarget = null;
		}
		
		void setToProtect()
		{
			// Binds with false, whereas it binds with true while travelling; state 2 then makes
			// each update follow this target.
			mProtectedTarget.setTinkerBell(this, false);
			getCharacterState().setCurrentState(2);
			playIdleAnimation();
		}

		void playIdleAnimation()
		{
			var ctr = getAnimationController();
			// The name check keeps an already looping clip from restarting every frame.
			if(ctr.getCurrentAnimationName() != "skillIdle")
			{
				ctr.playAnimation("skillIdle", true, 1f, null, 0f, null);
			}
		}
	}
}
