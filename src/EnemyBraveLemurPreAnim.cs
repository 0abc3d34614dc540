/*
 * Drives the lemur's scripted entry before it fights. Each frame the first public flag whose value
 * differs from its private copy switches the Spine animation. Start disables the EnemyBraveLemur,
 * the Land flag hands control back by stopping the Animator and re-enabling it, and SwingThrow
 * asks it to spawn a stone.
 */
using UnityEngine;

public class EnemyBraveLemurPreAnim : CEMBase
{
    /// <summary>
    /// Public flags are set from outside; the private copies record the value last acted on, so
    /// only a change triggers an animation.
    /// </summary>
    public bool Climb = false;
    public bool IsJumpUp = false;
    public bool IsJumpDown = false;
    public bool IsLand = false;
    public bool IsSwing = false;
    public bool IsSwingThrow = false;
    private bool _isClimb = false;
    private bool _isJumpUp = false;
    private bool _isJumpDown = false;
    private bool _isLand = false;
    private bool _isSwing = false;
    private bool _isSwingThrow = false;

    private Animator _anime;
    private SkeletonAnimation _skeletonAnime;

    private EnemyBraveLemur _standScript;

    protected override void Awake()
    {
        base.Awake();

        _anime = GetComponent<Animator>();
        _standScript = GetComponent<EnemyBraveLemur>();

        _skeletonAnime = GetComponentInChildren<SkeletonAnimation>();

        _isClimb = false;
        _isJumpUp = false;
        _isJumpDown = false;
        _isLand = false;
        _isSwing = false;
        _isSwingThrow = false;
    }

    protected override void Start()
    {
        base.Start();

        // This runs in Start, after EnemyBraveLemur.Awake has already called StartAlert, so it
        // turns that alerting off again.
        _standScript.SetDisabled(true);
    }

    protected override void CEMUpdate()
    {
        base.CEMUpdate();

        // The else-if chain handles at most one flag change per frame, and a change in either
        // direction triggers. ResetFlags clears every copy, so any other public flag still true
        // differs again and re-fires on a following frame.
        if (_isClimb != Climb)
        {
            ResetFlags();
            _isClimb = Climb;
            _skeletonAnime.skeleton.SetToSetupPose();
            _skeletonAnime.state.SetAnimation(0, "Climb", true);
        }
        else if (_isJumpUp != IsJumpUp)
        {
            ResetFlags();
            _isJumpUp = IsJumpUp;
            _skeletonAnime.skeleton.SetToSetupPose();
            _skeletonAnime.state.SetAnimation(0, "JumpUp", true);
        }
        else if (_isJumpDown != IsJumpDown)
        {
            ResetFlags();
            _isJumpDown = IsJumpDown;
            _skeletonAnime.skeleton.SetToSetupPose();
            _skeletonAnime.state.SetAnimation(0, "JumpDown", true);
        }
        else if (_isLand != IsLand)
        {
            ResetFlags();
            _isLand = IsLand;
            _skeletonAnime.skeleton.SetToSetupPose();
            _skeletonAnime.state.SetAnimation(0, "Stand", true);
            // Landing stops the Animator and hands control to EnemyBraveLemur, which starts
            // alerting again.
            _anime.enabled = false;
            _standScript.SetDisabled(false);
        }
        else if (_isSwing != IsSwing)
        {
            ResetFlags();
            _isSwing = IsSwing;
            _skeletonAnime.skeleton.SetToSetupPose();
            _skeletonAnime.state.SetAnimation(0, "Swing", true);
        }
        else if (_isSwingThrow != IsSwingThrow)
        {
            ResetFlags();
            _isSwingThrow = IsSwingThrow;
            _skeletonAnime.skeleton.SetToSetupPose();
            // SwingThrow plays once and then Swing loops, while the stone is spawned 0.25 s later
            // by EnemyBraveLemur.SpawnStone.
            _skeletonAnime.state.SetAnimation(0, "SwingThrow", false);
            _skeletonAnime.state.AddAnimation(0, "Swing", true, 0.0f);
            _standScript.SwingThrow();
        }
    }

    private void ResetFlags()
    {
        _isClimb = false;
        _isJumpUp = false;
        _isJumpDown = false;
        _isLand = false;
        _isSwing = false;
        _isSwingThrow = false;
    }
}
