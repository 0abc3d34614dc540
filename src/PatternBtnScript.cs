/*
 * Drives one pattern button that shows the icon chosen by its id, shakes again and again at
 * randomized intervals, and reports clicks to a callback. Init must run before Update does
 * anything, because the state stays at none until then. Correct and Incorrect play a feedback
 * animation and hold it for a fixed time before shaking resumes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public delegate void void_cbfunc_GameObject(GameObject obj);

public enum PATTERN_BTN_STATE
{
	STATE_NONE,
	STATE_WAIT_TO_SHAKE,
	STATE_SHAKING,
	STATE_CORRECT,
	STATE_INCORRECT
}

public class PatternBtnScript : MonoBehaviour
{
	public void_cbfunc_GameObject ClickBtnCB;
	public Sprite[] PatternBtnIconSprs;
	public float ShakeAnimeMedian;
	public float ShakeAnimeVariance;

	Animator _anime;
	bool _isWaitingToShake;
	float _shakeTime;
	float _currTime;
	int _id;
	PATTERN_BTN_STATE _state;

	void Awake()
	{
		_anime = this.GetComponent<Animator>();
		_isWaitingToShake = false;
		_currTime = 0;
		_state = PATTERN_BTN_STATE.STATE_NONE;
	}

	/// <summary>
	/// The id indexes PatternBtnIconSprs, so it must lie within that array's bounds.
	/// </summary>
	public void Init(int id, void_cbfunc_GameObject cb)
	{
		_id = id;
		this.GetComponent<Image>().sprite = PatternBtnIconSprs[_id];
		ClickBtnCB = cb;
		_state = PATTERN_BTN_STATE.STATE_WAIT_TO_SHAKE;
	}

	void Update()
	{
		switch(_state)
		{
		case PATTERN_BTN_STATE.STATE_WAIT_TO_SHAKE:
			// Random.Range over floats includes both ends; with median 2 and variance 0.5, each
			// interval lands between 1.5 and 2.5 seconds.
			float variance = UnityEngine.Random.Range(-ShakeAnimeVariance, ShakeAnimeVariance);
			_shakeTime = ShakeAnimeMedian + variance;
			_currTime = 0;
			_state = PATTERN_BTN_STATE.STATE_SHAKING;
			break;

		case PATTERN_BTN_STATE.STATE_SHAKING:
			// Unscaled time keeps these timers running even when Time.timeScale is zero.
			_currTime += Time.unscaledDeltaTime;
			if(_currTime > _shakeTime)
			{
				_anime.Play("PatternBtn_default");
				_currTime = 0;
				_state = PATTERN_BTN_STATE.STATE_WAIT_TO_SHAKE;
			}
			break;

		case PATTERN_BTN_STATE.STATE_CORRECT:
			_currTime += Time.unscaledDeltaTime;
			if(_currTime > 0.266666f)
			{
				_currTime = 0;
				_state = PATTERN_BTN_STATE.STATE_WAIT_TO_SHAKE;
			}
			break;

		case PATTERN_BTN_STATE.STATE_INCORRECT:
			_currTime += Time.unscaledDeltaTime;
			// Holds the wrong feedback for about 0.133 seconds.
			if(_currTime > 8.0f/60.0f)
			{
				_currTime = 0;
				_state = PATTERN_BTN_STATE.STATE_WAIT_TO_SHAKE;
			}
			break;
		}
	}

	public void Correct()
	{
		_anime.Play("PatternBtn_correct");
		_state = PATTERN_BTN_STATE.STATE_CORRECT;
		_currTime = 0;
	}

	public void Incorrect()
	{
		_anime.Play("PatternBtn_wrong");
		_state = PATTERN_BTN_STATE.STATE_INCORRECT;
		_currTime = 0;
	}

	public void Appear()
	{
		_anime.Play("PatternBtn_appear");
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
	public void BtnClicked()
	{
		// Throws if Init never set a callback.
		ClickBtnCB(gameObject);
	}

	public int GlyphId
	{
		get{return _id;}
	}
}
