/*
 * Game-over popup that places a progress marker between StartX and EndX according to a completion
 * rate. It forwards restart and return-to-map presses to delegates after playing the button's
 * press animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenuScript : Popup {

    public void_cbfunc_void RestartDelegate;
    public void_cbfunc_void ReturnMapDelegate;
    public GameObject ProgressMonkeyObj;
    public float StartX;
    public float EndX;
    public GameObject RestartBtn;
    public GameObject ReturnToMapBtn;

    private float _progressRange;
    private float _progressRate;

	// Use this for initialization
	protected override void Awake () {
        base.Awake();

        _progressRange = EndX - StartX;
	}

    /// <summary>
    /// Must be called before Start, which reads the rate only once to place the marker.
    /// </summary>
    public void InitProgressRate(float rate)
    {
        _progressRate = rate;
        Debug.Log("Progress Rate " + rate);
    }
	
    protected override void Start()
    {
        base.Start();

        // Interpolates without clamping: StartX -200, EndX 200 and rate 0.25 give -100, and rates
        // above 1 go past EndX.
        float posX = StartX + _progressRange * _progressRate;
        Vector3 scaledPos = ProgressMonkeyObj.transform.localPosition;
        scaledPos.x = posX;
        ProgressMonkeyObj.transform.localPosition = scaledPos;
    }

    public void RestartBtnClicked()
    {
        RestartBtn.GetComponent<Animator>().Play("Step2_PlayBtn_press");
        RestartDelegate();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }

    public void ReturnToMapBtnClicked()
    {
        ReturnToMapBtn.GetComponent<Animator>().Play("Step2_PlayBtn_press");
        ReturnMapDelegate();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
}
