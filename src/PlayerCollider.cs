using UnityEngine;

/// <summary>
/// On each form's Collider child: the body collider used for overlap tests and forward rays.
/// </summary>
public class PlayerCollider : MonoBehaviour {
    public BoxCollider2D BodyCollider;
}
