using UnityEngine;

namespace IdleDefense
{
    public class RouletteStaticData
    {
        public int id;
        public string name;
        public int rewardType;
        public int rewardId;
        public int rewardAmount;
        public float rate;
        private Sprite mSprite;
        public RouletteStaticData()
        {
        }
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
            if (mSprite != null)
            {
                return this.mSprite;
            }
            string iconName = string.Empty;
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
