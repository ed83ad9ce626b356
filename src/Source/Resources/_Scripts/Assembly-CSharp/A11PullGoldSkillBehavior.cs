/*
 * On the CAST event of the owner's animation, the skill either drops one item or takes gold from a
 * target. It drops an item when the owner also has A11LuckyHookSkillBehavior and that skill's
 * chance roll passes. Otherwise, skill power percent of the target's bounty is added to the
 * player's gold, shown as a text above the target, and gold coins are spawned at the target.
 * findTarget prefers the current enemy if it is targetable and within primary-weapon range, then
 * the first such member of the opponent army; hasTarget uses the same search.
 */
using UnityEngine;
using Spine;
using ralderix;

namespace IdleDefense
{
    public class A11PullGoldSkillBehavior : BaseSkillBehavior
    {
        private AttackData getWeapon()
        {
            return this.getCharacter().getAttackController().getAttackData(true);
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = this.getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig(AnimEventTag.CAST, pAnimationName, pEventName))
            {
                // if lucky hook triggered, drop item
                A11LuckyHookSkillBehavior luckyHook = character.getSkillController().getSkill<A11LuckyHookSkillBehavior>();
                // A successful lucky hook roll replaces the gold pull, so a cast never does both.
                if (luckyHook != null && luckyHook.checkChance())
                {
                    // drop item
                    LogicGeneral.dropItems(1);
                }
                else
                {
                    this.pickGold(this.getSkillData());
                }
            }
        }

        protected override bool hasTarget()
        {
            return this.findTarget() != null;
        }

        private void pickGold(SkillData pData)
        {
            // The target is searched again at cast time, so it may differ from the one hasTarget
            // found; if none remains, the cast gives nothing.
            GameCharacterController target = this.findTarget();

            if (target != null)
            {
                var bounty = target.getData().getBounty();
                // For example, a bounty of 200 at power 25 gives 50 gold.
                var gold = LogicGeneral.calcPercentage(bounty, this.getSkillPower());
                // The amount is formatted with formatUnit to 3 and shown one touch-rect height
                // above the target.
                target.getGameManager().getPoolsManager().obtainGoldText(LogicGeneral.formatUnit(gold.ToString(), 3), target.transform.position + new Vector3(0f, target.getTouchRect().height));
                GameData.getInstance().getCurrencyGroup().addGold(gold);

                // The gold was already added above; this only requests 10 coins at the target,
                // passing the bottom of its visible rect.
                this.getCharacter().getGameManager().getPoolsManager().obtainGoldForA11(10, target.transform.position, target.getVisibleRect().yMin);
            }
        }

        public override Rect getEffectRange()
        {
            Vector3 position = this.getCharacter().transform.position;
            Vector2 aoe = LogicGeneral.getEllipseRange(this.getWeapon().getMaxAttackRange());
            return new Rect(position.x, position.y, aoe.x, aoe.y);
        }

        private GameCharacterController findTarget()
        {
            GameCharacterController character = this.getCharacter();
            AttackController attackController = character.getAttackController();
            AttackData weapon = this.getWeapon();
            GameCharacterController currentEnemy = attackController.getCurrentEnemy();
            if (checkTarget(currentEnemy, weapon, attackController))
            {
                return currentEnemy;
            }

            var oppArmy = character.getOpponentArmy();
            for (int i = 0, length = oppArmy.Count; i < length; ++i)
            {
                var item = oppArmy[i];
                // The current enemy is skipped here because it already failed the check above.
                if (item != currentEnemy && checkTarget(item, weapon, attackController))
                {
                    return item;
                }
            }

            return null;
        }

        private bool checkTarget(GameCharacterController pTarget, AttackData pWeapon, AttackController pAtkCtr)
        {
            return pTarget != null && pTarget.canBeTarget() && pAtkCtr.isTargetInAttackRange(pWeapon, pTarget, true);
        }
    }
}
