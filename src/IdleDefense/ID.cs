/*
 * Integer codes shared across the game, grouped by comment into rarities, buffs, sizes,
 * currencies, reward types, effects, ally and enemy kinds, enemy and item types, chests,
 * power-ups, eggs, quests, achievements, races, store items and big bosses. Groups reuse the same
 * small numbers, so a bare int means nothing without its group. The compiler will not catch a
 * constant from one group passed where another is expected. Most groups start at 0, but several
 * start at 1.
 */
namespace IdleDefense
{
    public class ID
    {
		// RARITY
		public const int RARITY_NORMAL = 0;
		/// <summary>
		/// Rarities run 0 to 2, matching the three COLOR_BAR_RARITY_* strings in CommonConfig and
		/// the three DAILY_OFFER_* cost tiers in GameConstants.
		/// </summary>
		public const int RARITY_RARE = 1;
		public const int RARITY_EPIC = 2;

        // BUFF
        public const int BUFF_UNIT_DMG = 0;
        /// <summary>
        /// Buff codes run 0 to 23 with no gaps, so they can index a 24-element array.
        /// </summary>
        public const int BUFF_BOUNTY = 1;
        public const int BUFF_CRIT_CHANCE = 2;
        public const int BUFF_CRIT_DMG = 3;
        public const int BUFF_UNIT_HP = 4;
        public const int BUFF_ATTACK_SPEED = 5;
        public const int BUFF_BOSS_BOUNTY = 6;
        public const int BUFF_REVIVAL_TIME = 7;
        public const int BUFF_PRESTIGE_REWARD = 8;
        public const int BUFF_SKILL_COOLDOWN = 9;
        public const int BUFF_SKILL_POWER = 10;
        public const int BUFF_OFFLINE_INCOME = 11;
        public const int BUFF_ONLINE_INCOME = 12;
        public const int BUFF_ITEM_DROP_RATE = 13;

        public const int BUFF_ITEM_POWER = 14;

        public const int BUFF_MELEE_DMG = 15;
        public const int BUFF_MELEE_ATK_SPEED = 16;
        public const int BUFF_RANGED_DMG = 17;
        public const int BUFF_RANGED_ATK_SPEED = 18;

        public const int BUFF_HP_REGEN = 19;
        public const int BUFF_HEALING_RECEIVE = 20;

        public const int BUFF_BLOCK = 21;
        public const int BUFF_EVASION = 22;

        /// <summary>
        /// BUFF_LEVEL_UP_COST is the highest buff code, so the next new buff would take 24.
        /// </summary>
        public const int BUFF_LEVEL_UP_COST = 23;

		/// <summary>
		/// Size codes run 0 to 3, SMALL lowest and BIG highest.
		/// </summary>
		public const int SMALL = 0;
		public const int NORMAL = 1;
		public const int MEDIUM = 2;
		public const int BIG = 3;

        // COIN_TYPE
        public const int ID_GOLD = 0;
        /// <summary>
        /// Currency codes run 0 to 3. ID_GOLD is 0 here but REWARD_TYPE_GOLD is 2, so coin and
        /// reward codes cannot be swapped.
        /// </summary>
        public const int ID_GEM = 1;
        public const int ID_RUNE = 2;
		public const int ID_MONEY = 3;

        // REWARD_TYPE
        public const int REWARD_TYPE_GEM = 1;
        /// <summary>
        /// Reward types start at 1, so 0 is not one of them.
        /// </summary>
        public const int REWARD_TYPE_GOLD = 2;
        public const int REWARD_TYPE_ITEM = 3;
        public const int REWARD_TYPE_NORMAL_CARD = 4;
        public const int REWARD_TYPE_RARE_CARD = 5;
        public const int REWARD_TYPE_EPIC_CARD = 6;
		public const int REWARD_TYPE_CARDS = 7; // => random card
		public const int REWARD_TYPE_POWER_UP = 8;
        public const int REWARD_TYPE_RUNE = 9;
        public const int REWARD_TYPE_CHEST = 10;
		public const int REWARD_TYPE_OFFLINE_GOLD = 11;
		public const int REWARD_TYPE_ACTIVE_CARD = 12;
		public const int REWARD_TYPE_FREE_SPIN = 13;
		public const int REWARD_TYPE_POWER_UP_DURATION = 14;
        public const int REWARD_TYPE_X_GOLD_CURRENT_WAVE = 15;
        public const int REWARD_TYPE_UNLOCK_CARD = 16;
        /// <summary>
        /// 17 is the highest reward type.
        /// </summary>
        public const int REWARD_TYPE_UPGRADE_SILO = 17;

