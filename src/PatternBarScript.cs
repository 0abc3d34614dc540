/*
 * Animates the glyph queue and timer bar for the pattern mini-game. Init builds one glyph object
 * per id and computes centred target slots. ShowBar then passes through a short drop delay and an
 * INIT phase that slides the glyphs into place and calls ShowBarCompletedCB; the caller answers
 * with StartCountdown. During the countdown the bar advances the time bar and text. PopFront and
 * AddGlyph are accepted only in that state and trigger a new slide. The countdown ends by timeout,
 * which calls CountdownCompletedCB, or by StopCountdown; all timing uses unscaled time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using SmartLocalization;

public enum PATTERN_BAR_STATE {
    STATE_NONE,
    STATE_DROP,
    STATE_INIT,
    STATE_COUNTDOWN,
    STATE_COUNTDOWN_COMPLETED,
    STATE_UP
}

public class PatternBarScript : MonoBehaviour {
    /// <summary>
    /// Both callbacks are invoked without null checks.
    /// </summary>
    public void_cbfunc_void ShowBarCompletedCB;
    public void_cbfunc_void CountdownCompletedCB;

    public GameObject ExplodeParticleObj;
    public Sprite[] CurrIconSprs;
    public Sprite[] PendingIconSprs;

    public GameObject PatternGlyphObj;
    public GameObject TimeBarObj;
    public GameObject TimeBarMask;
    public Text TimeBarText;
    public float AdjustGlyphTime;
    
    /// <summary>
    /// Read once from localization and filled with the remaining seconds as its single argument.
    /// </summary>
    private string _countdownFormat;
    private Animator _anime;
    private float _timeLimit;

    private float _ctime;
    
    /// <summary>
    /// Parallel lists where one index means one glyph; origin and target entries are rebuilt
    /// together by AdjustGlyphLocation.
    /// </summary>
    private List<GameObject> _activeGlyphList;
    private List<float> _activeGlyphOriginXList;
    private List<float> _activeGlyphTargetXList;
    private float _barMovePerSecond;
    private bool _iconChanged;

    private PATTERN_BAR_STATE _state;


	// Use this for initialization
	void Awake () {
        _anime = GetComponent<Animator>();
        _ctime = 0f;
        _state = PATTERN_BAR_STATE.STATE_NONE;
        LocalizationManager lm = LocalizationManager.GetInstance();
        _countdownFormat = lm.GetString("Generic.CountdownFormat");

        _activeGlyphList = new List<GameObject>();
        _activeGlyphTargetXList = new List<float>();
        _activeGlyphOriginXList = new List<float>();
        _iconChanged = false;
	}

    /// <summary>
    /// Destroys the glyph objects; Init only clears the lists, so the caller runs Reset first to
    /// remove the previous round's glyphs.
    /// </summary>
    public void Reset() {
        foreach (GameObject obj in _activeGlyphList) {
            GameObject.Destroy(obj);
        }
        _activeGlyphList.Clear();
    }

	public void Init(float timeLimit, List<int> btnIdList) {
        _activeGlyphList.Clear();
        _activeGlyphTargetXList.Clear();
        _activeGlyphOriginXList.Clear();
        _ctime = 0f;
        _iconChanged = false;
        
        _timeLimit = timeLimit;

        RefreshGlyphList(btnIdList);

        Sprite sprite = TimeBarObj.GetComponent<Image>().sprite;
        float barWidth = sprite.textureRect.width;
        // Example: a 400-wide sprite with a 10-second limit gives 40 per second, so the bar
        // travels its full width exactly when time runs out.
        _barMovePerSecond = barWidth / _timeLimit;

        Vector3 pos = TimeBarObj.transform.localPosition;
        pos.x = 0.0f;
        TimeBarObj.transform.localPosition = pos;
	}

    public void PopFront() {
        // Ignored outside the countdown, so pops during drop, init or after the end leave the bar
        // unchanged.
        if (_state == PATTERN_BAR_STATE.STATE_COUNTDOWN && _activeGlyphList.Count > 0) {
            GameObject obj = _activeGlyphList[0];

            GameObject particleObj = GameObject.Instantiate(ExplodeParticleObj);
            particleObj.transform.SetParent(TimeBarMask.transform, false);
            particleObj.transform.localPosition = obj.transform.localPosition;
            GameObject.Destroy(obj);
            _activeGlyphList.RemoveAt(0);

            if (_activeGlyphList.Count > 0) {
                GameObject nextObj = _activeGlyphList[0];
                // Promoting the glyph swaps it to its current image, whose width can differ, so
                // every glyph is re-laid out.
                nextObj.GetComponent<PatternGlyphScript>().IsCurrent = true;

                _iconChanged = true;
                AdjustGlyphLocation();
            }
        }
    }

    public void AddGlyph(int glyphId) {
        if (_state == PATTERN_BAR_STATE.STATE_COUNTDOWN) {
            GameObject obj = GameObject.Instantiate(PatternGlyphObj);
            obj.GetComponent<PatternGlyphScript>().Init(glyphId, CurrIconSprs[glyphId], PendingIconSprs[glyphId], false);
            obj.transform.SetParent(TimeBarMask.transform, false);
            //Move to the outside
            Vector3 pos = obj.transform.localPosition;
            // A new glyph starts at x=500 and slides from there to its slot at the end of the row.
            pos.x = 500;
            obj.transform.localPosition = pos;

            _activeGlyphList.Add(obj);

            _iconChanged = true;
            AdjustGlyphLocation();
        }
    }

    public void StopCountdown() {
        // Freezes the timer and bar because Update has no case for this state; no callback fires.
        _state = PATTERN_BAR_STATE.STATE_COUNTDOWN_COMPLETED;
    }

    private void RefreshGlyphList(List<int> glyphIdList) {
        int cnt = glyphIdList.Count;
        for (int i = 0; i < cnt; i++) {
            int glyphId = glyphIdList[i];
            GameObject obj = GameObject.Instantiate(PatternGlyphObj);
            obj.GetComponent<PatternGlyphScript>().Init(glyphId, CurrIconSprs[glyphId], PendingIconSprs[glyphId], i == 0);
            obj.transform.SetParent(TimeBarMask.transform, false);
            _activeGlyphList.Add(obj);
        }

        AdjustGlyphLocation();
    }

    /// <summary>
    /// Targets centre the row on x=0; origins are the glyphs' current positions, so a glyph still
    /// moving restarts its slide from where it stands.
    /// </summary>
    private void AdjustGlyphLocation() {
        _activeGlyphTargetXList.Clear();
        _activeGlyphOriginXList.Clear();
        //Calculate the total width
        float totalWidth = 0;
        int cnt = _activeGlyphList.Count;
        for (int i = 0; i < cnt; i++) {
            GameObject obj = _activeGlyphList[i];
            PatternGlyphScript script = obj.GetComponent<PatternGlyphScript>();
            float width = script.Width;
            
            totalWidth += width;
        }
        Debug.Log("Total Width " + totalWidth);

        // Example: widths 60, 40 and 40 give a total of 140, a start of -70 and centres at -40, 10
        // and 50.
        float targetPosX = -totalWidth / 2;
        for (int i = 0; i < cnt; i++) {
            GameObject obj = _activeGlyphList[i];
            PatternGlyphScript script = obj.GetComponent<PatternGlyphScript>();
            float width = script.Width;
            
            // Each centre sits half its own width past the previous glyph's edge.
            targetPosX += width / 2;

            _activeGlyphOriginXList.Add(obj.transform.localPosition.x);
            _activeGlyphTargetXList.Add(targetPosX);

            targetPosX += width / 2;
        }
    }

	// Update is called once per frame
	void Update () {
        switch (_state) {
            case PATTERN_BAR_STATE.STATE_NONE: {
                break;
            }
            case PATTERN_BAR_STATE.STATE_DROP: {
                UpdateStateDrop();
                break;
            }
            case PATTERN_BAR_STATE.STATE_INIT: {
                UpdateStateInit();
                break;
            }
            case PATTERN_BAR_STATE.STATE_COUNTDOWN: {
                UpdateStateCountdown();
                break;
            }
            case PATTERN_BAR_STATE.STATE_UP: {
                break;
            }
        }
    }

    void UpdateStateDrop() {
        _ctime += Time.unscaledDeltaTime;
        // Fixed drop delay before the glyphs start sliding.
        if (_ctime > 0.1333f) {
            _ctime = 0;
            _state = PATTERN_BAR_STATE.STATE_INIT;
        }
    }

    bool AdjustIcons() {
        bool isCompleted = true;
        // Uses the target list's count, which matches _activeGlyphList because AdjustGlyphLocation
        // rebuilds the targets after every change.
        for (int i = 0, iEnd = _activeGlyphTargetXList.Count; i < iEnd; i++) {
            GameObject obj = _activeGlyphList[i];
            float originX = _activeGlyphOriginXList[i];
            float targetX = _activeGlyphTargetXList[i];
            float xDist = targetX - originX;
            // Each frame moves a fixed fraction of the full distance, so a move takes about
            // 1/AdjustGlyphTime seconds.
            float posChange = xDist * (Time.unscaledDeltaTime * AdjustGlyphTime);

            Vector3 pos = obj.transform.localPosition;
            pos.x += posChange;

            //Make sure it stops at the target
            if (targetX >= originX && pos.x >= targetX)
                pos.x = targetX;
            else if (originX > targetX && pos.x < targetX)
                pos.x = targetX;
            else
                isCompleted = false;
            
            obj.transform.localPosition = pos;
        }

        return isCompleted;
    }

    void UpdateStateInit() {
        bool isCompleted = AdjustIcons();
        
        if (isCompleted) {
            // Fires every frame while in INIT with all glyphs placed; it fires only once because
            // the caller's StartCountdown leaves this state.
            ShowBarCompletedCB();
        }
    }

    void UpdateStateCountdown() {
        _ctime += Time.unscaledDeltaTime;

        // On timeout the callback runs first, and then the rest of this frame still draws zero
        // time remaining and a full bar, because _ctime is clamped.
        if (_ctime > _timeLimit) {
            _ctime = _timeLimit;
            _state = PATTERN_BAR_STATE.STATE_COUNTDOWN_COMPLETED;
            CountdownCompletedCB();
        }
        //Update count down
        float time = _timeLimit - _ctime;
        // Example: 3.456 seconds left is shown as 3.46 through the localized format.
        double roundedTime = Math.Round( time, 2 );
        TimeBarText.text = string.Format(_countdownFormat, roundedTime);

        //Update time bar
        Vector3 pos = TimeBarObj.transform.localPosition;
        pos.x = _ctime * _barMovePerSecond;
        TimeBarObj.transform.localPosition = pos;

        //Update Icons
        if (_iconChanged) {
            // Keeps sliding on later frames until every glyph has reached its slot.
            bool isCompleted = AdjustIcons();
            _iconChanged = !isCompleted;
        }
    }

    public void ShowBar() {
        _state = PATTERN_BAR_STATE.STATE_DROP;
        _anime.Play("ATB_PatternBar_drop");
    }

    public void HideBar() {
        // Only plays the animation; _state is left unchanged.
        _anime.Play("ATB_PatternBar_up");
    }

    public void StartCountdown() {
        _state = PATTERN_BAR_STATE.STATE_COUNTDOWN;
    }
}
