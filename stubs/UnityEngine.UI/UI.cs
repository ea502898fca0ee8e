// Stand-in for the engine's UI package (uGUI): graphics, selectables (Button, Slider), ScrollRect, Canvas and CanvasScaler.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, WorldSpace }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f),
            pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f),
            selectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f),
            disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
        };
    }

    public class Selectable : MonoBehaviour
    {
        bool interactableField = true;
        /// <summary>
        /// Only stored in this stub; no graphic is tinted by these colors, unlike uGUI, whose
        /// default color-tint transition applies them as the selectable changes state.
        /// </summary>
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get => interactableField;
            set
            {
                if (interactableField == value) return;
                interactableField = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        public bool IsActive() => isActiveAndEnabled;
        /// <summary>
        /// uGUI's Selectable also returns false when a parent CanvasGroup blocks interaction; this
        /// stub reads only its own flag.
        /// </summary>
        public virtual bool IsInteractable() => interactableField;

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here; uGUI's Button ignores every button but the left.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// The minimum stays at 0 with no minValue property in this stub, unlike uGUI's Slider,
        /// whose minValue can be set.
        /// </summary>
        float minValueField, maxValueField = 1f, valueField;
        bool wholeNumbersField;
        public SliderEvent onValueChanged = new SliderEvent();

        public float maxValue { get => maxValueField; set { maxValueField = value; Set(valueField, true); } }
        public bool wholeNumbers { get => wholeNumbersField; set { wholeNumbersField = value; Set(valueField, true); } }
        public float value { get => wholeNumbersField ? Mathf.Round(valueField) : valueField; set => Set(value, true); }

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, minValueField, maxValueField);
            if (wholeNumbersField) v = Mathf.Round(v);
            if (v == valueField) return;
            valueField = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content, viewport;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        public ScaleMode uiScaleMode;
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;

        /// <summary>The canvas scale: width and height ratios to the reference, blended in log space by the match.</summary>
        internal float Factor()
        {
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
            float w = Mathf.Log(Screen.width / referenceResolution.x, 2f), h = Mathf.Log(Screen.height / referenceResolution.y, 2f);
            return Mathf.Pow(2f, Mathf.Lerp(w, h, matchWidthOrHeight));
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;

        bool IsRoot => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;

        /// <summary>A root screen-space canvas covers the screen: its rect is the screen size over the scaler's factor.</summary>
        internal void Layout()
        {
            if (renderMode == RenderMode.WorldSpace || !IsRoot || !(transform is RectTransform rt)) return;
            var scaler = GetComponent<UI.CanvasScaler>();
            float scale = scaler != null && scaler.enabled ? scaler.Factor() : 1f;
            if (scale <= 0f) scale = 1f;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height) / scale;
            rt.localScale = new Vector3(scale, scale, scale);
            if (renderMode == RenderMode.ScreenSpaceOverlay)
            {
                rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                rt.rotation = Quaternion.identity;
            }
        }

        internal override void EngineFrame() => Layout();

        public static void ForceUpdateCanvases()
        {
            foreach (Canvas c in FindObjectsByType<Canvas>(FindObjectsSortMode.None))
                if (c.isActiveAndEnabled) c.Layout();
        }
    }
}
