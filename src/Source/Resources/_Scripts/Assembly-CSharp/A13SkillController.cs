/*
 * Skill controller for A13 that creates a pool of A13TinkerBell characters of type ALLIES from
 * a13TinkerBell during init. After skills are equipped, it hands the pool to
 * A13SpawnTinkerBellSkillBehavior. init must run before equipping so that setUp receives a created
 * pool.
 */
using UnityEngine;

namespace IdleDefense 
{
    public class A13SkillController : BaseSkillController
    {
        public GameCharacterInfo a13TinkerBell;

        private ralderix.Pool<GameCharacterController> mTinkerBellPool;

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);

            PoolsManager poolsManager = pGameManager.getPoolsManager();
            this.mTinkerBellPool = poolsManager.createCharacterPool<A13TinkerBell>(this.a13TinkerBell, GameCharacterType.ALLIES, null, null);
        }

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();

            this.getSkill<A13SpawnTinkerBellSkillBehavior>().setUp(this.mTinkerBellPool);
        }
    }
}
