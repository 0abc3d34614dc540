/*
 * The shop popup with three tabs. Awake finds Tab1 to Tab3 under the inherited UI object. Each tab
 * button shows its own tab, hides the other two, and plays the click sound.
 */
using UnityEngine;
using SmartLocalization;

public class ShopMenuScript : Popup {
	private GameObject _tab1Obj;
	private GameObject _tab2Obj;
	private GameObject _tab3Obj;
	
	// Use this for initialization
	#region implemented abstract members of Popup
	
	
	protected override void Awake ()
	{
		base.Awake();
		
		// These lookups run after base.Awake, and a missing tab child throws here.
		_tab1Obj= UI.transform.FindChild("Tab1").gameObject;
		_tab2Obj= UI.transform.FindChild("Tab2").gameObject;
		_tab3Obj= UI.transform.FindChild("Tab3").gameObject;
	}
	#endregion
	
	public void Tab1Clicked() {
		// The starting tab is whatever the prefab has active until a tab button is pressed.
		_tab1Obj.SetActive(true);
		_tab2Obj.SetActive(false);
		_tab3Obj.SetActive(false);
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
	}
	
	public void Tab2Clicked() {
		_tab1Obj.SetActive(false);
		_tab2Obj.SetActive(true);
		_tab3Obj.SetActive(false);
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
	}
	
	public void Tab3Clicked() {
		_tab1Obj.SetActive(false);
		_tab2Obj.SetActive(false);
		_tab3Obj.SetActive(true);
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
	}
}
