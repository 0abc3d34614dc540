// Stand-in for the game engine's rendering types (UnityEngine): renderers, sprites,
// particle systems and the camera. Nothing is drawn; a renderer counts as visible while it is
// enabled on an active object (no camera culling).
namespace UnityEngine
{
    public class Sprite : Object
    {
        internal Rect _rect;

        internal Sprite(string name, float width, float height)
        {
            this.name = name;
            _rect = new Rect(0, 0, width, height);
        }

        public Rect textureRect { get { return _rect; } }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool _enabled = true;
        [SerializeField] internal string _sortingLayerName = "Default";
        [SerializeField] internal int _sortingOrder;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isVisible { get { return _enabled && gameObject.activeInHierarchy; } }
        public string sortingLayerName { get { return _sortingLayerName; } set { _sortingLayerName = value; } }
        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] internal Sprite _sprite;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        [SerializeField] internal bool _emission = true;
        internal int _plays;

        public bool enableEmission { get { return _emission; } set { _emission = value; } }

        public void Play() { _plays++; }

        public void Simulate(float t, bool withChildren, bool restart) { }
    }

    public class Camera : Behaviour { }
}
