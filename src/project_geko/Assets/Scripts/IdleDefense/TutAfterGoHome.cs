/*
 * Pauses the game and leads the player from the artifacts button to the first artifact card, then
 * to the reroll button on the artifact info board. If the card has no data yet, the player first
 * goes through the purchase popup. Each stage is a loop that yields one frame at a time until a
 * panel or popup becomes active or inactive, so progress follows the player's taps. Time.timeScale
 * goes to 1 while the purchase or reroll popup is open and back to 0 afterwards. Completion is
 * recorded only after the reroll popup closes, and every path ends by restoring time scale, hiding
 * the tutorial scene and deactivating.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace IdleDefense
{
    class TutAfterGoHome : TutStep
    {
        public TutAfterGoHome(
            int pId,
            TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            // With timeScale at 0 gameplay stops behind the overlay, but the loops below still
            // advance, since yield return null resumes on the next frame regardless of timeScale.
            Time.timeScale = 0;
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            Button btnArtifact = mGameScene.btnArtifactsPanel;
            // The focus region shrinks from 3000x3000 to 200x200 around the button over 0.5. The
            // arrow and message are set inside the callback, so they appear only when focusTo
            // invokes it.
            mTutorialScene.focusTo(btnArtifact.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () => {
                mTutorialScene.showArrow(TutorialScene.FocusAlign.BottomLeft, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(206), TutorialScene.FocusAlign.BottomLeft, true);
            });

            ArtifactScene artifactScene = MenuScene.instance.artifactScene;
            while (!artifactScene.gameObject.activeSelf)
            {
                yield return null;
            }
            // One more frame after the panel turns active, so the card lookup below runs at least
            // a frame after activation.
            yield return null;

            ArtifactScene artifactPanel = MenuScene.instance.artifactScene;
            ArtifactCard firstArtiractCard = artifactPanel.getFirstArtifactCard();

            if (firstArtiractCard != null)
            {
                mTutorialScene.setFocusTarget(firstArtiractCard.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom, Vector2.zero);
                mTutorialScene.setMessageVisible(false);

                // A card with null data takes the purchase path. If its buy button is disabled,
                // the data stays null, the check below also fails, and the step ends without
                // completing.
                if (firstArtiractCard.getData() == null)
                {
                    Button buyButton = firstArtiractCard.getBuyButton();
                    if (buyButton.enabled)
                    {
                        while (!MenuScene.instance.purchaseArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }
                        // Time resumes while the purchase popup is open, and the arrow and focus
                        // effect are hidden so they do not sit over it.
                        Time.timeScale = 1;
                        mTutorialScene.setTutArrowVisible(false);
                        mTutorialScene.setFocusFXVisble(false);
                        while (firstArtiractCard.getData() == null)
                        {
                            yield return null;
                        }
                    }
                }

                if (firstArtiractCard.getData() != null)
                {
                    // Reached right after a purchase, or directly when the card already had data.
                    // The coroutine waits for the popup to close before pausing time again and
                    // re-showing the arrow and focus effect hidden earlier.
                    while (MenuScene.instance.purchaseArtifactPopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                    Time.timeScale = 0;
                    mTutorialScene.setTutArrowVisible(true);
                    mTutorialScene.setFocusFXVisble(true);
                    mTutorialScene.setFocusTarget(firstArtiractCard.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom, Vector2.zero);
                    mTutorialScene.showMessage(Lang.get(326), TutorialScene.FocusAlign.Right, true);

                    ArtifactInfoBoard artifactInfoBoard = artifactPanel.getArtifactInfoBoard();
                    while (!artifactInfoBoard.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    Button rerollButton = artifactInfoBoard.buttonRemake;
                    if (rerollButton.enabled)
                    {
                        mTutorialScene.setFocusTarget(rerollButton.transform, 1.5f);
                        mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom, Vector2.zero);
                        mTutorialScene.setMessageVisible(false);

                        // The first-time reroll flag is set on the board before waiting for the
                        // reroll popup, so it is already set when the player opens it.
                        artifactInfoBoard.setFirstTimeReroll(true);
                        while (!MenuScene.instance.rerollArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }
                        Time.timeScale = 1;
                        mTutorialScene.setTutArrowVisible(false);
                        mTutorialScene.setFocusFXVisble(false);
                        while (MenuScene.instance.rerollArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }
                        // Completion is recorded as soon as the reroll popup closes. The message
                        // and tap wait that follow only hold the overlay until the player taps.
                        setCompleted(true);

                        mTutorialScene.showMessage(Lang.get(327), new Vector2(0, 0), false);
                        while (!mTutorialManager.checkTap())
                        {
                            yield return null;
                        }
                    }
                }


            }

            // Every branch, including a missing card or disabled buttons, falls through to this
            // cleanup.
            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
