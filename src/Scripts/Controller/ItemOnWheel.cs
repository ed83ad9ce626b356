/*
 * Shows one reward slot on a roulette wheel: its icon and its amount, or for offline gold the gold
 * that amount currently converts to. initialize stores the slot's angle, roulette entry and index.
 * Offline gold values are recomputed on enable and on each wave change.
 */
using System.Collections;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ItemOnWheel : MonoBehaviour
    {
        internal float               startAngle;
        internal RouletteStaticData  rewardData;
        internal NetBigInteger       offlineGold;

        [SerializeField] private Image mImgIcon;
        [SerializeField] private Text  mTxtValue;

        private int mIndex;

        internal int itemId => rewardData.id;

        private RGame mRGame => RGame.getInstance();

        private void OnDestroy()
        {
            mRGame.getEventDispatcher().removeListener<WaveChangeEvent>(onWaveChanged);
        }

        internal void initialize(float angle, RouletteStaticData pRouletteData, int pIndex)
        {
            startAngle        = angle;
            rewardData        = pRouletteData;
            mImgIcon.sprite = pRouletteData.getIcon();

            mIndex = pIndex;

            var rewardAmount = pRouletteData.rewardAmount;
            var rewardType   = pRouletteData.rewardType;
            // An amount of zero or less hides the value label.
            if (rewardAmount > 0)
            {
                if ((LogicGeneral.RewardObjectType) rewardType == LogicGeneral.RewardObjectType.OFFLINE_GOLD)
                {
                    refeshOfflneGoldValue();
                    // Subscribed only for offline gold slots; OnDestroy removes the listener.
                    mRGame.getEventDispatcher().addListener<WaveChangeEvent>(onWaveChanged);
                }
                else
                {
                    mTxtValue.gameObject.SetActive(true);
                    mTxtValue.text = "x" + rewardAmount;
                }
            }
            else
            {
                mTxtValue.gameObject.SetActive(false);
            }
        }

        private void onWaveChanged(WaveChangeEvent e)
        {
            // Inactive slots skip the refresh; OnEnable recomputes when they are shown again.
            if (!gameObject.activeSelf)
            {
                return;
            }

            refeshOfflneGoldValue();
        }

        private void refeshOfflneGoldValue()
        {
            CoroutineUtil.StartCoroutine(iERefreshOfflineGoldValue());
        }

        private IEnumerator iERefreshOfflineGoldValue()
        {
            // Waits as many frames as the slot's index, so slot 0 updates at once and slot 3 after
            // three frames, spreading the calculations over several frames.
            for (int i = 0; i < mIndex; i++)
            {
                yield return null;
            }

            offlineGold           = LogicGeneral.calcOfflineGold(rewardData.rewardAmount * GameConfig.CONST_SECOND_IN_MIN, -1);
            mTxtValue.text = LogicGeneral.formatUnit(offlineGold.ToString());
        }

        private void OnEnable()
        {
            if ((LogicGeneral.RewardObjectType) rewardData.rewardType == LogicGeneral.RewardObjectType.OFFLINE_GOLD)
            {
                refeshOfflneGoldValue();
            }
        }
    }
}
