/*
 * Store card that shows one ShopItemData and lets the player buy it. setData binds the item and
 * the owning StorePanel, and updateInfo fills the amount, name, icon, price and buy state. While
 * the card is enabled it listens for the item's onInfoChanged to redraw itself. A purchase goes
 * through GamePayment with a listener whose result lands in onPurchaseResult.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	public class ShopItemCard : MonoBehaviour
	{
		[SerializeField]
		private Image mImgIcon;

		[SerializeField]
		private Text mTxtName;

		[SerializeField]
		private Text mTxtRewadAmount;

		[SerializeField]
		private GameObject mItemLevel;

		[SerializeField]
		private Text mTxtItemLevel;

		[Header("Can buy")]
		[SerializeField]
		private GameObject mCanBuy;

		[SerializeField]
		private Button mBtnBuy;

		[SerializeField]
		private Text mTxtPrice;

		[Header("Can not buy")]
		[SerializeField]
		private GameObject mCanNotBuy;

		[SerializeField]
		private Text mTxtWhy;

		private StorePanel mStorePanel;
		private ShopItemData mShopItem;

		/// <summary>
		/// While set, btnBuy_Pressed returns at once. onPurchaseResult and endProcessing clear it.
		/// </summary>
		private bool mProcessing;

		private RGame mRGame
		{
			get
			{
				return RGame.getInstance();
			}
		}

		/// <summary>
		/// The OnEnable and OnDisable handlers pair up, so the card only reacts to item changes
		/// while it is enabled.
		/// </summary>
		private void OnEnable()
		{
			if (mShopItem != null)
			{
				mShopItem.onInfoChanged += onInfoChanged;
			}
		}

		private void OnDisable()
		{
			if (mShopItem != null)
			{
				mShopItem.onInfoChanged -= onInfoChanged;
			}
		}

		public void setData(ShopItemData pShopItem, StorePanel pStorePanel)
		{
			mBtnBuy.onClick.AddListener(btnBuy_Pressed);
			mStorePanel = pStorePanel;
			mShopItem = pShopItem;
			// Subscribes here only when the card is already active. An inactive card is subscribed
			// later by OnEnable, which avoids a second handler.
			if (isActiveAndEnabled)
			{
				mShopItem.onInfoChanged += onInfoChanged;
			}
			updateInfo();
			// Items with currency type 3 get their buy button dimmed and made non-interactive.
			if (mShopItem.currencyType == 3)
			{
				enableButton(mBtnBuy, false);
			}
		}

		private void updateInfo()
		{
			// The amount label appears only for rewards above 1, so single items show no count.
			if (mShopItem.rewardAmount > 1)
			{
				mTxtRewadAmount.SetActive(true);
				mTxtRewadAmount.text = mShopItem.rewardAmount.ToString();
			}
			else
			{
				mTxtRewadAmount.SetActive(false);
			}
			// The name comes from Lang only when idName is positive. An empty name hides the
			// label.
			string itemName = mShopItem.idName > 0 ? Lang.get(mShopItem.idName) : string.Empty;
			mTxtName.SetActive(!(string.IsNullOrEmpty(itemName)));
			mTxtName.text = itemName;

			mImgIcon.sprite = mShopItem.getIcon();
			mImgIcon.SetNativeSize();
			mTxtPrice.text = mShopItem.getDisplayPrice();

			// For reward type 17 the level label shows the silo level plus one. Example: level 1
			// shows "2" and stays buyable; level 2 or higher replaces buying with "MAX LEVEL".
			if (mShopItem.rewardType == 17)
			{
				mItemLevel.SetActive(true);
				int currentLevel = GameData.getInstance().getGamePlayGroup().getSiloLevel();
				mTxtItemLevel.text = (currentLevel + 1).ToString();
				if (currentLevel >= 2)
				{
					setActiveBuy(false);
					mTxtWhy.text = "MAX LEVEL";
					mTxtWhy.color = Color.white;
					mTxtName.SetActive(false);
				}
				else
				{
					mTxtName.SetActive(true);
					setActiveBuy(true);
				}
			}
			else
			{
				mItemLevel.SetActive(false);
				setActiveBuy(true);
			}
		}

		/// <summary>
		/// Switches between the buy group and the "why not" group. Turning buying on also resets
		/// the button's cached sprite and outline colour.
		/// </summary>
		private void setActiveBuy(bool pValue)
		{
            if (pValue)
            {
				mCanBuy.SetActive(true);
				mCanNotBuy.SetActive(false);

                mBtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
                mBtnBuy.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("10581DFF");
			}
            else
            {
				mCanBuy.SetActive(false);
				mCanNotBuy.SetActive(true);
			}
		}

		private void btnBuy_Pressed()
		{
			if (mProcessing)
			{
				return;
			}

            GamePaymentListener listener = new GamePaymentListener();
            listener.onBuySuccessed = (packageName) =>
            {
                onPurchaseResult(true);
            };
            listener.onBuyFailed = (message) =>
            {
                onPurchaseResult(false);
            };
            GamePayment.getInstance().purchase(mShopItem.iapPackage, listener);
        }

        /// <summary>
        /// A failed purchase only clears the processing flag. A success either raises
        /// UpgradeSiloEvent with an effect at the button (reward type 17) or closes the store.
        /// </summary>
        private void onPurchaseResult(bool pSuccessed)
		{
			mProcessing = false;
			if (pSuccessed)
			{
				if (mShopItem.rewardType == 17)
				{
                    mRGame.getEventDispatcher().raise(new UpgradeSiloEvent());
                    CanvasFX.playUpgradeFX(mBtnBuy.transform.position);
				}
                else {
                    mStorePanel.hidePanel();
                }
               
			}
		}

		private void endProcessing()
		{
			mProcessing = false;
		}

		private void onInfoChanged()
		{
			updateInfo();
		}

		private void enableButton(Button pButton, bool pValue)
		{
			var cg = pButton.GetComponent<CanvasGroup>();
			if (cg == null) cg = pButton.gameObject.AddComponent<CanvasGroup>();
			if (!pValue)
			{
				cg.alpha = 0.65f;
				cg.interactable = false;
			}
			else
			{
				cg.alpha = 1;
				cg.interactable = true;
			}
		}
	}
}
