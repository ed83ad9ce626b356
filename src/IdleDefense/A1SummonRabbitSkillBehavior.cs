/*
 * An auto-cast skill that, when an opponent is in weapon range, spawns rabbits from a pool around
 * the caster and adds them to the caster's side. The count is one plus the bonus from an enabled
 * A1MoreRabbitSkillBehavior. Each rabbit gets level-1 data whose hp comes from the caster's hp
 * adjusted by skill power. Each is tweened from the caster to a point on the weapon-range ellipse,
 * then told to distract targets.
 */
using System;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class A1SummonRabbitSkillBehavior : BaseSkillBehavior
	{
		Pool<GameCharacterController>	mRabbitPool;
		/// <summary>
		/// Effect template handed to the pools manager; an instance is shown above the caster on
		/// each cast.
		/// </summary>
		Transform						mSkillFx;

		public A1SummonRabbitSkillBehavior setUp(Pool<GameCharacterController> pRabbitPool, Transform pSkillFx)
		{
			mRabbitPool = pRabbitPool;
			mSkillFx = pSkillFx;
			return this;
		}

		int getSpawnRabbitNum()
		{
			var ma1MoreRabbit = getCharacter().getSkillController().getSkill<A1MoreRabbitSkillBehavior>();
			if(ma1MoreRabbit != null && ma1MoreRabbit.isEnable())
			{
				// With no enabled bonus skill, exactly one rabbit spawns.
				return 1 + ma1MoreRabbit.calcAdditionRabbit();
			}
			return 1;
		}

		AttackData getWeapon()
		{
			return getCharacter().getAttackController().getAttackData(false);
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			var character = getCharacter();
			var animCfg = character.getAnimationController().getAnimConfig();
			if(animCfg.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
			{
				var fx = character.getGameManager().getPoolsManager().obtainHitFx(mSkillFx);
				fx.show(character.transform.position + new Vector3( - 0.2f, 1.8f), character.getCurrentZOrder() + 1);


				// One stat block is built per cast, and the same object is passed to every
				// rabbit's setData.
				var cdata = CharacterData.create(0, 
												 0, 
												 1, 
												 1,
												 7.5f,
												 0,
												 1,
												 0,
												 0, 0, 0, -1, null, null, 0, 0f, 0f, 0f, 0f, 1, true, 0, 0);
				cdata.setArtifactBonus(BuffData.ZERO);
				cdata.setLevel(1);
				// Hp derives from the caster's hp and skill power through calcBonusValue.
				cdata.setHp(LogicGeneral.calcBonusValue(character.getData().getHp(), getSkillPower(), true));
				var weapon = getWeapon();
				var atkRangeEllipse = LogicGeneral.getEllipseRange(weapon.getMaxAttackRange());
				int spawnNum = getSpawnRabbitNum();
				float deegreeDeviation = 60;
				float baseDeegree = MathUtils.random(-45, 45);
				for(int i = 0 ; i < spawnNum ; i++)
				{
					var rabbit = mRabbitPool.obtain() as A1Rabbit;
					// Rabbits fan out 60 degrees apart around a random base angle, with up to 5
					// degrees of jitter; for 3 rabbits and base 10 the angles are about -50, 10
					// and 70.
					var deegree = baseDeegree + i * deegreeDeviation + MathUtils.random(-5, 5) - (spawnNum - 1) * deegreeDeviation / 2;

					// Point on an ellipse with the weapon-range axes: axes (4,2) at 0 degrees give
					// an offset of (4,0).
					var x = atkRangeEllipse.x * MathUtils.cosDeg(deegree);
					var y = atkRangeEllipse.y * MathUtils.sinDeg(deegree);
					var pos = character.transform.position + new Vector3(x, y, 0);
					rabbit.transform.position = character.transform.position;
					// Cancelling first stops any earlier tween on a reused pooled rabbit from
					// fighting the 0.9 s move to its spot.
					LeanTween.cancel(rabbit.gameObject);
					LeanTween.move(rabbit.gameObject, pos, 0.9f);
					rabbit.setCharacterType(character.getCharacterType()).setStandingPosition(pos)
							.setData(cdata, true, true);
					rabbit.setCharacterReady(true).setInsideGameView(true).startGame().setToIdle();
					// Leftover animation state is cleared before slot 8 plays once.
					rabbit.getAnimationController().clearAnimationState();
					rabbit.getAnimationController().playAnimation(8, false, 1f, 4, 0.1f, null);
					
					// Added to the caster's army list so it counts as an ally.
					character.getMySideArmy().Add(rabbit);

					rabbit.distractTarget();
				}
			}
		}

		protected override bool hasTarget()
		{
			return findTarget(getWeapon()) != null;
		}

		public override Rect getEffectRange()
		{
			var pos = getCharacter().transform.position;
			var maxAtkRangeEllipse = LogicGeneral.getEllipseRange(getWeapon().getMaxAttackRange());
			return new Rect(pos.x, pos.y, maxAtkRangeEllipse.x, maxAtkRangeEllipse.y);
		}

		protected override bool isSkillAutoActive()
		{
			return true;
		}

		protected override void onAutoActiveUpdate(float pSecondsElapsed)
		{
			// All three checks must pass on the same update; the chance roll runs before the
			// target search.
			if(canDoSkill() && checkChance() && hasTarget())
			{
				doSkill();
			}
		}

		GameCharacterController findTarget(AttackData pWeapon)
		{
			// An empty opponent army returns null at once, so the tower alone never starts a
			// summon.
			if(getCharacter().getOpponentArmy().Count <= 0)
			{
				return null;
			}
			var character = getCharacter();
			var attackController = character.getAttackController();
			var weapon = pWeapon;
			GameCharacterController excllusiveTarget = null;
			if(weapon != null)
			{
				if(checkTarget(attackController, attackController.getCurrentEnemy(), weapon))
				{
					excllusiveTarget = attackController.getCurrentEnemy();
				}
				else
				{
					var opponents = character.getOpponentArmy();
					int count = opponents.Count;
					for(int i = 0 ; i < count ; i++)
					{
						var opp = opponents[i];
						if(checkTarget(attackController, opp, weapon))
						{
							excllusiveTarget = opp;
							break;
						}
					}
					if(excllusiveTarget == null)
					{
						var opponent = character.getOpponentTower();
						if(checkTarget(attackController, opponent, weapon))
						{
							excllusiveTarget = opponent;
						}
					}
				}
			}
			return excllusiveTarget;
		}

		bool checkTarget(AttackController pAtkCtr, GameCharacterController pTarget, AttackData pWeapon)
		{
			return pTarget != null && pTarget.canBeTarget() && pAtkCtr.isTargetInAttackRange(pWeapon, pTarget, true);
		}
	}
}
