/*
 * Empty component: its Start, Update and OnDrawGizmos have no bodies.
 */
using UnityEngine;

public class DrawCollider : MonoBehaviour {

	void Start () {
		
	}

	void Update () {
		
	}

    private void OnDrawGizmos()
    {
    }
}
