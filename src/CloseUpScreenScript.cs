/*
 * Plays a boss close-up as a small state machine. ShowDefault brings in the default pair,
 * ShowPlayerWin or ShowEnemyWin brings in a result pair, and CloseUpOut animates out. Update then
 * waits out that clip and hides all six objects.
 */
using UnityEngine;

public enum CLOSE_UP_SCREEN_STATE
{
	STATE_NONE,
	STATE_DEFAULT,
	STATE_RESOLUTION,
	STATE_OUT
}

public class CloseUpScreenScript : MonoBehaviour 
{
	public GameObject EnemyDefault;
	public GameObject EnemyWin;
	public GameObject EnemyLose;

	public GameObject PlayerDefault;
	public GameObject PlayerWin;
	public GameObject PlayerLose;
	
	/// <summary>
	/// Picks which pair of resolution objects CloseUpOut animates out.
	/// </summary>
	bool _isPlayerWon;

	float _ctime;
	float _animDur;

	CLOSE_UP_SCREEN_STATE _state;
	
	void Awake()
	{
		_isPlayerWon = false;
		_ctime = 0.0f;
		_state = CLOSE_UP_SCREEN_STATE.STATE_NONE;
		_animDur = 0;
	}

	public void ShowDefault()
	{
		EnemyDefault.SetActive(true);
		PlayerDefault.SetActive(true);
		
		EnemyDefault.GetComponent<Animator>().Play("Boss_CloseUp_in");
		PlayerDefault.GetComponent<Animator>().Play("Monkeys_CloseUp_in");
		
		_state = CLOSE_UP_SCREEN_STATE.STATE_DEFAULT;
	}

	public void ShowPlayerWin()
	{
		EnemyLose.SetActive(true);
		PlayerWin.SetActive(true);
		
		EnemyLose.GetComponent<Animator>().Play("Boss_CloseUp_in");
		PlayerWin.GetComponent<Animator>().Play("Monkeys_CloseUp_in");
		
		_isPlayerWon = true;

		_state = CLOSE_UP_SCREEN_STATE.STATE_RESOLUTION;
	}
	
	public void ShowEnemyWin()
	{
		EnemyWin.SetActive(true);
		PlayerLose.SetActive(true);
		
		EnemyWin.GetComponent<Animator>().Play("Boss_CloseUp_in");
		PlayerLose.GetComponent<Animator>().Play("Monkeys_CloseUp_in");
		
		_isPlayerWon = false;

		_state = CLOSE_UP_SCREEN_STATE.STATE_RESOLUTION;
	}

	/// <summary>
	/// Hides the default pair at once and animates out only the result pair chosen by _isPlayerWon,
	/// which is the lose pair if no result was shown.
	/// </summary>
	public void CloseUpOut()
	{
		EnemyDefault.SetActive(false);
		PlayerDefault.SetActive(false);
		
		if(_isPlayerWon)
		{
			PlayerWin.GetComponent<Animator>().Play("Monkeys_CloseUp_out");
			EnemyLose.GetComponent<Animator>().Play("Boss_CloseUp_out");
		}
		else
		{
			PlayerLose.GetComponent<Animator>().Play("Monkeys_CloseUp_out");
			EnemyWin.GetComponent<Animator>().Play("Boss_CloseUp_out");
		}
		
		// The wait length is the current layer-0 clip of the monkey-side result object.
		_animDur = CommonUtils.GetCurrentClipDuration((_isPlayerWon ? PlayerWin : PlayerLose).GetComponent<Animator>(), 0);

		_state = CLOSE_UP_SCREEN_STATE.STATE_OUT;
	}

	void Update()
	{
		switch(_state)
		{
		case CLOSE_UP_SCREEN_STATE.STATE_OUT:
			if(CommonUtils.IncrementTime(ref _ctime, _animDur, true))
			{
				// end
				EnemyDefault.SetActive(false);
				PlayerDefault.SetActive(false);

				EnemyWin.SetActive(false);
				EnemyLose.SetActive(false);
				
				PlayerWin.SetActive(false);
				PlayerLose.SetActive(false);

				_state = CLOSE_UP_SCREEN_STATE.STATE_NONE;
			}
			break;
		}
	}
}
