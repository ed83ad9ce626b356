/*
 * Attack controller for A9 that may burn the target after the base damage release. If the owner
 * has A9BurningAttackSkillBehavior and its chance roll passes, the target gets a POISON effect for
 * the skill duration. That effect deals skill power percent of this hit's damage, and burn effects
 * are shown for the same time.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class A9AttackController : BaseAttackController
    {
        private A9BurningAttackSkillBehavior mBurningAttackSkill;

        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            base.releaseDamage(pInfo, pAttackTactics);

            // The skill is looked up once and cached; while it is missing, the lookup repeats on
            // every release.
            if (mBurningAttackSkill == null)
            {
                mBurningAttackSkill = this.getCharacter().getSkillController().getSkill<A9BurningAttackSkillBehavior>();
            }

            if (mBurningAttackSkill != null && mBurningAttackSkill.checkChance())
            {
                // Burn damage is based on this hit's damage; for example, 300 at power 20 gives
                // 60.
                NetBigInteger damage = pInfo.damage;
                NetBigInteger burnDamage = LogicGeneral.calcPercentage(damage, mBurningAttackSkill.getSkillPower());

                GameCharacterController opponent = pAttackTactics.target;
                float duration = mBurningAttackSkill.getSkillDuration();
                var durationEffect = opponent.addEffect(this.getCharacter(), EffectLogic.POISON, duration, mBurningAttackSkill.getSkillPower());
                (durationEffect as EffectHp).setInfo(this.getCharacter(), burnDamage);
                opponent.showBurnFx(duration);
            }
        }
    }
}
