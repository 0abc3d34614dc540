/*
 * The settings popup: each button plays the click sound and calls a delegate that MapControlCenter
 * supplies, while the sound button's on and off images follow AudioListener.volume.
 */
using UnityEngine;

public class SettingUIScript : Popup {
	public GameObject SoundBtn;
	public GameObject SoundBtnOff;
	public void_cbfunc_void TSDelegate;
	public void_cbfunc_void RGDelegate;
	public void_cbfunc_void FBDelegate;
	public void_cbfunc_void WPDelegate;
	public void_cbfunc_void RMDelegate;

	// Use this for initialization
	#region implemented abstract members of Popup
	
	protected override void Start ()
	{
		base.Start();
		SetSoundBtn();
	}
	
	#endregion
	
	public void SoundBtnClicked() {
		TSDelegate();
		// TSDelegate must change the volume before SetSoundBtn reads it, so that the images show
		// the new state.
		SetSoundBtn();
	}
	
	private void SetSoundBtn() {
		if(AudioListener.volume > 0.0f) {
			// The click plays only when sound is on, which includes the popup opening with sound
			// on.
			mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
			SoundBtn.SetActive(true);
			SoundBtnOff.SetActive(false);
		}
		else {
			SoundBtn.SetActive(false);
			SoundBtnOff.SetActive(true);
		}
	}
	
	public void ResetGameBtnClicked() {
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
		RGDelegate();
	}
	
	public void VisitFBBtnClicked() {
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
		FBDelegate();
	}
	
	public void VisitWPClicked() {
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
		WPDelegate();
	}
	
	public void ExitGameClicked() {
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
		RMDelegate();
	}
}
