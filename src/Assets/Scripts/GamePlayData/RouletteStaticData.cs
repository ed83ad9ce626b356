/*
 * Holds one configured roulette entry: its id, name, reward type, reward id, amount and rate. It
 * resolves an icon sprite from the reward type the first time one is asked for. init fills the
 * public fields after the parameterless constructor. getIcon maps the raw reward-type code to a
 * sprite name and keeps the sprite looked up from SpritesCollection for later calls.
 */
using UnityEngine;

namespace IdleDefense
{
    public class RouletteStaticData
    {
        // the reward types of roulette, chests, eggs and shop items: the values of ID.REWARD_TYPE_*
        public enum RewardType
        {
            GEM = ID.REWARD_TYPE_GEM, GOLD = ID.REWARD_TYPE_GOLD, ITEM = ID.REWARD_TYPE_ITEM,
            NORMAL_CARD = ID.REWARD_TYPE_NORMAL_CARD, RARE_CARD = ID.REWARD_TYPE_RARE_CARD, EPIC_CARD = ID.REWARD_TYPE_EPIC_CARD,
            COLLECTABLE_CHARACTER = ID.REWARD_TYPE_CARDS, POWERUP = ID.REWARD_TYPE_POWER_UP, RUNE = ID.REWARD_TYPE_RUNE,
            CHEST = ID.REWARD_TYPE_CHEST, OFFLINE_GOLD = ID.REWARD_TYPE_OFFLINE_GOLD, UNLOCKED_CHARACTER = ID.REWARD_TYPE_ACTIVE_CARD,
            FREE_SPIN = ID.REWARD_TYPE_FREE_SPIN, POWERUP_DURATION = ID.REWARD_TYPE_POWER_UP_DURATION,
            WAVE_GOLD = ID.REWARD_TYPE_X_GOLD_CURRENT_WAVE, INCOMPLETE_CARD = ID.REWARD_TYPE_UNLOCK_CARD, SILO = ID.REWARD_TYPE_UPGRADE_SILO
        }

        public int id;
        public string name;
        public int rewardType;
        public int rewardId;
        public int rewardAmount;
        public float rate;
        /// <summary>
        /// Cached result of getIcon; stays null until a lookup returns a non-null sprite.
        /// </summary>
        private Sprite mSprite;
        public RouletteStaticData()
        {
        }
        /// <summary>
        /// Overwrites every public field. It does not clear mSprite, so an icon already resolved
        /// for an earlier reward type keeps being returned.
        /// </summary>
        public void init(int pId, string pName, int pRewardType, int pRwardId, int pAmount, float pRate)
        {
            this.id = pId;
            this.name = pName;
            this.rewardType = pRewardType;
            this.rewardId = pRwardId;
            this.rewardAmount = pAmount;
            this.rate = pRate;
        }
        public Sprite getIcon()
        {
            // A cached sprite short-circuits the switch. A null lookup result is not cached, so
            // the lookup is retried on the next call.
            if (mSprite != null)
            {
                return this.mSprite;
            }
            string iconName = string.Empty;
            // Switches on the raw integer codes rather than the RewardType enum. Codes 2 and 11
            // share the gold icon, and codes not listed here leave iconName empty.
            switch (this.rewardType)
            {
                case 6:
                    {
                        iconName = "reward_epic_card";
                        break;
                    }
                case 4:
                    {
                        iconName = "reward_normal_card";
                        break;
                    }
                case 5:
                    {
                        iconName = "reward_rare_card";
                        break;
                    }
                case 1:
                    {
                        iconName = "iconGem";
                        break;
                    }
                case 2:
                case 11:
                    {
                        iconName = "iconGold";
                        break;
                    }
                case 3:
                    {
                        iconName = "reward_item";
                        break;
                    }
                case 8:
                    {
                        // Code 8 gets the gold icon only for reward ids 13 to 16; any other reward
                        // id leaves iconName empty.
                        if (this.rewardId == 13 || this.rewardId == 14 || this.rewardId == 15 || this.rewardId == 16)
                        {
                            iconName = "iconGold";
                        }
                        break;
                    }
            }
            this.mSprite = SpritesCollection.instance.getCachedSprites(iconName);
            return this.mSprite;
        }
    }
}
