/*
 * Shows the player's banana, obtained ASP and diamond counts from the PlayerData singleton, and
 * redraws them whenever PlayerData saves and notifies its listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyBar : MonoBehaviour, IPlayerDataListener {

    public Text BananaText;
    public Text ASPText;
    public Text DiamondText;

    private PlayerData _pData;

	private void Awake () {
        _pData = PlayerData.GetInstance();
        // The bar registers in Awake and is removed in OnDestroy, so a destroyed bar is not
        // notified.
        _pData.RegisterListener(this);

        refreshCurrencyBar();
	}

    private void OnDestroy() {
        _pData.DeregisterListener(this);
    }

    public void OnPlayerDataUpdated() {
       refreshCurrencyBar();
    }

    private void refreshCurrencyBar() {
        BananaText.text = _pData.GetBanana().ToString();
        ASPText.text = _pData.GetASPCount().ToString();
        DiamondText.text = _pData.GetDiamond().ToString();
    }
}
