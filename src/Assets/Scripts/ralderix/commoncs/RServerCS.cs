/*
 * Sends HTTP form posts to a game server through one persistent component and loads app settings
 * such as support email and ad ids into static fields. submitRequest borrows the singleton to run
 * iESubmitRequest as a coroutine, which posts the form and reports either the error text or the
 * response body in a RequestResponse. checkGameConfig uses that path and overwrites the static
 * fields when the JSON reply reports success; until then they keep their initial values.
 * checkConnection makes a plain request to the main address and records the outcome in the static
 * connected flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;

namespace IdleDefense
{
	/// <summary>
	/// When sendSuccess is false, data holds the request's error text, not a response body.
	/// </summary>
	public class RequestResponse {
		public bool sendSuccess;
		public string data;
	}

	public class RServer : MonoBehaviour {
		public const string URL_MAIN = "http://game-server.example/testgame";
		public const string URL_USE_GIFT_CODE = "http://game-server.example/testgame/semi_heroes/player/useGiftCode";
		public const string URL_LOGIN = "http://game-server.example/testgame/semi_heroes/player/autologin";
		public const string URL_GAME_CONFIG = "http://game-server.example/testgame/semi_heroes/index/getconfig";

		public static string EMAIL_TO = "support@game-server.example";
		public static string EMAIL_CC_TO = string.Empty;
		public static string EMAIL_TEMPLATE = string.Empty;
		public static string EMAIL_TEMPLATE_PASS = string.Empty;
		public static string ID_AD_GG_BANNDER = string.Empty;
		public static string ID_AD_GG_INTERSTITIAL_ID = string.Empty;
		public static string ID_UNITY_APP = string.Empty;
		public static string ID_AD_UNITY_VIDEO = string.Empty;

		static RServer mInstance;

		public static bool connected;

		public static RServer instance { get { return mInstance; } }

		void Awake()
		{
			if (mInstance == null) {
				mInstance = this;
				DontDestroyOnLoad(gameObject);
			} else if (mInstance != this) {
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Needs an awake RServer in the scene; with mInstance still null this call throws.
		/// </summary>
		public static void submitRequest(string pUrl, string[] pFields, string[] pValues, Action<RequestResponse> onResponsed) {
			mInstance.StartCoroutine(iESubmitRequest(pUrl, pFields, pValues, onResponsed));
		}

		static IEnumerator iESubmitRequest(string url, string[] fields, string[] values, Action<RequestResponse> onResponsed) {
			// Create a form object for sending data to the server
			WWWForm form = new WWWForm();
			// set the data to be submitted
			form.AddField("key", "value");
			// Pairs are matched by index, so values must have at least as many entries as fields;
			// extra values are ignored and fewer throw IndexOutOfRangeException.
			if (fields != null) {
				for (int i = 0; i < fields.Length; i++) {
					form.AddField(fields[i], values[i]);
				}
			}

			// Create a download object
			WWW w = new WWW(url, form);

			// Wait until the download is done
			yield return w;

			// Any non-empty error string counts as failure.
			if(!string.IsNullOrEmpty (w.error)) {
				if (onResponsed != null) {
					onResponsed(new RequestResponse() {
						sendSuccess = false,
						data = w.error,
					});
				}
			}
			else {
				// finished
				if (onResponsed != null) {
					// finished
					onResponsed(new RequestResponse() {
						sendSuccess = true,
						data = w.text,
					});
				}
			}
		}

		public static void checkGameConfig() {
			submitRequest(URL_GAME_CONFIG, null, null, e => {
				if (e.sendSuccess) {
					try {
						var node = JSON.Parse(e.data);

						// A reply such as {"result":"success", ...} applies the settings; any
						// other result value takes the else branch and logs the server's message.
						bool isSuccess = node["result"] == "success";
						if (isSuccess) {
							// app info
							EMAIL_TO = node["email_to"];
							EMAIL_CC_TO = node["cc_to"];
							EMAIL_TEMPLATE = node["template_email"];
							EMAIL_TEMPLATE_PASS = node["template_email_pass"];
							ID_AD_GG_BANNDER = node["google_bannder_id"];
							ID_AD_GG_INTERSTITIAL_ID = node["google_interstitial_id"];
							ID_UNITY_APP = node["unity_app_id"];
							ID_AD_UNITY_VIDEO = node["unity_video_ad_id"];
						} else {
							if (node["message"] != null) {
								Debug.LogError(node["message"]);
							}
						}
					} catch (Exception ex) {
						// Exceptions raised while parsing or reading the reply are logged here
						// instead of escaping the response callback.
						Debug.LogError(ex);
					}
				} else {
					Debug.LogError("Could not connect to server!");
				}
			});
		}



		public static void checkConnection(Action<bool> pOnFinished) {
			mInstance.StartCoroutine(iECheckConnection(pOnFinished));
		}

		public static IEnumerator iECheckConnection(Action<bool> pOnFinished) {
			WWW www = new WWW (URL_MAIN);
			yield return www;
			// Here any non-null error counts as failure, even an empty one.
			if (www.error != null) {
				connected = false;
				// pOnFinished is invoked without a null check, so callers must pass a callback.
				pOnFinished(false);
			} else {
				connected = true;
				pOnFinished(true);
			}
		}
	}
}
