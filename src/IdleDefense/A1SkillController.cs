/*
 * init creates an allied pool of A1Rabbit characters from the a1Rabbit info. After equip, the pool
 * is passed with the transform of a1RabbitSkillFx to the A1SummonRabbitSkillBehavior. Because the
 * pool only exists after init, init must run before equipping.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class A1SkillController : BaseSkillController
	{
		public GameCharacterInfo a1Rabbit;
		public ParticleSystem a1RabbitSkillFx;
		Pool<GameCharacterController> mRabbitPool;
		Pool<Transform>				  mSkillFxPool;

	 	public override void init(GameManager pGameManager, AnimationController pAnimationController)
	 	{
	 		base.init(pGameManager, pAnimationController);

	 		var poolsManager = pGameManager.getPoolsManager();
			mRabbitPool = poolsManager.createCharacterPool<A1Rabbit>(a1Rabbit, GameCharacterType.ALLIES, null, null, null);
		}

		protected override void onSkillPostEquip()
		{
			base.onSkillPostEquip();
			getSkill<A1SummonRabbitSkillBehavior>().setUp(mRabbitPool, a1RabbitSkillFx.transform);
		}
	}
}
