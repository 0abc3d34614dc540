/*
 * Moves the camera on each CEMUpdate. Height follows the player once the vertical gap exceeds
 * camOffsetY plus YTolerance, and X follows only when the player is more than camOffsetX ahead. In
 * drag-death mode X instead shifts by a fixed step each update. Y is always clamped to
 * minCamY..maxCamY. Awake finds the Edge child and the StaticController, and Start takes the
 * player from PlayData, so updates rely on Start having run. Separately, a timer creates a speed
 * line once SpawnSpeedLineDelay has elapsed after each reset.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MainCamTrace : CEMBase {

    #region editable fields
    /// <summary>
    /// When false, SetDragDeathActivated cannot change the mode, though it still resets the speed
    /// line.
    /// </summary>
    public bool enableDragDeath = true;
    public float traceSmoothing;
    public float camOffsetX;
    public float camOffsetY;
    public float YTolerance;
    public float minCamY;
    public float maxCamY;
    public float dragDeathSpeed;
    public float SpawnSpeedLineDelay;

    public MotionBlur MotionBlur;
    #endregion
    
    private GameObject _playerObj;
    private GameObject _edgeObj;
    private bool _isDragDeath;
    private bool _isStopped;

    private ParticleSystem _fireworkParticle1;
    private ParticleSystem _fireworkParticle2;

    private StaticController _staticController;

    /// <summary>
    /// Starts at 0, so a speed line also appears after the delay at the very start.
    /// </summary>
    private float _currTime;

    protected override void Awake() {
        base.Awake();
        _isDragDeath = false;
        _isStopped = false;
        _edgeObj = transform.FindChild("Edge").gameObject;
        _staticController = GetComponentInChildren<StaticController>();
    }

    protected override void Start() {
        base.Start();
        PlayData pd = PlayData.GetInstance();
        _playerObj = pd.GetPlayerObj();
    }

    public void SetDragDeathActivated(bool isDragDeath) {
        if (enableDragDeath) {
            this._isDragDeath = isDragDeath;
        }

        // The reset happens even when enableDragDeath blocked the mode change.
        if (isDragDeath) {
            _staticController.DestroySpeedLine();
            _currTime = 0;
        }
    }

    public void StopCameraChase() {
        this._isStopped = true;

        _staticController.DestroySpeedLine();
        // The timer runs outside the _isStopped check, so a new speed line still appears after the
        // delay while the camera is stopped.
        _currTime = 0.0f;
    }

    public void ActivateDeathCollider() {
        _edgeObj.SetActive(true);
    }

    protected override void CEMUpdate() {
        // track player position
        if (!_isStopped) {
            Vector3 camPos = GetComponent<Camera>().transform.position;
            Vector3 playerPos = _playerObj.transform.position;

            Vector3 newPos = camPos;

            bool hasYMoved = false;


            // Example: with camOffsetY 2 and YTolerance 0.5, a gap of 3 exceeds 2.5, so the camera
            // lerps toward player Y minus 2. With traceSmoothing 5 and deltaTime 0.02 it covers
            // 10% of the distance per update.
            if (Mathf.Abs(playerPos.y - camPos.y) > camOffsetY + YTolerance) {
                Vector3 tmpTrgPos = new Vector3();
                tmpTrgPos.Set(playerPos.x, playerPos.y - camOffsetY, -10);
                newPos = Vector3.Lerp(camPos, tmpTrgPos,
                    traceSmoothing * Time.deltaTime);

                hasYMoved = true;
            }

            
            // camera lags behind after a certain distance from the player
            // check if it is on the death drag, the player remains the same distance to the cam, but cam will just keep moving to the right (and killing all the enemies that get in contact with it)
            if (!_isDragDeath) {
                // camera only tracks the player when the player move ahead, but not when the player is going behind
                Vector3 newXPos = camPos;
                bool hasXMoved = false;
                // Example: with the camera at x 0, the player at 4 and camOffsetX 3, the target x
                // is 1. A player behind the camera never pulls it back.
                if (playerPos.x - camPos.x > camOffsetX) {
                    Vector3 tmpTrgPos = new Vector3();
                    tmpTrgPos.Set(playerPos.x - camOffsetX, playerPos.y, -10);
                    newXPos = Vector3.Lerp(camPos, tmpTrgPos,
                        traceSmoothing * Time.deltaTime);

                    hasXMoved = true;
                }

                // When neither axis moved nothing is written, so a changed maxCamY only takes
                // effect on the next move.
                if (hasXMoved || hasYMoved) {
                    Vector3 tmpNewPos = new Vector3();

                    // Each axis takes its own lerp result, so X and Y smooth independently.
                    float xPos = (hasXMoved) ? newXPos.x : camPos.x;
                    float yPos = (hasYMoved) ? newPos.y : camPos.y;
                    // boundary check
                    if (yPos < minCamY) {
                        yPos = minCamY;
                    }
                    else if (yPos > maxCamY) {
                        yPos = maxCamY;
                    }

                    tmpNewPos.Set(xPos, yPos, -10);
                    transform.position = tmpNewPos;
                }
            }
            else {
                Vector3 newXPos = camPos;

                Vector3 tmpTrgPos = new Vector3();
                // The step is subtracted once per update and is not scaled by Time.deltaTime.
                newXPos.x = camPos.x - dragDeathSpeed;

                float yPos = (hasYMoved) ? newPos.y : camPos.y;
                // boundary check
                if (yPos < minCamY) {
                    yPos = minCamY;
                }
                else if (yPos > maxCamY) {
                    yPos = maxCamY;
                }

                tmpTrgPos.Set(newXPos.x, yPos, -10);
                transform.position = tmpTrgPos;
            }
        }

        // check delayed animation such as speedline
        if (_currTime < SpawnSpeedLineDelay) {
            _currTime += Time.deltaTime;
            // Once the timer passes the delay the outer check fails, so CreateSpeedLine runs once
            // per reset.
            if (_currTime > SpawnSpeedLineDelay) {                
                _staticController.CreateSpeedLine();
            }
        }
    }

    public void SetMotionBlurEnable(bool value) {
        // MotionBlur must be assigned in the editor before this is called.
        MotionBlur.enabled = value;
    }
	
}