		// EFFECT
		public const int EFFECT_BLOCK_DAMAGE = 0;
		/// <summary>
		/// Effect codes run 0 to 9. Several share a name with a buff but not its number, for
		/// example EFFECT_EVASION 6 against BUFF_EVASION 22.
		/// </summary>
		public const int EFFECT_ATTACK_SPEED = 1;
		public const int EFFECT_TRANSFORM = 2;
		public const int EFFECT_HP_REGEN = 3;
		public const int EFFECT_BUFF_DAMAGE = 4;
		public const int EFFECT_MOVE_SPEED = 5;
		public const int EFFECT_EVASION = 6;
		public const int EFFECT_SKILL_POWER = 7;
		public const int EFFECT_CRIT_CHANCE = 8;
		public const int EFFECT_CRIT_DAMAGE = 9;

        //ALLIES

        public const int ID_ALLIES_0 = 0; // Soldier
        /// <summary>
        /// Ally kinds run 0 to 25, grouped in fives by blank lines, with names in the trailing
        /// comments.
        /// </summary>
        public const int ID_ALLIES_1 = 1; // Archer
        public const int ID_ALLIES_2 = 2; // Warrior
        public const int ID_ALLIES_3 = 3; // Barbarian
        public const int ID_ALLIES_4 = 4; // Black knight

        public const int ID_ALLIES_5 = 5; // Swordmaster
        public const int ID_ALLIES_6 = 6; // Hunter
        public const int ID_ALLIES_7 = 7; // Captain
        public const int ID_ALLIES_8 = 8; // Warlord
        public const int ID_ALLIES_9 = 9; // Dragon knight

        public const int ID_ALLIES_10 = 10; // Royal guard
        public const int ID_ALLIES_11 = 11; // Sniper
        public const int ID_ALLIES_12 = 12; // Paladin
        public const int ID_ALLIES_13 = 13; // Berserker
        public const int ID_ALLIES_14 = 14; // Death knight

        public const int ID_ALLIES_15 = 15; // Fencer
        public const int ID_ALLIES_16 = 16; // Ranger
        public const int ID_ALLIES_17 = 17; // Captain
        public const int ID_ALLIES_18 = 18; // Commander
        public const int ID_ALLIES_19 = 19; // Ruby knight

        public const int ID_ALLIES_20 = 20; // Elite gaurd
        public const int ID_ALLIES_21 = 21; // Master archer
        public const int ID_ALLIES_22 = 22; // Priest
        public const int ID_ALLIES_23 = 23; // Army general
        public const int ID_ALLIES_24 = 24; // Emerald knight

        public const int ID_ALLIES_25 = 25; // Light knight

        /// <summary>
        /// 99 lies well outside 0 to 25, so a loop from 0 to 25 does not include it.
        /// </summary>
        public const int ID_ALLIES_99 = 99; // TowerID

        //ENEMY

        public const int ID_ENEMY_0 = 0; // Zombie
        /// <summary>
        /// Enemy kinds run 0 to 30 and overlap the ally numbers, so an id names a unit only
        /// together with its side.
        /// </summary>
        public const int ID_ENEMY_1 = 1; // Skeleton
        public const int ID_ENEMY_2 = 2; // Goblin
        public const int ID_ENEMY_3 = 3; // Undead soldier
        public const int ID_ENEMY_4 = 4; // Orc

        public const int ID_ENEMY_5 = 5; // Orc warrior
        public const int ID_ENEMY_6 = 6; // Mummy
        public const int ID_ENEMY_7 = 7; // Orc archer
        public const int ID_ENEMY_8 = 8; // Cursed zombie
        public const int ID_ENEMY_9 = 9; // Fallen knight

