/*
 * After skills are equipped, this controller passes its assigned skillFx to
 * A0BuffAtkSpeedSkillBehavior for its buff casts.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A0SkillController : BaseSkillController
    {
        public Transform skillFx;

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();

            this.getSkill<A0BuffAtkSpeedSkillBehavior>().setInfo(this.skillFx);
        }
    }
}
