// Stand-in for the engine's UI package (UnityEngine.UI): Text, Image, the graphic base classes
// and CanvasScaler, holding what the scripts set and read, and UnityEngine.EventSystems: the
// pointer event data and drag and drop handler interfaces. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] internal Color _color = Color.white;

        public Color color { get { return _color; } set { _color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] internal string _text = "";
        [SerializeField] internal int _fontSize = 14;

        public string text { get { return _text; } set { _text = value; } }
        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] internal Sprite _sprite;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        public void SetNativeSize()
        {
            if (_sprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(_sprite._rect.width, _sprite._rect.height);
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        /// <summary>
        /// Starts at 1280 by 720 in this stub, where Unity's CanvasScaler defaults to 800 by 600.
        /// </summary>
        [SerializeField] internal Vector2 _referenceResolution = new Vector2(1280, 720);

        public Vector2 referenceResolution { get { return _referenceResolution; } set { _referenceResolution = value; } }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}
