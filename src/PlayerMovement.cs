/*
 * Moves the player's Rigidbody2D by adding velocity every update according to a MOVEMENT_STATE.
 * Jump, Fly and Glide set a one-shot state. ApplyState turns that state into an impulse and then
 * into its continuing state or STATE_NONE. Ground contacts on GroundCollider call Land, which
 * returns to running. Other collisions and triggers are passed to PlayerAction. CEMFixedUpdate
 * clamps velocity, and CEMUpdate also checks the death height, casts forward rays that toggle the
 * camera's drag-death flag, and reports rising or falling to PlayerAction. StopMovement and
 * ResumeMovement freeze the body and later restore its cached velocity and position.
 */
using UnityEngine;

public enum MOVEMENT_STATE
{
    STATE_NONE,
    STATE_JUMPING,
    STATE_FLY,
    STATE_FLYING,
    STATE_GLIDE,
    STATE_GLIDING,
    STATE_RUN,
    STATE_RUNNING
}

public class PlayerMovement : GameObjBase {


    public float JumpPow;
    public float MovePow;
    public float FlyPow;
	public float GlidePow;
    public float MaxVelocityX;
    public float MaxFloatVelocityY;
    public float FlyGravityScale;

    public LayerMask RayLayerMask;
    public float RayTolerance;

    public GameObject ParticleObj;
    public GameObject DoubleJumpObj;

    public GameObject GroundCollider;

    /// <summary>
    /// Only STATE_FLY, STATE_GLIDE, STATE_RUN and STATE_JUMPING advance to another value in
    /// ApplyState; the continuing states repeat each frame.
    /// </summary>
    MOVEMENT_STATE _state;
    private bool _isJumping;
    private Rigidbody2D _playerRigidBody;
    private bool _inAir;
    /// <summary>
    /// True after the air jump is used or flight starts; Land clears it, which allows a new air
    /// jump.
    /// </summary>
    private bool _isSecondJump;

    /// <summary>
    /// Set by Fly and multiplies FlyPow for every frame of that flight.
    /// </summary>
    private float _forceRate;

    private MainCamTrace _mainCamTrace;

    Vector2 _force;
    Vector2 _velocity;

    PlayerAction _paScript;

    private Vector2 _forwardVec;

    private Vector2 _rayPosVecBottom;
    private Vector2 _rayPosVecTop;

    private ParticleSystem _particle;

    private bool _isDead;

    /// <summary>
    /// While set, ApplyBound caps x speed at _maxPropelVelocityX instead of MaxVelocityX and drops
    /// the ±20 vertical clamp; Land clears it.
    /// </summary>
    private bool _isPropel;
    private float _maxPropelVelocityX;

    private bool _isSuppressed;
    private Vector2 _cacheVelocity;
    private Vector3 _cachePosition;
    /// <summary>
    /// Set by StopMovement and cleared by ResumeMovement; while set, ApplyState and ApplyBound do
    /// not run and leaving the ground does not mark the body as airborne.
    /// </summary>
    private bool _hasStopped;

	protected override void Awake () {
      
        base.Awake();

        // Requires an object tagged "Player" with a PlayerAction component.
        _paScript = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerAction>();
        _playerRigidBody = GetComponent<Rigidbody2D>();
        _inAir = true;
        _isSecondJump = false;

        _state = MOVEMENT_STATE.STATE_NONE;

        _force = new Vector2(0, 0);
        _velocity = new Vector2(0, 0);

        _forceRate = 1.0f;

        _particle = ParticleObj.GetComponent<ParticleSystem>();

        _forwardVec = new Vector2(1, 0);
        _rayPosVecBottom = new Vector2();
        _rayPosVecTop = new Vector2();

        _isDead = false;
	}

   
    void OnCollisionEnter2D(Collision2D coll)
    {
        bool isLand = false;
        // A contact counts as landing only on GroundCollider, on a ground tag, with an upward
        // normal while airborne. The first contact on any other collider stops the scan, after an
        // enemy hit if the other object is tagged "Enemy".
        foreach (ContactPoint2D contact in coll.contacts)
        {
            if (contact.otherCollider == GroundCollider.GetComponent<BoxCollider2D>())
            {
                if (coll.gameObject.tag == "PlayArea" || coll.gameObject.tag == "BreakableGrass" || coll.gameObject.tag == "BreakableWood" || coll.gameObject.tag == "HulkShooting")
                {
                    if (contact.normal.y > 0 && _inAir)
                    {
                        isLand = true;
                        break;
                    }
                }
            }
            else
            {

                if (coll.gameObject.tag == "Enemy")
                {
                    _paScript.HitHostileObj(coll.gameObject);
                }

                break;
            }
        }

        if (isLand)
            Land();
    }

