/*
 * Shows gold and gem amounts in two text fields. On each change event it updates the text, bubbles
 * the matching icon and plays a receive sound. setUp subscribes both handlers and OnDestroy
 * removes them, while setAmount sets the text without any effect. The icon position getters return
 * either the canvas position or the matching main-camera position.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CurrencyView : MonoBehaviour
    {
        [Header("* Gold")]
        [SerializeField]
        private Image mImgGoldIcon;
        [SerializeField]
        private Text mTxGoldtAmount;

        [Header("* Gem")]
        [SerializeField]
        private Image mImgGemIcon;
        [SerializeField]
        private Text mTxtGemAmount;

        /// <summary>
        /// Ids of the running bubble tweens, kept so a new change can cancel the previous bubble on
        /// the same icon.
        /// </summary>
        private int mBubbleGoldTweenId;
        private int mBubbleGemTweenId;

        private const float CURRENCY_FX_TIME = 0.25f;

        private RGame mRGame { get { return RGame.getInstance(); } }

        private void Awake()
        {
        }

        public void OnDestroy()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GoldChangeEvent>(updateGold);
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(updateGem);
            }
        }

        public void setUp()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<GoldChangeEvent>(updateGold);
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(updateGem);
            }
        }


        /// <summary>
        /// Gold is formatted with formatUnit and gems are shown as given, the same way the change
        /// handlers write them.
        /// </summary>
        public void setAmount(string pGold, string pGem)
        {
            mTxGoldtAmount.text = LogicGeneral.formatUnit(pGold, 3);
            mTxtGemAmount.text = pGem;
        }

        /// <summary>
        /// With inCanvas true, returns the icon's own world position; otherwise converts it through
        /// CameraRenderer into main-camera space.
        /// </summary>
        public Vector3 getGemIconPosition(bool inCanvas = false)
        {
            if (inCanvas)
            {
                return mImgGemIcon.transform.position;
            }
            else
            {
                return CameraRenderer.instance.getCorrespondingPositionInMainCamera(mImgGemIcon.transform);
            }
        }

        public Vector3 getGoldIconPosition(bool inCanvas = false)
        {
            if (inCanvas)
            {
                return mImgGoldIcon.transform.position;

            }
            else
            {
                return CameraRenderer.instance.getCorrespondingPositionInMainCamera(mImgGoldIcon.transform);
            }
        }

        /// <summary>
        /// true targets the gold icon and false the gem icon. Cancelling the old tween and
        /// resetting the scale to one before starting a new bubble keeps rapid changes from
        /// stacking or leaving the icon at a partial scale.
        /// </summary>
        private void playCurrencyFX(bool isGoldOrGem)
        {
            if (isGoldOrGem)
            {
                LeanTween.cancel(gameObject, mBubbleGoldTweenId);
                mImgGoldIcon.transform.localScale = Vector3.one;
                mBubbleGoldTweenId = FXController.Bubble(mImgGoldIcon.transform, CURRENCY_FX_TIME);
            }
            else
            {
                LeanTween.cancel(gameObject, mBubbleGemTweenId);
                mImgGemIcon.transform.localScale = Vector3.one;
                mBubbleGemTweenId = FXController.Bubble(mImgGemIcon.transform, CURRENCY_FX_TIME);
            }
        }

        private void updateGold(GoldChangeEvent e)
        {
            playCurrencyFX(true);
            mTxGoldtAmount.text = LogicGeneral.formatUnit(e.gold, 3);
            SoundManager.getInstance().onGoldReceived();
        }
        private void updateGem(GemChangeEvent e)
        {
            playCurrencyFX(false);
            mTxtGemAmount.text = e.gem;
            SoundManager.getInstance().onGemReceived();
        }
    }
}
