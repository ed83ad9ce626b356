/*
 * A coroutine-driven step that walks the player through equipping a new character while the game
 * is paused. It focuses on the characters button, waits for the equip panel to open and become
 * ready, and points at the new character card. After a tap it waits until that card is the current
 * view, then guides a drag into an empty slot until that card is the latest equipped. Finally it
 * focuses the close button and, once the panel has closed, marks the step completed, restores the
 * time scale and hides the tutorial scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace IdleDefense
{
    class TutEquipHero : TutStep
    {
        public TutEquipHero(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }
        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;
            mTutorialScene.setSceneVisible(true)
           .hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            Button lBtnTroop = mGameScene.btnCharactersPanel;
            mTutorialScene.focusTo(lBtnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () =>
            {
                mTutorialScene.showArrow(TutorialScene.FocusAlign.TopLeft);
                mTutorialScene.showMessage(Lang.get(201),
                    TutorialScene.FocusAlign.TopLeft);
            });
            EquipCharacterScene lCharactersPanel = mMenuScene.equipCharacterScene;
            //wait for the panel anim end
            while (!lCharactersPanel.gameObject.activeSelf || !lCharactersPanel.isReady)
            {
                yield return null;
            }
            // Waits one extra frame after the panel reports ready before reading its cards.
            yield return null;
            CharacterCard lNewCharacterCard = mMenuScene.equipCharacterScene.getNewCharacterCard();
            // Without a new character card, the card and slot guidance is skipped and the step
            // goes straight to the close button.
            if (lNewCharacterCard != null)
            {
                mTutorialScene.setFocusTarget(lNewCharacterCard.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top);
                mTutorialScene.showMessage(Lang.get(202),
                    TutorialScene.FocusAlign.Top);
                lCharactersPanel.equipCharacterView.lockScrollView(true);
                // Uses a real-time wait, because Time.timeScale is 0 here and a scaled wait would
                // not advance.
                yield return ralderix.CoroutineUtil.StartCoroutine(ralderix.CoroutineUtil.WaitForRealSeconds(1));
                // checkTap reads only touch input.
                while (!mTutorialManager.checkTap())
                {
                    yield return null;
                }
                CharacterCard lCurrentCard = mMenuScene.equipCharacterScene.getCurrentCharacterView();
                while (lCurrentCard.getData() != lNewCharacterCard.getData())
                {
                    yield return null;
                }
                // Closing is blocked while the equip guidance runs and allowed again before the
                // close button is focused.
                mMenuScene.equipCharacterScene.allowClose(false);
                CharacterCardSlot lEmtpySlot = lCharactersPanel.getEmpySlot();
                if (lEmtpySlot != null)
                {
                    mTutorialScene.swipeFocus(lNewCharacterCard.transform, lEmtpySlot.transform, true, TutorialScene.FocusAlign.Right);
                    mTutorialScene.setFocusFXVisble(false);
                    mTutorialScene.setMessageVisible(false);
                    while (true)
                    {
                        CharacterCard lTemp = mMenuScene.equipCharacterScene.getLastestEquippedCard();
                        if (lTemp.getData() == lNewCharacterCard.getData())
                        {
                            break;
                        }
                        yield return null;
                    }
                    mTutorialScene.stopSwipeFocus();
                }
                lCharactersPanel.equipCharacterView.lockScrollView(false);
            }
            mMenuScene.equipCharacterScene.allowClose(true);
            Button lBtnClosePanel = mMenuScene.equipCharacterScene.getCloseButton();
            mTutorialScene.setFocusTarget(lBtnClosePanel.transform, 1.5f);
            mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom);
            // Clicking close calls deactivate at once, and the loop below still waits for the
            // panel to go inactive before the final cleanup.
            lBtnClosePanel.onClick.AddListener(deactivate);
            while (lCharactersPanel.gameObject.activeSelf)
            {
                yield return null;
            }
            setCompleted(true);
            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
