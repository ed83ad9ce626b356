/*
 * Applies the game-wide consequences when an enemy dies: a gold notification, item drops with a
 * notification when any drop, and achievement counters, plus boss-only counters and a boss kill
 * tally.
 */
using UnityEngine;
using System.Collections.Generic;
using ralderix;
using Spine.Unity;

namespace IdleDefense
{
    public class EnemyController : GameCharacterController
    {
        public EnemyController() :
            base()
        {
        }
        #region implemented abstract members of GameCharacterController

        protected override void onCharacterGetDeath(GameCharacterController pKiller)
        {
            GameData gameData = GameData.getInstance();
            gameData.getGamePlayGroup().onGoldReceivedInBattle();
            Dictionary<CharacterData, List<ItemData>> itemAndCharData = LogicGeneral.dropItem(this);
            // The notification is shown only when the drop result is non-null and non-empty.
            if (itemAndCharData != null && itemAndCharData.Count > 0)
            {
                MenuScene.instance.showNewItemsNotification(itemAndCharData, false, null);
            }
            ObjectiveGroup objectiveGroup = gameData.getObjectiveGroup();
            objectiveGroup.addAchievementCount(5, 1);
            // Boss kills add extra achievement and daily quest progress on top of the regular kill
            // counter.
            if (getData().isBoss())
            {
                objectiveGroup.addAchievementCount(13, 1);
                objectiveGroup.addDailyQuestCount(4, 1);
                gameData.getPlayTrackingGroup().bossKillCount++;
            }
        }
        #endregion
    }
}