        public const int ID_ENEMY_10 = 10; // Orc captain
        public const int ID_ENEMY_11 = 11; // Fallen son
        public const int ID_ENEMY_12 = 12; // Orc warlord
        public const int ID_ENEMY_13 = 13; // Orc boss
        public const int ID_ENEMY_14 = 14; // Orc demon

        public const int ID_ENEMY_15 = 15; // Viking pirate
        public const int ID_ENEMY_16 = 16; // Pirate gunner
        public const int ID_ENEMY_17 = 17; // Pirate captain
        public const int ID_ENEMY_18 = 18; // Pirate cruiser
        public const int ID_ENEMY_19 = 19; // Pirate lord

        public const int ID_ENEMY_20 = 20; // Viking rider
        public const int ID_ENEMY_21 = 21; // Pirate spear thrower
        public const int ID_ENEMY_22 = 22; // Pirate swordsman
        public const int ID_ENEMY_23 = 23; // Pirate crossbow
        public const int ID_ENEMY_24 = 24; // Pirate captain boss
        
		public const int ID_ENEMY_25 = 25; // Gob_rider
		public const int ID_ENEMY_26 = 26; // OrcWitch
		public const int ID_ENEMY_27 = 27; // Gob_warrior
		public const int ID_ENEMY_28 = 28; // Gob_archer
		public const int ID_ENEMY_29 = 29; // Gob_captain
		public const int ID_ENEMY_30 = 30; // Gob_warlord

		// ENEMY_TYPE
		public const int MINION = 0;
		/// <summary>
		/// Enemy tiers 0 to 2 match the order of the MINION, MINI_BOSS and BOSS item drop rates in
		/// GameConstants.
		/// </summary>
		public const int MINI_BOSS = 1;
		public const int BOSS = 2;

        // ITEM_TYPE
        public const int WEAPON = 0;
        /// <summary>
        /// Item types run 0 to 2, and WEAPON shares 0 with MINION, RARITY_NORMAL and others.
        /// </summary>
        public const int ARMOR = 1;
        public const int ACCESSORY = 2;

        /// <summary>
        /// Chest ids 0 to 2 follow the wooden, silver, golden order of the CommonConfig names and
        /// GameConstants costs.
        /// </summary>
        public const int ID_CHEST_0 = 0; // Wooden chest
        public const int ID_CHEST_1 = 1; // Silver chest
        public const int ID_CHEST_2 = 2; // Golden chest

        /// <summary>
        /// There are four power-up families, 0 to 3. The per-level ids below start at 4, so they
        /// never equal these family codes.
        /// </summary>
        public const int TYPE_POWER_UP_SPEED = 0;
        public const int TYPE_POWER_UP_AUTO_SKILL = 1;
        public const int TYPE_POWER_UP_BONUS_DMG = 2;
        public const int TYPE_POWER_UP_OFFLINE_GOLD = 3;

        /// <summary>
        /// Speed, auto skill and bonus damage each take three consecutive ids. Offline gold takes
        /// four, ending at 16.
        /// </summary>
        public const int ID_POWER_UP_SPEED_1 = 4;
        public const int ID_POWER_UP_SPEED_2 = 5;
        public const int ID_POWER_UP_SPEED_3 = 6;

        public const int ID_POWER_UP_AUTO_SKILL_1 = 7;
        public const int ID_POWER_UP_AUTO_SKILL_2 = 8;
        public const int ID_POWER_UP_AUTO_SKILL_3 = 9;

        public const int ID_POWER_UP_BONUS_DMG_1 = 10;
        public const int ID_POWER_UP_BONUS_DMG_2 = 11;
        public const int ID_POWER_UP_BONUS_DMG_3 = 12;

        public const int ID_POWER_UP_OFFLINE_GOLD_1 = 13;
        public const int ID_POWER_UP_OFFLINE_GOLD_2 = 14;
        public const int ID_POWER_UP_OFFLINE_GOLD_3 = 15;
		public const int ID_POWER_UP_OFFLINE_GOLD_4 = 16;

