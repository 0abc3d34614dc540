/*
 * Game-over menu with an added resume button that plays its press animation, calls ResumeDelegate,
 * then plays the click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuScript : GameOverMenuScript {

    public void_cbfunc_void ResumeDelegate;
    public GameObject ResumeBtn;

    public void ResumeBtnClicked()
    {
        ResumeBtn.GetComponent<Animator>().Play("NextStageBtn_press");
        ResumeDelegate();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }

}
