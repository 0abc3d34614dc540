/*
 * Runs a timed pattern mini-game. StartATB picks distinct random glyph ids, binds each one to a
 * randomly chosen button and hands the same sequence to PatternBar, which drops in, shows the
 * queue and counts down. Buttons appear only once the bar reports that it has finished showing.
 * Each click is checked against the front of _glyphList, and the bar mirrors the queue through
 * PopFront and AddGlyph. The round ends with a win when the queue empties, or with a loss on the
 * bar's timeout. In both cases Update waits half a second, hides everything and reports the
 * result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using SmartLocalization;

public delegate void void_cbfunc_bool( bool isWon );

public class ATBPatternPhraseScript : MonoBehaviour {
    /// <summary>
    /// Invoked once per round, with true for a win, and without a null check, so it must be
    /// assigned before a round ends.
    /// </summary>
    public void_cbfunc_bool ATBCompletedCB;

    public AudioClip       ATBCorrectClip;
    public AudioClip       ATBWrongClip;
    public AudioClip       PatternBtnClickedClip;

    public PatternBarScript PatternBar;
    public GameObject PatternBtnsCon;
    public int      MaxBtn;
    public int      NumGlyphIcon;
    public int      GenGlyph;
	public GameObject Modal;

    /// <summary>
    /// _btnObjList holds every button found in Awake; _activeBtnList holds only the buttons given a
    /// glyph this round.
    /// </summary>
    private List<GameObject> _btnObjList;
    private List<GameObject> _activeBtnList;

    /// <summary>
    /// _glyphList is the queue still to be pressed, front first; _startGlyphList keeps this round's
    /// original distinct ids and is the pool that penalty glyphs are drawn from.
    /// </summary>
    private List<int>       _glyphList;
    private List<int>       _startGlyphList;

    private bool            _isGameEnds;
    private bool			_hasWon;
    private float           _ctime;
    private bool            _isWaitToHide;
    private AudioSource     _audioSrc;

	// Use this for initialization
    void Awake () {
        _btnObjList = new List<GameObject>();
        _activeBtnList = new List<GameObject>();
        // Collects the children PatternBtn1 through PatternBtn(MaxBtn-1); if a child is missing,
        // FindChild returns null and the .gameObject access fails.
        for (int i = 1; i < MaxBtn; i++) {
            GameObject btn = PatternBtnsCon.transform.FindChild( "PatternBtn" + i ).gameObject;
            _btnObjList.Add( btn );
        }

        _glyphList = new List<int>();
        _startGlyphList = new List<int>();
        _audioSrc = GetComponent<AudioSource>();
    }

    void Reset() {
        PatternBar.Reset();
        foreach (GameObject btn in _btnObjList) {
            btn.SetActive( false );
        }

        _glyphList.Clear();
        _startGlyphList.Clear();
        _activeBtnList.Clear();
        _isGameEnds = false;
        _hasWon = false;
        _ctime = 0;
        _isWaitToHide = false;
    }

    public void StartATB() {
        Reset();

        //Random the glyph list&start glyphList
        List<GameObject> tempBtnObjList = new List<GameObject>();
        foreach (GameObject obj in _btnObjList) {
            tempBtnObjList.Add( obj );
        }
        // Draws repeatedly until GenGlyph distinct ids exist, so this only terminates when
        // GenGlyph is at most NumGlyphIcon; each accepted id also removes a button from the
        // temporary pool, so GenGlyph must not exceed the button count.
        while (_startGlyphList.Count < GenGlyph) {
            int glyphId = UnityEngine.Random.Range( 0, NumGlyphIcon );
            if (!_startGlyphList.Contains( glyphId )) {
                _glyphList.Add( glyphId );
                _startGlyphList.Add( glyphId );

                int rndId = UnityEngine.Random.Range( 0, tempBtnObjList.Count );
                GameObject obj = tempBtnObjList[rndId];
                //Init the button 
                obj.GetComponent<PatternBtnScript>().Init( glyphId, PatternBtnClicked );
                _activeBtnList.Add( obj );

                tempBtnObjList.RemoveAt( rndId );
            }
        }

        //Init the bar
        PatternBar.Init( 10f, _glyphList );
        PatternBar.ShowBar();
        PatternBar.ShowBarCompletedCB = ShowBarCompleted;
        PatternBar.CountdownCompletedCB = CountdownCompleted;

        Modal.SetActive( true );
    }

    void ShowBarCompleted() {
        //Show buttons
        PatternBar.StartCountdown();
        foreach (GameObject obj in _activeBtnList) {
            obj.SetActive( true );
            obj.GetComponent<PatternBtnScript>().Appear();
        }
    }

    void PatternBtnClicked( GameObject btnObj ) {
        // Clicks after a win or a timeout are ignored.
        if (!_isGameEnds) {
            PatternBtnScript btn = btnObj.GetComponent<PatternBtnScript>();
            int btnGlyphId = btn.GlyphId;

            //Play audio
            _audioSrc.PlayOneShot( PatternBtnClickedClip );


            if (_glyphList.Count > 0) {
                // Example: with queue [4,1,7], pressing 4 leaves [1,7] and the bar removes its
                // first icon.
                if (btnGlyphId == _glyphList[0]) {
                    btn.Correct();
                    _glyphList.RemoveAt( 0 );
                    PatternBar.PopFront();

                    //Win!
                    if (_glyphList.Count == 0) {
                        _isGameEnds = true;
                        PatternBar.StopCountdown();
                        _hasWon = true;
                        HideUI();
                        _audioSrc.PlayOneShot( ATBCorrectClip );
                    }

                } else {
                    btn.Incorrect();
                    
                    //Add one more glyph
                    if (_glyphList.Count < 10) {
                        int rndId = UnityEngine.Random.Range( 0, _startGlyphList.Count );
                        int glyphId = _startGlyphList[rndId];
                        _glyphList.Add( glyphId );

                        PatternBar.AddGlyph( glyphId );
                    }

                    _audioSrc.PlayOneShot( ATBWrongClip );
                }
            }
        }
    }

    void CountdownCompleted() {
        _isGameEnds = true;
        _hasWon = false;
        HideUI();
    }

    /// <summary>
    /// Teardown is deferred to Update so that the last button and bar feedback can show first.
    /// </summary>
    void HideUI() {
        _isWaitToHide = true;
        _ctime = 0;
    }

    // Update is called once per frame
    void Update () {
        if (_isWaitToHide) {
            // Unscaled time keeps the delay running even when Time.timeScale is zero.
            _ctime += Time.unscaledDeltaTime;
            if (_ctime > 0.5f) {
                PatternBar.HideBar();

                //Hide buttons
                foreach (GameObject obj in _activeBtnList) {
                    obj.GetComponent<PatternBtnScript>().Hide();
                }


                ATBCompletedCB( _hasWon );
				Modal.SetActive( false );
                _ctime = 0;
                _isWaitToHide = false;
            }
        }
    }
}
