/*
 * When checkChance passes, calcDmgForKiller returns skill power percent of the owner's
 * biggest-attack damage; otherwise it returns null, which callers must handle. The cast handler is
 * empty and the effect range is empty.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    internal class A13FairyRevengeSkillBehavior : BaseSkillBehavior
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

        public NetBigInteger calcDmgForKiller()
        {
            if (this.checkChance())
            {
                AttackController atkCtr = this.getCharacter().getAttackController();
                NetBigInteger dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false).damage;
                return LogicGeneral.calcPercentage(dmg, this.getSkillPower());
            }
            // Null means the chance roll failed, not that the damage is zero.
            return null;
        }
    }
}
