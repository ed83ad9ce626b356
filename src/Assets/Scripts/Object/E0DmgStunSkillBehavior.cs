/*
 * Defines an auto-cast enemy skill that damages and stuns every opponent inside an ellipse set
 * ahead of or behind the caster. hasTarget and dealSkill both call findTarget, which refills the
 * shared mTargetList. The damage step runs only when the attack4 animation reaches its configured
 * cast event. setInfo must supply the hit effect transform before the first cast, because
 * dealSkill passes it to the effect pool.
 */
using UnityEngine;
using ralderix;
using Spine.Unity;
using System.Collections.Generic;
namespace IdleDefense
{
	public class E0DmgStunSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Holds the result of the most recent findTarget call. Each search clears it first, so its
		/// contents depend on which search ran last.
		/// </summary>
		private List<GameCharacterController> mTargetList;
		private SkeletonAnimation mSkillFx;
		
		public E0DmgStunSkillBehavior() :
			base()
		{
			mTargetList = new List<GameCharacterController>();
		}
		public void setInfo(SkeletonAnimation pSkillFx)
		{
			mSkillFx = pSkillFx;
		}

		#region implemented abstract members of BaseSkillBehavior		
		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			// The animation config decides whether this name and event pair is the attack4 cast
			// point. Other animation events are ignored.
			GameCharacterController character = getCharacter();
			AnimCfg animCfg =  character.getAnimationController().getAnimConfig();
			if (animCfg.isConfig((int)AnimationState.attack4, pAnimationName, pEventName))
			{
				dealSkill<GameCharacterController>(character.getOpponentArmy(), getSkillData());
			}

		}

		protected override bool hasTarget ()
		{
			// Searches behind first and then in front. Because of the short-circuit, a hit behind
			// leaves mTargetList holding only the targets behind.
			if (getCharacter().getOpponentArmy ().Count > 0)
			{
				return (findTarget(false) || findTarget(true));
			}
			return false;
		}

		protected override bool isSkillAutoActive()
		{
			return true;
		}

		#endregion
		public override Rect getEffectRange()
		{
			// The rect is anchored at the caster's position and uses the ellipse's two axis values
			// as its size. It is not centred on findTarget's offset search area.
			Vector3 characterPosition = getCharacter().transform.position;
			Vector2 ellipseEffectRange = LogicGeneral.getEllipseRange(getSkillData().getAoe());
			return new Rect(characterPosition.x, characterPosition.y, ellipseEffectRange.x, ellipseEffectRange.y);
			
		}



		private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
		{
			
			GameCharacterController character = getCharacter();
			SkillData skillData = getSkillData();
			// Searches again on the side the caster faces now, so the targets hit are those
			// present at the cast event, not those found by hasTarget.
			findTarget(!character.isFaceToLeft());
			if (mTargetList.Count > 0)
			{
				OneTimeFxController hitFx = character.getGameManager().getPoolsManager().obtainHitFx(mSkillFx.transform);
				// Mirrors the pooled effect on x when the caster faces left and draws it at half
				// size.
				hitFx.transform.localScale = new Vector3(character.isFaceToLeft() ? -0.5f : 0.5f, 0.5f, 0.5f);
				hitFx.show(character.transform.position, character.getCurrentZOrder() + 1);
				
				AttackController attackController = character.getAttackController();
				// Base damage is the caster's largest attack, and the skill power percentage then
				// scales it.
				NetBigInteger damage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false).damage;
					
				NetBigInteger finalDamage = LogicGeneral.calcPercentage (damage, getSkillPower());
				AttackInfo info = new AttackInfo(character,
				                                 finalDamage,
				                                false,
				                                 true);

				for (int i = mTargetList.Count, n = 0; n<i; n++)
				{
					GameCharacterController target = mTargetList[n];
					target.getHit(info);
					// Only survivors are stunned for the skill duration. The hit animation and
					// bounce play only when onBlocked reports that the stun applied.
					if (!target.getCharacterState().isDead())
					{
						float targetStunnedDuration = getSkillDuration();
						if (target.onBlocked(targetStunnedDuration, true))
						{
							target.getAnimationController().playAnimation((int)AnimationState.hit1, true, 1, AnimCfg.ANIM_NONE);
							// The tween lifts the target 1 unit over 0.15 s, then drops it 1 unit
							// from wherever it is when the first tween completes.
							LeanTween.moveY(target.gameObject,target.transform.position.y+1,0.15f).setOnComplete(delegate() {
								LeanTween.moveY(target.gameObject,target.transform.position.y-1,0.15f);
							});
						}
					}
				}
			}
			
		}
		
		
		private bool findTarget(bool pForward)
		{
			mTargetList.Clear();
			// Offsets the ellipse centre 4.5 units along x. Example: a caster at x = 10 searches
			// around x = 14.5 forward and x = 5.5 backward.
			float delta = 4.5f;
			if (!pForward)
			{
				delta = -delta;
			}
			
			GameCharacterController character = getCharacter();
			Vector3 sourcePosition = character.transform.position + new Vector3(delta,0,0);
			Vector2 ellipseEffectRange = LogicGeneral.getEllipseRange(getSkillData().getAoe());
			List<GameCharacterController> opponentArmy = character.getOpponentArmy();
			for (int i = opponentArmy.Count, n = 0; n<i; n++)
			{
				GameCharacterController target = opponentArmy[n];
				// Uses the full 0 to 360 degree arc, so the whole ellipse counts, and only
				// targetable opponents are selected.
				bool selected = target.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(sourcePosition, ellipseEffectRange.x, ellipseEffectRange.y, target.getCollisionRect(), 0, 360, true);
				
				if (selected)
				{
					mTargetList.Add(target);		
				}
			}
			return mTargetList.Count > 0;
		}
	}
}
