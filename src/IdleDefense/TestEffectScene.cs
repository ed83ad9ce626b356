using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class TestEffectScene : MonoBehaviour
    {
        public Camera followCamera;
        public BackgroundController backgroundCtr;


        // Use this for initialization
        void Start()
        {
            backgroundCtr.init(followCamera);

            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            // Width-to-height ratio; a 16:9 screen gives 1.778.
            float screenRadio = screenWidth * 1f / screenHeight;

            // fit for 19.2x10.8 size - same Ipad
            followCamera.orthographicSize = 19.2f / (2f * screenRadio);
        }

        // Update is called once per frame
        void Update()
        {
           
        }
    }
}
