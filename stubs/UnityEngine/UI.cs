// Stand-in for Unity's UI package (UnityEngine.UI): the components the game sets and reads.
// Nothing is drawn; ScrollRect moves its content as Unity's does.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;

        public bool IsInteractable() { return interactable; }
    }

    /// <summary>
    /// A normalized position of 0 shows the content's left or bottom edge, 1 its right or top;
    /// content no larger than the ScrollRect's own rect keeps its place at 0.
    /// </summary>
    public class ScrollRect : Behaviour
    {
        Vector2 position;

        public RectTransform content { get; set; }

        public Vector2 normalizedPosition
        {
            get { return position; }
            set { position = value; Apply(); }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }

        void Apply()
        {
            if (content == null) return;
            var view = ((RectTransform)transform).ScreenRect();
            var bounds = content.ScreenRect();
            var hidden = bounds.size - view.size;
            var shift = view.min - Vector2.Scale(position, hidden) - bounds.min;
            ((RectTransform)content.parent).World(out _, out var scale);
            content.anchoredPosition += new Vector2(shift.x / scale.x, shift.y / scale.y);
        }
    }

    public class AspectRatioFitter : Behaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class GridLayoutGroup : Behaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public Vector2 spacing { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }
}
