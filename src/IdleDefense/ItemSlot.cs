/*
 * Drives one equipment slot of a character in the menu. setData loads the item equipped for the
 * slot's type and sets its icon, background, stars and new badge; when items are waiting for this
 * slot, it also starts a loop that flashes through them. create wires the click once: a click
 * toggles the shared info board, clears the badge, and opens the waiting-items popup, whose close
 * prunes the waiting list and rebuilds the slot. The flashing coroutine runs on
 * MenuScene.instance, so it is started and stopped there rather than on this object.
 */
using System.Collections;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ItemSlot : MonoBehaviour
    {
        /// <summary>
        /// Items queued for this slot. The cycle shows them and the popup receives them; entries no
        /// longer in the character's waiting list are pruned after the popup closes.
        /// </summary>
        public List<ItemData> waitingItems;

        private CharacterData mCharacterData;
        private ItemData mItemData;
        /// <summary>
        /// Handle of the cycle coroutine, which belongs to MenuScene.instance.
        /// </summary>
        private Coroutine mSwapItemsCoroutine;
        /// <summary>
        /// Slot type as an Enums.ItemType value; it is also what the info board's current slot is
        /// compared against.
        /// </summary>
        private int mItemType;

        public Button button;
        public Image background;
        public Image iconView;
        public ItemInfoBoard itemInfoBoard;
        public GameObject notification;
        public StarViewer starViewerPrefab;

        [Header("* Settings")]
        public Sprite attackBg;
        public Sprite armorBg;
        public Sprite accessoryBg;
        private bool mInitialized;

        private StarViewer mStarViewer;

        public ItemData getData()
        {
            return mItemData;
        }

        /// <summary>
        /// Can run again while a cycle is active, as the popup close handler does; the old cycle is
        /// stopped and the scale reset before anything new starts.
        /// </summary>
        public void setData(CharacterData pCharacterData, int pItemType, bool pIsNew)
        {
            mCharacterData = pCharacterData;
            mItemData = mCharacterData.getEquippedItemAtSlot(pItemType);
            mItemType = pItemType;

            StarViewer.showStar(ref mStarViewer, mItemData != null ? mItemData.getStars() : 0, starViewerPrefab, transform, 0.8f);

            bool hasBuffEffect = (mItemData != null && mItemData.hasBuffEffect());

            // The icon shows only for an equipped item with a buff effect; without one, the
            // background and badge keep their previous state.
            iconView.SetActive(hasBuffEffect);


            if (mSwapItemsCoroutine != null)
            {
                transform.localScale = Vector3.one;
                MenuScene.instance.StopCoroutine(mSwapItemsCoroutine);
            }

            if (hasBuffEffect)
            {
                // Keeps the board's text current when the board is showing this slot's type.
                if (itemInfoBoard.getCurrentSlot() == mItemType)
                {
                    itemInfoBoard.updateInfo(mItemData);
                }

                if (mItemData != null)
                {
                    iconView.sprite = mItemData.getIcon();
                    if (pItemType == (int)Enums.ItemType.Attack)
                    {
                        background.setSprite(attackBg);
                    }
                    else if (pItemType == (int)Enums.ItemType.Armor)
                    {
                        background.setSprite(armorBg);
                    }
                    else if (pItemType == (int)Enums.ItemType.Accessory)
                    {
                        background.setSprite(accessoryBg);
                    }

                    if (pIsNew)
                    {
                        notification.SetActive(true);
                    }
                    else
                    {
                        hideNotification();
                    }

                    // A cycle starts only for a buff-effect item; a slot without one shows no
                    // cycle even when items are waiting.
                    if (waitingItems.Count > 0)
                    {
                        iconView.sprite = mItemData.getIcon();
                        mSwapItemsCoroutine = MenuScene.instance.StartCoroutine(iESwapWeapons());
                    }
                }
            }
        }

        /// <summary>
        /// Each round shows the equipped item, then each waiting item from last to first, 0.5 real
        /// seconds apart with a bubble, dropping null entries as it meets them. With two waiting
        /// items a round lasts about 1.5 s. The loop ends only when the list empties, which happens
        /// through the popup close handler.
        /// </summary>
        private IEnumerator iESwapWeapons()
        {
            while (waitingItems.Count > 0)
            {
                FXController.Bubble2(transform, 0.5f, 0);

                notification.SetActive(true);
                iconView.sprite = mItemData.getIcon();

                StarViewer.showStar(ref mStarViewer, mItemData != null ? mItemData.getStars() : 0, starViewerPrefab, transform, 0.7f);

                for (int i = waitingItems.Count - 1; i >= 0; i--)
                {
                    if (waitingItems[i] == null)
                    {
                        waitingItems.RemoveAt(i);
                        continue;
                    }

                    yield return MenuScene.instance.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
                    FXController.Bubble2(transform, 0.5f, 0);

                    iconView.sprite = waitingItems[i].getIcon();

                    StarViewer.showStar(ref mStarViewer, waitingItems[i] != null ? waitingItems[i].getStars() : 0, starViewerPrefab, transform, 0.7f);
                }

                yield return MenuScene.instance.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
            }

            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Runs once per instance because of mInitialized; RemoveAllListeners clears the button
        /// before the single handler is added.
        /// </summary>
        public void create()
        {
            if (mInitialized)
            {
                return;
            }

            mInitialized = true;

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                itemInfoBoard.showInfo(this, mItemType);
                hideNotification();

                if (waitingItems.Count > 0)
                {
                    MenuScene.instance.showWaitingItems(mCharacterData, waitingItems);
                    var anim = MenuScene.instance.selectItemPopup;
                    // When the popup hides, the list is pruned, an emptied cycle is stopped and
                    // its tweens cancelled, and setData rebuilds the slot with the badge off.
                    anim.onDidHideEvent += () =>
                    {
                        checkContainWaitingItem();

                        if (waitingItems.Count == 0 && mSwapItemsCoroutine != null)
                        {
                            MenuScene.instance.StopCoroutine(mSwapItemsCoroutine);
                            transform.localScale = Vector3.one; // Reset tween when stopped

                            LeanTween.cancel(gameObject);
                        }

                        setData(mCharacterData, mItemType, false);
                    };
                }

                StarViewer.showStar(ref mStarViewer, mItemData != null ? mItemData.getStars() : 0, starViewerPrefab, transform, 0.7f);
            });
        }

        /// <summary>
        /// Walks backwards so that removals do not shift entries that have not been checked yet.
        /// </summary>
        private void checkContainWaitingItem()
        {
            for (int i = waitingItems.Count - 1; i >= 0; i--)
            {
                if (!mCharacterData.getWaitingItems().Contains(waitingItems[i]))
                {
                    waitingItems.Remove(waitingItems[i]);
                }
            }
        }

        /// <summary>
        /// Also removes this item's type from the character's newly equipped slots, so the slot is
        /// no longer listed as new.
        /// </summary>
        public void hideNotification()
        {
            notification.SetActive(false);

            //Remove this item
            if (mCharacterData != null && mItemData != null)
            {
                var newSlots = mCharacterData.getNewEquippedSlots();

                try
                {
                    newSlots.Remove(mItemData.getItemType());
                }
                catch
                {
                    newSlots = new List<int>();
                }
            }
        }
    }
}
