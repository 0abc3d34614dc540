/*
 * The pre-game popup for one stage. Start fills the title and the three star-requirement rows,
 * places the heart and ASP icons at positions read from localized strings, and plays the drop
 * animation. The popup has two steps that the step buttons slide between. _isStep2 tracks the
 * current step and also picks the exit animation on close. The start button passes the id stored
 * by SetStageId to SGDelegate.
 */
using UnityEngine;
using Handlers;
using UnityEngine.UI;
using SmartLocalization;
using System.Globalization;

public class PregameUIScript : Popup {
	public void_cbfunc_int SGDelegate;
	public GameObject TitleText;
	public GameObject StarReq1;
	public GameObject StarReq2;
	public GameObject StarReq3;

	public string LocalizedTitle1;
	public string LocalizedTitle2;

	public Color CompletedColor;
	public Color IncompletedColor;

	public string ExitAnime2;

	private int _stageId;

	private bool _isStep2;
	
	// Use this for initialization
	#region implemented abstract members of Popup
	
	
	protected override void Awake ()
	{
		base.Awake();
	}
	
	protected override void Start ()
	{
		base.Start();

		// Each row is optional, and a null reference skips it.
		if(TitleText != null) {
			TitleText.GetComponent<LocalizedText>().ChangeText(LocalizedTitle1);
		}
		
		if(StarReq1 != null) {
			// The first requirement is always shown as completed, and the other two as not
			// completed.
			ValidateReq(StarReq1, true, LocalizationManager.GetInstance().GetString("PreGame.StarReq_1"));
		}
		
		if(StarReq2 != null) {
			ValidateReq(StarReq2, false, LocalizationManager.GetInstance().GetString("PreGame.StarReq_2"));
			GameObject heartIcon = StarReq2.transform.FindChild("HeartIcon").gameObject;
			// Icon positions come from localized strings; float.Parse throws if a translation is
			// missing or not a number. They are written with a dot whatever the device's culture.
			float dx = float.Parse(LocalizationManager.GetInstance().GetString("PreGame.StarReq_2_Heart_LocX"), CultureInfo.InvariantCulture);
			float dy = float.Parse(LocalizationManager.GetInstance().GetString("PreGame.StarReq_2_Heart_LocY"), CultureInfo.InvariantCulture);
			Vector3 v3 = heartIcon.transform.localPosition;
			v3.x = dx;
			v3.y = dy;
			heartIcon.transform.localPosition = v3;
		}

		if(StarReq3 != null) {
			ValidateReq(StarReq3, false, LocalizationManager.GetInstance().GetString("PreGame.StarReq_3"));
			GameObject spIcon = StarReq3.transform.FindChild("ASPIcon").gameObject;
			float dx = float.Parse(LocalizationManager.GetInstance().GetString("PreGame.StarReq_3_ASP_LocX"), CultureInfo.InvariantCulture);
			float dy = float.Parse(LocalizationManager.GetInstance().GetString("PreGame.StarReq_3_ASP_LocY"), CultureInfo.InvariantCulture);
			Vector3 v3 = spIcon.transform.localPosition;
			v3.x = dx;
			v3.y = dy;
			spIcon.transform.localPosition = v3;
		}

		// The popup always opens on step one.
		_isStep2 = false;
		mAnimator.Play("PreGameUIDrop");
	}
	
	
	public override void CloseBtnClicked ()
	{
		// The exit animation follows the current step: ExitAnime2 on step two, otherwise the base
		// ExitAnime.
		mAnimator.Play(_isStep2? ExitAnime2 : ExitAnime);
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
		StartCoroutine(WaitAndClose());
	}

	/// <summary>
	/// Sets the row's text and colour and shows either its Dot child or its Tick child, never both.
	/// A missing Dot or Tick child throws.
	/// </summary>
	private void ValidateReq(GameObject req, bool isCompleted, string reqTxt) {
		Text txt = req.GetComponent<Text>();
		txt.text = reqTxt;
		txt.color = isCompleted? CompletedColor : IncompletedColor;
		
		GameObject dot = req.transform.FindChild("Dot").gameObject;
		GameObject tick = req.transform.FindChild("Tick").gameObject;
		
		dot.SetActive(!isCompleted);
		tick.SetActive(isCompleted);
	}

	#endregion

	/// <summary>
	/// MapControlCenter calls this right after instantiation, before Start has run.
	/// </summary>
	public void SetStageId(int stageId) {
		_stageId = stageId;
	}

	public void StartBtnPressed() {
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
		// The id is 0 if SetStageId was never called, and SGDelegate is invoked without a check.
		SGDelegate(_stageId);
	}
	
	public void Step1BtnPressed() {
		// Each step button does nothing when already on its step, so the slide and sound never
		// repeat.
		if(_isStep2) {
			mAnimator.Play("PreGameUISlide2");
			mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
			_isStep2 = false;
		}
	}
	
	public void Step2BtnPressed() {
		if(!_isStep2) {
			mAnimator.Play("PreGameUISlide");
			mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
			_isStep2 = true;
		}
	}
}
