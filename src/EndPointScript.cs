/*
 * Restarts a child skeleton from its setup pose and plays its non-looping "Finish" animation once.
 */
using UnityEngine;

public class EndPointScript : MonoBehaviour {

	SkeletonAnimation _anime;
	
	void Awake(){
		_anime = GetComponentInChildren<SkeletonAnimation>();
	}

	public void TriggerEndPoint()
	{
		_anime.Reset();
		_anime.skeleton.SetToSetupPose();
		_anime.state.SetAnimation(0, "Finish", false);
	}
	
}
