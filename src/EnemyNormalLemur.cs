/*
 * A stationary enemy that stands until its first alert, waits 0.1 s, then attacks each time its
 * cooldown runs out, with an animation and two sounds. A hit sends it to DISPOSE, where the guards
 * stop every further transition.
 */
using UnityEngine;

public class EnemyNormalLemur : EnemyBase
{
    private enum ACTOR_STATE
    {
        STATE_STAND = 0,
        STATE_ALERT = 1,
        STATE_ATTACK = 2,
        STATE_DISPOSE = 3
    }

    /// <summary>
    /// Held as an int and cast to ACTOR_STATE; STAND and DISPOSE have no per-frame work.
    /// </summary>
    private int _state = (int)ACTOR_STATE.STATE_STAND;
    private float _alertDur = 0.0f;
    private float _alertTC = 0.0f;
    private float _attackTC = 0.0f;
    private float _attackCD = 0.0f;

    SkeletonAnimation _anime;

    protected override void Awake()
    {
        base.Awake();

        _state = (int)ACTOR_STATE.STATE_STAND;
        _alertDur = 0.1f;
        _alertTC = 0.0f;
        // Starting at 0 means the first attack comes one full cooldown after ATTACK begins, unlike
        // the brave lemur, which throws immediately.
        _attackTC = 0.0f;
        _anime = GetComponentInChildren<SkeletonAnimation>();

        // Without constants, the alert range is not set up and _attackCD stays 0.
        if (mEnemyConstants != null)
        {
            initEnemy(mEnemyConstants.NormalLemurAlertSqrRange);
            _attackCD = mEnemyConstants.NormalLemurAttackCD;
        }

        IsCheckCulling(true);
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

        switch((ACTOR_STATE)_state)
        {
            case ACTOR_STATE.STATE_STAND: //Stand
                break;
            case ACTOR_STATE.STATE_ALERT: //Alert
                UpdateStateAlert();
                break;
            case ACTOR_STATE.STATE_ATTACK: //Attack
                UpdateStateAttack();
                break;
        }
    }

    protected override void Alert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Alert();

        _state = (int)ACTOR_STATE.STATE_ALERT;
        // A repeated alert restarts the 0.1 s delay.
        _alertTC = 0.0f;
    }

    private void UpdateStateAlert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _alertTC += Time.deltaTime;
        if (_alertTC > _alertDur)
        {
            _state = (int)ACTOR_STATE.STATE_ATTACK;
            _alertTC = 0.0f;
        }
    }

    private void UpdateStateAttack()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _attackTC += Time.deltaTime;
        // For example, with a 1 s cooldown, the first attack comes about 1 s after ATTACK begins
        // and then about every 1 s.
        if (_attackTC > _attackCD)
        {
            Attack();
            _attackTC = 0.0f;
        }
    }

    private void Attack()
    {
        _anime.state.SetAnimation(0, "Attack", false);
        // Stand is queued to play once after Attack, not looping.
        _anime.state.AddAnimation(0, "Stand", false, 0.0f);

        // Both clips start together on the same AudioSource.
        mAudioSrc.PlayOneShot(mEnemyConstants.EnemyNormalLemurAttack1);
        mAudioSrc.PlayOneShot(mEnemyConstants.EnemyNormalLemurAttack2);
    }

    public override void Hit()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Hit();

        _state = (int)ACTOR_STATE.STATE_DISPOSE;
        DeadFlyOut();
        GetComponent<BoxCollider2D>().enabled = false;

        // Unlike the other lemurs, Hit loops and the pose is not reset first.
        _anime.state.SetAnimation(0, "Hit", true);
    }
}
