/*
 * Wraps the Google Play Games platform in a singleton that is created by hand. newInstance builds
 * the client configuration, turns on debug logging and activates the platform. Until newInstance
 * runs, getInstance returns null.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GPlayManager {
	
	private static GPlayManager mInstance;

	public GPlayManager() {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();

		PlayGamesPlatform.DebugLogEnabled = true;

		// Initialize and activate the platform
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
	}
	public static GPlayManager getInstance () {
		return mInstance;
	}

	public static void newInstance () {
		mInstance = new GPlayManager ();
	}

	public void signIn(bool pSilent){
		// Authenticate is skipped when a local user is already authenticated, so a repeated
		// sign-in call does nothing.
		if (!isSignIn ()) {
			PlayGamesPlatform.Instance.Authenticate (signInCallback, pSilent);
		}
	}

	public bool isSignIn(){
		return PlayGamesPlatform.Instance.localUser.authenticated;
	}

	public void signOut(){
		PlayGamesPlatform.Instance.SignOut ();
	}

	void signInCallback (bool success) {
		// Popups are moved to the top of the screen only after a successful sign-in.
		if (success) {
			((PlayGamesPlatform)Social.Active).SetGravityForPopups(GooglePlayGames.BasicApi.Gravity.TOP); 
		}
	}
}
