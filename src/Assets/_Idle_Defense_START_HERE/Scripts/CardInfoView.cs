/*
 * Draws a character card's rank, collection progress bar, frame and status from a CharacterData.
 * setData stores the data and redraws at once, returning this so calls can be chained, for example
 * with setVisible; refresh redraws from the stored data. Nothing is drawn while the data is null,
 * and the frame, rank text and bar are each skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class CardInfoView : MonoBehaviour
    {
        public Text rankText;
        public Image cardProgress;
        public RectTransform cardProgressRoot;
        public Image cardProgressFrame;
        public Text cardCollectStatus;

        [HeaderAttribute("Assign Fields")]
        public Sprite normalProgressFrame;

        public Sprite rareProgressFrame;
        public Sprite epicProgressFrame;
        public Sprite lockProgressFrame;

        private CharacterData mData;

        public CardInfoView setData(CharacterData pData)
        {
            mData = pData;
            updateInfo();
            return this;
        }

        public CardInfoView setVisible(bool pVisible)
        {
            UIHelper.setVisible<Text>(rankText, pVisible);
            UIHelper.setVisible<Image>(cardProgress, pVisible);
            UIHelper.setVisible<RectTransform>(cardProgressRoot, pVisible);
            UIHelper.setVisible<Image>(cardProgressFrame, pVisible);
            UIHelper.setVisible<Text>(cardCollectStatus, pVisible);
            return this;
        }

        private void updateInfo()
        {
            bool isDataValid = mData != null;
            if (isDataValid)
            {
                if (cardProgressFrame != null)
                {
                    // Locked cards use the lock frame. Unlocked cards, or any card when no lock
                    // sprite is assigned, use the rarity frame: 1 gives rare, 2 gives epic, any
                    // other value normal.
                    Sprite sp = lockProgressFrame;
                    if (mData.isUnlocked() || sp == null)
                    {
                        int rarity = mData.getRarity();
                        if (rarity == 1) sp = rareProgressFrame;
                        else if (rarity == 2) sp = epicProgressFrame;
                        else sp = normalProgressFrame;
                    }
                    UIHelper.setSprite(cardProgressFrame, sp);
                }

                if (rankText)
                {
                    // The rank appears only for unlocked or collectable cards, and is shown as at
                    // least 1, so rank 0 displays "1".
                    UIHelper.setVisible<Text>(rankText, mData.isUnlocked() || mData.isCollectable());
                    UIHelper.setText(rankText, Utils.formatString("{0}", MathUtils.max(1, mData.getCurrentRank())));
                    Outline outline = rankText.GetComponent<Outline>();
                    if (outline)
                    {
                        // Locked cards get a black outline rather than the rarity colour.
                        if (mData.isUnlocked())
                        {
                            outline.effectColor = LogicGeneral.getRarityColorOutline(mData.getRarity());
                        }
                        else
                        {
                            outline.effectColor = Color.black;
                        }
                    }
                }
                if (cardProgress != null)
                {
                    cardProgress.color = LogicGeneral.getRarityColor(mData.getRarity());
                    Vector2 sizeDelta = cardProgress.rectTransform.sizeDelta;
                    // The bar width is the collected progress times the root's width, keeping the
                    // bar's height. Progress 0.4 with a root 300 wide gives a width of 120.
                    cardProgress.rectTransform.sizeDelta = new Vector2(mData.getCollectedProgress() * cardProgressRoot.sizeDelta.x, sizeDelta.y);
                }
                UIHelper.setVisible<Text>(cardCollectStatus, mData.isUnlocked() || mData.isCollectable());
                UIHelper.setText(cardCollectStatus, mData.getCardCollectStatus());
            }
        }

        /// <summary>
        /// Redraws from the stored data; with no data set, nothing changes.
        /// </summary>
        public void refresh()
        {
            setData(mData);
        }
    }
}
