/*
 * Builds the game's data in a fresh save folder with the game's own start sequence, then checks
 * that a new game holds the shipped units, skills, waves, tower and bonuses. It then changes gold,
 * a hero's level and the wave, saves, reloads the prefs and starts again to see those values come
 * back. startGame is shared with other tests and reads whatever save the current
 * persistentDataPath holds, so newPlayer must run first for a clean start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IdleDefense;
using ralderix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GameDataTests
    {
        // the start of GameInit.initGameCore, over the PlayerPrefs file of this test
        internal static GameData startGame()
        {
            RGame.newInstance();
            Lang.load(ParserUtils.getTextContent("Data/lang", true));
            OneKeyDataSaver saver = OneKeyDataSaver.create("gD", PrefFileData.create());
            GameData gameData = GameData.newInstance("g0", saver);
            VersionManager versionManager = gameData.getVersionManager();
            versionManager.load();
            // When the stored version calls for it, the save is wiped and the version recorded
            // before gameData.load, so load then reads an empty save.
            if (versionManager.isSaveDataNeedToBeCleared())
            {
                saver.clearData();
                versionManager.recordVersion();
            }
            gameData.load();
            gameData.postLoad();
            return gameData;
        }

        static void newPlayer()
        {
            // Each call gives a folder that did not exist before, named by a fresh Guid under the
            // temp path.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "idle-gamedata-" + Guid.NewGuid());
        }

        [Fact]
        public void ANewGameHoldsTheShippedDataAndWhatIsSavedComesBackAfterARestart()
        {
            newPlayer();
            GameData gameData = startGame();

            AlliesGroup allies = gameData.getAlliesGroup();
            for (int i = 0; i < allies.getTotalUnit(); i++)
            {
                Assert.NotNull(allies.getUnitByIndex(i).getSkillData().getSkillByIndex(2));
            }
            Assert.Equal("Soldier", allies.getCharacterById(0).getName());
            Assert.Equal(new[] { 0, 1, -1, -1, -1 }, gameData.getGamePlayGroup().getEquippedAllies().listValues());
            List<CharacterData> bossWave = new List<CharacterData>();
            gameData.getEnemyWave(20).fillEnemies(bossWave, gameData.getEnemyGroup());
            Assert.Contains(bossWave, e => e.isBoss());
            // Wave 11 is served by the very object of wave 1, not an equal copy.
            Assert.Same(gameData.getEnemyWave(1), gameData.getEnemyWave(11));
            Assert.True(gameData.getEnemyTower().getHp().CompareTo(NetBigInteger.Zero) > 0);
            Assert.NotNull(gameData.getPowerUpGroup().getPowerUpById(4));
            Assert.NotNull(gameData.getItemBonus(23));
            Assert.NotNull(gameData.getChickenEggsCollection().getRandomEgg());

            gameData.getCurrencyGroup().addGold(NetBigInteger.create(500));
            allies.getCharacterById(0).setLevel(5);
            gameData.getGamePlayGroup().setCurrentWave(23);
            gameData.saveGame();

            // The prefs are read back from their file and the whole start sequence runs again, as
            // it would after a restart.
            SaveTests.PlayerPrefsReload();
            gameData = startGame();
            // Gold comes back as text: 500 added to the new game's gold reads "500" after the
            // restart, so the new game began with no gold.
            Assert.Equal("500", gameData.getCurrencyGroup().getCurrentGold());
            Assert.Equal(5, gameData.getAlliesGroup().getCharacterById(0).getLevel());
            Assert.Equal(23, gameData.getGamePlayGroup().getCurrentWave());
            Assert.Equal(3, gameData.getEnemyGroup().getUnitById(0).getLevel());
            Assert.Equal(new[] { 0, 1, -1, -1, -1 }, gameData.getGamePlayGroup().getEquippedAllies().listValues());
        }
    }
}
