/*
 * Passive skill that mirrors its enabled state onto the owner on every managed update. While the
 * skill is enabled, the owner carries a NO_ATTACKED effect at the skill's power with duration -1;
 * when the skill is disabled, that effect is removed. mBoostEvation holds the last applied state,
 * so the effect is added or removed only when the state changes and not on every frame.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class A10BoostEvationSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Starts false, so the first update that sees the skill enabled adds the effect.
        /// </summary>
        private bool mBoostEvation;

        protected override float onSkillActived()
        {
            return 0f;
        }

        public override Rect getEffectRange()
        {
            Vector3 position = this.getCharacter().transform.position;
            return new Rect(position.x, position.y, 0f, 0f);
        }

        protected override bool hasTarget()
        {
            return true;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        public override void onManagedUpdate(float pSecondsElapsed)
        {
            this.setBoostEvation(this.isEnable());
        }

        private void setBoostEvation(bool value)
        {
            if (this.mBoostEvation != value)
            {
                this.mBoostEvation = value;

                if (this.mBoostEvation)
                {
                    GameCharacterController character = this.getCharacter();
                    // The behaviour itself is the effect source, and the same object is passed to
                    // removeEffect below.
                    character.addEffect(this, EffectLogic.NO_ATTACKED, -1, this.getSkillPower());
                }
                else
                {
                    GameCharacterController character = this.getCharacter();
                    character.removeEffect(this, EffectLogic.NO_ATTACKED);
                }
            }
        }
    }
}
