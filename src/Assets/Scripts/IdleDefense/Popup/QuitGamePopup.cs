/*
 * Quit-confirmation popup whose quit button exits the application and whose close button hides it.
 * showPanel and hidePanel go straight to the did-show and did-hide hooks, which pause the game
 * while the popup is shown and resume it on hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class QuitGamePopup : BasePanel
    {
        [SerializeField]
        private Button mBtnClose2;

        [SerializeField]
        private Button mBtnQuit;

        private void Start()
        {
            this.mBtnClose2.onClick.AddListener(new UnityEngine.Events.UnityAction(this.btnClose2_Pressed));
            this.mBtnQuit.onClick.AddListener(new UnityEngine.Events.UnityAction(this.btnQuit_Pressed));
        }

        private void btnQuit_Pressed()
        {
            Application.Quit();
        }

        private void btnClose2_Pressed()
        {
            this.hidePanel();
        }

        public override void hidePanel()
        {
            // Any base hide handling is skipped; hiding is only the onDidHide hook, which unpauses
            // the game.
            this.onDidHide();
        }

        protected override void showPanel()
        {
            this.onDidShow();
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            GameManager.instance.pauseGame(true);
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            GameManager.instance.pauseGame(false);
        }
    }
}
