/*
 * Holds the main game camera and the UI camera as a scene singleton and converts positions between
 * their worlds. A conversion projects a point to screen pixels with one camera and turns that into
 * a fraction of the screen. It then places the point at the same fraction across the other
 * camera's visible area. The class also tests whether a point lies within the main camera's view
 * or near its center.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class CameraRenderer : MonoBehaviour
    {
        private static CameraRenderer mInstance;

        [SerializeField]
        private Camera mMainCamera;
        [SerializeField]
        private Camera mUiCamera;

        public static CameraRenderer instance { get { return mInstance; } }

        // Use this for initialization
        void Start()
        {
            // The first instance becomes the shared one, and later copies destroy their
            // GameObject.
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                GameObject.Destroy(this.gameObject);
            }

            mMainCamera.enabled = false;
            mUiCamera.enabled = false;
            mMainCamera.enabled = true;
            mUiCamera.enabled = true;
        }

        internal Camera getUICamera()
        {
            return mUiCamera;
        }

        internal void setActiveUICamera(bool value)
        {
            mUiCamera.enabled = value;
        }

        public Camera getMainCamera()
        {
            return mMainCamera;
        }

        internal Vector3 getCorrespondingPositionInUICamera(Transform nonUIObj)
        {
            int width = Screen.width;
            int height = Screen.height;
            Vector2 camSize = UIHelper.getCameraSize(mUiCamera);

            // Screen pixels divided by the screen size give a 0–1 position. On a 1000-pixel-wide
            // screen, a point at x=250 gives 0.25.
            Vector2 pos = mMainCamera.WorldToScreenPoint(nonUIObj.position);
            // View port position is ratio (0.0-1.0);
            float vpwidth = pos.x / width;
            float vpheight = pos.y / height;

            // Starts from the UI camera's bottom-left corner and adds that fraction of its size. A
            // view 20 units wide centered at 0 maps 0.25 to -10 + 5 = -5.
            Vector2 nonUIPos = mUiCamera.transform.position;
            nonUIPos.x -= camSize.x / 2;
            nonUIPos.y -= camSize.y / 2;
            float px = camSize.x * vpwidth;
            float py = camSize.y * vpheight;
            nonUIPos.x += px;
            nonUIPos.y += py;

            // The cast from Vector2 leaves z at 0.
            return (Vector3)nonUIPos;
        }

        internal Vector3 getCorrespondingPositionInMainCamera(Transform uiObj)
        {
            int width = Screen.width;
            int height = Screen.height;
            Vector2 camSize = UIHelper.getCameraSize(mMainCamera);

            Vector2 pos = mUiCamera.WorldToScreenPoint(uiObj.position);
            // View port position is ratio (0.0-1.0);
            float vpwidth = pos.x / width;
            float vpheight = pos.y / height;

            // The same mapping in the other direction: UI screen fractions are placed across the
            // main camera's visible area, measured from its bottom-left corner.
            Vector2 nonUIPos = mMainCamera.transform.position;
            nonUIPos.x -= camSize.x / 2;
            nonUIPos.y -= camSize.y / 2;
            float px = camSize.x * vpwidth;
            float py = camSize.y * vpheight;
            nonUIPos.x += px;
            nonUIPos.y += py;

            return (Vector3)nonUIPos;
        }

        internal float getCameraSizeRatio()
        {
            // The result is the main camera's orthographic size divided by the UI camera's, taken
            // as an absolute value.
            float pMainCameraSize = mUiCamera.orthographicSize;
            float pUiCameraSize = mMainCamera.orthographicSize;
            return Mathf.Abs(pUiCameraSize / pMainCameraSize);
        }

        internal bool isInMainCamera(Vector3 position, float offsetX = 0, float offsetY = 0)
        {
            Vector2 size = UIHelper.getCameraSize(mMainCamera);
            // Positive offsets widen the tested rectangle and negative ones shrink it. Points
            // exactly on an edge count as inside.
            if (position.x > mMainCamera.transform.position.x + size.x / 2f + offsetX ||
                position.x < mMainCamera.transform.position.x - size.x / 2f - offsetX ||
                position.y > mMainCamera.transform.position.y + size.y / 2f + offsetY ||
                position.y < mMainCamera.transform.position.y - size.y / 2f - offsetY)
            {
                return false;
            }

            return true;
        }

        internal bool isInCenterMainCamarea(Transform pObj, float pOffsetX)
        {
            // Only x is tested, and it must lie strictly within pOffsetX of the camera's center.
            if (pObj.position.x > mMainCamera.transform.position.x - pOffsetX)
                if (pObj.position.x < mMainCamera.transform.position.x + pOffsetX)
                {
                    return true;
                }

            return false;
        }
    }
}
