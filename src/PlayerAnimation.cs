/*
 * Maps integer animation states from PlayerAnimationState to Spine clips and sound callbacks.
 * Awake registers one handler per state in a dictionary, and subclasses add more through
 * AddStateFunc after base.Awake. SetState calls the handler for a new state with the old state, so
 * each handler can choose its clips by where the player came from. Hurt, slip and spike subscribe
 * to the Spine Complete event and save the interrupted state. HurtAnimationCompleted then calls
 * SetState with it to return there.
 */
using UnityEngine;
using Spine;
using System.Collections.Generic;

public delegate void void_cbfunc_audioClip(AudioClip clip);

public delegate void void_cbfunc_int(int state);

public class PlayerAnimation : MonoBehaviour {

    public void_cbfunc_audioClip PlayAudioCB;

    public AudioClip JumpSfx;
    public AudioClip SkillSfx;
    public AudioClip HitSfx;
    public AudioClip SlipSfx;
    public AudioClip SpikeSfx;
    public GameObject DirtObj;

    protected SkeletonAnimation mDirtAnime;
    protected int _state;

    protected SkeletonAnimation _animation;

	private Dictionary<int,void_cbfunc_int> _stateFuncMap;

    /// <summary>
    /// -1 means no saved state; it is set by SaveHurtPrevState and cleared after a restore.
    /// </summary>
    private int _hurtPrevState;

	protected virtual void Awake () {
        if (DirtObj != null)
        {
            mDirtAnime = DirtObj.GetComponent<SkeletonAnimation>();
            DirtObj.SetActive(false);
        }

		_state = PlayerAnimationState.STATE_NONE;
        _animation = GetComponentInChildren<SkeletonAnimation>();

		_stateFuncMap = new Dictionary<int, void_cbfunc_int> ();

		AddStateFunc (PlayerAnimationState.STATE_RUNNING, Landed);
		AddStateFunc (PlayerAnimationState.STATE_UPING, JumpUp);
		AddStateFunc (PlayerAnimationState.STATE_SECOND_UPING, DoubleJumpUp);
		AddStateFunc (PlayerAnimationState.STATE_DOWNING, JumpDown);
		AddStateFunc (PlayerAnimationState.STATE_STUCK_SMALL, StuckSmall);
		AddStateFunc (PlayerAnimationState.STATE_STUCK_MEDIUM, StuckMedium);
		AddStateFunc (PlayerAnimationState.STATE_STUCK_LARGE, StuckLarge);
		AddStateFunc (PlayerAnimationState.STATE_HURT, Hurt);
		AddStateFunc (PlayerAnimationState.STATE_SLIP, Slip);
		AddStateFunc (PlayerAnimationState.STATE_SPIKE, Spike);

        _hurtPrevState = -1;
	}
    private void Start()
    {
    }

    public void SetState(int animeState)
    {
        if (DirtObj != null)
            DirtObj.SetActive(false);

		// The same state twice is ignored, so looping clips are not restarted. The state must have
		// a registered handler, or the Dictionary indexer throws KeyNotFoundException.
		if (animeState != _state) {

			void_cbfunc_int f = _stateFuncMap [animeState];

			if (f != null) {
				// Removes any pending hurt-restore subscription, so a state change made by other
				// code cancels the automatic return.
				_animation.state.Complete -= HurtAnimationCompleted;
				f (_state);
			}

			// Stored after the handler runs, so the handler still receives the previous state.
			_state = animeState;
		}
    }

    public void JumpUp(int prevState)
    {
        if (prevState == PlayerAnimationState.STATE_RUNNING)
        {
            _animation.skeleton.SetToSetupPose();
            _animation.state.SetAnimation(0, "Jump_up_LowerBody", false);
            _animation.state.AddAnimation(1, "Jump_up_UpperBody", false, 0);
			if (PlayAudioCB != null) {
				PlayAudioCB(JumpSfx);
			}
        }
    }

