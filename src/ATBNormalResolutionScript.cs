/*
 * Shows a resolution image with animations, driven by a per-frame state machine. ResolutionIn
 * plays the in clip and enters STATE_IN, and Update holds each state until
 * CommonUtils.IncrementTime reports its duration is done. STATE_IN lasts one clip length and then
 * moves to STATE_SHOW. STATE_SHOW lasts ResolutionStayDur, then may start the out animation and
 * calls ShowCompletedCB. STATE_OUT lasts one clip length, then hides the image and calls
 * ResolutionCompletedCB. SetImageSpr can swap the sprite at any point.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ATB_RES_NORMAL_STATE
{
    STATE_NONE,
    STATE_IN,
    STATE_SHOW,
    STATE_OUT
}

public class ATBNormalResolutionScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Needs a child named "ResSpr" that carries an Image; without it this line throws during
        // Awake.
        _resolutionImage = transform.FindChild("ResSpr").GetComponent<Image>();
        _animator = GetComponent<Animator>();
        _state = ATB_RES_NORMAL_STATE.STATE_NONE;
        _isAutoOut = false;
	}
    
	// Update is called once per frame
	void Update () {
        switch (_state)
        { 
            case ATB_RES_NORMAL_STATE.STATE_IN:
                if (CommonUtils.IncrementTime(ref _ctime, _animLength, true))
                {
                    _state = ATB_RES_NORMAL_STATE.STATE_SHOW;
                }
                break;
            case ATB_RES_NORMAL_STATE.STATE_SHOW:
                if (CommonUtils.IncrementTime(ref _ctime, ResolutionStayDur, true))
                {
                    // ResolutionOut runs before ShowCompletedCB, so the callback already sees
                    // STATE_OUT and a fresh clip length.
                    if (_isAutoOut)
                        ResolutionOut();
                    if (ShowCompletedCB != null)
                        ShowCompletedCB();
                }

                break;
            case ATB_RES_NORMAL_STATE.STATE_OUT:
                if (CommonUtils.IncrementTime(ref _ctime, _animLength, true))
                {
                    _state = ATB_RES_NORMAL_STATE.STATE_NONE;
                    _resolutionImage.gameObject.SetActive(false);
                    // This call has no null check, so ResolutionCompletedCB must be assigned
                    // before any out animation finishes.
                    ResolutionCompletedCB();
                }
                break;
            default:
                break;
        }
	}

    public void SetImageSpr(Sprite spr)
    {
        _resolutionImage.sprite = spr;
        _resolutionImage.SetNativeSize();
    }

    public void ResolutionIn(bool isAutoOut)
    {
        _animator.Play("ATBResIn");
        _state = ATB_RES_NORMAL_STATE.STATE_IN;
        // The clip length is read on layer 0 right after Play, and STATE_IN and STATE_OUT wait
        // exactly that long.
        _animLength = CommonUtils.GetCurrentClipDuration(_animator, 0);

        _resolutionImage.gameObject.SetActive(true);

        // When false, only an outside ResolutionOut call ends the show state.
        _isAutoOut = isAutoOut;

    }

    public void ResolutionOut()
    {
        _animator.Play("ATBResOut");
        _state = ATB_RES_NORMAL_STATE.STATE_OUT;
        _animLength = CommonUtils.GetCurrentClipDuration(_animator, 0);
    }

    public void_cbfunc_void ResolutionCompletedCB;

    public void_cbfunc_void ShowCompletedCB;

    public float ResolutionStayDur;

    private Image _resolutionImage;
    private Animator _animator;
    private float _isAnimPlaying;


    private float _ctime;
    private float _animLength;

    private ATB_RES_NORMAL_STATE _state;

    private bool _isAutoOut;
}
