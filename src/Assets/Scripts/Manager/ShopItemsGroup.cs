/*
 * Loads the shop catalogue from the JSON resource into ShopItemData entries and tracks each item's
 * owned quantity. ShopItemDataParse is the flat JSON record, and ShopItemData.create copies it
 * into a DataGroup child. ShopItemsGroup builds every item when it is constructed and then filters
 * them by reward type. Inventory changes and purchases raise onInfoChanged so that listeners can
 * refresh.
 */
using ralderix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Serializable so JsonHelper can fill the public fields by name from each array element.
    /// </summary>
    [Serializable]
    public class ShopItemDataParse
    {
        public int id;
        public string idString;
        public int idName;
        public int idDescription;
        public int currencyType;
        public float price;
        public int rewardType;
        public float rewardAmount;
        public string iconName;
        public string androidPackage;
        public string iosPackage;
        public ShopItemDataParse()
        {
        }
    }
    /// <summary>
    /// Runtime shop entry. The price is kept private, and the display text starts as the configured
    /// price followed by "$" until setLocalPrice replaces it.
    /// </summary>
    public class ShopItemData : DataGroup
    {
        /// <summary>
        /// Invoked after addToInventory, use and onPurchased when it is non-null.
        /// </summary>
        public System.Action onInfoChanged;
        public string idString;
        public int idName;
        public int idDescription;
        public int currencyType;
        private float mPrice;
        public int rewardType;
        public float rewardAmount;
        public string iconName;
        public string iapPackage;
        private string mLocalPrice;
        private string mDisplayPrice;
        private Sprite mSprite;
        private IntegerData mQuantityInInventory;
        public ShopItemData(int pId) : base(pId)
        {
            // Registers the owned quantity as child data id 0, so it is loaded and saved with this
            // group.
            mQuantityInInventory = addData(IntegerData.create(0, 0));
        }
        public string getDisplayPrice()
        {
            return this.mDisplayPrice;
        }
        public Sprite getIcon()
        {
            if (this.mSprite != null)
            {
                return this.mSprite;
            }
            // Caches the first non-null sprite. A null result is looked up again on the next call.
            return this.mSprite = Utils.getSprite(this.iconName);
        }
        public int getQuantityInStock()
        {
            return this.mQuantityInInventory.getValue();
        }
        /// <summary>
        /// Replaces the display text with the store-supplied string, so getDisplayPrice no longer
        /// shows the "$" form built in init.
        /// </summary>
        public void setLocalPrice(string pLocalPrice)
        {
            this.mLocalPrice = pLocalPrice;
            this.mDisplayPrice = this.mLocalPrice;
        }
        public float getGemPrice()
        {
            return this.mPrice;
        }
        /// <summary>
        /// Adds quantity, which may be negative, and floors the result at zero before saving. For
        /// example, a stock of 2 with quantity -5 gives -3, which is stored as 0.
        /// </summary>
        public void addToInventory(int quantity)
        {
            this.mQuantityInInventory.addValue(quantity);
            if (this.mQuantityInInventory.getValue() < 0)
            {
                this.mQuantityInInventory.setValue(0);
            }
            this.mQuantityInInventory.save();
            if (this.onInfoChanged != null)
            {
                this.onInfoChanged();
            }
        }
        /// <summary>
        /// Subtracts value from the stock and notifies listeners.
        /// </summary>
        internal void use(int value)
        {
            this.mQuantityInInventory.addValue(-value);
            if (this.onInfoChanged != null)
            {
                this.onInfoChanged();
            }
        }
        public void onPurchased(bool pReceiveNow)
        {
            // Grants rewardType and rewardAmount through LogicGeneral.collectRewards. pReceiveNow
            // is passed straight through.
            LogicGeneral.collectRewards(rewardType, rewardAmount, -1, pReceiveNow, null, false);
            if (this.onInfoChanged != null)
            {
                this.onInfoChanged();
            }
        }
        private void init(ShopItemDataParse pFromData)
        {
            // A missing idString becomes empty, and surrounding whitespace is trimmed.
            this.idString = pFromData.idString == null ? string.Empty : pFromData.idString.Trim();
            this.idName = pFromData.idName;
            this.idDescription = pFromData.idDescription;
            this.currencyType = pFromData.currencyType;
            this.mPrice = pFromData.price;
            this.rewardType = pFromData.rewardType;
            this.rewardAmount = pFromData.rewardAmount;
            this.iconName = pFromData.iconName;
            // iapPackage takes the androidPackage value. iosPackage is not read here.
            this.iapPackage = pFromData.androidPackage;
            // For example, a price of 4.99 displays as "4.99$".
            this.mDisplayPrice = this.mPrice + "$";
        }
        /// <summary>
        /// The JSON id becomes the DataGroup id of the item.
        /// </summary>
        public static ShopItemData create(ShopItemDataParse pFromData)
        {
            ShopItemData pData = new ShopItemData(pFromData.id);
            pData.init(pFromData);
            return pData;
        }
    }

    public class ShopItemsGroup : DataGroup
    {
        /// <summary>
        /// Child ids 0 and 1 hold the equipment-pack group and the shop-items group.
        /// </summary>
        public const int ITEM_BUNDLE = 0;
        private const string SHOP_ITEMS_FILE_PATH = "Data/ShopItemsData";
        private DataGroup mEquipmentPackGroup;
        private DataGroup mShopItemsGroup;
        public ShopItemsGroup(int pId) : base(pId)
        {
            this.mEquipmentPackGroup = addData(DataGroup.create(0));
            this.mShopItemsGroup = addData(DataGroup.create(1));
            string textContent = ParserUtils.getTextContent("Data/ShopItemsData", true);
            // Each array element becomes one ShopItemData in file order. Only mShopItemsGroup is
            // filled here.
            ShopItemDataParse[] jsonArray = JsonHelper.getJsonArray<ShopItemDataParse>(textContent);
            for (int i = 0; i < jsonArray.Length; i++)
            {
                ShopItemData pDatum = ShopItemData.create(jsonArray[i]);
                this.mShopItemsGroup.addData(pDatum);
            }
        }
        /// <summary>
        /// Returns a new list of the items whose rewardType equals pRewardType, in file order. The
        /// list is empty when nothing matches.
        /// </summary>
        public List<ShopItemData> getShopItems(int pRewardType)
        {
            List<ShopItemData> list = new List<ShopItemData>();
            for (int i = 0; i < this.mShopItemsGroup.size(); i++)
            {
                ShopItemData dataByIndex = this.mShopItemsGroup.getDataByIndex<ShopItemData>(i);
                if (dataByIndex.rewardType == pRewardType)
                {
                    list.Add(dataByIndex);
                }
            }
            return list;
        }
        /// <summary>
        /// Returns a new list holding every shop item. Changing the list does not change the group.
        /// </summary>
        public List<ShopItemData> getShopItems()
        {
            List<ShopItemData> list = new List<ShopItemData>();
            for (int i = 0; i < this.mShopItemsGroup.size(); i++)
            {
                ShopItemData dataByIndex = this.mShopItemsGroup.getDataByIndex<ShopItemData>(i);
                list.Add(dataByIndex);
            }
            return list;
        }
    }
}
