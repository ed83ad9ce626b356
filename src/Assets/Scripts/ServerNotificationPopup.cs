/*
 * A panel that shows a message set through setMessage and reports being shown and hidden by
 * calling onDidShow and onDidHide directly, without the base show and hide logic.
 */
using ralderix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ServerNotificationPopup : BasePanel
    {
        [SerializeField]
        private Text mTxtMessage;

        protected override void showPanel()
        {
            onDidShow();
        }

        public override void hidePanel()
        {
            onDidHide();
        }

        internal void setMessage(string pMessage)
        {
            mTxtMessage.text = pMessage;
        }
    } 
}
