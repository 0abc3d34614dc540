/*
 * Stage-clear popup that shows up to three stars, one per completed condition. It forwards the
 * restart, map, Facebook, Twitter and WeChat buttons to delegates. Each handler plays the button's
 * press animation, invokes its delegate, which must be assigned, and then plays the click sound.
 */
using UnityEngine;

public class WinMenuScript : Popup {

    public void_cbfunc_void RestartDelegate;
    public void_cbfunc_void ReturnMapDelegate;
    public void_cbfunc_void FacebookDelegate;
    public void_cbfunc_void TwitterDelegate;
    public void_cbfunc_void WeChatDelegate;
    public GameObject RestartBtn;
    public GameObject ReturnToMapBtn;
    public GameObject FBBtn;
    public GameObject TRBtn;
    public GameObject WCBtn;
    public GameObject Star1Obj;
    public GameObject Star2Obj;
    public GameObject Star3Obj;

    /// <summary>
    /// The stars are independent: (true, false, true) shows stars 1 and 3.
    /// </summary>
    public void SetScore(bool c1Done, bool c2Done, bool c3Done){
        Star1Obj.SetActive(c1Done);
        Star2Obj.SetActive(c2Done);
        Star3Obj.SetActive(c3Done);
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

    public void FBBtnClicked()
    {
        FBBtn.GetComponent<Animator>().Play("ShareResultBtn_press");
        FacebookDelegate();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }

    public void TRBtnClicked()
    {
        TRBtn.GetComponent<Animator>().Play("ShareResultBtn_press");
        TwitterDelegate();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }

    public void WCBtnClicked()
    {
        WCBtn.GetComponent<Animator>().Play("ShareResultBtn_press");
        WeChatDelegate();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
}
