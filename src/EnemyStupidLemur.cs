/*
 * An enemy that eats until alerted, then plays a one-shot Shock with a sound and, after a fixed
 * delay, loops Alert. It never attacks; the ATTACK state only holds that loop until a hit sends it
 * to DISPOSE.
 */
using UnityEngine;

public class EnemyStupidLemur : EnemyBase
{
    private enum ACTOR_STATE
    {
        STATE_STAND = 0,
        STATE_ALERT = 1,
        STATE_ATTACK = 2,
        STATE_DISPOSE = 3
    }

    private int _state = (int)ACTOR_STATE.STATE_STAND;
    private float _alertDur = 0.0f;
    private float _alertTC = 0.0f;

    SkeletonAnimation _anime;

    protected override void Awake()
    {
        base.Awake();

        _state = (int)ACTOR_STATE.STATE_STAND;
        // The ALERT phase ends on the first frame the accumulated time exceeds 0.6667 s, which is
        // frame 41 at a steady 60 fps.
        _alertDur = 0.6667f;
        _alertTC = 0.0f;
        
        if (mEnemyConstants != null)
        {
            initEnemy(mEnemyConstants.StupidLemurAlertSqrRange);
        }

        _anime = GetComponentInChildren<SkeletonAnimation>();

        IsCheckCulling(true);
        StartAlert();
    }

    protected override void Start()
    {
        base.Start();

        _anime.skeleton.SetToSetupPose();
        _anime.state.SetAnimation(0, "Eat", true);
    }

    protected override void CEMUpdate()
    {
        base.CEMUpdate();

        switch ((ACTOR_STATE)_state)
        {
            case ACTOR_STATE.STATE_STAND: //Stand
                break;
            case ACTOR_STATE.STATE_ALERT: //Alert
                UpdateStateAlert();
                break;
            case ACTOR_STATE.STATE_ATTACK: //Attack
                break;
        }
    }

    protected override void Alert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Alert();

        // A repeated alert restarts Shock, the sound and the delay.
        _state = (int)ACTOR_STATE.STATE_ALERT;
        _anime.skeleton.SetToSetupPose();
        _anime.state.SetAnimation(0, "Shock", false);
        _alertTC = 0.0f;

        mAudioSrc.PlayOneShot(mEnemyConstants.EnemyStupidLemurAlert);
    }

    private void UpdateStateAlert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _alertTC += Time.deltaTime;
        if (_alertTC > _alertDur)
        {
            // ATTACK has no update step, so the Alert loop runs until Hit.
            _state = (int)ACTOR_STATE.STATE_ATTACK;
            _anime.skeleton.SetToSetupPose();
            _anime.state.SetAnimation(0, "Alert", true);
            _alertTC = 0.0f;
        }
    }

    public override void Hit()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Hit();

        // DISPOSE blocks Alert and the alert timer, so the hit animation is not replaced.
        _state = (int)ACTOR_STATE.STATE_DISPOSE;
        DeadFlyOut();
        GetComponent<BoxCollider2D>().enabled = false;

        _anime.skeleton.SetToSetupPose();
        _anime.state.SetAnimation(0, "Hit", false);
    }
}
