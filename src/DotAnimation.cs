/*
 * Fades four child dots in one after another, then raises EndDotAnimation. A SystemFadeDelegate
 * gets real-time deltas through CEMBase's update list, so the fades run even while Time.timeScale
 * is 0. Each finished fade reports back to EndFadeDelegate, which starts the next dot.
 */
using UnityEngine;
using UnityEngine.UI;

public class DotAnimation : CEMBase {
    public void_cbfunc_void EndDotAnimation;

    private Image _dot1Renderer;
    private Image _dot2Renderer;
    private Image _dot3Renderer;
    private Image _dot4Renderer;

    private SystemFadeDelegate _sfd;

    protected override void Awake() {
        // base.Awake must run first because it creates the delegate list that AddUpdateDelegate
        // appends to.
        base.Awake();       

        _dot1Renderer = transform.FindChild("Dot1").gameObject.GetComponent<Image>();
        _dot2Renderer = transform.FindChild("Dot2").gameObject.GetComponent<Image>();
        _dot3Renderer = transform.FindChild("Dot3").gameObject.GetComponent<Image>();
        _dot4Renderer = transform.FindChild("Dot4").gameObject.GetComponent<Image>();        

        _sfd = new SystemFadeDelegate();
        _sfd.EndEffectDelegate = EndFadeDelegate;
        AddUpdateDelegate(_sfd.UpdateDelegate);
    }

    public void StartEffect() {
        HideDots();
        // With alpha going from 0 to 1, smoothing 1 and duration 1, alpha rises by each frame's
        // real delta, so each dot takes about one second.
        _sfd.StartLerpToTargetOpacity(_dot1Renderer, 0, 1, 1, 1, false);
    }

    public void HideDots() {
        var c = new Color(1, 1, 1, 0);
        _dot1Renderer.color = c;
        _dot2Renderer.color = c;
        _dot3Renderer.color = c;
        _dot4Renderer.color = c;
    } 

    public void EndFadeDelegate(UnityEngine.Object obj, EffectInfo info) {                        
        if (obj == _dot1Renderer) {
            _sfd.StartLerpToTargetOpacity(_dot2Renderer, 0, 1, 1, 1, false);
        } else if (obj == _dot2Renderer) {
            _sfd.StartLerpToTargetOpacity(_dot3Renderer, 0, 1, 1, 1, false);
        } else if (obj == _dot3Renderer) {
            _sfd.StartLerpToTargetOpacity(_dot4Renderer, 0, 1, 1, 1, false);
        } else {
            Debug.Log("FadeIn Completed");
            EndDotAnimation();
        }		
    }
}
