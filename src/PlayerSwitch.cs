/*
 * The four switch methods only write a log line, and the empty CEMFixedUpdate override keeps the
 * base fixed update from running.
 */
using UnityEngine;

public class PlayerSwitch : CEMBase {

    public SpriteRenderer PSSprite;
    
    protected override void CEMFixedUpdate () {
	}

    public void switchToRed(){
        Debug.Log("Switch to Red");
    }

    public void switchToBlue(){
        Debug.Log("Switch To Blue");
    }

    public void switchToPurple(){
        Debug.Log("Switch To Purple");
    }

    public void switchToYellow(){
        Debug.Log("Switch To Yellow");
    }


}
