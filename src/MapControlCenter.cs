/*
 * Drives the world-map scene. It wires the area buttons and the MapUI delegates to its own
 * handlers and tracks the one open popup in _activeUI. Popups are created from prefabs, given
 * callbacks into this class, and destroyed 0.1 s after a close request. Starting a stage or
 * endless mode waits the same delay, closes the popup and asks the TransitionManager to jump
 * state. The next-stage action advances _currStage, plays the dot animation linking the two
 * stages, and then reveals the next area button.
 */
using UnityEngine;
using System.Collections;
using Handlers;

public class MapControlCenter : MonoBehaviour {
	//Prefab links
	public GameObject PreGameUI;
	public GameObject SettingUI;
	public GameObject InventoryUI;
	public GameObject ShopUI;
	public GameObject GameStatisticUI;
	public GameObject PopupLayer;
	//Map
	public string DotContainerFormat;
	public string AreaBtnFormat;
	public GameObject AreaLinkObj;
	public GameObject AreaBtnObj;

	private GameObject _activeUI;
	private TransitionManager _transitionMgr;
	private WorldConstants _worldConstants;
	private AudioSource _audioSrc;
	private int _currStage;

	// Use this for initialization
	void Start () {
		_activeUI = null;
		GameObject ctrlObj = GameObject.FindGameObjectWithTag("ControlCenter");
		_transitionMgr = ctrlObj.GetComponent<TransitionManager>();
		_audioSrc = ctrlObj.GetComponent<AudioSource>();
		_worldConstants = GameObject.FindGameObjectWithTag("Constants").GetComponent<WorldConstants>();
		// The tag search returns only active objects, so buttons revealed later get their delegate
		// in showNextStageIcon instead.
		GameObject[] areaBtn = GameObject.FindGameObjectsWithTag("AreaBtn");
		foreach(GameObject btn in areaBtn) {
			btn.GetComponent<MapBtnScript>().OPGDelegate = new void_cbfunc_int(OpenPregameUI);
		}

		MapUI mapUI = GetComponent<MapUI>();
		mapUI.OSDelegate = new void_cbfunc_void(MapUIOpenSetting);
		mapUI.OADelegate = new void_cbfunc_void(MapUIOpenAchievement);
		mapUI.NSDelegate = new void_cbfunc_void(MapUIStartNextStageAnime);
		mapUI.OIDelegate = new void_cbfunc_void(MapUIOpenInventory);
		mapUI.OSHDelegate = new void_cbfunc_void(MapUIOpenShop);

		// The stage counter restarts at 1 on each scene start and grows only through
		// MapUIStartNextStageAnime.
		_currStage = 1;
	}
	
	/// <summary>
	/// Destruction is deferred through WaitAndClose. Until it runs, _activeUI stays set, so the
	/// guarded Open methods still refuse a new popup.
	/// </summary>
	public void ClosePopup() {
		StartCoroutine(WaitAndClose());
	}

	private void CloseActivePopup() {
		if(_activeUI != null) {
			Destroy(_activeUI);
			// Clearing the reference is what lets the guarded Open methods create a popup again.
			_activeUI = null;
		}
	}

	private IEnumerator WaitAndClose() {
		yield return new WaitForSeconds(0.1f);
		CloseActivePopup();
	}

	private void ReturnToMenu() {
		_transitionMgr.JumpToState(GameStates.Menu);
	}

