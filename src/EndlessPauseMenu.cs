/*
 * Pause popup for endless mode. It shows the current, personal best and challenge distances in the
 * localized distance format and routes its resume, restart and map buttons to delegates.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class EndlessPauseMenu : Popup {

    public void_cbfunc_void RestartDelegate;
    public void_cbfunc_void ReturnMapDelegate;
    public void_cbfunc_void ResumeDelegate;
    public GameObject RestartBtn;
    public GameObject ReturnToMapBtn;
    public GameObject ResumeBtn;
    public Text CurrDistText;
    public Text PersonalText;
    public Text ChallengeText;

    public void Init(float currDist, float personalDist, float challengeDist)
    {
        LocalizationManager lzm = LocalizationManager.GetInstance();
        string dformat = lzm.GetString("Generic.DistanceFormat");
        double res = System.Math.Round(currDist * 0.1f, 2);
        // Uses the same tenth-scale, two-place rounding as the result screen. The value is passed
        // as a string, so only the position of {0} in the pattern affects it.
        CurrDistText.text = string.Format(dformat, res.ToString());

        res = System.Math.Round(personalDist * 0.1f, 2);
        PersonalText.text = string.Format(dformat, res.ToString());


        // Zero or a negative value means there is no challenge distance, shown as a dash.
        if (challengeDist > 0f)
        {
            res = System.Math.Round(challengeDist * 0.1f, 2);
            ChallengeText.text = string.Format(dformat, res.ToString());
        }
        else
        {
            ChallengeText.text = "-";
        }
    }

    /// <summary>
    /// Each button plays its press animation, calls its delegate, then plays the click sound; an
    /// unassigned delegate throws before the sound plays.
    /// </summary>
    public void ResumeBtnClicked()
    {
        ResumeBtn.GetComponent<Animator>().Play("NextStageBtn_press");
        ResumeDelegate();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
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
