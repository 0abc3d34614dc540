/*
 * Drives a boss that runs ahead of the player, throws rocks and then leaves the screen for a timed
 * button fight. Update dispatches on _state, and each Update* method moves the boss and picks the
 * next state; coroutines, and callbacks from the button-fight screens wired in Start, also change
 * it. HP picks the row of every per-phase tuning list through ListIdx, so each phase can play
 * differently. _ctime is one timer shared by several states, and each state resets it before
 * reuse. The player object, camera and HUD scripts come from PlayData.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public enum LEMUR_HULK_STATE
{
	STATE_NONE,
	STATE_GET_IN,
	STATE_CHASING,
	STATE_WAIT,
	STATE_RUNNING,
	STATE_THROW_INIT,
	STATE_THROWING,
	STATE_DASH_OUT,
	STATE_MAINTAIN_DIST,
	STATE_INIT_ATB,
	STATE_START_ATB,
	STATE_ATB,
	STATE_ESCAPE_INIT,
	STATE_ESCAPE,
	STATE_INIT_GET_IN,
	STATE_DEFEATED
}

public enum HULK_THROW_TYPE
{
	STATE_STACK,
	STATE_SHOOT
}

public enum HULK_ANIME_STATE
{
	STATE_NONE,
	STATE_RUNNING,
	STATE_WAIT,
	STATE_THROWING,
	STATE_PREPARE_TO_DASH,
	STATE_PREPARE_TO_JUMP,
	STATE_DASH,
	STATE_JUMP,
	STATE_CHARGE_HIT,
	STATE_JUMP_HIT
}


public class BossHulkLemur : MonoBehaviour
{

	public GameObject HulkRockObj;

	public float RunSpeed;

	public float MaxRunSpeed;

	public float MaxChaseSpeed;

	public float DashOutSpeed;

	public float OffsetWithPlayer;

	public float OffsetTolerance;

	public float StartWaitingOffset;

	public float DashOffsetWithPlayer;

	public float MinTargetThrowOffsetX;

	public float TargetThrowOffsetVariance;

	public float ShootBaseY;

	public float ShootVarianceY;

	public float StackThrowRockOffsetX;

	public float StackThrowRockOffsetY;

	public float ShootThrowRockOffsetX;

	public float ShootThrowRockOffsetY;

	public float StackHeight;

	/// <summary>
	/// This list and the other List fields below are indexed by ListIdx (HP - 1), so each needs at
	/// least HP entries.
	/// </summary>
	public List<float> StackChance;

	public List<float> ShootChance;

	public List<float> ThrowAtkCooldown;

	public List<int> MinStoneThrew;

	public List<int> MaxStoneThrew;

	public List<int> AttacksBeforeDash;

	public List<float> OutOfScreenAtkCooldown;

	public List<int> AttacksOutOfScreen;

	public List<int> NumStoneThrewOutOfScreen;
	
	public List<Sprite> ATBNormlResImgList;

	public float CloseUpResDur;

	public float GroundY;

	public float LemurGroundY;

	public int HP;
	
	public Sprite BeatenSprite1;

	public Sprite BeatenSprite2;

	/// <summary>
	/// Picks which beaten sprite the normal button-fight result shows: the first win shows
	/// BeatenSprite1, and later wins show BeatenSprite2.
	/// </summary>
	private bool _hasBeatenOnce = false;




	private Rigidbody2D _rigidBody;

	private Vector2 _force;

	private Vector2 _velocity;

	private GameObject _playerObj;

	/// <summary>
	/// Real seconds, counted with unscaled time, from the start of the slowdown until the default
	/// close-up appears.
	/// </summary>
	private float _closeUpDelay = 0.5f;

	/// <summary>
	/// Shared timer: throw and off-screen cooldowns, the close-up delay, the result display and the
	/// escape pause all count with it.
	/// </summary>
	private float _ctime;

	private LEMUR_HULK_STATE _state;

	private HULK_THROW_TYPE _throwType;

	private int _stackNum;

	private bool _isThrowingStack;

	private bool _isFirstOfStack;

	/// <summary>
	/// World target of the last rock in the current pile; each later rock in the same pile aims
	/// higher than this.
	/// </summary>
	private Vector3 _lastStackPos;

	private SkeletonAnimation _anime;

	private HULK_ANIME_STATE _animeState;

	private int _throwNum;

	/// <summary>
	/// Counts throws while running, then off-screen bursts; it is reset to 0 when the dash starts
	/// and when the button fight begins.
	/// </summary>
	private int _attackNum;




	private ATBNormalResolutionScript _ATBNormalResScript;

	private CloseUpScreenScript _closeUpScript;

	private ATBPatternPhraseScript _atbScript;

	private BtnBehaviour _btnBehaviour;

	private StaticController _staticController;

	private FinalRoundScript _FinalRoundScript;

	private bool _hasShownCloseUp;

	private bool _isShowingATBResolution;

	private bool _hasPlayerWonATB;




	private void Awake ()
	{
		_force = new Vector2 ();
		_velocity = new Vector2 ();

		_rigidBody = GetComponent<Rigidbody2D> ();
		_state = LEMUR_HULK_STATE.STATE_NONE;
		_ctime = 0;

		_anime = GetComponentInChildren<SkeletonAnimation> ();

		_throwNum = 0;
		_attackNum = 0;

		_hasShownCloseUp = false;
		_isShowingATBResolution = false;
		_hasPlayerWonATB = false;

		_hasBeatenOnce = false;

		_animeState = HULK_ANIME_STATE.STATE_NONE;
	}


	// Use this for initialization
	void Start ()
	{
		PlayData playData = PlayData.GetInstance ();
		_playerObj = playData.GetPlayerObj ();
		SetAnime (HULK_ANIME_STATE.STATE_RUNNING);

		_btnBehaviour = playData.GetCameraObj ().GetComponentInChildren<BtnBehaviour> ();

		_staticController = playData.GetCameraObj ().GetComponentInChildren <StaticController> ();


		_closeUpScript = _btnBehaviour.CloseUpScreenObj.GetComponent<CloseUpScreenScript> ();

		_atbScript = _btnBehaviour.ATBPatternObj.GetComponent<ATBPatternPhraseScript> ();
		_atbScript.ATBCompletedCB = ATBCompleted;

		_ATBNormalResScript = _btnBehaviour.ATBNormalResObj.GetComponent<ATBNormalResolutionScript> ();
		_ATBNormalResScript.ResolutionCompletedCB = ATBNormalResolutionCompleted;

		_FinalRoundScript = _btnBehaviour.ATBClimaxResObj.GetComponent<FinalRoundScript> ();
		_FinalRoundScript.FinalRoundWonCB = FinalRoundWon;
		_FinalRoundScript.FinalRoundLoseCB = FinalRoundLose;

		// The heart display starts from the inspector HP, which also picks the phase for ListIdx.
		_staticController.InitBossHeart (HP);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// STATE_NONE, STATE_THROWING and STATE_DEFEATED have no case, so the boss does nothing in
		// them until a coroutine or callback moves it on.
		switch (_state) {
			case LEMUR_HULK_STATE.STATE_GET_IN:
				{
					UpdateGetIn ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_CHASING:
				{
					UpdateChasing ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_WAIT:
				{
					UpdateWaiting ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_RUNNING:
				{
					UpdateRunning ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_THROW_INIT:
				{
					UpdateThrowInit ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_DASH_OUT:
				{
					UpdateDashOut ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_MAINTAIN_DIST:
				{
					UpdateMaintainDist ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_INIT_ATB:
				{
					UpdateInitATB ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_START_ATB:
				{
					UpdateStartATB ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_ATB:
				{
					UpdateATB ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_ESCAPE_INIT:
				{
					UpdateEscapeInit ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_ESCAPE:
				{
					UpdateEscape ();
				}
				break;

			case LEMUR_HULK_STATE.STATE_INIT_GET_IN:
				{
					UpdateInitGetIn ();
				}
				break;
		}
	}


	//-----------------------------
	// Intro and outro handling

	public void EnterFight ()
	{
		// Called from outside; the boss stays in the run-in state until StartFight is called.
		_state = LEMUR_HULK_STATE.STATE_GET_IN;
	}

	public void StartFight ()
	{
		_state = LEMUR_HULK_STATE.STATE_CHASING;
	}



	//-----------------------------
	// Running in

	void UpdateGetIn ()
	{
		// While the boss is more than OffsetWithPlayer ahead it uses the running cap, and
		// otherwise the usually higher chase cap, so it closes in on the player and then paces
		// them.
		AddForce (RunSpeed, 0);

		if (transform.position.x - _playerObj.transform.position.x > OffsetWithPlayer) {
			ApplyBound (MaxRunSpeed);
		} else {
			ApplyBound (MaxChaseSpeed);
		}
	}



	//-------------------------------
	// Waiting

	void UpdateWaiting ()
	{
		_rigidBody.velocity = Vector2.zero;

		float displacement = transform.position.x - _playerObj.transform.position.x;

		// Three bands of distance ahead of the player: inside the tolerance band it runs again,
		// closer than OffsetWithPlayer it chases, and further out it keeps standing. For example,
		// with offset 6 and tolerance 2, a gap of 7 resumes running, 5 chases and 9 waits.
		if (displacement > OffsetWithPlayer && displacement < OffsetWithPlayer + OffsetTolerance) {
			_state = LEMUR_HULK_STATE.STATE_RUNNING;
			SetAnime (HULK_ANIME_STATE.STATE_RUNNING);
		} else if (displacement < OffsetWithPlayer) {
			_state = LEMUR_HULK_STATE.STATE_CHASING;
			SetAnime (HULK_ANIME_STATE.STATE_RUNNING);
		} else {
			SetAnime (HULK_ANIME_STATE.STATE_WAIT);
		}
	}

	void UpdateWaitOffscreen ()
	{
		_rigidBody.velocity = Vector2.zero;

		float displacement = transform.position.x - _playerObj.transform.position.x;

		if (displacement > OffsetWithPlayer && displacement < OffsetWithPlayer + DashOffsetWithPlayer) {
			Debug.Log ("displacement " + displacement + " Go to state running");
			_state = LEMUR_HULK_STATE.STATE_MAINTAIN_DIST;
		}
	}
	


	//-----------------------------
	// Regular running

	void UpdateChasing (){
		AddForce (RunSpeed, 0);
		// Only the chase cap applies here; the state ends once the boss is more than
		// OffsetWithPlayer ahead.
		ApplyBound (MaxChaseSpeed);

		if (transform.position.x - _playerObj.transform.position.x > OffsetWithPlayer) {
			_state = LEMUR_HULK_STATE.STATE_RUNNING;
		}
	}

	void UpdateRunning ()
	{
		AddForce (RunSpeed, 0);
		ApplyBound (MaxRunSpeed);

		// Getting too far ahead stops the boss so the player can catch up; the cooldown only
		// counts while the boss stays within range.
		if (transform.position.x - _playerObj.transform.position.x > OffsetWithPlayer + StartWaitingOffset) {
			_state = LEMUR_HULK_STATE.STATE_WAIT;
		} else {
			_ctime += Time.deltaTime;

			if (_ctime > ThrowAtkCooldown [ListIdx]) {
				_ctime = 0.0f;

				// With AttacksBeforeDash 2, the first two cooldowns throw (count 0 to 1 to 2) and
				// the third starts the dash.
				if (_attackNum >= AttacksBeforeDash [ListIdx]) {
					_attackNum = 0;
					_state = LEMUR_HULK_STATE.STATE_DASH_OUT;
				} else {
					_attackNum++;
					_state = LEMUR_HULK_STATE.STATE_THROW_INIT;
				}
			}
		}
	}

	void UpdateDashOut ()
	{
		// Speeds up the animation during the dash; UpdateInitATB and UpdateInitGetIn set it back
		// to 1.
		_anime.timeScale= 1.5f;
		AddForce (DashOutSpeed, 0);
		ApplyBound (DashOutSpeed);

		// The dash ends at the same gap that UpdateMaintainDist then keeps fixed.
		if (transform.position.x - _playerObj.transform.position.x > OffsetWithPlayer + DashOffsetWithPlayer) {
			_state = LEMUR_HULK_STATE.STATE_MAINTAIN_DIST;
		}
	}

	void UpdateMaintainDist ()
	{
		// Gravity and the collider are turned off so the pinned boss neither falls nor touches
		// anything while it is off screen; UpdateInitGetIn turns them back on.
		_rigidBody.velocity = Vector2.zero;
		_rigidBody.gravityScale = 0;
		GetComponent<Collider2D> ().enabled = false;
		Vector3 position = transform.position;
		// Each frame the boss is placed at a fixed distance ahead of the player, at LemurGroundY
		// and z 0, so it moves along with the player.
		position.x = _playerObj.transform.position.x + OffsetWithPlayer + DashOffsetWithPlayer;
		position.y = LemurGroundY;
		position.z = 0;
		transform.position = position;

		_ctime += Time.deltaTime;
		if (_ctime > OutOfScreenAtkCooldown [ListIdx]) {
			_ctime = 0;

			if (_attackNum >= AttacksOutOfScreen [ListIdx]) {
				_attackNum = 0;
				_state = LEMUR_HULK_STATE.STATE_INIT_ATB;
			} else {
				// A new burst starts every time the cooldown elapses; each one keeps calling itself
				// until it has thrown the rock count for this phase.
				_attackNum++;
				StartCoroutine (WaitAndThrowStoneOutOfScreen (0));
			}
		}
	}


	IEnumerator WaitAndThrowStoneOutOfScreen (int stoneNum)
	{
		// Each rock in a burst waits half a second, including the first.
		yield return new WaitForSeconds (0.5f);

		// The count is read again on every call, so a change in HP during a burst changes how many
		// rocks it throws.
		int numRock = NumStoneThrewOutOfScreen [ListIdx];

		if (stoneNum < numRock) {
			Vector3 dir = Vector3.right * -1.0f;
			Vector3 pos = transform.position;
			pos.x += 5;
			// The spawn height is raised by a whole number from 0 to 8, since the random float is
			// rounded.
			pos.y += Mathf.RoundToInt (UnityEngine.Random.Range (0f, 8));

			// Passing numRock - stoneNum as the depth means earlier rocks in the burst draw
			// above later ones.
			CreateRock (dir, pos, HULK_THROW_TYPE.STATE_SHOOT, numRock - stoneNum, 2f);
			StartCoroutine (WaitAndThrowStoneOutOfScreen (stoneNum + 1));
		}
	}


	//-----------------------------
	// Throwing Stone

	void UpdateThrowInit ()
	{
		_rigidBody.velocity = Vector2.zero;
		
		_throwNum = 0;
		if (MinStoneThrew != MaxStoneThrew) {
			// The integer form of Random.Range leaves out its upper bound, so the + 1 makes
			// MaxStoneThrew itself possible.
			_throwNum = UnityEngine.Random.Range (MinStoneThrew [ListIdx], MaxStoneThrew [ListIdx] + 1);
		} else {
			_throwNum = MinStoneThrew [ListIdx];
		}

		float chanceOfStack = StackChance [ListIdx];
		float chanceOfShoot = ShootChance [ListIdx];

		float total = chanceOfStack + chanceOfShoot;
		// Weighted choice: with StackChance 1 and ShootChance 3, the total is 4 and only rolls
		// below 1 pick stacking, about a quarter of the time.
		float throwType = UnityEngine.Random.Range (0, total);
		_throwType = (throwType < chanceOfStack) ? HULK_THROW_TYPE.STATE_STACK : HULK_THROW_TYPE.STATE_SHOOT;

		if (_throwType == HULK_THROW_TYPE.STATE_STACK) {
			// With integer bounds the result stays below _throwNum whenever _throwNum is at least
			// 2, which lets the random switch in WaitAndThrow happen.
			_stackNum = UnityEngine.Random.Range (1, _throwNum);
		}

		_isThrowingStack = false;
		_isFirstOfStack = true;

		SetAnime (HULK_ANIME_STATE.STATE_THROWING);

		// The rocks leave after a short delay, and the state is set to THROWING at once so Update
		// does nothing meanwhile.
		StartCoroutine (WaitAndThrow ());

		_state = LEMUR_HULK_STATE.STATE_THROWING;
	}

	IEnumerator WaitAndThrow ()
	{
		// About a third of a second into the throw animation before the rocks spawn.
		yield return new WaitForSeconds (0.333f);

		if (_throwType == HULK_THROW_TYPE.STATE_STACK) {
			for (int i = 0; i < _throwNum; i++) {
				// Until stacking begins, each rock has an even chance to start it; from then on
				// every later rock goes onto the same pile. Rocks thrown before the switch land
				// singly near the player.
				if (_isThrowingStack == false) {
					if (_stackNum < _throwNum) {
						float throwRand = UnityEngine.Random.Range (0.0f, 1.0f);
						bool stackNow = throwRand > 0.5f;
						if (stackNow) {
							_isThrowingStack = true;
						}
					} else if (_stackNum == _throwNum) {
						_isThrowingStack = true;
					}
				}

				StackStone (i);
			}
		} else {
			for (int i = 0; i < _throwNum; i++) {
				Vector3 dir = Vector3.right * -1.0f;
				// Shot rocks fly left and tilt upward by a random amount above ShootBaseY; the
				// vector is normalised so only its direction matters.
				dir.y = ShootBaseY + UnityEngine.Random.Range (0.0f, ShootVarianceY);
				dir.Normalize ();

				// The loop index is the sort-order offset, so later rocks in a volley draw above
				// earlier ones.
				CreateRock (dir, transform.position, HULK_THROW_TYPE.STATE_SHOOT, i);
			}
		}
		
		SetAnime (HULK_ANIME_STATE.STATE_RUNNING);
		// Chasing comes next rather than running, so the boss first closes the gap it lost while
		// standing to throw.
		_state = LEMUR_HULK_STATE.STATE_CHASING;
	}

	/// <summary>
	/// For stacked rocks targetPos is a world point to land on; for shot rocks it is the flight
	/// direction passed to InitShoot. depthAdd is added to the sprite's sorting order, and addSpeed
	/// only affects shots.
	/// </summary>
	void CreateRock (Vector3 targetPos, Vector3 fromPos, HULK_THROW_TYPE type, int depthAdd, float addSpeed = 0f)
	{
		GameObject rockObj = Instantiate (HulkRockObj);
		Vector3 position = fromPos;

		// The rock goes under the boss's parent while keeping its world position, so it does not
		// move with the boss afterwards.
		rockObj.transform.SetParent (transform.parent, true);

		HulkStoneFlight stone = rockObj.GetComponent <HulkStoneFlight>();

		SpriteRenderer renderer = rockObj.GetComponentInChildren <SpriteRenderer>();
		renderer.sortingOrder = renderer.sortingOrder + depthAdd;

		if (type == HULK_THROW_TYPE.STATE_STACK) {
			Vector2 dir = new Vector2 ();
			// Launch direction for a lob: half the horizontal distance against the stone's
			// UpBound, normalised. For example, a target 8 units left with UpBound 4 gives (-4,
			// 4), which becomes a 45-degree throw.
			dir.x = (targetPos.x - position.x) / 2.0f;
			dir.y = stone.UpBound;
			dir.Normalize ();

			stone.InitThrow (dir, targetPos);

			position.x += StackThrowRockOffsetX;
			position.y += StackThrowRockOffsetY;
		} else {
			position.z = 0f;
			position.x += ShootThrowRockOffsetX;
			position.y += ShootThrowRockOffsetY;

			stone.InitShoot (targetPos, addSpeed);
		}

		// The spawn position is offset from the boss by type and set after the stone is started.
		rockObj.transform.position = position;
	}

	void StackStone (int depthAdd)
	{
		if (_isThrowingStack == true) {
			if (_isFirstOfStack) {
				_isFirstOfStack = false;
				// The pile's base spot is chosen once, ahead of the player's current x at GroundY;
				// the rest of the pile reuses it.
				_lastStackPos = _playerObj.transform.position;
				_lastStackPos.x += MinTargetThrowOffsetX + UnityEngine.Random.Range (0.0f, TargetThrowOffsetVariance);
				_lastStackPos.y = GroundY;

				CreateRock (_lastStackPos, transform.position, HULK_THROW_TYPE.STATE_STACK, depthAdd);
			} else {
				// Each further rock in the pile aims StackHeight higher than the previous one, e.g.
				// GroundY 0 and StackHeight 1 give targets 0, 1, 2.
				_lastStackPos.y += StackHeight;

				CreateRock (_lastStackPos, transform.position, HULK_THROW_TYPE.STATE_STACK, depthAdd);
			}
		} else {
			Vector3 targetPos = _playerObj.transform.position;
			targetPos.x += MinTargetThrowOffsetX + UnityEngine.Random.Range (0.0f, TargetThrowOffsetVariance);
			targetPos.y = GroundY;

			CreateRock (targetPos, transform.position, HULK_THROW_TYPE.STATE_STACK, depthAdd);
		}
	}


	//-----------------------------
	// Start ATB

	void UpdateInitATB ()
	{
		_rigidBody.velocity = Vector2.zero;
		_anime.timeScale = 1;

		// The boss stands still until the player closes to within OffsetWithPlayer, then the
		// slow-motion lead-in starts.
		if (transform.position.x - _playerObj.transform.position.x < OffsetWithPlayer) {
			_state = LEMUR_HULK_STATE.STATE_START_ATB;
			_hasShownCloseUp = false;
			PlayData playData = PlayData.GetInstance ();
			playData.GetCameraObj ().GetComponent <MainCamTrace> ().SetMotionBlurEnable (true);
			_btnBehaviour.HUDSlideOut ();

		} else {
			SetAnime (HULK_ANIME_STATE.STATE_PREPARE_TO_DASH);
		}

	}

	void UpdateStartATB ()
	{
		// Pushes the boss back toward the player during the lead-in.
		AddForce (-0.25f, 0);
		SetAnime (HULK_ANIME_STATE.STATE_DASH);

		if (Time.timeScale > 0) {
			float timeScale = Time.timeScale;
			// Unscaled time is used because scaled time shrinks with the slowdown; from a time
			// scale of 1 the game reaches a full stop after about one real second, and only then
			// does the button fight start.
			timeScale -= Time.unscaledDeltaTime;

			if (timeScale <= 0) {
				timeScale = 0;
				_state = LEMUR_HULK_STATE.STATE_ATB;
				_atbScript.StartATB ();
			}

			Time.timeScale = timeScale;
		}

		_ctime += Time.unscaledDeltaTime;

		if (_ctime > _closeUpDelay && !_hasShownCloseUp) {
			_closeUpScript.ShowDefault ();
			_hasShownCloseUp = true;
		}
	}


	/// <summary>
	/// Button-fight callback. A win on the last heart opens the final round; any other win shows
	/// the normal result, whose completion callback removes a heart. A loss shows the enemy
	/// close-up and starts the result timer at once.
	/// </summary>
	public void ATBCompleted (bool hasWon)
	{
		if (hasWon) {
			_closeUpScript.ShowPlayerWin ();
			_hasPlayerWonATB = true;

			if (HP == 1) {
				_btnBehaviour.ATBClimaxResObj.SetActive (true);
				_FinalRoundScript.StartFinalRound ();
			} else {
				_ATBNormalResScript.SetImageSpr (_hasBeatenOnce ? BeatenSprite2 : BeatenSprite1);
				_hasBeatenOnce = true;

				_ATBNormalResScript.ResolutionIn (true);
			}

		} else {
			_closeUpScript.ShowEnemyWin ();
			_hasPlayerWonATB = false;
			_isShowingATBResolution = true;
		}

		// Restarts the shared timer so UpdateATB measures CloseUpResDur from this moment.
		_ctime = 0;
	}


	void FinalRoundWon ()
	{
		_btnBehaviour.Win ();

		_state = LEMUR_HULK_STATE.STATE_DEFEATED;
	}
	
	void FinalRoundLose ()
	{
		_btnBehaviour.ATBClimaxResObj.SetActive (false);

		_closeUpScript.ShowEnemyWin ();
		_hasPlayerWonATB = false;
		_isShowingATBResolution = true;
	}


	void UpdateATB ()
	{
		if (_isShowingATBResolution) {
			// Waits until CommonUtils.IncrementTime reports that CloseUpResDur has passed on the
			// shared timer; before the result flag is set nothing happens.
			if (CommonUtils.IncrementTime (ref _ctime, CloseUpResDur, true)) {
				_isShowingATBResolution = false;

				_closeUpScript.CloseUpOut ();

				_state = LEMUR_HULK_STATE.STATE_ESCAPE_INIT;

				if (_hasPlayerWonATB) {
					SetAnime (HULK_ANIME_STATE.STATE_CHARGE_HIT);
				}
			}
		}
	}

	void ATBNormalResolutionCompleted ()
	{
		_isShowingATBResolution = true;

		// The guard keeps HP at 1 or more, since ListIdx would be out of range at 0.
		if (HP > 1) {
			_staticController.DeductBossHp (HP, HP - 1);
			HP--;
		}
	}


	





	void UpdateEscapeInit ()
	{
		if (CommonUtils.IncrementTime (ref _ctime, 0.5f, true)) {
			if (!_hasPlayerWonATB) {
				// Only a lost fight hurts the player, half a second after the close-up closes.
				_playerObj.GetComponent<PlayerAction> ().TakeDamage (0);
			}

			_state = LEMUR_HULK_STATE.STATE_ESCAPE;
			_hasPlayerWonATB = false;
		}
	}

	void UpdateEscape ()
	{
		float displacement = transform.position.x - _playerObj.transform.position.x;

		// Keeps pushing left until the boss is 5 units behind the player; the negative velocity is
		// not capped, because ApplyBound only limits positive x.
		if (displacement > -5) {
			AddForce (-0.25f, 0);
			SetAnime (HULK_ANIME_STATE.STATE_DASH);
		}
	
		if (Time.timeScale < 1.0f) {
			float timeScale = Time.timeScale;
			// Time speeds back up at the same real-time rate it slowed, and the HUD and motion
			// blur come back only once the scale reaches 1.
			timeScale += Time.unscaledDeltaTime;

			if (timeScale >= 1) {
				timeScale = 1;
			}

			Time.timeScale = timeScale;
		} else {
			PlayData playData = PlayData.GetInstance ();
			playData.GetCameraObj ().GetComponent <MainCamTrace> ().SetMotionBlurEnable (false);
			_btnBehaviour.HUDSlideIn ();

			_state = LEMUR_HULK_STATE.STATE_INIT_GET_IN;
		}
	}

	void UpdateInitGetIn ()
	{
		Vector3 position = transform.position;
		// Places the boss 15 units behind the player and above the ground so that gravity drops it
		// in, and the chase restarts from there.
		position.x = _playerObj.transform.position.x - 15;
		position.y = 5;
		position.z = 5;
		transform.position = position;

		_rigidBody.gravityScale = 1;
		GetComponent<Collider2D> ().enabled = true;

		SetAnime (HULK_ANIME_STATE.STATE_RUNNING);
		_anime.timeScale = 1;
		_state = LEMUR_HULK_STATE.STATE_CHASING;
	}

	void AddForce (float x, float y)
	{
		// Adds the values straight to the velocity on every call, so speed grows each frame until
		// ApplyBound cuts it.
		_force.Set (x, y);
		_rigidBody.velocity += _force;
	}

	void ApplyBound (float boundMaxSpd)
	{
		// Only limits forward (positive x) speed and keeps the vertical speed as it is.
		if (_rigidBody.velocity.x > boundMaxSpd) {
			_velocity.Set (boundMaxSpd, _rigidBody.velocity.y);
			_rigidBody.velocity = _velocity;
		}
	}

	void SetAnime (HULK_ANIME_STATE animeState)
	{
		// Returns early on an unchanged state, so callers can set the animation every frame
		// without restarting it.
		if (_animeState != animeState) {
			_animeState = animeState;
		} else {
			return;
		}
		
		switch (_animeState) {
		case HULK_ANIME_STATE.STATE_RUNNING:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "Run", true);
			break;

		case HULK_ANIME_STATE.STATE_WAIT:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "Wait", true);
			break;

		case HULK_ANIME_STATE.STATE_THROWING:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "Throw", false);
			break;

		case HULK_ANIME_STATE.STATE_PREPARE_TO_DASH:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "PrepareDown", false);
			break;

		case HULK_ANIME_STATE.STATE_PREPARE_TO_JUMP:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "PrepareUp", false);
			break;

		case HULK_ANIME_STATE.STATE_DASH:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "Charge", true);
			break;

		case HULK_ANIME_STATE.STATE_JUMP:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "JumpUp", false);
			break;

		case HULK_ANIME_STATE.STATE_CHARGE_HIT:
			// Unlike the other cases, this one keeps the current pose rather than resetting to the
			// setup pose before the hit animation.
			_anime.Reset ();
			_anime.state.SetAnimation (0, "ChargeHit", false);
			break;

		case HULK_ANIME_STATE.STATE_JUMP_HIT:
			_anime.Reset ();
			_anime.skeleton.SetToSetupPose ();
			_anime.state.SetAnimation (0, "Beat", false);
			break;
		}
	}

	int ListIdx {
		get {
			// HP 3 reads index 2 of each per-phase list, and the last heart reads index 0.
			return HP - 1;
		}
	}

}
