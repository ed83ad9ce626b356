/*
 * Keeps one persistent UI object that can show a message popup, and turns the first exception
 * logged through Unity into a crash popup holding the log text and stack trace. Start keeps the
 * first instance alive across scene loads and destroys any later duplicate before it subscribes to
 * the log. The popup starts hidden and is shown through showMessagePopup, which both the log
 * handler and other callers use.
 */
using System;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class PriorityUI : MonoBehaviour
    {
        private static PriorityUI mInstance;

        public MessagePopup messagePopup;


        public static PriorityUI instance
        {
            get
            {
                return PriorityUI.mInstance;
            }
        }

        private void Start()
        {
            if (mInstance == null)
            {
                mInstance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (mInstance != this)
            {
                Destroy(base.gameObject);
                return;
            }
            messagePopup.SetActive(false);

            Application.logMessageReceived += onReceivedMessage;
        }


        private void OnDestroy()
        {
            Application.logMessageReceived -= onReceivedMessage;
        }

        public void showMessagePopup(string pMessage, bool pIsCrash= false, bool pCanTryAgain= false, string pEmailContent = "")
        {
            messagePopup.setShow(pIsCrash, pMessage, pCanTryAgain, pEmailContent);
            messagePopup.SetActive(true);
        }

        private void onReceivedMessage(string condition, string stackTrace, LogType type)
        {
            if (type != LogType.Exception)
            {
                return;
            }
            // Unsubscribing before building the popup means only the first exception is reported;
            // any exception thrown while showing it, or later, adds no further popups.
            Application.logMessageReceived -= onReceivedMessage;
            string entry = "LOG_ENTRY: " + condition + "\n STACK_TRACE: " + stackTrace;
            string message = "Oops!\nLook like there's some problem.\nI will report to develop team\nand try restarting our game.";
            this.showMessagePopup(message, true, false, entry);
        }
    }
}
