/*
 * A launch pad. Awake turns world up by the object's rotation once to get the push direction. When
 * a collider tagged as one of six player forms enters, the player's movement is propelled along
 * it, and each break-group object's edge collider is disabled.
 */
using UnityEngine;

public class MushroomScript : GameObjBase
{
	public GameObject[] BreakGroupList;
	public float PropulsionStr;
	public float MaxPropelVelocityX;
	private Vector3 _pushVec;
	private PlayerMovement _pmScript;

	//MUST NOT CHANGE THIS ORDER
	protected override void Awake() {
		base.Awake();

		PlayData pd = PlayData.GetInstance();
		// The Player-tagged object must exist and have PlayerMovement when this Awake runs.
		_pmScript = pd.GetPlayerObj().GetComponent<PlayerMovement>();
		_pushVec = Vector3.up;
		Quaternion q = transform.rotation;
		Vector3 eu = q.eulerAngles;
		// Converts the angles to radians: a 90° z rotation becomes about 1.571.
		eu *= Mathf.Deg2Rad;
		CommonUtils.Rotate(ref _pushVec, eu.x, eu.y, eu.z);
	}


	protected override void CEMUpdate()
	{
		base.CEMUpdate();
		// Draws the push direction ten units long in the scene view each update.
		Debug.DrawLine(transform.position, transform.position + _pushVec*10f, Color.red);
	}


	private void OnTriggerEnter2D(Collider2D collider) {
		if (collider.gameObject.tag == "Red"
			|| collider.gameObject.tag == "Blue"
			|| collider.gameObject.tag == "BlueFly"
			|| collider.gameObject.tag == "Yellow"
			|| collider.gameObject.tag == "YellowDig"
			|| collider.gameObject.tag == "Purple") {
			_pmScript.Propel(_pushVec,
			                 PropulsionStr,
			                 MaxPropelVelocityX);
			foreach (GameObject g in BreakGroupList) {
				// Every BreakGroupList entry needs an EdgeCollider2D, or this throws.
				EdgeCollider2D e = g.GetComponent<EdgeCollider2D>();
				e.enabled = false;
			}
		}
	}
}
