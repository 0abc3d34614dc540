/*
 * An enemy that either starts in STATE_LAND, switching between Fly and Glide loops, or starts in
 * NULL, and that fights once AnimationIsLanded becomes true. When the base reports it in bounds,
 * the Animator state named AnimeName plays on the next update. Landing sets STAND and starts
 * alerting. After that, Alert, a 0.1 s delay and the attack cooldown move it through ALERT and
 * ATTACK. Hit moves it to DISPOSE, and Cleanup destroys its parent object.
 */
using UnityEngine;

public class EnemyFlyLemur : EnemyBase
{
    private enum ACTOR_STATE
    {
        STATE_NULL = 0,
        STATE_STAND = 2,
        STATE_ALERT = 3,
        STATE_ATTACK = 4,
        STATE_LAND = 5,
        STATE_DISPOSE = 6
    }

    public bool IsTypeLand = true;
    /// <summary>
    /// Passed straight to IsCheckCulling in Awake.
    /// </summary>
    public bool CheckCulling = false;

    /// <summary>
    /// Set from outside; the first frame it is true triggers the landing sequence once.
    /// </summary>
    public bool AnimationIsLanded = false;

    /// <summary>
    /// Chooses Fly when true and Glide when false while in STATE_LAND.
    /// </summary>
    public bool IsFlyUp = true;

    public string AnimeName;

    private int _state = (int)ACTOR_STATE.STATE_NULL;
    private float _alertDur = 0.0f;
    private float _alertTC = 0.0f;
    private float _attackTC = 0.0f;
    private float _attackCD = 0.0f;
    private bool _isActivating = false;

    private Animator _anime;
    private bool _isLanded = false;
    /// <summary>
    /// Seeded from IsFlyUp in Awake, so UpdateStateFly switches animation only after IsFlyUp later
    /// changes.
    /// </summary>
    private bool _prevFlyState;

    private SkeletonAnimation _skeletonAnime;

    protected override void Awake()
    {
        base.Awake();
        if (IsTypeLand)
        {
            // STATE_NULL has no case in CEMUpdate, so a land-type lemur waits idle until landing.
            _state = (int)ACTOR_STATE.STATE_NULL;
        }
        else
        {
            _state = (int)ACTOR_STATE.STATE_LAND;
        }
        _alertDur = 0.1f;
        _alertTC = 0.0f;
        _attackTC = 0.0f;
        // Without constants, _attackCD stays 0 and initEnemy is not called.
        if (mEnemyConstants != null)
        {
            _attackCD = mEnemyConstants.FlyLemurAttackCD;
            initEnemy(mEnemyConstants.FlyLemurAlertSqrRange);
        }

        _anime = GetComponent<Animator>();

        _skeletonAnime = GetComponentInChildren<SkeletonAnimation>();

        _isActivating = false;

        IsCheckCulling(CheckCulling);

        _isLanded = false;

        _prevFlyState = IsFlyUp;
    }

    protected void SetState(int state)
    {
        // Re-entering the current state is ignored, so its animation is not restarted.
        if (_state == state)
            return;

        _state = state;
        switch ((ACTOR_STATE)state)
        {
            case ACTOR_STATE.STATE_STAND:
                _skeletonAnime.skeleton.SetToSetupPose();
                _skeletonAnime.state.SetAnimation(0, "Stand", true);
                break;
            case ACTOR_STATE.STATE_ALERT:
                break;
            case ACTOR_STATE.STATE_ATTACK:
                _skeletonAnime.skeleton.SetToSetupPose();
                // Entering ATTACK plays one Attack right away, and Stand loops after it.
                _skeletonAnime.state.SetAnimation(0, "Attack", false);
                _skeletonAnime.state.AddAnimation(0, "Stand", true, 0.0f);
                break;
        }
    }

    private void ActivateWithinCamera()
    {
        _isActivating = true;
    }

    protected override void CEMUpdate()
    {
        base.CEMUpdate();

        // A one-shot flag set by InBound through ActivateWithinCamera; it is consumed here so the
        // Animator state plays once per activation.
        if (_isActivating)
        {
            _isActivating = false;
            _anime.Play(AnimeName);
        }
        if (AnimationIsLanded)
        {
            // The _isLanded latch makes landing run only once, even while AnimationIsLanded stays
            // true.
            if (!_isLanded)
            {
                _isLanded = true;
                SetState((int)ACTOR_STATE.STATE_STAND);
                StartAlert();
            }
        }

        // NULL, STAND and DISPOSE have no per-frame work.
        switch ((ACTOR_STATE)_state)
        {
            case ACTOR_STATE.STATE_LAND:
                UpdateStateFly();
                break;
            case ACTOR_STATE.STATE_ALERT:
                UpdateStateAlert();
                break;
            case ACTOR_STATE.STATE_ATTACK:
                UpdateStateAttack();
                break;
        }
    }

    private void UpdateStateFly()
    {
        // Compares the flag with last frame's value, so only a change restarts the animation.
        if (_prevFlyState != IsFlyUp) // Change State
        {
            _skeletonAnime.skeleton.SetToSetupPose();
            _skeletonAnime.state.SetAnimation(0, IsFlyUp ? "Fly" : "Glide", true);
        }
        _prevFlyState = IsFlyUp;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // The same rule as the other lemurs: a player-tagged collider takes TakeDamage(0) and
        // kills this enemy, an Enemy is only ignored from then on.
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

    protected override void Alert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Alert();

        // Only a landed, standing lemur moves to ALERT; in LAND, NULL or ATTACK an alert does
        // nothing beyond the base call.
        if (_state == (int)ACTOR_STATE.STATE_STAND)
        {
            SetState((int)ACTOR_STATE.STATE_ALERT);
            _alertTC = 0.0f;
        }
    }

    private void UpdateStateAlert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _alertTC += Time.deltaTime;
        if (_alertTC > _alertDur)
        {
            SetState((int)ACTOR_STATE.STATE_ATTACK);
            _alertTC = 0.0f;
        }
    }

    private void UpdateStateAttack()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _attackTC += Time.deltaTime;
        // The timer starts at 0, so after the Attack played on entering ATTACK, the next one comes
        // a full cooldown later. For example, with 1.5 s, attacks come at entry, about 1.5 s and
        // about 3 s.
        if (_attackTC > _attackCD)
        {
            Attack();
            _attackTC = 0.0f;
        }
    }

    private void Attack()
    {
        _skeletonAnime.state.SetAnimation(0, "Attack", false);
        // Unlike SetState, Stand is queued here without looping.
        _skeletonAnime.state.AddAnimation(0, "Stand", false, 0.0f);

        mAudioSrc.PlayOneShot(mEnemyConstants.EnemyFlyLemurAttack);
    }

    public override void Hit()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Hit();

        SetState((int)ACTOR_STATE.STATE_DISPOSE);
        // Disabling the Animator stops the clip that moves the lemur, so DeadFlyOut controls the
        // motion.
        _anime.enabled = false;
        GetComponent<BoxCollider2D>().enabled = false;
        DeadFlyOut();


        _skeletonAnime.Reset();
        _skeletonAnime.state.SetAnimation(0, "Hit", false);
    }

    protected override void InBound()
    {
        ActivateWithinCamera();
    }

    protected override void Cleanup()
    {
        // Assumes the lemur has a parent; the parent and everything under it are destroyed.
        Destroy(transform.parent.gameObject);
    }
}
