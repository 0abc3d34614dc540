/*
 * Handles the shooting state of a player animation state machine. It picks the lower-body track 0
 * from the previous state and queues an attack then a looping run on upper-body track 1. It also
 * plays the skill sound and returns to running after 0.4 s.
 */
using UnityEngine;
using System.Collections;

public class ChachanuAnimation : PlayerAnimation {

	protected override void Awake() {
		base.Awake();
		AddStateFunc(PlayerAnimationState.STATE_SHOOTING, new void_cbfunc_int(Shooting));
	}
	
	public void Shooting(int prevState) {
		
		_animation.Reset();
		
		// Previous states other than these three set no lower-body animation here.
		switch(prevState) {
		case PlayerAnimationState.STATE_UPING:
			//Jumping
			_animation.state.SetAnimation(0, "Jump_up_LowerBody", false);
			break;
		case PlayerAnimationState.STATE_DOWNING:
			//Falling
			_animation.state.SetAnimation(0, "Jump_down_LowerBody", false);
			break;
		case PlayerAnimationState.STATE_RUNNING:
			//Walking
			_animation.state.SetAnimation(0, "Run_LowerBody", true);
			break;
		}
		
		// Both use delay 0, so the looping run follows as soon as the attack ends.
		_animation.state.AddAnimation(1, "Run_attack_UpperBody", false, 0f);
		_animation.state.AddAnimation(1, "Run_UpperBody", true, 0f);
		
		
		if (PlayAudioCB != null) {
			PlayAudioCB(SkillSfx);
		}

		StartCoroutine(EndShooting());
		
	}
	
	IEnumerator EndShooting() {
		// After 0.4 s a shot still showing goes back to Walking.
		yield return new WaitForSeconds(0.4f);
		// If another state was set during the wait, it is left untouched.
		if (_state == PlayerAnimationState.STATE_SHOOTING)
			SetState(PlayerAnimationState.STATE_RUNNING);
	}

	void ShootingUpgraded() {
	}
	
}