    private void Land()
    {
        _inAir = false;
        _isPropel = false;
        _paScript.Landed();
        _state = MOVEMENT_STATE.STATE_RUN;
        ResetGravity();
        // Adds MovePow right away so the run keeps its speed from the first frame on the ground.
        AddForce(MovePow, 0);
        _isSecondJump = false;
    }


    void OnCollisionExit2D(Collision2D coll)
    {
        foreach (ContactPoint2D contact in coll.contacts)
        {
            if (contact.otherCollider == GroundCollider.GetComponent<BoxCollider2D>())
            {
                if (coll.gameObject.tag == "PlayArea" || coll.gameObject.tag == "BreakableGrass" || coll.gameObject.tag == "BreakableWood" || coll.gameObject.tag == "HulkShooting")
                {
                    if (!_hasStopped)
                    {
                        // Leaving ground while stopped keeps the body grounded, so a frozen player
                        // does not switch to air animations.
                        _inAir = true;
                    }
                    AddForce(MovePow, 0);
                    break;
                }
            }
        }
    }
	// Use this for initialization
	protected override void Start () {
        base.Start();
        _mainCamTrace = mCameraObj.GetComponent<MainCamTrace>();
        Debug.Log("Start");
        _state = MOVEMENT_STATE.STATE_RUN;
	}

    void AddForce(float x, float y)
    {
        _force.Set(x, y);
        // Adds straight to velocity, so it acts as an instant impulse with no mass and no time
        // step. A call every frame adds MovePow to x each time, and ApplyBound limits the total.
        _playerRigidBody.velocity += _force;
    }

    bool RayCast(Vector2 position, Vector2 direction, LayerMask mask, float tolerance)
    {
        RaycastHit2D hit = Physics2D.Raycast(position, direction, Mathf.Infinity, RayLayerMask);

        // On a miss RaycastHit2D has distance 0, so the collider check keeps a miss from counting
        // as a hit within tolerance.
        return hit.distance < tolerance && hit.collider != null;
    }

    public void StopMovement(STUCK_TYPE StuckType)
    {
        if (!_isDead)
        {
            // The cached position is restored on resume, so any drift during the stop is undone.
            _cacheVelocity = _playerRigidBody.velocity;
            _cachePosition = _playerRigidBody.transform.position;
            _playerRigidBody.gravityScale = 0;
            _playerRigidBody.velocity = Vector2.zero;
            _paScript.Stuck(StuckType);
            _hasStopped = true;
        }
    }

    public void ResumeMovement()
    {
        if (_hasStopped)
        {
            MONKEY_STATE monkeyState = _paScript.getMonkeyState();
            // Flight and glide gravity comes back only for BLUE_FLY or BLUE_GLIDE; any other
            // monkey state gets normal gravity.
            _playerRigidBody.gravityScale = (monkeyState == MONKEY_STATE.BLUE_FLY || monkeyState == MONKEY_STATE.BLUE_GLIDE) ? FlyGravityScale : 1.0f;
            _playerRigidBody.velocity = _cacheVelocity;
            _playerRigidBody.transform.position = _cachePosition;
            _hasStopped = false;
            AddForce(MovePow, 0);
        }
    }

    void ApplyBound()
    {
        if (_isPropel)
        {
            // Example: MaxVelocityX 8 and x speed 7.8 after another MovePow of 0.5 gives 8.3,
            // which is cut to 8 with y unchanged.
            if (_playerRigidBody.velocity.x > _maxPropelVelocityX)
            {
                _velocity.Set(_maxPropelVelocityX, _playerRigidBody.velocity.y);
                _playerRigidBody.velocity = _velocity;
            }
        }
        else
        {
            if (_playerRigidBody.velocity.x > MaxVelocityX)
            {
                _velocity.Set(MaxVelocityX, _playerRigidBody.velocity.y);
                _playerRigidBody.velocity = _velocity;
            }
        }

        // In BLUE_FLY, upward speed is also limited to MaxFloatVelocityY, which keeps repeated
        // FlyPow impulses from building up.
        if (_paScript.getMonkeyState() == MONKEY_STATE.BLUE_FLY)
        {
            if (_playerRigidBody.velocity.y > MaxFloatVelocityY)
            {
                _velocity.Set(_playerRigidBody.velocity.x, MaxFloatVelocityY);
                _playerRigidBody.velocity = _velocity;
            }
        }

        if (!_isPropel)
        {
            // Example: a fall at -27 is set to -20 and a rise at 24 to 20; propelled movement
            // skips this clamp.
            if (_playerRigidBody.velocity.y < -20.0f)
            {
                _force.Set(_playerRigidBody.velocity.x, -20.0f);
                _playerRigidBody.velocity = _force;
            }
            else if (_playerRigidBody.velocity.y > 20.0f)
            {
                _force.Set(_playerRigidBody.velocity.x, 20.0f);
                _playerRigidBody.velocity = _force;
            }
        }
    }

