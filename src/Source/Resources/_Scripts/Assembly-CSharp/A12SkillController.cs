/*
 * Skill controller for A12 that owns the projectile pool for the poison skill. init creates the
 * pool from a12BulletPrefab under the pools manager's battleView. After skills are equipped, the
 * pool and poisonFx are handed to A12PoisonSkillBehavior. init must run before equipping, or setUp
 * receives a null pool.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A12SkillController : BaseSkillController
    {
        public ProjectileBulletController a12BulletPrefab;
        public ParticleSystem poisonFx;
        private ralderix.Pool<ProjectileBulletController> mBulletPool;

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);

            PoolsManager poolsManager = pGameManager.getPoolsManager();
            this.mBulletPool = poolsManager.createProjectileBulletPool(this.a12BulletPrefab, poolsManager.battleView);
        }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();

            this.getSkill<A12PoisonSkillBehavior>().setUp(this.mBulletPool, this.poisonFx);
        }
    }
}
