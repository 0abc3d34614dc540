/*
 * Plays screen transition animations. StartTransition and StartBlackIn play the "in" animations
 * and report through HideScreenComplete. TransitionOut and StartBlackOut play the "out" animations
 * and report through ShowScreenComplete. The report comes after 0.6 s for the slide and 0.5 s for
 * the black fade.
 */
using UnityEngine;
using System.Collections;

public class SwitchScreenScript : MonoBehaviour {
	public AudioClip SlideClip;
	public void_cbfunc_void HideScreenComplete;
	public void_cbfunc_void ShowScreenComplete;

	private Animator _anime;

	// Use this for initialization
	void Awake () {
		_anime = GetComponent<Animator>();
	}

	public void StartTransition() {
		_anime.Play("SwitchScreen_in");
		// Needs an AudioSource on this same object.
		GetComponent<AudioSource>().PlayOneShot(SlideClip);

		// The callback is checked both here and after the wait, so clearing it during the delay
		// cancels the call.
		if(HideScreenComplete != null) {
			StartCoroutine(WaitAndHide(0.6f));
		}
	}

	public void ShowLoading() {
		// ShowLoading starts no coroutine and calls no callback.
		_anime.Play("SwitchScreen_stay");
	}

	public void TransitionOut() {
		_anime.Play("SwitchScreen_out");

		if(ShowScreenComplete != null) {
			StartCoroutine(WaitAndShow(0.6f));
		}
	}

	IEnumerator WaitAndHide(float ctime) {
		yield return new WaitForSeconds(ctime);
		if(HideScreenComplete != null) {
			HideScreenComplete();
		}
	}

	IEnumerator WaitAndShow(float ctime) {
		yield return new WaitForSeconds(ctime);
		if(ShowScreenComplete != null) {
			ShowScreenComplete();
		}
	}

	public void StartBlackIn() {
		_anime.Play("BlackScreenIn");

		if(HideScreenComplete != null) {
			StartCoroutine(WaitAndHide(0.5f));
		}
	}

	public void StartBlackOut() {
		_anime.Play("BlackScreenOut");

		if(ShowScreenComplete != null) {
			StartCoroutine(WaitAndShow(0.5f));
		}
	}
}
