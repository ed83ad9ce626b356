using UnityEngine;

namespace ralderix {
	// Shows one of two views by a value: enableView when true, disableView when false.
	public class ToggleTransform : MonoBehaviour {

		public Transform enableView;
		public Transform disableView;

		public void onValueChanged (bool pValue) {
			enableView.gameObject.SetActive (pValue);
			disableView.gameObject.SetActive (!pValue);
		}
	}
}
