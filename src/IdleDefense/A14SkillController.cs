/*
 * Builds a projectile pool from fireBallPrefab during init and passes it to the
 * A14HealingSkillBehavior once skills are equipped. init must run before onSkillPostEquip, or
 * setUp receives an unassigned pool.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	class A14SkillController : BaseSkillController
	{
		public ProjectileBulletController fireBallPrefab;
		private Pool<ProjectileBulletController> mBulletPool;

		public override void init(GameManager pGameManager, AnimationController pAnimationController)
		{
			base.init(pGameManager, pAnimationController);
			var poolsManager = pGameManager.getPoolsManager();
			mBulletPool = poolsManager.createProjectileBulletPool(fireBallPrefab, poolsManager.battleView);
		}

		protected override void onSkillPostEquip()
		{
			base.onSkillPostEquip();
			getSkill<A14HealingSkillBehavior>().setUp(mBulletPool);
		}
	}
}
