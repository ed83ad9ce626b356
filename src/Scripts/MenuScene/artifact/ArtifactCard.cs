/*
 * Drives one card slot in an artifact row, which is in one of three states: empty, an owned
 * artifact with its icon and stars, or a buy offer with a rune cost. create links the card to its
 * row and to the artifact view and hooks the buy button. showEmptyCard, setData and showBuyCard
 * switch between states, and each starts from cleared data. Buying unlocks an artifact, opens the
 * purchase popup and subscribes to the popup's hide event, so that the artifact view refreshes
 * after the popup closes. The buy button's look and enabled flag follow whether the current runes
 * cover mCost.
 */
using ralderix;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ArtifactCard : MonoBehaviour
    {
        public Image iconImage;
        public Transform buyNewHub;
        public Button buttonBuy;
        public Text costText;

        public Button button;
        public RectTransform selfTransform;

        private ArtifactData mArtifactData;
        private ArtifactView mArtifactView;
        private ArtifactRowList mRowParent;
        public HorizontalLayoutGroup starsGrid;

        public System.Collections.Generic.List<Image> stars;

        private long mCost;

        public void setData(ArtifactData pArtifactData)
        {
            // showEmptyCard hides the buy hub and sets mArtifactData to null, so it has to run
            // before the new data is stored.
            this.showEmptyCard();
            mArtifactData = pArtifactData;
            UIHelper.setSprite(iconImage, mArtifactData.getIcon());
            UIHelper.setVisible(iconImage, true);
            // mCost still holds the value from the last showBuyCard, or 0 if there was none. Only
            // the hidden buy button's state is affected.
            upateCostView();

            this.displayStars2(mArtifactData.getStars());
        }

        public ArtifactData getData()
        {
            return mArtifactData;
        }

        public void setShowInfoOnclick(Action<ArtifactCard> pClickAtion)
        {
            // Clearing the listeners first means repeated calls replace the click handler instead
            // of stacking handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                pClickAtion(this);
            });
        }

        public ArtifactRowList getRowParent()
        {
            return mRowParent;
        }

        void Start()
        {
        }

        /// <summary>
        /// Call this once per card, before any other use. Each call adds another buy listener, and
        /// refresh and the purchase callback need mArtifactView.
        /// </summary>
        public ArtifactCard create(ArtifactRowList pRowParent, ArtifactView pArtifactView)
        {
            mRowParent = pRowParent;
            mArtifactView = pArtifactView;
            this.showEmptyCard();
            buttonBuy.onClick.AddListener(this.buyNewArtifact);
            return this;
        }

        public void showEmptyCard()
        {
            mArtifactData = null;
            UIHelper.setVisible(iconImage, false);
            UIHelper.setVisible(buyNewHub, false);
            this.displayStars2(0);
        }

        public void showBuyCard(long pCost)
        {
            mCost = pCost;
            mArtifactData = null;
            UIHelper.setVisible(iconImage, false);
            UIHelper.setVisible(buyNewHub, true);
            UIHelper.setText(costText, LogicGeneral.formatUnit(pCost.ToString(), 3));
            upateCostView();
            this.displayStars2(0);
        }

        private void buyNewArtifact()
        {
            GameData rGameData = GameData.getInstance();
            ArtifactGroup rArtifactGroup = rGameData.getArtifactGroup();
            // A null result means nothing was unlocked. In that case no popup is shown and no
            // achievement is counted.
            ArtifactData rArtifactData = rArtifactGroup.unlockNewArtifact(rGameData.getCurrencyGroup());
            if (rArtifactData != null)
            {
                MenuScene.instance.showPurchaseArtifactPanel(rArtifactData, transform.position);
                // The handler removes itself, so each purchase triggers one view refresh.
                MenuScene.instance.purchaseArtifactPopup.onDidHideEvent += onPurchaseArtifatSceneDidHide;

                rGameData.getObjectiveGroup().addAchievementCount((int)MilestoneType.UPGRADE_ARTIFACT, 1);
            }
        }

        private void onPurchaseArtifatSceneDidHide()
        {
            MenuScene.instance.purchaseArtifactPopup.onDidHideEvent -= onPurchaseArtifatSceneDidHide;
            // This refreshes the whole artifact view, not just this card.
            mArtifactView.refresh();
        }

        public void refresh()
        {
            mArtifactView.refresh();
        }

        private void upateCostView()
        {
            CurrencyGroup rCurrencyGroup = GameData.getInstance().getCurrencyGroup();
            // Example: with 500 runes, a cost of 300 gives an enabled green button, and a cost of
            // 600 gives a disabled grey one. With mCost still 0, the button is always enabled.
            if (rCurrencyGroup.getCurrentRune() >= mCost)
            {
                buttonBuy.enabled = true;
                buttonBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenSmall");
                buttonBuy.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("10581DFF");
            }
            else
            {
                buttonBuy.enabled = false;
                buttonBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenSmallDisable");
                buttonBuy.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("363636FF");
            }
        }

        private System.Collections.IEnumerator iESortStars()
        {
            yield return null;
            starsGrid.enabled = false;
            stars.Reverse();

            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].transform.SetSiblingIndex(i);
            }
        }



        private void displayStars2(int pNumberStar)
        {
            // The layout group is re-enabled so that it arranges the stars that populateStars15
            // fills in.
            starsGrid.enabled = true;
            SpritesCollection.populateStars15(stars, pNumberStar, starsGrid);
        }

        public Button getBuyButton()
        {
            return buttonBuy;
        }
    }
}
