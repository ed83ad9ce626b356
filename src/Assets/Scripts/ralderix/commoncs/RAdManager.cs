/*
 * Wraps Unity Ads rewarded-video playback behind a static AdManager, whose getInstance returns
 * null until newInstance has been called. showVideoAd pauses the game, registers the caller's
 * reward callback and an unpause callback on the UnityAdManager, then shows the ad.
 * handleShowResult later pays the reward only for a finished ad and runs the unpause callback for
 * every result. UnityAdManager holds a single pair of callbacks, so each setRewardCallback call
 * replaces the previous pair.
 */
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace IdleDefense
{
	public class AdManager {

		static AdManager mInstance;
		UnityAdManager mUnityAdManager;

		private AdManager() {
			mUnityAdManager = new UnityAdManager("sh_rewarded_video");
		}

		public static void newInstance() {
			mInstance = new AdManager();
		}

		public static AdManager getInstance() {
			return mInstance;
		}

		public bool isAdReady() {
			return mUnityAdManager.isRewardAdReady();
		}

		public void showVideoAd(Action<string> pRewardCallback) {
			// When no ad is ready, the game is not paused and the reward callback is never called.
			if (!isAdReady()) {
				return;
			}
			GameManager.instance.pauseGame (true);
			mUnityAdManager.setRewardCallback(pRewardCallback, (result) => {
				GameManager.instance.pauseGame (false);
			});
			mUnityAdManager.showRewardAd ();
		}
	}

	public class UnityAdManager {

		 Action<string> mRewardCallback;
		 Action<ShowResult> mOnFinished;

		 string mRewardId;

		public UnityAdManager(string pRewardId)
		{
			mRewardId = pRewardId;
		}

		public UnityAdManager setRewardCallback(Action<string> pRewardCallback, Action<ShowResult> pOnFinished) {
			mRewardCallback = pRewardCallback;
			mOnFinished = pOnFinished;
			return this;
		}

		public bool isAdReady()
		{
			return Advertisement.IsReady();
		}

		public bool isRewardAdReady()
		{
			return Advertisement.IsReady(mRewardId);
		}

		public void showAd()
		{
			// Shares handleShowResult, so a finished ad shown here also invokes whatever reward
			// callback was last set.
			if(isAdReady())
			{
				ShowOptions options = new ShowOptions()
				{
					resultCallback = handleShowResult
				};
				Advertisement.Show(options);
			}
		}

		public void showRewardAd()
		{
			if(isRewardAdReady())
			{
				ShowOptions options = new ShowOptions()
				{
					resultCallback = handleShowResult
				};
				Advertisement.Show(mRewardId,options);
			}
		}

		private void handleShowResult(ShowResult result)
		{
			switch (result)
			{
			case ShowResult.Finished:
				if (mRewardCallback != null) {
					// The reward callback receives the source name "UnityAds" rather than a reward
					// amount.
					mRewardCallback("UnityAds");
				}
				break;
			case ShowResult.Skipped:
			case ShowResult.Failed:
				break;
			}

			// Runs after every result, including Skipped and Failed, which is what lets
			// showVideoAd always unpause.
			if (mOnFinished != null) {
				mOnFinished (result);
			}
		}
	}
}
