using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IdleDefense;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JobsRewardsTests
    {
        // the beta message, the intro, the first two tutorials (the first hero's skill; a level bought with the first gold)
        const string Tutorials = "wait 5\nclick mBtnClose\nwait 30\npress skillButton[0]\nrelease skillButton[0]\nwait 2\ntap message\nwait 60\n"
            + "press upgradeButton[0]\nrelease upgradeButton[0]\n";
        // a next start: the beta message
        const string Restart = "wait 5\nclick mBtnClose\n";
        // the beta message and the intro of a player whose tutorials are behind him
        const string Start = Restart + "wait 20\n";

        // a player's save as the game leaves it: every tutorial passed, then pChange
        static string player(Action<GameData> pChange)
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "idle-rewards-" + Guid.NewGuid());
            GameData data = GameDataTests.startGame();
            for (int id = TutGroup.TUT_ACTIVE_SKILL; id <= TutGroup.TUT_FREE_CHEST; id++) data.getTutGroup().setTutCompleted(id);
            pChange(data);
            data.save();
            return Application.persistentDataPath;
        }

        // the save that a run left
        static GameData saved(string pDir)
        {
            Application.persistentDataPath = pDir + "-elsewhere";
            PlayerPrefs.HasKey("");
            Application.persistentDataPath = pDir;
            return GameDataTests.startGame();
        }

        static long gold(string pShown) { return long.Parse(Regex.Match(pShown, @"mTxGoldtAmount: (\d+)").Groups[1].Value); }

        [Fact]
        public void TheItemTutorialStopsTheBattleUntilSkippedAndNeverComesBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "idle-rewards-" + Guid.NewGuid());
            string output = StartTests.play(Tutorials + "wait 300\nshow TutorialScene\nshow currencyHub\nwait 5\nshow currencyHub\nclick btnSkipTutorial\nwait 20\n"
                + "show TutorialScene\n", dir);
            Assert.Contains("message: Your hero found an item!", StartTests.after(output, "show TutorialScene"));
            Assert.Equal(StartTests.after(output, "show currencyHub").Split('\n')[1], StartTests.after(output, "show currencyHub", 1).Split('\n')[1]);  // no gold: time stands
            Assert.DoesNotContain("message:", StartTests.after(output, "show TutorialScene", 1));

            output = StartTests.play(Restart + "wait 30\nshow TutorialScene\n", dir);
            Assert.DoesNotContain("message:", StartTests.after(output, "show TutorialScene"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheCasinoSpinsFreeOnceThenForSixtyGemsAndKeepsWhatTheWheelGives()
        {
            string dir = player(data => data.getCurrencyGroup().addGem(ralderix.NetBigInteger.create(100)));
            string output = StartTests.play(Start + "click btnCasino\nwait 1\nshow CasinoPanel(Clone)\nclick mBtnSpin\nwait 8\nshow CasinoPanel(Clone)\n"
                + "click mBtnSpin\nwait 8\nshow currencyHub\n", dir);
            Assert.DoesNotContain("no active button", output);
            Assert.Contains("mTxtSpin: FREE NOW", StartTests.after(output, "show CasinoPanel(Clone)"));
            Assert.Matches("mTxtFreeSpinCountdown: Free in: 07:59:5\\d", StartTests.after(output, "show CasinoPanel(Clone)", 1));
            Assert.Contains("mTxtGemAmount: 40", StartTests.after(output, "show currencyHub"));
            // the wheel's two stops (seed 1): a speed-up power-up, then a wooden chest, both kept in stock
            GameData data = saved(dir);
            Assert.Equal(1, data.getPowerUpGroup().getPowerUpById(4).getQuantityInStock());
            Assert.Equal(1, data.getRewardGroup().getChestQuantity((int)ChestVariantsData.ChestType.WOODEN));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ATapOnTheCourierChickenOffersItsEggWhoseGiftComesWhenItBreaks()
        {
            string output = StartTests.play(Tutorials + "wait 60\ntap mCourier(Clone)\nwait 1\nshow CourierPopup(Clone)\nclick mBtnConfirm\nwait 2\nshow\n");
            // no ad is ready: an egg without a video (seed 1: a 15 minutes speed-up, used as the egg breaks)
            Assert.Contains("CourierPopup(Clone)/mTxtMessage: Watch a short video and earn this FREE gift", StartTests.after(output, "show CourierPopup(Clone)"));
            Assert.Matches("mTxtCoutdown: 00:14:5\\d", StartTests.after(output, "show"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AMilestoneReachedAndADailyQuestDoneInBattleGiveTheirGemsOnce()
        {
            string dir = player(data =>
            {
                data.getGamePlayGroup().setCurrentWave(41);  // stage 5: the first milestone
                data.getPlayTrackingGroup().setDailyTimer(20 * 3600);  // a day under way
                data.getObjectiveGroup().addDailyQuestCount(1, 9);  // "Upgrade heroes 10 times": 9 done
                data.getCurrencyGroup().addGold(ralderix.NetBigInteger.create(15));  // a level
            });
            string output = StartTests.play(Start + "show MilestonePopup(Clone)\nclick mBtnClose\nwait 6\nshow currencyHub\n"
                + "press upgradeButton[0]\nrelease upgradeButton[0]\nclick btnObjectivePanel\nwait 1\nshow progressRootObj\n"
                + "click mBtnClaim[0]\nwait 2\nshow ObjectivePanel(Clone)\nshow currencyHub\nclick mBtnClaim[0]\nwait 2\nshow currencyHub\n", dir);
            // the milestone's popup, whose gems drop as it closes
            Assert.Contains("MilestonePopup(Clone)/mTxtStageNumber: 5", StartTests.after(output, "show MilestonePopup(Clone)"));
            Assert.Contains("mTxtGemAmount: 10", StartTests.after(output, "show currencyHub"));
            Assert.Contains("progressRootObj/mProcessBar/mTxtProgress: 10/10", StartTests.after(output, "show progressRootObj"));
            Assert.Contains("mTxtGemAmount: 20", StartTests.after(output, "show currencyHub", 1));
            Assert.Contains("progressRootObj(Clone)/mProcessBar/mTxtProgress: 1/5", StartTests.after(output, "show ObjectivePanel(Clone)"));  // "Complete 5 daily quests"
            // claimed once; the next row's quest is not done: no gems for it
            Assert.Contains("mTxtGemAmount: 20", StartTests.after(output, "show currencyHub", 2));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AfterTheFirstHomeTheDailyGiftOpensByItselfAndIsClaimedOnceADay()
        {
            string dir = player(data => data.getGamePlayGroup().prestige());
            string output = StartTests.play(Start + "show DailyRewardPanel(Clone)\nshow currencyHub\nclick mBtnClaimAnyWhere\nshow currencyHub\nclick mBtnClose\nwait 1\nshow\n", dir);
            Assert.Contains("DailyRewardPanel(Clone)/mClaimCardShow/txtDay: DAY1", StartTests.after(output, "show DailyRewardPanel(Clone)"));
            Assert.Contains("DailyRewardPanel(Clone)/mClaimCardShow/txtAmount: x15", StartTests.after(output, "show DailyRewardPanel(Clone)"));
            // day 1: a quarter of an hour of offline gold, at once
            long gold0 = gold(StartTests.after(output, "show currencyHub")), gold1 = gold(StartTests.after(output, "show currencyHub", 1));
            Assert.True(gold1 - gold0 > 100, gold0 + " -> " + gold1);
            Assert.DoesNotContain("DailyRewardPanel", StartTests.after(output, "show"));

            // the same day again: nothing more to claim
            output = StartTests.play(Start + "show\n", dir);
            Assert.DoesNotContain("DailyRewardPanel", StartTests.after(output, "show"));
            Assert.DoesNotContain("Exception", output);
        }
    }
}
