/*
 * Active skill that fires a pooled projectile and poisons the area where it lands. On the CAST
 * event it picks a target point: the current enemy if it is within primary-weapon range, otherwise
 * a point at maximum range ahead of the owner. It then fires a bullet from the pool given in
 * setUp. The bullet's hit listener calls onBulletHitGround, which poisons opponents inside the AoE
 * ellipse around the bullet and returns the bullet to the pool. setUp must run before the first
 * cast, as A12SkillController does after equipping.
 */
using UnityEngine;
using Spine;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class A12PoisonSkillBehavior : BaseSkillBehavior
    {
        private ParticleSystem mPoisionFx;
        private Pool<ProjectileBulletController> mBulletPool;

        /// <summary>
        /// Returns this so calls can be chained.
        /// </summary>
        public A12PoisonSkillBehavior setUp(Pool<ProjectileBulletController> pBulletPool, ParticleSystem pPoisionFx)
        {
            this.mBulletPool = pBulletPool;
            this.mPoisionFx = pPoisionFx;
            return this;
        }

        private Vector2 getTargetPosition()
        {
            GameCharacterController character = this.getCharacter();
            Vector3 src = character.transform.position;
            float x = src.x;
            // The default point gets up to 0.2 of random vertical jitter and is pushed by maximum
            // range in the facing direction. For example, facing left at x 3 with range 5 gives x
            // -2.
            float y = src.y + MathUtils.random(-0.2f, 0.2f);
            int sign = character.isFaceToLeft() ? -1 : 1;

            AttackController attackController = character.getAttackController();
            AttackData weapon = attackController.getAttackData(true);
            Vector3 defaultTargetToShoot = new Vector3(x + sign * weapon.getMaxAttackRange(), y, src.z);

            GameCharacterController enemy = attackController.getCurrentEnemy();
            // The enemy's position replaces the jittered default only when the enemy is within
            // range.
            if (enemy != null && attackController.isTargetInAttackRange(weapon, enemy, true))
            {
                defaultTargetToShoot = enemy.transform.position;
            }

            return defaultTargetToShoot;
        }

        protected override bool hasTarget()
        {
            // True whenever any opponent exists, even if none is in range; the bullet then flies
            // to the default point.
            return getCharacter().getOpponentArmy().Count > 0;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = this.getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig(AnimEventTag.CAST, pAnimationName, pEventName))
            {
                Vector2 targetToShoot = this.getTargetPosition();
                // Each obtained bullet gets a fresh hit listener and is fired at a point with no
                // target character, and the point's y is also passed as a separate argument.
                ProjectileBulletAttackController.fireBullet(
                    this.mBulletPool.obtain()
                        .setIgnoreLiveTarget(true)
                        .setOnHitListener((b, t) =>
                        {
                            this.onBulletHitGround(b, t);
                        }),
                    character, targetToShoot, Vector2.zero, targetToShoot.y,
                    (GameCharacterController)null, false, (NetBigInteger)null, true, false, -1f);
            }
        }

        public override Rect getEffectRange()
        {
            // This calls getTargetPosition again, so its random jitter can differ from the point
            // used by the cast.
            Vector2 position = this.getTargetPosition();
            Vector2 aoe = LogicGeneral.getEllipseRange(this.getSkillData().getAoe());
            return new Rect(position.x, position.y, aoe.x, aoe.y);
        }

        private void onBulletHitGround(ProjectileBulletController pBullet, GameCharacterController pHitTarget)
        {
            this.dealPoison(pBullet.transform.position, this.getCharacter().getOpponentArmy());
            // The bullet is freed on every hit callback, after the poison is dealt, whether or not
            // a character was hit.
            this.mBulletPool.free(pBullet);
        }

        private void dealPoison(Vector3 pBulletPosition, List<GameCharacterController> pEnemiesList)
        {
            AttackController atkCtr = this.getCharacter().getAttackController();
            NetBigInteger dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false).damage;
            NetBigInteger poisonDmg = LogicGeneral.calcPercentage(dmg, this.getSkillPower());

            Vector2 aoe = LogicGeneral.getEllipseRange(this.getSkillData().getAoe());
            for (int i = 0, length = pEnemiesList.Count; i < length; ++i)
            {
                GameCharacterController item = pEnemiesList[i];
                // Only opponents that can be targeted and whose collision rect intersects or
                // overlaps the AoE ellipse around the landing point are poisoned.
                if (item.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(pBulletPosition, aoe.x, aoe.y, item.getCollisionRect(), 0f, 360f, true, false))
                {
                    (item.addEffect(this.getCharacter(), EffectLogic.POISON, this) as EffectHp).setInfo(this.getCharacter(), poisonDmg);
                    // The effect shown lasts the skill duration and sits one unit above the
                    // target; the POISON effect itself is built from this behaviour rather than
                    // from a duration argument.
                    var fx = item.showFx(this.mPoisionFx.transform, this.getSkillDuration());
                    fx.transform.localPosition = new Vector3(0f, 1f, 0f);
                }
            }
        }
    }
}
