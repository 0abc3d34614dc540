/*
 * An enemy that sits or stands eating until alerted and, after a 0.1 s delay, throws a single
 * banana with a fixed force, then idles in the matching pose. A later alert cycles through ALERT
 * and END again, but the _hasDropBanana latch keeps it from throwing a second banana.
 */
using UnityEngine;

public class EnemySlyLemur : EnemyBase
{
    private enum ACTOR_STATE
    {
        STATE_STAND = 0,
        STATE_ALERT = 1,
        STATE_END = 2,
        STATE_DISPOSE = 3
    }

    public bool IsStanding = false;
    /// <summary>
    /// Combined into the vector given to BananaFlight.Throw.
    /// </summary>
    public float ThrowForceX = 0.0f;
    public float ThrowForceY = 0.0f;

    /// <summary>
    /// The prefab must carry a BananaFlight component; the throw uses it without a null check.
    /// </summary>
    public GameObject _bananaPrefab;
    private int _state = (int)ACTOR_STATE.STATE_STAND;
    private float _alertTC = 0.0f;
    private float _alertDur = 0.0f;
    private bool _hasDropBanana = false;

    SkeletonAnimation _anime;

    protected override void Awake()
    {
        base.Awake();

        _state = (int)ACTOR_STATE.STATE_STAND;
        _alertDur = 0.1f;
        _alertTC = 0.0f;
        _hasDropBanana = false;

        if (mEnemyConstants != null)
        {
            initEnemy(mEnemyConstants.SlyLemurAlertSqrRange);
        }

        _anime = GetComponentInChildren<SkeletonAnimation>();

        IsCheckCulling(true);
        StartAlert();
    }

    protected override void Start()
    {
        _anime.skeleton.SetToSetupPose();
        // IsStanding picks both the eating loop here and the throw and idle pair used after the
        // throw.
        if (IsStanding)
        {
            _anime.state.SetAnimation(0, "StandEat", true);
        }
        else
        {
            _anime.state.SetAnimation(0, "SitEat", true);
        }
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
            case ACTOR_STATE.STATE_END: //end
                UpdateStateDropBanana();
                break;
        }
    }

    protected override void Alert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Alert();

        _state = (int)ACTOR_STATE.STATE_ALERT;
        _alertTC = 0.0f;
    }

    private void UpdateStateAlert()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        _alertTC += Time.deltaTime;
        // Once more than 0.1 s has passed since the alert, END starts and the banana is thrown on
        // the next update.
        if (_alertTC > _alertDur)
        {
            _state = (int)ACTOR_STATE.STATE_END;
            _alertTC = 0.0f;
        }
    }

    private void UpdateStateDropBanana()
    {
        // The latch is set before spawning and never cleared, so each lemur throws at most once.
        if (_hasDropBanana == false)
        {
            if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
                return;

            _hasDropBanana = true;

            GameObject banana = Instantiate(_bananaPrefab);
            BananaFlight bf = banana.GetComponent<BananaFlight>();

            mAudioSrc.PlayOneShot(mEnemyConstants.EnemySlyLemurThrow);

            // The banana starts at the lemur's position; its flight is left to BananaFlight.
            banana.transform.position = transform.position;
            bf.Throw(new Vector2(ThrowForceX, ThrowForceY));

            _anime.skeleton.SetToSetupPose();
            // The throw plays once and then the sit or stand idle loops.
            if (IsStanding == false)
            {
                _anime.state.SetAnimation(0, "SitThrow_right", false);
                _anime.state.AddAnimation(0, "Sit", true, 0.0f);
            }
            else
            {
                _anime.state.SetAnimation(0, "StandThrow_right", false);
                _anime.state.AddAnimation(0, "Stand", true, 0.0f);
            }
        }
    }

    public override void Hit()
    {
        if (_state == (int)ACTOR_STATE.STATE_DISPOSE)
            return;

        base.Hit();

        // DISPOSE blocks Alert and the alert timer, so a hit lemur never reaches the throw.
        _state = (int)ACTOR_STATE.STATE_DISPOSE;
        DeadFlyOut();
        GetComponent<BoxCollider2D>().enabled = false;

        _anime.skeleton.SetToSetupPose();
        _anime.state.SetAnimation(0, "Hit", false);
    }
}
