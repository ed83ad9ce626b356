/*
 * Static helpers that each forward to one Unity call or set a few properties, so views can clone
 * prefabs, build and reset objects and measure sizes without repeating that code. None of them
 * keeps state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ralderix {
	public static class UIHelper {

		public static T instantiate<T> (T pPrefab, Transform pParent) where T : Object {
			return Object.Instantiate (pPrefab, pParent);
		}

		public static T instantiate<T> (T pPrefab, Transform pParent, bool pWorldPositionStays) where T : Object {
			return Object.Instantiate (pPrefab, pParent, pWorldPositionStays);
		}

		public static T instantiate<T> (T pPrefab, string pName, Transform pParent) where T : Object {
			T item = Object.Instantiate (pPrefab, pParent);
			item.name = pName;
			return item;
		}

		public static GameObject createGameObject (string pName, Transform pParent) {
			GameObject go = pParent is RectTransform ? new GameObject (pName, typeof(RectTransform)) : new GameObject (pName);	// a UI element under a UI parent
			// false keeps the new object's local values, so it sits at its parent's origin rather
			// than keeping its world placement.
			go.transform.SetParent (pParent, false);
			return go;
		}

		public static Transform getChild (GameObject pGameObject, string pName) {
			// Find matches a direct child's name or a path such as "a/b", and returns null when
			// nothing matches.
			return pGameObject.transform.Find (pName);
		}

		public static void setVisible<T> (T pComponent, bool pVisible) where T : Component {
			pComponent.gameObject.SetActive (pVisible);
		}

		public static void setText (Text pText, string pContent) {
			pText.text = pContent;
		}

		public static void setSprite (Image pImage, Sprite pSprite) {
			pImage.sprite = pSprite;
		}

		public static void resetTransform (Transform pTransform) {
			// These are local values, so the transform ends at its parent's origin with the
			// parent's rotation and scale.
			pTransform.localPosition = Vector3.zero;
			pTransform.localRotation = Quaternion.identity;
			pTransform.localScale = Vector3.one;
		}

		// the world size that an orthographic camera shows
		public static Vector2 getCameraSize (Camera pCamera) {
			float height = pCamera.orthographicSize * 2;
			// An orthographicSize of 5 and an aspect of 16:9 give a view 10 high and about 17.78
			// wide.
			return new Vector2 (height * pCamera.aspect, height);
		}

		// the world size of a sprite imported at Unity's default 100 pixels per unit
		public static Vector3 getSpriteSize (Sprite pSprite) {
			// A 256 by 128 pixel rect gives 2.56 by 1.28 units.
			return new Vector3 (pSprite.rect.width / 100f, pSprite.rect.height / 100f, 0);
		}
	}
}
