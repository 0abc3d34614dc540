/*
 * An enemy that, once alerted, waits a short delay and then throws a stone each time its attack
 * cooldown runs out, optionally leading the player's motion. Awake loads timers from the shared
 * constants and starts alerting, and CEMUpdate runs a small state machine of NULL, ALERT, THROW
 * and DISPOSE. Hit moves to DISPOSE, which the update steps, Throw and both coroutines check, so
 * no stone or animation change follows death. A companion EnemyBraveLemurPreAnim can hold it
 * disabled during a scripted entry, re-enable it on landing and trigger SwingThrow.
 */
using UnityEngine;
using System.Collections;

public class EnemyBraveLemur : EnemyBase
{
    private enum ACTOR_STATE
    {
        STATE_NULL = 0,
        STATE_ALERT = 1,
        STATE_THROW = 2,
        STATE_DISPOSE = 3
    }

    public GameObject StonePrefab;
    public float StoneOffsetX = 0.0f;
    public float StoneOffsetY = 0.0f;
    /// <summary>
    /// When true and the player is to the left, stones aim ahead of the player; otherwise they fly
    /// straight left.
    /// </summary>
    public bool IsTracing = false;

    private bool _isDisabled = false;
    /// <summary>
    /// Stored as an int and cast to ACTOR_STATE for comparisons and the switch.
    /// </summary>
    private int _state = (int)ACTOR_STATE.STATE_NULL;
    private float _alertDur = 0.0f;
    private float _alertTC = 0.0f;
    private float _attackTC = 0.0f;
    private float _attackCD = 0.0f;
    /// <summary>
    /// Overwritten in Awake; it is the divisor in the aiming formula, so it must be nonzero.
    /// </summary>
    private float _predTime = 0.1f;
    private GameObject _player;
    private SkeletonAnimation _anime;
    private EnemyBraveLemurPreAnim _preAnimScript;
    private Animator _preAnim;

    protected override void Awake()
    {
        base.Awake();

        PlayData playData = PlayData.GetInstance();

        _state = (int)ACTOR_STATE.STATE_NULL;
        _alertDur = 0.1f;
        _alertTC = 0.0f;
        // Starting the timer at the full cooldown makes the first throw fire on the first THROW
        // frame, since one deltaTime pushes it past _attackCD.
        _attackTC = mEnemyConstants.BraveLemurAttackCD;
        _attackCD = mEnemyConstants.BraveLemurAttackCD;
        initEnemy(mEnemyConstants.BraveLemurAlertSqrRange);

        _predTime = mEnemyConstants.BraveLemurProjectileAssumption;

        _player = playData.GetPlayerObj();

        _anime = GetComponentInChildren<SkeletonAnimation>();

        _preAnimScript = GetComponent<EnemyBraveLemurPreAnim>();
        _preAnim = GetComponent<Animator>();

        IsCheckCulling(true);
        // When an EnemyBraveLemurPreAnim sits on the same object, its Start later calls
        // SetDisabled(true), so alerting stays off until that script reports landing.
        StartAlert();
    }

    protected override void Start()
    {
        base.Start();

        _anime.skeleton.SetToSetupPose();
        _anime.state.SetAnimation(0, "Stand", true);
    }

    protected override void CEMUpdate()
    {
        base.CEMUpdate();

        // DISPOSE has no case, so a hit lemur does nothing more here.
        switch ((ACTOR_STATE)_state)
        {
            case ACTOR_STATE.STATE_NULL:
                break;
            case ACTOR_STATE.STATE_ALERT:
                UpdateStateAlert();
                break;
            case ACTOR_STATE.STATE_THROW:
                UpdateStateThrow();
                break;
        }
    }

    protected override void Alert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Alert();

