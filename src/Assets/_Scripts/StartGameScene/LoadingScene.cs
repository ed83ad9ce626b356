/*
 * Shows a splash for 1.5 seconds, then the loading view, and then starts game initialization.
 * load() later loads the game scene in the background while a progress bar fills over a fixed 2.5
 * seconds. After a message popup is dismissed, it plays an intro cinematic, and the loaded scene
 * is activated only when the intro finishes. A mouse release skips the intro, but only once the
 * intro has been recorded as played before.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ralderix;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class LoadingScene : MonoBehaviour
    {
        private static LoadingScene mInstance;

        public Transform splashScene;
        public Transform loadingScene;
        public Image imgProgress;
        public IntroCinematic introCinematic;

        private AsyncOperation mLoadingProgress;
        private IntroCinematic mIntro;
        public static LoadingScene instance
        {
            get
            {
                return mInstance;
            }
        }
        private void Awake()
        {
            // Keeps the first instance as the static one. Any later duplicate destroys its own
            // game object.
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        IEnumerator Start()
        {
            Time.timeScale = 1f;
            splashScene.SetActive(true);
            loadingScene.SetActive(false);

            yield return new WaitForSeconds(1.5f);

            splashScene.SetActive(false);
            loadingScene.SetActive(true);

            GameInit.instance.init();
        }

        private void Update()
        {
            if (Input.GetMouseButtonUp(0))
            {
                if (this.mIntro && this.mIntro.isPlaying())
                {
                    if (GameData.getInstance().getGamePlayGroup().isIntroPlayed())
                    {
                        this.mIntro.skip();
                    }
                }
            }
        }

        public void load()
        {
            StartCoroutine(iELoad());
        }

        private IEnumerator iELoad()
        {
            this.mLoadingProgress = SceneManager.LoadSceneAsync("GamePrototype");
            // Holds the loaded scene back until the intro's completion callback sets this to true,
            // so the scene cannot replace the intro while it plays.
            this.mLoadingProgress.allowSceneActivation = false;

            imgProgress.fillAmount = 0;
            float secondsElapsed = 0;
            while (secondsElapsed <= 2.5f)
            {
                // The bar tracks elapsed time, not real load progress. For example, at 1.25
                // seconds it shows 0.5.
                float progress = Mathf.Clamp01(secondsElapsed / 2.5f);
                imgProgress.fillAmount = progress;
                secondsElapsed += Time.deltaTime;
                yield return null;
            }

            // The pass_home analytics event is sent only once, because the tracking flag blocks it
            // on later loads.
            if (!GameData.getInstance().getPlayTrackingGroup().passHome)
            {
                RFirebaseAnalytics.LogEvent("pass_home");
                GameData.getInstance().getPlayTrackingGroup().passHome = true;
            }

            PriorityUI.instance.showMessagePopup("Dear Guys.\nThe game is currently in Beta,\nIt may be unstable and there's a small chance your progress will be reset.", false, false, string.Empty);
            PriorityUI.instance.messagePopup.onDidHideEvent = () =>
            {
                this.collectGC();
                UIHelper.setVisible(this.loadingScene, false);

                this.mIntro = UIHelper.instantiate(this.introCinematic, null);
                this.mIntro.introSoundController.enabled = Setting.enableMusic;

                // Scale intro to match camera size
                Vector2 hCameraSize1 = UIHelper.getCameraSize(Camera.main);
                // Scale grows with camera width against a 1920 reference. A camera 19.2 units wide
                // gives 100 * 19.2 / 1920 = 1, and twice that width doubles the scale.
                float hScaleFactor = 100f * hCameraSize1.x / 1920f;
                this.mIntro.transform.localScale = new Vector3(hScaleFactor, hScaleFactor);

                this.mIntro.playIntro(() =>
                {
                    GameData.getInstance().getGamePlayGroup().onIntroPlayed();
                    this.mLoadingProgress.allowSceneActivation = true;
                });
            };
        }

        private void collectGC()
        {
            System.GC.Collect();
        }
    }
}
