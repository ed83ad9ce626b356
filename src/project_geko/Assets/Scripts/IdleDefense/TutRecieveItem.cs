/*
 * Pauses the game, points at the characters button and, if getCharacterRecievedNewItem returns a
 * card, sets that character's id as the equip view's target before the panel opens. Once the panel
 * is active it highlights that card, waits one real second and then a tap, and then waits until
 * the current character view holds the same data. If getSlotHasItem finds a slot, it gets the same
 * one-second-plus-tap highlight. Completion requires the card to exist, and the scroll lock is
 * released just before completing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ralderix;

namespace IdleDefense
{
    class TutRecieveItem : TutStep
    {
        public TutRecieveItem(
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

            Button btnTroop = mGameScene.btnCharactersPanel;
            mTutorialScene.focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () => {
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(203), TutorialScene.FocusAlign.TopLeft, true);
            });

            EquipCharacterScene charactersPanel = mMenuScene.equipCharacterScene;
            // The lookup runs while the characters panel may still be closed. With no such card,
            // the guided part is skipped and the step ends uncompleted.
            CharacterCard characterHasItem = charactersPanel.getCharacterRecievedNewItem();
            if (characterHasItem != null)
            {
                charactersPanel.equipCharacterView.setTargetId(characterHasItem.getData().getId());
                while (!charactersPanel.gameObject.activeSelf)
                {
                    yield return null;
                }
                yield return null;
                mTutorialScene.setMessageVisible(false);
                mTutorialScene.setFocusTarget(characterHasItem.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
                charactersPanel.equipCharacterView.lockScrollView(true);
                // WaitForRealSeconds is used since timeScale is 0. checkTap is polled only after
                // this second has passed.
                yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(1));
                while (!mTutorialManager.checkTap())
                {
                    yield return null;
                }

                CharacterCard currentCard = mMenuScene.equipCharacterScene.getCurrentCharacterView();
                // currentCard is fetched once, so this loop depends on that same card object's
                // data becoming the target character's data.
                while (currentCard.getData() != characterHasItem.getData())
                {
                    yield return null;
                }

                ItemSlot itemSlot = charactersPanel.getSlotHasItem();
                if (itemSlot != null)
                {
                    mTutorialScene.setFocusTarget(itemSlot.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.TopRight, Vector2.zero);
                    yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(1));
                    while (!mTutorialManager.checkTap())
                    {
                        yield return null;
                    }
                }
                // The scroll lock is released whether or not a slot was found.
                charactersPanel.equipCharacterView.lockScrollView(false);
                setCompleted(true);
            }

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
