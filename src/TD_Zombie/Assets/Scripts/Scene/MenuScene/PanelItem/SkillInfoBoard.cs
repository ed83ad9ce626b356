/*
 * Popup describing the skill of whichever SkillIconViewer was clicked. It remembers the open slot
 * so a second click on the same slot closes it, and it moves its cursor under the clicked card.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class SkillInfoBoard : MonoBehaviour
    {
        public Text header1;
        public Text header2;
        public Text description;
        public RectTransform currsorTransform;

        /// <summary>
        /// -1 means the board is closed. No real slot matches it, so the next click always opens.
        /// </summary>
        private int mCurrentSlot = -1;

        public void showInfo(SkillIconViewer pCard, int pCurrentSlot)
        {
            // Clicking the slot that is already open closes the board instead of redrawing it.
            if (mCurrentSlot == pCurrentSlot)
            {
                hideBoard();
                return;
            }

            mCurrentSlot = pCurrentSlot;
            var data = pCard.getData();
            if (data != null)
            {
                UIHelper.setVisible(this, true);
                // Only the cursor's x follows the card's local x, and its y is kept.
                currsorTransform.anchoredPosition = new Vector2(pCard.transform.localPosition.x, currsorTransform.anchoredPosition.y);
                showSkillInfo(data);
            }
            else
            {
                hideBoard();
            }
        }

        public void updateInfo(SkillData pData)
        {
            // Refreshes only while the board is shown, so updates never reopen a hidden board.
            if (!gameObject.activeSelf)
            {
                return;
            }
            showSkillInfo(pData);
        }

        private void showSkillInfo(SkillData pData)
        {
            // For a non-collectable character, the name and description are hidden and the second
            // header shows a Lang text formatted with the unlock rank.
            var isCollectable = pData.getCharacter().isCollectable();
            UIHelper.setVisible(header1, isCollectable);
            UIHelper.setVisible(description, isCollectable);
            if (isCollectable)
            {
                UIHelper.setText(header1, pData.getName());
                UIHelper.setText(header2, pData.isActiveType() ? "ACTIVE" : "PASSIVE");
                UIHelper.setText(description, pData.getDescription());
            }
            else
            {
                UIHelper.setText(header2, ralderix.Utils.formatString(Lang.get(228), pData.getRankToUnlock()));
            }
        }

        public void hideBoard()
        {
            mCurrentSlot = -1;
            UIHelper.setVisible(this, false);
        }
    }
}
