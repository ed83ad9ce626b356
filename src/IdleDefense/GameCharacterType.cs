namespace IdleDefense
{
    // The side a character fights on (AttackController compares it with 0 for the heroes' side).
    public enum GameCharacterType
    {
        ALLIES = 0,
        ENEMY = 1
    }
}
