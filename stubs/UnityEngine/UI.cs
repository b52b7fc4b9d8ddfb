// Stand-in for Unity's uGUI (Graphic, Image, Text, Button, Toggle, InputField, GridLayoutGroup, CanvasGroup, RectTransformUtility): UI state, nothing is drawn.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float _Alpha = 1f;

        public float alpha { get { return _Alpha; } set { _Alpha = Mathf.Clamp01(value); } }
    }

    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                var plane = new Plane(rect.position, rect.position + rect.up, rect.position + rect.right);
                if (!plane.Raycast(ray, out float enter))
                {
                    localPoint = Vector2.zero;
                    return false;
                }
                world = ray.GetPoint(enter);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public bool IsInteractable()
        {
            return interactable && enabled;
        }
    }

    public class Button : Selectable
    {
        private ButtonClickedEvent _OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _OnClick; } set { _OnClick = value; } }

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Toggle : Selectable, IPointerDownHandler
    {
        private bool _IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _IsOn; }
            set
            {
                if (_IsOn != value)
                {
                    _IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// This stub flips the state on pointer down, unlike Unity, whose Toggle flips on a pointer
        /// click.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                isOn = !isOn;
            }
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }

    /// <summary>
    /// This stub only holds the settings and arranges no children, unlike Unity, which places the
    /// child RectTransforms in a grid.
    /// </summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public Vector2 spacing { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }
}
