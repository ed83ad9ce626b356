/*
 * Fills the attached Text with the localized string for localizationId when the component starts.
 * If the lookup throws, the error is logged and reported and the label is set empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class LanguageLabel : MonoBehaviour
    {
        public int localizationId = -1;
        private void Start()
        {
            Text hLabel = GetComponent<Text>();
            // Ids of zero or below, including the default -1, leave the label's existing text
            // untouched.
            if (hLabel != null && this.localizationId > 0)
            {
                string hValue = string.Empty;
                try
                {
                    hValue = Lang.get(this.localizationId);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                    Fabric.Crashlytics.Crashlytics.RecordCustomException("My Custom Exception", string.Empty, ex.StackTrace);
                }
                hLabel.text = hValue;
            }
        }
    }
}
