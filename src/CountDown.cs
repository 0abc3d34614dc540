using UnityEngine;

/// <summary>
/// Fires CDDelegate once, on the first frame after CountdownCompleted is set, then hides its own
/// GameObject.
/// </summary>
public class CountDown : MonoBehaviour {

    public void_cbfunc_void CDDelegate;
    public bool CountdownCompleted;
    private bool IsDelegateFired;

	// Use this for initialization
	void Awake () {
        CountdownCompleted = false;
        IsDelegateFired = false;
	}
	
	// Update is called once per frame
	void Update () {
         // IsDelegateFired keeps the callback from running again if the object is re-enabled while
         // CountdownCompleted is still true.
         if (CountdownCompleted && !IsDelegateFired)
         {
             CDDelegate();
             IsDelegateFired = true;
             this.gameObject.SetActive(false);
         }
	}
}
