/*
 * Builds one horizontal row of artifact cards from a prefab. It sizes the row's LayoutElement to
 * fit the cards, and fitHeight can extend that height so an info board fits under the row.
 */
using UnityEngine.UI;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class ArtifactRowList : MonoBehaviour
    {
        public LayoutElement layoutElement;
        public HorizontalLayoutGroup listHub;
        public ArtifactCard artifactCardPrefab;

        private ArtifactCard[] mCardsArray;
        private float mItemHeight;

        public ArtifactCard[] getCardsArray()
        {
            return mCardsArray;
        }

        public float getItemHeight()
        {
            return mItemHeight;
        }

        /// <summary>
        /// nCards must be at least 1, because the size of card 0 is read afterwards. Cards are
        /// named after the prefab with their index, for example "_0" and "_1".
        /// </summary>
        public ArtifactRowList create(ArtifactView pArtifactView, int nCards)
        {
            mCardsArray = new ArtifactCard[nCards];
            for (int i = 0; i < nCards; i++)
            {
                ArtifactCard rArtifactCard = UIHelper.instantiate<ArtifactCard>(
                    artifactCardPrefab, listHub.transform).create(this, pArtifactView);
                mCardsArray[i] = rArtifactCard;
                rArtifactCard.name = artifactCardPrefab.name + "_" + i;
            }

            Vector2 itemSize = mCardsArray[0].selfTransform.sizeDelta;
            float itemWidth = itemSize.x;
            mItemHeight = itemSize.y;
            float spacingX = listHub.spacing;
            // Example: 3 cards 100 wide with spacing 10 give 3*100 + 10*2 = 320.
            layoutElement.preferredWidth = itemWidth * nCards + spacingX * (nCards - 1);
            this.fitHeight(0f);
            return this;
        }

        /// <summary>
        /// Passing 0 collapses the row back to exactly one card's height.
        /// </summary>
        public void fitHeight(float pExtends)
        {
            layoutElement.preferredHeight = mItemHeight + pExtends;
        }
    }
}
