/*
 * Drives time-based effects on Unity objects. The base class keeps one EffectInfo per object, and
 * each UpdateDelegate call steps every entry, snaps it to its goal when passed, and flips
 * direction for scale-back and repeat. Finished entries are dropped after EndEffectDelegate is
 * called. SystemFadeDelegate supplies the step and the snap for graphic alpha. UpdateDelegate
 * needs a frame delta, as DotAnimation gives it through CEMBase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public delegate void void_cbfunc_object_effectInfo(UnityEngine.Object obj, EffectInfo info);

/// <summary>
/// Tracks direction for one effect. WillScaleBack makes it return to the start after reaching the
/// goal, and Repeat makes it go out again after returning.
/// </summary>
public class EffectInfo {
    private bool _isReversing;
    private bool _willScaleBack;
    private bool _repeat;

    public EffectInfo(bool willScaleBack, bool repeat) {
        _isReversing = false;        
        _willScaleBack = willScaleBack;
        _repeat = repeat;        
    }

    public bool IsReversing {
        get { return _isReversing; }
        set { _isReversing = value; }
    }

    public bool WillScaleBack {
        get { return _willScaleBack; }
    }

    public bool Repeat {
        get { return _repeat; }
    }
}

public class SystemEffectDelegateBase {

    /// <summary>
    /// Per-object state; _keyList holds the same objects in insertion order for iteration.
    /// </summary>
    private Dictionary<UnityEngine.Object, EffectInfo> _infoMap;
    private List<UnityEngine.Object> _cleanupList;
    private List<UnityEngine.Object> _keyList;

    public SystemEffectDelegateBase() {
        _infoMap = new Dictionary<UnityEngine.Object, EffectInfo>();
        _cleanupList = new List<UnityEngine.Object>();
        _keyList = new List<UnityEngine.Object>();
    }

    public void_cbfunc_object_effectInfo EndEffectDelegate;

    public void UpdateDelegate(float ctime) {
        _cleanupList.Clear();
        
        // len is read once, so objects added by EndEffectDelegate during this pass are first
        // stepped on the next call.
        for (int i = 0, len = _keyList.Count; i < len; i++) {
            var key = _keyList[i];
            var info = _infoMap[key];

            var hasExceed = UpdateObjectAndCheckExceed(key, info, ctime);
            // When the forward goal is reached, scale-back turns the effect around, otherwise it
            // ends. When the reverse goal is reached, Repeat sends it forward again, otherwise it
            // ends.
            if (!info.IsReversing) {//Normal flow
                if (hasExceed) {
                    //Adjust boundary upon reach/exceed
                    adjustBoundary(key, info);
                    
                    if (info.WillScaleBack) {
                        info.IsReversing = true;
                    } else {
                        _cleanupList.Add(key);

                        if (EndEffectDelegate != null) {
                            EndEffectDelegate(key, info);
                        }
                    }
                }                
            } else {//Reverse flow
                if (hasExceed) {
                    //Adjust boundary upon reach/exceed
                    adjustBoundary(key, info);
                    if (info.Repeat) {
                        info.IsReversing = false;
                    } else {
                        _cleanupList.Add(key);

                        if (EndEffectDelegate != null) {
                            EndEffectDelegate(key, info);
                        }
                    }
                }
            }					
		}

        // Removal waits until after the loop so the indexed pass over _keyList is not shifted.
        if (_cleanupList.Count > 0) {
            foreach (var key in _cleanupList) {
                _infoMap.Remove(key);
                _keyList.Remove(key);
            }

            _cleanupList.Clear();
        }
    }

    protected virtual bool UpdateObjectAndCheckExceed(UnityEngine.Object src, EffectInfo info, float ctime) {
        return false;
    }

    protected virtual void adjustBoundary(UnityEngine.Object src, EffectInfo info) {
    }

    /// <summary>
    /// The goal counts as passed only when strictly beyond it: going from 0 toward 1, 1.0 is not
    /// past but 1.01 is. An equal start and goal count as passed at once.
    /// </summary>
    protected bool HasExceeded(float src, float target, float curr) {
        if (src < target) return curr > target;
        else if (src > target) return curr < target;
        else return true;
    }

    /// <summary>
    /// Starting an effect on an object already running replaces its info and keeps its place in the
    /// order.
    /// </summary>
    protected void AddEffectInfo(UnityEngine.Object obj, EffectInfo e) {
        if (_infoMap.ContainsKey(obj)) {
            _infoMap[obj] = e;
        } else {
            _infoMap.Add(obj, e);            
        }

        if (_keyList.Find((o) => o == obj) == null) {
            _keyList.Add(obj);            
        }
    }
}

public class SystemFadeDelegate : SystemEffectDelegateBase {
    public SystemFadeDelegate() : base() {}

    /// <summary>
    /// This overload never repeats.
    /// </summary>
    public void StartLerpToTargetOpacity(MaskableGraphic srcRenderer, float src, float target, float smoothing, float duration, bool isReturn = false) {
        StartLerpToTargetOpacity(srcRenderer, src, target, smoothing, duration, isReturn, false);
    }

    public void StartLerpToTargetOpacity(MaskableGraphic srcRenderer, float src, float target, float smoothing, float duration, bool isReturn, bool repeat) {
        var col = srcRenderer.color;
        col.a = src;
        srcRenderer.color = col;
		            
        FadeInfo info = new FadeInfo(src, target, smoothing, duration, isReturn, repeat);
		AddEffectInfo(srcRenderer, info);
	}

    protected override bool UpdateObjectAndCheckExceed(UnityEngine.Object src, EffectInfo e, float ctime) {
        var renderer = (MaskableGraphic) src;
		var info = (FadeInfo) e;

		var srcA = info.IsReversing ? info.Target : info.Src;
		var targetA = info.IsReversing ? info.Src : info.Target;        

        var smoothing = info.Smoothing;
        // The step per call is Lerp(low, high, smoothing) times delta times Duration, so a larger
        // Duration means a faster fade: from 0 to 1 with smoothing 1 and Duration 1, a 0.016 s
        // frame adds 0.016 alpha.
        var opacityLerp = (srcA > targetA ? Mathf.Lerp(targetA, srcA, smoothing) : Mathf.Lerp (srcA, targetA, smoothing)) * ctime * info.Duration;
		// Negates the step when going from a higher alpha to a lower one.
		GetLerp(srcA, targetA, ref opacityLerp);
		
        var col = renderer.color;
        col.a += opacityLerp; //Need to apply the transformation                    
        renderer.color = col;
		
        return HasExceeded(srcA, targetA, renderer.color.a);
    }

    protected override void adjustBoundary(UnityEngine.Object src, EffectInfo e) {
        var renderer = (MaskableGraphic) src;
		var info = (FadeInfo) e;

		// Snaps alpha exactly onto the goal of the leg just finished, before any direction flip.
		var targetA = info.IsReversing ? info.Src : info.Target;		
        var col = renderer.color;
        col.a = targetA; //Need to apply the transformation                    
        renderer.color = col;
    }

    private void GetLerp(float src, float target, ref float lerp) {        
		lerp = src > target ? -lerp : lerp;
    }
}