    void ApplyState(MOVEMENT_STATE state)
    {
        switch (state)
        {
            // Zeroing velocity first makes every jump the same height, whatever the fall speed
            // before it. The state then goes to STATE_NONE, which keeps adding MovePow through the
            // default case until Land sets STATE_RUN.
            case MOVEMENT_STATE.STATE_JUMPING:
                _inAir = true;
                _playerRigidBody.velocity = Vector2.zero;
                AddForce(MovePow, JumpPow);
                _state = MOVEMENT_STATE.STATE_NONE;
                break;
            case MOVEMENT_STATE.STATE_FLY:
                _inAir = true;
                // Only the first flight frame zeroes velocity; STATE_FLYING adds FlyPow times the
                // rate on top each later frame.
                _playerRigidBody.velocity = Vector2.zero;
                AddForce(MovePow, FlyPow * _forceRate);
                _state = MOVEMENT_STATE.STATE_FLYING;
                break;
            case MOVEMENT_STATE.STATE_FLYING:
                _inAir = true;
                AddForce(MovePow, FlyPow * _forceRate);
                break;
			case MOVEMENT_STATE.STATE_GLIDE:
				_inAir = true;
				AddForce(MovePow, GlidePow);
				_state = MOVEMENT_STATE.STATE_GLIDING;
				break;
			case MOVEMENT_STATE.STATE_GLIDING:
				_inAir = true;
				AddForce(MovePow, GlidePow);
				break;
            case MOVEMENT_STATE.STATE_RUN:
                AddForce(MovePow, 0);
                _state = MOVEMENT_STATE.STATE_RUNNING;
                break;
            case MOVEMENT_STATE.STATE_RUNNING:
                AddForce(MovePow, 0);
                break;
            default:
                AddForce(MovePow, 0);
                break;

        }
    }   

