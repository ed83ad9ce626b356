/*
 * Settings panel that shows one sub-panel at a time (options, languages, credits, gift code)
 * through a stack. PushPanel and PopPanel keep only the top sub-panel's content active, copy its
 * title and size onto the frame, and show the back button only when something lies underneath. The
 * music, sound and notification toggles write straight into Setting, and the first two also switch
 * SoundManager. Redeeming a gift code logs the device in first when no player id is known, then
 * posts the code and turns the server reply into rewards or an error message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	public class SettingPanel : BasePanel
	{
		[SerializeField] private Button mBtnClose2;
		[SerializeField] Button mBtnBack;
		[SerializeField] Text mTxtTitle;
		[SerializeField] RectTransform mainPanel;

		[Header("*Options")]
		[SerializeField] SubPanel mOptionsPanel;

		[SerializeField] ralderix.ToggleButton mToggleMusic;
		[SerializeField] ralderix.ToggleButton mToggleSound;
		[SerializeField] ralderix.ToggleButton mToggleNotification;
		[SerializeField] ralderix.ToggleButton mToggleSocial;

		[SerializeField] Button mBtnLanguage;
		[SerializeField] Button mBtnAchievement;
		[SerializeField] Button mBtnLeaderboard;
		[SerializeField] Button mBtnFacebook;
		[SerializeField] Button mBtnCommunity;
		[SerializeField] Button mBtnGiftCode;
		[SerializeField] Button mBtnCredit;
		[SerializeField] Button mBtnFeedback;

		[Header("* Languages")]
		[SerializeField] SubPanel mLanguagesPanel;

		[Header("* Gift Codes")]
		[SerializeField] SubPanel mGiftCodePanel;

		[SerializeField] Button mBtnConfimCode;
		[SerializeField] InputField mFieldCode;
		[SerializeField] Text mTxtCodeMessage;

		[Header("* Credit Panel")]
		[SerializeField] SubPanel mCreditPanel;

		[SerializeField] GameObject mDebugMenu;

		/// <summary>
		/// Navigation stack of sub-panels. Only the top entry's content should be active, and the
		/// back button is visible only when the depth is above one.
		/// </summary>
		private Stack<SubPanel> mCurrentPanels = new Stack<SubPanel>();

		[System.Serializable]
		public class SubPanel
		{
			public RectTransform content;
			public string title;
			/// <summary>
			/// Copied onto mainPanel's sizeDelta whenever this sub-panel becomes the top, so each
			/// sub-panel can give the frame its own dimensions.
			/// </summary>
			public Vector2 panelSize = new Vector2(1400, 960);
		}

		/// <summary>
		/// These buttons are only dimmed and made non-interactive through enableButton. Their click
		/// listeners are still attached in initialize.
		/// </summary>
		protected void Start()
		{
            mBtnClose2.onClick.AddListener(hidePanel);
			enableButton(mToggleSocial.getButton(), false);
			enableButton(mBtnLanguage, false);
			enableButton(mBtnAchievement, false);
			enableButton(mBtnLeaderboard, false);
			enableButton(mBtnCommunity, false);
		}

		/// <summary>
		/// Resets the panel on every enable: all contents hidden, the code message cleared and the
		/// stack emptied. A later showPanel then starts again from the options page at depth one.
		/// </summary>
		protected override void OnEnable()
		{
			mOptionsPanel.content.SetActive(false);
			mLanguagesPanel.content.SetActive(false);
			mCreditPanel.content.SetActive(false);
			mGiftCodePanel.content.SetActive(false);
			mTxtCodeMessage.text = string.Empty;

			// Each pop re-activates the entry below it, but the loop runs until the stack is
			// empty, so every content ends up hidden.
			while (mCurrentPanels.Count > 0)
			{
				PopPanel();
			}
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		public override void initialize()
		{
			base.initialize();
			mType = Type.Panel;
			// The toggles start from the stored Setting values, and the social toggle always
			// starts off.
			mToggleMusic.setUp(Setting.enableMusic);
			mToggleSound.setUp(Setting.enableSFX);
			mToggleNotification.setUp(Setting.enableNotification);
			mToggleSocial.setUp(false);
			mToggleMusic.onValueChanged += onMusicValueChanged;
			mToggleSound.onValueChanged += onSoundValueChanged;
			mToggleNotification.onValueChanged += onNotificationValueChanged;
			mToggleSocial.onValueChanged += onSocialChanged;

			mBtnLanguage.onClick.AddListener(btnLanguage_Pressed);
			mBtnAchievement.onClick.AddListener(btnAchievement_Pressed);
			mBtnLeaderboard.onClick.AddListener(btnLeaderboard_Pressed);
			mBtnFacebook.onClick.AddListener(btnFacebook_Pressed);
			mBtnCommunity.onClick.AddListener(btnCommunity_Pressed);
			mBtnGiftCode.onClick.AddListener(btnGiftCode_Pressed);
			mBtnCredit.onClick.AddListener(btnCredit_Pressed);
			mBtnFeedback.onClick.AddListener(btnFeedback_Pressed);

			mBtnConfimCode.onClick.AddListener(BtnConfimCode_Pressed);
			mFieldCode.onValidateInput += onValidateCode;
			// The message label stays hidden until a redeem attempt reports something. Typing
			// hides it again through onValidateCode.
			mTxtCodeMessage.enabled = false;
			mBtnBack.onClick.AddListener(btnBack_Pressed);
		}

		public override void hidePanel()
		{
			onDidHide();
		}

		protected override void showPanel()
		{
			base.showPanel();
			// Opening the panel always lands on the options sub-panel. Because OnEnable emptied
			// the stack, it becomes the only entry and the back button is hidden.
			PushPanel(mOptionsPanel);
		}

		private void PushPanel(SubPanel pPanel)
		{
			// Pushing the panel already on top does nothing, so repeated taps cannot stack
			// duplicates.
			if (mCurrentPanels.Count > 0 && pPanel == mCurrentPanels.Peek())
			{
				return;
			}
			if (mCurrentPanels.Count > 0)
			{
				SubPanel lastPanel = mCurrentPanels.Peek();
				lastPanel.content.SetActive(false);
			}
			// Example: with options showing, opening the gift code page hides the options content,
			// resizes to the gift code size and sets depth 2, which shows back. Popping restores
			// the options title and size and hides back again.
			mainPanel.sizeDelta = pPanel.panelSize;
			mCurrentPanels.Push(pPanel);
			SubPanel newPanel = mCurrentPanels.Peek();
			newPanel.content.SetActive(true);
			mTxtTitle.text = newPanel.title;
			if (mCurrentPanels.Count > 1)
			{
				mBtnBack.SetActive(true);
			}
			else
			{
				mBtnBack.SetActive(false);
			}
		}

		private void PopPanel()
		{
			// On an empty stack nothing is popped and the back button is just hidden. OnEnable
			// relies on this to clear the stack safely.
			if (mCurrentPanels.Count > 0)
			{
				SubPanel lastPanel = mCurrentPanels.Pop();
				lastPanel.content.SetActive(false);
			}
			if (mCurrentPanels.Count > 0)
			{
				SubPanel newPanel = mCurrentPanels.Peek();
				newPanel.content.SetActive(true);
				mTxtTitle.text = newPanel.title;
				mainPanel.sizeDelta = newPanel.panelSize;
			}
			if (mCurrentPanels.Count > 1)
			{
				mBtnBack.SetActive(true);
			}
			else
			{
				mBtnBack.SetActive(false);
			}
		}

		/// <summary>
		/// Disables a button visually and functionally through a CanvasGroup, adding one if it is
		/// missing: alpha 0.65 and not interactable, or alpha 1 and interactable.
		/// </summary>
		private void enableButton(Button pButton, bool pValue)
		{
			var cg = pButton.GetComponent<CanvasGroup>();
			if (cg == null) cg = pButton.gameObject.AddComponent<CanvasGroup>();
			if (!pValue)
			{
				cg.alpha = 0.65f;
				cg.interactable = false;
			}
			else
			{
				cg.alpha = 1;
				cg.interactable = true;
			}
		}

		private void onMusicValueChanged(bool pValue)
		{
			Setting.enableMusic = pValue;
			SoundManager.getInstance().setMusicEnable(pValue);
		}

		private void onSoundValueChanged(bool pValue)
		{
			Setting.enableSFX = pValue;
			SoundManager.getInstance().setSoundEnable(pValue);
		}

		private void onNotificationValueChanged(bool pValue)
		{
			Setting.enableNotification = pValue;
		}

		private void onSocialChanged(bool pValue)
		{
		}

		private void btnCommunity_Pressed()
		{
			Application.OpenURL("https://www.facebook.com/example-game-page/");
		}

		private void btnFacebook_Pressed()
		{
			Application.OpenURL("https://www.facebook.com/example-game-page/");
		}

		private void btnLeaderboard_Pressed()
		{
		}

		private void btnAchievement_Pressed()
		{
		}

		private void btnLanguage_Pressed()
		{
			PushPanel(mLanguagesPanel);
		}

		private void btnBack_Pressed()
		{
			PopPanel();
		}

		private void btnCredit_Pressed()
		{
			PushPanel(mCreditPanel);
		}

		private void btnFeedback_Pressed()
		{
			ralderix.EmailUtil.sendEmailByDefaultApp(string.Empty, string.Empty, RServer.EMAIL_TO, new string[] { RServer.EMAIL_CC_TO });
		}

		private void btnGiftCode_Pressed()
		{
			PushPanel(mGiftCodePanel);
		}

		/// <summary>
		/// Runs for each typed character. It hides the previous result message and returns the
		/// character unchanged, so the input itself is never altered.
		/// </summary>
		private char onValidateCode(string text, int charIndex, char addedChar)
		{
			mTxtCodeMessage.enabled = false;
			return addedChar;
		}

		/// <summary>
		/// A player id of -1 means no login yet, so the device logs in first and useCode runs from
		/// the login callback.
		/// </summary>
		private void BtnConfimCode_Pressed()
		{
            int playerid = GameData.getInstance().getPlayerData().playerId;
            if (playerid == -1)
            {
                login(()=> { useCode(); });
            }
            else
            {
                useCode();
            }
        }

        private void useCode()
        {
            int playerid = GameData.getInstance().getPlayerData().playerId;
            CanvasFX.showLoadingLayer(true);
            // The code is trimmed before sending, and the current player id goes with it. The
            // loading layer stays up until the reply arrives.
            RServer.submitRequest("http://gameserver.example/testgame/semi_heroes/player/useGiftCode",
                 new string[] { "giftCode", "playerId" },
                 new string[] { mFieldCode.text.Trim(), playerid.ToString() },
                 e =>
                 {
                     CanvasFX.showLoadingLayer(false);
                     if (e.sendSuccess)
                     {
                         try
                         {
                             var json = SimpleJSON.JSON.Parse(e.data);
                             // Any result other than "error" in the first array element counts as
                             // a redeemed code.
                             var statusCode = json[0]["result"] != "error";
                             if (statusCode)
                             {
                                 var reward_type = json[0]["reward_type"];
                                 var reward_id = json[0]["reward_id"];
                                 var reward_amount = json[0]["reward_amount"];

                                 // On success the rewards are granted, this panel closes, and the
                                 // menu scene shows a popup for the same reward.
                                 LogicGeneral.collectRewards(reward_type, reward_amount, reward_id,true);
                                 hidePanel();
                                 MenuScene.instance.showRewardPopup(reward_type, reward_id, reward_amount);
                             }
                             else
                             {
                                 mTxtCodeMessage.enabled = true;
                                 mTxtCodeMessage.color = Color.red;
                                 mTxtCodeMessage.text = "Code is not available";
                             }
                         }
                         catch (System.Exception ex)
                         {
                             mTxtCodeMessage.enabled = true;
                             mTxtCodeMessage.color = Color.red;
                             mTxtCodeMessage.text = "Something went wrong, let's try again later!";
                             Debug.LogError(ex.ToString()+"\n"+e.data);
                         }
                     }
                     else
                     {
                         mTxtCodeMessage.enabled = true;
                         mTxtCodeMessage.color = Color.red;
                         mTxtCodeMessage.text = "Could not connect to server!";
                     }
                     // The input field is cleared after every reply, successful or not.
                     mFieldCode.text = string.Empty;
                 });
        }

        /// <summary>
        /// Sends the device identifier and platform with an empty email. If the result is not
        /// "error", the returned id becomes the player's id.
        /// </summary>
        private void login(System.Action pOnSuccess)
		{
			CanvasFX.showLoadingLayer(true);
			RServer.submitRequest("http://gameserver.example/testgame/semi_heroes/player/autologin",
				new string[] { "devideId", "platform", "email" },
				new string[] { SystemInfo.deviceUniqueIdentifier , Application.platform.ToString(), string.Empty},
				e =>
				{
					CanvasFX.showLoadingLayer(false);
					if (e.sendSuccess)
					{
						try
						{
							var playerData = GameData.getInstance().getPlayerData();                          
							var json = SimpleJSON.JSON.Parse(e.data);
							var statusCode = json[0]["result"] != "error";
							if (statusCode)
							{
								playerData.playerId = json[0]["id_player"];
							}
							// The callback runs once the reply parses, whether or not an id was
							// stored. A failed send or a parse exception skips it, and no message
							// is shown.
							if (pOnSuccess != null)
							{
								pOnSuccess();
							}
						}
						catch (System.Exception)
						{
						}
					}
				});
		}

		/// <summary>
		/// Sets the frame size from the first active content, checked in a fixed order: options,
		/// languages, credits, then gift code. If none is active, the size is left unchanged.
		/// </summary>
		public void autoResize()
		{
			if (mOptionsPanel.content.gameObject.activeSelf)
			{
				mainPanel.sizeDelta = mOptionsPanel.panelSize;
			}
			else if (mLanguagesPanel.content.gameObject.activeSelf)
			{
				mainPanel.sizeDelta = mLanguagesPanel.panelSize;
			}
			else if (mCreditPanel.content.gameObject.activeSelf)
			{
				mainPanel.sizeDelta = mCreditPanel.panelSize;
			}
			else if (mGiftCodePanel.content.gameObject.activeSelf)
			{
				mainPanel.sizeDelta = mGiftCodePanel.panelSize;
			}
		}
	}
}
