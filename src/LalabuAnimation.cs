/*
 * Adds flying and gliding animations on top of the base player animations and picks matching hit
 * clips. Awake registers Fly and Glide for their states after the base handlers are set. The skill
 * sound plays only on entering flight, and the hurt clip is chosen from the state the hit
 * interrupted.
 */
using UnityEngine;
using Spine;

public class LalabuAnimation : PlayerAnimation {

	protected override void Awake () {
        base.Awake();

		AddStateFunc (PlayerAnimationState.STATE_FLYING, Fly);
		AddStateFunc (PlayerAnimationState.STATE_GLIDING, Glide);
	}

    public void Fly(int prevState)
    {
        // Repeated calls while already flying leave the looping clip running and play no second
        // sound.
        if (prevState != PlayerAnimationState.STATE_FLYING)
        {
            _animation.Reset();
            _animation.state.SetAnimation(0, "Fly", true);
			if (PlayAudioCB != null) {
				PlayAudioCB (SkillSfx);
			}
        }
    }

    public void Glide(int prevState)
    {
        if (prevState != PlayerAnimationState.STATE_GLIDING)
        {
            _animation.Reset();
            _animation.state.SetAnimation(0, "Glide", true);
        }
    }

	protected override void SetHurtAnimation(int prevState) {
		// A hit during flight or glide plays a one-shot variant clip with no hit sound; any other
		// state uses the base running-hit animation.
		if (prevState == PlayerAnimationState.STATE_FLYING)
		{
			_animation.Reset();
			_animation.state.SetAnimation(0, "Fly_hit", false);
		}
		else if (prevState == PlayerAnimationState.STATE_GLIDING)
		{
			_animation.Reset();
			_animation.state.SetAnimation(0, "Glide_hit", false);
		}
        else
        {
            base.SetHurtAnimation(prevState);
        }
	}
}
