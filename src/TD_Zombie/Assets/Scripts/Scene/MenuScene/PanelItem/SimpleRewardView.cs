/*
 * Small reward tile showing an icon, an amount text formatted by DisplayType, and a row of stars.
 * setShow applies everything in one call, and the individual setters can also be used alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class SimpleRewardView : MonoBehaviour
    {
        public enum DisplayType
        {
            minutes,
            seconds,
            number
        }

        public Image imgIcon;

        [SerializeField]
        private Text txtAmountType1;

        [SerializeField]
        private Text txtAmountType2;

        [SerializeField]
        private DisplayType displayType = DisplayType.minutes;

        [SerializeField]
        private HorizontalLayoutGroup mStarsGrid;

        [SerializeField]
        private List<Image> mImgStars;

        public void setShow(Sprite pIcon, string pAmount, bool pIsType1, Color pTextColor, DisplayType pDisplayType, int pStarCount = 0)
        {
            // displayType is stored before setAmount runs, because the suffix chosen there depends
            // on it.
            displayType = pDisplayType;
            setAmount(pIsType1, pAmount);
            setIcon(pIcon);
            setTextColor(pTextColor);
            // Stars are filled in by SpritesCollection from the count, which defaults to 0.
            SpritesCollection.populateStars15(mImgStars, pStarCount, mStarsGrid);
        }

        public void setAmount(bool pIsType1, string pValue)
        {
            string text1 = string.Empty;
            // An amount of exactly "1" leaves the text empty. Otherwise minutes turns "5" into
            // "5m", seconds turns it into "5s", and number gives "x" followed by formatUnit's
            // output.
            if (pValue != "1")
            {
                switch (displayType)
                {
                    case DisplayType.minutes:
                        text1 += pValue + "m";
                        break;

                    case DisplayType.seconds:
                        text1 += pValue + "s";
                        break;

                    case DisplayType.number:
                        text1 += "x" + LogicGeneral.formatUnit(pValue, 3);
                        break;
                }
            }

            // Only one of the two labels is visible at a time, and the chosen one receives the
            // text.
            if (pIsType1)
            {
                txtAmountType1.SetActive(true);
                txtAmountType2.SetActive(false);
                txtAmountType1.text = text1;
            }
            else
            {
                txtAmountType2.SetActive(true);
                txtAmountType1.SetActive(false);
                txtAmountType2.text = text1;
            }
        }

        public void setIcon(Sprite pIcon)
        {
            imgIcon.sprite = pIcon;
            imgIcon.SetNativeSize();
            RectTransform trans = imgIcon.GetComponent<RectTransform>();
            // Only the width is checked, but both sides are forced. Example: a native 120x200 icon
            // becomes 150x150, while a 160x90 one keeps its size.
            if (trans.sizeDelta.x < 150f)
            {
                trans.sizeDelta = new Vector2(150, 150);
            }
        }

        public void setTextColor(Color color)
        {
            txtAmountType1.color = color;
            txtAmountType2.color = color;
        }
    }
}
