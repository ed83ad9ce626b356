/*
 * Passive skill that raises damage for consecutive hits on the same target. onReleaseDamage counts
 * repeated hits in mChain and scales the damage to 100 plus mChain times the skill power, in
 * percent. Hitting a different target resets the count to zero. The tracked target is forgotten
 * when it dies.
 */
using Spine;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    internal class A10ChainAttackSkillBehavior : BaseSkillBehavior
    {
        private GameCharacterController mLastTarget;
        private int mChain = 0;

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
            GameCharacterController target = pAttackTactics.target;

            // A first hit or a change of target restarts the chain at 0, which leaves damage
            // unchanged. For example, at power 10, the second hit in a row on one target gets 110
            // percent and the third gets 120 percent.
            if (this.mLastTarget == null || this.mLastTarget != target)
            {
                this.mLastTarget = target;
                this.mChain = 0;
            }
            else
            {
                mChain++;
            }

            if (mChain != 0)
            {
                pDamage = LogicGeneral.calcPercentage(pDamage, (100 + this.mChain * this.getSkillPower()));
            }
        }

        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            GameCharacterController character = pEvent.character;
            // Clearing the reference makes the next hit start a fresh chain, even if it lands on
            // the same object.
            if (character == this.mLastTarget)
            {
                this.mLastTarget = null;
            }
        }
    }
}