    protected override void CEMFixedUpdate () {
        base.CEMFixedUpdate();
        if (!_hasStopped)
        {
            ApplyBound();
        }
        
    }
    protected override void CEMUpdate()
    {
        base.CEMUpdate();

        // While suppressed, nothing else in this update runs, including the death-height check.
        // Nothing in this class clears the flag.
        if (_isSuppressed)
        {
            return;
        }

        if (!_hasStopped && !_isDead)
        {
            ApplyState(_state);
        }
       
        // Falling below the death height calls Dead on every update frame while the body stays
        // there.
        if (transform.position.y < mWorldConstants.DeadHeight)
        {
            _paScript.Dead();
            return;
        }

        if (_isDead)
            return;

        // Measures from the body collider of the currently active collider object, so the rays
        // follow whichever shape PlayerAction has active.
        BoxCollider2D body = _paScript.GetActiveColliderObj().GetComponent<PlayerCollider>().BodyCollider;

        // bounding box width / height
        Vector2 boundBox = body.size;
        // bounding box offset
        Vector2 boundOffset = body.offset;
        // parent coordinate
        Vector2 parentPos = body.transform.parent.localPosition;


        // Set coordinate raycast position

        _rayPosVecBottom.Set(this.transform.position.x + parentPos.x + boundOffset.x + boundBox.x / 2,
            this.transform.position.y + parentPos.y + boundOffset.y - boundBox.y / 2);

        _rayPosVecTop.Set(this.transform.position.x + parentPos.x + boundOffset.x + boundBox.x / 2,
           this.transform.position.y + parentPos.y  + boundOffset.y + boundBox.y / 2 );




        // Something within RayTolerance straight ahead at either height turns the camera's
        // drag-death flag on; otherwise it is turned off.
        if (RayCast(_rayPosVecBottom, _forwardVec, RayLayerMask, RayTolerance) || RayCast(_rayPosVecTop, _forwardVec, RayLayerMask, RayTolerance))
        {
            _mainCamTrace.SetDragDeathActivated(true);
        }
        else
        {
            _mainCamTrace.SetDragDeathActivated(false);
        }

        // Speeds between -2 and 2 report nothing, which keeps the current animation near the top
        // of a jump. The air-jump report and its particle play fire on every frame while rising
        // after an air jump.
        if (_inAir && _paScript.getMonkeyState() != MONKEY_STATE.BLUE_FLY)
        {
            if (_playerRigidBody.velocity.y > 0.0f)
            {
                if (_isSecondJump)
                {
                    _paScript.inAirDoubleUp();
					DoubleJumpObj.GetComponent<ParticleSystem>().Play();
                }
                else if (_playerRigidBody.velocity.y > 2.0f)
                {
                    _paScript.inAirUp();
                }
            }
            else if (_playerRigidBody.velocity.y < -2.0f)
            {
                _paScript.inAirDown();
            }
        }


        // Ground dust is emitted only while the body is grounded.
        _particle.enableEmission = (!_inAir);
    }
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.tag == "BreakableGrass" || coll.tag == "BreakableWood" || coll.tag == "RockTerrain"
			|| coll.tag == "WoodBarrier" || coll.tag == "RockBarrier"
            || coll.tag == "Spike" || coll.tag == "Enemy" || coll.tag == "EndPoint" || coll.tag == "Banana" || coll.tag == "DragDeath" || coll.tag == "Heart" || coll.tag == "ASP" || coll.tag == "BossTrigger" || coll.tag == "HulkShooting" )
        {
            // A propelled player breaks grass by destroying every InteractiveObjScript under the
            // grass's parent, and that trigger is not passed to PlayerAction.
            if (_isPropel && coll.tag == "BreakableGrass"){
                GameObject parent = coll.transform.parent.gameObject;
                InteractiveObjScript[] IOs = parent.GetComponentsInChildren<InteractiveObjScript>();
                foreach (InteractiveObjScript IO in IOs)
                {
                    IO.Destroy();
                }
            }
            else
                _paScript.EnterTrigger(coll);
        }
        else if (coll.tag == "TunnelMedium" || coll.tag == "TunnelSmall")
        {
            _paScript.EnterTunnel(coll);
        }
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.tag == "BreakableGrass" || coll.tag == "BreakableWood" || coll.tag == "RockTerrain"
            || coll.tag == "WoodBarrier" || coll.tag == "RockBarrier"
            || coll.tag == "Spike" || coll.tag == "Enemy" || coll.tag == "EndPoint" || coll.tag == "Banana" || coll.tag == "Heart" || coll.tag == "ASP" || coll.tag == "BossTrigger" || coll.tag == "HulkShooting") 
        {
            _paScript.LeaveTrigger(coll);
        }
        else if (coll.tag == "TunnelMedium" || coll.tag == "TunnelSmall")
        {
            _paScript.LeaveTunnel(coll);
        }
    }

    public void ResetDragDeath()
    {
        _mainCamTrace.SetDragDeathActivated(false);
    }

    public void StopCameraChase()
    {
        _mainCamTrace.StopCameraChase();
    }

    public void Jump()
    {
        // One jump from the ground and one more in the air; a third request does nothing until
        // Land.
        if (!_inAir)
        {
            _state = MOVEMENT_STATE.STATE_JUMPING;
        }
        else if (!_isSecondJump)
        {
            _state = MOVEMENT_STATE.STATE_JUMPING;
            _isSecondJump = true;
        }
    }

    public void Breakground()
    {
        if (!_inAir)
        {
            Debug.Log("In Air True 2");
            _inAir = true;
        }
    }

    public void Fly(float forceRate)
    {
        // Marks the air jump as used, so no jump is possible during flight until landing.
        _isSecondJump = true;
        _state = MOVEMENT_STATE.STATE_FLY;
        _forceRate = forceRate;
        _playerRigidBody.gravityScale = FlyGravityScale;
    }

	public void Glide()
	{
		_state = MOVEMENT_STATE.STATE_GLIDE;
		// Glide starts from rest, and each later frame adds MovePow and GlidePow with the lower
		// flight gravity.
		_playerRigidBody.velocity = Vector2.zero;
        _playerRigidBody.gravityScale = FlyGravityScale;
	}

    public void ResetGravity()
    {
        _playerRigidBody.gravityScale = 1;
    }

    public void StartDying()
    {
        Debug.Log("Start Dying");
        ResetGravity();
        // Throws the body back and up with half gravity. Turning off GroundCollider stops further
        // landings, so it falls through the ground toward the death height.
        _playerRigidBody.velocity = new Vector2(-3.0f, 10.0f);
        _playerRigidBody.gravityScale = 0.5f;
        GroundCollider.SetActive(false);
        _isDead = true;
    }

    public void Dig()
    {
        _playerRigidBody.velocity = Vector2.zero;
    }


    public void Propel(Vector3 angle, float force, float maxPropelVelocityX)
    {
        // The angle is scaled by force and used as the new velocity, since velocity is zeroed
        // before the impulse.
        Vector3 data = angle * force;
        Debug.Log("Propel " + data);
        _playerRigidBody.velocity = Vector2.zero;
        AddForce(data.x, data.y);
        _maxPropelVelocityX = maxPropelVelocityX;
        _isPropel = true;
        _paScript.PlayPropelSfx();
    }

    public bool IsPropel()
    {
        return _isPropel;
    }

    public void SuppressForTransition(){
        _isSuppressed = true;
    }

    public bool IsInAir
    {
        get
        {
            return _inAir;
        }
    }

    public bool IsStopped
    {
        get
        {
            return _hasStopped;
        }
    }
}
