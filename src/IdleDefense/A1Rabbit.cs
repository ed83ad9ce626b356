/*
 * Controls a summoned rabbit that runs away instead of going through the base death handling. On
 * death it moves its standing point 100 units left, turns to face left and keeps moving. While
 * mRunAway is set it cannot be targeted. Once its right edge passes the camera's left edge it is
 * freed, and freeing removes it from its own army. distractTarget makes the nearest eligible
 * opponent prioritise attacking this rabbit.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;
namespace IdleDefense
{
	public class A1Rabbit : GameCharacterController
	{
		bool mRunAway;

		public override GameCharacterController setCharacterType(GameCharacterType pCharacterType)
		{
			var ret = base.setCharacterType(pCharacterType);
			getAnimationController().setAnimCfg(
				new AnimCfg(new string[]{
					"idle", 
					"idle", 
					"idle",
					"getHit",
					"idle",
					"die",
					"idle",
					"Gpoint",
					"appear"
				}));
			setInitDirection(1);
			return ret;
		}

		protected override GameCharacterController resetCharacter()
		{
			// The flag is cleared on reset so that a reused rabbit starts out targetable.
			mRunAway = false;
			return base.resetCharacter();
		}

		protected override void onCharacterGetDeath(GameCharacterController pKiller)
		{
			mRunAway = true;
			setStandingPosition(getStandingPosition() - new Vector3(100, 0, 0));
			setInitDirection(-1);
			continueMoving();
		}

		public override bool canBeTarget()
		{
			return ! mRunAway && base.canBeTarget();
		}

		protected override void onManagedUpdate(float pSecondsElapsed)
		{
			if(mRunAway)
			{
				var camera = getGameManager().cameraFollower.viewCamera;
				// This is the camera's left edge: for example, a camera at x=10 with a width of 20
				// gives left=0.
				var left = camera.transform.position.x - UIHelper.getCameraSize(camera).x * 0.5f;
				if(getVisibleRect().xMax <= left)
				{
					// The flag is cleared before freeing, and the method returns, so the base
					// update never runs for a freed rabbit.
					mRunAway = false;
					freeCharacter();
					return;
				}
			}
			base.onManagedUpdate(pSecondsElapsed);
		}

		public override void onItemFree()
		{
			base.onItemFree();
			getMySideArmy().Remove(this);
		}

		public void distractTarget()
		{
			GameCharacterController excllusiveTarget = null;
			var shortestDistance = float.MaxValue;
			var opponents = getOpponentArmy();
			int count = opponents.Count;
			for(int i = 0 ; i < count ; i++)
			{
				var opp = opponents[i];
				var oppCurrentTarget = opp.getAttackController().getCurrentEnemy() as GameCharacterController;
				var dist = getDistanceToTarget(opp);
				if(dist < shortestDistance)
				{
					// An opponent is accepted unless it is an A1Rabbit that already has a current
					// enemy.
					if(oppCurrentTarget == null || !(opp is A1Rabbit))
					{
						shortestDistance = dist;
						excllusiveTarget = opp;
					}
				}
			}
			// If there are no opponents, nothing is redirected.
			if(excllusiveTarget != null)
			{
				excllusiveTarget.getAttackController().setHighPiorityTarget(this);
			}
		}
	}
}
