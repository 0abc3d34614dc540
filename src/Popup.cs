/*
 * Animated dialog base. Awake caches the UI Animator, the world constants and the control center's
 * audio source from tagged objects. Closing plays a click sound and the exit animation, waits
 * ExitDuration seconds, then calls CPDelegate.
 */
using UnityEngine;
using System.Collections;

public class Popup : CEMBase
{
    public void_cbfunc_void CPDelegate;
    public GameObject Modal;
    public GameObject UI;
    public GameObject CloseBtn;
    public string ExitAnime;
    public float ExitDuration;

    private MapControlCenter _mapController;
    protected Animator mAnimator;
    protected WorldConstants mWorldConstants;
    protected AudioSource mAudioSrc;

    protected override void Awake()
    {
        base.Awake();
        mAnimator = UI.GetComponent<Animator>();
        mWorldConstants = GameObject.FindGameObjectWithTag("Constants").GetComponent<WorldConstants>();
        mAudioSrc = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<AudioSource>();
    }

    public virtual void CloseBtnClicked()
    {
        this.mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);

        mAnimator.Play(ExitAnime);

        StartCoroutine(WaitAndClose());
    }

    protected IEnumerator WaitAndClose()
    {
        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the close callback waits
        // until time resumes.
        yield return new WaitForSeconds(ExitDuration);

        CPDelegate();
    }
}
