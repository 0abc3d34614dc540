/*
 * Drives the in-game button HUD. It maps presses of the four monkey buttons, jump and the held
 * special button onto the player's PlayerAction script, keeps button sprites and tint in step with
 * the active monkey, and feeds run progress to the bottom bar. Awake caches child objects. Start
 * finds the player and control objects and picks stage mode (1) or endless mode (2). The
 * countdown's completion callback then starts progress tracking. Time.timeScale is shared state:
 * pausing, result menus and tutorial steps set it to 0, and button actions only run while it is
 * above 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Handlers;

/// <summary>
/// attach to the entire buttons controller gameobject.
/// </summary>
public class BtnBehaviour : CEMBase
{
	private GameObject _redBtn;
	private GameObject _blueBtn;
	private GameObject _yellowBtn;
	private GameObject _purpleBtn;
	private GameObject _specialBtn;
	private GameObject _jumpBtn;

	public AudioClip BtnClickedClip;

	public float BtnSmoothing;
	public float ScaleMag;

	public float SpecialDefaultMag;

	public Sprite RedBtnSpr;
	public Sprite RedBtnSprSelected;
	public Sprite RedBtnSprUpgraded;
	public Sprite RedBtnSprUpgradedSelected;
	public Sprite RedBtnSprHit;
	public Sprite RedBtnSprUpgradedHit;
	
	public Sprite YellowBtnSpr;
	public Sprite YellowBtnSprSelected;
	public Sprite YellowBtnSprUpgraded;
	public Sprite YellowBtnSprUpgradedSelected;
	public Sprite YellowBtnSprHit;
	public Sprite YellowBtnSprUpgradedHit;
	
	public Sprite BlueBtnSpr;
	public Sprite BlueBtnSprSelected;
	public Sprite BlueBtnSprUpgraded;
	public Sprite BlueBtnSprUpgradedSelected;
	public Sprite BlueBtnSprHit;
	public Sprite BlueBtnSprUpgradedHit;

	public Sprite PurpleBtnSpr;
	public Sprite PurpleBtnSprSelected;
	public Sprite PurpleBtnSprUpgraded;
	public Sprite PurpleBtnSprUpgradedSelected;
	public Sprite PurpleBtnSprHit;
	public Sprite PurpleBtnSprUpgradedHit;

	public Sprite RedSpecial;
	public Sprite BlueSpecial;
	public Sprite YellowSpecial;
	public Sprite PurpleSpecial;

	private GameObject _playerObj;
	private PlayerAction _paScript;
	private Image _redBtnImg;
	private Image _blueBtnImg;
	private Image _yellowBtnImg;
	private Image _purpleBtnImg;

	private GameObject _skipWinBtn;
	/// <summary>
	/// Set on a special-button press and cleared on release; while true, CEMUpdate calls
	/// UseSpecialPressed every update, so a long press is forwarded continuously.
	/// </summary>
	private bool _isSpecialBtnPressed = false;

	/// <summary>
	/// Selected buttons are drawn fully opaque and unselected ones at alpha 128 of 255, so only the
	/// active monkey's button looks lit.
	/// </summary>
	private Color32 _unselectedColor;
	private Color32 _selectedColor;

	// pause menu prefab
	public GameObject PauseMenuObj;
	public GameObject EndlessPauseMenu;
	// lose menu prefab
	public GameObject GameOverMenuObj;
	// win game prefab
	public GameObject WinGameMenuObj;
	public GameObject EndlessResultMenuObj;
	/// <summary>
	/// Single slot for whichever pause, game-over, win or endless-result menu is open; each Create
	/// method does nothing while it is non-null, so a second menu is never stacked on the first.
	/// </summary>
	private GameObject _activePauseMenu = null;

	private TransitionManager _transitionMgr;
	private WorldConstants _worldConstants;

	/// <summary>
	/// Set through SetDisable; while true, every button handler returns before doing anything.
	/// </summary>
	private bool _isDisabled = false;

	/// <summary>
	/// _startX is the player's x when the countdown finishes; _endX and _oneOverRangeX are only set
	/// in stage mode, where the reciprocal turns a distance into a progress fraction.
	/// </summary>
	private float _startX;
	private float _endX; 
	private float _oneOverRangeX; 

	/// <summary>
	/// 1 for stage mode and 2 for endless; it chooses the tracker setup, the bottom-bar value and
	/// which pause menu opens.
	/// </summary>
	private int _gameMode; 

	private Animator _animator; 

	private HUDBottomBar _hudBottomBar;
	
	private GameObject _countdownObj;
	/// <summary>
	/// _startedCountdown makes the countdown start only once; _isCountdownCompleted is set by the
	/// CountDown callback and gates special-hold forwarding and bottom-bar updates.
	/// </summary>
	private bool _isCountdownCompleted = false;
	private bool _startedCountdown = false;
	
	public GameObject WarningObj;
	/// <summary>
	/// False from StartWarning until WaitAndEndWarning finishes; read through IsWarningCompleted.
	/// </summary>
	bool _IsWarningCompleted = false;

	bool _IsTutorial = false;
	GameObject _tutorialContainer;

	/// <summary>
	/// Indexed by tutorial ID; the entry for the current step is shown while time is frozen and
	/// hidden when the press that step expects arrives.
	/// </summary>
	public GameObject[] TutorialOrder;
	/// <summary>
	/// Last ID passed to ActivateTutorial; the button handlers compare against it so only the press
	/// the current step expects gets through.
	/// </summary>
	int _tutorialState;
	
	/// <summary>
	/// Filled once through the setter properties at the end of the class, which also parent each
	/// object under this HUD.
	/// </summary>
	private GameObject _bossCloseUpScreenObj = null;
	private GameObject _ATBPatternObj = null;
	private GameObject _ATBNormalResObj = null;
	private GameObject _ATBClimaxResObj = null;

	private AudioSource _audioSrc;

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();

		// set cached gameobjects

		// buttons

		// monkeys
		_redBtn = this.gameObject.transform.FindChild("RedBtn").gameObject;
		_blueBtn = this.gameObject.transform.FindChild("BlueBtn").gameObject;
		_yellowBtn = this.gameObject.transform.FindChild("YellowBtn").gameObject;
		_purpleBtn = this.gameObject.transform.FindChild("PurpleBtn").gameObject;

		// monkeys btn image
		_redBtnImg = _redBtn.transform.GetChild(0).GetComponent<Image>();
		_blueBtnImg = _blueBtn.transform.GetChild(0).GetComponent<Image>();
		_yellowBtnImg = _yellowBtn.transform.GetChild(0).GetComponent<Image>();
		_purpleBtnImg = _purpleBtn.transform.GetChild(0).GetComponent<Image>();

		_specialBtn = this.gameObject.transform.FindChild("SpecialBtn").gameObject;
		_jumpBtn = this.gameObject.transform.FindChild("JumpBtn").gameObject;
		
		_skipWinBtn = this.gameObject.transform.FindChild("SkipWinBtn").gameObject;

		// BottomBar ref
		_hudBottomBar = transform.FindChild("BottomBar").GetComponent<HUDBottomBar>();
		
		// CountDown ref
		_countdownObj = transform.FindChild("CountDown").gameObject;
		// The countdown animation reports back through this delegate, and CountdownCompleted is
		// what starts progress tracking.
		_countdownObj.GetComponent<CountDown>().CDDelegate = CountdownCompleted;

		_tutorialContainer = transform.FindChild("Tutorial").gameObject;

		_isSpecialBtnPressed = false;
		_activePauseMenu = null;

		_unselectedColor = new Color32(255, 255, 255, 128);
		_selectedColor = new Color32(255, 255, 255, 255);
		
		_isCountdownCompleted = false;
		_startedCountdown = false;
		
		_animator = GetComponent<Animator>();

		_isDisabled = false;
		
		_IsTutorial = false;

		_audioSrc = GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// Called from CountdownCompleted, after Start has found the player. In stage mode, a start x
	/// of 10 and an end-point x of 110 give _oneOverRangeX = 0.01. Endless mode only records the
	/// start, since it shows raw distance.
	/// </summary>
	private void InitPlayerTracker()
	{
		switch(_gameMode)
		{
		case 1: 
			// set start and end x position for the game mode tracker.
			_startX = _playerObj.transform.position.x;
			// Stage mode needs an object tagged EndPoint in the scene for this lookup.
			_endX = GameObject.FindGameObjectWithTag("EndPoint").transform.position.x;
			
			_oneOverRangeX = 1 / (_endX - _startX);
			break;
		case 2: 
			_startX = _playerObj.transform.position.x;
			break;
		}
	}
	
	/// <summary>
	/// Lights the button of the monkey that owns state and dims the other three, then swaps the
	/// special button art; a state outside these lists leaves all four dimmed.
	/// </summary>
	private void SetBtnSpr(MONKEY_STATE state)
	{
		bool isRedMonkey = (state == MONKEY_STATE.RED_NORMAL || state == MONKEY_STATE.RED_ATTACK);
		bool isBlueMonkey = (state == MONKEY_STATE.BLUE_NORMAL || state == MONKEY_STATE.BLUE_FLY || state == MONKEY_STATE.BLUE_GLIDE);
		bool isYellowMonkey = (state == MONKEY_STATE.YELLOW_NORMAL || state == MONKEY_STATE.YELLOW_DIG);
		bool isPurpleMonkey = (state == MONKEY_STATE.PURPLE_NORMAL || state == MONKEY_STATE.PURPLE_CRUSH);
		
		SetMonkeyBtnSpr(_redBtnImg, isRedMonkey, RedBtnSprSelected, RedBtnSpr);
		SetMonkeyBtnSpr(_blueBtnImg, isBlueMonkey, BlueBtnSprSelected, BlueBtnSpr);
		SetMonkeyBtnSpr(_yellowBtnImg, isYellowMonkey, YellowBtnSprSelected, YellowBtnSpr);
		SetMonkeyBtnSpr(_purpleBtnImg, isPurpleMonkey, PurpleBtnSprSelected, PurpleBtnSpr);
		
		// special button
		SetSpecialBtnSpr(state);
	}
	
	private void SetMonkeyBtnSpr(Image btnImg, bool isSelected, Sprite selectedSpr, Sprite unselectedSpr)
	{
		if(isSelected)
		{
			btnImg.sprite = selectedSpr;
			btnImg.color = _selectedColor;
		}
		else
		{
			btnImg.sprite = unselectedSpr;
			btnImg.color = _unselectedColor;
		}
	}
	
	private void SetSpecialBtnSpr(MONKEY_STATE state)
	{
		// Red art is the fallback for any state outside the listed cases.
		Sprite targetSpr = RedSpecial;
		switch(state)
		{
		case MONKEY_STATE.RED_NORMAL:
		case MONKEY_STATE.RED_ATTACK:
			targetSpr = RedSpecial;
			break;
		case MONKEY_STATE.BLUE_NORMAL:
		case MONKEY_STATE.BLUE_FLY:
		case MONKEY_STATE.BLUE_GLIDE:
			targetSpr = BlueSpecial;
			break;
		case MONKEY_STATE.YELLOW_NORMAL:
		case MONKEY_STATE.YELLOW_DIG:
			targetSpr = YellowSpecial;
			break;
		case MONKEY_STATE.PURPLE_NORMAL:
		case MONKEY_STATE.PURPLE_CRUSH:
			targetSpr = PurpleSpecial;
			break;
		}
		
		_specialBtn.GetComponent<Image>().sprite = targetSpr;
	}
	
	private void StartCountdown()
	{
		// Flagged first so CEMUpdate does not restart the countdown animation on later frames.
		_startedCountdown = true;
		_countdownObj.GetComponent<Animator>().Play("CountDown");
	}

	/// <summary>
	/// Shows the warning and slides the buttons out, then schedules WaitAndEndWarning;
	/// IsWarningCompleted reads false in between.
	/// </summary>
	public void StartWarning()
	{
		WarningObj.SetActive(true);
		_IsWarningCompleted = false;
		_animator.Play ("GameHUDSlideBtn");
		StartCoroutine(		WaitAndEndWarning ());
	}

	IEnumerator WaitAndEndWarning()
	{
		// WaitForSeconds counts scaled time, so this wait stretches while Time.timeScale is 0.
		yield return new WaitForSeconds (2.3333333f);
		_IsWarningCompleted = true;
		_animator.Play ("GameHUDSlideBtnIn");
		WarningObj.SetActive(false);

		// Switches the background music to the boss-fight track held by the AudioManager on the
		// ControlCenter object.
		AudioManager am = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<AudioManager>();
		am.PlayBGM(am.BossFight);
	}

	protected override void CEMUpdate()
	{
		// when the game is disabled, we need to countdown and kickstart the game.
		if(_transitionMgr.Disable || _transitionMgr.IsStart)
		{
			if(!_startedCountdown)
			{
				StartCountdown();
				// Returning here skips the rest of this frame; on later frames _startedCountdown
				// is true and this block is passed over.
				return;
			}
		}

		// update the bottom bar only when the game has started
		if(_isCountdownCompleted)
		{
			// constantly check if the special button is pressed because its a long press
			if(_isSpecialBtnPressed)
			{
				_paScript.UseSpecialPressed();
			}

			// Stage mode pushes a progress fraction, and endless mode pushes the raw distance run
			// since the start x.
			switch(_gameMode)
			{
			case 1:
				_hudBottomBar.ProgressRate = GetProgressRate();
				break;
			case 2:
				_hudBottomBar.RunDistance = GetRanRange();
				break;
			}
		}
	}

	/// <summary>
	/// Runs when the CountDown animation calls back: it slides the buttons in, arms the camera's
	/// death collider and records the start x, so progress readings are measured from this moment.
	/// </summary>
	public void CountdownCompleted() 
	{
		_isCountdownCompleted = true;
		_animator.Play("GameHUDSlideBtnIn");

		// activate the death collider
		PlayData pd = PlayData.GetInstance();
		pd.GetCameraObj().GetComponent<MainCamTrace>().ActivateDeathCollider();

		InitPlayerTracker();
	}

	public void SetGameMode(int mode)
	{
		_gameMode = mode;
		_hudBottomBar.SetGameMode(mode);
	}

	protected override void Start()
	{
		base.Start();

		// get reference to player's action script
		_playerObj = GameObject.FindGameObjectWithTag("Player");
		_paScript = _playerObj.GetComponent<PlayerAction>();

		_transitionMgr = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<TransitionManager>();
		_worldConstants = GameObject.FindGameObjectWithTag("Constants").GetComponent<WorldConstants>();

		// The game state selects the stage mode (1); every other state selects endless (2).
		int gamemode = (_transitionMgr.State == GameStates.Game) ? 1 : 2;
		SetGameMode(gamemode);

		// Lights the red button and shows the red special art as the initial selection.
		SetBtnSpr(MONKEY_STATE.RED_NORMAL);

		// With the transition manager disabled the countdown starts here at once; otherwise
		// CEMUpdate starts it when Disable or IsStart becomes true.
		if(_transitionMgr.Disable)
		{
			StartCountdown();
		}

		// change visibility of buttons for tutorial
		if(GameObject.FindGameObjectWithTag("Tutorial") != null)
		{
			// In a tutorial scene all six buttons start hidden, and ActivateTutorial reveals them
			// step by step.
			_IsTutorial = true;

			_redBtn.SetActive(false);
			_blueBtn.SetActive(false);
			_yellowBtn.SetActive(false);
			_purpleBtn.SetActive(false);
			_specialBtn.SetActive(false);
			_jumpBtn.SetActive(false);

			_tutorialContainer.SetActive(true);
		}
	}

	#region BUTTON FUNCTIONS
	public void RedBtnPressed() 
	{
		if(_isDisabled) return;

		// No tutorial step accepts the red button, so it is ignored throughout a tutorial.
		if(_IsTutorial)
		{
			return;
		}

		// reset the flag to avoid situation such as when the player hold down the special button but press on another monkey switch.
		_paScript.SwitchReset();

		// SwitchReset above runs even while paused; the switch, sprite change and press animation
		// only happen while time is running.
		if(Time.timeScale > 0)
		{
			_paScript.switchToRed();

			SetBtnSpr(MONKEY_STATE.RED_NORMAL);

			_redBtnImg.GetComponent<Animator>().Play("CharBtn_active");
		}
	}
	
	public void BlueBtnPressed() 
	{
		if(_isDisabled) return;

		if(_IsTutorial)
		{
			// Only tutorial step 4 accepts this button. Time resumes before the timeScale check
			// below, so the switch goes through, and the step's overlay is hidden.
			if(_tutorialState == 4)
			{
				Time.timeScale = 1;
				TutorialOrder[_tutorialState].SetActive(false);
			}
			else
			{
				return;
			}
		}
		

		// reset the flag to avoid situation such as when the player hold down the special button but press on another monkey switch.
		_paScript.SwitchReset();

		if(Time.timeScale > 0)
		{
			_paScript.switchToBlue();

			SetBtnSpr(MONKEY_STATE.BLUE_NORMAL);

			_blueBtnImg.GetComponent<Animator>().Play("CharBtn_active");
		}
	}
	
	public void PurpleBtnPressed() 
	{
		if(_isDisabled) return;

		if(_IsTutorial)
		{
			// Tutorial step 10 is the only one that accepts the purple button; time resumes first
			// so the switch below is allowed.
			if(_tutorialState == 10)
			{
				Time.timeScale = 1;
				TutorialOrder[_tutorialState].SetActive(false);
			}
			else
			{
				return;
			}
		}

		// reset the flag to avoid situation such as when the player hold down the special button but press on another monkey switch.
		_paScript.SwitchReset();

		if(Time.timeScale > 0)
		{
			_paScript.switchToPurple();

			SetBtnSpr(MONKEY_STATE.PURPLE_NORMAL);

			_purpleBtnImg.GetComponent<Animator>().Play("CharBtn_active");
		}
	}
	
	public void yellowBtnPressed() 
	{
		if(_isDisabled) return;

		if(_IsTutorial)
		{
			// Tutorial step 7 is the only one that accepts the yellow button; time resumes first
			// so the switch below is allowed.
			if(_tutorialState == 7)
			{
				Time.timeScale = 1;
				TutorialOrder[_tutorialState].SetActive(false);
			}
			else
			{
				return;
			}
		}
		

		// reset the flag to avoid situation such as when the player hold down the special button but press on another monkey switch.
		_paScript.SwitchReset();

		if(Time.timeScale > 0)
		{
			_paScript.switchToYellow();

			SetBtnSpr(MONKEY_STATE.YELLOW_NORMAL);

			_yellowBtnImg.GetComponent<Animator>().Play("CharBtn_active");
		}
	}
	
	public void jumpBtnPressed() 
	{
		if(_isDisabled) return;

		if(_IsTutorial)
		{
			// Steps 0 to 2 accept jump; any other step ignores it.
			switch(_tutorialState)
			{
			case 0:
			case 1:
			case 2:
				Time.timeScale = 1;
				TutorialOrder[_tutorialState].SetActive(false);
				break;
			default:
				return;
			}
		}

		if(Time.timeScale > 0)
		{
			_paScript.Jump();
			_jumpBtn.GetComponent<Animator>().Play("CloseBtn_press");
		}
	}
	
	public void specialBtnBegin() 
	{
		if(_isDisabled) return;

		if(_IsTutorial)
		{
			// Steps 3, 5, 8, 9, 11 and 12 accept a special press; resuming time first lets the
			// press below go through.
			switch(_tutorialState)
			{
			case 3:
			case 5:
			case 8:
			case 9:
			case 11:
			case 12:
				Time.timeScale = 1;
				TutorialOrder[_tutorialState].SetActive(false);
				break;
			default:
				return;
			}
		}

		if(Time.timeScale > 0)
		{
			_paScript.UseSpecialBegin();
			_isSpecialBtnPressed = true;
		}
	}
	
	public void specialBtnRelease()
	{
		if(_isDisabled) return;

		if(_IsTutorial)
		{
			// In steps 5 and 7 a release freezes time and shows the overlay again, so the
			// timeScale check below skips forwarding the release; in step 6 a release resumes time
			// and hides the overlay.
			switch(_tutorialState)
			{
			case 5:
				Time.timeScale = 0;
				TutorialOrder[_tutorialState].SetActive(true);
				break;
			case 6:
				Time.timeScale = 1;
				TutorialOrder[_tutorialState].SetActive(false);
				break;
			case 7:
				Time.timeScale = 0;
				TutorialOrder[_tutorialState].SetActive(true);
				break;
			}
		}

		if(Time.timeScale > 0)
		{
			_paScript.UseSpecialRelease();
			_isSpecialBtnPressed = false;
		}
	}
	
	public void pauseBtnPressed() 
	{
		if(_isDisabled) return;

		// The non-zero check prevents a second pause while time is already frozen by a menu or a
		// tutorial step.
		if(Time.timeScale != 0)
		{
			Time.timeScale = 0;
			if (_gameMode == 1) {
				CreatePauseMenu();
			} else {
				CreateEndlessPauseMenu();
			}

			_audioSrc.PlayOneShot(BtnClickedClip);
		}
	}

	public void Dead()
	{
		// Ignored while time is frozen. Stage play opens the game-over menu; endless play opens
		// the result menu and slides the HUD out.
		if(Time.timeScale != 0)
		{
			Time.timeScale = 0;
			if (_transitionMgr.State == GameStates.Game) {
				CreateGameOverMenu();
			} else {
				CreateEndlessResultMenu();
				StartWinEffect();
			}
		}
	}
	
	public void HUDSlideOut()
	{
		_animator.Play("GameHUDSlideBtn");
	}

	public void HUDSlideIn()
	{
		_animator.Play("GameHUDSlideBtnIn");
	}

	public void StartWinEffect()
	{
		HUDSlideOut();
	}

	/// <summary>
	/// Unlike Dead, this leaves Time.timeScale unchanged.
	/// </summary>
	public void Win()
	{
		CreateWinGameMenu();
	}
	#endregion

	/// <summary>
	/// With start x 10 and end x 110, a player at x 60 gives 50 × 0.01 = 0.5; the result goes below
	/// 0 behind the start and above 1 past the end.
	/// </summary>
	private float GetProgressRate()
	{
		float range = GetRanRange();
		return range * _oneOverRangeX;
	}
	
	/// <summary>
	/// World-x distance since the countdown ended; it is negative if the player is behind the
	/// start.
	/// </summary>
	private float GetRanRange()
	{
		float xpos = _playerObj.transform.position.x;
		return xpos - _startX;
	}

	#region MENU ARBITRATION
	/// <summary>
	/// The delegates route the menu's buttons back to RestartGame, ResumeGame and ReturnToMenu, and
	/// each of these closes this menu and resets time.
	/// </summary>
	private void CreatePauseMenu()
	{
		if(_activePauseMenu == null)
		{
			_activePauseMenu = Instantiate(PauseMenuObj);
			_activePauseMenu.transform.SetParent(this.transform, false);
			
			// set the call back functions
			PauseMenuScript pms = _activePauseMenu.GetComponent<PauseMenuScript>();
			pms.RestartDelegate = RestartGame;
			pms.ResumeDelegate = ResumeGame;
			pms.ReturnMapDelegate = ReturnToMenu;

			pms.InitProgressRate(GetProgressRate());
		}
	}

	private void CreateEndlessPauseMenu()
	{
		if(_activePauseMenu == null)
		{
			_activePauseMenu = Instantiate(EndlessPauseMenu);
			_activePauseMenu.transform.SetParent(this.transform, false);
				
			// set the call back functions
			EndlessPauseMenu pms = _activePauseMenu.GetComponent<EndlessPauseMenu>();
			pms.RestartDelegate = RestartGame;
			pms.ResumeDelegate = ResumeGame;
			pms.ReturnMapDelegate = ReturnToMenu;

			PlayerData pd = PlayerData.GetInstance();
			// Shows the current run distance next to the stored endless record.
			pms.Init(GetRanRange(), pd.EndlessRecord, 0);
		}
	}
	
	private void CreateGameOverMenu()
	{
		if(_activePauseMenu == null)
		{
			_activePauseMenu = Instantiate(GameOverMenuObj);
			_activePauseMenu.transform.SetParent(this.transform, false);
			
			// set the call back functions
			GameOverMenuScript pms = _activePauseMenu.GetComponent<GameOverMenuScript>();
			pms.RestartDelegate = RestartGame;
			pms.ReturnMapDelegate = ReturnToMenu;

			// Progress is only passed in stage mode, the only mode where _oneOverRangeX is set.
			if (_gameMode == 1) {
				pms.InitProgressRate(GetProgressRate());
			}
		}
	}
	
	private void CreateWinGameMenu()
	{
		if(_activePauseMenu == null)
		{
			_activePauseMenu = Instantiate(WinGameMenuObj);
			_activePauseMenu.transform.SetParent(this.transform, false);
			
			// set the call back functions
			WinMenuScript pms = _activePauseMenu.GetComponent<WinMenuScript>();
			pms.RestartDelegate = RestartGame;
			pms.ReturnMapDelegate = ReturnToMenu;
			pms.FacebookDelegate = ShareToFB;
			pms.TwitterDelegate = ShareToTwitter;
			pms.WeChatDelegate = ShareToWeChat;

			PlayerData pd = PlayerData.GetInstance();
			// Collected bananas and every ASP ID gathered this run are added to the player data
			// before the save.
			pd.AddBanana(_paScript.Banana);

			// get updated ASP IDs from the PlayerAction Script
			List<string> ids = _paScript.ASPIDList;
			foreach (string id in ids)
			{
				pd.ObtainASP(id);
			}
			
			// turn off first start flag.
			pd.IsFirstStarted = false;

			// save
			if(!_transitionMgr.Disable)
			{
				pd.Save();
			}
		}
	}


	
	private void CreateEndlessResultMenu()
	{
		if(_activePauseMenu == null)
		{
			_activePauseMenu = Instantiate(EndlessResultMenuObj);
			_activePauseMenu.transform.SetParent(this.transform, false);
			
			// set the call back functions
			EndlessModeResult pms = _activePauseMenu.GetComponent<EndlessModeResult>();
			pms.ShareToFBCB = ShareToFB;
			pms.ShareToTwitterCB = ShareToTwitter;
			pms.ShareToWechatCB = ShareToWeChat;
			pms.RankingCB = OpenRanking;
			pms.RestartCB = RestartGame;
			pms.ReturnToMapCB = ReturnToMenu;


			PlayerData pd = PlayerData.GetInstance();
			pd.AddBanana(_paScript.Banana);
			
			// turn off first start flag.
			pd.IsFirstStarted = false;
			
			float dist = GetRanRange();
			bool isNewRecord = false;
			// A record needs a strictly longer run. With a record of 120, a distance of 150 sets
			// the record to 150, while a distance of 120 leaves it unchanged and reports no new
			// record.
			if (dist > pd.EndlessRecord)
			{
				isNewRecord = true;
				pd.EndlessRecord = dist;
			}

			pms.Init (dist, isNewRecord, _paScript.Banana, _paScript.EnemiesBeaten);

			// save
			if(!_transitionMgr.Disable)
			{
				pd.Save();
			}
		}
	}

	void ShareToFB ()
	{
		// The page URL from WorldConstants is percent-encoded before being appended as a query
		// value.
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + System.Uri.EscapeDataString(_worldConstants.WordpressPageURL));
	}

	void ShareToTwitter ()
	{
		Application.OpenURL("https://twitter.com/intent/tweet?url=" + System.Uri.EscapeDataString(_worldConstants.WordpressPageURL));
	}

	void ShareToWeChat ()
	{
	}

	void OpenRanking ()
	{
	}

	/// <summary>
	/// Always resets Time.timeScale to 1, even when no menu is open, so every menu callback resumes
	/// the game.
	/// </summary>
	void CloseActiveMenu()
	{
		if(_activePauseMenu != null)
		{
			// destroy the old menu
			Destroy(_activePauseMenu);
			_activePauseMenu = null;
		}
		
		// continue the game, set the relevant boolean flags needed
		Time.timeScale = 1;
	}
	
	public void ReturnToMenu()
	{
		CloseActiveMenu();

		// The player script is suppressed before the transition manager switches state, in both
		// this method and RestartGame.
		_paScript.SuppressForTransition();
		_transitionMgr.JumpToState(GameStates.Map);
	}
	
	public void RestartGame()
	{
		CloseActiveMenu();
		
		_paScript.SuppressForTransition();
		_transitionMgr.ReloadState();
	}
	
	public void ResumeGame()
	{
		CloseActiveMenu();
	}

	#endregion
	
	public void SetDisable(bool isDisabled)
	{
		_isDisabled = isDisabled;
	}

	public void SlideBtnAway()
	{

	}

	protected override void Cleanup()
	{

	}

	#region Debug use only
	public void SkipWinPressed()
	{
		Debug.Log ("SkipWinPressed");
	}
	
	public void ShowSkipWin()
	{
		_skipWinBtn.SetActive(true);
	}
	
	public void HideSkipWin()
	{
		_skipWinBtn.SetActive(false);
	}
	#endregion

	#region HIT ANIMATION
	/// <summary>
	/// Puts the hit sprite on the button matching state and plays its hit animation.
	/// WaitAndResetHit then restores the normal art; a state not listed shows no hit but still gets
	/// the reset.
	/// </summary>
	public void ShowHitAnime(MONKEY_STATE state)
	{
		switch(state)
		{
		case MONKEY_STATE.RED_NORMAL:
		case MONKEY_STATE.RED_ATTACK:
			_redBtnImg.sprite = RedBtnSprHit;
			_redBtnImg.GetComponent<Animator>().Play("CharBtn_hit");
			break;
		case MONKEY_STATE.BLUE_NORMAL:
		case MONKEY_STATE.BLUE_FLY:
			_blueBtnImg.sprite = BlueBtnSprHit;
			_blueBtnImg.GetComponent<Animator>().Play("CharBtn_hit");
			break;
		case MONKEY_STATE.YELLOW_NORMAL:
		case MONKEY_STATE.YELLOW_DIG:
			_yellowBtnImg.sprite = YellowBtnSprHit;
			_yellowBtnImg.GetComponent<Animator>().Play("CharBtn_hit");
			break;
		case MONKEY_STATE.PURPLE_NORMAL:
		case MONKEY_STATE.PURPLE_CRUSH:
			_purpleBtnImg.sprite = PurpleBtnSprHit;
			_purpleBtnImg.GetComponent<Animator>().Play("CharBtn_hit");
			break;
		}

		StartCoroutine(WaitAndResetHit());
	}

	IEnumerator WaitAndResetHit()
	{
		// After a quarter second of scaled time, sprites are rebuilt from the player's current
		// monkey state, so a switch made during the hit is shown correctly.
		yield return new WaitForSeconds(0.25f);

		SetBtnSpr(_paScript.getMonkeyState());
	}
	#endregion

	/// <summary>
	/// Does nothing outside tutorial scenes. Steps 0, 3, 4, 7 and 10 first reveal the buttons they
	/// introduce: jump, special, red and blue, yellow, and purple. The step's overlay is then
	/// shown, and time stays frozen until an accepted press resumes it.
	/// </summary>
	public void ActivateTutorial(int tutorialID, string fingerAnime)
	{
		if(_IsTutorial)
		{
			switch(tutorialID)
			{
			case 0:
				_jumpBtn.SetActive(true);
				_jumpBtn.GetComponent<Animator>().Play("TutorialShowBtn");
				break;
			case 3:
				_specialBtn.SetActive(true);
				_specialBtn.GetComponent<Animator>().Play("TutorialShowBtn");
				break;
			case 4:
				_redBtn.SetActive(true);
				_redBtn.GetComponentInChildren<Animator>().Play("TutorialShowBtn");
				
				_blueBtn.SetActive(true);
				_blueBtn.GetComponentInChildren<Animator>().Play("TutorialShowBtn");
				break;
			case 7:
				_yellowBtn.SetActive(true);
				_yellowBtn.GetComponentInChildren<Animator>().Play("TutorialShowBtn");
				break;
			case 10:
				_purpleBtn.SetActive(true);
				_purpleBtn.GetComponentInChildren<Animator>().Play("TutorialShowBtn");
				break;
			}

			_tutorialState = tutorialID;

			GameObject ttRoot = TutorialOrder[tutorialID];
			ttRoot.SetActive(true);

			// A non-empty name is played as the finger animation on the overlay's child animator.
			if(fingerAnime != string.Empty)
			{
				ttRoot.GetComponentInChildren<Animator>().Play(fingerAnime);
			}

			Time.timeScale = 0;
		}
	}

	public void SkipTutorial()
	{
		TutorialOrder[_tutorialState].SetActive(false);
		Time.timeScale = 1;
	}

	private void SetObjParent(GameObject obj)
	{
		obj.transform.SetParent(transform, false);
	}
	
	public bool IsWarningCompleted
	{
		get{ return _IsWarningCompleted; }
	}
	
	/// <summary>
	/// Keeps the first object assigned and ignores later values, but re-parents the stored object
	/// under this HUD on every set, keeping its local transform; the three ATB properties below
	/// follow the same rule.
	/// </summary>
	public GameObject CloseUpScreenObj
	{
		set{
			if(_bossCloseUpScreenObj == null) _bossCloseUpScreenObj = value; 
			SetObjParent(_bossCloseUpScreenObj); 
		}
		get{ return _bossCloseUpScreenObj; }
	}
	
	public GameObject ATBPatternObj
	{
		set{  
			if(_ATBPatternObj == null) _ATBPatternObj = value; 
			SetObjParent(_ATBPatternObj); 
		}
		get{ return _ATBPatternObj; }
	}
	
	public GameObject ATBNormalResObj
	{
		set{  
			if(_ATBNormalResObj == null) _ATBNormalResObj = value; 
			SetObjParent(_ATBNormalResObj); 
		}
		get{ return _ATBNormalResObj; }
	}
	
	public GameObject ATBClimaxResObj
	{
		set{  
			if(_ATBClimaxResObj == null) _ATBClimaxResObj = value; 
			SetObjParent(_ATBClimaxResObj); 
		}
		get{ return _ATBClimaxResObj; }
	}
}
