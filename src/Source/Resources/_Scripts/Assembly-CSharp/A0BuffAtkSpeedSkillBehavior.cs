/*
 * Skill behaviour that buffs the owner's side when the owner's animation fires its CAST event.
 * Each ally that can be targeted, except A1Rabbit instances, gets an attack-speed effect and a
 * damage effect for the skill duration, plus a passive buff effect and the effect set through
 * setInfo. hasTarget always returns true. The reported effect range is a 1000 by 1000 rect at the
 * character's position.
 */
using Spine;
using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class A0BuffAtkSpeedSkillBehavior : BaseSkillBehavior
    {
        private Transform mSkillFx;

        /// <summary>
        /// Call this before the first cast, because buffAttackSpeedForTargets passes mSkillFx to
        /// showFx for every buffed ally.
        /// </summary>
        public void setInfo(Transform pSkillFx)
        {
            this.mSkillFx = pSkillFx;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = this.getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            // Only the event configured as CAST triggers the buff; other events from the same
            // animation are ignored.
            if (animConfig.isConfig(AnimEventTag.CAST, pAnimationName, pEventName))
            {
                this.buffAttackSpeedForTargets(character.getMySideArmy());
            }
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            Vector3 position = this.getCharacter().transform.position;
            return new Rect(position.x, position.y, 1000f, 1000f);
        }

        private void buffAttackSpeedForTargets(List<GameCharacterController> pTargetList)
        {
            for (int i = 0, length = pTargetList.Count; i < length; ++i)
            {
                var target = pTargetList[i];
                // Allies that can't be targeted and A1Rabbit instances are skipped entirely, so
                // they get neither effect nor any effect display.
                if (target.canBeTarget() && !(target is A1Rabbit))
                {
                    // Attack speed uses a fixed power of 50, while the damage buff uses the skill
                    // power; both last getSkillDuration and name this character as source.
                    target.addEffect(this.getCharacter(), EffectLogic.ATTACK_SPEED, this.getSkillDuration(), 50);
                    target.addEffect(this.getCharacter(), EffectLogic.BUFF_DAMAGE, this.getSkillDuration(), this.getSkillPower());
                    target.showPassiveBuffFx("ult");
                    var fx = target.showFx(this.mSkillFx, this.getSkillDuration());
                    // Lifts the shown effect half a unit above the ally's origin.
                    fx.transform.localPosition = new Vector3(0, 0.5f, 0);
                }
            }
        }
    }
}
