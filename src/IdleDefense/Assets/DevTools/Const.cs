namespace IdleDefense
{
	// Which heroes LogicGeneral.getRandomCharacter picks from.
	public class Const
	{
		public const int STATUS_ALL = 0;
		public const int STATUS_UNLOCKED = 1;
		public const int STATUS_COLLECTABLE = 2;
		public const int STATUS_TEAM = 3;
	}
}
