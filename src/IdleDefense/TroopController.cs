/*
 * Troop character controller that listens for HpUpgradeEvent between onItemObtain and onItemFree.
 * While listening, it resets its health when an event names its own data.
 */
namespace IdleDefense
{
    public class TroopController : GameCharacterController
    {
		public override void onItemObtain()
		{
			base.onItemObtain();
			ralderix.RGame.getInstance().getEventDispatcher().addListener<HpUpgradeEvent>(onHpNotifyUpgrade);
		}

		public override void onItemFree()
		{
			base.onItemFree();
			ralderix.RGame.getInstance().getEventDispatcher().removeListener<HpUpgradeEvent>(onHpNotifyUpgrade);
		}

		// no extra effects
		protected override void onCharacterGetDeath(GameCharacterController pKiller)
		{
		}

		protected void onHpNotifyUpgrade(HpUpgradeEvent pEvent)
		{
			// Events for dead troops or for other data are ignored.
			if(!getCharacterState().isDead() && pEvent.character == getData())
			{
				getHealthController().resetData(getData().getHp(), pEvent.additionHp);
			}
		}
    }
}
