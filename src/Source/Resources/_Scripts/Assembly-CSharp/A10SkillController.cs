/*
 * After skills are equipped, this controller passes its assigned skillFx to
 * A10EvasionSkillBehavior, which plays it on activation.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A10SkillController : BaseSkillController
    {
        public Transform skillFx;

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();

            this.getSkill<A10EvasionSkillBehavior>().setInfo(this.skillFx);
        }
    }
}
