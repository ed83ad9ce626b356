/*
 * Abstract popup that, on initialize, instantiates its frame and header prefabs and asks the
 * subclass to build content into the frame's content hub. Visibility is toggled with setVisible on
 * the transform, while enabling and disabling the GameObject set active and raise the show/hide
 * events. The frame's close button runs OnClosePopUp, which gets hideScene added first. allowClose
 * can block hideScene and hide the header's close button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ralderix;

namespace IdleDefense {
	public abstract class BigPopUpScene : MonoBehaviour, IPanel {
		
		public BigPopUpFrame framePrefabs;
		public PopUpHeader headerPrefab;
        public Sprite headerIcon;
		public string headerTitle;

		private PopUpHeader mPopUpHeader;

		

        public delegate void ClosePopUp();

		public ClosePopUp OnClosePopUp;

		private Button mBtnClose;
		bool mInitialized;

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
			active = true;
			if (onDidShowEvent != null) {
				onDidShowEvent ();
			}	
		}

		protected virtual void OnDisable (){
			active = false;
			if (onDidHideEvent != null) {
				onDidHideEvent ();
			}
		}
        bool mAllowClose = true;
		public virtual void initialize(){
            OnClosePopUp += hideScene;
            BigPopUpFrame lBigPopUpFrame = UIHelper.instantiate (framePrefabs, transform);
            if (lBigPopUpFrame.btnCloseFrame != null) {
                lBigPopUpFrame.btnCloseFrame.onClick.AddListener (() => {
                    // Other parties can add to OnClosePopUp, so a frame close also runs their
                    // handlers. The hideScene fallback only runs if every handler has been
                    // removed.
                    if (OnClosePopUp != null) {
                        OnClosePopUp();
                    } else {
                        hideScene();
                    }
				});
			}

            mPopUpHeader = UIHelper.instantiate<PopUpHeader>(headerPrefab, lBigPopUpFrame.headerHub);
            mPopUpHeader.create(this, headerIcon, headerTitle);

            createContentView (lBigPopUpFrame.contentHub, mPopUpHeader);
            mBtnClose = mPopUpHeader.buttonClose;

            mInitialized = true;
        }

		protected abstract Transform createContentView (Transform pContentHub, PopUpHeader pPopUpHeader);

		 

		public void showScene(){
			transform.setVisible (true);
			// mPopUpHeader is set only in initialize, so showScene and allowClose need initialize
			// to have run first.
			mPopUpHeader.refresh ();
		}

		public void hideScene(){
            if (!mAllowClose) {
                return;
            }

			transform.setVisible (false);

		}

		public Button getCloseButton ()
		{
			return mBtnClose;
		}

		public void allowClose (bool pValue)
		{
			mAllowClose = pValue;
			mPopUpHeader.buttonClose.gameObject.SetActive (mAllowClose);
		}

        GameObject IPanel.gameObject {
			get {
				return gameObject;
			}
		}

		public bool isInitialized ()
		{
			return mInitialized;
		}
	}
}
