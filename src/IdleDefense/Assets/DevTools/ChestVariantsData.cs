/*
 * Maps the three chest kinds to their chest ids in ID.
 */
namespace IdleDefense
{
	public class ChestVariantsData
	{
		public enum ChestType
		{
			WOODEN = ID.ID_CHEST_0,
			SILVER = ID.ID_CHEST_1,
			GOLDEN = ID.ID_CHEST_2
		}
	}
}
