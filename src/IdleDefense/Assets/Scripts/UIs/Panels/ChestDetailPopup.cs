/*
 * Shows a chest's name and reward list, and opens the chest from the Buy button. The button opens
 * for free when the cost is 0, uses a stocked chest when one is held, and otherwise charges the
 * gem cost. setInfo must run before the popup is used. It loads the stock count, picks the button
 * state through checkAvailableToOpen or checkPrice, and fills the texts. openChest hides the
 * popup, shows the reward panel and raises OpenedChestEvent on success.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ChestDetailPopup : BasePanel
    {
        public Text chestName;
        public Text chestDescription;
        public Text txtChestCost;
        public Image imgCurrencyIcon;
        public Button buttonBuy;
		
        int mChestType;
		int mChestCost;
		bool mIsFree;
		int mQuantity;
		[SerializeField] private ChestAnimation mChestAnimation;
		private MenuScene mMenuScene
		{
			get {
				return MenuScene.instance;
			}
		}

        protected void Start()
        {
            mType = Type.Popup;
			// Uses whatever mChestType holds at that moment, which is 0 if setInfo has not been
			// called yet.
			mChestAnimation.setType(mChestType);
        }
        public void setInfo(int pChestType, int pChestCost)
        {
            mChestType = pChestType;
			mChestCost = pChestCost;
			mQuantity = GameData.getInstance().getRewardGroup().getChestQuantity(mChestType);
			// The gem-price look is applied only when the chest cannot be opened from stock or for
			// free.
			if(!checkAvailableToOpen()) checkPrice();

            List<ChestRewardData> listChestInfo = GameData.getInstance().getRewardGroup().getRewardOfChest(mChestType);

                // The first description replaces the old text and the rest are added on new lines.
                // An empty list leaves the previous chest's text in place.
                for (int i = 0; i < listChestInfo.Count; i++)
                {
                    if (i == 0)
                    {
                    chestDescription.text = listChestInfo[i].description;
                    }
                    else
                    {
                    chestDescription.text += "\n" + listChestInfo[i].description;
                    }
			            
                }

            // Only types 0 to 2 have names; any other type keeps the previous name.
            switch (mChestType)
            {
                case 0:
                    chestName.text = "WODDEN CHEST";
                    break;
                case 1:
                    chestName.text = "SILVER CHEST";
                    break;
                case 2:
                    chestName.text = "GOLDEN CHEST";
                    break;
            };
			mChestAnimation.setType(mChestType);
        }

		public override void initialize() {
			base.initialize();
			buttonBuy.onClick.AddListener(openChest);
		}

		bool checkAvailableToOpen()
		{
			if(mQuantity > 0 || mChestCost == 0) {
					imgCurrencyIcon.gameObject.SetActive(false);
					txtChestCost.text = "Open";
					buttonBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
					buttonBuy.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
					buttonBuy.enabled = true;
			} else {
					imgCurrencyIcon.gameObject.SetActive(true);
					txtChestCost.text = mChestCost.ToString();
			}

			// Only a zero cost marks the chest free. A stocked chest with a cost is opened through
			// the stock branch in openChest instead.
			if(mChestCost == 0) {
				mIsFree = true;
			} else {
				mIsFree = false;
			}
					
			return mQuantity > 0 || mChestCost == 0;
		}

		protected override void onDidShow() {
            base.onDidShow();
			mChestAnimation.close();
        }

		void openChest() {
			if(!active) return;
			bool success = false;
			RewardGroup rewardGroup = GameData.getInstance().getRewardGroup();
			CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
			NetBigInteger cost = NetBigInteger.create(mChestCost);
			
			// Branches are tried in order: free, then stock, then gems. A failed gem payment
			// leaves the popup open with no effect.
			if(mIsFree) {
				gameObject.SetActive(false);
				mMenuScene.showChestRewardPanel(mChestType);
				success = true;
				// Opening the free chest restarts its free-chest cooldown.
				GameData.getInstance().getRewardGroup().cooldownFreeChest(false);
				RFirebaseAnalytics.LogEvent("open_chest_free");
			} else if(mQuantity > 0) {
				rewardGroup.addChestToStock(mChestType, -1);	
				gameObject.SetActive(false);
				mMenuScene.showChestRewardPanel(mChestType);
				success = true;
			} else if(currencyGroup.payGem(NetBigInteger.create(mChestCost))) {
				gameObject.SetActive(false);
				mMenuScene.showChestRewardPanel(mChestType);
				success = true;
				string chestType = string.Empty;
				if(mChestType == 0) chestType = "Wooden";
				else if(mChestType == 1) chestType = "Silver";
				else if(mChestType == 2) chestType = "Golden";
				RFirebaseAnalytics.LogEvent("buy_chest", new Parameter("chest_name", chestType));
				RFirebaseAnalytics.LogEvent("total_gem_spent_to_chests", "total_gem", mChestCost);
			}
			// Only wooden chests (type 0) count toward daily quest 5, and any successful open
			// raises the event.
			if(success && mChestType == 0) GameData.getInstance().getObjectiveGroup().addDailyQuestCount(5, 1);
			if(success) {
				RGame.getInstance().getEventDispatcher().raise(new OpenedChestEvent(){chestType = mChestType});
			}
		}

		private void checkPrice() {
			CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
			// Sets the button by whether the gem cost can be paid, without spending any gems.
			if(currencyGroup.canPayGem(NetBigInteger.create(mChestCost))) {
				buttonBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
				buttonBuy.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("6A1370FF");
				buttonBuy.enabled = true;
			} else {
				buttonBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
				buttonBuy.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
				buttonBuy.enabled = false;
			}				
		}
    }
}
