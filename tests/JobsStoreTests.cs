using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Host;
using IdleDefense;
using ralderix;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    // The store (chests, power-ups, equipment packs, in-app purchases) and the rewarded video ads, as a player plays them: in the
    // host's own process, or in this one where the test's own call sets the store's or the ads' stand-in.
    public class JobsStoreTests : IDisposable
    {
        const string Tutorials = "wait 5\nclick mBtnClose\nwait 30\npress skillButton[0]\nrelease skillButton[0]\nwait 2\ntap message\nwait 60\n"
            + "press upgradeButton[0]\nrelease upgradeButton[0]\nwait 5\n";

        // A player's battle in this process, past the first two tutorials (or from the given save, through the given commands). The
        // world of an earlier test in this process ends first.
        static string start(string pDataDir = null, string pCommands = Tutorials)
        {
            end();
            Application.persistentDataPath = pDataDir ?? Path.Combine(Path.GetTempPath(), "idle-store-" + Guid.NewGuid());
            EngineLoop.RegisterScene("GamePrototype", Scenes.BuildGame);
            Scenes.BuildBoot();
            return run(pCommands);
        }

        // The world in this process ends, as a closed app's does; a next start runs at normal speed, as in a new process.
        static void end()
        {
            EngineLoop.Quit();
            Time.timeScale = 1f;
        }

        public void Dispose() { end(); }

        static string run(string pCommands)
        {
            StringWriter output = new StringWriter();
            Program.Play(new StringReader(pCommands), output);
            return output.ToString();
        }

        static long gems() { return long.Parse(GameData.getInstance().getCurrencyGroup().getCurrentGem()); }

        // A player's save after the first two tutorials, with gems and, if asked, the free chest due (as after the free-chest tutorial).
        static string player(int pGems, bool pFreeChest)
        {
            string dir = Path.Combine(Path.GetTempPath(), "idle-store-" + Guid.NewGuid());
            StartTests.play(Tutorials, dir);
            string file = Path.Combine(dir, "PlayerPrefs.json");
            JsonObject prefs = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            JsonObject save = JsonNode.Parse((string)prefs["gD"]).AsObject();
            save["g0.6.1"] = pGems.ToString();  // CurrencyGroup: the gems
            if (pFreeChest) save["g0.4.9"] = "0";  // RewardGroup: the free chest's timer, ended
            prefs["gD"] = save.ToJsonString();
            File.WriteAllText(file, prefs.ToJsonString());
            return dir;
        }

        const string Back = "wait 5\nclick mBtnClose\nwait 10\nclick btnStorePanel\nwait 1\n";

        // Opens the chest of that card and takes every reward out of it.
        static string openChest(int pCard)
        {
            string open = "click mBuyChestCardPrefab(Clone)/mBtnBuy[" + pCard + "]\nwait 1\nclick ChestDetailPopup(Clone)/buttonBuy\nwait 3\nshow ChestRewardPopup(Clone)\n";
            for (int i = 0; i < 6; i++) open += "click mBtnGetReward\nwait 3\n";
            return open;
        }

        [Fact]
        public void TheFreeWoodenChestOpensAndRestartsItsTimerWhileASilverChestCostsGems()
        {
            string output = StartTests.play(Back + "show mChestList\n" + openChest(0) + openChest(1) + "show mChestList\nshow currencyHub\nshow ChestRewardPopup(Clone)\n",
                player(1000, true));
            string[] shows = output.Split("\n> show ");

            Assert.Contains("mTxtChestStatus: Free Now", shows[1]);
            Assert.Contains("mTxtRewardName: ", shows[2]);  // a hero's cards, the first reward out of the wooden chest
            Assert.Matches(@"mTxtChestStatus: 07:5\d:\d\d", shows[4]);  // the next free chest in 8 hours
            Assert.Contains("mTxtGemAmount: 750", shows[5]);  // the wooden one free, the silver one for 250
            Assert.StartsWith("ChestRewardPopup(Clone)\nno active object", shows[6]);  // all taken
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ABoughtSpeedUpCountsDownOnTheBattlefield()
        {
            string output = StartTests.play(Back + "click mBuyPowerUpCardPrefab(Clone)/mBtnBuy[0]\nwait 1\nclick StorePanel(Clone)/mBtnClose\nwait 3\nshow\n",
                player(100, false));

            Assert.Contains("mTxtGemAmount: 80", output);  // 15 minutes for 20 gems
            Assert.True(Regex.IsMatch(output, @"mTxtCoutdown: 00:14:\d\d"), output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AnEquipmentPackBoughtWithGemsGivesItsItems()
        {
            string output = StartTests.play(Back + "show mEquipmentPackList\nclick mBuyEquipmentPackPrefab(Clone)/mBtnBuy\nwait 2\nshow\n", player(100, false));

            Assert.Contains("mTxtName: Equipment pack\n", output);
            Assert.Contains("mTxtGemAmount: 50", output);
            Assert.DoesNotContain("StorePanel(Clone)/", output.Substring(output.LastIndexOf("> show")));  // the store closes on the items
            Assert.Contains("Your hero found an item!", output);  // the first item's tutorial
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AGemPackClickedInTheStoreGivesNothingWithoutBillingOrWithAnUnverifiedReceipt()
        {
            // a phone with no billing service: the card keeps the data's price, the click is refused
            const string Buy = "click mShopItemCardPrefab(Clone)/mCanBuy/mBtnBuy[0]";
            string output = StartTests.play(Back + "show mShopItemCardPrefab(Clone)[0]\n" + Buy + "\nwait 1\nshow currencyHub\n", player(100, false));
            Assert.Contains("mTxtPrice: 0.99$", StartTests.after(output, "show mShopItemCardPrefab(Clone)[0]"));
            Assert.Contains("[Toast] Not initialized", StartTests.after(output, Buy));
            Assert.Contains("mTxtGemAmount: 100", StartTests.after(output, "show currencyHub"));

            // the test's own store pays, with a receipt that no key of the game's signed
            TextWriter console = Console.Out;
            StringWriter heard = new StringWriter();
            UnityPurchasing.StandInPaid = true;
            try
            {
                start();
                long gemsBefore = gems();
                Console.SetOut(heard);
                run("click btnStorePanel\nwait 1\n" + Buy + "\nwait 1\n");
                Assert.Equal(gemsBefore, gems());
            }
            finally
            {
                Console.SetOut(console);
                UnityPurchasing.StandInPaid = false;
            }
            Assert.Contains("[Toast] Verification server error.", heard.ToString());
        }

        [Fact]
        public void TheOfflineGoldIsDoubledOnlyByAWatchedVideo()
        {
            string shown = start(JobsProgressTests.player("g0.2.1=0,25", "g0.2.5=0," + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600)),
                JobsProgressTests.Boot + "show OfflineGoldPopup(Clone)\n");  // back after an hour away
            Assert.True(shown.Contains("mTxtGoldValue: 1.5K"), shown);
            long earned = long.Parse(Fill.Value(Program.Find("OfflineGoldPopup(Clone)").GetComponent<OfflineGoldPopup>(), "mOfflineGold").ToString());
            CollectOfflineGoldEvent collected = null;
            RGame.getInstance().getEventDispatcher().addListener<CollectOfflineGoldEvent>(e => collected = e);

            string output = run("click mBtnX2ByAd\nwait 1\n");  // no ad ready: nothing
            Assert.Null(collected);
            Advertisement.StandInReady = true;
            try { output += run("click mBtnX2ByAd\nwait 1\n"); }
            finally { Advertisement.StandInReady = false; }

            Assert.True(collected.bonusWithAds);
            Assert.Equal((2 * earned).ToString(), collected.offlineGold.ToString());
            Assert.Null(Program.Find("OfflineGoldPopup(Clone)"));
            Assert.Equal(1f, Time.timeScale);  // the game, paused for the video, goes on
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheOfflineGoldIsStillCollectedWhenThePopupIsClosedAfterAVideoThatWasNotShown()
        {
            string output = StartTests.play(JobsProgressTests.Boot + "click mBtnX2ByAd\nwait 1\nkey Escape\nwait 6\nshow\n",  // no ad ready
                JobsProgressTests.player("g0.2.1=0,25", "g0.2.5=0," + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600)));
            long gold = long.Parse(Regex.Match(StartTests.after(output, "show"), @"battle: wave \d+, gold (\d+)").Groups[1].Value);
            Assert.InRange(gold, 1500, 1600);
        }
    }
}
