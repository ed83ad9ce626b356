/*
 * Chance-triggered skill that turns an attack into a head shot. onAttack starts the skill manually
 * when the attack uses the primary weapon, getAttackData(true), and checkChance passes. The HURT
 * event of the skill animation then picks a target, hits it with damage computed from the owner's
 * biggest attack data, calls onBlocked on it if it survived, and shows a HeadShot crit text.
 * findTarget tries the current enemy first, then the first valid member of the opponent army, then
 * the opponent tower, each checked for targetability and weapon range.
 */
using UnityEngine;
using Spine;
using ralderix;

namespace IdleDefense
{
    public class A0HeadShotSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// The same primary weapon is used by onAttack, findTarget and getEffectRange; findTarget
        /// treats a null weapon as no target.
        /// </summary>
        private AttackData getWeapon()
        {
            return this.getCharacter().getAttackController().getAttackData(true);
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = this.getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            // Both the skill animation name and the HURT tag must match, so HURT events from
            // ordinary attack animations don't fire a head shot.
            if (
                pAnimationName == this.getSkillAnimation()
                && animConfig.isConfig(AnimEventTag.HURT, pEventName))
            {
                var weapon = this.getWeapon();
                if (weapon != null)
                {
                    // The target is searched again at the moment of the hit, so a target that left
                    // range since the skill started is not hit.
                    GameCharacterController target = this.findTarget(weapon);
                    if (target != null)
                    {
                        AttackController controller = character.getAttackController();
                        // Damage comes from the biggest attack data rather than from the weapon
                        // that triggered onAttack.
                        NetBigInteger dmg = controller.calcReleaseDamage(controller.getData().getBiggestAttackData(), false, true).damage;
                        target.getHit(new AttackInfo(this.getCharacter(), dmg, false, true));

                        // A target killed by the hit is not passed to onBlocked.
                        if (!target.getCharacterState().isDead())
                        {
                            target.onBlocked(1, true);
                        }

                        target.getGameManager().getPoolsManager().obtainCritText("HeadShot", target.calcDmgTextPosition());
                    }
                }
            }
        }

        protected override bool hasTarget()
        {
            // True only while some target is within range of the primary weapon at this moment.
            return this.findTarget(this.getWeapon()) != null;
        }

        private GameCharacterController findTarget(AttackData pWeapon)
        {
            GameCharacterController character = this.getCharacter();
            AttackController attackController = character.getAttackController();
            AttackData weapon = pWeapon;

            GameCharacterController target = null;
            if (weapon != null)
            {
                // The current enemy wins whenever it passes checkTarget, even if an opponent
                // earlier in the army list is also in range.
                if (this.checkTarget(attackController, attackController.getCurrentEnemy(), weapon))
                {
                    target = attackController.getCurrentEnemy();
                }
                else
                {
                    var oppArmy = character.getOpponentArmy();
                    for (int i = 0, length = oppArmy.Count; i < length; ++i)
                    {
                        var item = oppArmy[i];
                        if (this.checkTarget(attackController, item, weapon))
                        {
                            target = item;
                            break;
                        }
                    }

                    // The tower is tried only when no army member qualifies; it is stored in the
                    // same GameCharacterController variable and goes through the same checks.
                    if (target == null)
                    {
                        TowerController oppTower = character.getOpponentTower();
                        if (this.checkTarget(attackController, oppTower, weapon))
                        {
                            target = oppTower;
                        }
                    }
                }
            }

            return target;
        }

        private bool checkTarget(AttackController pAtkCtr, GameCharacterController pTarget, AttackData pWeapon)
        {
            // A null current enemy or tower fails here before any method is called on it.
            return pTarget != null && pTarget.canBeTarget() && pAtkCtr.isTargetInAttackRange(pWeapon, pTarget, true);
        }

        public override bool onAttack(AttackTactics pAttackTactics)
        {
            var skillData = this.getSkillData();
            // Returns true only when the skill was started here; attacks with any other weapon, or
            // a failed roll, return false.
            if (pAttackTactics.weapon == this.getWeapon() && this.checkChance())
            {
                this.doSkillManual();
                return true;
            }

            return false;
        }

        protected override string getSkillAnimation()
        {
            return this.getAnimationController().getAnimConfig().get(AnimCfg.ANIM_SKILL);
        }

        public override Rect getEffectRange()
        {
            Vector3 position = this.getCharacter().transform.position;
            // Width and height are the ellipse range derived from the primary weapon's maximum
            // attack range.
            Vector2 aoe = LogicGeneral.getEllipseRange(this.getWeapon().getMaxAttackRange());
            return new Rect(position.x, position.y, aoe.x, aoe.y);
        }
    }
}
