/*
 * Passive skill that changes a critical hit when checkChance also passes, rescaling the released
 * damage to skill power percent of itself; other hits are unchanged. The cast handler is empty and
 * the effect range is empty.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    internal class A13FairyBlessingSkillBehavior : BaseSkillBehavior
    {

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

        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref NetBigInteger pDamage)
        {
            if (pCrit && this.checkChance())
            {
                // For example, power 150 turns 1000 crit damage into 1500, while a power under 100
                // would lower it.
                pDamage = LogicGeneral.calcPercentage(pDamage, this.getSkillPower());
            }
        }
    }
}
