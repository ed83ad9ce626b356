/*
 * Maps fixed integer slots to animation, event and bone names for a character type. BASE_CONFIG is
 * the default, and the tower configs leave unused slots null. get returns null for any index
 * outside the array, so ANIM_NONE always resolves to null.
 */
namespace IdleDefense
{

	public class AnimCfg
	{
		public const int ANIM_NONE = -1;
		public const int ANIM_ATTACK_MELEE = 0;
		public const int ANIM_ATTACK_RANGE = 1;
		public const int ANIM_DIE = 2;
		public const int ANIM_GET_HIT = 3;
		public const int ANIM_IDLE = 4;
		public const int ANIM_RUN = 5;
		public const int EVENT_ATTACK = 6;
		public const int TRIGGER_BONE = 7;
		public const int ANIM_SKILL = 8;

		public static AnimCfg BASE_CONFIG = new AnimCfg("attackMelee", "attackRange", "die", "getHit", "idle", "run", "attack", "Gpoint", "skill");
		public static AnimCfg ALLIES_TOWER = new AnimCfg(null, null, "1turn2", "getHit1", "idle1", null, null, null, null);
		public static AnimCfg ENEMY_TOWER= new AnimCfg(null, null, "2turn1", "getHit2", "idle2", null, null, null, null);
		private string[] mConfigs;

		public AnimCfg(params string[] pConfigs)
		{
			mConfigs = pConfigs;
		}
		public string get(int pConfigIndex)
		{
			if(pConfigIndex >= 0 && pConfigIndex < mConfigs.Length)
			{
				return mConfigs[pConfigIndex];
			}
			return null;
		}

		/// <summary>
		/// True only when the slot's name is non-null and equals every value given. For example,
		/// BASE_CONFIG.isConfig(ANIM_SKILL, "skill", "skill") is true, and with no values any
		/// non-null slot passes.
		/// </summary>
		public bool isConfig(int pConfigIndex, params string[] pValues)
		{
			bool success = true;
			string k = get(pConfigIndex);
			if (k != null)
			{
				for(int i = 0; i < pValues.Length; i++)
				{
					if(k != pValues[i])
					{
						return false;
					}
				}
			}
			else
			{
				return false;
			}
			return success;
		}
	}
}
