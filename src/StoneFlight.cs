/*
 * A thrown stone that damages the player on touching any player-tagged collider and is not removed
 * on contact. Afterwards it ignores that collider and any enemy it touches. It disposes itself
 * when it leaves the bounds below, above or to the left, and Cleanup destroys only its own object.
 */
using UnityEngine;

public class StoneFlight : GameObjBase
{
    protected override void Awake()
    {
        base.Awake();
    }

	protected override void CEMUpdate()
	{
        base.CEMUpdate();
	}

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Unlike the lemurs, it takes no hit itself. IgnoreCollision lets it pass through the
        // player or enemy from then on.
        if (collision.collider.tag == "Red" || collision.collider.tag == "Blue" || collision.collider.tag == "BlueFly" || collision.collider.tag == "Yellow" || collision.collider.tag == "Purple" || collision.collider.tag == "Enemy")
        {
            if (collision.collider.tag != "Enemy")
            {
                GameObject player = collision.gameObject;
                PlayerAction playerAction = player.GetComponent<PlayerAction>();
                playerAction.TakeDamage(0);
            }
            Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());
        }
    }

    protected override void Cleanup()
    {
        // The stone has no wrapper parent, so only its own object is destroyed.
        Destroy(gameObject);
    }

    protected override void OutOfBoundBelow()
    {
		Dispose ();
    }

	protected override void OutOfBoundTop()
	{
		Dispose ();
	}

	protected override void OutOfBoundLeft()
	{
		Dispose ();
	}
}
