/*
 * Plays background music through the AudioSource on the same GameObject, which Awake must look up
 * before PlayBGM is called.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	public AudioClip IntroBGM;
	public AudioClip MainMenuBGM;
	public AudioClip MapMenuBGM;
	public AudioClip PlaygroundBGM;
    public AudioClip BossFight;

    AudioSource _audioSource;
	AudioClip _activeClip;
	
	// Use this for initialization
	void Awake () {
		_audioSource = gameObject.GetComponent<AudioSource> ();
		_activeClip = null;
	}
	
    public void PlayBGM(AudioClip bgmClip)
    {
        // Asking again for the clip that was last requested does nothing, so that track does not
        // restart from the beginning.
        if (_activeClip != bgmClip)
        {
            _audioSource.clip = bgmClip;
            _audioSource.Play();
            _activeClip = bgmClip;
        }
    }
}
