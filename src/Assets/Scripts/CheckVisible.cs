/*
 * Switches the listed components and renderers off when this object's renderer is no longer seen
 * by any camera and back on when it is seen again, also while in edit mode.
 */
using UnityEngine;

namespace IdleDefense {
    [ExecuteInEditMode]
    public class CheckVisible : MonoBehaviour {
        public MonoBehaviour[] components;
        public Renderer[] renderers;

        void OnBecameInvisible() {
            for (int i = 0; i < components.Length; i++) {
                components[i].enabled = false;
            }
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].enabled = false;
            }
        }

        void OnBecameVisible() {
            for (int i = 0; i < components.Length; i++) {
                components[i].enabled = true;
            }
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].enabled = true;
            }
        }
    }
}
