/*
 * Draws a skill's effect area in the world. Ranges at least 1000 wide use a full-width view sized
 * to the camera, and smaller ranges use a view centred and scaled on the range rectangle.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class SkillRangeViewer : MonoBehaviour
    {
        public Transform normalRangeView;
        public Transform fullRangeView;

        public void showRange(SkillBehavior pSkillBehavior)
        {
            // A null behaviour changes nothing, so whichever view was last shown stays as it is.
            if(pSkillBehavior != null)
            {
                var effectRange = pSkillBehavior.getEffectRange();
                // Exactly one of the two views is visible after this.
                var showFullBorder = effectRange.width >= 1000f;
                UIHelper.setVisible(normalRangeView, !showFullBorder);
                UIHelper.setVisible(fullRangeView, showFullBorder);
                if (showFullBorder == true)
                {
                    var camera = CameraRenderer.instance.getMainCamera();
                    // The full view follows the camera's x at a fixed y of -0.5. Its width scales
                    // with the camera size and its height is fixed.
                    fullRangeView.transform.position = new Vector3(camera.transform.position.x, -0.5f, 0);
                    var cameraSize = UIHelper.getCameraSize(camera);
                    fullRangeView.transform.localScale = new Vector3((cameraSize.x / 2.56f), 1.92f);
                }
                else
                {
                    normalRangeView.transform.position = new Vector3(effectRange.x, effectRange.y);
                    // Scale is twice the range size divided by 2.56. Example: a 128 by 256 range
                    // scales to 100 by 200.
                    normalRangeView.transform.localScale = new Vector3(effectRange.width * 2f / 2.56f, effectRange.height * 2f / 2.56f);
                }
            }
        }

        public void hideRange()
        {
            UIHelper.setVisible(normalRangeView, false);
            UIHelper.setVisible(fullRangeView, false);
        }
    }

}
