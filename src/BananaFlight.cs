/*
 * Runs a thrown banana. It flies freely and passes through enemies and through the player-tagged
 * colliders while in the air. Once it touches the PlayArea it shows the ground sprite and turns
 * harmful. After that, a player-tagged contact other than YellowDig costs 2 damage, and any
 * player-tagged contact knocks the banana away with DeadFlyOut. Throw applies the launch force and
 * the drop sound, and leaving the bottom, top or left bound calls Dispose.
 */
using UnityEngine;

public class BananaFlight : GameObjBase {

    #region editable fields

    public Sprite BananaGroundSprite;
    public Sprite BananaFlightSprite;

    public AudioClip BananaDropClip;

    #endregion

    EnemyConstants _enemyConstants;

    /// <summary>
    /// Stays false until the first PlayArea contact and is never reset, so it decides for the
    /// banana's whole life whether player contacts hurt.
    /// </summary>
    bool _isOnGround;

    protected override void Awake() {
        base.Awake();
        PlayData pd = PlayData.GetInstance();
        _isOnGround = false;
        _enemyConstants = pd.GetEnemyConstants();
    }

    void OnCollisionEnter2D(Collision2D collision) {
        if (collision.collider.tag == "Enemy") {
            // Ignoring the pair lets the banana pass through that enemy on every later contact as
            // well.
            Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());
        }
        else if (collision.collider.tag == "Red" ||
            collision.collider.tag == "Blue" ||
            collision.collider.tag == "BlueFly" ||
            collision.collider.tag == "Yellow" ||
            collision.collider.tag == "YellowDig" ||
            collision.collider.tag == "Purple") {            
            if (_isOnGround) {
                // A YellowDig contact knocks the banana away without dealing damage.
                if (collision.collider.tag == "YellowDig") {
                    DeadFlyOut();
                }
                else {
                    PlayerAction player = collision.gameObject.GetComponent<PlayerAction>();
                    // Assumes every object with these tags carries a PlayerAction; otherwise this
                    // call throws.
                    player.TakeDamage(2);

                    Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());

                    DeadFlyOut();
                }
            }
            else {
                // While still airborne the banana passes through the player harmlessly, and that
                // pairing stays ignored even after landing.
                Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());                
            }
        }
        else if (collision.collider.tag == "PlayArea") {
            _isOnGround = true;
            GetComponent<SpriteRenderer>().sprite = BananaGroundSprite;
        }
    }

    public void Throw(Vector2 force) {
        // Uses the default ForceMode2D.Force, so the velocity gained depends on the body's mass.
        GetComponent<Rigidbody2D>().AddForce(force);

        // play sound
        if (BananaDropClip != null) {
            GetComponent<AudioSource>().PlayOneShot(BananaDropClip);
        }

    }

    #region abstract func

    protected override void Cleanup() {
        Destroy(this.gameObject);
    }

    protected override void OutOfBoundBelow() {
        Dispose();
    }

    protected override void OutOfBoundTop() {
        Dispose();
    }

    protected override void OutOfBoundLeft() {
        Dispose();
    }

    #endregion


    protected void DeadFlyOut() {
        // With the collider disabled nothing can hit the banana again, so one banana cannot deal
        // damage twice. It then falls through the ground under gravity scale 1 after the push.
        GetComponent<Collider2D>().enabled = false;
        GetComponent<Rigidbody2D>().AddForce(
                new Vector3(_enemyConstants.EnemyDeadFlyForceX, _enemyConstants.EnemyDeadFlyForceY, 0.0f));
        GetComponent<Rigidbody2D>().gravityScale = 1.0f;
    }
}
