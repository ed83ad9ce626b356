/*
 * Shows the daily gift button in the menu. Each time the object is enabled, it checks
 * LogicGeneral.checkDailyGiftCondition and switches the button between a locked grey look with an
 * unlock message and an active green look. A press asks MenuScene to open the check-in reward
 * panel.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ShowDailyGift : MonoBehaviour
    {
        [SerializeField] private Button mBtnShowDailyGifts;
        [SerializeField] private Text mTxtMessage;

        void Start()
        {
            mBtnShowDailyGifts.onClick.AddListener(btnShowDailyGift_Pressed);
            mBtnShowDailyGifts.GetComponentInChildren<Text>().text = "Open";
        }

        void OnEnable()
        {
            if (!LogicGeneral.checkDailyGiftCondition())
            {
                mTxtMessage.text = "Unlock at stage 20";
                // Disabling the Button component stops clicks but leaves it visible, so the sprite
                // and outline are swapped by hand to match.
                mBtnShowDailyGifts.enabled = false;
                mBtnShowDailyGifts.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                mBtnShowDailyGifts.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("363636FF");
            }
            else
            {
                mTxtMessage.text = "Daily Gift";
                mBtnShowDailyGifts.enabled = true;
                mBtnShowDailyGifts.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
                mBtnShowDailyGifts.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("10581DFF");
            }
        }

        private void btnShowDailyGift_Pressed()
        {
            MenuScene.instance.showCheckinRewardPanel();
        }
    }
}
