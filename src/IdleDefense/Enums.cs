namespace IdleDefense
{
    public class Enums
    {
        // item slot types (ID.WEAPON, ID.ARMOR, ID.ACCESSORY)
        public enum ItemType
        {
            Attack = ID.WEAPON,
            Armor = ID.ARMOR,
            Accessory = ID.ACCESSORY
        }
    }
}
