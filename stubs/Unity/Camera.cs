// Stand-in for Unity's UnityEngine.Camera (orthographic math only: nothing is rendered), Canvas and CanvasGroup (plain state).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => EngineLoop.FindObjects(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // World point relative to the camera, in camera axes.
        Vector3 Local(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 World(Vector3 local) => transform.position + transform.rotation * local;

        /// <summary>
        /// The orthographic flag is never read: the projection is always orthographic, while Unity
        /// projects in perspective when it is false, which is also the default for a new Unity
        /// camera.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = Local(p);
            return new Vector3(v.x / (2 * orthographicSize * aspect) + 0.5f, v.y / (2 * orthographicSize) + 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            World(new Vector3((p.x - 0.5f) * 2 * orthographicSize * aspect, (p.y - 0.5f) * 2 * orthographicSize, p.z));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
        public Ray ScreenPointToRay(Vector3 p) => new(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
    }
}
