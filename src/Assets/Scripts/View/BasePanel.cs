/*
 * Base panel that shows itself whenever it is enabled and hides by deactivating its GameObject.
 * Popup panels play a sound and run open/close animations on the main hub, with mProcess ignoring
 * requests while an animation runs. Plain panels switch state at once. Showing raises
 * onDidShowEvent and wires the close button to hidePanel; hiding raises onDidHideEvent and unwires
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ralderix;

namespace IdleDefense
{
	public class BasePanel : MonoBehaviour, IPanel {
		public enum Type
		{
			Panel,
			Popup,
		}

		[SerializeField] 
		protected 	GameObject		mMainHub;
		[SerializeField] 
		protected 	Button		    mBtnClose;
		[SerializeField] 
		protected   BasePanel.Type  mType ;
		protected bool mProcess;
		protected bool mInitialized;
		public bool active {
			get;
			set;
		}
		public UnityAction onDidShowEvent{ 
			get; 
			set;
		} 
		public UnityAction onDidHideEvent{ 
			get; 
			set;
		}
		protected virtual void OnEnable(){
			showPanel ();
		}

		protected virtual void OnDisable (){
			LeanTween.cancel (gameObject);
		}
		protected virtual void showPanel ()
		{
			if (mType == Type.Popup) {
				// The sound plays even when the call then returns early because an animation is
				// still running.
				SoundManager.PlayUISFX (SoundsCollection.KEY.pop_up);
				if (mProcess) {
					return;
				}

				mProcess = true;
				FXController.OpenPopup (mMainHub.transform, () => {
					onDidShow();
					mProcess = false;
				});
			} else {
                onDidShow ();
			}
		}

		public virtual void hidePanel ()
		{
			if (mType == Type.Popup) {
				if (mProcess) {
					return;
				}

				mProcess = true;
				FXController.ClosePopup (mMainHub.transform, () => {
					mProcess = false;
					onDidHide ();
				});
			} else {
                onDidHide ();
			}

		}

		public virtual void initialize(){
			mInitialized = true;
			// The panel is left inactive, so the next SetActive(true) fires OnEnable and with it
			// showPanel.
			gameObject.SetActive (false);
		}

		public bool isInitialized ()
		{
			return mInitialized;
		}

		GameObject IPanel.gameObject {
			get {
				return gameObject;
			}
		}

		protected virtual void onDidShow ()
		{
			if (onDidShowEvent != null) {
				onDidShowEvent ();
			}

			if (mBtnClose != null) {
				mBtnClose.onClick.AddListener (hidePanel);
			}

			active = true;
		}

		protected virtual void onDidHide ()
		{
			gameObject.SetActive (false);
			if (onDidHideEvent != null) {
				onDidHideEvent ();
			}

			if (mBtnClose != null) {
				mBtnClose.onClick.RemoveListener (hidePanel);
			}

			active = false;
		}

	}
}
