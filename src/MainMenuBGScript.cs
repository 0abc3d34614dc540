/*
 * Waits 1.5 seconds after Start, then plays the logo's "Logo_show" animation once on track 0,
 * without looping.
 */
using UnityEngine;
using System.Collections;

public class MainMenuBGScript : MonoBehaviour {
    public SkeletonAnimation _logoAnime;
	
    private void Start () {
        StartCoroutine(WaitAndStartLogo());        
    }

    private IEnumerator WaitAndStartLogo() {
        yield return new WaitForSeconds(1.5f);
        _logoAnime.state.SetAnimation(0, "Logo_show", false);
    }
}
