/*
 * Drives one collectable currency drop. initialize shows one of three Spine visuals by type and
 * subscribes to the CustomPhysic ground hit. DropRandomlyInCamera or Throw then activates and
 * launches the drop. The first hit plays a sound or swaps the type-2 animation, and onCollected
 * credits gold or gem. initialize must run before a launch, since it sets mPhysic and mCamera.
 */
using System.Collections.Generic;
using ralderix;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;

namespace IdleDefense {
	[RequireComponent(typeof(CustomPhysic))]
	public class DropableItem : MonoBehaviour {
		[SerializeField] private SkeletonAnimation mSpinGoldCoin;
		[SerializeField] private SkeletonAnimation mHolyWater;
		[SerializeField] private SkeletonAnimation mSpinGem;

		private List<Renderer> mRenderers;
		private CustomPhysic mPhysic;
		private CameraFollower mCamera;
		private ralderix.NetBigInteger mValue;
		private int mItemType;

		void Start() {
			mRenderers = new List<Renderer>();
			foreach (Transform eChild in transform) {
				var eRenderer = eChild.GetComponent<MeshRenderer>();
				if (eRenderer != null) {
					mRenderers.Add(eRenderer);
				}
			}
		}

		/// <summary>
		/// -1 matches no switch case, so until initialize runs again a ground hit does nothing and
		/// collection credits nothing.
		/// </summary>
		void OnDisable() {
			mItemType = -1;
			transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
		}

		void OnDestroy() {
			if (mPhysic != null) {
				mPhysic.onHitGround -= onHitGround;
			}
		}

		public const int ITEM_TYPE_GOLD = 0;
		public const int ITEM_TYPE_GEM = 1;
		public const int ITEM_TYPE_RUNE = 2;

		internal void initialize(ralderix.NetBigInteger pValue = null, int pCurrencyType = ITEM_TYPE_GOLD) {
			// Start runs only before the object's first Update, so a call right after
			// instantiation would find no list yet; build it here the same way.
			if (mRenderers == null) {
				mRenderers = new List<Renderer>();
				foreach (Transform eChild in transform) {
					var eRenderer = eChild.GetComponent<MeshRenderer>();
					if (eRenderer != null) {
						mRenderers.Add(eRenderer);
					}
				}
			}

			mValue = pValue;
			mPhysic = GetComponent<CustomPhysic>();
			mCamera = FindObjectOfType<CameraFollower>();
			mItemType = pCurrencyType;
			// Hide all three so only the one matching the type is shown.
			mSpinGem.SetActive(false);
			mSpinGoldCoin.SetActive(false);
			mHolyWater.SetActive(false);

			switch (mItemType) {
				case 0:
					mSpinGoldCoin.SetActive(true);
					var entrySoinGoldCoin = mSpinGoldCoin.state.GetCurrent(0);
					if (entrySoinGoldCoin != null) {
						// Starting the spin at a random point in its first second keeps drops
						// spawned together from animating in step.
						entrySoinGoldCoin.TrackTime = Random.Range(0f, 1f);
					}

					mPhysic.enableRotation = false;
					break;
				case 1:
					mSpinGem.SetActive(true);
					var entrySpinGem = mSpinGem.state.GetCurrent(0);
					if (entrySpinGem != null) {
						entrySpinGem.TrackTime = Random.Range(0f, 1f);
					}

					mPhysic.enableRotation = false;
					break;
				case 2:
					mHolyWater.AnimationName = "state1";
					mHolyWater.SetActive(true);

					var entry = mHolyWater.state.GetCurrent(0);
					if (entry != null) {
						entry.TrackTime = Random.Range(0f, 1f);
					}

					mPhysic.enableRotation = false;
					break;
			}

			// Each call adds one subscription; onHitGround removes it on the first ground contact.
			mPhysic.onHitGround += onHitGround;
		}

