/*
 * HUD canvas controller for the fly-power bar, player and boss hearts, an animated banana counter,
 * the ASP text and speed-line effects. Hearts are children named Heart1 up to HeartMaxHP, cached
 * by 1-based index, and their fades go through a SystemFadeDelegate. CEMUpdate counts the banana
 * display toward its target, spawns speed lines at jittered intervals up to MaxSpdLine, and
 * destroys lines whose flag is set. StartBlowHeartSequence removes one heart per second, calling a
 * callback each time and a finish callback at zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StaticController : CEMBase {

    public AudioClip[] BlowHeartClips;
    public int DefaultHP;
    public int MaxHP;
    public float DeductTime;
    public Text BananaText;
    public Text ASPText;
    public GameObject HeartContainer;
    public GameObject BossHeartContainer;
    public float BananaIncPerSecond;
    public GameObject SpdLineObj;
    public float SpdLineSpawnTime;
    public float SpdLineSpawnVar;
    public int MaxSpdLine;

    private float _currTime;
    private float _spawnTime;

	private GameObject _flyBarImage;
	private GameObject _flyBarUpgradedImage;
	private float _defaultBarWidth;
	private RectTransform _barRectTransform;
	private Vector2 _maskVector;
    private int _hp;
    private Animator _staticCanvasAnim;
    private Dictionary<int, GameObject> _heartMap;
    private Dictionary<int, GameObject> _bossHeartMap;
    private SystemFadeDelegate _sfd;
    private void_cbfunc_void _blowHeartCB;
    private void_cbfunc_void _blowHeartFinishedCB;

    /// <summary>
    /// Banana count currently displayed; CEMUpdate moves it toward _targetBanana.
    /// </summary>
    private float _showBanana;
    private bool _isWinAddBanana;
    private float _targetBanana;
    private float _bananaDiff;

    private AudioSource _audioSrc;
    /// <summary>
    /// Index of the next clip in BlowHeartClips; it wraps around.
    /// </summary>
    private int _blowHeartCount;
    private List<GameObject> _activeSpdLineList;
    private bool _isCreatingSpdLine;

	// Use this for initialization
	protected override void Awake () {
		base.Awake();
		_flyBarImage = gameObject.transform.FindChild ("FlyPowerBar").gameObject;
		_flyBarUpgradedImage = gameObject.transform.FindChild ("FlyPowerBarUpgraded").gameObject;
		_flyBarUpgradedImage.SetActive (false);
		_barRectTransform = _flyBarImage.GetComponent<RectTransform> ();
		_defaultBarWidth = _barRectTransform.rect.width;
		_maskVector = new Vector2(_defaultBarWidth, _barRectTransform.rect.height);

        _hp = DefaultHP;
        _heartMap = new Dictionary<int, GameObject>();
        // Needs children Heart1 to HeartMaxHP. With DefaultHP 3 and MaxHP 5, hearts 1 to 3 show
        // and 4 to 5 start hidden.
        for (int i = 1; i <= MaxHP; i++)
        {
            string name = "Heart" + i;
            GameObject heart = HeartContainer.transform.FindChild(name).gameObject;
            _heartMap[i] = heart;
            heart.SetActive(i <= DefaultHP);
        }

        _bossHeartMap = new Dictionary<int, GameObject>();
        _isWinAddBanana = false;
        _staticCanvasAnim = GetComponent<Animator>();
        _audioSrc = GetComponent<AudioSource>();

        _blowHeartCount = 0;
        _activeSpdLineList = new List<GameObject>();

        _sfd = new SystemFadeDelegate();
        // The heart fades started below depend on the fader's update being registered here.
        AddUpdateDelegate(_sfd.UpdateDelegate);
	}

    public void InitBossHeart(int HP)
    {
        BossHeartContainer.SetActive(true);
        for (int i = 1; i <= MaxHP; i++)
        {
            string name = "Heart" + i;
            GameObject heart = BossHeartContainer.transform.FindChild(name).gameObject;
            _bossHeartMap[i] = heart;
            heart.SetActive(i <= HP);
        }
    }

    public void DeductBossHp(int fromHp, int toHp)
    {
        // Fades hearts from fromHp down to toHp + 1, so 5 to 3 fades Heart5 and Heart4. The hearts
        // are not deactivated here, and toHp must not be above fromHp.
        for (int i = fromHp; i != toHp; i--)
        {
            GameObject obj = _bossHeartMap[i];
            _sfd.StartLerpToTargetOpacity(obj.GetComponent<Image>(), 1.0f, 0.0f, 5.0f, DeductTime);
        }
    }	
	
	public void updateBarMask(float barRate)
	{
        // Width scales with the rate: a default of 200 and a rate of 0.5 give 100. The height is
        // kept.
        float newXMask = _defaultBarWidth * barRate;
        _maskVector.Set(newXMask, _barRectTransform.rect.height);
        _barRectTransform.sizeDelta = _maskVector;
	}

    protected override void CEMUpdate()
    {
        base.CEMUpdate();
        if (_isWinAddBanana)
        {
            // Counts the shown total up at BananaIncPerSecond until it reaches the target, then
            // stops. At 10 per second, a 0.1 s frame adds 1.
            _showBanana += BananaIncPerSecond * Time.deltaTime;
            if (_showBanana > _targetBanana)
            {
                _showBanana = _targetBanana;
                _isWinAddBanana = false;
            }
            int bananaToShow = Mathf.RoundToInt(_showBanana);
            BananaText.text = bananaToShow.ToString();
        }

        // The spawn timer advances only while fewer than MaxSpdLine lines exist.
        if (_isCreatingSpdLine && _activeSpdLineList.Count < MaxSpdLine)
        {
            _currTime += Time.deltaTime;
            if (_currTime > _spawnTime)
            {
                Debug.Log("Create Speed Line");
                GameObject spd = Object.Instantiate(SpdLineObj);
                spd.transform.SetParent(gameObject.transform, false);
                Vector3 pos = spd.transform.localPosition;
                // This is the integer overload, so the vertical offset is a whole number from -375
                // to 374.
                pos.y += Random.Range(-375, 375);
                spd.transform.localPosition = pos;
                _activeSpdLineList.Add(spd);
                resetSpawnSpeedLine();
            }
        }

        // The index advances only when nothing is removed, because RemoveAt shifts later lines
        // down. The Count check guards the do-while's first pass on an empty list.
        if (_activeSpdLineList.Count > 0)
        {
            int i = 0;
            do
            {
                GameObject obj = _activeSpdLineList[i];
                SpeedLineScript script = obj.GetComponentInChildren<SpeedLineScript>();
                if (script.IsSpdLineCompleted)
                {
                    Object.Destroy(obj);
                    _activeSpdLineList.RemoveAt(i);
                }else{
                    i++;
                }
            } while (i < _activeSpdLineList.Count);
        }
    }

    public void CreateSpeedLine()
    {
        _isCreatingSpdLine = true;
        resetSpawnSpeedLine();
    }

    private void resetSpawnSpeedLine()
    {
        _currTime = 0f;
        // SpdLineSpawnTime 1 and SpdLineSpawnVar 0.3 give an interval between 0.7 and 1.3 seconds.
        _spawnTime = SpdLineSpawnTime + Random.Range(-SpdLineSpawnVar, SpdLineSpawnVar); 
    }

    public void DestroySpeedLine()
    {
        _isCreatingSpdLine = false;
        foreach (GameObject obj in _activeSpdLineList)
        {
            Object.Destroy(obj);
        }
        _activeSpdLineList.Clear();
    }

    public void AddBanana(int banana)
    {
        // Targets accumulate, so a call during a count-up extends it rather than restarting it.
        _isWinAddBanana = true;
        _targetBanana += banana;
    }

    public void SetASP(int ASP)
    {
        ASPText.text = ASP.ToString();
    }

    public void AddHP()
    {
        _hp++;
        // At MaxHP the call changes nothing visible; otherwise the next heart is shown and faded
        // in.
        if (_hp > MaxHP)
        {
            _hp = MaxHP;
            return;
        }
        GameObject heart = _heartMap[_hp];
        heart.SetActive(true);
        _sfd.StartLerpToTargetOpacity(heart.GetComponent<Image>(), 0.0f, 1.0f, 5.0f, DeductTime);
    }

    public void deductHP(int hp)
    {
        int oriHp = _hp;
        _hp -= hp;
        // HP is floored at zero, and hearts from the old value down to the new value + 1 fade out.
        // 3 minus 2 fades Heart3 and Heart2; deducting 0 fades none.
        if (_hp < 0)
        {
            _hp = 0;
        }

        for (int i = oriHp; i != _hp; i--)
        {
            GameObject heart = _heartMap[i];
            _sfd.StartLerpToTargetOpacity(heart.GetComponent<Image>(), 1.0f, 0.0f, 5.0f, DeductTime);
        }
    }

    public int HP
    {
        get { return _hp; }
    }

    public void StartWinAnimation()
    {
        _staticCanvasAnim.Play("StaticCanvasAnim");
    }

    public void StartBlowHeartSequence(void_cbfunc_void blowHeartCB, void_cbfunc_void blowHeartFinishedCB)
    {
        _blowHeartCB = blowHeartCB;
        _blowHeartFinishedCB = blowHeartFinishedCB;
        BlowLatestHeart();
    }

    private void BlowLatestHeart()
    {
        // Each step hides the top heart at once, lowers HP, calls the per-heart callback, plays
        // the next clip, and repeats after one second. At zero HP it calls the finish callback
        // instead. BlowHeartClips must not be empty.
        if (_hp > 0)
        {
            GameObject latestHeart = _heartMap[_hp];
            latestHeart.SetActive(false);
            _hp -= 1;
            _blowHeartCB();
            _audioSrc.PlayOneShot(BlowHeartClips[_blowHeartCount]);
            _blowHeartCount++;
            _blowHeartCount %= BlowHeartClips.Length;
            StartCoroutine(WaitAndBlowHeart());
        }else{
            _blowHeartFinishedCB();
        }
    }

    private IEnumerator WaitAndBlowHeart()
    {
        yield return new WaitForSeconds(1f);
        BlowLatestHeart();
    }
}
