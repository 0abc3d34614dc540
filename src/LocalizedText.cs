/*
 * Fills the attached Text from the localization table by key, using the key itself when no
 * translation is found. Awake applies the inspector key and size.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
    public string LocalizationKey;
    public int TextSize;

    private void Awake() {
        ChangeText(LocalizationKey, TextSize);
    }

	public void ChangeText(string key, int textSize) {
        Text textRenderer = GetComponent<Text>();
        textRenderer.text = SmartLocalization.LocalizationManager.GetInstance().GetString(key);
        textRenderer.fontSize = textSize;
    }

     /// <summary>
     /// This overload leaves the font size unchanged.
     /// </summary>
     public void ChangeText(string key) {
        Text textRenderer = GetComponent<Text>();
        textRenderer.text = SmartLocalization.LocalizationManager.GetInstance().GetString(key);
    }
}
