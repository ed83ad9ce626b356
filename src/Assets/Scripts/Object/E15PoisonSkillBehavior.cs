/*
 * Implements an auto-cast poison cone. At the attack4 cast event, dealSkill plays a directional
 * effect and starts a coroutine on the character; after 0.5 s the coroutine searches the cone,
 * deals direct damage and may add a poison effect to each survivor. setInfo must supply both
 * effect transforms before casting. The shared mTargetList is refilled by every findTarget call.
 */
using UnityEngine;
using System.Collections;
using ralderix;
using Spine.Unity;
using System.Collections.Generic;
namespace IdleDefense
{
	public class E15PoisonSkillBehavior : BaseSkillBehavior
	{
		private List<GameCharacterController> mTargetList;
		
		private Transform mSkillFxLeft;
		private Transform mSkillFxRight;
		
		public E15PoisonSkillBehavior() :
			base()
		{
			mTargetList = new List<GameCharacterController>();
		}
		
		/// <summary>
		/// Returns this so the caller can chain calls after configuring the left and right effect
		/// transforms.
		/// </summary>
		public E15PoisonSkillBehavior setInfo(Transform pSkillFxLeft, Transform pSkillFxRight)
		{
			mSkillFxLeft = pSkillFxLeft;
			mSkillFxRight = pSkillFxRight;
			return this;
		}
		#region implemented abstract members of BaseSkillBehavior		
		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			GameCharacterController character = getCharacter();
			AnimCfg animCfg =  character.getAnimationController().getAnimConfig();
			if (animCfg.isConfig((int)AnimationState.attack4, pAnimationName, pEventName))
			{
				dealSkill();
			}
		}
		
		protected override bool hasTarget ()
		{
			if (getCharacter().getOpponentArmy ().Count > 0)
			{
				// Checks the left-side cone first and the right-side cone only if the left is
				// empty.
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
			Vector3 characterPosition = getCharacter().transform.position;
			return new Rect(characterPosition.x, characterPosition.y, 0, 0);
			
		}
		
		private void dealSkill(){
			GameCharacterController character = getCharacter();
			// forward is true when the caster faces left. It selects the left effect and a 150
			// degree rotation; otherwise the right effect and -30 degrees, which are 180 degrees
			// apart.
			bool forward = character.isFaceToLeft();
			OneTimeFxController hitFx = character.getGameManager().getPoolsManager().obtainHitFx(forward  ? mSkillFxLeft : mSkillFxRight);
			hitFx.transform.localRotation = Quaternion.Euler(0,0, forward ? 150 : -30);
			hitFx.show(character.getAnimationController().getAttackTriggerPoint(character), character.getCurrentZOrder()+1);
			// The coroutine runs on the character's MonoBehaviour, so Unity stops it if that
			// object is deactivated or destroyed before the delay ends.
			character.StartCoroutine(dealSkillEffect());
		}
		
		private IEnumerator dealSkillEffect()
		{
			// Targets and facing are read after the wait, so opponents that enter or leave the
			// cone during the delay are counted at that later moment.
			yield return new WaitForSeconds(0.5f);
			GameCharacterController character = getCharacter();
			SkillData skillData = getSkillData ();
			findTarget(!character.isFaceToLeft());
			int c = mTargetList.Count;
			if (c > 0)
			{
				AttackController attackController = character.getAttackController();
				NetBigInteger damage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false).damage;
				
				NetBigInteger finalDamage = LogicGeneral.calcPercentage (damage, getSkillPower());
				// Poison damage is the same base damage scaled by the skill's effect damage
				// percentage instead of its skill power.
				NetBigInteger poisonDamage = LogicGeneral.calcPercentage (damage, skillData.getEffectDamage());
				AttackInfo info = new AttackInfo(character,
				                                 finalDamage,
				                                 false,
				                                 true);
				
				
				
				for (int i = 0; i < c; i++)
				{
					GameCharacterController target = mTargetList[i];
					target.getHit(info);
					// Poison is applied only to survivors, and only when checkChance succeeds for
					// that target.
					if (!target.getCharacterState().isDead() && checkChance())
					{
						float poisonDuration = skillData.getDuration();
						// The effect is requested with id 3 and cast to EffectHp, and it lasts the
						// skill duration.
						EffectHp effect = target.addEffect(getCharacter(), 3, poisonDuration, 0) as EffectHp;
						effect.setInfo(character, poisonDamage, false);
						target.showPoisonFx(poisonDuration);
					}
				}
			}
		}
		
		
		private bool findTarget(bool pForward)
		{
			mTargetList.Clear();
			// Shifts the cone origin 2 units toward the searched side before testing.
			float delta = 2f;
			if (!pForward)
			{
				delta = -delta;
			}
			
			GameCharacterController character = getCharacter();
			SkillData skillData = getSkillData ();
			Vector3 sourcePosition = character.transform.position + new Vector3(delta,0,0);
			Vector2 ellipseEffectRange = LogicGeneral.getEllipseRange(skillData.getAoe());
			List<GameCharacterController> opponentArmy = character.getOpponentArmy();
			// The skill arc is split evenly around the axis. Example: an arc of 60 gives -30 to 30
			// degrees.
			float arc = skillData.getArc()*0.5f;
			for (int i = opponentArmy.Count, n = 0; n<i; n++)
			{
				GameCharacterController target = opponentArmy[n];
				bool selected = target.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(sourcePosition, ellipseEffectRange.x, ellipseEffectRange.y, target.getCollisionRect(),-arc,arc,pForward);
				
				if (selected)
				{
					mTargetList.Add(target);		
				}
			}
			return mTargetList.Count > 0;
		}
	}
}
