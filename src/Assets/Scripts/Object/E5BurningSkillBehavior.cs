/*
 * Implements an auto-cast burning cone. onSkillActived shows and plays a one-shot skill animation,
 * and the attack4 cast event then damages every opponent in the facing cone. Each survivor may
 * also receive a burning effect. setInfo must supply the skill animation before activation and
 * hides it until then. The shared mTargetList is refilled by every findTarget call.
 */
using UnityEngine;
using ralderix;
using Spine.Unity;
using System.Collections.Generic;
namespace IdleDefense
{
	public class E5BurningSkillBehavior : BaseSkillBehavior
	{
		private List<GameCharacterController> mTargetList;
		
		private SkeletonAnimation mSkillAnimation;
		
		public E5BurningSkillBehavior() :
			base()
		{
			mTargetList = new List<GameCharacterController>();
		}
		
		public void setInfo(SkeletonAnimation pSkillAnimation)
		{
			mSkillAnimation = pSkillAnimation;
			// Hidden until onSkillActived shows it.
			UIHelper.setVisible(mSkillAnimation, false);
			
		}
		
		#region implemented abstract members of BaseSkillBehavior		
		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			GameCharacterController character = getCharacter();
			AnimCfg animCfg =  character.getAnimationController().getAnimConfig();
			if (animCfg.isConfig((int)AnimationState.attack4, pAnimationName, pEventName))
			{
				dealSkill<GameCharacterController>(character.getOpponentArmy(), getSkillData());
			}
			
		}
		
		protected override bool hasTarget ()
		{
			if (getCharacter().getOpponentArmy ().Count > 0)
			{
				return (findTarget(!getCharacter ().isFaceToLeft ()));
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
			Vector3 characterPosition = getCharacter().transform.position;
			return new Rect(characterPosition.x, characterPosition.y, 0, 0);
			
		}

        protected override float onSkillActived()
        {
			UIHelper.setVisible(mSkillAnimation, true);
			mSkillAnimation.AnimationState.SetAnimation(0, "animation", false);
         	// Matches the skill animation's playback speed to the current game speed when it
         	// starts.
         	mSkillAnimation.timeScale = GameProperties.getInstance().getGameSpeed();
		// Draws the animation one order above the caster.
		mSkillAnimation.GetComponent<Renderer>().sortingOrder = getCharacter().getCurrentZOrder()+1;
			// Returns the base class value unchanged after setting up the visuals.
			return base.onSkillActived();
        }

		private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
		{
			
			GameCharacterController character = getCharacter();
			SkillData skillData = getSkillData ();
			// Searches again at the cast event, on the side the caster now faces.
			findTarget(!character.isFaceToLeft());
			if (mTargetList.Count > 0)
			{
				AttackController attackController = character.getAttackController();
				NetBigInteger damage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false).damage;
					
				NetBigInteger finalDamage = LogicGeneral.calcPercentage (damage, getSkillPower());
				// Burn damage scales the same base damage by the effect damage percentage, not by
				// skill power.
				NetBigInteger burningDamage = LogicGeneral.calcPercentage (damage, skillData.getEffectDamage());
				AttackInfo info = new AttackInfo(character,
				                                 finalDamage,
				                                false,
				                                 true);

				
				
				for (int i = mTargetList.Count, n = 0; n<i; n++)
				{
					GameCharacterController target = mTargetList[n];
					target.getHit(info);
					// A burn is added only when the target survives the hit and checkChance
					// succeeds. It uses effect id 3 for the skill duration.
					if (!target.getCharacterState().isDead() && checkChance())
					{
						float burningDuration = skillData.getDuration();
						EffectHp effect = target.addEffect(getCharacter(), 3, burningDuration, 0) as EffectHp;
						effect.setInfo(character, burningDamage, false);
						target.showBurnFx(burningDuration);
					}
				}
			}
			
		}
		
		
		private bool findTarget(bool pRightSide)
		{
			mTargetList.Clear();
			
			GameCharacterController character = getCharacter();
			SkillData skillData = getSkillData ();
			Vector3 attackPoint = character.getAnimationController().getAttackTriggerPoint(character);
			// The cone starts at the attack trigger point's x but at the vertical centre of the
			// caster's collision rect.
			Vector2 sourcePosition = new Vector2(attackPoint.x, character.getCollisionRect().center.y);
			Vector2 ellipseEffectRange = LogicGeneral.getEllipseRange(skillData.getAoe());
			List<GameCharacterController> opponentArmy = character.getOpponentArmy();
			// Half of the skill arc is used on each side of the axis, so an arc of 90 gives -45 to
			// 45 degrees.
			float arc = skillData.getArc()*0.5f;
			for (int i = opponentArmy.Count, n = 0; n<i; n++)
			{
				GameCharacterController target = opponentArmy[n];
				bool selected = target.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(sourcePosition, ellipseEffectRange.x, ellipseEffectRange.y, target.getCollisionRect(),-arc,arc,pRightSide);
				if (selected)
				{
					mTargetList.Add(target);		
				}
			}
			return mTargetList.Count > 0;
		}
	}
}
