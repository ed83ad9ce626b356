/*
 * Instantiates background prefabs under one layer, grouped by game mode, and shows at most one
 * background at a time. create must run first. It builds group 0 from the normal list and group 1
 * from the boss list, and each background is bound to the follow camera and hidden.
 * setCurrentBackground then shows only the chosen background in the group whose index equals the
 * game mode, and hides every background in every other group.
 */
using UnityEngine;
using System.Collections.Generic;
using ralderix;
using ralderix;

namespace IdleDefense {
	public class GameBackgroundManager : MonoBehaviour {

		public Camera followCamera;
		public Transform backgroundLayer;

		private List<List<BackgroundController>> mBgManager;

		int mCurrentBackgroundIndex = -1;
		int mLastGameMode = -1;
		public void setCurrentBackground (int pBgIndex, int pGameMode) {
			// A repeated call with the same pair does nothing. The -1 starting values let the
			// first call with real indices go through.
			if (mCurrentBackgroundIndex != pBgIndex || mLastGameMode != pGameMode) {
				mCurrentBackgroundIndex = pBgIndex;
				mLastGameMode = pGameMode;

				for (int i = 0; i < mBgManager.Count; i++) {
					// Groups other than the current mode get -1, which hides all of their
					// backgrounds.
					setCurrentBackground (i == mLastGameMode ? mCurrentBackgroundIndex : -1, mBgManager [i]);
				}
			}
		}

		void setCurrentBackground (int pBgIndex, List<BackgroundController> pManager) {
			int sizeBg = pManager.Count;
			// The index wraps by group size. For example, index 5 in a group of 3 shows element 2,
			// and a negative index hides the whole group.
			int bgIndex = pBgIndex < 0 ? -1 : pBgIndex % sizeBg;

			for (int i = 0; i < sizeBg; i++) {
				UIHelper.setVisible (pManager [i], i == bgIndex);
			}
		}

		public void create (List<BackgroundController> pNormalBgs, List<BackgroundController> pBossBgs) {
			mBgManager = new List<List<BackgroundController>> ();
			createBackgrounds (pNormalBgs);
			createBackgrounds (pBossBgs);
		}

		void createBackgrounds (List<BackgroundController> pPrefabsList) {
			List<BackgroundController> bgs = new List<BackgroundController> ();
			for (int i = 0; i < pPrefabsList.Count; i++) {
				BackgroundController bgController = UIHelper.instantiate<BackgroundController> (pPrefabsList [i], backgroundLayer, false);
				bgs.Add(bgController);
			}

			// All prefabs are instantiated before any of them is initialised and hidden.
			for (int i = 0; i < bgs.Count; i++) {
				bgs [i].init (followCamera);
				UIHelper.setVisible (bgs [i], false);
			}

			mBgManager.Add(bgs);
		}
	}
}
