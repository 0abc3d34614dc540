/*
 * Slides this background between (fromX, fromY) and (toX, toY) in proportion to how far the main
 * camera has moved across the stage size read from the Constants object. Awake caches the camera
 * and the stage size, Start snaps to the start point, and each CEMUpdate recomputes both axes at z
 * 10.
 */
using UnityEngine;

public class BgSlider : CEMBase {

    public float fromX;
    public float toX;
    public float fromY;
    public float toY;
    private GameObject _mainCamera;

    private float _stageX;
    private float _stageY;

    protected override void Awake()
    {
        base.Awake();
        _mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        GameObject constants = GameObject.FindGameObjectWithTag("Constants");
        _stageX = constants.GetComponent<WorldConstants>().StageWidth;
        _stageY = constants.GetComponent<WorldConstants>().StageHeight;
    }    

    protected override void Start() {
        base.Start();
        transform.position = new Vector3(fromX, fromY, 10f);
    }

    private float getCamX()
    {
        return getCamPos(
            _mainCamera.transform.position.x,
            _stageX,
            fromX,
            toX
        );
    }

    private float getCamY()
    {
        return getCamPos(
            _mainCamera.transform.position.y,
            _stageY,
            fromY,
            toY
        );
    }

    /// <summary>
    /// Maps camera progress to a position. With the camera at 50 on a 100-wide stage, moving from 0
    /// to -20 gives 0 - 20 × 0.5 = -10. Once the camera is past the stage, it returns destPos. The
    /// clamp is only on the low side, so it bounds travel only when destPos is below oriPos.
    /// </summary>
    private float getCamPos(float camPos, float stagePos, float oriPos, float destPos)
    {
        float newPos = 0f;
        if (camPos > stagePos) // already exceeds the stage
        {
            newPos = destPos;
        }else{
			float ratioCompleted = camPos/stagePos;
			newPos = oriPos - (oriPos - destPos)*ratioCompleted;
			if (newPos < destPos)
			{
				newPos = destPos;
			}
        }
        return newPos;
    }

    protected override void CEMUpdate()
    {
        transform.localPosition = new Vector3(getCamX(), getCamY(), 10f);
    }

}
