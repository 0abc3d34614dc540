/*
 * Moves a stone in one of two modes, chosen by InitShoot or InitThrow before its first Update. A
 * shot stone travels along a fixed vector while spinning. While it is more than 8.5 units right of
 * the player, it shows an alert marker pinned at that distance. A thrown stone rises to UpBound,
 * moves to PlayerZ, aims once at the target given at launch, descends to it, then rests with a
 * landed sprite and an impact sound. Either kind is destroyed once the player is more than 10
 * units to its right or its z becomes negative.
 */
using UnityEngine;

public enum HULK_STONE_THROW_STATE
{
    STATE_UP,
    /// <summary>
    /// STATE_DOWN_INIT lasts one frame, in which the descent direction is computed.
    /// </summary>
    STATE_DOWN_INIT,
    STATE_DOWN,
    STATE_REST
}

public enum HULK_STONE_TYPE
{
    TYPE_THROW,
    TYPE_SHOOT
}

public class HulkStoneFlight : MonoBehaviour
{
    // Public properties
    public BoxCollider2D StackCollider;
    /// <summary>
    /// Only the collider matching the chosen mode is enabled: ShootCollider for shot stones,
    /// StackCollider for thrown ones.
    /// </summary>
    public CircleCollider2D ShootCollider;
    public AudioClip ImpactGroundClip;
    public GameObject AlertObj;
    /// <summary>
    /// UpSpeed multiplies the throw vector as given, so its length also sets the speed; DownSpeed
    /// is used with a unit vector and is in units per second.
    /// </summary>
    public float UpSpeed;
    public float DownSpeed;
    /// <summary>
    /// Compared with the local y position to end the rise.
    /// </summary>
    public float UpBound;
    public float ShootSpeed;
    public Sprite LandedSpr;
    public float PlayerZ;

    // Private properties
    private Vector2 _upVector;
    private Vector3 _targetPos;
    private Vector2 _downVector;
    private Vector3 _shootVec;
    private float _addSpeed;
    private HULK_STONE_THROW_STATE _throwState;
    private HULK_STONE_TYPE _type;
    private PlayData _pData;
    private Animator _reminderAnime;
    private AudioSource _audioSrc;

    void Awake()
    {
        _reminderAnime = GetComponentInChildren<Animator>();
        _audioSrc = GetComponent<AudioSource>();
    }

    void Start()
    {
        // Update reads _pData on each frame; Unity runs Start before the first Update, so it is
        // set in time.
        _pData = PlayData.GetInstance();
    }

    // Public functions
    public void InitShoot(Vector3 shootVec, float addSpeed)  // Init the shooting stone
    {
        // The shot speed is ShootSpeed plus addSpeed, and _shootVec is not normalized, so its
        // length scales the speed too.
        _type = HULK_STONE_TYPE.TYPE_SHOOT;
        _shootVec = shootVec;
        _addSpeed = addSpeed;
        ShootCollider.enabled = true;
    }

    public void InitThrow(Vector2 throwVec, Vector3 targetPos) // Init the stone thrown up to the sky
    {
        // The target is fixed here; later player motion does not change where a thrown stone
        // lands.
        _type = HULK_STONE_TYPE.TYPE_THROW;
        _throwState = HULK_STONE_THROW_STATE.STATE_UP;
        _upVector = throwVec;
        _targetPos = targetPos;
        StackCollider.enabled = true;
    }

    // Update function
    void Update()
    {
        switch (_type)
        {
            case HULK_STONE_TYPE.TYPE_THROW:
                UpdateStateThrow();
                break;
            case HULK_STONE_TYPE.TYPE_SHOOT:
                UpdateStateShoot();
                break;
        }

        // Destroy action
        Vector3 playerPos = _pData.GetPlayerObj().transform.position;
        // The destroy checks use world positions, while the movement works on local positions.
        if ((playerPos.x - transform.position.x) > 10.0f)
        {
            Destroy(gameObject);
        }
        else if (transform.position.z < 0.0f)
        {
            Destroy(gameObject);
        }
    }

