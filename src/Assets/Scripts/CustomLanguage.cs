/*
 * Sets the text to the localized string for stringId each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CustomLanguage : MonoBehaviour
    {
        [SerializeField]
        private Text mText;

        [SerializeField]
        private int stringId;

        private void OnEnable()
        {
            mText.text = Lang.get(stringId);
        }
    }
}
