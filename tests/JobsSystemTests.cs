/*
 * Checks the game's system features from start to end: the settings and music, the boss music,
 * gift codes, restarts, the daily-reward notification, the back key, sign-in and analytics events,
 * the like request and the crash report. Most tests drive the host program in its own process
 * through StartTests.play with scripted commands and read what it prints. A restart is a second
 * play on the same folder from newPlayer, begun with Restart instead of Tutorials, so the save
 * left by the first run carries over. StartTests.after picks the printed text of the nth run of a
 * command, and that is how each assertion finds its step. The crash test and the like-request
 * setup run the game in this process instead, so they set Application.persistentDataPath
 * themselves.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using IdleDefense;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JobsSystemTests
    {
        // the beta message, the intro, the first two tutorials (the first hero's skill; a level bought with the first gold)
        const string Tutorials = "wait 5\nclick mBtnClose\nwait 30\npress skillButton[0]\nrelease skillButton[0]\nwait 2\ntap message\nwait 60\n"
            + "press upgradeButton[0]\nrelease upgradeButton[0]\nwait 30\n";
        // a next start: the beta message again, the intro skipped by a tap
        const string Restart = "wait 5\nclick mBtnClose\nwait 1\ntap\nwait 2\n";

        /// <summary>
        /// Each call names a folder that has not been used before, so a play on it starts as a new
        /// player; passing the same folder to a second play is what makes that play a restart.
        /// </summary>
        static string newPlayer() { return Path.Combine(Path.GetTempPath(), "idle-system-" + Guid.NewGuid()); }

        [Fact]
        public void TheSettingsMuteTheMusicAndStopTheDailyNotificationAndAreKeptAfterARestart()
        {
            string dir = newPlayer();
            // past the first boss (wave 10): the battle's own music plays
            string output = StartTests.play(Tutorials + "wait 80\nshow GameInit\nclick btnSettingPanel\nshow GameInit\nclick mBtnCredit\nclick mBtnBack\n"
                + "click mBtnBack\nclick mBtnFeedback\nclick mToggleMusic/mButton\nclick mToggleNotification/mButton\nshow GameInit\naway\n", dir);
            // Indexes 0, 1 and 2 pick the three plain show GameInit outputs in script order:
            // before the settings panel opens, while it is open, and after the music toggle was
            // clicked.
            Assert.Contains("GameInit/Music_0: plays background_music, volume 1.00", StartTests.after(output, "show GameInit"));
            Assert.Contains("GameInit/Music_0: plays background_music, volume 0.50", StartTests.after(output, "show GameInit", 1));  // a panel is open
            Assert.Contains("GameInit/Music_0: plays background_music, muted", StartTests.after(output, "show GameInit", 2));
            Assert.DoesNotContain("[LocalNotification] #", output);
            // Indexes 0 and 1 are the two mBtnBack clicks in a row; the script then clicks
            // mBtnFeedback on the options panel without having gone back.
            Assert.DoesNotContain("no active button", StartTests.after(output, "click mBtnBack"));  // from the credits back to the options,
            Assert.Contains("no active button mBtnBack", StartTests.after(output, "click mBtnBack", 1));  // which have no way back
            Assert.Contains("OpenURL: mailto:support@game-server.example?", StartTests.after(output, "click mBtnFeedback"));

            // The same folder is played again: the muted music saved by the first run shows as no
            // background_music line at all, and toggling the music again brings it back at full
            // volume once the panel is closed and 20 seconds pass.
            output = StartTests.play(Restart + "show GameInit\nclick btnSettingPanel\nclick mToggleMusic/mButton\nkey Escape\nwait 20\nshow GameInit\n", dir);
            Assert.DoesNotContain("background_music", StartTests.after(output, "show GameInit"));
            Assert.Contains("GameInit/Music_0: plays background_music, volume 1.00", StartTests.after(output, "show GameInit", 1));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ABossBringsItsOwnMusicAndTheBattleMusicComesBackAfterIt()
        {
            // Twenty-five snapshots taken ten seconds apart cover 250 seconds of battle after the
            // tutorials, and the test expects a boss wave within them.
            string output = StartTests.play(Tutorials + string.Concat(Enumerable.Repeat("wait 10\nshow GameInit\n", 25)));
            string[] heard = Enumerable.Range(0, 25).Select(i => StartTests.after(output, "show GameInit", i)).ToArray();
            // boss is the first snapshot with the boss track at full volume. Skip(boss) still
            // includes that snapshot, so the swap back may be seen in it or in any later one.
            int boss = Array.FindIndex(heard, h => h.Contains("Music_1: plays boss_music, volume 1.00"));
            Assert.True(boss >= 0, output);
            Assert.Contains("Music_0: plays background_music, muted", heard[boss]);
            Assert.Contains(heard.Skip(boss), h => h.Contains("Music_0: plays background_music, volume 1.00") && h.Contains("Music_1: plays boss_music, muted"));
        }

        [Fact]
        public void AGiftCodeIsRedeemedThroughTheServerForItsRewardAndRefusedAfterARestart()
        {
            string dir = newPlayer();
            // Both plays run the same script, so the only difference between them is the save that
            // the first play leaves.
            const string Code = "click btnSettingPanel\nclick mBtnGiftCode\ntype mFieldCode SEMIHEROES\nclick mBtnConfimCode\nwait 1\n";
            string output = StartTests.play(Tutorials + Code + "show RewardPopup(Clone)\nshow currencyHub\n", dir);
            Assert.Contains("RewardPopup(Clone)/mTxtRewardAmount: 50", StartTests.after(output, "show RewardPopup(Clone)"));
            Assert.Contains("mTxtGemAmount: 50", StartTests.after(output, "show currencyHub"));

            // Gems still at 50 after the second redeem show that the refusal gave nothing.
            output = StartTests.play(Restart + Code + "show mTxtCodeMessage\nshow currencyHub\n", dir);
            Assert.Contains("mTxtCodeMessage: Code is not available", StartTests.after(output, "show mTxtCodeMessage"));
            Assert.Contains("mTxtGemAmount: 50", StartTests.after(output, "show currencyHub"));
        }

        [Fact]
        public void TheProgressComesBackAfterARestart()
        {
            string dir = newPlayer();
            // The gift code adds 50 gems before the battle line is read, so the restart can check
            // the gems and the wave together.
            string output = StartTests.play(Tutorials + "click btnSettingPanel\nclick mBtnGiftCode\ntype mFieldCode SEMIHEROES\nclick mBtnConfimCode\n"
                + "wait 1\nkey Escape\nshow\naway\n", dir);
            // Regex.Match takes the first battle line in the whole output, which is the one
            // printed by the only show of this run.
            int wave = int.Parse(Regex.Match(output, @"battle: wave (\d+)").Groups[1].Value);

            output = StartTests.play(Restart + "show\n", dir);
            string shown = StartTests.after(output, "show");
            Assert.Contains("AlliesSlot(Clone)/levelText: 2", shown);  // the level bought in the tutorial
            Assert.Contains("mTxtGemAmount: 50", shown);
            Assert.DoesNotContain("TutorialScene", shown);  // the tutorials done stay done
            // The check is >= and not equality, because the wave printed after the restart only
            // has to be no earlier than the saved one.
            Assert.True(int.Parse(Regex.Match(shown, @"battle: wave (\d+)").Groups[1].Value) >= wave, output);
        }

        [Fact]
        public void LeavingTheGameSchedulesTheDailyRewardNotificationInTheGamesLanguageAndComingBackClearsIt()
        {
            string output = StartTests.play(Tutorials + "away\nback\n");
            // Only the output after away is searched, and the notification must be the first one
            // scheduled (#1).
            Match sent = Regex.Match(StartTests.after(output, "away"), @"\[LocalNotification\] #1 in (\d+) ms: Semi Heroes - Your daily reward is waiting!");
            Assert.True(sent.Success, output);
            // 86000000 to 86400000 ms is about 23.9 to 24 hours.
            Assert.InRange(long.Parse(sent.Groups[1].Value), 86000000L, 86400000L);  // the rest of the day begun at the first start
            Assert.Contains("[LocalNotification] cleared", StartTests.after(output, "back"));
        }

        [Fact]
        public void TheBackKeyClosesTheTopPanelElseAsksToQuitWhichPausesTheGameAndQuits()
        {
            // IndexOf("press") finds the skill button press, so the back key comes after the intro
            // and before the first tutorial is passed.
            string duringTutorial = Tutorials.Insert(Tutorials.IndexOf("press"), "key Escape\nwait 1\nshow QuitGamePopup(Clone)\n");
            string output = StartTests.play(duringTutorial + "click btnSettingPanel\nkey Escape\nwait 1\nshow SettingPanel(Clone)\nkey Escape\nwait 1\n"
                + "show QuitGamePopup(Clone)\nshow\nwait 10\nshow\nkey Escape\nwait 1\nshow QuitGamePopup(Clone)\nkey Escape\nwait 1\nclick mBtnQuit\nshow\n");
            Assert.Contains("no active object QuitGamePopup(Clone)", StartTests.after(output, "show QuitGamePopup(Clone)"));  // a tutorial runs: no effect
            Assert.Contains("no active object SettingPanel(Clone)", StartTests.after(output, "show SettingPanel(Clone)"));
            Assert.DoesNotContain("no active object", StartTests.after(output, "show QuitGamePopup(Clone)", 1));
            // after matches "show" only as a whole command, so the show QuitGamePopup and show
            // SettingPanel lines are not counted. The first two plain shows, ten seconds apart
            // with the popup open, must print the same battle line.
            string paused = Regex.Match(StartTests.after(output, "show"), "battle: .*").Value;
            Assert.Equal(paused, Regex.Match(StartTests.after(output, "show", 1), "battle: .*").Value);  // nothing moves behind the popup
            // The back key pressed while the popup is up closes it; the next back key opens it
            // again for mBtnQuit.
            Assert.Contains("no active object QuitGamePopup(Clone)", StartTests.after(output, "show QuitGamePopup(Clone)", 2));
            Assert.DoesNotContain("> show\n", output.Substring(output.IndexOf("> click mBtnQuit")));  // the game has quit
        }

        [Fact]
        public void TheBootSignsInAndAnalyticsFollowTheTutorialsAndTheQuit()
        {
            string output = StartTests.play(Tutorials);
            Assert.Contains("[PlayGames] sign-in: not signed in", StartTests.after(output, "wait 5"));  // no account here: the game goes on
            Assert.Contains("[Firebase] event login", output);
            // The first tutorial's event is looked for after the tap that ends it; the other
            // events may appear anywhere in the output.
            Assert.Contains("[Firebase] event pass_tutorial tutorial_id=0", StartTests.after(output, "tap message"));
            Assert.Contains("[Firebase] event pass_tutorial tutorial_id=1", output);
            Assert.Contains("[Firebase] event quit_game quit_game_data=day: 1, stage: 1", output);
        }

        [Fact]
        public void AfterAResetTheLikeRequestComesAndItsConfirmGivesAHundredGemsOnce()
        {
            string dir = newPlayer();
            // The first play only has to leave a save in dir. This process then loads that save,
            // resets with prestige and writes it back, so the next play starts from the reset
            // save.
            StartTests.play(Tutorials + "away\n", dir);
            Application.persistentDataPath = dir;  // a reset done: its count in the save
            GameData data = GameDataTests.startGame();
            data.getGamePlayGroup().prestige();
            data.saveGame();

            // The popup is absent at 170 seconds and present 15 seconds later. The later
            // 190-second play must not show it again, and gems still at 100 show that the reward
            // came only once.
            string output = StartTests.play(Restart + "wait 170\nshow LikeRequestPopup(Clone)\nwait 15\nshow LikeRequestPopup(Clone)\n"
                + "click mBtnConfirm\nshow currencyHub\naway\n", dir);
            Assert.Contains("no active object", StartTests.after(output, "show LikeRequestPopup(Clone)"));
            Assert.DoesNotContain("no active object", StartTests.after(output, "show LikeRequestPopup(Clone)", 1));  // 3 minutes after the start
            Assert.Contains("OpenURL: https://fanpage.example/game-page/", StartTests.after(output, "click mBtnConfirm"));
            Assert.Contains("mTxtGemAmount: 100", StartTests.after(output, "show currencyHub"));

            output = StartTests.play(Restart + "wait 190\nshow LikeRequestPopup(Clone)\nshow currencyHub\n", dir);
            Assert.Contains("no active object", StartTests.after(output, "show LikeRequestPopup(Clone)"));
            Assert.Contains("mTxtGemAmount: 100", StartTests.after(output, "show currencyHub"));
        }

        // a script that fails in its first frame
        class Fault : MonoBehaviour
        {
            /// <summary>
            /// Update removes its object before throwing, so the fault happens in one frame and
            /// later steps do not throw again.
            /// </summary>
            void Update()
            {
                Destroy(gameObject);
                throw new InvalidOperationException("a fault in a frame");
            }
        }

        [Fact]
        public void AnUncaughtErrorShowsTheCrashReportThatMailsTheTeamAndThenTheGameQuits()
        {
            // The game runs in this process and not as a host, so that a Fault object can be added
            // to the running world and Time.timeScale can be read directly.
            EngineLoop.Quit();  // what earlier tests left in this process
            Application.persistentDataPath = newPlayer();
            EngineLoop.RegisterScene("GamePrototype", Scenes.BuildGame);
            Scenes.BuildBoot();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Console.Out is pointed at the same writer, so text written to the console during the
            // steps lands where the assertions read.
            Console.SetOut(output);
            try
            {
                Program.Play(new StringReader("wait 5\nclick mBtnClose\nwait 10\n"), output);
                new GameObject("fault").AddComponent<Fault>();
                // One step runs the frame in which the new Fault's Update throws.
                Program.Run(Program.Step);
                Assert.Contains("Oops!", Program.Show("messagePopup"));
                Assert.Equal(0f, Time.timeScale);  // the game stops behind it
                Program.Play(new StringReader("click mBtnSendEmail\n"), output);
                Assert.Contains("OpenURL: mailto:support@game-server.example?cc=&subject=IDLE_DEFENSE_CRASH_", output.ToString());
                Assert.True(EngineLoop.QuitRequested);
            }
            finally
            {
                Console.SetOut(console);
                // QuitRequested is set back to false through reflection, so later tests in this
                // process do not start with a quit already asked for; the world then ends and
                // normal speed returns, undoing the paused time scale.
                typeof(EngineLoop).GetProperty("QuitRequested").SetValue(null, false);
                EngineLoop.Quit();
                Time.timeScale = 1f;
            }
        }
    }
}
