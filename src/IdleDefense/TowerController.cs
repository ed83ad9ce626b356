/*
 * Adapts the shared character controller to the two towers. onCreate clones the effects under
 * fxLayer and ties the melee "dust" event to the explosion. setCharacterType picks the allied or
 * enemy animation config, facing and looping effect. Hits report health to an optional listener,
 * and death swaps the idle animation and effects.
 */
using UnityEngine;

namespace IdleDefense
{
    public class TowerController : GameCharacterController
    {
		public ParticleSystem alliesTowerFx;
		public ParticleSystem enemyTowerFx;
		public ParticleSystem explosionFx;
		public Transform fxLayer;
		public Transform waterSplash;
		private System.Action<float, bool> mOnHpChanged;
		public TowerController setHpUpdateListener(System.Action<float, bool> pOnHpChanged)
		{
			mOnHpChanged = pOnHpChanged;
			return this;
		}
		public override GameCharacterController setCharacterType(GameCharacterType pCharacterType)
		{
			GameCharacterController lController = base.setCharacterType(pCharacterType);
			bool lIsAlliesTower = getCharacterType() == GameCharacterType.ALLIES;
			getAnimationController().setAnimCfg(lIsAlliesTower ? AnimCfg.ALLIES_TOWER : AnimCfg.ENEMY_TOWER);
			// Allied towers face 1 and enemy towers -1. Only the effect for this side is shown and
			// played.
			setInitDirection(lIsAlliesTower ? 1 : -1);
			ralderix.UIHelper.setVisible(alliesTowerFx, lIsAlliesTower);
			ralderix.UIHelper.setVisible(enemyTowerFx, !lIsAlliesTower);
			if (lIsAlliesTower)
			{
				alliesTowerFx.Play();
			}
			else
			{
				enemyTowerFx.Play();
			}
			return lController;
		}
		protected override void onCharacterGetDeath(GameCharacterController pKiller)
		{
			bool lIsAlliesTower = getCharacterType() == GameCharacterType.ALLIES;
			// A dead allied tower switches to "idle2" and an enemy one to "idle1". The visible
			// effect flips to the other side's.
			getAnimationController().addAnimation(lIsAlliesTower ? "idle2" : "idle1", true);
			ralderix.UIHelper.setVisible(alliesTowerFx, !lIsAlliesTower);
			ralderix.UIHelper.setVisible(enemyTowerFx, lIsAlliesTower);
			if (!lIsAlliesTower)
			{
				OneTimeFxController lFx = getGameManager().getPoolsManager().obtainHitFx(waterSplash);

				// Subtracting (0, -3, 0) places the splash 3 units above the tower, one z order
				// above it.
				lFx.show(transform.position - new Vector3(0, -3f, 0f), getCurrentZOrder() + 1);
			}

		}
		public override void getHit(AttackInfo pInfo)
		{
			base.getHit(pInfo);
			if(mOnHpChanged != null)
			{
				// base.getHit runs first so state and hp already include this hit. The listener
				// gets 0 once the tower is dead, otherwise the hp percentage.
				mOnHpChanged(getCharacterState().getCurrentState() == GameCharacterState.DEAD ? 0f : getHealthController().getHpPercentage(), true);
			}
		}
		/// <summary>
		/// Left empty, so the base blinkRed behaviour does not run for towers.
		/// </summary>
		protected override void blinkRed()
		{
		}
		public override Vector3 calcDmgTextPosition()
		{
			return transform.position + new Vector3(0f, getTouchRect().height * 0.5f, 0f);
		}

        public override GameCharacterController onCreate(GameManager pGameManager, GameCharacterInfo pCharacterInfo)
        {
            GameCharacterController lController = base.onCreate(pGameManager, pCharacterInfo);

			// Each effect field is replaced by its instance parented to fxLayer, so later calls
			// act on these copies.
			alliesTowerFx = ralderix.UIHelper.instantiate(alliesTowerFx, fxLayer, false);
			alliesTowerFx.transform.localPosition = new Vector3(0f, 3.76f);

			enemyTowerFx = ralderix.UIHelper.instantiate(enemyTowerFx, fxLayer, false);
			enemyTowerFx.transform.localPosition = new Vector3(-0.92f, 1.48f);
			
			explosionFx = ralderix.UIHelper.instantiate(explosionFx, fxLayer, false);
			explosionFx.transform.localPosition = new Vector3(0f, 0f);
			// The sorting order is one above the tower's computed z order, so the explosion draws
			// over it.
			explosionFx.GetComponent<Renderer>().sortingOrder = ZOrderController.calcZOrder(transform) + 1;

			getAnimationController().addAnimationEvent((pAnimationName, pEventName) =>
			{
				var lAnimCfg = getAnimationController().getAnimConfig();
				if(lAnimCfg.isConfig(TowerAnimState.MELEE, pAnimationName) && pEventName == "dust")
				{
					ralderix.UIHelper.setVisible(explosionFx, true);
					// Rewinding to time 0 before Play starts the explosion from its beginning on
					// each melee dust event.
					explosionFx.time = 0f;
					explosionFx.Play();
				}
			});
            return lController;
        }
    }
}
