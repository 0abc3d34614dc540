/*
 * Base for world objects. On each unpaused frame it checks where the object sits against the stage
 * and the camera, then calls an overridable hook for the matching side. The camera and world
 * constants come from the PlayData singleton in Start, and are fetched again whenever either is
 * still null. Calling Dispose switches the per-frame work to Cleanup.
 */
using UnityEngine;

public class GameObjBase : CEMBase
{
    private bool _isDispose;

    protected GameObject mCameraObj;
    protected WorldConstants mWorldConstants;


    protected override void Awake()
    {
        base.Awake();
        _isDispose = false;
    }

    protected override void Start()
    {        
        RetrieveData();
    }

    private void RetrieveData()
    {
        PlayData playData = PlayData.GetInstance();
        mCameraObj = playData.GetCameraObj();
        mWorldConstants = playData.GetWorldConstants();
    }

    protected override void CEMUpdate()
    {
        // The flag is never cleared, so after Dispose, Cleanup runs on every unpaused frame and no
        // bound checks follow.
        if (_isDispose)
        {
            Cleanup();
            return;
        }
        base.CEMUpdate();

        if (mCameraObj == null || mWorldConstants == null)
        {
            //That means we haven't populated the reference obj yet perhaps
            RetrieveData();
        }

        Vector3 gPos = gameObject.transform.position - mCameraObj.transform.position;

        if (gameObject.transform.position.y < -20)
        {
            //Call this out of bound below method
            OutOfBoundBelow();
        }
        else if (gameObject.transform.position.y > mWorldConstants.StageHeight)
        {
            OutOfBoundTop();
        }

        // Horizontal bounds are relative to the camera: an object at x 15 with the camera at x 3
        // gives 12, which calls OutOfBoundRight. At exactly -10 or 10 no hook runs.
        if (gPos.x < -10)
        {
            OutOfBoundLeft();
        }
        else if (gPos.x > 10)
        {
            OutOfBoundRight();
        }
        else if (gPos.x > -10 && gPos.x < 10) //Both the lower bound and upper bound must be tempered with
        {
            InBound();
        }       
    }

    protected void Dispose()
    {
        _isDispose = true;
    }

    protected virtual void OutOfBoundBelow()
    {        
    }

    protected virtual void OutOfBoundLeft()
    {
    }

    protected virtual void OutOfBoundRight()
    {
    }

    protected virtual void OutOfBoundTop()
    {
    }

    protected virtual void InBound()
    {
    }

    protected void SetWorldConstants(WorldConstants worldConstantsObj) 
    {
        mWorldConstants = worldConstantsObj;
    }
}