        /// <summary>
        /// Egg rewards run 1 to 9. In each power-up pair the _2 variant has the lower number, the
        /// reverse of the ID_POWER_UP_* order.
        /// </summary>
        public const int EGG_POWER_UP_BONUS_DMG_2 = 1;
        public const int EGG_POWER_UP_BONUS_DMG_1 = 2;
        public const int EGG_POWER_UP_SPEED_2 = 3;
        public const int EGG_POWER_UP_SPEED_1 = 4;
        public const int EGG_EQUIPMENT_PACK = 5;
        public const int EGG_GOLD_CHEST = 6;
        public const int EGG_GOLD_BAG = 7;
        public const int EGG_GEM_EXTRA = 8;
        public const int EGG_GEM = 9;
        

        //Daily Quest
        public const int ID_DAILY_Q_UPGRADE_CARDS = 1;
        /// <summary>
        /// Daily quest ids run 1 to 6, with ID_DAILY_Q_COMPLETE_ALL last.
        /// </summary>
        public const int ID_DAILY_Q_GO_HOME = 2;
        public const int ID_DAILY_Q_BEAT_STAGES = 3;
        public const int ID_DAILY_Q_KILL_BOSSES = 4;
        public const int ID_DAILY_Q_FREE_CHESTS = 5;
        public const int ID_DAILY_Q_COMPLETE_ALL = 6;

        //Achievement
        public const int ID_ACHI_REACH_CARD_LVL = 1;
        /// <summary>
        /// Achievement ids run 1 to 17 with no gaps.
        /// </summary>
        public const int ID_ACHI_REACH_CARD_RANK = 2;
        public const int ID_ACHI_UNLOCK_TOTAL_CARDS = 3;
        public const int ID_ACHI_REACH_STAGE = 4;
        public const int ID_ACHI_KILL_ENEMIES = 5;
        public const int ID_ACHI_TAP_CHICKEN_TIMES = 6;
        public const int ID_ACHI_RESET_TIMES = 7;
        public const int ID_ACHI_GET_ITEMS = 8;
        public const int ID_ACHI_UPGRADE_COMMON_HEROES = 9;
        public const int ID_ACHI_UPGRADE_RARE_HEROES = 10;
        public const int ID_ACHI_UPGRADE_EPIC_HEROES = 11;
        public const int ID_ACHI_COLLECT_GOLD = 12;
        public const int ID_ACHI_KILL_BOSSES = 13;
        public const int ID_ACHI_USE_CASINO_TIMES = 14;
        public const int ID_ACHI_GET_ARTIFACTS = 15;
        public const int ID_ACHI_USE_SKILL_TIMES = 16;
        public const int ID_ACHI_USE_POWER_UP_TIMES = 17;

        /// <summary>
        /// These three kind codes, 1 to 3, overlap the first daily quest and achievement ids.
        /// </summary>
        public const int QUEST = 1;
        public const int MILESTONE = 2;
        public const int ACHIEVEMENT = 3;

		// RACE
		public const int ID_RACE_ORC = 1;
		/// <summary>
		/// Race ids start at 1, unlike most groups here.
		/// </summary>
		public const int ID_RACE_DEMON = 2;
		public const int ID_RACE_SEA_MONSTER = 3;
		public const int ID_RACE_UNDEAD = 4;
		public const int ID_RACE_BANDIT = 5;

		// Store item id
		public const int ID_SHOP_ITEM_GEM_1 = 0;
		/// <summary>
		/// Store item ids run 0 to 4: the four gem items take 0 to 3 and ID_SHOP_ITEM_SILO takes 4.
		/// </summary>
		public const int ID_SHOP_ITEM_GEM_2 = 1;
		public const int ID_SHOP_ITEM_GEM_3 = 2;
		public const int ID_SHOP_ITEM_GEM_4 = 3;
        public const int ID_SHOP_ITEM_SILO = 4;

        // Big Boss Stage
        public const int ID_BIG_BOSS_1 = 0;
    }
}
