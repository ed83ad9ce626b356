/*
 * Pauses the game, points at the store button and, after the store panel opens, focuses the card
 * that getReadyPowerUp returns. Rather than polling a popup, it attaches a click listener to that
 * card's buy button. The listener sets mUsed, which the coroutine polls every frame.
 * setTargetStore(2) is called before the panel opens. The scroll view stays locked from the moment
 * the card is highlighted until the click. Without a card or with its button disabled, the step
 * ends uncompleted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace IdleDefense
{
    class TutPowerUp : TutStep
    {
        /// <summary>
        /// Buy button of the highlighted card, kept as a field so the listener can detach itself
        /// from the same button.
        /// </summary>
        private Button mBtnBuyPowerUp;
        /// <summary>
        /// Set by the click listener and cleared just before the listener is added, so a value left
        /// over from an earlier run cannot end the wait at once.
        /// </summary>
        private bool mUsed;

        public TutPowerUp(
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
            storePanel.setTargetStore(2);
            Button btnShop = mGameScene.btnStorePanel;
            mTutorialScene.focusTo(btnShop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () => {
                mTutorialScene.showArrow(TutorialScene.FocusAlign.TopLeft, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(207), TutorialScene.FocusAlign.TopLeft, true);
            });

            while (!storePanel.gameObject.activeSelf)
            {
                yield return null;
            }
            yield return null;

            BuyPowerUpCard powerUpCard = storePanel.getReadyPowerUp();
            if (powerUpCard != null)
            {
                mBtnBuyPowerUp = powerUpCard.getBuyButton();
                if (mBtnBuyPowerUp.enabled)
                {
                    mTutorialScene.setMessageVisible(false);
                    mTutorialScene.setFocusTarget(powerUpCard.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom, Vector2.zero);
                    storePanel.lockScrollView(true);
                    mUsed = false;
                    // The listener only flips mUsed; the button's own existing click handlers
                    // still perform the purchase.
                    mBtnBuyPowerUp.onClick.AddListener(btnUsePowerUp_Pressed);
                    while (!mUsed)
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

        private void btnUsePowerUp_Pressed()
        {
            // The listener is removed on the first click, so later clicks of this button no longer
            // reach the tutorial.
            mBtnBuyPowerUp.onClick.RemoveListener(btnUsePowerUp_Pressed);
            mUsed = true;
        }
    }
}
