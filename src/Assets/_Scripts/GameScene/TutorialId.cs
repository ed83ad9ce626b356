namespace IdleDefense
{
    // Ids of the tutorials that TutorialManager builds (2 TutEquipHero, 3 TutRecieveItem: the heroes button;
    // 5 TutGoHome, 6 TutAfterGoHome: the artifacts button; 7 TutPowerUp, 8 TutFreeChest: the store, then the casino).
    public enum TutorialId
    {
        Start_Recruitment_Tut = 2,
        Start_Recruitment_Tut2 = 3,
        Start_Armory = 5,
        Start_Armory2 = 6,
        Start_Spin_1 = 7,
        Start_Spin_2 = 8
    }
}
