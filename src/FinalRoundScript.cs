/*
 * Drives a button-mashing final round as a state machine stepped by Update. An intro animation
 * plays first. Then a power value drops by BarDeductPow every BarPowDeductionInterval, each
 * BtnClicked adds BarGainPow, and the bar's x position follows the power. Pushing power past
 * BarMaxPow wins and dropping it below zero loses; InitResolution then plays the outcome animation
 * and wires up a result panel. A win is reported through FinalRoundWonCB when the panel finishes
 * showing. A loss waits for the panel to complete, the outcome clip to run out and an exit clip to
 * play before FinalRoundLoseCB fires.
 */
using UnityEngine;

public delegate void void_cbfunc_void();

public enum FINAL_ROUND_STATE {
    STATE_NONE,
    STATE_IN,
    STATE_PRESS,
    STATE_WON,
    STATE_LOSE,
    STATE_OUT
}

public class FinalRoundScript : MonoBehaviour {

    public void_cbfunc_void FinalRoundWonCB;
    public void_cbfunc_void FinalRoundLoseCB;

    public Animator BGAnimator;
    public Animator BtnAnimator;
    public GameObject UI;

    public GameObject BarObj;
    public float MinBarX;
    public float MaxBarX;
    public GameObject Button;

    public GameObject ResObj;
    public Sprite WinResImg;
    public Sprite LoseResImg;

    public float BarMaxPow;
    public float BarPow;
    public float BarPowDeductionInterval;
    public float BarDeductPow;
    public float BarGainPow;

    private FINAL_ROUND_STATE _state;
    /// <summary>
    /// _currTime is a single timer reused by every state; _animeTime is the duration being waited
    /// for in the current state.
    /// </summary>
    private float _currTime;
    private float _animeTime;
    private float _barRange;
    private bool _isResolutionCompleted;

    private float _currBarPow;
	void Start () {
        _state = FINAL_ROUND_STATE.STATE_NONE;
        // The range must be computed before StartFinalRound, whose AdjustBarLocation scales power
        // by it.
        _barRange = MaxBarX - MinBarX;

        StartFinalRound();
	}

    public void StartFinalRound() {
        _state = FINAL_ROUND_STATE.STATE_IN;
        BGAnimator.Play( "FinalRound_in" );
        // Duration of the clip just started on layer 0, so the PRESS phase begins when the intro
        // ends.
        _animeTime = CommonUtils.GetCurrentClipDuration( BGAnimator, 0 );
        _currTime = 0;
        _currBarPow = BarPow;
        _isResolutionCompleted = false;

        ResObj.SetActive( false );
        AdjustBarLocation();
    }

    void Update () {
        switch (_state) {
            case FINAL_ROUND_STATE.STATE_IN: {
                    UpdateStateIn();
                    break;
                }
            case FINAL_ROUND_STATE.STATE_PRESS: {
                    UpdateStatePress();
                    break;
                }
            // A won round stays here; its outcome is reported through ShowCompleted rather than a
            // timer.
            case FINAL_ROUND_STATE.STATE_WON: {
                    break;
                }
            case FINAL_ROUND_STATE.STATE_LOSE: {
                    UpdateStateLose();
                    break;
                }
            case FINAL_ROUND_STATE.STATE_OUT: {
                    UpdateStateOut();
                    break;
                }
        }   
    }

    void UpdateStateIn() {
        if (CommonUtils.IncrementTime( ref _currTime, _animeTime, true )) {
            _state = FINAL_ROUND_STATE.STATE_PRESS;
            UI.SetActive( true );
            UI.GetComponent<Animator>().Play( "FinalRoundUIIn" );
            Button.SetActive( true );
        }
    }

    void AdjustBarLocation() {
        // Linear mapping from power to position. Example: MinBarX -200, MaxBarX 200, BarMaxPow 100
        // and power 25 give 400*25/100 = 100, so x = -100.
        float currLocation = (_barRange * _currBarPow) / BarMaxPow;
        float barX = MinBarX + currLocation;
        Vector3 pos = BarObj.transform.localPosition;
        pos.x = barX;
        BarObj.transform.localPosition = pos;
    }

    void UpdateStatePress() {
        if (CommonUtils.IncrementTime( ref _currTime, BarPowDeductionInterval, true )) {
            _currBarPow -= BarDeductPow;
            // Only going strictly below zero loses, so power landing exactly on 0 keeps the round
            // running for another interval.
            if (_currBarPow < 0) {
                _currBarPow = 0;
                InitResolution( false );
            }
            AdjustBarLocation();
        }
    }

    public void BtnClicked() {
        _currBarPow += BarGainPow;
        // Example: BarMaxPow 100, power 95 and gain 10 give 105, which is clamped to 100 and wins;
        // a gain landing exactly on 100 does not win yet.
        if (_currBarPow > BarMaxPow) {
            _currBarPow = BarMaxPow;
            InitResolution( true );
        }
        AdjustBarLocation();
        BtnAnimator.Play( "ComboBtn_GlowCircle" );
    }

    void InitResolution( bool hasWon ) {
        _state = hasWon ? FINAL_ROUND_STATE.STATE_WON : FINAL_ROUND_STATE.STATE_LOSE;

        UI.GetComponent<Animator>().Play( "FinalRoundUIOut" );
        BGAnimator.Play( hasWon ? "FinalRound_MonkeysWin" : "FinalRound_BossWin" );
        _animeTime = CommonUtils.GetCurrentClipDuration( BGAnimator, 0 );
        // Resetting the timer lets the lose path time the outcome clip from this point.
        _currTime = 0;

        Button.SetActive( false );

        ResObj.SetActive( true );
        ATBNormalResolutionScript res = ResObj.GetComponent<ATBNormalResolutionScript>();
        res.SetImageSpr( hasWon ? WinResImg : LoseResImg );
        res.ShowCompletedCB = ShowCompleted;
        res.ResolutionCompletedCB = ResolutionCompleted;
        // The panel receives the inverse of hasWon.
        res.ResolutionIn( !hasWon );
    }

    void ShowCompleted() {
        // Only a win is reported here; a loss is reported later from UpdateStateOut.
        if (_state == FINAL_ROUND_STATE.STATE_WON) {
            FinalRoundWonCB();
        }
    }

    void ResolutionCompleted() {
        _isResolutionCompleted = true;
    }

    public void UpdateStateLose() {
        if (_isResolutionCompleted) {
            // The outcome clip is timed only once the panel has completed, so a loss lasts at
            // least the panel time plus the clip's remainder.
            if (CommonUtils.IncrementTime( ref _currTime, _animeTime, true )) {
                BGAnimator.Play( "FinalRound_out" );
                _animeTime = CommonUtils.GetCurrentClipDuration( BGAnimator, 0 );
                _currTime = 0;
                _state = FINAL_ROUND_STATE.STATE_OUT;
            }
        }
    }

    public void UpdateStateOut() {
        if (CommonUtils.IncrementTime( ref _currTime, _animeTime, true )) {
            // Leaving STATE_OUT before the callback stops later frames from reporting the loss
            // again.
            _state = FINAL_ROUND_STATE.STATE_NONE;
            FinalRoundLoseCB();
        }
    }
}
