/*
 * A thrown shot gets one forward-and-up push on creation and reacts to what it touches. It is
 * disposed when it leaves through the bottom, top or right edge. An enemy hit calls Hit, plays the
 * stone-hit clip through the callback and pushes the shot backwards. Any other touch, except
 * player parts and Banana objects, stops collision checks after the frame and disables the
 * collider. From then on, the fixed update clamps horizontal speed.
 */
using UnityEngine;
using System.Collections;

public class BulletFlight : GameObjBase  {

	public void_cbfunc_audioClip PlaySfxCB;
	public float BoundVX;
	public float ForwardPow;
	public float UpPow;
	public AudioClip StoneHitClip;
	private Vector2 _forceVec;
	private Vector2 _dropVec;
	private Rigidbody2D _rigidBody2d;

	private bool _isCheckCollision;

	protected override void Awake() {
		base.Awake();
		_forceVec = new Vector2(ForwardPow, UpPow);
		// Pushes back along x only, with the launch's forward strength: a ForwardPow of 200 gives
		// (-200, 0).
		_dropVec = new Vector2(-ForwardPow, 0);
		gameObject.GetComponent<Rigidbody2D>().AddForce(_forceVec);
		_isCheckCollision = true;
	}

	void OnCollisionEnter2D(Collision2D collision) {
		CheckCollision(collision.collider);
	}


	void OnTriggerEnter2D(Collider2D collider) {
		
		CheckCollision(collider);
	}

	void CheckCollision(Collider2D collider) {
		if(_isCheckCollision) {
			GameObject go = collider.gameObject;
			// Colliders on children of the Player-tagged object are ignored.
			if(go.transform.parent != null && go.transform.parent.gameObject.tag == "Player") {
				return;
			} else if(collider.tag == "Enemy") {
				EnemyBase eb = collider.gameObject.GetComponent<EnemyBase>();
				eb.Hit();
				if(PlaySfxCB != null) {
					PlaySfxCB(StoneHitClip);
				}
				// Enemy hits leave _isCheckCollision set, so the shot can still hit further
				// enemies.
				gameObject.GetComponent<Rigidbody2D>().AddForce(_dropVec);
			} else if (collider.tag != "Banana") {
				StartCoroutine(WaitAndRelease());
			}
		}
	}
	

	protected override void CEMFixedUpdate() {
		base.CEMFixedUpdate();
		if(!_isCheckCollision) {
			Rigidbody2D b = gameObject.GetComponent<Rigidbody2D>();
			Vector3 v = b.velocity;
			// The clamp applies only after release: with BoundVX 3, a v.x of -5 becomes -3.
			if(v.x > BoundVX) {
				v.x = BoundVX;
			} else if (v.x < -BoundVX) {
				v.x = -BoundVX;
			}
			b.velocity = v;
		}
	}

	IEnumerator WaitAndRelease() {
		yield return new WaitForEndOfFrame();
		_isCheckCollision = false;
		gameObject.GetComponent<Collider2D>().enabled = false;
	}
	
	protected override void Cleanup() {
		Destroy(gameObject);
	}

	protected override void OutOfBoundBelow ()
	{
		Dispose ();
	}

	protected override void OutOfBoundTop ()
	{
		Dispose ();
	}

	protected override void OutOfBoundRight ()
	{
		Dispose ();
	}

}
