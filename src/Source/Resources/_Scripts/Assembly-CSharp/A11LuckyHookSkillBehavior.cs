/*
 * Skill with no behaviour of its own: activation returns 0, the cast handler is empty and the
 * effect range is empty. A11PullGoldSkillBehavior uses its checkChance to decide whether a cast
 * drops an item.
 */
using Spine;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class A11LuckyHookSkillBehavior : BaseSkillBehavior
    {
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
    }
}
