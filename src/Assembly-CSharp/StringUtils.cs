namespace ralderix {
	// The reward kinds of the data (the ids of IdleDefense.ID.REWARD_TYPE_*); the last three have no reward in this game.
	public static class StringUtils {
		public const int REWARD_TYPE_GEM = 1;
		public const int REWARD_TYPE_GOLD = 2;
		public const int REWARD_TYPE_ITEM = 3;
		public const int REWARD_TYPE_POWERUP = 8;
		public const int REWARD_TYPE_RUNE = 9;
		public const int REWARD_TYPE_BLOODSTONE = 18;
		public const int REWARD_TYPE_ALLSTATES = 19;
		public const int REWARD_TYPE_PREMIUM_CURRENCY = 20;
	}
}
