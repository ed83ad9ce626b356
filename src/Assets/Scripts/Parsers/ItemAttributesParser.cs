/*
 * Loads item attribute definitions from JSON and groups them by item type. ItemAtt is both the
 * JSON row and the runtime record. It supplies the localized name, the icon name and the sprite,
 * and its attribute codes tell whether an item is melee-only or range-only.
 */
using ralderix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    [Serializable]
    class ItemAttListHelper
    {
        public List<ItemAtt> data;
    }

    [Serializable]
    public class ItemAtt
    {
        public int itemType;
        public int id;
        public int textID;
        public int mainAtt;
        public int subAtt;
        /// <summary>
        /// Cached sprite from Utils.getItemIcon. A null result is looked up again on the next call.
        /// </summary>
        private Sprite mSprite;
        public ItemAtt()
        {
        }
        public string getName()
        {
            return Lang.get(this.textID);
        }
        /// <summary>
        /// Uses the id with the type's thousands block removed. For example, itemType 2 and id 2005
        /// give "i_item_2_5".
        /// </summary>
        public string getItemIconStr()
        {
            return ralderix.Utils.formatString("i_item_{0}_{1}", new object[]
            {
                this.itemType,
                this.id - this.itemType * 1000
            });
        }
        public Sprite getIcon()
        {
            if (this.mSprite != null)
            {
                return this.mSprite;
            }
            return this.mSprite = Utils.getItemIcon(this);
        }
        /// <summary>
        /// True if the main or sub attribute is 15 or 16.
        /// </summary>
        public bool isEquipForMeleeCharOnly()
        {
            return this.mainAtt == 15 || this.mainAtt == 16 || this.subAtt == 15 || this.subAtt == 16;
        }
        /// <summary>
        /// True if the main or sub attribute is 17 or 18.
        /// </summary>
        public bool isEquipForRangeCharOnly()
        {
            return this.mainAtt == 17 || this.mainAtt == 18 || this.subAtt == 17 || this.subAtt == 18;
        }
    }

    public class ItemAttributesParser
    {
        public ItemAttributesParser()
        {
        }
        /// <summary>
        /// Appends into pDic, creating a list the first time an item type appears. Rows keep their
        /// file order within each type, and existing entries are kept.
        /// </summary>
        public static void parser(string pFilePath, Dictionary<int, List<ItemAtt>> pDic)
        {
            string textContent = ParserUtils.getTextContent(pFilePath, true);
            var itemData = JsonUtility.FromJson<ItemAttListHelper>(textContent);

            for (int i = 0; i < itemData.data.Count; i++)
            {
                ItemAtt subList = itemData.data[i];

                List<ItemAtt> list = null;
                if (!pDic.TryGetValue(subList.itemType, out list))
                {
                    list = new List<ItemAtt>();
                    pDic.Add(subList.itemType, list);
                }
                list.Add(subList);
            }

            itemData.data.Clear();
            itemData = null;
        }

    }
}