		internal void DropRandomlyInCamera(float fromHeight) {
			gameObject.SetActive(true);

			// Example: a camera centred at x 10 and 20 wide gives x from 4 to 16 after the 4-unit
			// margins.
			var gapY = 2.5f;
			var horizontalGap = 4;
			var speedY = Random.Range(-gapY, gapY);
			var cameraSize = mCamera.getSize();
			var cameraPos = mCamera.viewCamera.transform.position;
			var fromX = cameraPos.x - cameraSize.x / 2 + horizontalGap;
			var toX = cameraPos.x + cameraSize.x / 2 - horizontalGap;
			var fromPos = new Vector2(Random.Range(fromX, toX), cameraPos.y + speedY + fromHeight);
			transform.position = fromPos;
			transform.localScale = Vector3.one;
			var speed = new Vector2(Random.Range(-4f, 4f), -12f);
			var gravityScale = Random.Range(0f, .5f);
			float spinDamping = .5f;
			// Integer Random.Range excludes its maximum, so this is 4, 5 or 6; type 2 overrides it
			// with 7 below.
			var stableLoop = Random.Range(4, 7);
			var stableSpeed = .025f;
			var gravity = new Vector2(0, -10);

			if (mItemType == 2) {
				spinDamping = .9f;
				stableLoop = 7;
				stableSpeed = 1f;
			}

			mPhysic.enabled = true;
			mPhysic.Release(speed, fromHeight, stableLoop, spinDamping, gravityScale, stableSpeed, gravity);
			// Order is minus a thousand times the height above fromHeight, floored: 1.2345 gives
			// -1234, so lower drops get a higher order and draw over higher ones.
			setOrder(-Mathf.FloorToInt((transform.position.y - fromHeight) * 1000));
		}

		internal void Throw(Transform pFromPoint, Vector2 pSpeed) {
			gameObject.SetActive(true);
			
			transform.position = pFromPoint.position;
			var gravityScale = Random.Range(-1, 1f);
			float spinDamping = .5f;
			var stableLoop = Random.Range(4, 7);
			var stableSpeed = .025f;
			var gravity = new Vector2(0, -10);
			
			mPhysic.enabled = true;
			mPhysic.Release(pSpeed, gravityScale, stableLoop, spinDamping, 0, stableSpeed, gravity);
			
			setOrder(-Mathf.FloorToInt((transform.position.y - gravityScale) * 1000));
		}

		public int getItemType() {
			return mItemType;
		}

		/// <summary>
		/// Only types 0 and 1 add currency; other types and a null value leave the balance
		/// unchanged.
		/// </summary>
		internal void onCollected() {
			if (mValue != null) {
				var currencyGroup = GameData.getInstance().getCurrencyGroup();
				if (mItemType == 0) {
					currencyGroup.addGold(mValue);
				} else if (mItemType == 1) {
					currencyGroup.addGem(mValue);
				}
			}
		}

		internal void EnablePhysic(bool pValue) {
			mPhysic.enabled = pValue;
		}

		internal void fadeOut() {
			// Only the type-2 visual fades; LeanTween drives its skeleton alpha from 1 to 0 over
			// one second.
			if (mHolyWater.gameObject.activeSelf) {
				//fade out
				LeanTween.value(1f, 0f, 1f).setOnUpdate((float val) => { mHolyWater.skeleton.a = val; });
			}
		}

		private void onHitGround() {
			// Unsubscribe first so later ground contacts do not repeat the sound or the animation
			// switch.
			mPhysic.onHitGround -= onHitGround;

			switch (mItemType) {
				case 1:
					SoundManager.PlayBattleSFX(SoundsCollection.KEY.gem_drop);
					break;
				case 0:
					SoundManager.PlayBattleSFX(SoundsCollection.KEY.gold_drop);
					break;
				case 2:
					mHolyWater.AnimationName = "state2";
					break;
			}
		}

		private void setOrder(int pValue) {
			if (mRenderers != null) {
				foreach (Renderer eRenderer in mRenderers) {
					eRenderer.sortingOrder = pValue;
				}
			}
		}
	}
}
