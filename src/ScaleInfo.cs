/*
 * Holds fixed settings for a two-axis scale from Src to Target and hands the scale-back and repeat
 * flags to EffectInfo.
 */
using UnityEngine;

public class ScaleInfo : EffectInfo {
	private Vector2	_src;
	private Vector2 _target;
	private float _smoothing;
	private float _duration;

	public ScaleInfo(Vector2 src, Vector2 target, float smoothing, float duration, bool willScaleBack, bool repeat) : base(willScaleBack, repeat) {
		_src = src;
		_target = target;
		_smoothing = smoothing;
		// Duration returns this reciprocal rather than the given duration: 4 becomes 0.25, and
		// zero gives infinity.
		_duration = 1.0f / duration;
	}

	~ScaleInfo() {
	}

	public Vector2 Src { get { return _src; } }
	public Vector2 Target { get { return _target; } }
	public float Smoothing { get { return _smoothing; } }
	public float Duration { get { return _duration; } }
}
