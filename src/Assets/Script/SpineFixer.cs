/*
 * Hides a SkeletonGraphic for one frame each time the object is enabled. It sets the color to
 * clear, then sets it to white one frame later.
 */
using UnityEngine;
using System.Collections;

public class SpineFixer : MonoBehaviour {

	private Spine.Unity.SkeletonGraphic _skeletonGraphic;

	private void OnEnable() {

		if (_skeletonGraphic == null) {
			_skeletonGraphic = GetComponent<Spine.Unity.SkeletonGraphic>();
		}

		if (_skeletonGraphic != null) {
			_skeletonGraphic.color = Color.clear;
			StartCoroutine(iEFixGlanceBug());
		}
	}

	private IEnumerator iEFixGlanceBug() {
		yield return null;
		_skeletonGraphic.color = Color.white;

	}
}
