/*
 * Implements an auto-cast skill in which the caster picks one random opponent inside a forward
 * half-ellipse, absorbs that opponent's current HP, and kills it. hasTarget and dealSkill share
 * mTargetList through findTarget. dealSkill runs only at the attack4 cast event and searches again
 * at that moment.
 */
using UnityEngine;
using ralderix;
using Spine.Unity;
using System.Collections.Generic;
namespace IdleDefense
{
	public class E10OmnomSkillBehavior : BaseSkillBehavior
	{
		private List<GameCharacterController> mTargetList;
		
		public E10OmnomSkillBehavior() :
			base()
		{
			mTargetList = new List<GameCharacterController>();
			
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
				// Only the side the caster faces is checked. Opponents behind it never trigger the
				// skill.
				return (findTarget(!getCharacter ().isFaceToLeft ()));
			}
			return false;
		}
		
		protected override bool isSkillAutoActive()
		{
			return true;
		}
		
		#endregion
	
		
		private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
		{
			
			GameCharacterController character = getCharacter();
			// Refreshes the candidates at the cast event, because the list from hasTarget may be
			// out of date.
			findTarget(!character.isFaceToLeft());
			if (mTargetList.Count > 0)
			{
				GameCharacterController chosen = MathUtils.random(mTargetList);
				// The caster gains the victim's HP as it stands before death, and the victim is
				// then killed with the caster passed as killer.
				character.getHealthController().addHpQuantity(chosen.getHealthController().getHp());
                chosen.onDeath(character);
				// Moves the killed target to (10000, 10000), far from the battle area.
				chosen.transform.position = new Vector3(10000,10000);
			}
			
		}
		
		private bool findTarget(bool pRightSide)
		{
			mTargetList.Clear();
			
			GameCharacterController character = getCharacter();
			SkillData skillData = getSkillData ();
			// The search is centred on the caster's collision rect and sized by its maximum normal
			// attack range, not by the skill AoE.
			Vector2 center = character.getCollisionRect().center;
			Vector2 ellipseNormalAttackRange = LogicGeneral.getEllipseRange(character.getAttackController().getAttackData(false).getMaxAttackRange());
			List<GameCharacterController> opponentArmy = character.getOpponentArmy();
			// The arc runs from -90 to 90 degrees, which gives a half-ellipse on the side selected
			// by pRightSide.
			float arc = 90;
			for (int i = opponentArmy.Count, n = 0; n<i; n++)
			{
				GameCharacterController target = opponentArmy[n];
				bool selected = target.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(center,ellipseNormalAttackRange.x,ellipseNormalAttackRange.y, target.getCollisionRect(),-arc,arc,pRightSide);
				if (selected)
				{
					mTargetList.Add(target);		
				}
			}
			return mTargetList.Count > 0;
		}
		
		public override Rect getEffectRange()
		{
			Vector3 characterPosition = getCharacter().transform.position;
			// Returns a zero-size rect at the caster's position.
			return new Rect(characterPosition.x, characterPosition.y, 0, 0);
		}
	}
}
