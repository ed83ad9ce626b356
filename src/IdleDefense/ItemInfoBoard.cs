/*
 * Shows a board with the name and info of a tapped item, with the cursor moved under the tapped
 * card. Tapping the same item again, or a slot with no buff-effect item, hides the board.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class ItemInfoBoard : MonoBehaviour
    {
        public Text header1;
        public Text header2;
        public Text description;
        public RectTransform currsorTransform;

        private int mCurrentSlot;
        /// <summary>
        /// Id of the item being shown, or -1 when the board is hidden; showInfo compares against it
        /// to toggle.
        /// </summary>
        private int mDataIsDisplaying = -1;

        internal int getCurrentSlot()
        {
            return mCurrentSlot;
        }

        public void showInfo(ItemSlot pCard, int pCurrentSlot)
        {
            mCurrentSlot = pCurrentSlot;

            var data = pCard.getData();

            if (data != null && data.hasBuffEffect())
            {
                // A tap on the item already shown hides the board: tapping id 7 twice shows it and
                // then hides it, and tapping id 9 afterwards switches to id 9.
                if (mDataIsDisplaying == data.getId())
                {
                    hideBoard();
                    return;
                }
                else
                {
                    mDataIsDisplaying = data.getId();
                    this.setVisible(true);

                    // Only x is taken from the card's local position; the cursor's y stays as it
                    // was.
                    currsorTransform.anchoredPosition = new Vector2(pCard.transform.localPosition.x, currsorTransform.anchoredPosition.y);

                    showItemInfo(data);
                }                
            }
            else
            {
                hideBoard();
            }
        }

        public void updateInfo(ItemData pData)
        {
            // Refreshes the text only while the board is active, so updates sent to a hidden board
            // are dropped.
            if (!gameObject.activeSelf)
            {
                return;
            }

            showItemInfo(pData);
        }

        private void showItemInfo(ItemData pData)
        {
            header1.setText("ITEM");
            header2.setText(pData.getName());
            description.setText(pData.getInfo());
        }

        public void hideBoard()
        {
            mDataIsDisplaying = -1;
            this.setVisible(false);
        }
    }
}
