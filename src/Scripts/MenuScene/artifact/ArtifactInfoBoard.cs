/*
 * Shows a details board for the selected artifact card: its name, description and upgrade cost,
 * plus a remake button. create must run first; it hooks the button and starts the board hidden.
 * showInfo moves the board into the card's row and grows that row by 120 to make room. It also
 * shrinks the previously used row back, so at most one row is extended at a time. Remake asks
 * LogicGeneral for a reroll result and opens the reroll panel only when the current artifact is
 * upgradeable.
 */
using UnityEngine.UI;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class ArtifactInfoBoard : MonoBehaviour
    {
        public Text artifactName;
        public Text artifactRarity;

        public Text artifactDescription;
        public Text artifactRemakeCost;
        public Button buttonRemake;

        public RectTransform currsorTransform;

        public RectTransform selfTransform;

        private ArtifactCard mArtifactCard;
        private ArtifactRowList mArtifactRow;

        private long mCost;
        private bool mFirstTimeReroll;

        /// <summary>
        /// Returns this so the call can be chained.
        /// </summary>
        public ArtifactInfoBoard setFirstTimeReroll(bool pFirst)
        {
            mFirstTimeReroll = pFirst;

            return this;
        }

        public void create()
        {
            buttonRemake.onClick.AddListener(this.rerollArtifact);
            this.hideBoard();
        }

        public void showInfo(ArtifactCard pCard)
        {
            mArtifactCard = pCard;
            ArtifactData rArtifactData = mArtifactCard.getData();
            if (rArtifactData != null)
            {
                // Unity's bool conversion is false for an unassigned or destroyed row.
                if (mArtifactRow)
                {
                    mArtifactRow.fitHeight(0f);
                    mArtifactRow = null;
                }
                // change parent
                mArtifactRow = pCard.getRowParent();
                // The row's preferred height becomes its item height plus 120, which leaves space
                // for the board.
                mArtifactRow.fitHeight(120f);
                
                // The board is reparented into the row and then placed 345 units down, relative to
                // the row.
                transform.SetParent(mArtifactRow.transform);
                UIHelper.setVisible(this, true);
                selfTransform.anchoredPosition = new Vector3(0, -345, 0);

                // The pointer moves horizontally to the card's local x. Its own y is kept.
                currsorTransform.anchoredPosition = new Vector2(pCard.transform.localPosition.x, currsorTransform.anchoredPosition.y);

                UIHelper.setText(artifactName, rArtifactData.getName());
                UIHelper.setText(artifactDescription, rArtifactData.getInfo());
                // The rarity text is always hidden by this method.
                UIHelper.setVisible(artifactRarity, false);
                mCost = rArtifactData.getUpgradeCost();
                upateCostView();
            }
            else
            {
                // Empty and buy cards carry no data, so selecting one closes the board.
                this.hideBoard();
            }
        }

        private void rerollArtifact()
        {
            if (mArtifactCard != null)
            {
                GameData rGameData = GameData.getInstance();
                ArtifactGroup rArtifactGroup = rGameData.getArtifactGroup();
                ArtifactData rCurrentArtifact = mArtifactCard.getData();
                ArtifactData rNewArtifactData = LogicGeneral.calcRerollArtifact(rCurrentArtifact, rArtifactGroup, mFirstTimeReroll);
                // The first-time flag is used up by the reroll calculation even when the
                // upgradeable check below fails and no panel opens.
                mFirstTimeReroll = false;
                if (rCurrentArtifact.checkUpgradeable(rGameData.getCurrencyGroup(), rArtifactGroup))
                {
                    MenuScene.instance.showRerollArtifactPanel(rCurrentArtifact, rNewArtifactData, mArtifactCard);
                }

            }
        }

        public void hideBoard()
        {
            if (mArtifactRow)
            {
                mArtifactRow.fitHeight(0f);
                mArtifactRow = null;
            }
            UIHelper.setVisible(this, false);
        }

        private void upateCostView()
        {
            UIHelper.setText(artifactRemakeCost, LogicGeneral.formatUnit(mCost.ToString(), 3));

            CurrencyGroup rCurrencyGroup = GameData.getInstance().getCurrencyGroup();
            // Example: with 1000 runes, a cost of 800 gives an enabled green button, and a cost of
            // 1200 gives a disabled, dimmed one.
            if (rCurrencyGroup.getCurrentRune() >= mCost)
            {
                buttonRemake.enabled = true;
                buttonRemake.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
                buttonRemake.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("10581DFF");
            }
            else
            {
                buttonRemake.enabled = false;
                buttonRemake.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                buttonRemake.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("363636FF");
            }
        }
    }
}