        _state = (int)ACTOR_STATE.STATE_ALERT;
        // Resetting the timer makes the 0.1 s delay count from the latest alert.
        _alertTC = 0.0f;
    }

    private void UpdateStateAlert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _alertTC += Time.deltaTime;
        // Once more than 0.1 s has accumulated, the lemur moves to THROW and stays there; only
        // Alert or Hit change it afterwards.
        if (_alertTC > _alertDur)
        {
            _state = (int)ACTOR_STATE.STATE_THROW;
            _alertTC = 0.0f;
        }
    }

    private void UpdateStateThrow()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _attackTC += Time.deltaTime;
        // With, for example, a 2 s cooldown, Throw fires on the first THROW frame and then about
        // every 2 s.
        if (_attackTC > _attackCD)
        {
            Throw();
            _attackTC = 0.0f;
        }
    }

    private void Throw()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        // The throw animation starts now, the stone is released 0.25 s later by SpawnStone, and
        // EndThrow queues Stand after 0.5 s.
        _anime.skeleton.SetToSetupPose();
        _anime.state.SetAnimation(0, "Throw", false);
        StartCoroutine(SpawnStone());
        StartCoroutine(EndThrow());
        mAudioSrc.PlayOneShot(mEnemyConstants.EnemyBraveLemurThrow);
    }

    private IEnumerator SpawnStone()
    {
        yield return new WaitForSeconds(0.25f);
        // Hit may have happened during the wait, so the state is checked again before spawning.
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            yield break;

        // Predictive aiming
        Vector2 stoneVelocity = Vector2.zero;
        if (IsTracing)
        {
            Vector2 playerV = _player.GetComponent<Rigidbody2D>().velocity;
            Vector2 playerPos = _player.transform.position;
            Vector2 bravelemurPos = transform.position;
            Vector2 diffPos = playerPos - bravelemurPos;
            // Leading happens only when the player is to the left. The velocity needed to reach
            // the player's position in _predTime is added to the player's velocity, then
            // normalized, so only the direction is kept and the speed comes from the constant.
            if (diffPos.x < 0.0f)
            {
                stoneVelocity = diffPos / _predTime + playerV;
                stoneVelocity.Normalize();
                stoneVelocity *= mEnemyConstants.BraveLemurProjectileSpd;
            }
            else
            {
                stoneVelocity = GetStoneHorizontalVelocity(mEnemyConstants.BraveLemurProjectileSpd);
            }
        }
        else
        {
            stoneVelocity = GetStoneHorizontalVelocity(mEnemyConstants.BraveLemurProjectileSpd);
        }

        // Stones always travel left. For example, diffPos (-1, 0) with _predTime 0.1 gives (-10,
        // 0); adding player velocity (12, 0) gives (2, 0), which normalizes to (1, 0) times the
        // speed, and x is flipped here to negative.
        if (stoneVelocity.x > 0.0f) // if shooting stuff backward
        {
            stoneVelocity.x *= -1.0f;
        }

        // The stone is spawned unparented at the lemur's position plus the offsets.
        GameObject stoneObj = Instantiate(StonePrefab);
        stoneObj.GetComponent<Rigidbody2D>().velocity = stoneVelocity;

        Vector3 stonePos = transform.position;
        stonePos.x += StoneOffsetX;
        stonePos.y += StoneOffsetY;
        stoneObj.transform.position = stonePos;

        // Only z is copied from the lemur's scale; x and y are fixed at 2.
        Vector3 scale = transform.localScale;
        scale.x = 2.0f;
        scale.y = 2.0f;
        stoneObj.transform.localScale = scale;
        
    }

    private Vector2 GetStoneHorizontalVelocity(float pow)
    {
        // Returns a straight-left velocity of magnitude pow.
        return Vector2.right * -pow;
    }

    private IEnumerator EndThrow()
    {
        yield return new WaitForSeconds(0.5f);
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            yield break;

        _anime.skeleton.SetToSetupPose();
        // Stand is queued after the current Throw track entry and loops.
        _anime.state.AddAnimation(0, "Stand", true, 0.0f);
    }

    /// <summary>
    /// Called by EnemyBraveLemurPreAnim; it skips Throw, so no throw animation or sound plays here,
    /// but the stone still spawns 0.25 s later if the lemur is alive.
    /// </summary>
    public void SwingThrow()
    {
        StartCoroutine(SpawnStone());
    }

    public override void Hit()
    {
        // The DISPOSE guard makes the death sequence run once.
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Hit();

        // Turning off the pre-animation script and Animator keeps them from overriding the Hit
        // animation or re-enabling the lemur.
        if (_preAnimScript != null)
        {
            _preAnimScript.enabled = false;
        }
        if (_preAnim != null)
        {
            _preAnim.enabled = false;
        }

        _state = (int)ACTOR_STATE.STATE_DISPOSE;
        DeadFlyOut();
        GetComponent<BoxCollider2D>().enabled = false;

        _anime.skeleton.SetToSetupPose();
        _anime.state.SetAnimation(0, "Hit", false);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // A player-tagged collider takes TakeDamage(0) and kills the lemur. Contact with another
        // Enemy only makes the pair ignore each other. In both cases later collisions between
        // these two colliders are ignored.
        if (collision.collider.tag == "Red" || collision.collider.tag == "Blue" || collision.collider.tag == "BlueFly" || collision.collider.tag == "Yellow" || collision.collider.tag == "Purple" || collision.collider.tag == "Enemy")
        {
            if (collision.collider.tag != "Enemy")
            {
                GameObject player = collision.gameObject;
                PlayerAction playerAction = player.GetComponent<PlayerAction>();
                playerAction.TakeDamage(0);

                Hit();
            }
            Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());
        }  
    }

    /// <summary>
    /// Toggles the base alert check: disabling stops alerting and enabling starts it again.
    /// </summary>
    public void SetDisabled(bool value)
    {
        _isDisabled = value;
        if (_isDisabled)
        {
            StopAlert();
        }
        else
        {
            StartAlert();
        }
    }

    protected override void Cleanup()
    {
        // Destroy parent object
        if (gameObject.transform.parent != null)
        {
            // A parent tagged Enemy is treated as a wrapper and destroyed whole; otherwise the
            // base cleanup runs.
            if (gameObject.transform.parent.tag == "Enemy")
            {
                Destroy(gameObject.transform.parent.gameObject);
            }
            else
            {
                base.Cleanup();
            }
        }
        else
        {
            base.Cleanup();
        }
    }
}
