/*
 * Adds crush and crush-failed animations to the base player animations. Crush plays the charge
 * clip and skill sound, then starts EndCrushing. That coroutine returns to running only if no
 * other state replaced the crush in the meantime. CrushFailed plays the block clip.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class TululuAnimation : PlayerAnimation {

	protected override void Awake () {
        base.Awake();

		AddStateFunc (PlayerAnimationState.STATE_CRUSH, Crush);
		AddStateFunc (PlayerAnimationState.STATE_CRUSH_FAILED, CrushFailed);
	}

	public void Crush(int prevState) {
		_animation.Reset();
        _animation.state.SetAnimation(0, "Charge", false);
        if (PlayAudioCB != null) {
            PlayAudioCB (SkillSfx);
        }
        StartCoroutine (EndCrushing ());
	}

    private IEnumerator EndCrushing(){
        // After 0.333 seconds a crush still showing goes back to running.
        yield return new WaitForSeconds (0.333f);
		// Checking the state first lets a newer state, such as a hit, keep control without being
		// overwritten.
		if (_state == PlayerAnimationState.STATE_CRUSH)
			SetState (PlayerAnimationState.STATE_RUNNING);
    }

	public void CrushFailed(int prevState) {

		_animation.Reset();
		_animation.state.SetAnimation(0, "Block", false);
	}


}
