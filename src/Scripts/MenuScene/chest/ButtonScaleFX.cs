/*
 * Scales the button to 95% of its starting scale while it is pressed and plays the click sound,
 * then restores the scale on release. Both steps happen only while the Button component is
 * enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonScaleFX : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Vector3 mDefaultScale;

    private Button mButton;

    void Start()
    {
        // The resting scale is captured once in Start, and releases always return to it.
        mDefaultScale = transform.localScale;
        mButton = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (mButton.enabled)
        {
            transform.localScale = mDefaultScale * 0.95f;
            IdleDefense.SoundManager.PlayUISFX(IdleDefense.SoundsCollection.KEY.button_click);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (mButton.enabled)
        {
            transform.localScale = mDefaultScale;
        }
    }
}
