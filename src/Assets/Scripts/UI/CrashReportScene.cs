/*
 * Shows a report dialog when Unity logs an exception. The handler unsubscribes itself on the first
 * exception, so the dialog keeps that report, and confirming hides the dialog and subscribes
 * again. The send button opens the default mail app with the report and then quits.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ralderix;

namespace IdleDefense {
    public class CrashReportScene : MonoBehaviour {

		public Text message;
		public Button confirmButton;
		public Button btnSendEmail;
		public Transform reportDialog;

		string mCrashContent;


		private void Awake (){
			Application.logMessageReceived += handleLogEntry;
			confirmButton.onClick.AddListener ( () => {
				// Removing before adding keeps the handler from being subscribed twice if confirm
				// is pressed while the handler is still attached.
				Application.logMessageReceived -= handleLogEntry;
				Application.logMessageReceived += handleLogEntry;
				reportDialog.gameObject.SetActive(false);
			});

			btnSendEmail.onClick.AddListener(btnSendEmail_Pressed);
		}

		private void OnDisable ()
		{

		}

		void handleLogEntry(string logEntry,string stackTrace,LogType logType){

			if(logType != LogType.Exception){
				return;
			}

			if(TutorialScene.getInstance().isBlockInput()){
				TutorialScene.getInstance().setBlockInput(false);
			}

			Application.logMessageReceived -= handleLogEntry;
			reportDialog.gameObject.SetActive(true);
			mCrashContent = "LOG_ENTRY: "+logEntry+"\n STACK_TRACE: "+stackTrace;
			message.text = mCrashContent;
		}

		void btnSendEmail_Pressed ()
		{
			var subject = Utils.createEmailSubject();
			var content = Utils.createEmailContent(mCrashContent);
			EmailUtil.sendEmailByDefaultApp(subject,content,RServer.EMAIL_TO 
				, new string[]{ RServer.EMAIL_CC_TO});
			Application.Quit();
		}
		
		/// <summary>
		/// Sends the same report over SMTP with the template account instead of the default mail
		/// app, then quits.
		/// </summary>
		void btnAutoSendEmail_Pressed ()
		{
			var subject = Utils.createEmailSubject();
			var content = Utils.createEmailContent(mCrashContent);
			EmailUtil.sendEmailBySMTP(subject,content,RServer.EMAIL_TO 
				, new string[]{ RServer.EMAIL_CC_TO},RServer.EMAIL_TEMPLATE
				,RServer.EMAIL_TEMPLATE_PASS);
			Application.Quit();
		}
	}
}
