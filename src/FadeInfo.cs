/*
 * Holds fixed settings for a scalar fade from Src to Target and hands the scale-back and repeat
 * flags to EffectInfo.
 */
using UnityEngine;

public class FadeInfo : EffectInfo {
	private float _src;
	private float _target;
	private float _smoothing;
	private float _duration;

	public FadeInfo(float src, float target, float smoothing, float duration, bool willScaleBack, bool repeat) : base(willScaleBack, repeat) {
		_src = src;
		_target = target;
		_smoothing = smoothing;
		// Stores the reciprocal, so Duration is a rate: a duration of 2 becomes 0.5, and zero
		// gives infinity.
		_duration = 1.0f / duration;
	}

	~FadeInfo() {
	}

	public float Src { get { return _src; } }
	public float Target { get { return _target; } }
	public float Smoothing { get { return _smoothing; } }
	public float Duration { get { return _duration; } }
}
