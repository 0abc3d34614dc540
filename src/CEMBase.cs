using UnityEngine;
using System.Collections.Generic;

public delegate void void_cbfunc_float(float ctime);

/// <summary>
/// Base for components whose frame hooks pause with Time.timeScale, plus delegates driven by real
/// time.
/// </summary>
public class CEMBase : MonoBehaviour {
    private bool _isStartSystemTime;
    private float _timeStamp;

    //Note: It will be safer if we used the complete name with namespace
    //      However, for the sake of simplicity, lets just declare all the delegate signatures in the std name space
    private List<void_cbfunc_float> _delegateList;

    /// <summary>
    /// Overrides must call base.Awake, or _delegateList stays null and AddUpdateDelegate throws.
    /// </summary>
    protected virtual void Awake()
    {
        //Note: We shouldn't use any member variable here because the attaching child
        //      scenarios might be calling the base class's awake method inside their own contructor.
        _isStartSystemTime = false;
        _timeStamp = 0;
        _delegateList = new List<void_cbfunc_float>();
    }

    protected virtual void Start()
    {
    }


    /// <summary>
    /// Delegates run in the order added and are never removed.
    /// </summary>
    public void AddUpdateDelegate(void_cbfunc_float ud)
    {        
        _delegateList.Add(ud);
    }

    private void FixedUpdate()
    {
        if (Time.timeScale > 0)
        {
            CEMFixedUpdate();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Frame hooks are skipped while Time.timeScale is 0, but the system tick below still runs.
        if (Time.timeScale > 0)
        {
            CEMUpdate();
        }

        //I introduce this system time system so that the user will have more control over
        //the pausing effect and such. This is very useful in the special effects and animation
        //creation.
        if (_isStartSystemTime)
        {
            CEMSystemUpdate();
        }
        else
        {
            // The first frame only records a stamp, so the first delegate call comes on the next
            // frame with a real gap.
            StartSystemTimeStamp();
        }
    }

    private void LateUpdate()
    {
        if (Time.timeScale > 0) 
        {
            CEMLateUpdate();
        }
    }

    protected virtual void UpdateSystemTime(float deltaTime)
    {
        //Here we'll call the call back methods so that different event delegates can work independently
        foreach (var source in _delegateList)
        {            
            source(deltaTime);
        }
    }

    protected virtual void CEMFixedUpdate()
    {
    }

    protected virtual void CEMUpdate()
    {        
    }

    protected virtual void CEMLateUpdate()
    {
    }

    protected virtual void CEMSystemUpdate()
    {
        // This is unscaled real time. For example, stamps 10.00 and 10.02 give a ctime of 0.02,
        // even while paused.
        float ctime = Time.realtimeSinceStartup - _timeStamp;
        _timeStamp = Time.realtimeSinceStartup;

        UpdateSystemTime(ctime);
    }

    protected virtual void Cleanup()
    {
    }

    protected void StartSystemTimeStamp()
    {
        _isStartSystemTime = true;
        _timeStamp = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// The next Update calls StartSystemTimeStamp again, so this drops one tick and the stopped gap
    /// is never counted.
    /// </summary>
    protected void StopSystemTimeStamp()
    {
        _isStartSystemTime = false;
        _timeStamp = 0;
    }
}
