// Заглушка вместо Unity: элементы UnityEngine.UI и события перетаскивания UnityEngine.EventSystems
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
        public int fontSize;
        public FontStyle fontStyle;
    }

    public class Image : Component
    {
        public enum Type
        {
            Simple,
            Filled,
        }

        public enum FillMethod
        {
            Horizontal,
        }

        public Color color;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Built here with no arguments; Unity's PointerEventData constructor takes the EventSystem.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
