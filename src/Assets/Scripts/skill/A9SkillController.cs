using UnityEngine;
using Spine;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// Tower hurlring Fireball to the top of the screen then many fireball shower their enemies
	/// Like a sun!
	/// </summary>
	public class A9SkillController : BaseSkillController
	{
		public ProjectileBulletController fireBallPrefab;
		public ParticleSystem skillSmokeFx;
		private Pool<ProjectileBulletController> mBulletPool;

		/// <summary>
		/// The bullet pool is created once here. onSkillPostEquip hands it to the behaviour, so
		/// init must come before equip.
		/// </summary>
		public override void init(GameManager pGameManager, AnimationController pAnimationController)
		{
			base.init(pGameManager, pAnimationController);
			PoolsManager pPoolsManager = pGameManager.getPoolsManager();
			mBulletPool = pPoolsManager.createProjectileBulletPool(fireBallPrefab, pPoolsManager.battleView);
		}

		protected override void onSkillPostEquip()
		{
			base.onSkillPostEquip();
			getSkill<A9FireBallSkillBehavior>().setUp(mBulletPool, skillSmokeFx);
		}
	}
}
