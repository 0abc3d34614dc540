using UnityEngine;
using System.Collections;
using Handlers;

/// <summary>
/// Moves the game between its states behind the switch screen: one scene per state, that state's
/// music, and IsStart once the new state's screen has been shown. Kept across scenes.
/// </summary>
public class TransitionManager : MonoBehaviour {
	public int State = GameStates.Intro;
	// Set on a stage opened on its own: no transitions and no save, and the countdown starts at
	// once.
	public bool Disable;
	public TextAsset ItemDataXml;
	public SwitchScreenScript SwitchScreen;

	private int _stageId;
	private int _nextState;
	private int _nextStageId;
	private bool _isStart;
	private AudioManager _audioMgr;

	void Awake () {
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(SwitchScreen.gameObject);
		DontDestroyOnLoad(GameObject.FindGameObjectWithTag("Constants"));
		_audioMgr = GetComponent<AudioManager>();
		_isStart = true;

		// The item table is read once per run.
		ItemData itemData = ItemData.GetInstance();
		if(itemData.GetOrderKeys().Count == 0) {
			itemData.LoadItemData(ItemDataXml);
		}
	}

	void Start () {
		if(!Disable) {
			PlayStateBGM();
		}
	}

	public void JumpToState(int state) {
		JumpToState(state, _stageId);
	}

	public void JumpToState(int state, int stageId) {
		if(Disable) return;

		_nextState = state;
		_nextStageId = stageId;
		_isStart = false;
		SwitchScreen.HideScreenComplete = ScreenHidden;
		SwitchScreen.StartTransition();
	}

	/// <summary>
	/// The same state and stage again, behind the black screen.
	/// </summary>
	public void ReloadState() {
		if(Disable) return;

		_nextState = State;
		_nextStageId = _stageId;
		_isStart = false;
		SwitchScreen.HideScreenComplete = BlackScreenHidden;
		SwitchScreen.StartBlackIn();
	}

	private void ScreenHidden() {
		LoadState();
		if(State == GameStates.EndlessMode) {
			SwitchScreen.ShowLoading();
		}
		StartCoroutine(WaitAndShow(false));
	}

	private void BlackScreenHidden() {
		LoadState();
		StartCoroutine(WaitAndShow(true));
	}

	private void LoadState() {
		State = _nextState;
		_stageId = _nextStageId;
		Application.LoadLevel(SceneName());
		PlayStateBGM();
	}

	/// <summary>
	/// The new scene is built at the end of the frame; endless mode also waits until its first
	/// sections are in place before the screen goes.
	/// </summary>
	private IEnumerator WaitAndShow(bool isBlack) {
		yield return null;

		if(State == GameStates.EndlessMode) {
			EndlessControlCenter ecc = GameObject.FindGameObjectWithTag("EndlessControlCenter").GetComponent<EndlessControlCenter>();
			while(!ecc.HasInit) {
				yield return null;
			}
			ecc.InitForPlay();
		}

		SwitchScreen.ShowScreenComplete = ScreenShown;
		if(isBlack) {
			SwitchScreen.StartBlackOut();
		} else {
			SwitchScreen.TransitionOut();
		}
	}

	private void ScreenShown() {
		_isStart = true;
	}

	private string SceneName() {
		switch(State) {
		case GameStates.Intro:
			return "Intro";
		case GameStates.Menu:
			return "MainMenu";
		case GameStates.Map:
			return "Map";
		case GameStates.Game:
			return "Stage" + _stageId;
		default:
			return "Endless";
		}
	}

	private void PlayStateBGM() {
		switch(State) {
		case GameStates.Intro:
			_audioMgr.PlayBGM(_audioMgr.IntroBGM);
			break;
		case GameStates.Menu:
			_audioMgr.PlayBGM(_audioMgr.MainMenuBGM);
			break;
		case GameStates.Map:
			_audioMgr.PlayBGM(_audioMgr.MapMenuBGM);
			break;
		default:
			_audioMgr.PlayBGM(_audioMgr.PlaygroundBGM);
			break;
		}
	}

	public bool IsStart {
		get { return _isStart; }
	}
}
