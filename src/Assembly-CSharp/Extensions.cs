/*
 * Adds shortcuts on Components, Transforms and Spine skeletons. Visibility, text, sprite and reset
 * calls pass straight to UIHelper, and the position and scale setters change one axis. Lists of
 * views work as pools in which an inactive view is free: obtain takes the first hidden view or
 * adds a copy, and free hides them all so the next round of obtain calls reuses them. The Spine
 * play calls all funnel into one private play on track 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

namespace ralderix {
	// The framework's extension methods on Unity and Spine objects and on lists of views.
	public static class Extensions {

		/// <summary>
		/// Returns the component so the call can be chained, e.g.
		/// label.SetActive(true).setText(...).
		/// </summary>
		public static T SetActive<T> (this T pComponent, bool pActive) where T : Component {
			pComponent.gameObject.SetActive (pActive);
			return pComponent;
		}

		public static void setVisible<T> (this T pComponent, bool pVisible) where T : Component {
			UIHelper.setVisible (pComponent, pVisible);
		}

		public static void setText (this Text pText, string pContent) {
			UIHelper.setText (pText, pContent);
		}

		public static void setSprite (this Image pImage, Sprite pSprite) {
			UIHelper.setSprite (pImage, pSprite);
		}

		public static void resetTransform (this Transform pTransform) {
			UIHelper.resetTransform (pTransform);
		}

		/// <summary>
		/// Same as resetTransform under another name.
		/// </summary>
		public static void Reset (this Transform pTransform) {
			UIHelper.resetTransform (pTransform);
		}

		/// <summary>
		/// Sets the world position; the RectTransform overloads below set anchoredPosition instead,
		/// chosen by the static type of the argument.
		/// </summary>
		public static void SetX (this Transform pTransform, float pX) {
			Vector3 position = pTransform.position;
			position.x = pX;
			pTransform.position = position;
		}

		public static void SetY (this Transform pTransform, float pY) {
			Vector3 position = pTransform.position;
			position.y = pY;
			pTransform.position = position;
		}

		public static void SetX (this RectTransform pTransform, float pX) {
			Vector2 position = pTransform.anchoredPosition;
			position.x = pX;
			pTransform.anchoredPosition = position;
		}

		public static void SetY (this RectTransform pTransform, float pY) {
			Vector2 position = pTransform.anchoredPosition;
			position.y = pY;
			pTransform.anchoredPosition = position;
		}

		public static void SetScaleY (this Transform pTransform, float pY) {
			Vector3 scale = pTransform.localScale;
			scale.y = pY;
			pTransform.localScale = scale;
		}

		// mirrors horizontally
		public static void FlipX (this Transform pTransform) {
			Vector3 scale = pTransform.localScale;
			scale.x = -scale.x;
			pTransform.localScale = scale;
		}

		// faces the art's own way (1) or mirrored (-1)
		public static void FlipX (this Transform pTransform, int pDirection) {
			Vector3 scale = pTransform.localScale;
			// Abs keeps the magnitude: a scale.x of -2 with pDirection 1 becomes 2, and with -1 it
			// stays -2.
			scale.x = Math.Abs (scale.x) * pDirection;
			pTransform.localScale = scale;
		}

		public static T instantiate<T> (this T pPrefab, Transform pParent) where T : UnityEngine.Object {
			return UIHelper.instantiate (pPrefab, pParent);
		}

		// an inactive view of the list, else a new copy of pPrefab under pParent, for the caller to fill and show
		public static T obtain<T> (this List<T> pViews, GameObject pPrefab, Transform pParent) where T : Component {
			// activeSelf ignores parents, so a view that is shown under a hidden parent still
			// counts as in use.
			T view = pViews.Find (pView => !pView.gameObject.activeSelf);
			if (view == null) {
				// The copy's root must carry a T, and it joins the list so that free and later
				// obtain calls see it.
				view = UnityEngine.Object.Instantiate (pPrefab, pParent).GetComponent<T> ();
				pViews.Add (view);
			}
			return view;
		}

		// the copy is made from the list's first view
		public static T obtain<T> (this List<T> pViews, Transform pParent) where T : Component {
			// pViews[0] needs a non-empty list, and the first view serves as the template even
			// while it is hidden or in use.
			return obtain (pViews, pViews [0].gameObject, pParent);
		}

		public static T obtain<T> (this List<T> pViews, Transform pParent, string pName) where T : Component {
			// The name is set on reused views as well as on new copies.
			T view = obtain (pViews, pViews [0].gameObject, pParent);
			view.name = pName;
			return view;
		}

		// hides every view of the list, for obtain to reuse
		public static void free<T> (this List<T> pViews) where T : Component {
			foreach (T view in pViews) {
				view.gameObject.SetActive (false);
			}
		}

		public static void free (this List<GameObject> pViews) {
			foreach (GameObject view in pViews) {
				view.SetActive (false);
			}
		}

		// play keeps a looping animation that already plays; playFromStart always starts it over
		public static void play (this SkeletonAnimation pSkeleton, string pName, bool pLoop = false, Action pOnStart = null,
				TrackEntryDelegate pOnComplete = null, TrackEntryEventDelegate pOnEvent = null) {
			play (pSkeleton.AnimationState, pName, pLoop, pOnStart, pOnComplete, pOnEvent, false);
		}

		public static void play (this SkeletonGraphic pSkeleton, string pName, bool pLoop = false, Action pOnStart = null,
				TrackEntryDelegate pOnComplete = null, TrackEntryEventDelegate pOnEvent = null) {
			play (pSkeleton.AnimationState, pName, pLoop, pOnStart, pOnComplete, pOnEvent, false);
		}

		public static void playFromStart (this SkeletonAnimation pSkeleton, string pName, bool pLoop, Action pOnStart = null,
				TrackEntryDelegate pOnComplete = null, TrackEntryEventDelegate pOnEvent = null) {
			play (pSkeleton.AnimationState, pName, pLoop, pOnStart, pOnComplete, pOnEvent, true);
		}

		public static void playFromStart (this SkeletonGraphic pSkeleton, string pName, bool pLoop, Action pOnStart = null,
				TrackEntryDelegate pOnComplete = null, TrackEntryEventDelegate pOnEvent = null) {
			play (pSkeleton.AnimationState, pName, pLoop, pOnStart, pOnComplete, pOnEvent, true);
		}

		static void play (Spine.AnimationState pState, string pName, bool pLoop, Action pOnStart,
				TrackEntryDelegate pOnComplete, TrackEntryEventDelegate pOnEvent, bool pFromStart) {
			// Only track 0 is read and set, so these calls replace each other's animations.
			TrackEntry entry = pState.GetCurrent (0);
			// A new entry starts unless a looping call finds the same animation already looping;
			// e.g. calling play("idle", true) twice keeps the first entry running.
			if (pFromStart || !pLoop || entry == null || !entry.Loop || entry.Animation.Name != pName) {
				entry = pState.SetAnimation (0, pName, pLoop);
			}
			if (pOnStart != null) {
				// pOnStart runs at once, before any frame of the animation, and not on a Spine
				// start event.
				pOnStart ();
			}
			if (pOnComplete != null) {
				// On a kept entry these handlers are added next to the ones from earlier calls.
				entry.Complete += pOnComplete;
			}
			if (pOnEvent != null) {
				entry.Event += pOnEvent;
			}
		}
	}
}
