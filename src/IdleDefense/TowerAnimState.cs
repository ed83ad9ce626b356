namespace IdleDefense
{
	// AnimCfg indexes of the towers' animations: the towers have no attack animation (AnimCfg.ALLIES_TOWER,
	// ENEMY_TOWER); the "dust" event comes in their turn animation (index ANIM_DIE).
	public class TowerAnimState
	{
		public const int MELEE = AnimCfg.ANIM_DIE;
	}
}
