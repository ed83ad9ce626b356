/*
 * On activation, gives the owner a NO_ATTACKED effect at power 100 for the skill duration and an
 * ATTACK_DEALT_HIT effect built from this behaviour. It also shows a skill text above the owner
 * and plays the effect set through setInfo for the same duration. The cast handler is empty, and
 * activation returns 0.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class A10EvasionSkillBehavior : BaseSkillBehavior
    {
        private Transform mSkillFx;

        public void setInfo(Transform pSkillFx)
        {
            this.mSkillFx = pSkillFx;
        }

        protected override float onSkillActived()
        {
            GameCharacterController character = this.getCharacter();
            character.addEffect(character, EffectLogic.NO_ATTACKED, this.getSkillDuration(), 100);
            character.addEffect(character, EffectLogic.ATTACK_DEALT_HIT, this);
            // The text is placed one touch-rect height above the character's position.
            character.getGameManager().getPoolsManager().obtainGoldText("skill", character.transform.position + new Vector3(0f, character.getTouchRect().height, 0f));
            // mSkillFx must already be set through setInfo, which A10SkillController does after
            // equipping.
            character.showFx(this.mSkillFx, this.getSkillDuration());
            return 0f;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            Vector3 position = this.getCharacter().transform.position;
            return new Rect(position.x, position.y, 0f, 0f);
        }
    }
}
