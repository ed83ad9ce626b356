/*
 * Drives a loading screen whose progress bar fills in steps while game data is loaded group by
 * group from the GameDataManifest. A load or show call sets the target width and the next step to
 * run. Update eases the bar toward that target and runs the step once the eased value passes a
 * threshold. process loads one group per step and retargets the bar. The final step, exit, runs
 * the finish callback, unloads resources and hides the panel.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using ralderix;
using ralderix;
using System.Collections.Generic;

namespace IdleDefense {
	public class LoadingPanel : MonoBehaviour {
		
		float mElapsedTime = 0;
		float mCurWidth;
		float mTargetWidth;
		Action mProcessFunc;
		void Update(){
			mElapsedTime += Time.deltaTime;
			// SmoothStep clamps the elapsed time to 0..1, so the bar reaches its target after one
			// second. The timer resets each time a step fires.
			float scale = Mathf.SmoothStep(0.0F, 1.0F, mElapsedTime);
			progress.sizeDelta = new Vector2(mCurWidth + scale * (mTargetWidth - mCurWidth), progress.sizeDelta.y);
			// The threshold is 0.6, dropping to 0.5 once the bar already spans the whole frame
			// width.
			float v = Mathf.Approximately(progress.rect.width, frame.rect.width) ? 0.5f : 0.6f;
			if (scale >= v) {
				mElapsedTime = 0;
				if(mProcessFunc != null){mProcessFunc();}
			}

			// This is reached only when a single frame carries the eased value to 1. With shorter
			// frames the threshold is hit first and the timer resets.
			if (Mathf.Approximately(scale, 1)) {
				Destroy (gameObject);
			}
		}

		private GameDataManifest mDataManifest;

		public void showByIndex(int pIndex){
			progress.gameObject.SetActive(true);
			mDataManifest = GameData.getInstance ().getGameDataManifest();
			GameDataCollection dataCollection = mDataManifest.getDataByIndex(pIndex);

			updateProgess (dataCollection);
		}

		public void showByDataName(string pDataName){
			progress.gameObject.SetActive(true);

			mDataManifest = GameData.getInstance ().getGameDataManifest();
			GameDataCollection dataCollection = mDataManifest.getData(pDataName);

			updateProgess (dataCollection);
		}

		public void showByInfoName(string pInfoName){
			progress.gameObject.SetActive(true);

			mDataManifest = GameData.getInstance ().getGameDataManifest();
			GameDataCollection dataCollection = mDataManifest.getAllData();

			GameDataInfo dataInfo = dataCollection.getDataInfo (pInfoName);

			updateProgess (dataInfo);
		}

		public void hide(){
			progress.gameObject.SetActive(false);

			mCurWidth = 0;
			mTargetWidth = 0;
		}

		int mLoadingIndex;
		List<string> mDataNames;
		bool mRequestExit;
		Action mLoadingFinish;

		Dictionary<string, int> mCounter;

		/// <summary>
		/// The child is looked up by name on every access.
		/// </summary>
		RectTransform progress {get{return UIHelper.getChild (gameObject, "Progress") as RectTransform;}}
		RectTransform frame {get{return progress.parent as RectTransform;}}

		public void toggleVisibility(bool pVisibility){
			gameObject.SetActive (pVisibility);
		}

		/// <summary>
		/// load(n) fetches manifest group n-1, so the step at index 0 only moves the bar.
		/// </summary>
		public void loadByIndex (int pIndex, Action pLoadingFinish) {

			mRequestExit = false;
			toggleVisibility (true);
			mLoadingFinish = pLoadingFinish;

			mDataManifest = GameData.getInstance ().getGameDataManifest();
			mLoadingIndex = pIndex;
			GameDataCollection dataCollection = mDataManifest.getDataByIndex(pIndex);

			updateProgess (dataCollection);
		}

		public  float loadByDataName (string pDataName, Action pLoadingFinish) {
			mRequestExit = false;
			toggleVisibility (true);
			mLoadingFinish = pLoadingFinish;

			mDataManifest = GameData.getInstance ().getGameDataManifest();
			mLoadingIndex = 0;
			GameDataCollection dataCollection = mDataManifest.getData(pDataName);

			updateProgess (dataCollection);
			// The estimate is returned for the whole collection before any group has loaded.
			return GameDataManifest.getEstimateLoadingTime (dataCollection);
		}

		public void loadByInfoName (string pInfoName, Action pLoadingFinish) {
			mRequestExit = false;
			toggleVisibility (true);
			mLoadingFinish = pLoadingFinish;

			mDataManifest = GameData.getInstance ().getGameDataManifest();
			mLoadingIndex = 0;
			GameDataCollection dataCollection = mDataManifest.getAllData();

			GameDataInfo dataInfo = dataCollection.getDataInfo (pInfoName);

			updateProgess (dataInfo);
		}

		/// <summary>
		/// Takes effect at the next step. process finishes its current load, then sends the bar to
		/// full and schedules exit.
		/// </summary>
		public void stopLoading () {
			mRequestExit = true;
		}

		private GameDataCollection mDataCollection;

		void updateProgess (GameDataCollection pDataCollection) {
			mDataCollection = pDataCollection;
			mCurWidth = progress.sizeDelta.x;
			// The target covers the share of steps reached so far. For example, index 1 with 4
			// entries in a 400-wide frame targets 200.
			mTargetWidth = (mLoadingIndex + 1) * frame.rect.width / pDataCollection.getDataSize();
			mProcessFunc = process;
		}

		/// <summary>
		/// The argument is not read. This overload fills the bar to the frame width and schedules
		/// exit.
		/// </summary>
		void updateProgess (GameDataInfo pDataInfo) {
			mCurWidth = progress.sizeDelta.x;
			mTargetWidth = frame.rect.width;
			mProcessFunc = exit;
		}

		void process () {
			// Loads for the current index and then advances it. Once the index reaches the
			// collection size, or an exit was requested, the bar is sent to full.
			load(mLoadingIndex++);
			if (mRequestExit || mLoadingIndex >= mDataCollection.getDataSize()) {
				updateProgess ((GameDataInfo)null);
			} else {
				updateProgess (mDataCollection);
			}
		}

		void exit () {
			if(mLoadingFinish != null){mLoadingFinish();}
			// Resources are unloaded after the finish callback has run.
			ApplicationController.Instance.unloadResourceAndGarbageCollection();
			toggleVisibility (false);
		}

		private List<GameDataInfo> mDataInfos;

		void load (int pIndex) {
			switch (pIndex) {
			case 0:
				break;
			default:
				// Every info of that manifest group is loaded in the same frame.
				mDataInfos = mDataManifest.getDataByIndex (pIndex - 1).getInfos ();
				foreach (GameDataInfo data in mDataInfos) {
					data.load ();
				}
				break;
			}
		}

	}
}
