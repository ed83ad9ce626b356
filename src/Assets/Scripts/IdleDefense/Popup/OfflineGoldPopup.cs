/*
 * Shows the gold earned while the player was away, animating the amount and a silo fill bar, and
 * lets the player collect it as is or doubled after a video ad. setInfo must supply the amount
 * before either button is used. Both collect paths raise CollectOfflineGoldEvent through the
 * game's event dispatcher. The mSelected flag links the buttons to hidePanel, so closing the popup
 * without a choice still collects the plain amount. The silo button opens the store, and a
 * listener on UpgradeSiloEvent keeps the silo label and button visibility in step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class OfflineGoldPopup : BasePanel
    {
        [SerializeField]
        private Text mTxtGoldValue;

        [SerializeField]
        private Button mBtnConfirm;

        [SerializeField]
        private Button mBtnX2ByAd;

        //Upgrade silo
        [SerializeField]
        private Button mBtnUpgradeSilo;

        [SerializeField]
        private Text mTxtSiloLevel;

        [SerializeField]
        private Image mImgSiloFillMask;

        /// <summary>
        /// Amount given to setInfo; the ad path doubles it in place before raising the event.
        /// </summary>
        private ralderix.NetBigInteger mOfflineGold;

        /// <summary>
        /// True once a collect path has run; hidePanel reads it to choose between collecting and
        /// simply closing.
        /// </summary>
        private bool mSelected;

        private ralderix.RGame mRGame
        {
            get
            {
                return ralderix.RGame.getInstance();
            }
        }

        private GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Cleared on every enable, so each showing of a reused panel starts with no choice
            // made.
            mSelected = false;
        }

        public override void initialize()
        {
            base.initialize();
            mType = Type.Popup;
            mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
            mBtnX2ByAd.onClick.AddListener(btnX2ByAd_Pressed);

            mBtnUpgradeSilo.onClick.AddListener(btnUpgradeSilo_Pressed);
            // Levels below 2 keep the upgrade button visible and subscribe to upgrades; from 2 on,
            // the button hides and no listener is added. The label is one-based, so stored level 1
            // shows "2".
            int siloLevel = mGameData.getGamePlayGroup().getSiloLevel();
            if (siloLevel >= 2)
            {
                mBtnUpgradeSilo.SetActive(false);
            }
            else
            {
                mBtnUpgradeSilo.SetActive(true);
                if (mRGame != null)
                {
                    mRGame.getEventDispatcher().addListener<UpgradeSiloEvent>(onSiloUpgraded);
                }
            }
            mTxtSiloLevel.text = (siloLevel + 1).ToString();
        }

        public void setInfo(ralderix.NetBigInteger pValue)
        {
            mOfflineGold = pValue;

            GamePlayGroup gamePlayGroup = GameData.getInstance().getGamePlayGroup();
            long offlineSeconds = gamePlayGroup.getOfflineSeconds();
            long maxOfflineTime = gamePlayGroup.getMaxOfflineSeconds();
            // Offline time as a share of the cap, clamped to 0.2..1; for example, 3600 of 14400
            // seconds gives 0.25, and the mask then tweens from full down to 0.75.
            float pA = ((offlineSeconds * 1.0f) / maxOfflineTime * 1.0f);
            if (pA < 0.2f)
            {
                pA = 0.2f;
            }
            if (pA > 1f)
            {
                pA = 1f;
            }
            mImgSiloFillMask.fillAmount = 1;

            LeanTween.value(1, 1-pA, 1).setDelay(0.2f).setOnUpdate(delegate (float val)
            {
                mImgSiloFillMask.fillAmount = val;
            });

            mTxtGoldValue.text = string.Empty;

            string rewardValue;
            string stringPart;
            // Splits the unit-formatted amount into its number and suffix, so the tween counts
            // only the number up from 0 and re-appends the suffix on each frame.
            Utils.SeparateStringAndNum(LogicGeneral.formatUnit(pValue.ToString(), 3), out rewardValue, out stringPart);

            float rewardNum = float.Parse(rewardValue);

            LeanTween.value(0f, rewardNum, 1).setDelay(0.2f).setOnUpdate(delegate (float val)
            {
                // Rounds to two places, but the format string shows one decimal.
                mTxtGoldValue.text = string.Format("{0:0.0}{1}", System.Math.Round(val, 2), stringPart);
            }).setOnComplete(delegate ()
            {
                FXController.Bubble(mTxtGoldValue.transform, 0.2f);
            });
        }

        private void btnX2ByAd_Pressed()
        {
            AdManager adManager = AdManager.getInstance();
            if (adManager.isAdReady())
            {
                // If no ad is ready, nothing happens and the popup stays open. mSelected is set
                // before hidePanel so the close does not collect again without the bonus.
                adManager.showVideoAd(delegate (string callback)
                {
                    mSelected = true;
                    mOfflineGold = mOfflineGold.Multiply(ralderix.NetBigInteger.Two);
                    mRGame.getEventDispatcher().raise<CollectOfflineGoldEvent>(new CollectOfflineGoldEvent
                    {
                        offlineGold = mOfflineGold,
                        afterSleep = true,
                        bonusWithAds = true
                    });
                    hidePanel();
                    RFirebaseAnalytics.LogEvent("x2_offline_gold");
                }
                );
                return;
            }
        }

        private void btnConfirm_Pressed()
        {
            // Setting the flag first makes the hidePanel override go to base.hidePanel instead of
            // calling back into this method.
            mSelected = true;
            hidePanel();
            mRGame.getEventDispatcher().raise<CollectOfflineGoldEvent>(new CollectOfflineGoldEvent
            {
                offlineGold = mOfflineGold,
                afterSleep = true,
                bonusWithAds = false
            });
        }


        #region Upgrade silo
        private void btnUpgradeSilo_Pressed()
        {
            MenuScene.instance.storePanel.setTargetStore(5);
            MenuScene.instance.showStorePanel();
        }

        private void onSiloUpgraded(UpgradeSiloEvent e)
        {
            // Applies the same visibility rule and one-based label as initialize after each silo
            // upgrade.
            int siloLevel = mGameData.getGamePlayGroup().getSiloLevel();
            if (siloLevel >= 2)
            {
                mBtnUpgradeSilo.SetActive(false);
            }
            else
            {
                mBtnUpgradeSilo.SetActive(true);
            }
            mTxtSiloLevel.text = (siloLevel + 1).ToString();
        }
        #endregion
        public override void hidePanel()
        {
            // An unchosen close collects through btnConfirm_Pressed, which sets the flag and
            // re-enters here to reach the base close.
            if (!mSelected)
            {
                btnConfirm_Pressed();
            }
            else
            {
                base.hidePanel();
            }
        }
    }
}
