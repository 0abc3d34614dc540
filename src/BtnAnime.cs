/*
 * Plays the Animator state named in AnimeName when the button is clicked.
 */
using UnityEngine;

public class BtnAnime : MonoBehaviour {
    public string AnimeName;

	public void BtnClicked () {
        GetComponent<Animator>().Play(AnimeName);
	}
}
