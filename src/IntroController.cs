/*
 * Moves from the intro to the main menu once, either when HasIntroCompleted becomes true and
 * Update next runs, or at once when skip is pressed.
 */
using UnityEngine;
using Handlers;

public class IntroController : MonoBehaviour {
    public bool HasIntroCompleted;
    private bool _hasTransitionStarted;

    private TransitionManager _transitionMgr;

	private void Awake () {
        HasIntroCompleted = false;
        _hasTransitionStarted = false;
        _transitionMgr = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<TransitionManager>();
	}

	private void Update () {
	    if (HasIntroCompleted && !_hasTransitionStarted) {
	        _hasTransitionStarted = true;
	        //Move onto the main menu
	        _transitionMgr.JumpToState(GameStates.Menu);
	    }
	}

    public void SkipBtnClicked() {
        HasIntroCompleted = true;
        // Set before the jump so the next Update does not request the menu transition again.
        _hasTransitionStarted = true;
        _transitionMgr.JumpToState(GameStates.Menu);
        GetComponent<Animator>().StopPlayback();
    }
}
