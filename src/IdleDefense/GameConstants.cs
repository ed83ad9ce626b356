/*
 * Tuning numbers for economy, combat, waves, rewards and screen layout. They are const fields, so
 * each use gets the value baked in at compile time.
 */
using UnityEngine;

namespace IdleDefense
{
	public class GameConstants
	{
		public const int UNIT_COST_COEFFIENCE = 182;
		public const int ALLIES_GROWTH_RATE = 150;
		public const int ENEMY_GROWTH_RATE = 130;
		public const int LEVELS_PER_MILESTONE = 10;
		public const int MILESTONE_COST_MODIFIER = 2;
		public const float MILESTONE_BONUS = 2.5f;
        public const int STAGE_PER_ENEMY_MILESTONE = 20;
        public const int ENEMY_MILESTONE_BONUS = 3;
		public const int ENEMY_WAVE_STEP = 10;
		public const int MAX_EQUIP_ALLIES_TYPE = 5;
		public const int MAX_ALLIES_SLOT = 1;

		public const float ELLIPSE_FACTOR = 0.5f;
		/// <summary>
		/// 1920 by 1440 is the design base named in GameResolutionManager's summary. Its width
		/// divided by 100 equals the 19.2 used there and as the default tileWidth in
		/// BackgroundLayerController.
		/// </summary>
		public const float SCREEN_DESIGN_WIDTH = 1920;
		public const float SCREEN_DESIGN_HEIGHT = 1440;

		public const int ALLIES_SPAWN_RECEIPT = 1;

		public const int RUNE_EXPONENTIAL_MILESTONE = 5000;
		public const float RUNE_EXPONENTIAL_COEFF = 1.5f;

		public const int TOWER_BASE_HP = 150;
		public const int TOWER_HP_PER_LEVEL = 125;

		public const int ENEMY_TOWER_BASE_HP = 125;
		public const int ENEMY_TOWER_HP_PER_LEVEL = 80;

		public const float BULLET_SPEED = 21f;
		public const float GRAVITY = 30f;

		/// <summary>
		/// Chest costs rise from wooden 100 to silver 250 to golden 1000, the order of ID_CHEST_0
		/// to ID_CHEST_2.
		/// </summary>
		public const int CHEST_GOLDEN_COST = 1000;
		public const int CHEST_SILVER_COST = 250;
		public const int CHEST_WOODEN_COST = 100;

		public const int BASE_RANK_COST = 5;
		public const float RANK_COST_COEFFIENCE = 1.25f;
		public const float RANK_BONUS_COEFFIENCE = 1.5f;

		public const int CHEST_FREE_COOLDOWN = 8;

		/// <summary>
		/// Each daily offer rarity pairs a base cost with a bonus: 25/5, 100/10 and 200/25.
		/// </summary>
		public const int DAILY_OFFER_NORMAL_COST = 25;
		public const int DAILY_OFFER_NORMAL_COST_BONUS = 5;
		public const int DAILY_OFFER_RARE_COST = 100;
		public const int DAILY_OFFER_RARE_COST_BONUS = 10;
		public const int DAILY_OFFER_EPIC_COST = 200;
		public const int DAILY_OFFER_EPIC_COST_BONUS = 25;

		public const float OFFLINE_INCOME_FACTOR = 0.75f;

		/// <summary>
		/// Both wave counts are 300, so WAVE_PER_WORLD and WAVE_PER_ENEMY_MILESTONE coincide.
		/// </summary>
		public const int WAVE_PER_WORLD = 300;
        public const int WAVE_PER_ENEMY_MILESTONE = 300;

		/// <summary>
		/// These follow the order of the three enemy tiers MINION, MINI_BOSS and BOSS in ID.
		/// Minions get 0, so only the two boss tiers carry a nonzero rate.
		/// </summary>
		public const int MINION_ITEM_DROP_RATE = 0;
		public const int MINI_BOSS_ITEM_DROP_RATE = 15;
		public const int BOSS_ITEM_DROP_RATE = 30;

		public const int ROULETTE_FREE_COOLDOWN = 24;

		public const int COURIER_COOLDOWN_FIRST = 60;
		public const int COURIER_COOLDOWN = 120;

		public const int MIN_RESETABLE_WAVE = 399;
		public const int SPEED_UP_REWARD_PER_RESET = 1;

		public const int STARTING_CRIT_CHANCE = 5;

        public const int MAX_SILO_LEVEL = 2;

		public const int STAGE_TO_UNLOCK_STORE = 30;
		public const int SPIN_COST = 60;

		public const int MAXIMUM_ATTACK_SPEED_BUFF = 300;

		public const int MIN_STAGE_TO_SHOW_CHECKIN = 20;
	}
}
