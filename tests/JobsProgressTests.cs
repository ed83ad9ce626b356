/*
 * Builds save folders on disk, plays scripted input through the game against them, and checks the
 * shown texts and the numbers written back to the save. player writes a fresh folder holding one
 * doubly JSON-encoded blob under "gD", and saved reads a number back from that same layout. Each
 * test passes a folder from player to StartTests.play along with a command script that starts with
 * Boot. The battle tests also use player and Boot to set up a battle in-process.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // The progress a player makes beyond the battle: hero cards, artifacts, going home, the silo and the offline gold.
    public class JobsProgressTests
    {
        // the beta message, then the loading into the battle
        internal const string Boot = "wait 5\nclick mBtnClose\nwait 15\n";

        // A player's save folder, as the game writes it (one blob of "g0.<group>.<value>" keys; numbers kept as "xor,value"):
        // the intro played and the first two tutorials done, with the given values (in place of those).
        internal static string player(params string[] pValues)
        {
            // A new GUID per call keeps every test's save apart, so runs never read each other's
            // progress.
            string dir = Path.Combine(Path.GetTempPath(), "idle-progress-" + Guid.NewGuid());
            // The folder must exist before WriteAllText below, which does not create it.
            Directory.CreateDirectory(dir);
            // The caller's values come first and GroupBy keeps the first of each key, so they
            // override the defaults: "g0.9.0=0,1,3,4" from the battle tests wins over
            // "g0.9.0=0,1". Each value is the text after the first '='.
            var blob = pValues.Concat(new[] { "g0.2.6=1", "g0.9.0=0,1", "g0.9.1=1,1", "g0.9.2=1,1" })
                .Select(v => v.Split('=')).GroupBy(v => v[0]).ToDictionary(g => g.Key, g => g.First()[1]);
            // The key/value blob is serialized to a JSON string and stored as the string property
            // gD, so it is encoded twice; saved parses it twice to match.
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), JsonSerializer.Serialize(new { gD = JsonSerializer.Serialize(blob) }));
            return dir;
        }

        // a saved number: its two parts xor'ed
        static long saved(string pDir, string pKey)
        {
            // Undoes the outer encoding: gD is a string that holds the inner JSON object.
            string blob = JsonDocument.Parse(File.ReadAllText(Path.Combine(pDir, "PlayerPrefs.json"))).RootElement.GetProperty("gD").GetString();
            // Only the first two comma-separated parts are used, and a value with no comma has no
            // second part.
            long[] parts = JsonDocument.Parse(blob).RootElement.GetProperty(pKey).GetString().Split(',').Select(long.Parse).ToArray();
            // For example, "0,351" gives 0 ^ 351 = 351, so a save written with a zero first part
            // reads back as its plain value.
            return parts[0] ^ parts[1];
        }

        [Fact]
        public void TenCardsOfADailyHeroOfferBoughtWithGemsUnlockTheHeroAndRankItUp()
        {
            // one hero to unlock, so fewer than three offers: each opening of the store offers anew (seed 1: hero 2 the third time)
            string output = StartTests.play(Boot + "click btnStorePanel\nkey Escape\nclick btnStorePanel\nkey Escape\n"
                + "click btnStorePanel\nwait 1\nclick mBtnOffer[0]\nwait 1\nshow PurchaseCharacterPopup(Clone)\n"
                + "click mBtnOption2\nwait 8\nshow PurchaseCharacterPopup(Clone)\nshow currencyHub\n", player("g0.6.1=1000"));
            // The popup text from the first show, taken before either buy option is clicked.
            string offer = StartTests.after(output, "show PurchaseCharacterPopup(Clone)");
            Assert.Contains("mTxtProcessValue: 0/5", offer);
            // With 1000 set in the save, paying this 475 leaves the 525 gems asserted below.
            Assert.Contains("mTxtOption2Price: 475", offer);  // 10 cards, the price rising with each one bought today
            // The second show of the same popup, taken eight seconds after the ten-card purchase.
            string bought = StartTests.after(output, "show PurchaseCharacterPopup(Clone)", 1);
            Assert.Contains("mTxtBarValue: 2", bought);
            Assert.Contains("mTxtProcessValue: 5/7", bought);
            Assert.Contains("mTxtOption1Price: 75", bought);
            Assert.Contains("mTxtGemAmount: 525", StartTests.after(output, "show currencyHub"));
            Assert.Contains("event unlock_hero hero_name=Warrior", output);
            Assert.DoesNotContain("Exception", output);

            // one card: the store's offer shows its next price
            output = StartTests.play(Boot + "click btnStorePanel\nwait 1\nclick mBtnOffer[0]\nwait 1\nclick mBtnOption1\nwait 3\n"
                + "click PurchaseCharacterPopup(Clone)/mBtnClose\nwait 1\nshow mDailyOfferList\n", player("g0.6.1=1000"));
            Assert.Contains("mTxtCost: 30", StartTests.after(output, "show mDailyOfferList"));
        }

        [Fact]
        public void TheMilestoneOfStage45RevealsARareHeroWhoseCardsTheStoreThenOffers()
        {
            // Ids 1 to 8 each get a claimed flag, so only the milestone newly reached can open a
            // popup.
            string[] claimed = Enumerable.Range(1, 8).Select(id => "g0.5.1." + id + ".0=1").ToArray();  // the milestones up to stage 40
            string store = "click btnStorePanel\nwait 1\nshow mDailyOfferList\n";
            Func<string, string[]> offers = pOutput => Regex.Matches(StartTests.after(pOutput, "show mDailyOfferList"), @"mTxtCost: (\d+)").Select(m => m.Groups[1].Value).ToArray();  // the daily offers' prices
            // One less than the next run's value: the store still has a single offer.
            string before = StartTests.play(Boot + store, player(claimed.Append("g0.2.1=0,440").ToArray()));  // stage 44
            Assert.Equal(new[] { "25" }, offers(before));
            // The popup must be closed before the store is opened, or the store's click is not
            // reached.
            string output = StartTests.play(Boot + "show MilestonePopup(Clone)\nclick mBtnClose\nwait 1\n" + store, player(claimed.Append("g0.2.1=0,441").ToArray()));
            string popup = StartTests.after(output, "show MilestonePopup(Clone)");
            Assert.Contains("mTxtStageNumber: 45", popup);
            Assert.DoesNotContain("mTxtRewardAmount", popup);  // one hero
            // The newly revealed hero's cards join the existing offer at 100.
            Assert.Equal(new[] { "25", "100" }, offers(output));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AnArtifactIsBoughtAndRerolledWithRunesAndItsBonusCounts()
        {
            // Buys an artifact, rerolls it, then opens the card and the static attributes to check
            // that the new name and a nonzero bonus show up.
            string output = StartTests.play(Boot + "click btnArtifactsPanel\nwait 1\nclick buttonBuy\nwait 3\nshow PurchaseArtifactPopup(Clone)\n"
                + "click mBtnSubmit\nwait 3\nshow ArtifactScene(Clone)\nclick artifactCardPrefab_0/button[0]\nclick buttonRemake\nwait 3\n"
                + "show RerollArtifactPopup(Clone)\nclick mBtnSelect2\nwait 3\nclick artifactCardPrefab_0/button[0]\nshow artifactInfoBoard\n"
                + "show currencyHubParent\nclick mBtnAttributesStatic\nshow mAttributesStaticPanel(Clone)\n",
                player("g0.2.4=0,1", "g0.6.2=0,1000"));  // gone home once: the artifacts are open
            string bought = Regex.Match(StartTests.after(output, "show PurchaseArtifactPopup(Clone)"), "mTxtName: (.+)").Groups[1].Value;
            string view = StartTests.after(output, "show ArtifactScene(Clone)");
            Assert.Contains("mTxtAttributesTotal: 1/20", view);
            // 1000 runes from the save less the first artifact's 200 price.
            Assert.Contains("currencyText: 800", view);
            Assert.Contains("artifactCardPrefab_1/buyNewHub/costText: 250", view);  // the next one costs more

            string reroll = StartTests.after(output, "show RerollArtifactPopup(Clone)");
            // The reroll popup names the bought artifact as option 1; option 2 is the candidate
            // chosen.
            Assert.Contains("mTxtName1: " + bought, reroll);
            string rerolled = Regex.Match(reroll, "mTxtName2: (.+)").Groups[1].Value;
            Assert.Contains("artifactName: " + rerolled, StartTests.after(output, "show artifactInfoBoard"));
            long runes = long.Parse(Regex.Match(StartTests.after(output, "show currencyHubParent"), @"currencyText: (\d+)").Groups[1].Value);
            // Below the 800 left after the purchase, so the reroll was paid for.
            Assert.InRange(runes, 700, 799);  // the reroll's price: half the artifact's power
            Assert.Matches(@"\+[1-9]\d*%", StartTests.after(output, "show mAttributesStaticPanel(Clone)"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void GoingHomeFromStage40PaysRunesAndStartsAgainFromTheFirstWave()
        {
            // Runes start at 100, so the 251 collected gives the 351 checked below.
            string dir = player("g0.2.1=0,400", "g0.6.2=0,100");
            string output = StartTests.play(Boot + "click btnArtifactsPanel\nwait 1\nclick buttonReset\nshow mResetDetail(Clone)\n"
                + "click mBtnConfirm\nwait 8\nshow\n", dir);
            string detail = StartTests.after(output, "show mResetDetail(Clone)");
            Assert.Contains("Complete 39 stages", detail);
            Assert.Contains("Collect 251", detail);
            Assert.Contains("battle: wave 1,", StartTests.after(output, "show"));
            // Read from the save after the run, so this checks what was written, not only what was
            // shown.
            Assert.Equal(351, saved(dir, "g0.6.2"));  // the runes
            Assert.Equal(1, saved(dir, "g0.2.4"));  // the times gone home
            Assert.Equal(1, saved(dir, "g0.2.1"));  // the wave
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheSiloIsUpgradedOnlyByAVerifiedPurchaseSoItsStoreCardIsRefusedHere()
        {
            // Last seen an hour ago, so the offline-gold popup may also appear at start.
            string dir = player("g0.2.1=0,25", "g0.2.3=0,1", "g0.2.5=0," + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600));
            string output = StartTests.play(Boot + "show mTxtSiloLevel\nclick mBtnUpgradeSilo\nwait 1\nshow mShopItemCardPrefab(Clone)[4]\n"
                + "click mShopItemCardPrefab(Clone)/mCanBuy/mBtnBuy[4]\nwait 2\n", dir);
            Assert.Contains("mTxtSiloLevel: 2", StartTests.after(output, "show mTxtSiloLevel"));
            Assert.Contains("mTxtItemLevel: 2", StartTests.after(output, "show mShopItemCardPrefab(Clone)[4]"));
            // The card's buy is refused, so the value read below is still the 1 that the save set.
            Assert.Contains("[Toast] Not initialized", StartTests.after(output, "click mShopItemCardPrefab(Clone)/mCanBuy/mBtnBuy[4]"));  // no billing here
            Assert.Equal(1, saved(dir, "g0.2.3"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void GoldEarnedWhileAwayIsShownAtTheStartAndCollected()
        {
            // The same wave and hour away as the silo test, without the silo value.
            string output = StartTests.play(Boot + "show OfflineGoldPopup(Clone)\nclick mBtnConfirm\nwait 6\nshow\n",
                player("g0.2.1=0,25", "g0.2.5=0," + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600)));  // an hour away
            // The popup shows the sum in short form, so the exact figure is checked through the
            // battle's gold below.
            Assert.Contains("mTxtGoldValue: 1.5K", StartTests.after(output, "show OfflineGoldPopup(Clone)"));
            long gold = long.Parse(Regex.Match(StartTests.after(output, "show"), @"battle: wave \d+, gold (\d+)").Groups[1].Value);
            // The lower bound is the 1.5K shown; the margin above it allows for gold earned in the
            // six seconds of battle.
            Assert.InRange(gold, 1500, 1600);  // with the bounties of the battle since
            Assert.DoesNotContain("Exception", output);
        }
    }
}
