/*
 * Lists the integer animation-state ids used as keys for PlayerAnimation's handler dictionary and
 * passed to handlers as the previous state. Values run from 0 to 31 with no gaps.
 */
using UnityEngine;

public class PlayerAnimationState {
	public const int STATE_NONE = 0;
	public const int STATE_RUNNING = 1;

	public const int STATE_UPING = 2;
	public const int STATE_SECOND_UPING = 3;
	public const int STATE_DOWNING = 4;

	public const int STATE_STUCK_SMALL = 5;
	public const int STATE_STUCK_MEDIUM = 6;
	public const int STATE_STUCK_LARGE = 7;

	/// <summary>
	/// These three values are the ones SaveHurtPrevState refuses to store, so a chain of hits
	/// returns to the state from before the first.
	/// </summary>
	public const int STATE_HURT = 8;
	public const int STATE_SLIP = 9;
	public const int STATE_SPIKE = 10;

	public const int STATE_FLY_HURT = 11;
	public const int STATE_GLIDE_HURT = 12;
	public const int STATE_DIG_HURT = 13;

	public const int STATE_DEAD = 14;

	/// <summary>
	/// SHOOTING and CRUSH are the previous states for which Landed skips the Spine Reset.
	/// </summary>
	public const int STATE_SHOOTING = 15;
	public const int STATE_SHOOTING_UPGRADE = 16;

    /// <summary>
    /// Only LalabuAnimation registers handlers for FLYING and GLIDING.
    /// </summary>
    public const int STATE_FLYING = 17;
	public const int STATE_GLIDING = 18;

	public const int STATE_FLYING_UPGRADE = 19;
	public const int STATE_GLIDING_UPGRADE = 20;

	public const int STATE_DIG = 21;
	public const int STATE_DIG_UPGRADE = 22;
	public const int STATE_DIG_SUCCESS = 23;
	public const int STATE_DIG_SUCCESS_UPGRADE = 24;
	public const int STATE_DIG_FAILED = 25;
	public const int STATE_DIG_FAILED_UPGRADE = 26;
	public const int STATE_DIG_DROP = 27;
	public const int STATE_DIG_DROP_UPGRADE = 28;

	/// <summary>
	/// TululuAnimation registers CRUSH and CRUSH_FAILED; its crush coroutine switches back to
	/// RUNNING.
	/// </summary>
	public const int STATE_CRUSH = 29;
	public const int STATE_CRUSH_UPGRADE = 30;
	public const int STATE_CRUSH_FAILED = 31;
}
