/*
 * Shows a message over the game with optional Send Email and Try Again buttons. While visible it
 * pauses play by setting Time.timeScale to 0, and it restores the saved scale when hidden. Hiding
 * reports the chosen ActionType through onDecided, and a crash report then quits the application.
 * The Send Email button composes a report email and quits immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System;

namespace IdleDefense
{
    public class MessagePopup : BasePanel
    {
        public Action<ActionType> onDecided = null;

        public enum ActionType
        {
            Ignore, TryAgain
        }

        [SerializeField]
        private Text mTxtMessage = null;
        [SerializeField]
        private Button mBtnSendEmail = null;
        [SerializeField]
        private Button mBtnTryAgain = null;

        private bool mForceToRestart = false;
        private bool mIsCrashReport = false;
        private string mEmailContent;
        private ActionType mActionType;
        private float mPreTimeScale;

        /// <summary>
        /// Each enabling resets the decision to Ignore, so closing without Try Again reports
        /// Ignore.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            mActionType = ActionType.Ignore;
        }

        /// <summary>
        /// A crash report always forces a quit on hide and shows the email button. pCanTryAgain
        /// controls only the Try Again button, and pEmailContent is kept for the email body.
        /// </summary>
        public void setShow(bool pIsCrashReport, string pMessage, bool pCanTryAgain = false, string pEmailContent = "")
        {
            mIsCrashReport = pIsCrashReport;
            mTxtMessage.text = pMessage;
            mEmailContent = pEmailContent;
            if (mIsCrashReport)
            {
                mForceToRestart = true;
                mBtnSendEmail.SetActive(true);
            }
            else
            {
                mForceToRestart = false;
                mBtnSendEmail.SetActive(false);
            }
            if (pCanTryAgain)
            {
                mBtnTryAgain.SetActive(true);
            }
            else
            {
                mBtnTryAgain.SetActive(false);
            }
        }

        /// <summary>
        /// These overrides route hide and show straight to onDidHide and onDidShow.
        /// </summary>
        public override void hidePanel()
        {
            onDidHide();
        }

        protected override void showPanel()
        {
            onDidShow();
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            // Listeners are added on every show and removed on every hide, so each button has one
            // handler while visible.
            mBtnSendEmail.onClick.AddListener(btnSendEmail_Pressed);
            mBtnTryAgain.onClick.AddListener(btnTryAgain_Pressed);

            // The current scale is saved before pausing: a saved 1 leaves the game running at 0
            // until hiding restores 1.
            mPreTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            // The time scale is restored before onDecided runs, so the callback sees the game
            // unpaused; the quit check comes last.
            Time.timeScale = mPreTimeScale;
            mBtnSendEmail.onClick.RemoveListener(btnSendEmail_Pressed);
            mBtnTryAgain.onClick.RemoveListener(btnTryAgain_Pressed);
            if (onDecided != null)
            {
                onDecided(mActionType);
            }
            if (mForceToRestart)
            {
                Application.Quit();
            }
        }

        private void btnTryAgain_Pressed()
        {
            mActionType = ActionType.TryAgain;
            hidePanel();
        }

        /// <summary>
        /// Quits right after handing the email to the default mail app, without going through
        /// hidePanel.
        /// </summary>
        private void btnSendEmail_Pressed()
        {
            string title = Utils.createEmailSubject();
            string body = Utils.createEmailContent(mEmailContent);
            EmailUtil.sendEmailByDefaultApp(title, body, RServer.EMAIL_TO, new string[] { RServer.EMAIL_CC_TO });
            Application.Quit();
        }
    }

}
