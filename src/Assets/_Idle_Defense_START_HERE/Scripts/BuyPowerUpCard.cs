/*
 * A store card for a power-up that is used from owned stock or bought with gems. setData binds the
 * data, the store panel and the card's list index, and fills icon, description and name. OnEnable
 * caches the button's Image and child Outline, subscribes to data changes and gem events, and
 * refreshes. The button style depends on stock first and gem affordability second. For the gold
 * boost, the description shows an offline-gold amount computed a few frames after enabling, and
 * that amount is passed to the boost when used and shown in its effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BuyPowerUpCard : MonoBehaviour
    {
        [Space(5)]
        [SerializeField]
        private Image mImgItemIcon;
        [SerializeField]
        private Text mTxtDescription;
        [SerializeField]
        private Text mTxtPrice;
        [SerializeField]
        private Text mTxtQuantity;
        [SerializeField]
        private Text mTxtName;
        [SerializeField]
        private Button mBtnBuy;
        [SerializeField]
        private Image mImgCurrencyIcon;
        private PowerUpData mPowerUpData;
        private bool mInitialzed;
        private StorePanel mStorePanel;
        /// <summary>
        /// Offline-gold amount shown for the gold boost; null until iEConvertGold has run.
        /// </summary>
        private NetBigInteger mGold;
        /// <summary>
        /// Cached in OnEnable. checkQuantity and checkPrice write through this and mOulineText, so
        /// they cannot run before OnEnable.
        /// </summary>
        private Image mButtonSprite;
        private Outline mOulineText;
        /// <summary>
        /// The card's position in the store list; it sets how many frames iEConvertGold waits.
        /// </summary>
        private int mIndex;

        private RGame mRGame
        {
            get { return RGame.getInstance(); }
        }

        public void setData(PowerUpData pPowerUpData, StorePanel pStorePanel, int pIndex)
        {
            mPowerUpData = pPowerUpData;
            if (isActiveAndEnabled)
            {
                // Only when already active; otherwise OnEnable subscribes once the data is set,
                // which avoids a double subscription.
                mPowerUpData.onInfoChanged += onInfoChanged;
            }
            mStorePanel = pStorePanel;
            mIndex = pIndex;
            mBtnBuy.onClick.AddListener(btnBuy_Pressed);
            mImgItemIcon.sprite = mPowerUpData.getIcon();
            // Cleared so an amount computed for earlier data is not reused; updateGoldValue
            // recomputes it on enable.
            mGold = null;
            mTxtDescription.text = mPowerUpData.getDescription();
            // Ids of 0 or less skip the lookup, and an empty localized result also falls back to
            // the default name.
            string displayedName = mPowerUpData.getIdName() > 0 ? Lang.get(mPowerUpData.getIdName()) : string.Empty;
            if (string.IsNullOrEmpty(displayedName))
            {
                mTxtName.text = mPowerUpData.getDefaultName();
            }
            else
            {
                mTxtName.text = displayedName;
            }
            // setData does not redraw the button itself; that happens in OnEnable or on an
            // onInfoChanged event.
            mInitialzed = true;
        }

        private void OnEnable()
        {
            if (mPowerUpData != null)
            {
                mPowerUpData.onInfoChanged += onInfoChanged;
            }
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged);
            }
            if (mButtonSprite == null)
            {
                mButtonSprite = mBtnBuy.GetComponent<Image>();
            }
            if (mOulineText == null)
            {
                mOulineText = mBtnBuy.GetComponentInChildren<Outline>();
            }
            updateInfo();
            updateGoldValue();
        }

        private void OnDisable()
        {
            if (mPowerUpData != null)
            {
                mPowerUpData.onInfoChanged -= onInfoChanged;
            }
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
            }
        }

        private void updateInfo()
        {
            if (!mInitialzed)
                return;
            if (!checkQuantity())
                checkPrice();
        }

        private void updateGoldValue()
        {
            if (!mInitialzed)
                return;
            if (mPowerUpData.getType() == PowerUpGroup.BOOST_GOLD)
                StartCoroutine(iEConvertGold());
        }

        /// <summary>
        /// Waits mIndex + 1 frames before computing, so card 0 waits one frame and card 2 waits
        /// three, spreading the calculation across frames. The boost's duration in seconds is then
        /// converted to an offline-gold amount and shown in place of the description.
        /// </summary>
        private IEnumerator iEConvertGold()
        {
            for (int i = 0; i < mIndex + 1; i++)
            {
                yield return null;
            }
            long duration = mPowerUpData.getSecondsDuration();
            mGold = LogicGeneral.calcOfflineGold(duration, -1);
            mTxtDescription.text = LogicGeneral.formatUnit(mGold);
        }

        /// <summary>
        /// Returns true when any power-up is owned. With stock 2 the button reads USE beside "x2",
        /// green and enabled. With stock 0 the count is cleared and the gem price is shown with its
        /// icon, leaving the button style to checkPrice.
        /// </summary>
        private bool checkQuantity()
        {
            int stock = mPowerUpData.getQuantityInStock();
            if (stock > 0)
            {
                mTxtQuantity.text = string.Format("x{0}", stock);
                mTxtPrice.text = "USE";
                mImgCurrencyIcon.gameObject.SetActive(false);
                mBtnBuy.enabled = true;
                mButtonSprite.sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
                mOulineText.effectColor = Utils.hexToColor("10581DFF");
            }
            else
            {
                mTxtQuantity.text = string.Empty;
                UIHelper.setText(mTxtPrice, mPowerUpData.getGemPrice().ToString());
                mImgCurrencyIcon.gameObject.SetActive(true);
            }
            return stock > 0;
        }

        private void checkPrice()
        {
            CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
            if (cg.canPayGem(NetBigInteger.create(mPowerUpData.getGemPrice())))
            {
                mBtnBuy.enabled = true;
                mButtonSprite.sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
                mOulineText.effectColor = Utils.hexToColor("6A1370FF");
            }
            else
            {
                mBtnBuy.enabled = false;
                mButtonSprite.sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                mOulineText.effectColor = Utils.hexToColor("363636FF");
            }
        }

        /// <summary>
        /// With stock 0 the power-up is bought with gems and applied at once, passing 0 to use or
        /// useOfflineGold. With stock above 0 one owned unit is used instead, passing 1. If payment
        /// fails, nothing happens.
        /// </summary>
        private void btnBuy_Pressed()
        {
            int stock = mPowerUpData.getQuantityInStock();
            if (stock == 0)
            {
                CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
                if (cg.payGem(NetBigInteger.create(mPowerUpData.getGemPrice())))
                {
                    // Analytics are logged only after a successful payment, first the purchase and
                    // then the gem total for the power-up's type.
                    RFirebaseAnalytics.LogEvent("buy_power_up", new Firebase.Analytics.Parameter("power_up_name", mPowerUpData.getDefaultName()));
                    switch (mPowerUpData.getType())
                    {
                        case PowerUpGroup.AUTO_SKILL:
                            mPowerUpData.use(0);
                            RFirebaseAnalytics.LogEvent("total_gem_spent_to_auto_skill", "total_gem", mPowerUpData.getGemPrice());
                            break;
                        case PowerUpGroup.BOOST_DAMAGE:
                            mPowerUpData.use(0);
                            RFirebaseAnalytics.LogEvent("total_gem_spent_to_boost_dmg", "total_gem", mPowerUpData.getGemPrice());
                            break;
                        case PowerUpGroup.BOOST_GOLD:
                            mPowerUpData.useOfflineGold(0, mGold);
                            RFirebaseAnalytics.LogEvent("total_gem_spent_to_gold", "total_gem", mPowerUpData.getGemPrice());
                            break;
                        case PowerUpGroup.SPEED_UP:
                            mPowerUpData.use(0);
                            RFirebaseAnalytics.LogEvent("total_gem_spent_to_speed_up", "total_gem", mPowerUpData.getGemPrice());
                            break;
                    }
                    // The paid branch does not call updateInfo here.
                    playFX(mPowerUpData.getType() == PowerUpGroup.BOOST_GOLD);
                }
            }
            else
                if (stock > 0)
                {
                if (mPowerUpData.getType() != PowerUpGroup.BOOST_GOLD)
                {
                    mPowerUpData.use(1);
                    playFX(false);
                }
                else
                {
                    mPowerUpData.useOfflineGold(1, mGold);
                    // Starts a fresh gold calculation; it finishes a frame or more later, so
                    // playFX below still shows the amount that was just used.
                    updateGoldValue();
                    playFX(true);
                }
                updateInfo();
            }
        }

        /// <summary>
        /// Only one custom effect is tracked per store panel: the previous one is cleared and
        /// disabled before the new one is stored in mStorePanel.customFX.
        /// </summary>
        private void playFX(bool isGold)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
            if (mStorePanel.customFX != null)
            {
                mStorePanel.customFX.clear();
                mStorePanel.customFX.enabled = false;
            }
            if (isGold)
            {
                // The gold effect carries the formatted mGold amount as its label; other power-ups
                // use the star effect.
                mStorePanel.customFX = CanvasFX.playGoldMinimalFX(mImgItemIcon.transform.position, LogicGeneral.formatUnit(mGold));
            }
            else
            {
                mStorePanel.customFX = CanvasFX.playStarMinimalFX(mImgItemIcon.transform.position);
            }
        }

        private void onInfoChanged()
        {
            updateInfo();
        }

        private void onGemChanged(GemChangeEvent e)
        {
            if (!checkQuantity())
                checkPrice();
        }

        internal PowerUpData getData()
        {
            return mPowerUpData;
        }

        internal Button getBuyButton()
        {
            return mBtnBuy;
        }
    }
}