    public void DoubleJumpUp(int prevState)
    {
        // Lower body moves to the fall clip once DoubleJump ends. The upper-body fall clip is
        // queued on track 1 with a 0.501 delay.
        if (prevState == PlayerAnimationState.STATE_UPING || prevState == PlayerAnimationState.STATE_DOWNING)
        {
			_animation.state.SetAnimation (0, "DoubleJump", false);
            _animation.state.AddAnimation(0,"Jump_down_LowerBody",false,0);
            _animation.state.AddAnimation(1,"Jump_down_UpperBody",false,0.501f);
        }
    }

    public virtual void JumpDown(int prevState)
    {
        if (prevState == PlayerAnimationState.STATE_RUNNING || prevState == PlayerAnimationState.STATE_UPING)
        {
            _animation.state.SetAnimation(0, "Jump_down_LowerBody", false);
            _animation.state.AddAnimation(1, "Jump_down_UpperBody", false, 0);
        }
    }

    public void StuckSmall(int prevState)
    {
        _animation.Reset();
        _animation.state.SetAnimation(0, "Stuck_level1", false);
    }

    public void StuckMedium(int prevState)
    {
        _animation.Reset();
        _animation.state.SetAnimation(0, "Stuck_level2", false);

    }

    public void StuckLarge(int prevState)
    {
        _animation.Reset();
        _animation.state.SetAnimation(0, "Stuck_level3", false);
    }

    public void Landed(int prevState)
    {
        // Coming from shooting or crush, the skeleton is only put back into its setup pose without
        // a Reset. Every other state gets a full Reset first.
        if (prevState == PlayerAnimationState.STATE_SHOOTING || prevState == PlayerAnimationState.STATE_CRUSH)
        {
            _animation.skeleton.SetToSetupPose();
            _animation.skeleton.SetSlotsToSetupPose();
            _animation.skeleton.SetBonesToSetupPose();
        }
        else
        {
            _animation.Reset();
            _animation.skeleton.SetToSetupPose();
        }
        _animation.state.SetAnimation(0, "Run_LowerBody", true);
        _animation.state.AddAnimation(1, "Run_UpperBody", true, 0);
    }

	protected void AddStateFunc(int state, void_cbfunc_int func) {
		_stateFuncMap [state] = func;
	}

	public void Hurt(int prevState) {

		SetHurtAnimation (prevState);

		// The next Complete raised by the Spine state triggers HurtAnimationCompleted. SetState
		// removes the subscription again.
		_animation.state.Complete += HurtAnimationCompleted;

        SaveHurtPrevState(prevState);
	}

	protected virtual void SetHurtAnimation(int prevState) {
		_animation.Reset();
		_animation.state.SetAnimation(0, "Run_LowerBody", true);
		_animation.state.AddAnimation(1, "Hit_UpperBody", true, 0);
		if (PlayAudioCB != null) {
			PlayAudioCB (HitSfx);
		}
	}

	// A hit during another hit keeps the state from before the first, so no hit is ever restored.
	void SaveHurtPrevState(int prevState) {
		if (prevState != PlayerAnimationState.STATE_HURT && prevState != PlayerAnimationState.STATE_SLIP && prevState != PlayerAnimationState.STATE_SPIKE) {
			_hurtPrevState = prevState;
		}
	}

	public void HurtAnimationCompleted(Spine.AnimationState state, int trackIndex, int loopCount) {

		// SetState removes this handler from Complete before calling the restored state's handler.
		SetState (_hurtPrevState);
        _hurtPrevState = -1;
	}

    public void Slip(int prevState)
    {
		SetSlipAnimation (prevState);

		_animation.state.Complete += HurtAnimationCompleted;

        SaveHurtPrevState(prevState);
    }

	protected virtual void SetSlipAnimation(int prevState) {
		_animation.Reset();
		_animation.state.SetAnimation(0, "Banana", false);
		if (PlayAudioCB != null) {
			PlayAudioCB (SlipSfx);
		}
	}

    public void Spike(int prevState)
    {
		SetSpikeAnimation (prevState);

		_animation.state.Complete += HurtAnimationCompleted;

        SaveHurtPrevState(prevState);
    }

	protected virtual void SetSpikeAnimation(int prevState) {
		_animation.Reset();
		_animation.state.SetAnimation(0, "Stephit", false);
		if (PlayAudioCB != null) {
			PlayAudioCB (SpikeSfx);
		}
	}
	public int State {
		get {
			return _state;
		}
	}
}
