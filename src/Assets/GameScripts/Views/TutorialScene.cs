/*
 * Owns the tutorial overlay canvas: a focus hole, a pointing arrow, a message board, an
 * input-blocking layer and a skip button. init must run first. It publishes the static instance
 * and creates the TutorialManager with this scene; Update then drives that manager with unscaled
 * time, so tutorials keep running while the game is paused. Tutorial steps use the chained setters
 * and the focus, arrow and message helpers to place these elements. Hole animations run on
 * LeanTween with time scale ignored, and focus tweens block input only while they run.
 */
using ralderix;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class TutorialScene : MonoBehaviour
    {
        /// <summary>
        /// Set in init rather than on load, so getInstance returns null until init has run.
        /// </summary>
        private static TutorialScene mInstance;

        public FocusFX focusFX;
        public Image blockInputLayer;
        public Text message;
        public RectTransform messageBoard;
        public RectTransform tutArrow;
        private GameScene mGameScene;
        public enum FocusAlign
        {
            None,
            Left,
            Right,
            Bottom,
            Top,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        public Animator arrowAnimator;

        private TutorialManager mTutorialManager;
        public Button btnSkipTutorial;

        /// <summary>
        /// Toggles the blocking image's enabled flag, which isBlockInput reads; setSceneVisible
        /// instead changes its visibility through UIHelper.
        /// </summary>
        public TutorialScene setBlockInput(bool pBlock)
        {
            blockInputLayer.enabled = pBlock;
            return this;
        }

        public TutorialScene setFocusFXVisble(bool pVisible)
        {
            UIHelper.setVisible(focusFX, pVisible);
            return this;
        }

        public TutorialScene setMessageVisible(bool pVisible)
        {
            UIHelper.setVisible(messageBoard, pVisible);
            return this;
        }

        public TutorialScene setTutArrowVisible(bool pVisible)
        {
            enableArrowAnimation(pVisible);
            UIHelper.setVisible(tutArrow, pVisible);
            return this;
        }

        public TutorialScene setSceneVisible(bool pVisible)
        {
            UIHelper.setVisible(blockInputLayer, pVisible);
            return this;
        }

        /// <summary>
        /// Rebinds the animator every time, then turns it on or off.
        /// </summary>
        public void enableArrowAnimation(bool pValue)
        {
            arrowAnimator.Rebind();
            arrowAnimator.enabled = pValue;
        }

        public static TutorialScene getInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// Falls back to the UI camera only when the canvas has none assigned. The active-skill
        /// tutorial is activated here unless it is already completed.
        /// </summary>
        public void init(GameScene pGameScene)
        {
            mInstance = this;

            if (GetComponent<Canvas>().worldCamera == null)
            {
                GetComponent<Canvas>().worldCamera = CameraRenderer.instance.getUICamera();
            }

            mGameScene = pGameScene;

            TutorialManager.newInstance(mGameScene.gameManager, this);

            mTutorialManager = TutorialManager.getInstance();

            TutActiveSkill lTutSkill = mTutorialManager.getTutorial<TutActiveSkill>();
            if (lTutSkill != null && !lTutSkill.isCompleted())
            {
                lTutSkill.activate();
            }
        }

        private void Start()
        {
            btnSkipTutorial.onClick.AddListener(btnSkipTutorial_Pressed);
        }

        /// <summary>
        /// Unscaled delta keeps tutorial timing independent of Time.timeScale.
        /// </summary>
        private void Update()
        {
            if (mTutorialManager != null)
            {
                mTutorialManager.onManagedUpdate(Time.unscaledDeltaTime);
            }
        }

        /// <summary>
        /// Places the hole's centre at a world position, keeping its z, and sets its size directly
        /// with no animation.
        /// </summary>
        public TutorialScene pointTo(Vector2 pPosition, Vector2 pSize)
        {
            var holeImage = focusFX.hole;

            holeImage.transform.position = new Vector3(pPosition.x, pPosition.y, holeImage.transform.position.z);

            var r = holeImage.GetComponent<RectTransform>();

            r.sizeDelta = pSize;

            return this;
        }

        #region focus

        /// <summary>
        /// Jumps the hole to pStartSize at pPosition and tweens it to pEndSize over pDuration. The
        /// cancel first drops any tween on the hole, a running swipe included. Input is blocked
        /// from tween start until completion, and then pFinished runs if one was given.
        /// </summary>
        public TutorialScene focusTo(Vector2 pPosition, Vector2 pStartSize, Vector2 pEndSize, float pDuration, Action pFinished)
        {
            setFocusFXVisble(true);
            pointTo(pPosition, pStartSize);

            var holeImage = focusFX.hole;

            var holeTransform = holeImage.GetComponent<RectTransform>();

            LeanTween.cancel(holeImage.gameObject);
            LeanTween.size(holeTransform, pEndSize, pDuration).setIgnoreTimeScale(true).
                setOnStart(() =>
                {
                    blockInputLayer.enabled = true;
                }).
                setOnComplete(() =>
                {
                    blockInputLayer.enabled = false;
                    if (pFinished != null)
                    {
                        pFinished();
                    }
                });

            return this;
        }

        /// <summary>
        /// Same as the position overload, but the centre comes from pTarget's world position and
        /// the start size is set directly.
        /// </summary>
        public TutorialScene focusTo(Transform pTarget, Vector2 pStartSize, Vector2 pEndSize, float pDuration, Action pFinished)
        {
            setFocusFXVisble(true);

            var holeImage = focusFX.hole;

            holeImage.transform.position = pTarget.transform.position;

            var holeTransform = holeImage.GetComponent<RectTransform>();

            holeTransform.sizeDelta = pStartSize;

            LeanTween.cancel(holeImage.gameObject);
            LeanTween.size(holeTransform, pEndSize, pDuration).setIgnoreTimeScale(true).
                setOnStart(() =>
                {
                    blockInputLayer.enabled = true;
                }).
                setOnComplete(() =>
                {
                    blockInputLayer.enabled = false;
                    if (pFinished != null)
                    {
                        pFinished();
                    }
                });

            return this;
        }

        /// <summary>
        /// When the hole is active in the hierarchy, the target's size is enlarged by sizeRatio
        /// (100x40 with the default 1.5 becomes 150x60); otherwise it is copied as is.
        /// </summary>
        public void setFocusTarget(Transform ptarget, float sizeRatio = 1.5f)
        {
            if (focusFX.holeRt.gameObject.activeInHierarchy)
            {
                focusFX.holeRt.sizeDelta = ptarget.GetComponent<RectTransform>().sizeDelta * sizeRatio;
            }
            else
            {
                focusFX.holeRt.sizeDelta = ptarget.GetComponent<RectTransform>().sizeDelta;
            }

            focusFX.holeRt.position = ptarget.position;
        }

        public void setFocusSize(Vector2 pSize)
        {
            var holeImage = focusFX.hole;

            var holeTransform = holeImage.GetComponent<RectTransform>();

            holeTransform.sizeDelta = pSize;
        }

        /// <summary>
        /// Resets the board to 850x320, then offsets it from the arrow's anchored position by half
        /// the board plus half the arrow on each chosen side. With the arrow at (0,0) and 100 wide,
        /// Left puts the board at x = -425 - 50 = -475. None centres it at zero.
        /// </summary>
        public TutorialScene showMessage(string pMessage, FocusAlign pAlignToArrow = FocusAlign.None, bool pCanSkip = false)
        {
            setBoardSize(850, 320);
            Vector2 lPos = tutArrow.anchoredPosition;
            Vector2 lNewPos = lPos;
            switch (pAlignToArrow)
            {
                case FocusAlign.Left: lNewPos.x = lNewPos.x - messageBoard.sizeDelta.x / 2 - tutArrow.sizeDelta.x / 2; break;
                case FocusAlign.Right: lNewPos.x = lNewPos.x + messageBoard.sizeDelta.x / 2 + tutArrow.sizeDelta.x / 2; break;

                case FocusAlign.Top: lNewPos.y = lNewPos.y + messageBoard.sizeDelta.y / 2 + tutArrow.sizeDelta.y / 2; break;
                case FocusAlign.Bottom: lNewPos.y = lNewPos.y - messageBoard.sizeDelta.y / 2 - tutArrow.sizeDelta.y / 2; break;

                case FocusAlign.BottomLeft: lNewPos.y = lNewPos.y - messageBoard.sizeDelta.y / 2 - tutArrow.sizeDelta.y / 2; lNewPos.x = lNewPos.x - messageBoard.sizeDelta.x / 2 - tutArrow.sizeDelta.x / 2; break;
                case FocusAlign.BottomRight: lNewPos.x = lNewPos.x + messageBoard.sizeDelta.x / 2 + tutArrow.sizeDelta.x / 2; lNewPos.y = lNewPos.y - messageBoard.sizeDelta.y / 2 - tutArrow.sizeDelta.y / 2; break;

                case FocusAlign.TopLeft: lNewPos.y = lNewPos.y + messageBoard.sizeDelta.y / 2 + tutArrow.sizeDelta.y / 2; lNewPos.x = lNewPos.x - messageBoard.sizeDelta.x / 2 - tutArrow.sizeDelta.x / 2; break;
                case FocusAlign.TopRight: lNewPos.y = lNewPos.y + messageBoard.sizeDelta.y / 2 + tutArrow.sizeDelta.y / 2; lNewPos.x = lNewPos.x + messageBoard.sizeDelta.x / 2 + tutArrow.sizeDelta.x / 2; break;

                case FocusAlign.None: lNewPos = Vector2.zero; break;
            }
            btnSkipTutorial.SetActive(pCanSkip);
            // The position overload sets the skip button again, so its pCanSkip decides the final
            // state.
            return showMessage(pMessage, lNewPos, pCanSkip);
        }

        public TutorialScene setBoardSize(float pBoardWith, float pBoardHeight)
        {
            messageBoard.sizeDelta = new Vector2(pBoardWith, pBoardHeight);
            return this;
        }

        public TutorialScene showMessage(string pMessage, Vector2 pPosition, bool pCanSkip = false)
        {
            messageBoard.anchoredPosition = pPosition;
            setMessageVisible(true);
           
            this.message.text = pMessage;

            btnSkipTutorial.SetActive(pCanSkip);

            return this;
        }

        /// <summary>
        /// Points at the focus hole; a zero pCustomSize means the hole's own size is used.
        /// </summary>
        public TutorialScene showArrow(FocusAlign pAlign, Vector2 pCustomSize = new Vector2())
        {
            return showArrow(focusFX.holeRt, pAlign, pCustomSize);
        }

        /// <summary>
        /// Places the arrow just outside pTarget on the chosen side, half the arrow plus half the
        /// target away from the target's anchored position, and rotates it to match. The offset
        /// only lines up when the arrow and the target share a parent space. A zero
        /// pcustomTargetSize keeps the target's real size. None leaves the arrow on the target's
        /// position with its current rotation.
        /// </summary>
        public TutorialScene showArrow(RectTransform pTarget, FocusAlign pAlign, Vector2 pcustomTargetSize = new Vector2())
        {
            try
            {
                setTutArrowVisible(true);
                Vector2 size = tutArrow.sizeDelta;
                Vector2 pos = pTarget.anchoredPosition;
                Vector2 targetSize = pTarget.sizeDelta;
                if (pcustomTargetSize != new Vector2())
                {
                    targetSize = pcustomTargetSize;
                }
                switch (pAlign)
                {
                    case FocusAlign.Top:
                        pos.y = pos.y + size.y / 2 + targetSize.y / 2;
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, 0);
                        break;

                    case FocusAlign.Right:
                        pos.x = pos.x + size.x / 2 + targetSize.x / 2;
                        tutArrow.transform.FlipX();
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, -90);
                        break;

                    case FocusAlign.Bottom:
                        pos.y = pos.y - size.y / 2 - targetSize.y / 2;
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, 180);
                        break;

                    case FocusAlign.Left:
                        pos.x = pos.x - size.x / 2 - targetSize.x / 2;
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, 90);
                        break;

                    case FocusAlign.TopRight:
                        pos.y = pos.y + size.y / 2 + targetSize.y / 2;
                        pos.x = pos.x + size.x / 2 + targetSize.x / 2;
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, -45);
                        break;

                    case FocusAlign.TopLeft:
                        pos.y = pos.y + size.y / 2 + targetSize.y / 2;
                        pos.x = pos.x - size.x / 2 - targetSize.x / 2;
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, 45);
                        break;

                    case FocusAlign.BottomRight:
                        pos.y = pos.y - size.y / 2 - targetSize.y / 2;
                        pos.x = pos.x + size.x / 2 + targetSize.x / 2;
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, 235);
                        break;

                    case FocusAlign.BottomLeft:
                        pos.y = pos.y - size.y / 2 - targetSize.y / 2;
                        pos.x = pos.x - size.x / 2 - targetSize.x / 2;
                        tutArrow.transform.eulerAngles = new Vector3(0, 0, -235);
                        break;
                }
                tutArrow.anchoredPosition = pos;
            }
            catch (Exception ex)
            {
                setTutArrowVisible(false);
                Fabric.Crashlytics.Crashlytics.RecordCustomException("My Custom Exception", string.Empty, ex.StackTrace);
                Debug.LogError(ex.ToString());
            }
            return this;
        }

        /// <summary>
        /// Moves the hole from pFrom to pTo at 0.25 s per world unit (4 units take 1 s). Each
        /// update re-places the arrow beside the hole and pauses its animation. With pLoop the
        /// swipe repeats from pFrom on completion until stopSwipeFocus cancels it.
        /// </summary>
        public TutorialScene swipeFocus(Transform pFrom, Transform pTo, bool pLoop, FocusAlign pAlign)
        {
            var distance = Vector3.Distance(pFrom.position, pTo.position);
            var time = distance * 0.25f;
            focusFX.hole.transform.position = pFrom.transform.position;
            LeanTween.move(focusFX.hole.gameObject, pTo, time).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                showArrow(pAlign);
                enableArrowAnimation(false);
            }).
            setOnComplete(() =>
            {
                if (pLoop)
                {
                    swipeFocus(pFrom, pTo, pLoop, pAlign);
                }
            });

            return this;
        }

        /// <summary>
        /// Cancelling every tween on the hole also stops any focusTo size tween; the arrow
        /// animation resumes.
        /// </summary>
        public void stopSwipeFocus()
        {
            enableArrowAnimation(true);
            LeanTween.cancel(focusFX.hole.gameObject);
        }

        /// <summary>
        /// Like swipeFocus, but keeps pTargetSize for arrow placement and starts from the hole's
        /// current position. Looping continues through swipeFocus, which places the arrow by the
        /// hole's own size.
        /// </summary>
        public TutorialScene swipeArrow(Vector2 pTargetSize, Transform pFrom, Transform pTo, bool pLoop, FocusAlign pAlign)
        {
            var distance = Vector3.Distance(pFrom.position, pTo.position);
            var time = distance * 0.25f;
            showArrow(pAlign, pTargetSize);
            LeanTween.move(focusFX.hole.gameObject, pTo, time).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                showArrow(pAlign, pTargetSize);
                enableArrowAnimation(false);
            }).
            setOnComplete(() =>
            {
                if (pLoop)
                {
                    swipeFocus(pFrom, pTo, pLoop, pAlign);
                }
            });

            return this;
        }

        #endregion focus

        /// <summary>
        /// The blocking layer is left as it is.
        /// </summary>
        public TutorialScene hideAll()
        {
            setMessageVisible(false).setFocusFXVisble(false).setTutArrowVisible(false);
            return this;
        }

        public bool isBlockInput()
        {
            return blockInputLayer.enabled;
        }

        /// <summary>
        /// Wired to the skip button in Start.
        /// </summary>
        private void btnSkipTutorial_Pressed()
        {
            TutorialManager.getInstance().skipTutorial();
        }
    }
}
