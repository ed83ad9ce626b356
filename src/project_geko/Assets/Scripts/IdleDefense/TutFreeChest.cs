/*
 * Pauses the game, points at the store button and, once the store panel opens, focuses the wooden
 * chest card with the scroll view locked until the chest detail popup appears. setTargetStore(1)
 * is called before the panel is opened. The focus callback also calls cooldownFreeChest(true) on
 * the reward group. Completion is recorded only if the chest card exists and its button is
 * enabled; otherwise the step just restores time scale, hides the overlay and deactivates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace IdleDefense
{
    class TutFreeChest : TutStep
    {
        public TutFreeChest(
            int pId,
            TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            StorePanel storePanel = MenuScene.instance.storePanel;
            storePanel.setTargetStore(1);
            Button btnShop = mGameScene.btnStorePanel;
            mTutorialScene.focusTo(btnShop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () => {
                mTutorialScene.showArrow(TutorialScene.FocusAlign.TopLeft, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(208), TutorialScene.FocusAlign.TopLeft, true);
                // Because this sits in the callback, cooldownFreeChest(true) runs only when
                // focusTo invokes it, not at the start of the step.
                GameData.getInstance().getRewardGroup().cooldownFreeChest(true);
            });

            while (!storePanel.gameObject.activeSelf)
            {
                yield return null;
            }
            yield return null;

            mTutorialScene.setMessageVisible(false);
            BuyChestCard woodenChest = storePanel.getWoodenChest();
            if (woodenChest != null)
            {
                Button buyButton = woodenChest.getButton();
                if (buyButton.enabled)
                {
                    mTutorialScene.setFocusTarget(woodenChest.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom, Vector2.zero);
                    // The scroll lock keeps the chest card under the focus until the detail popup
                    // opens. It is released right after, before completion.
                    storePanel.lockScrollView(true);
                    while (!MenuScene.instance.chestDetailPopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                    storePanel.lockScrollView(false);
                    setCompleted(true);
                }
            }

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
