/*
 * Drives the upgrade button for an ally's CharacterData. It shows the level, upgrade cost, biggest
 * damage, hp and progress through the current block of 10 levels, and pays the gold cost when
 * pressed. A press pays once, and holding repeats the payment at an interval that starts at 0.75
 * seconds and shrinks by 2 seconds per held second, down to 0.1. The repeats are advanced by
 * onManagedUpdate, called from outside. mEnableButton tracks whether data is set and the gold
 * covers the cost, and it gates both presses and repeats.
 */
using UnityEngine.UI;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class ButtonUpgradeAllies : MonoBehaviour
    {
        /// <summary>
        /// The hold interval in seconds is START minus ACCEL times the held time, floored at MIN.
        /// </summary>
        private const float HOLD_INTERVAL_START = 0.75f;
        private const float HOLD_INTERVAL_ACCEL = 2.0f;
        private const float HOLD_INTERVAL_MIN = 0.1f;

        public Text cost;
        public Text levelText;
        public Text dmgPerSeconds;
        public Text hp;
        public Image characterImage;

        public RectTransform milestoneProgressHub;
        public RectTransform milestoneProgress;

        public ralderix.ToggleTransform buttonUpgradeView;

        private GameManager mGameManager;
        private CharacterData mData;
        private bool mTouchDown;
        private float mTouchSecondsElapsed;
        private float mTotalHoldSeconds;
        private bool mEnableButton;

        public void setUp(GameManager pGameManager)
        {
            mGameManager = pGameManager;
            // The button stays disabled until data is equipped and found affordable.
            mEnableButton = false;
        }

        public void equipData(CharacterData pData)
        {
            mData = pData;
            // Null data returns before updateInfo, so nothing is redrawn in that case.
            if (mData == null)
            {
                return;
            }
            Sprite icon = mData.getIcon();
            characterImage.sprite = icon;
            characterImage.SetActive(icon != null);
            updateInfo();
        }

        private void upgrade()
        {
            if (mData != null)
            {
                ralderix.NetBigInteger upgradeGoldCost = mData.getUpgradeCost();

                // The view refreshes only when payGold reports success. Refreshing can disable the
                // button once gold no longer covers the next cost, which stops hold repeats.
                if (GameData.getInstance().getCurrencyGroup().payGold(upgradeGoldCost))
                {
                    updateInfo();
                }
            }
        }

        private void updateInfo()
        {
            bool avail = mData != null;
            levelText.gameObject.SetActive(avail);
            cost.gameObject.SetActive(avail);
            dmgPerSeconds.gameObject.SetActive(avail);
            milestoneProgress.gameObject.SetActive(avail);
            characterImage.gameObject.SetActive(avail);
            // This value is overwritten right away by updateButtonState.
            mEnableButton = avail;

            if (avail)
            {
                int level = mData.getLevel();
                UIHelper.setText(levelText, ralderix.Utils.formatString("{0}", level));
                UIHelper.setText(cost, LogicGeneral.formatUnit(mData.getUpgradeCost().ToString(), 3));
                UIHelper.setText(dmgPerSeconds, LogicGeneral.formatUnit(mData.getBiggestDamage().ToString(), 3));
                UIHelper.setText(hp, LogicGeneral.formatUnit(mData.getHp().ToString(), 3));
                
                // Example: level 23 gives 3/10 = 0.3 of the hub width, and level 30 gives 0.
                float percent = (level % 10) * 1f / 10;
                Vector2 progressSize = milestoneProgress.sizeDelta;
                milestoneProgress.sizeDelta = new Vector2(percent * milestoneProgressHub.sizeDelta.x, progressSize.y);
            }
            updateButtonState();
        }

        public void updateButtonState()
        {
            // The button is reset to disabled and the view is notified before the affordability
            // check, so null data leaves it disabled.
            mEnableButton = false;
            buttonUpgradeView.onValueChanged(mEnableButton);
            if (mData != null)
            {
                bool upgradeable = GameData.getInstance().getCurrencyGroup().canPayGold(mData.getUpgradeCost());
                mEnableButton = upgradeable;
                buttonUpgradeView.onValueChanged(mEnableButton);
            }
        }

        public void onPointerDown()
        {
            // The first payment happens right on press, and both hold timers restart from 0.
            if (mEnableButton)
            {
                mTouchDown = true;
                upgrade();
                mTouchSecondsElapsed = 0f;
                mTotalHoldSeconds = 0f;
            }
        }

        public void onPointerUp()
        {
            mTouchDown = false;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mEnableButton && mTouchDown)
            {
                mTotalHoldSeconds += pSecondsElapsed;
                // Example: after 0.2 seconds held, the interval is 0.75 - 0.4 = 0.35. From 0.325
                // seconds on, it stays at the 0.1 floor.
                float holdInterval = HOLD_INTERVAL_START - HOLD_INTERVAL_ACCEL * mTotalHoldSeconds;
                if (holdInterval < HOLD_INTERVAL_MIN)
                {
                    holdInterval = HOLD_INTERVAL_MIN;
                }
                mTouchSecondsElapsed += pSecondsElapsed;
                if (mTouchSecondsElapsed > holdInterval)
                {
                    // The interval is subtracted instead of zeroing the timer, so leftover time
                    // carries over: 0.38 elapsed against 0.35 keeps 0.03. At most one payment
                    // happens per call.
                    mTouchSecondsElapsed -= holdInterval;
                    upgrade();
                }
            }
        }
    }
}
