/*
 * Handles the map screen's buttons. Start looks up the child objects by name or path. Each press
 * plays that button's press animation and the shared click sound, then calls a delegate that
 * MapControlCenter assigns. The two mode buttons call no delegate and only switch the ModeCanvas
 * animator between its endless and adventure states. The delegates are called without null checks,
 * so they must be set before any press.
 */
using UnityEngine;
using Handlers;

public class MapUI : CEMBase {
	public void_cbfunc_void OSDelegate;
	public void_cbfunc_void OADelegate;
	public void_cbfunc_void NSDelegate;
	public void_cbfunc_void OIDelegate;
	public void_cbfunc_void OSHDelegate;
	public AudioClip BtnBtnClickedSfx;
	private GameObject _settingBtn;
	private GameObject _achievementBtn;
	private GameObject _inventoryBtn;
	private GameObject _shopBtn;
	private GameObject _endlessModeBtn;
	private GameObject _adventureModeBtn;
	private Animator _modeCanvasAnimator;
	private WorldConstants _worldConstants;
	private AudioSource _audioSrc;
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		_settingBtn = transform.FindChild("SettingBtn").gameObject;
		_achievementBtn = transform.FindChild("AchievementBtn").gameObject;
		_inventoryBtn = transform.FindChild("InventoryBtn").gameObject;
		_shopBtn = transform.FindChild("ShopBtn").gameObject;
		// FindChild takes a slash path relative to this transform, and a missing object throws
		// when .gameObject is read.
		_endlessModeBtn = transform.FindChild("ModeCanvas/BtnContainer/EndlessModeBtn").gameObject;
		_adventureModeBtn = transform.FindChild("ModeCanvas/BtnContainer/AdventureModeBtn").gameObject;
		// The adventure mode button starts hidden, so only the endless mode button is offered at
		// first.
		_adventureModeBtn.SetActive(false);
		_modeCanvasAnimator = transform.FindChild("ModeCanvas").GetComponent<Animator>();
		_worldConstants = GameObject.FindGameObjectWithTag("Constants").GetComponent<WorldConstants>();
		_audioSrc = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<AudioSource>();
	}
	
	public void SettingBtnPressed() {
		// Play takes the animator state name exactly as written, so each string must match a state
		// in that button's controller.
		_settingBtn.GetComponent<Animator>().Play("SettingBtn_press");
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
		OSDelegate();
	}

	public void AchievementBtnPressed() {
		// The state name is spelled as shown and must match the controller exactly.
		_achievementBtn.GetComponent<Animator>().Play("AchivementBtn_press");
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
		OADelegate();
	}

	/// <summary>
	/// Next stage has no press animation; it only plays the sound and calls NSDelegate.
	/// </summary>
	public void NextStagePressed() {
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
		NSDelegate();
	}

	public void InventoryBtnPressed() {
		_inventoryBtn.GetComponent<Animator>().Play("InventoryBtn_press");
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
		OIDelegate();
	}

	public void ShopBtnPressed() {
		// State names are case-sensitive, and this one ends in _Press.
		_shopBtn.GetComponent<Animator>().Play("ShopBtn_Press");
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
		OSHDelegate();
	}

	/**temp code for changing between Adventure Mode and Endless Mode**/

	public void EndlessModeBtnPressed() {
		_endlessModeBtn.GetComponent<Animator>().Play("EndlessModeBtn_press");
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
		// Both mode buttons drive the same ModeCanvas animator, each jumping straight to its own
		// state.
		_modeCanvasAnimator.Play("EndlessModeIn");
	}

	public void AdventureModeBtnPressed() {
		_adventureModeBtn.GetComponent<Animator>().Play("AdventureModeBtn_press");
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
		_modeCanvasAnimator.Play("AdventureModeIn");
	}
	//===================================================================
}
