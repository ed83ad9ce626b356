using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using IdleDefense;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class JobsBattleTests : IDisposable
    {
        public void Dispose() { EngineLoop.Quit(); Time.timeScale = 1f; }

        // the beta message, the intro, the first two tutorials (the first hero's skill; a level bought with the first gold)
        const string Tutorials = "wait 5\nclick mBtnClose\nwait 30\npress skillButton[0]\nrelease skillButton[0]\nwait 2\ntap message\nwait 60\n"
            + "show\npress upgradeButton[0]\nrelease upgradeButton[0]\nshow\nwait 5\n";

        // A player's battle in this process, from a save with the given values, past the first two tutorials and those of the items
        // (3 and 4, which stop the game when a boss drops an item); the app closed at the end of the test.
        static void startBattle(params string[] pValues)
        {
            Application.persistentDataPath = JobsProgressTests.player(pValues.Concat(new[] { "g0.9.0=0,1,3,4", "g0.9.1=1,1,1,1", "g0.9.2=1,1,1,1" }).ToArray());
            EngineLoop.RegisterScene("GamePrototype", Scenes.BuildGame);
            Scenes.BuildBoot();
            run(JobsProgressTests.Boot);
        }

        static string run(string pCommands)
        {
            StringWriter output = new StringWriter();
            Program.Play(new StringReader(pCommands), output);
            return output.ToString();
        }

        static AlliesSlot slot(int pIndex) { return GameManager.instance.getGameScene().mUpgradeAlliesButtons[pIndex]; }

        static GameCharacterController hero(int pId) { return GameManager.instance.poolsManager.getAliveTroops().First(a => a.getData().getId() == pId); }

        [Fact]
        public void AHerosSkillFromItsHudButtonShootsTheSkillsOwnBulletAndStartsTheCooldown()
        {
            startBattle();
            // the Hunter (hero 6, ranked 1) takes the first team place; its active skill fires the second bullet of its prefab
            GameData.getInstance().getAlliesGroup().getCharacterById(6).setCurrentRank(1);
            GameData.getInstance().getGamePlayGroup().getEquippedAllies().setValueAt(0, 6);
            GameManager.instance.refreshEquip(false);
            Image cooldown = slot(0).skillProgress;
            Transform battle = GameManager.instance.poolsManager.battleView;
            Func<bool> shot = () => Enumerable.Range(0, battle.childCount).Any(i => battle.GetChild(i).name.StartsWith("A6Bullet1"));
            // cast with no enemy in reach, the skill fires the default bullet: the button is pressed again after the cooldown
            for (int i = 0; i < 240 && !shot(); i++) run("press skillButton[0]\nrelease skillButton[0]\nwait 0.5\n");

            Assert.Equal(6, slot(0).getCharacterData().getId());
            Assert.True(shot(), "the skill's bullet was not fired: " + run("show\n"));
            Assert.True(cooldown.fillAmount < 1f);
        }

        [Fact]
        public void TheSoldiersHeadShotAndTheArchersComboLandAndTheArcherAttacksAgainAfterItsCombo()
        {
            startBattle("g0.7.0.3=0,3");  // the Soldier at rank 3: its Head Shot, a chance on its attacks; the Archer at rank 1
            var hits = new List<AttackInfo>();  // the hits on the enemies and their tower
            GameCharacterController.onGetHitDelegate record = pInfo => hits.Add(pInfo);
            Func<int, int, bool> skillHit = (pHero, pFrom) => hits.Skip(pFrom).Any(h => h.fromSkill && h.killer.getData().getId() == pHero);
            Func<int, bool> archerIs = pState => GameManager.instance.poolsManager.getAliveTroops().Any(a => a.getData().getId() == 1 && a.getCharacterState().isState(pState));
            GameCharacterController tower = hero(1).getOpponentTower();
            Action<string> watch = pCommands =>
            {
                foreach (GameCharacterController target in GameManager.instance.poolsManager.getAliveEnemies().Append(tower))
                {
                    target.onGetHitEvent -= record;
                    target.onGetHitEvent += record;
                }
                run(pCommands);
            };
            float duration = hero(1).getAnimationController().getAnimationSecondDuration("skillPassive1");
            Image cooldown = slot(1).skillProgress;
            bool landed = false;
            // the Archer's skill from its HUD button while it fights (its own chance on an attack casts it too, and starts the cooldown
            // again), until its combo lands (its target may fall to the Soldier first); after each cast, the Archer is out of its
            // skill state once the animation has played
            for (int i = 0; i < 3000 && !landed; i++)
            {
                bool press = archerIs(CHARACTER_STATE.ATTACK) && cooldown.fillAmount >= 1f;
                int before = hits.Count, frames = 1;
                watch(press ? "press skillButton[1]\nrelease skillButton[1]\n" : "wait 0.1\n");
                press = press && archerIs(CHARACTER_STATE.SKILL);
                for (float fill = cooldown.fillAmount; archerIs(CHARACTER_STATE.SKILL) && frames <= 90; frames++)
                {
                    watch("wait 0.01\n");  // a frame
                    if (cooldown.fillAmount > fill) frames = 0;  // cast again, by chance
                    fill = cooldown.fillAmount;
                }
                Assert.True(frames <= Math.Round(duration / Program.Step) + 1, "the Archer stayed in its skill state for " + frames + " frames");
                landed = press && skillHit(1, before);
            }
            Assert.True(duration > 0f && landed, "the combo did not land");
            for (int i = 0; i < 1200 && !archerIs(CHARACTER_STATE.ATTACK); i++) watch("wait 0.1\n");
            Assert.True(archerIs(CHARACTER_STATE.ATTACK), "the Archer does not attack again");
            for (int i = 0; i < 3000 && !skillHit(0, 0); i++) watch("wait 0.1\n");
            Assert.True(skillHit(0, 0), "the Head Shot did not land");
        }

        [Fact]
        public void IronBodyAtRank3RaisesTheTeamsMaximumHpInTheBattleTo120Percent()
        {
            startBattle("g0.2.0=8,0,1,-1,-1", "g0.7.8.3=0,3", "g0.7.8.4=1");  // the Warlord (hero 8) ranked 3 beside the Soldier and the Archer
            foreach (int id in new[] { 8, 0, 1 })
            {
                GameCharacterController ally = hero(id);
                ally.getHealthController().addHpPercentage(ralderix.NetBigInteger.create(100));  // healed up to its maximum
                Assert.Equal(long.Parse(ally.getData().getHp().ToString()) * 120 / 100, long.Parse(ally.getHealthController().getHp().ToString()));
            }
        }

        [Fact]
        public void HoldingAHerosUpgradeButtonBuysALevelWithGold()
        {
            // the first hero slot's texts and the gold, before and after the button is held down and let go
            string[] shows = StartTests.play(Tutorials).Split("\n> ").Where(s => s.StartsWith("show")).ToArray();
            Func<int, string, long> read = (pShow, pText) => long.Parse(Regex.Match(shows[pShow], pText + @": (\d+)").Groups[1].Value);

            Assert.Equal(new long[] { 1, 2 }, new[] { read(0, "levelText"), read(1, "levelText") });
            Assert.Equal(read(0, "mTxGoldtAmount") - read(0, "cost"), read(1, "mTxGoldtAmount"));
            Assert.True(read(1, "hp") > read(0, "hp") && read(1, "dmgPerSeconds") > read(0, "dmgPerSeconds") && read(1, "cost") > read(0, "cost"), shows[1]);
        }

        [Fact]
        public void TheHuntersPassiveSkillHitsTheBossHarder()
        {
            startBattle("g0.2.1=0,10");  // the first boss's wave
            // the Hunter (hero 6) at rank 5, its third skill: 30% more damage on bosses, takes the first team place
            GameData.getInstance().getAlliesGroup().getCharacterById(6).setCurrentRank(5);
            GameData.getInstance().getGamePlayGroup().getEquippedAllies().setValueAt(0, 6);
            GameManager.instance.refreshEquip(false);
            var hits = new List<(bool boss, long damage)>();  // the Hunter's plain hits
            var watched = new HashSet<GameCharacterController>();
            for (int i = 0; i < 600 && !(hits.Any(h => h.boss) && hits.Any(h => !h.boss)); i++)
            {
                foreach (GameCharacterController enemy in GameManager.instance.poolsManager.getAliveEnemies().Where(watched.Add))
                {
                    enemy.onGetHitEvent += pInfo =>
                    {
                        if (pInfo.killer.getData().getId() == 6 && !pInfo.crit && !pInfo.fromSkill) hits.Add((enemy.getData().isBossOrMiniBoss(), long.Parse(pInfo.damage.ToString())));
                    };
                }
                run("wait 0.1\n");
            }

            Assert.True(hits.Any(h => h.boss) && hits.Any(h => !h.boss), run("show\n"));
            Assert.Equal(hits.First(h => !h.boss).damage * 130 / 100, hits.First(h => h.boss).damage);
        }

        [Fact]
        public void TheLastStageOfAWorldWonOpensTheNextWorldOnce()
        {
            startBattle("g0.2.1=0,200");  // the first world's last wave, with a team strong enough
            foreach (CharacterData c in GameData.getInstance().getAlliesGroup().getAllCharacters()) c.setLevel(300);
            GameManager.instance.refreshEquip(false);
            int changes = 0;
            ralderix.RGame.getInstance().getEventDispatcher().addListener<WorldChangedEvent>(e => changes++);
            for (int i = 0; i < 60 && GameData.getInstance().getGamePlayGroup().getCurrentWave() == 200; i++) run("wait 1\n");

            Assert.Equal(201, GameData.getInstance().getGamePlayGroup().getCurrentWave());
            Assert.Equal(1, changes);
        }

        [Fact]
        public void HoldingTheUpgradeButtonPastThreeSecondsBuysAtOnceTheLevelsThatTheGoldPaysFor()
        {
            startBattle();
            CharacterData data = slot(0).getCharacterData();
            data.setLevel(20);
            CurrencyGroup currency = GameData.getInstance().getCurrencyGroup();
            currency.addGold(data.calcUpgradeCost(20).Multiply(ralderix.NetBigInteger.create(10).Pow(12)));
            ralderix.NetBigInteger before = new ralderix.NetBigInteger(currency.getCurrentGold());
            run("press upgradeButton[0]\nwait 3.5\nrelease upgradeButton[0]\n");  // a level at a time, then all that is left at once

            ralderix.NetBigInteger paid = before.Subtract(new ralderix.NetBigInteger(currency.getCurrentGold()));
            ralderix.NetBigInteger levelsCost = ralderix.NetBigInteger.Zero;
            for (int level = 20; level < data.getLevel(); level++) levelsCost = levelsCost.Add(data.calcUpgradeCost(level));
            Assert.True(levelsCost.CompareTo(paid) >= 0 && levelsCost.Subtract(paid).CompareTo(data.calcUpgradeCost(20)) < 0,  // but the bounties since
                "level " + data.getLevel() + " for " + paid + ", its cost " + levelsCost);
        }

        [Fact]
        public void ABossKilledDropsAnItemThatAHeroWearsAndItsBonusShows()
        {
            // the second boss (wave 20) falls and, with this seed, drops a helmet for the Archer; the tutorial leads to it
            string output = StartTests.play(Tutorials + "wait 150\nwait 150\nshow\nclick btnCharactersPanel\nwait 2\ntap\nwait 2\n"
                + "click slot_1/Card_Archer/button\nwait 2\ntap\nwait 2\nclick armorSlot/button\nshow armorSlot/itemInfoBoard\nclick buttonClose\nwait 30\nshow\n");
            string[] shows = output.Split("\n> ").Where(s => s.StartsWith("show")).ToArray();
            Func<int, string> archersHp = pShow => Regex.Matches(shows[pShow], @"AlliesSlot\(Clone\)/hp: (\d+)")[1].Groups[1].Value;

            Assert.Contains("message: Your hero found an item!", shows[2]);
            Assert.Equal(new[] { "120", "129" }, new[] { archersHp(0), archersHp(2) });  // HP +8%
            Assert.Contains("armorSlot/itemInfoBoard/header2: Helmet", shows[3]);
            Assert.Contains("HP +8%", shows[3]);
            Assert.Contains("pass_tutorial tutorial_id=3", output);
            Func<int, long> gold = pShow => long.Parse(Regex.Match(shows[pShow], @"battle: wave \d+, gold (\d+)").Groups[1].Value);
            Assert.True(gold(4) > gold(2), "the battle goes on after the tutorial: " + shows[4]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheUpgradeButtonsFollowTheGoldAndTheToggleSwitchesTheSlotsToTheSkillLayout()
        {
            startBattle();
            AlliesSlot first = slot(0);
            CurrencyGroup gold = GameData.getInstance().getCurrencyGroup();
            gold.payGold(new ralderix.NetBigInteger(gold.getCurrentGold()));
            bool before = first.isCanUpgrade();
            gold.addGold(ralderix.NetBigInteger.create(1000));
            bool rich = first.isCanUpgrade();
            run("click buttonToggleSpellAllies\n");
            bool skillLayout = !first.upgradeHub.gameObject.activeSelf && first.notification.activeSelf;
            run("click buttonToggleSpellAllies\n");

            Assert.False(before);
            Assert.True(rich);
            Assert.True(skillLayout);
            Assert.True(first.upgradeHub.gameObject.activeSelf && !first.notification.activeSelf);
        }
    }
}
