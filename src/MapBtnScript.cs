/*
 * A map stage button: pressing it plays the shared click sound and passes StageId to OPGDelegate,
 * which must already be assigned, as MapControlCenter does.
 */
using UnityEngine;
using Handlers;

public class MapBtnScript : MonoBehaviour {
	public void_cbfunc_int OPGDelegate;
	public int StageId;
	protected WorldConstants mWorldConstants;
	protected AudioSource mAudioSrc;

	void Awake(){
		mWorldConstants = GameObject.FindGameObjectWithTag("Constants").GetComponent<WorldConstants>();
		mAudioSrc = GameObject.FindGameObjectWithTag("ControlCenter").GetComponent<AudioSource>();
	}

	public void OnBtnPressed() {
		mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
		OPGDelegate(StageId);
	}
}
