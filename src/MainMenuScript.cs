/*
 * Runs the main menu. Awake finds the four child buttons and the services on the ControlCenter and
 * Constants objects, then starts a scale animation on the play button through a
 * SystemScaleDelegate that the base class drives. Each button handler plays the shared click
 * sound. Play waits a frame, loads player data and jumps to the Game or Map state, while the other
 * buttons only pulse their own scale.
 */
using UnityEngine;
using System.Collections;
using Handlers;

public class MainMenuScript : CEMBase {	
    public float ScaleMag;

    private GameObject _playBtn;
    private GameObject _moreBtn;
    private GameObject _aboutBtn;
    private GameObject _facebookBtn;
        
    private TransitionManager _transitionMgr;
    private Analytic _analyticMgr;
    private WorldConstants _worldConstants;
    private AudioSource _audioSrc;
    private SystemScaleDelegate _ssd;

    protected override void Awake() {
        base.Awake();
        _playBtn = transform.FindChild("PlayBtn").gameObject;
        _moreBtn = transform.FindChild("MoreBtn").gameObject;
        _aboutBtn = transform.FindChild("AboutBtn").gameObject;
        _facebookBtn = transform.FindChild("FBBtn").gameObject;

        GameObject controlCenter = GameObject.FindGameObjectWithTag("ControlCenter");
        _transitionMgr = controlCenter.GetComponent<TransitionManager>();
        _analyticMgr = controlCenter.GetComponent<Analytic>();
        _worldConstants = GameObject.FindGameObjectWithTag("Constants").GetComponent<WorldConstants>();
        _audioSrc = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<AudioSource>();

        _ssd = new SystemScaleDelegate();
        // The delegate's update is registered before any lerp starts, so the play button animation
        // begun below advances every frame.
        AddUpdateDelegate(_ssd.UpdateDelegate);
        _ssd.StartLerpToTargetSize(_playBtn, new Vector3(1, 1, 1), new Vector3(ScaleMag, ScaleMag, 1), 1, 5, true, true);
    }

    public void PlayBtnPressed() {
        StartCoroutine(WaitAndStart());       
        _audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx); 
    }

    private IEnumerator WaitAndStart() {
        // The coroutine runs up to here as soon as it is started, so the click sound in
        // PlayBtnPressed plays before loading and the state jump.
        yield return new WaitForEndOfFrame();
        
        PlayerData pData = PlayerData.GetInstance();
        // Load must come before IsFirstStarted is read, or the choice below would use data that
        // has not been loaded.
        pData.Load(); //Load player data first

        if (pData.IsFirstStarted) {
            //Go to the Tutorial Tap to Jump Animation State
            _transitionMgr.JumpToState(GameStates.Game, 1);
        } else {
            //Go directly to Level State
            _transitionMgr.JumpToState(GameStates.Map);
        }
        
        // Reached on both branches, so every press that gets past the wait is recorded once.
        _analyticMgr.AnalyticPlayBtnPressed();
    }

    public void MoreBtnPressed() {
        _ssd.StartLerpToTargetSize(_moreBtn, new Vector3(1, 1, 1), new Vector3(ScaleMag, ScaleMag, 1), 1, 1, true);
        _audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx); 
    }

    public void AboutBtnPressed() {
        _ssd.StartLerpToTargetSize(_aboutBtn, new Vector3(1, 1, 1), new Vector3(ScaleMag, ScaleMag, 1), 1, 1, true);
        _audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx); 
    }

    public void FacebookBtnPressed() {
        _ssd.StartLerpToTargetSize(_facebookBtn, new Vector3(1, 1, 1), new Vector3(ScaleMag, ScaleMag, 1), 1, 1, true);
        _audioSrc.PlayOneShot(_worldConstants.BtnClickedSfx); 
    }
}
