/*
 * A popup whose confirm button opens an external page, marks the like as done in tracking data,
 * plays a gem effect labelled 100 from the icon, grants the reward and then hides. On hide, any
 * effect still running is cleared.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class LikeRequestPopup : BasePanel
    {
        private const string FB_URL = "https://fanpage.example/game-page/";
        [SerializeField]
        private Transform mIcon;
        [SerializeField]
        private Button mBtnConfirm;

        private CustomFX mCustomFX;
        private void Start()
        {
            this.mBtnConfirm.onClick.AddListener(this.btnConfirm_Pressed);
        }

        private void btnConfirm_Pressed()
        {
            Application.OpenURL(FB_URL);
            GameData.getInstance().getPlayTrackingGroup().pressedLike = true;
            this.mCustomFX = CanvasFX.playGemFX(this.mIcon.transform.position, "100");
            LogicGeneral.collectRewards(1, 100, -1, true, null, false);

            this.hidePanel();
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            // The effect reference is dropped after clearing, so a second hide does nothing.
            if (this.mCustomFX != null)
            {
                this.mCustomFX.clear();
                this.mCustomFX.enabled = false;
                this.mCustomFX = null;
            }
        }
    }
}