    private void UpdateStateShoot() // Called on shooting mode
    {
        Vector3 pos = transform.localPosition;

        // For example, _shootVec (-1, 0, 0), ShootSpeed 5 and addSpeed 2 move the stone 7 units
        // per second to the left.
        pos += _shootVec * (ShootSpeed + _addSpeed) * Time.deltaTime;
        transform.localPosition = pos;

        Quaternion nowQuat = transform.localRotation;
        Vector3 nowEuler = nowQuat.eulerAngles;
        // The spin is 0.1 degree per frame and is not scaled by deltaTime, so its rate follows the
        // frame rate.
        nowEuler.z -= (0.1f);
        nowQuat.eulerAngles = nowEuler;
        transform.localRotation = nowQuat;

        // While the stone is more than 8.5 units right of the player, the marker keeps its own y
        // and sits at player x plus 8.5.
        if (((transform.position.x) - _pData.GetPlayerObj().transform.position.x) > 8.5f)
        {
            Vector3 alertPos = AlertObj.transform.position;
            alertPos.x = _pData.GetPlayerObj().transform.position.x + 8.5f;
            AlertObj.transform.position = alertPos;
            AlertObj.SetActive(true);
        }
        else
        {
            AlertObj.SetActive(false);
        }

    }

    private void UpdateStateThrow() // Called on throwing mode
    {
        // STATE_REST has no case, so a landed stone stays still until a destroy check removes it.
        switch (_throwState)
        {
            case HULK_STONE_THROW_STATE.STATE_UP:
                UpdateStateThrowUp();
                break;
            case HULK_STONE_THROW_STATE.STATE_DOWN_INIT:
                UpdateStateThrowDownInit();
                break;
            case HULK_STONE_THROW_STATE.STATE_DOWN:
                UpdateStateThrowDown();
                break;
        }
    }

    private void UpdateStateThrowUp() // Called on throwing mode, and thrown up to the sky
    {
        Vector3 pos = transform.localPosition;

        pos.x += _upVector.x * UpSpeed * Time.deltaTime;
        pos.y += _upVector.y * UpSpeed * Time.deltaTime;

        // On reaching the bound, the stone also moves to the player's depth so the descent happens
        // in that plane.
        if (pos.y >= UpBound)
        {
            _throwState = HULK_STONE_THROW_STATE.STATE_DOWN_INIT;
            pos.z = PlayerZ;
        }

        transform.localPosition = pos;
    }

    private void UpdateStateThrowDownInit() // Init the throwDown mode
    {
        Vector3 pos = transform.localPosition;
        // The direction runs from the stone's position after the rise to the target and is
        // normalized so DownSpeed alone sets the pace.
        _downVector = new Vector2(_targetPos.x - pos.x, _targetPos.y - pos.y);
        _downVector.Normalize();

        _throwState = HULK_STONE_THROW_STATE.STATE_DOWN;
    }

    private void UpdateStateThrowDown() // Called on throwing mode, and the stone is throwing down to the player
    {
        Vector3 pos = transform.localPosition;

        pos.x += _downVector.x * DownSpeed * Time.deltaTime;
        pos.y += _downVector.y * DownSpeed * Time.deltaTime;

        bool hit = false;
        // Landing is tested on y only and assumes the target is below. An overshoot snaps exactly
        // onto the target: for example, a target at y 0 and a step of 0.5 from y 0.3 give -0.2,
        // which snaps to (target x, 0).
        if (pos.y < _targetPos.y)
        {
            pos.x = _targetPos.x;
            pos.y = _targetPos.y;
            hit = true;
        }

        transform.localPosition = pos;

        if (hit)
        {
            _throwState = HULK_STONE_THROW_STATE.STATE_REST;
            // The landed sprite and sound apply once, because STATE_REST is never updated again.
            GetComponentInChildren<SpriteRenderer>().sprite = LandedSpr;
            _audioSrc.PlayOneShot(ImpactGroundClip);
        }
    }
}
