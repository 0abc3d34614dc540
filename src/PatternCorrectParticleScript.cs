using UnityEngine;

public class PatternCorrectParticleScript : MonoBehaviour {
	public float ParticleDuration = 0.5f;

	private float _currTime;

	// Use this for initialization
	void Awake () {
		_currTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// Unscaled time, so the particle still expires when the game is paused by time scale.
		_currTime += Time.unscaledDeltaTime;
		if(_currTime > ParticleDuration) {
			Destroy (this.gameObject);
		}
	}
}
