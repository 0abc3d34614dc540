using UnityEngine;

/// <summary>
/// A section scene's content children start inactive; they are turned on once the section is laid
/// on the course, so its items and enemies start where the section now lies.
/// </summary>
public class GroundObjActivator : MonoBehaviour {

    public void ActivateGroundObject(GameObject groundObj) {
        foreach (Transform child in groundObj.transform) {
            child.gameObject.SetActive(true);
        }
    }
}
