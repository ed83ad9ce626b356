/*
 * Drives parallax for a set of background layers. init passes the follow camera to each layer, and
 * Update then runs each frame unless staticBackground is set. Each frame it sends every layer the
 * camera position and the camera's left and right x edges.
 */
using UnityEngine;


namespace IdleDefense
{
	public class BackgroundController : MonoBehaviour
	{
		public bool staticBackground;
		public BackgroundLayerController[] layers;
		private Camera mFollowCamera;

		private void Update()
		{
			if (!staticBackground) {
				Vector3 lCamPosition = mFollowCamera.transform.position;

				Vector2 lCameraSize = ralderix.UIHelper.getCameraSize(mFollowCamera);

				float lCamMin = lCamPosition.x - lCameraSize.x * 0.5f;
				float lCamMax = lCamPosition.x + lCameraSize.x * 0.5f;

				for (int i = 0; i < layers.Length; i++) {
					layers [i].update (lCamPosition, lCamMin, lCamMax);
				}
			}
		}
		/// <summary>
		/// Must run before the first Update, which reads mFollowCamera with no null check.
		/// </summary>
		public void init(Camera pFollowCamera)
		{
			mFollowCamera = pFollowCamera;
			if(!staticBackground)
			foreach (var lLayer in layers) {
				lLayer.init (mFollowCamera);
			}
		}
	}
}
