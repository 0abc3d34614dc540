/*
 * A pickup that plays its optional Animation only while its Renderer is on screen and, when eaten,
 * hides its sprite and box collider and spawns a particle effect parented at an offset. Subclasses
 * override Awake and must call base.Awake so _anime is set before Update reads it.
 */
using UnityEngine;

public class EatableItemBase : MonoBehaviour
{
    public GameObject EatParticle;
    public float ParticleOffsetX = 0.0f;
    public float ParticleOffsetY = 0.0f;

    private GameObject _particleInstance;
    private ParticleSystem _particle1;
    private ParticleSystem _particle2;
    public string ParticleLayerName = "Player";
    public int ParticleTopLayerOrder = 1;

    protected Animation _anime;

    protected virtual void Awake()
    {
        _anime = GetComponent<Animation>();
    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {
        // Without an Animation component Update does nothing; otherwise it plays or stops the clip
        // each frame according to visibility.
        if(_anime != null)
        {
            if(GetComponent<Renderer>().isVisible)
            {
                _anime.Play();
            }
            else
            {
                _anime.Stop();
            }
        }
    }

    public virtual void Eat()
    {
        // The item is hidden rather than destroyed, so the parented particle instance keeps
        // playing at the item's place. The object needs a SpriteRenderer and a BoxCollider2D, or
        // the lines that disable them throw.
        _particleInstance = Instantiate(EatParticle);
        _particleInstance.transform.parent = transform;
        _particleInstance.transform.localPosition = new Vector3(ParticleOffsetX, ParticleOffsetY, 0.0f);

        _particle1 = _particleInstance.GetComponent<ParticleSystem>();
        // GetComponentInChildren also searches the instance itself, so if the root holds a
        // ParticleSystem both fields refer to that same system.
        _particle2 = _particleInstance.GetComponentInChildren<ParticleSystem>();

        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        renderer.enabled = false;
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        collider.enabled = false;

        if (_particle1 != null)
        {
            _particle1.Play();
        }

        if(_particle2 != null)
        {
            _particle2.Play();
        }
    }
}
