using UnityEngine;

namespace IdleDefense
{
    // Lines up the active children of its object in a row centred on it (the stars of NewItemNotification).
    public class HorizontalAlignment : MonoBehaviour
    {
        [SerializeField]
        private float mSpacing = 0.5f;

        public void Align()
        {
            int count = 0;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    count++;
                }
            }

            float x = -(count - 1) * mSpacing * 0.5f;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Vector3 position = child.localPosition;
                    child.localPosition = new Vector3(x, position.y, position.z);
                    x += mSpacing;
                }
            }
        }
    }
}
