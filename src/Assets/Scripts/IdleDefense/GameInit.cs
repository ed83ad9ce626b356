/*
 * Starts the game once per session. A persistent singleton sets up the core systems, then the
 * analytics and server services, and finally starts the loading scene. initGameCore loads the
 * language text, the versioned save data and the platform, ad and sound managers. initServices
 * makes sure the service GameObjects exist and runs an auto-login that stores the player id. init
 * runs from Awake only when no LoadingScene is present, and save data is written when the
 * singleton is destroyed.
 */
using System;
using UnityEngine;
using Fabric;
using ralderix;

namespace IdleDefense
{
    public class GameInit : MonoBehaviour
    {
        private const bool MUST_CONNECT = false;
        private static GameInit mInstance;
        private bool mInitGameCore;
        private bool mLoginSuccess;
        public static GameInit instance { get { return mInstance; } }

        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;

                // Kept across scene loads. A duplicate destroys itself and returns before reaching
                // init.
                DontDestroyOnLoad(this.gameObject);
            }
            else if (mInstance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            if (LoadingScene.instance == null)
            {
                init();
            }
        }

        public void init()
        {
            Time.timeScale = 1f;
            // Services start only if the core setup succeeded. The loading scene loads whether or
            // not the login callback reports success.
            if (initGameCore())
                initServices((result) =>
                {
                    if (result)
                    {
                        if (LoadingScene.instance != null)
                        {
                            LoadingScene.instance.load();
                        }
                    }
                    else if (LoadingScene.instance != null)
                    {
                        LoadingScene.instance.load();
                    }
                });
        }

        private bool initGameCore()
        {
            try
            {
                // The flag is set before the steps run, so later calls return true at once, even
                // after an exception.
                if (mInitGameCore) return true;
                mInitGameCore = true;

                Application.targetFrameRate = 60;
                RGame.newInstance();
                RLog.setEnable(GameConfig.isLogEnable());
                Lang.load(ParserUtils.getTextContent("Data/lang", true));
                OneKeyDataSaver lOneKeyDataSaver = OneKeyDataSaver.create("gD", PrefFileData.create());
                GameData lGameData = GameData.newInstance("g0", lOneKeyDataSaver);
                // save load
                VersionManager lVersionManager = lGameData.getVersionManager();
                // Version data is read first. That way an incompatible save can be wiped and the
                // new version recorded before GameData.load reads the store.
                lVersionManager.load();
                if (lVersionManager.isSaveDataNeedToBeCleared())
                {
                    lOneKeyDataSaver.clearData();
                    lVersionManager.recordVersion();
                }
                lGameData.load();
                lGameData.postLoad();

                GPlayManager.newInstance();
                GPlayManager.getInstance().signIn(false);

                AdManager.newInstance();

                SoundManager.newInstance(this.gameObject).setSoundEnable(Setting.enableSFX).setMusicEnable(Setting.enableMusic);

                return true;
            }
            catch (Exception lException)
            {
                // Failures are reported to Crashlytics with the stack trace and logged. Returning
                // false stops init from starting the services.
                Fabric.Crashlytics.Crashlytics.RecordCustomException("My Custom Exception", String.Empty, lException.StackTrace);

                Debug.LogError(lException);
                return false;
            }
        }

        private void initServices(Action<bool> pOnFinished)
        {
            // Each service component is created on its own GameObject only when no instance exists
            // yet.
            if (RFirebaseAnalytics.instance == null)
            {
                GameObject googlePlay = new GameObject("RFirebaseAnalytics");
                googlePlay.AddComponent<RFirebaseAnalytics>();
            }

            if (RServer.instance == null)
            {
                GameObject googlePlay = new GameObject("RServer");
                googlePlay.AddComponent<RServer>();
            }

            // The login request is sent again on each call until one response parses without
            // error; after that, calls report success at once.
            if (!mLoginSuccess)
            {
                // Sends the device's unique identifier and the platform name, with an empty email.
                RServer.submitRequest("http://game-server.example/testgame/semi_heroes/player/autologin", new string[] {
                "devideId",
                "platform",
                "email"
            }, new string[] {
                SystemInfo.deviceUniqueIdentifier,
                Application.platform.ToString(),
                string.Empty
            }, e =>
            {
                if (e.sendSuccess)
                {
                    try
                    {
                        PlayerData lPlayerData = GameData.getInstance().getPlayerData();
                        SimpleJSON.JSONNode lJsonNode = SimpleJSON.JSON.Parse(e.data);
                            // Only the first element of the response is read. On "success" its
                            // id_player becomes the player's id; otherwise its message is logged.
                            bool lResult = lJsonNode[0]["result"] == "success";
                            if (lResult)
                            {
                                lPlayerData.playerId = lJsonNode[0]["id_player"];
                            }
                            else
                            {
                                Debug.LogError(lJsonNode[0]["message"]);
                            }
                        // Set even when the server reported a failure result, as long as parsing
                        // did not throw.
                        mLoginSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex + "\n" + e.data);
                    }
                        // Any response that arrives reports true, even one that failed to parse.
                        // False is reported only when the request could not be sent.
                        if (pOnFinished != null)
                            pOnFinished(true);
                    }
                    else
                    {
                        if (pOnFinished != null)
                            pOnFinished(false);
                        Debug.LogError("Could not connect to server!");
                    }
                });
            }
            else
            {
                if (pOnFinished != null)
                    pOnFinished(true);
            }
        }

        void OnDestroy()
        {
            // Only the live singleton saves, so destroyed duplicates leave the save untouched.
            if (mInstance == this)
            {
                GameData lGameData = GameData.getInstance();
                if (lGameData != null)
                {
                    lGameData.save();
                }
            }
        }
    }
}