	public void StartEndlessMode() {
		StartCoroutine(WaitAndPlayEndless());
		// The click sound plays at once, while the popup close and the state jump wait 0.1 s.
		_audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx);
	}

	private IEnumerator WaitAndPlayEndless() {
		yield return new WaitForSeconds(0.1f);
		CloseActivePopup();
		_transitionMgr.JumpToState(GameStates.EndlessMode);
	}

	public void MapUIOpenSetting() { OpenSettingUI(); }
	public void MapUIOpenAchievement() { OpenGameStatisticUI(); }

	public void MapUIStartNextStageAnime() { 
		int oldStage = _currStage;
		// The counter advances before the name is built, so the format gets the old and new stage,
		// e.g. 1 and 2 on the first call. It advances even when no matching container exists.
		_currStage ++;

		string containerName = string.Format(DotContainerFormat, oldStage, _currStage);
		
		Debug.Log("StartNextStageAnime " +containerName);
		Transform dotTrans = AreaLinkObj.transform.FindChild(containerName);
		GameObject dotContainer = dotTrans != null ? dotTrans.gameObject : null;

		// Unity's null check on GameObject: with no matching child nothing animates, and
		// showNextStageIcon is never called.
		if(dotContainer) {
			dotContainer.SetActive(true);
			DotAnimation da = dotContainer.GetComponent<DotAnimation>();
			da.StartEffect();
			// The callback fires when the dot animation ends, and by then _currStage already holds
			// the new stage.
			da.EndDotAnimation = new void_cbfunc_void(showNextStageIcon);
		}
	}

	public void showNextStageIcon() {
		//show the next map btn
		string btnName = string.Format(AreaBtnFormat, _currStage);
		Debug.Log("Area Btn Name " + btnName);
		Transform btnTrans = AreaBtnObj.transform.FindChild(btnName);
		GameObject nextBtn = btnTrans != null ? btnTrans.gameObject : null;
		if(nextBtn) {
			nextBtn.SetActive(true);
			// This button was inactive during the tag search in Start, so its delegate is assigned
			// here.
			nextBtn.GetComponent<MapBtnScript>().OPGDelegate = new void_cbfunc_int(OpenPregameUI);
		}
	}

	public void MapUIOpenInventory() {OpenInventoryUI();}
	public void MapUIOpenShop() {OpenShopUI();}

	public void OpenPregameUI(int stageId) {
		// Ignored while a popup is open or still waiting for its delayed close.
		if(_activeUI == null) {
			_activeUI = Instantiate(PreGameUI);
			_activeUI.transform.SetParent(PopupLayer.transform, false);
			PregameUIScript pUI = _activeUI.GetComponent<PregameUIScript>();
			pUI.SetStageId(stageId);
			pUI.CPDelegate = new void_cbfunc_void(ClosePopup);
			pUI.SGDelegate = new void_cbfunc_int(StartGame);
		}
	}

	public void StartGame(int stageId) {
		StartCoroutine(WaitAndPlay(stageId));
	}

	private IEnumerator WaitAndPlay(int stageId) {
		yield return new WaitForSeconds(0.1f);
		CloseActivePopup();
		_transitionMgr.JumpToState(GameStates.Game, stageId);
	}

	public void OpenSettingUI() {
		if(_activeUI == null) {
			_activeUI = Instantiate(SettingUI);
			// Unlike the other popups, settings is parented to this object rather than PopupLayer.
			_activeUI.transform.SetParent(transform, false);
			SettingUIScript sUI = _activeUI.GetComponent<SettingUIScript>();
			sUI.TSDelegate = new void_cbfunc_void(ToggleSound);
			sUI.RGDelegate = new void_cbfunc_void(ResetGame);
			sUI.FBDelegate = new void_cbfunc_void(VisitFB);
			sUI.WPDelegate = new void_cbfunc_void(VisitWP);
			sUI.CPDelegate = new void_cbfunc_void(ClosePopup);
			sUI.RMDelegate = new void_cbfunc_void(ReturnToMenu);
		}
	}

	public void ToggleSound() {
		// Any volume above zero counts as on, and turning sound back on always sets full volume 1.
		if(AudioListener.volume > 0.0f) {
			AudioListener.volume = 0.0f;
		}
		else {
			AudioListener.volume = 1.0f;
		}
	}

	public void ResetGame()	{ PlayerData.GetInstance().Reset(); }
	/// <summary>
	/// The page address is the fixed base with WorldConstants.FacebookUID appended.
	/// </summary>
	public void VisitFB() { Application.OpenURL("https://www.facebook.com/" + _worldConstants.FacebookUID);}
	public void VisitWP() { Application.OpenURL(_worldConstants.WordpressPageURL);}

	public void OpenInventoryUI() {
		if(_activeUI == null) {
			_activeUI = Instantiate(InventoryUI);
			_activeUI.transform.SetParent(PopupLayer.transform, false);
			InventoryMenuScript iUI = _activeUI.GetComponent<InventoryMenuScript>();
			iUI.CPDelegate = new void_cbfunc_void(ClosePopup);
		}
	}

	public void OpenShopUI() {
		if(_activeUI == null) {
			_activeUI = Instantiate(ShopUI);
			_activeUI.transform.SetParent(PopupLayer.transform, false);
			ShopMenuScript shopUI = _activeUI.GetComponent<ShopMenuScript>();
			shopUI.CPDelegate = new void_cbfunc_void(ClosePopup);
		}
	}

	public void OpenGameStatisticUI() {
		// Unlike the other Open methods, this one replaces an open popup instead of ignoring the
		// request.
		if(_activeUI != null) {
			CloseActivePopup();
		}
		_activeUI = Instantiate(GameStatisticUI);
		_activeUI.transform.SetParent(PopupLayer.transform, false);
		GameStatistic gsUI = _activeUI.GetComponent<GameStatistic>();
		gsUI.CPDelegate = new void_cbfunc_void(ClosePopup);
    }
}
