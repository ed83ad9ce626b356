/*
 * Default skill activation: puts the character into casting, plays the skill clip once at normal
 * speed with onSkillEvent as its event callback, holds the character for the clip's duration, and
 * returns that duration.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense {
    public abstract class BaseSkillBehavior : SkillBehavior {
        protected BaseSkillBehavior() : base() {
        }

        protected override float onSkillActived()
        {
            GameCharacterController character = getCharacter();
            character.setToCastingSkill();
            AnimationController animationController = getAnimationController();
            string skillAnimation = getSkillAnimation();
            float animationDuration = animationController.getAnimationSecondDuration( skillAnimation );
            character.setSecondsDelayToFinishAnimation(animationDuration);
            animationController.playAnimation( skillAnimation, false, 1, null, 0, onSkillEvent );
            return animationDuration;
        }

        /// <summary>
        /// Subclasses can override to pick another clip; the default is animation config entry 8.
        /// </summary>
        protected virtual string getSkillAnimation() {
            return getAnimationController().getAnimConfig().get(8);
        }
    }
}
