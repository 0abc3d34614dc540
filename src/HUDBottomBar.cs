/*
 * Bottom HUD bar that shows either a progress marker (mode 1) or a distance readout (mode 2).
 * SetGameMode hides both children and then shows the one for the mode. Setting ProgressRate or
 * RunDistance updates its child at once, whether or not it is visible. Awake caches the children
 * by name and the localized distance format.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class HUDBottomBar : MonoBehaviour {

    public float MinRate;
    public float MaxRate;

    private GameObject _monkeyImg;
    private GameObject _distanceText;
    private int _gameMode;
    private string _distanceFormat;

    private float _progressRate;
    private float _runDistance;
    private float _range;

	// Use this for initialization
	void Awake () {
        _monkeyImg = transform.FindChild("MonkeyImg").gameObject;
        _distanceText = transform.FindChild("DistanceText").gameObject;

        LocalizationManager lzm = LocalizationManager.GetInstance();
        _distanceFormat = lzm.GetString("Generic.DistanceFormat");

        _range = MaxRate - MinRate;
	}

    public void SetGameMode(int mode){
        _gameMode = mode;
        RefreshModeDisplay();
    }

    /// <summary>
    /// Places the marker at MinRate plus the rate's share of the range, clamped only at the top.
    /// MinRate 0, MaxRate 300 and rate 1.2 give 360, which is cut to 300.
    /// </summary>
    private void UpdateModeStage(){
        float pos = MinRate + _range*_progressRate;
        Vector3 scaledPos = _monkeyImg.transform.localPosition;
        scaledPos.x = pos;
        if (scaledPos.x > MaxRate)
        {
            scaledPos.x = MaxRate;
        }
        _monkeyImg.transform.localPosition = scaledPos;
    }

    private void UpdateModeEndless(){
        // Shows a tenth of the raw distance rounded to two places, for example 1500 as 150.
        double res = System.Math.Round(_runDistance * 0.1f, 2);
        string str = string.Format(_distanceFormat, res);
        _distanceText.GetComponent<Text>().text = str;
    }

    private void RefreshModeDisplay()
    {
        DisableAllDisplay();
        const int STAGE = 1;
        const int ENDLESS = 2;
        // Any mode other than 1 or 2 leaves both displays hidden.
        switch (_gameMode)
        {
            case STAGE:
                _monkeyImg.SetActive(true);
                break;
            case ENDLESS:
                _distanceText.SetActive(true);
                break;
            default:
                break;
        }
    }

    private void DisableAllDisplay()
    {
        _monkeyImg.SetActive(false);
        _distanceText.SetActive(false);
    }

    public float ProgressRate
    {
        get { return _progressRate; }
        set { _progressRate = value;
        UpdateModeStage();
        }
    }

    public float RunDistance
    {
        get { return _runDistance; }
        set { _runDistance = value;
        UpdateModeEndless();
        }
    }
}
