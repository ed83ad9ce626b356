// Stand-in for Unity's UnityEngine.UI: graphics, selectables, scroll/input fields and layout components as plain
// state, nothing is drawn or laid out. A Button invokes onClick, and a Toggle flips isOn, when it gets a pointer click
// (see EventSystems.cs) while active, enabled and interactable (also no CanvasGroup above it turning interaction off).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }

        public void SetNativeSize()
        {
            if (sprite != null && sprite.rect.width > 0) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public bool IsInteractable()
        {
            if (!interactable) return false;
            // Every CanvasGroup above counts here, while Unity stops climbing at a group that has
            // ignoreParentGroups set.
            foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>())
                if (!g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any click counts here; Unity's Button ignores clicks made with a mouse button other
            // than the left one.
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, no mouse button is checked here, while Unity's Toggle reacts to left
            // clicks only.
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 velocity { get; set; }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public string text { get; set; } = "";
        public OnValidateInput onValidateInput { get; set; }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing { get; set; }
    }

    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
