/*
 * Collapses an object once by playing DestroyAnimation on its Anime child and disabling all its
 * own 2D colliders. The parent's colliders are disabled on every call.
 */
using UnityEngine;

public class InteractiveObjScript : MonoBehaviour {

	public string DestroyAnimation = "Collapse";
	public GameObject ParentObject;
	

	private SkeletonAnimation anime;
	private bool _isDestroyed;

	private void Awake() {
		// Needs a child named Anime with a SkeletonAnimation, or this throws.
		anime = transform.FindChild("Anime").GetComponent<SkeletonAnimation>();
		_isDestroyed = false;
	}

	public void Destroy() {
		if (!_isDestroyed) {
			_isDestroyed = true;
			
			anime.Reset ();
			anime.state.SetAnimation (0, DestroyAnimation, false);

			Collider2D[] colliders = GetComponents<Collider2D> ();
			foreach (Collider2D c in colliders) {
				c.enabled = false;
			}
		}

		// This sits outside the _isDestroyed check, so repeat calls still reach the parent.
		if (ParentObject != null) {
			Collider2D[] parColliders = ParentObject.GetComponents<Collider2D>();
			foreach (Collider2D pc in parColliders) {
				pc.enabled = false;
			}
		}
	}
	
}
