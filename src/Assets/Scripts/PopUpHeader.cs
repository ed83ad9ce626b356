/*
 * Builds the header of a big pop-up: an optional icon and title, a close button that calls the
 * scene's OnClosePopUp, and any number of currency hubs created from a prefab under one parent.
 * create must run first, because it creates the hub list that the add methods and refresh use. The
 * add methods return the header so calls chain, such as addGoldHub().addGemHub().
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    public class PopUpHeader : MonoBehaviour
    {
        public Image headerIcon;
        public Text headerTitle;
        public Transform currencyHubParent;
        public Button buttonClose;

        [Header("Prefabs")]
        public CurrencyHub currencyHubPrefab;

        private List<CurrencyHub> mCurrencyHubList;

        public void create(BigPopUpScene pScene, Sprite pHeaderIcon, string pHeaderTitle)
        {
            mCurrencyHubList = new List<CurrencyHub>();
            buttonClose.onClick.AddListener(() =>
            {
                pScene.OnClosePopUp();
            });

            // Unity's object test skips both a null and a destroyed sprite, leaving the icon as it
            // was.
            if (pHeaderIcon)
            {
                headerIcon.setSprite(pHeaderIcon);
                headerIcon.SetNativeSize();
            }

            // A null title keeps whatever text the header already has.
            if (pHeaderTitle != null)
            {
                headerTitle.setText(pHeaderTitle);
            }
        }

        public PopUpHeader addGoldHub()
        {
            addCurrencyHub().createGold();
            return this;
        }

        public PopUpHeader addGemHub()
        {
            addCurrencyHub().createGem();
            return this;
        }

        public PopUpHeader addRuneHub()
        {
            addCurrencyHub().createRune();
            return this;
        }

        private CurrencyHub addCurrencyHub()
        {
            CurrencyHub currencyHub = currencyHubPrefab.instantiate(currencyHubParent) as CurrencyHub;
            mCurrencyHubList.Add(currencyHub);
            return currencyHub;
        }

        /// <summary>
        /// Refreshes the hubs in the order they were added.
        /// </summary>
        public void refresh()
        {
            int count = mCurrencyHubList.Count;
            for (int i = 0; i < count; i++)
            {
                mCurrencyHubList[i].refresh(); 
            }
        }
    }

}
