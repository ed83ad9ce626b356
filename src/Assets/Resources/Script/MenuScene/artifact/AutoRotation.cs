/*
 * Spins this object about its local z axis by mRotationSpeed degrees per second, scaled by frame
 * time.
 */
using UnityEngine;

namespace IdleDefense
{
    public class AutoRotation : MonoBehaviour
    {
        [SerializeField]
        float mRotationSpeed;

        void Update()
        {
            transform.Rotate(new Vector3(0, 0, mRotationSpeed) * Time.deltaTime);
        }
    }
}
