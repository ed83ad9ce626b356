/*
 * Skill that poisons an elliptic area through dealPoison, which takes a bullet position, a list of
 * enemies and a duration; its own activation, update and cast hooks do nothing. Each enemy that
 * can be targeted and whose collision rect meets the AoE ellipse gets a POISON effect for the
 * given duration. That effect deals skill power percent of the owner's biggest-attack damage, and
 * a poison effect is shown for the same time. The effect range is placed at the current enemy, or
 * at the owner when there is no enemy.
 */
using Spine;
using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class A12PoisonCloudSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Casts the owner's attack controller to A12AttackController; an owner with any other
        /// controller makes this cast throw.
        /// </summary>
        private A12AttackController mAttackController
        {
            get { return (A12AttackController)this.getCharacter().getAttackController(); }
        }
        protected override float onSkillActived()
        {
            return 0f;
        }

        public override Rect getEffectRange()
        {
            Vector2 position = this.getTargetPosition();
            Vector2 aoe = LogicGeneral.getEllipseRange(this.getSkillData().getAoe());

            Rect r = new Rect(position.x, position.y, aoe.x, aoe.y);
            return r;
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override void onManagedUpdate(float pSecondsElapsed)
        {
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        private Vector2 getTargetPosition()
        {
            GameCharacterController enemy = this.mAttackController.getCurrentEnemy();
            // With no current enemy, the owner's own position is used.
            return enemy == null ? (Vector2)this.getCharacter().transform.position : (Vector2)enemy.transform.position;
        }

        public void dealPoison(Vector3 pBulletPosition, List<GameCharacterController> pEnemiesList, float pDuration)
        {
            AttackController atkCtr = this.getCharacter().getAttackController();
            // Damage is computed once before the loop, so every poisoned enemy gets the same
            // damage value.
            NetBigInteger dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false).damage;
            NetBigInteger poisonDmg = LogicGeneral.calcPercentage(dmg, this.getSkillPower());

            Vector2 aoe = LogicGeneral.getEllipseRange(this.getSkillData().getAoe());
            for (int i = 0, length = pEnemiesList.Count; i < length; ++i)
            {
                GameCharacterController item = pEnemiesList[i];
                if (item.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(pBulletPosition, aoe.x, aoe.y, item.getCollisionRect(), 0f, 340f, true, true))
                {
                    // The returned effect is given the owner and the precomputed poison damage
                    // through EffectHp.setInfo.
                    var durationEffect = item.addEffect(this.getCharacter(), EffectLogic.POISON, pDuration, this.getSkillPower());
                    (durationEffect as EffectHp).setInfo(this.getCharacter(), poisonDmg);
                    item.showPoisonFx(pDuration);
                }
            }
        }
    }
}
