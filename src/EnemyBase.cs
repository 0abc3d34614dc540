/*
 * Base behaviour for enemies: each one stays inactive until its mesh is first seen by a camera or
 * culling reports it visible, and only then runs the shared update. Once a subclass calls
 * StartAlert, every update checks whether the player is within range and to the left, and casts a
 * ray toward them. A hit on one of the listed tags triggers Alert, which stops further checks
 * until StopAlert. Leaving the bounds below or to the left disposes the enemy.
 */
using UnityEngine;

public class EnemyBase : GameObjBase
{
    
    GameObject _playerObj;

    Vector3 _thisVec;

    bool _isAlertStarted;

    bool _isAlert;

    Vector3 _deadVector;

    float _alertRangeSqr;

    protected EnemyConstants mEnemyConstants;

    MeshRenderer _meshRenderer;

    bool _isActivated;

    bool _isDead;

    protected AudioSource mAudioSrc;


    protected override void Awake ()
    {

        base.Awake();

        PlayData playData = PlayData.GetInstance();


        _playerObj = playData.GetPlayerObj();
        mEnemyConstants = playData.GetEnemyConstants();

        

        _isAlert = false;
        if (mEnemyConstants)
        {
            // The death push comes from the shared constants; if there are none, the enemy only
            // falls.
            _deadVector = new Vector3(mEnemyConstants.EnemyDeadFlyForceX, mEnemyConstants.EnemyDeadFlyForceY);
        }
        else {
            _deadVector = Vector3.zero;
        }

        _isAlertStarted = false;

        _meshRenderer = GetComponentInChildren<MeshRenderer>();

        _isActivated = false;
        _isDead = false;


        BoxCollider2D box = GetComponent<BoxCollider2D>();
        // The box is a trigger, so the enemy detects overlaps without blocking physically.
        box.isTrigger = true;


        mAudioSrc = gameObject.AddComponent<AudioSource>();
        mAudioSrc.playOnAwake = false;
    }

    /// <summary>
    /// Takes the range already squared, to compare with SqrMagnitude without a square root; a range
    /// of 5 is passed as 25.
    /// </summary>
    protected void initEnemy(float alertRangeSqr) {
        _alertRangeSqr = alertRangeSqr;
        
    }

    protected void StartAlert ()
    {
        _isAlertStarted = true;
    }

    protected void StopAlert ()
    {
        _isAlertStarted = false;
        _isAlert = false;
    }


    protected override void CEMUpdate ()
    {
        if(!_isActivated && _meshRenderer != null && _meshRenderer.isVisible){
            _isActivated = true;
            InBound();
        }

        if (_isActivated) {
            base.CEMUpdate();


            if (_isAlertStarted && !_isAlert)
            {
                Vector3 playerVec = _playerObj.transform.position;

                _thisVec = this.transform.position;
                Vector3 targetDir = playerVec - _thisVec;

                float dist = Vector3.SqrMagnitude(targetDir);

                // Only for lemurs to the right of the player
                if (dist <= _alertRangeSqr && targetDir.x < 0)
                {

                    // The own collider is off during the cast so the ray cannot hit this enemy
                    // first; it is turned back on right after.
                    this.GetComponent<Collider2D>().enabled = false;
                    RaycastHit2D ray = Physics2D.Raycast(_thisVec, targetDir);
                    Debug.DrawRay(_thisVec, targetDir, Color.red);

                    this.GetComponent<Collider2D>().enabled = true;
                    if (ray.collider != null)
                    {
                        // Only the first collider the ray hits counts, so anything between the
                        // enemy and a tagged target blocks the alert.
                        if (ray.collider.tag == "Red" || ray.collider.tag == "Blue"
                            || ray.collider.tag == "BlueFly" || ray.collider.tag == "Yellow" || ray.collider.tag == "YellowDig" || ray.collider.tag == "Purple")
                        {
                            Alert();
                        }
                    }
                }
            }
        }
    }

    protected virtual void Alert ()
    {
        _isAlert = true;
    }

    public virtual void Hit ()
    {
    }

    protected virtual void IsCheckCulling (bool value)
    {
        // A false value activates the enemy once, like becoming visible; a true value deactivates
        // it, so CEMUpdate skips the shared update until it is seen again.
        if (value == false) {
            if (!_isActivated) {
                _isActivated = true;
                InBound ();
            }
        } else {
            _isActivated = !value;
        }
    }

    protected void DeadFlyOut ()
    {
        _isDead = true;
        mAudioSrc.PlayOneShot (mEnemyConstants.EnemyLemurDie);
        GetComponent <Rigidbody2D> ().velocity = Vector3.zero;
        // The velocity is cleared first so the death push sets the launch on its own, and gravity
        // then pulls the body down until it leaves the lower bound and is disposed.
        GetComponent <Rigidbody2D> ().AddForce (_deadVector);
        GetComponent <Rigidbody2D> ().gravityScale = 1;

        _playerObj.GetComponent <PlayerAction> ().EnemiesBeaten++;
    }

    protected override void Cleanup ()
    {
        Destroy (gameObject);
    }

    protected override void OutOfBoundBelow ()
    {
        Dispose ();
    }

    protected override void OutOfBoundLeft ()
    {
        Dispose ();
    }

    public bool IsDead {
        get {
            return _isDead;
        }
    }
}
