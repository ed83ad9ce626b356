using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // Heroes go into the team as a player puts them there: a card of the heroes panel dragged onto a team slot (the host's drag).
    public class DragTests
    {
        static long gold(string pShown) { return long.Parse(Regex.Match(pShown, @"battle: wave \d+, gold (\d+)").Groups[1].Value); }

        [Fact]
        public void TheFirstNewHeroIsDraggedIntoTheTeamThroughTheEquipTutorialAndTheBattleGoesOn()
        {
            // a new game past the first two tutorials; a gift code's 50 gems; the store opened until its offer is hero 2 (seed 1: the
            // third time) and a card of it bought; then tutorial 2: the heroes panel, the new card tapped and dragged onto the empty
            // team slot that the tutorial shows, the panel closed
            const string Team = "wait 5\nclick mBtnClose\nwait 30\npress skillButton[0]\nrelease skillButton[0]\nwait 2\ntap message\n"
                + "wait 60\npress upgradeButton[0]\nrelease upgradeButton[0]\nwait 5\n"
                + "click btnSettingPanel\nclick mBtnGiftCode\ntype mFieldCode SEMIHEROES\nclick mBtnConfimCode\nwait 1\nkey Escape\n"
                + "click btnStorePanel\nkey Escape\nclick btnStorePanel\nkey Escape\nclick btnStorePanel\nwait 1\nclick mBtnOffer[0]\nwait 1\n"
                + "click mBtnOption1\nwait 3\nclick PurchaseCharacterPopup(Clone)/mBtnClose\nclick StorePanel(Clone)/mBtnClose\nwait 3\n"
                + "show TutorialScene\nclick btnCharactersPanel\nwait 3\nclick Card_Warrior/button\nwait 1\n"
                + "drag Card_Warrior equipSlotPrefab_2/slot\n";
            string output = StartTests.play(Team + "click buttonClose\nwait 3\nshow\nwait 5\nshow\n");

            Assert.Contains("event unlock_hero hero_name=Warrior", output);
            Assert.Contains("message: Open the heroes panel.", StartTests.after(output, "show TutorialScene"));
            Assert.Contains("event pass_tutorial tutorial_id=2", output);
            string shown = StartTests.after(output, "show"), later = StartTests.after(output, "show", 1);
            Assert.Contains("AlliesSlot(Clone)/hp: 140", shown);  // the Warrior (140 HP) has a place in the battle's team
            Assert.DoesNotContain("TutorialScene", shown);
            Assert.True(gold(later) > gold(shown), shown + later);  // time runs again
            Assert.DoesNotContain("Exception", output);

            // the panel's frame closes it as its header does: the team is kept
            output = StartTests.play(Team + "click btnCloseFrame\nwait 3\nshow\n");
            Assert.Contains("AlliesSlot(Clone)/hp: 140", StartTests.after(output, "show"));
        }
    }
}
