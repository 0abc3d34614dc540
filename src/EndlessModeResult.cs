/*
 * Result popup for endless mode. Init shows or hides the new-record badge, plays the matching
 * clip, and fills in the formatted distance, banana and lemur counts. For a record,
 * UpdateSystemTime keeps replacing a single particle at a random local position every
 * ParticleReplaceDuration. Each button handler calls its callback and then plays the click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class EndlessModeResult : Popup {

    public GameObject RandomParticleObj;
    public GameObject NewRecordImgObj;
    public Text RecordText;
    public Text BananaCollectedText;
    public Text LemursBeatenText;
    public float ParticleReplaceDuration;
    public float ParticleMinX;
    public float ParticleMaxX;
    public float ParticleMinY;
    public float ParticleMaxY;
    public AudioClip BeatRecordAudio;
    public AudioClip NotBeatRecordAudio;
    public void_cbfunc_void ShareToFBCB;
    public void_cbfunc_void ShareToTwitterCB;
    public void_cbfunc_void ShareToWechatCB;
    public void_cbfunc_void RankingCB;
    public void_cbfunc_void RestartCB;
    public void_cbfunc_void ReturnToMapCB;

    private GameObject _randParticle;
    private float _ctime;
    /// <summary>
    /// Set only for a new record; it enables particle replacement in UpdateSystemTime.
    /// </summary>
    private bool _isRandParticle;
    private AudioSource _audioSource;

    // Use this for initialization
    protected override void Awake () {
        base.Awake();
        _randParticle = null;
        _isRandParticle = false;

        _audioSource = GetComponent<AudioSource>();
        StartSystemTimeStamp();
	}

    public void Init(float record, bool isRecord, int bananaCount, int lemurBeaten)
    {
        if (isRecord)
        {
            NewRecordImgObj.SetActive(true);
            _isRandParticle = true;
            _audioSource.clip = BeatRecordAudio;
            _audioSource.Play();
        }else{
            NewRecordImgObj.SetActive(false);
            _audioSource.clip = NotBeatRecordAudio;
            _audioSource.Play();
        }

        LocalizationManager lzm = LocalizationManager.GetInstance();
        string dformat = lzm.GetString("Generic.DistanceFormat");
        // Distance is shown at a tenth of the raw value, rounded to two places: 1234.56 becomes
        // 123.46.
        double res = System.Math.Round(record * 0.1f, 2);
        RecordText.text = string.Format(dformat, res);

        BananaCollectedText.text = bananaCount.ToString();
        LemursBeatenText.text = lemurBeaten.ToString();
    }

    protected override void UpdateSystemTime(float deltaTime)
    {
        base.UpdateSystemTime(deltaTime);
        if (_isRandParticle)
        {
            _ctime += deltaTime;
            // _ctime starts at zero, so the first particle appears only after one full
            // ParticleReplaceDuration.
            if (_ctime > ParticleReplaceDuration)
            {
                _ctime = 0f;
                // Keeps at most one particle alive by destroying the previous one first.
                if (_randParticle != null)
                {
                    Destroy(_randParticle);
                    _randParticle = null;
                }
                _randParticle = Instantiate(RandomParticleObj);
                // Parenting without keeping world position makes the random x and y below local to
                // the popup; z keeps the prefab's value.
                _randParticle.transform.SetParent(transform, false);
                Vector3 pos = _randParticle.transform.localPosition;
                pos.x = Random.Range(ParticleMinX, ParticleMaxX);
                pos.y = Random.Range(ParticleMinY, ParticleMaxY);
                _randParticle.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Each handler runs its callback before the click sound; the callback must be assigned, or
    /// invoking it throws and the sound is skipped.
    /// </summary>
    public void ShareToFBClicked()
    {
        ShareToFBCB();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
    public void ShareToTwitterClicked()
    {
        ShareToTwitterCB();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
    public void ShareToWechatClicked()
    {
        ShareToWechatCB();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
    public void RankingClicked()
    {
        RankingCB();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
    public void RestartBtnClicked()
    {
        RestartCB();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
    public void ReturnToMapclicked()
    {
        ReturnToMapCB();
        mAudioSrc.PlayOneShot(mWorldConstants.BtnClickedSfx);
    }
}
