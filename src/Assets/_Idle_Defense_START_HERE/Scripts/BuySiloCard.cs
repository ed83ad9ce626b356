/*
 * A store card for a piggy silo level with a price and currency symbol. setData fills the texts
 * and styles the button green, and pressing buy upgrades the player's silo only while its level is
 * still zero.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BuySiloCard : MonoBehaviour
    {
        [SerializeField]
        private Button mbtnBuy;
        [SerializeField]
        private Image mImgIcon;
        [SerializeField]
        private Text mTxtPrice;
        [SerializeField]
        private Text mTxtSiloValue;
        [SerializeField]
        private Text mTxtName;
        private int mSiloLevel;
        private float mPrice;
        private string mSymbol;


        public void setData(int pSiloLevel, float pPrice, string pCurrencySymbol)
        {
            // Each setData call adds another click listener to the button.
            mbtnBuy.onClick.AddListener(btnBuy_Pressed);
            mSiloLevel = pSiloLevel;
            mPrice = pPrice;
            mSymbol = pCurrencySymbol;
            mbtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
            mbtnBuy.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
            updateInfo();
        }

        private void updateInfo()
        {
            mTxtSiloValue.text = mSiloLevel.ToString();
            // The float price is joined directly to the symbol, so 4.99 with "$" shows as "4.99$".
            mTxtPrice.text = mPrice + mSymbol;
            mTxtName.text = "PIGGY " + mSiloLevel;
        }

        private void btnBuy_Pressed()
        {
            Debug.Log("Buy silo level: " + mSiloLevel);
            GamePlayGroup gamePlayGroup = GameData.getInstance().getGamePlayGroup();
            // A silo level above 0 counts as already unlocked; the press then only logs and
            // redraws. mSiloLevel is not changed, so the redrawn texts stay the same.
            bool previousSiloUnlocked = gamePlayGroup.getSiloLevel() > 0;
            if (!previousSiloUnlocked)
            {
                gamePlayGroup.upgradeSilo();
            }
            updateInfo();
        }
    }
}
