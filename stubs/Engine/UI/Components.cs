// Stand-in for the game engine's UI module (UnityEngine.UI, CanvasGroup, Canvas, sprite atlases): plain, headless; written from the calls in src/.
using UnityEngine.Events;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class CanvasGroup : MonoBehaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Canvas : MonoBehaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>Headless: screen and canvas share one scale, so the local point is the offset from the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            return true;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>The atlas art is missing: every sprite is a blank one named as asked.</summary>
        public Sprite GetSprite(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment = TextAnchor.UpperLeft;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;

        /// <summary>Placeholder sprites carry no pixel size, so the rect keeps its size.</summary>
        public void SetNativeSize()
        {
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        private float current;

        /// <summary>Kept within 0..1; a change fires onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                float v = value < 0 ? 0 : (value > 1 ? 1 : value);
                if (v == current)
                {
                    return;
                }
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
