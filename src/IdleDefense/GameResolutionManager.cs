/*
 * Runs once on Awake and sizes the orthographic camera from the screen aspect. Screens wider than
 * 16:9 get a fixed height of 10.8 units and a 0.5 canvas match; others get a fixed width of 19.2
 * and a match of 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    /// <summary>
    /// Base 1920x1440, this controller change resolution follow it.
    /// </summary>
    public class GameResolutionManager : MonoBehaviour
    {
		public Camera gameCamera;
		public List<CanvasScaler> canvasList;

        void Awake()
        {
			var lWidth = Screen.width;
			var lHeight = Screen.height;
            float lTempRatio = lWidth * 1f / lHeight;
			float lPhoneRatio = 16 / 9f;

            float lMatchRatio = 0f;

			if (lTempRatio > lPhoneRatio)
			{
				gameCamera.orthographicSize = 5.4f;
				lMatchRatio = 0.5f;
			}
			else
			{
				// This keeps the visible width at 19.2 units. Example: a 4:3 screen gives 19.2 /
				// (2 × 1.333) = 7.2, so the view is 14.4 tall by 19.2 wide.
				gameCamera.orthographicSize = 19.2f / (2f * lTempRatio);
			}

			int lCanvasCount = canvasList.Count;
			for (int i = 0; i < lCanvasCount; i++)
			{
				canvasList[i].matchWidthOrHeight = lMatchRatio;
			}
        }
    }
}
