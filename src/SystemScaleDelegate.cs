/*
 * Scales GameObjects toward a target local scale using the shared effect loop, with the step's
 * sign chosen per axis for x and y.
 */
using UnityEngine;

public class SystemScaleDelegate : SystemEffectDelegateBase {
    public SystemScaleDelegate() : base() {}

    public void StartLerpToTargetSize(GameObject srcObj, Vector3 srcVec, Vector3 targetVec, float smoothing, float duration, bool isReturn) {
        StartLerpToTargetSize(srcObj, srcVec, targetVec, smoothing, duration, isReturn, false);
    }
    
    public void StartLerpToTargetSize(GameObject srcObj, Vector3 srcVec, Vector3 targetVec, float smoothing, float duration, bool isReturn, bool repeat) {
		srcObj.transform.localScale = srcVec;
	
		// localScale is read back after it is set, so the start passed to ScaleInfo equals the
		// scale just applied.
		ScaleInfo info = new ScaleInfo(srcObj.transform.localScale, targetVec, smoothing, duration, isReturn, repeat);
		AddEffectInfo(srcObj, info);
	}

    protected override bool UpdateObjectAndCheckExceed(UnityEngine.Object src, EffectInfo e, float ctime) {
        GameObject obj = (GameObject) src;
		var info = (ScaleInfo) e;

		var srcVec = (Vector3) (info.IsReversing ? info.Target : info.Src);
		var targetVec = (Vector3) (info.IsReversing ? info.Src : info.Target);

        var smoothing = info.Smoothing;
        // The step is Lerp(from, to, smoothing) times delta times Duration: from (1,1,1) to
        // (2,2,2) with smoothing 1, Duration 1 and a 0.02 s frame, the step is 2 × 0.02 = 0.04 per
        // axis.
        var scaleLerp = Vector3.Lerp(srcVec, targetVec, smoothing) * ctime * info.Duration;
		GetLerp(srcVec, targetVec, ref scaleLerp);
		
	    obj.transform.localScale += scaleLerp; //Need to apply the transformation                    
		
        // Only x and y decide completion; z is stepped without sign correction and is never
        // checked.
        return HasExceeded(srcVec.x, targetVec.x, obj.transform.localScale.x) 
			&& HasExceeded(srcVec.y, targetVec.y, obj.transform.localScale.y);
    }

    protected override void adjustBoundary(UnityEngine.Object src, EffectInfo e) {
        GameObject obj = (GameObject) src;
		var info = (ScaleInfo) e;
		var targetVec = (Vector3) (info.IsReversing ? info.Src : info.Target);		
        obj.transform.localScale = targetVec;
        
    }

    /// <summary>
    /// x or y is negated when that axis shrinks.
    /// </summary>
    private void GetLerp(Vector3 srcVec, Vector3 targetVec, ref Vector3 lerp) {        
		lerp.Set(srcVec.x > targetVec.x ? -lerp.x : lerp.x,
			srcVec.y > targetVec.y ? -lerp.y : lerp.y,
			lerp.z);
    }
}
