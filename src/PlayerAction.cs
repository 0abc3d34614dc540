/*
 * Controls a player that switches between four colored forms, each with its own game object and a
 * child collider, and tracks flight stamina, hurt invulnerability, shot cooldown, pickups, tunnel
 * blocking and the win sequence. Input handlers such as the switch methods, Jump and the
 * UseSpecial trio change _monkeyState through setState, which shows one form object and collider
 * for every state except NONE and DEAD. Collision scripts report overlaps through EnterTrigger and
 * EnterTunnel, and CEMFixedUpdate checks those maps against the active body collider to apply
 * tunnel stops, damage, pickups, end point and boss triggers, then drops colliders that no longer
 * overlap. CEMUpdate spends or recharges fly stamina and counts down timers each frame. Awake must
 * run before Start, because the first setState in Start uses the objects and maps Awake fills, and
 * the win UI appears only after both coroutines started by EndGame have reported back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each color has a normal state plus ability states, and setState groups them so several states
/// share one object. For example, BLUE_FLY and BLUE_GLIDE both show the fly object.
/// </summary>
public enum MONKEY_STATE
{
    NONE,
    RED_NORMAL,
    RED_ATTACK,
    BLUE_NORMAL,
    BLUE_FLY,
    BLUE_GLIDE,
    YELLOW_NORMAL,
    YELLOW_DIG,
    PURPLE_NORMAL,
    PURPLE_CRUSH,
    DEAD
}

/// <summary>
/// Declaration order matters because CEMFixedUpdate compares these values with &gt;, keeping the
/// smallest blocking tunnel, so TYPE_SMALL must stay below TYPE_MEDIUM and TYPE_LARGE.
/// </summary>
public enum STUCK_TYPE
{
    TYPE_NONE,
    TYPE_SMALL,
    TYPE_MEDIUM,
    TYPE_LARGE
}

// Random notes: 
// LateUpdate is the last update call in a frame

public class PlayerAction : GameObjBase 
{
    // Public variables 
    public float FlyStrength;
    public float FlyStrengthUpgraded;
    /// <summary>
    /// Stamina regained per second in every state other than BLUE_FLY, capped at FlyStrength.
    /// </summary>
    public float RechargeSpeedPerSecond;
    /// <summary>
    /// Stamina spent per second in BLUE_FLY; at 30 per second and 60 frames per second, each frame
    /// spends 0.5.
    /// </summary>
    public float DeductSpeedPerSecond;
    public GameObject BulletPrefab;
    /// <summary>
    /// Seconds between shots. Shoot sets _shootTC to this value and CEMUpdate counts it down to
    /// exactly 0.
    /// </summary>
    public float NormalShootCD;
    public float UpgradeShootCD;
    /// <summary>
    /// Seconds after an accepted hit during which TakeDamage ignores further damage.
    /// </summary>
    public float HurtInvulerabilityInSecond;
    /// <summary>
    /// Awake reads the two particle systems used for the form-switch effect from this object.
    /// </summary>
    public GameObject SwitchParticleObj;
    /// <summary>
    /// Every clip below is played through PlaySfx, which skips any clip left unassigned.
    /// </summary>
    public AudioClip SwitchToRedSfx;
    public AudioClip SwitchToBlueSfx;
    public AudioClip SwitchToYellowSfx;
    public AudioClip SwitchToPurpleSfx;
    public AudioClip SwitchMonkeySfx;
    public AudioClip DieSfx;
    public AudioClip LandSfx;
    public AudioClip PropelSfx1;
    public AudioClip PropelSfx2;
    public AudioClip MushroomBounce;
    public AudioClip EndPointSfx;
    public AudioClip DestroyBarrierSfx;
    public AudioClip DestroyGrassSfx;
    public AudioClip DestroyWoodSfx;
    public AudioClip EatBananaSfx;
    public AudioClip EatHeartSfx;
    public AudioClip EatASPSfx;

    // Private variables 
    bool _isFlyPressed;
    /// <summary>
    /// Remaining flight stamina, kept in the range 0 to FlyStrength by CEMUpdate. The UI bar shows
    /// it as a fraction of FlyStrength.
    /// </summary>
    float _currFlyStrength;
    /// <summary>
    /// True while a dig is held. setState clears it on every real state change, and while it is set
    /// CEMFixedUpdate lets the player through a blocking tunnel.
    /// </summary>
    bool _isDigPressed;
    /// <summary>
    /// Shot cooldown in seconds; Shoot fires only when it equals 0.
    /// </summary>
    float _shootTC;
    /// <summary>
    /// Set by an accepted hit and cleared by CEMUpdate once _hurtTime passes the invulnerability
    /// time.
    /// </summary>
    bool _isHurt;
    float _hurtTime;

    // Game Object variables 
    GameObject _redMonkey;
    GameObject _blueMonkey;
    GameObject _blueMonkeyFly;
    GameObject _yellowMonkey;
    GameObject _yellowMonkeyDig;
    GameObject _purpleMonkey;
    /// <summary>
    /// Maps each form object to its child named Collider. setEnableMonkey toggles a form and its
    /// collider together, and SetAllColliderEnable walks every value.
    /// </summary>
    Dictionary<GameObject, GameObject> _colliderMap;
    //---------------

    // state variables 
    MONKEY_STATE _monkeyState;
    //---------------

    // Components for easy access
    PlayerMovement _pmScript;
    /// <summary>
    /// Triggers currently reported as overlapping. Only the keys matter, since the stored bool is
    /// always true, and EnterTrigger keeps each key unique.
    /// </summary>
    Dictionary<Collider2D, bool> _enteredTriggerMap;
    /// <summary>
    /// Tunnels currently reported as overlapping, kept the same way as the trigger map.
    /// </summary>
    Dictionary<Collider2D, bool> _enteredTunnelMap;
    /// <summary>
    /// Colliders queued for removal. They are removed after the loop ends because a Dictionary
    /// cannot be changed while it is being enumerated.
    /// </summary>
    List<Collider2D> _gcTriggerList;
    List<Collider2D> _gcTunnelList;
    /// <summary>
    /// Collider child of the form most recently enabled by setEnableMonkey; CEMFixedUpdate reads
    /// its PlayerCollider body bounds.
    /// </summary>
    GameObject _activeColliderObj;
    /// <summary>
    /// Animation component of the shown form, replaced each time setEnableMonkey enables a form.
    /// </summary>
    PlayerAnimation _activeAnimeController;
    StaticController _staticController;
    BtnBehaviour _btnBehaviour;
    ParticleSystem _switchParticle1;
    ParticleSystem _switchParticle2;
    //---------------

    // Winning variables
    bool _hasWon;
    int _bananaCount;
    int _enemiesBeaten;
    /// <summary>
    /// IDs of collected ASP items in pickup order. Its Count is the value sent to the UI.
    /// </summary>
    List<string> _retrievedASPIdList;
    /// <summary>
    /// This flag and the next track the two halves of the win sequence. CheckWinEffectFinished
    /// shows the win UI only once both are true, in whichever order they finish.
    /// </summary>
    bool _winBlowHeartFinished;
    bool _winRunAwayFinished;
    //------------------

    // Suppress input while transitioning
    bool _isSuppressed;

    // stuck variables
    STUCK_TYPE _stuckType;

    // Boss stage
    bool _isBossStage;
    //-------------

    //audio source
    AudioSource _audioSrc;

	// ****Monobehaviour event functions****
	// =========================

    protected override void Awake() 
    {       
        base.Awake();

        // Every tag must match an object in the scene. A missing form leaves null here, and the
        // FindChild calls below then throw.
        _pmScript = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
        _redMonkey = GameObject.FindGameObjectWithTag("Red");
        _blueMonkey = GameObject.FindGameObjectWithTag("Blue");
        _blueMonkeyFly = GameObject.FindGameObjectWithTag("BlueFly");
        _yellowMonkey = GameObject.FindGameObjectWithTag("Yellow");
        _yellowMonkeyDig = GameObject.FindGameObjectWithTag("YellowDig");
        _purpleMonkey = GameObject.FindGameObjectWithTag("Purple");

        _colliderMap = new Dictionary<GameObject, GameObject>();
        // Each form needs a direct child named Collider, or the .gameObject access throws.
        _colliderMap[_redMonkey] = _redMonkey.transform.FindChild("Collider").gameObject;
        _colliderMap[_blueMonkey] = _blueMonkey.transform.FindChild("Collider").gameObject;
        _colliderMap[_blueMonkeyFly] = _blueMonkeyFly.transform.FindChild("Collider").gameObject;
        _colliderMap[_yellowMonkey] = _yellowMonkey.transform.FindChild("Collider").gameObject;
        _colliderMap[_yellowMonkeyDig] = _yellowMonkeyDig.transform.FindChild("Collider").gameObject;
        _colliderMap[_purpleMonkey] = _purpleMonkey.transform.FindChild("Collider").gameObject;

        _enteredTriggerMap = new Dictionary<Collider2D, bool>();
        _enteredTunnelMap = new Dictionary<Collider2D, bool>();
        _gcTriggerList = new List<Collider2D>();
        _gcTunnelList = new List<Collider2D>();

        // NONE differs from every real state, so the first setState call in Start runs its full
        // enable and disable pass.
        _monkeyState = MONKEY_STATE.NONE;

        _isFlyPressed = false;
        // The player starts with full flight stamina.
        _currFlyStrength = FlyStrength;
        _isHurt = false;
        _hurtTime = 0;
        _shootTC = 0;
        _isDigPressed = false;
        _hasWon = false;
        _isSuppressed = false;

        _switchParticle1 = SwitchParticleObj.GetComponent<ParticleSystem>();
        _switchParticle2 = SwitchParticleObj.GetComponentInChildren<ParticleSystem>();
        var pSR1 = _switchParticle1.GetComponent<ParticleSystemRenderer>();
        var pSR2 = _switchParticle2.GetComponent<ParticleSystemRenderer>();
        // Both switch particle renderers draw on the Player sorting layer, with the first at order
        // 10, above the second at 9.
        pSR1.sortingLayerName = "Player";
        pSR2.sortingLayerName = "Player";
        pSR1.sortingOrder = 10;
        pSR2.sortingOrder = 9;

        _retrievedASPIdList = new List<string>();
        _bananaCount = 0;
        _enemiesBeaten = 0;
        _winBlowHeartFinished = false;
        _winRunAwayFinished = false;

        _stuckType = STUCK_TYPE.TYPE_NONE;
        _isBossStage = false;

        _audioSrc = GetComponent<AudioSource>();
    }

    // Use this for initialization
    protected override void Start() 
    {       
        base.Start();
        // These UI lookups happen in Start, after every object's Awake has run, so the components
        // they reach are set up.
        _staticController = GameObject.FindGameObjectWithTag("StaticCanvas").GetComponent<StaticController>();
        _btnBehaviour = GameObject.FindGameObjectWithTag("UIBtnController").GetComponent<BtnBehaviour>();

        // default to red monkey
        setState(MONKEY_STATE.RED_NORMAL);
    }

    /// <summary>
    /// Runs the physics-step checks against the active form's body collider, first for tunnels and
    /// then for triggers.
    /// </summary>
    protected override void CEMFixedUpdate() 
    {
        base.CEMFixedUpdate();

        var bodyCollider = _activeColliderObj.GetComponent<PlayerCollider>().BodyCollider;

        // tunnel collider part
        // find the smallest tunnel player is colliding with (tunnel width is exactly the same as the player's collider's width)
        if (_enteredTunnelMap.Count > 0)
        {
            var stuck = false;
            // Starts at TYPE_LARGE and is lowered to the smallest blocking tunnel. A blocking
            // TunnelBig never lowers it, so being stuck only there reports TYPE_LARGE. Example: a
            // blocking TunnelMedium plus a blocking TunnelSmall gives TYPE_SMALL.
            _stuckType = STUCK_TYPE.TYPE_LARGE;

            foreach (KeyValuePair<Collider2D, bool> entry in _enteredTunnelMap)
            {
                Collider2D enteredTunnel = entry.Key;

                // if the collider is not colliding, add it to list to be freed
                if (!enteredTunnel.bounds.Intersects(bodyCollider.bounds))
                {
                    // A tunnel whose bounds no longer meet the body is queued and skipped, so it
                    // cannot cause a stop this step.
                    _gcTunnelList.Add(enteredTunnel);
                    continue;
                }

                if (enteredTunnel.tag == "TunnelSmall")
                {
                    if (!CanPassTunnel(enteredTunnel.tag))
                    {
                        stuck = true;
                        if (_stuckType > STUCK_TYPE.TYPE_SMALL)
                            _stuckType = STUCK_TYPE.TYPE_SMALL;
                    }
                }
                else if (enteredTunnel.tag == "TunnelMedium")
                {
                    if (!CanPassTunnel(enteredTunnel.tag))
                    {
                        stuck = true;
                        if (_stuckType > STUCK_TYPE.TYPE_MEDIUM)
                            _stuckType = STUCK_TYPE.TYPE_MEDIUM;
                    }
                }
                else if (enteredTunnel.tag == "TunnelBig")
                {
                    if (!CanPassTunnel(enteredTunnel.tag))
                    {
                        stuck = true;
                    }
                }
            }

            // There are three outcomes. If nothing blocks, movement resumes. If something blocks
            // and no dig is held, movement stops with the stuck type and every form collider is
            // turned off. If something blocks while a dig is held, it is treated as passing.
            if (!stuck)
            {
                _pmScript.ResumeMovement();
                SetAllColliderEnable(true);
                _stuckType = STUCK_TYPE.TYPE_NONE;
            }
            else if (!_isDigPressed)
            {
                // While stopped, the colliders stay off until a later step finds no blocking
                // tunnel and turns them back on.
                _pmScript.StopMovement(_stuckType);
                SetAllColliderEnable(false);
            }
            else
            {
                _pmScript.ResumeMovement();
                SetAllColliderEnable(true);
                _stuckType = STUCK_TYPE.TYPE_NONE;
            }

            // free items that are out of body collider
            if (_gcTunnelList.Count > 0)
            {
                foreach (var item in _gcTunnelList)
                {
                    // LeaveTunnel ignores colliders that are already gone.
                    LeaveTunnel(item);
                }

                _gcTunnelList.Clear();
            }
        }

        if (_enteredTriggerMap.Count > 0)
        {
            foreach (KeyValuePair<Collider2D, bool> entry in _enteredTriggerMap)
            {
                Collider2D enteredTrigger = entry.Key;

                // A hostile trigger is handled and then the loop breaks, so at most one hostile
                // hit applies per physics step. Entries after it in the map wait for the next
                // step.
                if (enteredTrigger.tag == "Spike" 
                    || enteredTrigger.tag == "Enemy"
                    || enteredTrigger.tag == "HulkShooting")
                {
                    HitHostileObj(enteredTrigger.gameObject);

                    _gcTriggerList.Add(enteredTrigger);

                    break;
                }
                else if (enteredTrigger.tag == "Banana")
                {
                    // count the bananas here so we can send it to static canvas
                    GetBanana(enteredTrigger.gameObject);

                    // Pickups are queued right after being eaten, so each counts once even if it
                    // still overlaps on the next step.
                    _gcTriggerList.Add(enteredTrigger);
                }
                else if (enteredTrigger.tag == "Heart")
                {
                    GetHeart(enteredTrigger.gameObject);

                    _gcTriggerList.Add(enteredTrigger);
                }
                else if (enteredTrigger.tag == "ASP")
                {
                    GetASP(enteredTrigger.gameObject);

                    _gcTriggerList.Add(enteredTrigger);
                }
                else if (enteredTrigger.tag == "DragDeath")
                {
                    // Drag and gravity are reset on the movement script before DEAD, which starts
                    // dying and turns off all colliders.
                    _pmScript.ResetDragDeath();
                    _pmScript.ResetGravity();
                    setState(MONKEY_STATE.DEAD);

                    _gcTriggerList.Add(enteredTrigger);
                }
                else if (enteredTrigger.tag == "EndPoint")
                { 
                    var endPoint = enteredTrigger.gameObject.GetComponentInChildren<EndPointScript>();
                    endPoint.TriggerEndPoint();
                    PlaySfx(EndPointSfx);
                    
                    // In a boss stage the end point still plays its effect and sound but does not
                    // start the win sequence.
                    if (!_isBossStage)
                        EndGame(enteredTrigger.gameObject);

                    _gcTriggerList.Add(enteredTrigger);
                }
                else if (enteredTrigger.tag == "BossTrigger")
                {
                    // Starts the boss fight, then stops the AudioSource on the ControlCenter
                    // object. The trigger is queued, so this runs once per entry.
                    var bossCC = GameObject.FindGameObjectWithTag("BossControlCenter");
                    bossCC.GetComponent<BossControlCenter>().StartBossFight();

                    // stop bgm
                    var mainCC = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<AudioSource>();
                    mainCC.Stop();

                    _gcTriggerList.Add(enteredTrigger);
                }

                // if the collider is not colliding, add it to list to be freed
                if (!enteredTrigger.bounds.Intersects(bodyCollider.bounds))
                {
                    // Every entry reached is checked, including ones handled above, so a collider
                    // can be queued twice. LeaveTrigger ignores keys already removed.
                    _gcTriggerList.Add(enteredTrigger);  
                }
            }
                
            // free items that are out of body collider
            if (_gcTriggerList.Count > 0)
            {
                foreach (var item in _gcTriggerList)
                {
                    LeaveTrigger(item);
                }

                _gcTriggerList.Clear();
            }
        }
    }

    /// <summary>
    /// Each frame this spends or recharges fly stamina, updates the stamina bar, and counts down
    /// the hurt and shot timers. After a win or during a transition it returns early, freezing
    /// stamina and timers.
    /// </summary>
    protected override void CEMUpdate() 
    {
        base.CEMUpdate();

        if (_hasWon || _isSuppressed)
            return;

        switch (_monkeyState) 
        {
            case MONKEY_STATE.BLUE_FLY:
            {
                if (_currFlyStrength > 0)
                {
                    var currFrameDeduct = DeductSpeedPerSecond * Time.deltaTime;

                    // calculate how much percentage of the fly is available this frame
                    var propolPercent = (_currFlyStrength > currFrameDeduct) ? 1 : _currFlyStrength / currFrameDeduct;

                    _currFlyStrength -= currFrameDeduct;

                    if (_currFlyStrength < 0)
                    {
                        _currFlyStrength = 0;
                    }

                    _pmScript.Fly(propolPercent);
                }
                
                break;
            }
            default:
            {
                // Every state other than BLUE_FLY recharges, including gliding and DEAD. At 10 per
                // second, a 0.016 s frame adds 0.16.
                _currFlyStrength += RechargeSpeedPerSecond * Time.deltaTime;

                if (_currFlyStrength > FlyStrength)
                {
                    _currFlyStrength = FlyStrength;
                }
                break;
            }
        }
        
        // The bar receives a fraction from 0 to 1, which requires a nonzero FlyStrength.
        _staticController.updateBarMask(_currFlyStrength / FlyStrength);

        // deal with hurtings
        if (_isHurt)
        {
            _hurtTime += Time.deltaTime;

            // Invulnerability ends on the first frame whose accumulated time exceeds
            // HurtInvulerabilityInSecond, and the timer restarts at 0 for the next hit.
            if (_hurtTime > HurtInvulerabilityInSecond)
            {
                _hurtTime = 0;
                _isHurt = false;
            }
        }

        if (_shootTC > 0)
        {
            _shootTC -= Time.deltaTime;

            // Clamped to exactly 0 because Shoot tests _shootTC == 0; a small negative value would
            // block shooting.
            if (_shootTC < 0)
            {
                _shootTC = 0;
            }
        }
    }

    /// <summary>
    /// At the end of the frame, drops colliders queued outside the physics step, such as the grass
    /// trigger that DigPressed breaks.
    /// </summary>
    protected override void CEMLateUpdate()
    {
        base.CEMLateUpdate();

        foreach (var item in _gcTriggerList)
        {
            LeaveTrigger(item);
        }

        _gcTriggerList.Clear();
    }
	// *********************

    void EndGame(GameObject obj)
    {
        // _hasWon stops a second end point or a repeated trigger from restarting the sequence.
        // Once it is set, CEMUpdate also stops running.
        if (!_hasWon)
        {
            _hasWon = true;

            _pmScript.StopCameraChase();
            _btnBehaviour.StartWinEffect();
            _staticController.StartWinAnimation();
            _btnBehaviour.SetDisable(true);
            // The two coroutines run in parallel. The heart sequence starts after 1 s and reports
            // through callbacks, and the run-away half sets its flag after 3 s.
            StartCoroutine(WaitAndStartBlowHeart());
            StartCoroutine(WaitAndShowWinUI());
        }       
    }

    IEnumerator WaitAndStartBlowHeart()
    {
        yield return new WaitForSeconds(1f);
        // The static controller is handed BlowHeartCB for bonuses and BlowHeartFinishedCB for
        // completion.
        _staticController.StartBlowHeartSequence(BlowHeartCB, BlowHeartFinishedCB);
    }

    IEnumerator WaitAndShowWinUI()
    {
        yield return new WaitForSeconds(3);
        _btnBehaviour.ShowSkipWin();
        // Marks the run-away half done, then checks whether the heart half has already finished.
        _winRunAwayFinished = true;
        Debug.Log("Run Away Finished");
        CheckWinEffectFinished();
    }

    public void BlowHeartCB()
    {
        // Each call adds WinBlowHeartBonus to both the local count and the UI, keeping the two
        // totals in step.
        _bananaCount += mWorldConstants.WinBlowHeartBonus;
        _staticController.AddBanana(mWorldConstants.WinBlowHeartBonus);
    }

    public void BlowHeartFinishedCB()
    {
        _winBlowHeartFinished = true;
        Debug.Log("Blow Heart Finished");
        CheckWinEffectFinished();     
    }

    void CheckWinEffectFinished()
    {
        // The two flags are set by different paths, so whichever path finishes second shows the
        // win UI and hides the skip button.
        if (_winBlowHeartFinished && _winRunAwayFinished)
        {
            Debug.Log("Show Win Effects");
            _btnBehaviour.Win();
            _btnBehaviour.HideSkipWin();
        }        
    }

    void GetBanana(GameObject bananaObj)
    {
        // The object must carry an EatableItemBase. Eating it, counting one banana and updating
        // the UI happen together.
        var item = bananaObj.GetComponent<EatableItemBase>();
        item.Eat();

        _bananaCount += 1;
        _staticController.AddBanana(1);
        PlaySfx(EatBananaSfx);
    }

    void GetHeart(GameObject heartObj)
    {
        var item = heartObj.GetComponent<EatableItemBase>();
        item.Eat();

        // A heart restores HP through the static controller, which holds the HP value.
        _staticController.AddHP();
        PlaySfx(EatHeartSfx);
    }

    void GetASP(GameObject ASPObj)
    {
        var item = ASPObj.GetComponent<ASPItem>();
        item.Eat();

        // The count sent to the UI is the list length after the new ID is appended.
        _retrievedASPIdList.Add(item.ItemID);
        _staticController.SetASP(_retrievedASPIdList.Count);
        PlaySfx(EatASPSfx);
    }

    /// <summary>
    /// Spikes deal damage type 1, live enemies are hit and deal type 0, dead enemies deal nothing,
    /// and HulkShooting deals type 0. The hit animation on the button UI plays in every case, even
    /// when TakeDamage ignores the hit.
    /// </summary>
    public void HitHostileObj(GameObject enemyObj)
    {
        if (enemyObj.tag == "Spike")
        {
            TakeDamage(1);
        }
        else if (enemyObj.tag == "Enemy")
        {
            var enb = enemyObj.GetComponent<EnemyBase>();

            if (!enb.IsDead)
            {
                enemyObj.GetComponent<EnemyBase>().Hit();

                TakeDamage(0);
            }
        }
        else if (enemyObj.tag == "HulkShooting")
        {
            TakeDamage(0);
        }

        _btnBehaviour.ShowHitAnime(_monkeyState);
    }

    // damageType 0: default, 1: spike, 2: shooting
    public void TakeDamage(int damageType)
    {
        // Hits are ignored during invulnerability or while the shown form's animation is
        // STATE_CRUSH. Every accepted hit costs exactly 1 HP whatever its type, and the type only
        // picks the animation.
        if (!_isHurt && _activeAnimeController.State != PlayerAnimationState.STATE_CRUSH)
        {
            _isHurt = true;
            _hurtTime = 0;

            _staticController.deductHP(1);

            int animState = PlayerAnimationState.STATE_HURT;

            switch (damageType)
            {
                case 2:
                {
                    animState = PlayerAnimationState.STATE_SLIP;
                    break;
                }
                case 1:
                {
                    animState = PlayerAnimationState.STATE_SPIKE;
                    break;
                }
                default:
                {
                    animState = PlayerAnimationState.STATE_HURT; 
                    break;
                }
            }

            // The dig form keeps its current animation when hit.
            if (_monkeyState != MONKEY_STATE.YELLOW_DIG)
            {
                _activeAnimeController.SetState(animState);
            }


            if (_staticController.HP <= 0)
            {
                // At 0 HP, a digging or flying form first returns to its normal form, because the
                // DEAD case in setState does not change which form object is shown.
                if (_monkeyState == MONKEY_STATE.YELLOW_DIG)
                {
                    setState(MONKEY_STATE.YELLOW_NORMAL);
                }
                else if (_monkeyState == MONKEY_STATE.BLUE_FLY)
                {
                    setState(MONKEY_STATE.BLUE_NORMAL);
                }

                setState(MONKEY_STATE.DEAD);
            }
        }
    }


    /// <summary>
    /// Maps a stuck size to its animation on the shown form; TYPE_NONE changes nothing.
    /// </summary>
    public void Stuck(STUCK_TYPE stuckType)
    {
        switch (stuckType)
        {
            case STUCK_TYPE.TYPE_SMALL:
            {
                _activeAnimeController.SetState(PlayerAnimationState.STATE_STUCK_SMALL);
                break;
            }
            case STUCK_TYPE.TYPE_MEDIUM:
            {
                _activeAnimeController.SetState(PlayerAnimationState.STATE_STUCK_MEDIUM);
                break;
            }
            case STUCK_TYPE.TYPE_LARGE:
            {
                _activeAnimeController.SetState(PlayerAnimationState.STATE_STUCK_LARGE);
                break;
            }
            default:
            {
                break;
            }
        }
    }
    
    /// <summary>
    /// Does nothing when the state is unchanged, so repeated calls do not reset the dig flag,
    /// gravity or animation. Otherwise it shows one form for every state except NONE and DEAD, and
    /// then resets gravity.
    /// </summary>
    void setState(MONKEY_STATE state) 
    {
        if (state != _monkeyState) 
        {
            // Because the flag is cleared here, UseSpecialBegin enters YELLOW_DIG before
            // DigPressed raises it. The reverse order would clear the flag straight away.
            _isDigPressed = false;
            _monkeyState = state;

            switch (_monkeyState) 
            {
                // Both red states share the red object, just as the purple states share theirs.
                case MONKEY_STATE.RED_NORMAL:
                case MONKEY_STATE.RED_ATTACK:
                {
                    // setEnableMonkey updates the active collider and animation only when
                    // enabling, so the single true call in each case decides them whatever its
                    // position.
                    setEnableMonkey(_redMonkey, true);
                    setEnableMonkey(_blueMonkey, false);
                    setEnableMonkey(_blueMonkeyFly, false);
                    setEnableMonkey(_yellowMonkey, false);
                    setEnableMonkey(_yellowMonkeyDig, false);
                    setEnableMonkey(_purpleMonkey, false);
                    break;
                }
                case MONKEY_STATE.BLUE_NORMAL:
                {
                    setEnableMonkey(_redMonkey, false);
                    setEnableMonkey(_blueMonkey, true);
                    setEnableMonkey(_blueMonkeyFly, false);
                    setEnableMonkey(_yellowMonkey, false);
                    setEnableMonkey(_yellowMonkeyDig, false);
                    setEnableMonkey(_purpleMonkey, false);
                    break;
                }
                case MONKEY_STATE.BLUE_GLIDE:
                case MONKEY_STATE.BLUE_FLY:
                {
                    setEnableMonkey(_redMonkey, false);
                    setEnableMonkey(_blueMonkey, false);
                    setEnableMonkey(_blueMonkeyFly, true);
                    setEnableMonkey(_yellowMonkey, false);
                    setEnableMonkey(_yellowMonkeyDig, false);
                    setEnableMonkey(_purpleMonkey, false);
                    break;
                }
                case MONKEY_STATE.YELLOW_NORMAL:
                {
                    setEnableMonkey(_redMonkey, false);
                    setEnableMonkey(_blueMonkey, false);
                    setEnableMonkey(_blueMonkeyFly, false);
                    setEnableMonkey(_yellowMonkey, true);
                    setEnableMonkey(_yellowMonkeyDig, false);
                    setEnableMonkey(_purpleMonkey, false);
                    break;
                }
                case MONKEY_STATE.YELLOW_DIG:
                {
                    setEnableMonkey(_redMonkey, false);
                    setEnableMonkey(_blueMonkey, false);
                    setEnableMonkey(_blueMonkeyFly, false);
                    setEnableMonkey(_yellowMonkey, false);
                    setEnableMonkey(_yellowMonkeyDig, true);
                    setEnableMonkey(_purpleMonkey, false);
                    break;
                }
                case MONKEY_STATE.PURPLE_NORMAL:
                case MONKEY_STATE.PURPLE_CRUSH:
                {
                    setEnableMonkey(_redMonkey, false);
                    setEnableMonkey(_blueMonkey, false);
                    setEnableMonkey(_blueMonkeyFly, false);
                    setEnableMonkey(_yellowMonkey, false);
                    setEnableMonkey(_yellowMonkeyDig, false);
                    setEnableMonkey(_purpleMonkey, true);
                    break;
                }
                case MONKEY_STATE.DEAD:
                {
                    // DEAD leaves the current form visible, starts the dying sequence and turns
                    // off every form collider.
                    _pmScript.StartDying();
                    SetAllColliderEnable(false);
                    PlaySfx(DieSfx);
                    break;
                }
            }

            // Gravity is reset after every real state change, whichever branch ran.
            _pmScript.ResetGravity();
        }
    }

    /// <summary>
    /// target must be one of the six keys in _colliderMap, or the lookup throws
    /// KeyNotFoundException.
    /// </summary>
    void setEnableMonkey(GameObject target, bool isEnable)
    {
        target.SetActive(isEnable);

        var collider = _colliderMap[target];
        collider.SetActive(isEnable);

        // if the new monkey is a real one then switch animation info
        if (isEnable)
        {
            _activeColliderObj = collider;
            _activeAnimeController = target.GetComponent<PlayerAnimation>();
            // Lets the animation play clips through this object's AudioSource.
            _activeAnimeController.PlayAudioCB = this.PlaySfx;
            // Every newly shown form starts in the running animation, so callers that want another
            // animation set it after setState.
            _activeAnimeController.SetState(PlayerAnimationState.STATE_RUNNING);
        }
    }

    public void PlayPropelSfx()
    {
        // Picks one of the two propel clips with equal odds, and the bounce clip plays on top.
        float rValue = Random.Range(0f, 1f);
        AudioClip clip = (rValue > 0.5f) ? PropelSfx1 : PropelSfx2;
        PlaySfx(clip);
        PlaySfx(MushroomBounce);
    }

    void PlaySfx(AudioClip clip)
    {
        // PlayOneShot lets clips overlap on the single AudioSource.
        if (clip != null)
            _audioSrc.PlayOneShot(clip);
    }

    void PlaySwitchParticle()
    {
        _switchParticle1.Play();
        _switchParticle2.Play();
    }

    public GameObject GetActiveColliderObj()
    {
        return _activeColliderObj;
    }

	 // ******* Special Actions *******
    IEnumerator WaitToSwitch(MONKEY_STATE state)
    {
        // The form changes 0.1 s after the sound and particle begin; a death in between cancels
        // the pending switch.
        yield return new WaitForSeconds(0.1f);
        // Each quick switch starts its own coroutine, so the last one to finish decides the form.
        if (_monkeyState != MONKEY_STATE.DEAD)
            setState(state);
    }

    /// <summary>
    /// Cancels abilities before a form change: a held flight becomes a glide on the movement
    /// script, and the dig flag is dropped.
    /// </summary>
    public void SwitchReset()
    {
        _pmScript.ResetGravity();

        if (_isFlyPressed)
        {
            _isFlyPressed = false;
            _pmScript.Glide();
        }

        if (_isDigPressed)
        {
            _isDigPressed = false;
        }
    }

    /// <summary>
    /// Sound, reset and particles happen at once, and the form itself changes 0.1 s later through
    /// WaitToSwitch. The other three switch methods follow the same order with their own clip and
    /// target state.
    /// </summary>
    public void switchToRed() 
    {
        if (_monkeyState == MONKEY_STATE.DEAD)
            return;

        PlaySfx(SwitchToRedSfx);
        PlaySfx(SwitchMonkeySfx);
        SwitchReset();
        PlaySwitchParticle();
        StartCoroutine(WaitToSwitch(MONKEY_STATE.RED_NORMAL));
    }

    public void switchToBlue() 
    {
        if (_monkeyState == MONKEY_STATE.DEAD)
            return;

        PlaySfx(SwitchToBlueSfx);
        PlaySfx(SwitchMonkeySfx);
        SwitchReset();
        PlaySwitchParticle();
        StartCoroutine(WaitToSwitch(MONKEY_STATE.BLUE_NORMAL));
    }

    public void switchToPurple() 
    {
        if (_monkeyState == MONKEY_STATE.DEAD)
            return;

        PlaySfx(SwitchToPurpleSfx);
        PlaySfx(SwitchMonkeySfx);
        SwitchReset();
        PlaySwitchParticle();
        StartCoroutine(WaitToSwitch(MONKEY_STATE.PURPLE_NORMAL));
    }

    public void switchToYellow() 
    {
        if (_monkeyState == MONKEY_STATE.DEAD)
            return;

        PlaySfx(SwitchToYellowSfx);
        PlaySfx(SwitchMonkeySfx);
        SwitchReset();
        PlaySwitchParticle();
        StartCoroutine(WaitToSwitch(MONKEY_STATE.YELLOW_NORMAL));
    }
	 //***************************

	
	// **** Character state handling ****
    public void Jump() 
    {
        // No jump while flying, gliding, digging or dead; every other state passes the request to
        // the movement script.
        if (_monkeyState == MONKEY_STATE.BLUE_FLY 
            || _monkeyState == MONKEY_STATE.BLUE_GLIDE
            || _monkeyState == MONKEY_STATE.YELLOW_DIG
            || _monkeyState == MONKEY_STATE.DEAD)
        {
            return;
        }

        _pmScript.Jump();
    }

    // not affect purple nor red
    public void Landed()
    {
        // A blue flyer or glider lands back in BLUE_NORMAL, and a yellow form landing with dig
        // held goes into YELLOW_DIG. Every landing plays the landing sound.
        if (_monkeyState == MONKEY_STATE.BLUE_FLY
            || _monkeyState == MONKEY_STATE.BLUE_GLIDE)
        {
            setState(MONKEY_STATE.BLUE_NORMAL);
            // Cleared after setState, because setState does not touch the fly flag.
            _isFlyPressed = false;
        }
        else if (_monkeyState == MONKEY_STATE.YELLOW_NORMAL && _isDigPressed)
        {
            setState(MONKEY_STATE.YELLOW_DIG);
            _activeAnimeController.SetState(PlayerAnimationState.STATE_DIG_SUCCESS);
        }

        // Skipped after a successful dig, so the dig animation set above is not overwritten by
        // running.
        if (_activeAnimeController.State != PlayerAnimationState.STATE_DIG_SUCCESS)
            _activeAnimeController.SetState(PlayerAnimationState.STATE_RUNNING);

        PlaySfx(LandSfx);
    }

    public void inAirUp()
    {
        // Going up ends a dig through setState(YELLOW_NORMAL), which clears the flag only if the
        // state actually changes.
        if (_isDigPressed)
        {
            setState(MONKEY_STATE.YELLOW_NORMAL);
        }

        // Every form takes the rising animation here, even in states the movement script would not
        // let jump.
        _activeAnimeController.SetState(PlayerAnimationState.STATE_UPING);
    }

    public void inAirDoubleUp()
    {
        _activeAnimeController.SetState(PlayerAnimationState.STATE_SECOND_UPING);
    }

    public void inAirDown()
    {
        if (_isDigPressed)
        {
            setState(MONKEY_STATE.YELLOW_NORMAL);
        }

        // Keeps the drop animation that DigPressed starts when breaking ground, so the fall
        // through broken grass is not replaced by a plain fall.
        if(_activeAnimeController.State != PlayerAnimationState.STATE_DIG_DROP)
            _activeAnimeController.SetState(PlayerAnimationState.STATE_DOWNING);
    }
    //*********************

    public void DigPressed()
    {
        // Scans the overlapping triggers and stops at the first grass, wood or rock entry.
        // Breakable grass breaks, wood or rock fails the dig, and no match lets the form submerge.
        // Dictionary order decides which applies when several overlap.
        _isDigPressed = true;

        bool digGrass = false;
        bool canDig = true;
        bool canSubmerge = true;
        // two situations

        // 1. below his body: sodden (wood, rock)
        // 2. not below his body: break ground

        // to break: broken grass, 

        // get the bucket
        foreach (KeyValuePair<Collider2D, bool> entry in _enteredTriggerMap)
        {
            Collider2D colliedTrigger = entry.Key;

            if (colliedTrigger.tag == "BreakableGrass")
            {
                // Example: finding grass gives digGrass true and canSubmerge false, which leads to
                // the breakground branch below.
                digGrass = true;
                canSubmerge = false;
                canDig = true;
                _gcTriggerList.Add(colliedTrigger);

                // Get the stage object
                var bgObj = colliedTrigger.transform.parent.gameObject;
                // Turns off the parent's EdgeCollider2D and destroys every InteractiveObjScript
                // beneath it. The grass trigger was queued above and is dropped in CEMLateUpdate.
                bgObj.GetComponent<EdgeCollider2D>().enabled = false;
                var objs = bgObj.GetComponentsInChildren<InteractiveObjScript>();
                foreach (var io in objs)
                {
                    io.Destroy();
                }

                PlaySfx(DestroyGrassSfx);
                break;
            }
            else if (colliedTrigger.tag == "BreakableWood" || colliedTrigger.tag == "RockTerrain")
            {
                canDig = false;
                canSubmerge = false;
                break;
            }
        }

        // With no grass, wood or rock, canDig and canSubmerge stay true and the form submerges.
        // With grass it breaks ground. With wood or rock, canDig is false and the dig fails.
        if (canDig)
        {
            if (canSubmerge)
            {
                Debug.Log("Submerge");
                // When called from UseSpecialBegin, the state is already YELLOW_DIG, so this
                // setState is a no-op and the dig flag survives.
                setState(MONKEY_STATE.YELLOW_DIG);
                _activeAnimeController.SetState(PlayerAnimationState.STATE_DIG_SUCCESS);
            }
            else if (digGrass)
            {
                Debug.Log("Breakground");
                setState(MONKEY_STATE.YELLOW_NORMAL);
                _activeAnimeController.SetState(PlayerAnimationState.STATE_DIG_DROP);
                _pmScript.Breakground();
                // Cleared explicitly because setState(YELLOW_NORMAL) clears it only when the state
                // actually changes.
                _isDigPressed = false;
            }
        }
        else
        {
            _isDigPressed = false;
            // The failure animation later calls DigFailComplete. The cast on the next line needs
            // the shown form's controller to be that subtype, or it throws InvalidCastException.
            _activeAnimeController.SetState(PlayerAnimationState.STATE_DIG_FAILED);
            ((GagakuAnimation)_activeAnimeController).DigFailComplete = DigFailComplete;
        }
    }

    public void DigFailComplete()
    {
        // Returns to the plain yellow form running once the failure animation ends.
        setState(MONKEY_STATE.YELLOW_NORMAL);
        _activeAnimeController.SetState(PlayerAnimationState.STATE_RUNNING);
    }

    public void DigReleased()
    {
        // Acts only while the dig flag is set, so a release after a failed or finished dig changes
        // nothing.
        if (_isDigPressed)
        {
            _isDigPressed = false;
            setState(MONKEY_STATE.YELLOW_NORMAL);
            _activeAnimeController.SetState(PlayerAnimationState.STATE_RUNNING);
        }
    }

    /// <summary>
    /// Destroys every overlapping WoodBarrier, then picks the failure animation if any RockBarrier
    /// overlaps, even when wood was destroyed too. While STATE_CRUSH plays, TakeDamage ignores
    /// hits.
    /// </summary>
    public void Crush()
    {
        bool rock = false;
        foreach (KeyValuePair<Collider2D, bool> entry in _enteredTriggerMap)
        {
            Collider2D colliedTrigger = entry.Key;

            if (colliedTrigger.tag == "WoodBarrier")
            {
                var ioScript = colliedTrigger.gameObject.GetComponent<InteractiveObjScript>();
                ioScript.Destroy();
                PlaySfx(DestroyBarrierSfx);
            }
            else if (colliedTrigger.tag == "RockBarrier")
            {
                rock = true;
            }
        }

        _activeAnimeController.SetState((rock) ? PlayerAnimationState.STATE_CRUSH_FAILED : PlayerAnimationState.STATE_CRUSH);
    }

    public void Shoot()
    {
        if (_shootTC == 0)
        {
            // Spawns the bullet at the player's position and gives it PlaySfx for its sounds. The
            // cooldown then restarts at NormalShootCD.
            var bullet = GameObject.Instantiate(BulletPrefab);
            bullet.transform.position = transform.position;
            bullet.GetComponent<BulletFlight>().PlaySfxCB = this.PlaySfx;
            _shootTC = NormalShootCD;
            _activeAnimeController.SetState(PlayerAnimationState.STATE_SHOOTING);
        }   
    }

    public MONKEY_STATE getMonkeyState()
    {
        return _monkeyState;
    }

    /// <summary>
    /// Dispatches the ability press by state: red shoots, blue starts or keeps flying while stamina
    /// remains, yellow digs when grounded or stopped, and purple crushes.
    /// </summary>
    public void UseSpecialBegin() 
    {
        if (_monkeyState == MONKEY_STATE.DEAD)
            return;

        switch (_monkeyState) 
        {
            case MONKEY_STATE.RED_NORMAL:
            {
                    Shoot();        
                break;
            }
            case MONKEY_STATE.BLUE_NORMAL:
            {
                if (_currFlyStrength > 0)
                {
                    setState(MONKEY_STATE.BLUE_FLY);
                    _isFlyPressed = true;
                }
                break;
            }
            case MONKEY_STATE.BLUE_GLIDE:
            {
                if (_currFlyStrength > 0)
                {
                    setState(MONKEY_STATE.BLUE_FLY);
                    _isFlyPressed = true;
                }
                break;
            }
            case MONKEY_STATE.BLUE_FLY:
            {
                // first key, or have fly strength
                if (_currFlyStrength > 0)
                {
                    // Calling setState with the current state is a no-op, so this only raises the
                    // fly flag again.
                    setState(MONKEY_STATE.BLUE_FLY);
                    _isFlyPressed = true;
                }
                break;
            }
            case MONKEY_STATE.YELLOW_NORMAL:
            {
                // first key
                if (!_pmScript.IsInAir || _pmScript.IsStopped)
                {
                    // YELLOW_DIG is entered before DigPressed, so the flag DigPressed sets
                    // survives. DigPressed may then move to YELLOW_NORMAL on grass, or fail.
                    setState(MONKEY_STATE.YELLOW_DIG);

                    DigPressed();
                }
                break;
            }
            case MONKEY_STATE.PURPLE_NORMAL:
            {
                Crush();
                break;
            }
            default:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Handles the ability button being held. Blue keeps flying with the flying animation while
    /// stamina remains, and a flyer with no stamina drops into a glide.
    /// </summary>
    public void UseSpecialPressed() 
    {
        if (_monkeyState == MONKEY_STATE.DEAD)
            return;

        switch (_monkeyState) 
        {
            case MONKEY_STATE.BLUE_NORMAL:
            {
                // first key, or have fly strength
                if (_currFlyStrength > 0)
                {
                    setState(MONKEY_STATE.BLUE_FLY);
                    _isFlyPressed = true;
                    _activeAnimeController.SetState(PlayerAnimationState.STATE_FLYING);
                }

                break;
            }
            case MONKEY_STATE.BLUE_FLY:
            {
                // first key, or have fly strength
                if (_currFlyStrength > 0)
                {
                    _isFlyPressed = true;
                    _activeAnimeController.SetState(PlayerAnimationState.STATE_FLYING);
                }
                else
                {
                    StartGliding();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Gliding leaves the fly flag off, hands the glide to the movement script and shows the
    /// gliding animation.
    /// </summary>
    void StartGliding()
    {
        setState(MONKEY_STATE.BLUE_GLIDE);
        _isFlyPressed = false;
        _pmScript.Glide();
        _activeAnimeController.SetState(PlayerAnimationState.STATE_GLIDING);
    }

    /// <summary>
    /// Releasing the button turns flight into a glide and ends a dig; every other state ignores it.
    /// </summary>
    public void UseSpecialRelease() 
    {
        if (_monkeyState == MONKEY_STATE.DEAD)
            return;

        switch (_monkeyState) 
        {
            case MONKEY_STATE.BLUE_FLY:
            {
                StartGliding();
                break;
            }
            case MONKEY_STATE.YELLOW_DIG:
            {
                DigReleased();
                break;
            }
            default:
            {
                break;
            }
        }
    }
	
    // ************


    public void EnterTrigger(Collider2D collider)
    {
        // Duplicate enters are ignored, so each collider is stored once.
        if (!_enteredTriggerMap.ContainsKey(collider))
        {
            _enteredTriggerMap.Add(collider, true);
        }
    }

    public void LeaveTrigger(Collider2D collider)
    {
        // Safe to call for colliders already removed, which the queued removals rely on.
        if (_enteredTriggerMap.ContainsKey(collider))
        {
            _enteredTriggerMap.Remove(collider);
        }
    }

    public void EnterTunnel(Collider2D collider) 
    {
        if (!_enteredTunnelMap.ContainsKey(collider))
        {
            _enteredTunnelMap.Add(collider, true);
        }
    }

    public void LeaveTunnel(Collider2D collider) 
    {
        if (_enteredTunnelMap.ContainsKey(collider))
        {
            _enteredTunnelMap.Remove(collider);
        }
    }

    public bool isFlyPressed
    {
        get
        {
            return _isFlyPressed;
        }
    }

    /// <summary>
    /// Tells the button UI about the death and resets gravity on the movement script.
    /// </summary>
    public void Dead()
    {
        _btnBehaviour.Dead();
        _pmScript.ResetGravity();
    }

    public void SuppressForTransition()
    {
        // Makes CEMUpdate return early from now on, and passes the request to the movement script.
        _isSuppressed = true;
        _pmScript.SuppressForTransition();
    }

    public void SetAllColliderEnable(bool value)
    {
        // Acts on every entry of _colliderMap, whether or not its form is shown.
        foreach (var entry in _colliderMap)
        {
            entry.Value.SetActive(value);
        }
    }

    /// <summary>
    /// Small tunnels pass only the digging form, medium tunnels pass both yellow forms, and big
    /// tunnels pass every form except purple. Any other tag returns false.
    /// </summary>
    public bool CanPassTunnel(string tunnelTag)
    {
        if (tunnelTag == "TunnelMedium")
        {
            return _monkeyState == MONKEY_STATE.YELLOW_DIG || _monkeyState == MONKEY_STATE.YELLOW_NORMAL;
        }
        else if (tunnelTag == "TunnelSmall")
        {
            return _monkeyState == MONKEY_STATE.YELLOW_DIG;
        }
        else if (tunnelTag == "TunnelBig")
        {
            return _monkeyState != MONKEY_STATE.PURPLE_CRUSH && _monkeyState != MONKEY_STATE.PURPLE_NORMAL;
        }

        return false;
    }

    public int EnemiesBeaten
    {
        get 
        {
            return _enemiesBeaten;
        }
        set 
        {
            // Set from outside with no checks.
            _enemiesBeaten = value;
        }
    }

    public int Banana
    {
        get 
        {
            // Includes the win-sequence heart bonuses as well as eaten bananas.
            return _bananaCount;
        }
    }

    public List<string> ASPIDList
    {
        get 
        {
            // Returns the live list, so callers see later additions.
            return _retrievedASPIdList;
        }
    }

    public bool IsBossStage
    {
        get { return _isBossStage; }
        // Set from outside. When true, EndPoint triggers skip EndGame.
        set { _isBossStage = value; }
    }
}
