/*
 * Adds dig success, failure and drop handlers to the player animation states. Success loops the
 * dig run, plays the skill sound and, if a dirt object exists, shows it with a looping grass
 * splash at the end of the frame. Failure plays digfail once, and 0.167 s later calls
 * DigFailComplete.
 */
using UnityEngine;
using System.Collections;

public class GagakuAnimation : PlayerAnimation {
	
	public void_cbfunc_void DigFailComplete;

	protected override void Awake() {
		base.Awake();
		AddStateFunc(PlayerAnimationState.STATE_DIG_SUCCESS, new void_cbfunc_int(DigSuccess));
		AddStateFunc(PlayerAnimationState.STATE_DIG_FAILED, new void_cbfunc_int(DigFailed));
		AddStateFunc(PlayerAnimationState.STATE_DIG_DROP, new void_cbfunc_int(DigDrop));
	}
	
	public void DigSuccess(int prevState) {
		_animation.Reset ();
		_animation.state.SetAnimation(0, "Digrun", true);

		if (PlayAudioCB != null) {
			PlayAudioCB(SkillSfx);
		}
		
		if(DirtObj != null) {
			StartCoroutine(WaitAndStartDirt());	
		}
	}

	/// <summary>
	/// Plays the dig pose once, with no sound or dirt.
	/// </summary>
	public void DigDrop(int prevState) {
		_animation.Reset();
		_animation.state.SetAnimation(0, "Dig_pose", false);
	}

	IEnumerator WaitAndStartDirt() {
		yield return new WaitForEndOfFrame();
		DirtObj.SetActive(true);
		mDirtAnime.state.SetAnimation(0, "DigSplash_Grass", true);
	}
	
	public void DigFailed(int prevState) {
		_animation.Reset ();
		_animation.state.SetAnimation(0, "Digfail", false);
		StartCoroutine(WaitAndFinishFail());
	}

	IEnumerator WaitAndFinishFail() {
		//Wait a bit for the digfail animation to be shown more clearly
		yield return new WaitForSeconds(0.167f);
		// A state change during the wait, or an unset callback, skips DigFailComplete.
		if(_state == PlayerAnimationState.STATE_DIG_FAILED && DigFailComplete != null) {
			DigFailComplete();
		}

	}

	
	/// <summary>
	/// Only a hurt taken while in dig success gets the dig-specific hit; every other previous state
	/// uses the base hurt animation.
	/// </summary>
	protected override void SetHurtAnimation(int prevState) {
		if (prevState == PlayerAnimationState.STATE_DIG_SUCCESS) {
			_animation.Reset();
			_animation.state.SetAnimation(0, "Digrun_hit", false);
		} else {
			base.SetHurtAnimation (prevState);
		}
	}
	
}
