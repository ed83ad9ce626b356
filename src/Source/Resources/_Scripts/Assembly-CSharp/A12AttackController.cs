/*
 * Releases hero 12's damage, then runs the poison passives at the point of impact. A melee weapon
 * hits at once and poisons at the target's position. A ranged weapon fires the default bullet,
 * whose hit listener runs the same step at the bullet's position with the character it struck, or
 * null when it only landed. onPoisonHit rolls each passive on its own.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    // Hero 12 shoots poison: its bullets poison the target they hit (passive A12PoisonAttackSkillBehavior)
    // and may leave a poison cloud where they land (passive A12PoisonCloudSkillBehavior).
    public class A12AttackController : ProjectileBulletAttackController
    {
        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            AttackData weapon = pAttackTactics.weapon;
            GameCharacterController target = pAttackTactics.target;
            NetBigInteger damage = pInfo.damage;

            if (weapon.isMelee())
            {
                target.getHit(pInfo);
                // The poison step follows getHit, so a target killed by the hit is not poisoned.
                onPoisonHit(target.transform.position, target, damage);
            }
            else
            {
                // damage is captured here, so the poison is based on this attack's damage when the
                // bullet lands later.
                fireBullet(obtainDefaultBullet().setOnHitListener((bullet, targetHit) =>
                {
                    onPoisonHit(bullet.transform.position, targetHit, damage);
                }), target, false, damage, false, pInfo.crit);
            }
        }

        private void onPoisonHit(Vector3 pPosition, GameCharacterController pTarget, NetBigInteger pDamage)
        {
            // A character without a skill controller gets neither poison nor cloud.
            SkillController skillController = this.getCharacter().getSkillController();
            if (skillController == null)
            {
                return;
            }

            A12PoisonAttackSkillBehavior poisonAttack = skillController.getSkill<A12PoisonAttackSkillBehavior>();
            // canBeTarget is checked again because the hit may have just killed the target.
            if (pTarget != null && pTarget.canBeTarget() && poisonAttack != null && poisonAttack.checkChance())
            {
                float duration = poisonAttack.getSkillDuration();
                // The poison's damage is the skill power taken as a percentage of the hit's
                // damage.
                NetBigInteger poisonDamage = LogicGeneral.calcPercentage(pDamage, poisonAttack.getSkillPower());
                var durationEffect = pTarget.addEffect(this.getCharacter(), EffectLogic.POISON, duration, poisonAttack.getSkillPower());
                (durationEffect as EffectHp).setInfo(this.getCharacter(), poisonDamage);
                pTarget.showPoisonFx(duration);
            }

            A12PoisonCloudSkillBehavior poisonCloud = skillController.getSkill<A12PoisonCloudSkillBehavior>();
            // Rolled even without a target, so a bullet that only lands at the aimed point can
            // still leave a cloud.
            if (poisonCloud != null && poisonCloud.checkChance())
            {
                poisonCloud.dealPoison(pPosition, this.getCharacter().getOpponentArmy(), poisonCloud.getSkillDuration());
            }
        }
    }
}
