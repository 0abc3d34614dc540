/*
 * Holds a completion flag; StaticController destroys a speed line once it is true.
 */
using UnityEngine;

public class SpeedLineScript : MonoBehaviour {

    public bool IsSpdLineCompleted;
}
