using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;

/**
 * LocalizationManager
 * This will handle the changing of the language as well as text recalled on the fly
 **/

namespace SmartLocalization {

	/// <summary>
	/// Lazy singleton; Init runs once, when the instance is first created.
	/// </summary>
	public class LocalizationManager  {
        private LanguageManager _languageManager;

        //Current language mapped with the key with string values
        private Dictionary<string, string> _currentLanguageValues;
        private List<SmartCultureInfo> _availableLanguages;

        private LocalizationManager() { //To stop the initialization of the class
        }

        private static LocalizationManager _sInstance = null;
        public static LocalizationManager GetInstance() {
            if (_sInstance == null) {
                _sInstance = new LocalizationManager ();     
                _sInstance.Init();
            }              

            return _sInstance;
        }

        private void Init() {
            _languageManager = LanguageManager.Instance;
            // Switches to the system language only when it is supported; otherwise the current
            // LanguageManager language is kept.
            SmartCultureInfo systemLanguage = _languageManager.GetSupportedSystemLanguage ();
            if (systemLanguage != null) {
                _languageManager.ChangeLanguage (systemLanguage);
            }
			
            //If the number of supported language is greater than 0, then we can assure that the current loaded language
            //in the smart localization system contains the key value structure that we can query for
            if (_languageManager.NumberOfSupportedLanguages > 0) {
                _currentLanguageValues = _languageManager.RawTextDatabase;
                _availableLanguages = _languageManager.GetSupportedLanguages ();
            } else {
                // Here both cached fields stay null, so ChangeLanguage needs at least one language
                // to exist.
                Debug.LogError ("No languages are created!, Open the Smart Localization plugin at Window->Smart Localization and create your language!");
            }

			//Set events for language changing
			LanguageManager.Instance.OnChangeLanguage += new ChangeLanguageEventHandler(OnLanguageChanged);
        }

		void OnDestroy()
		{
			if(LanguageManager.HasInstance) {
				LanguageManager.Instance.OnChangeLanguage -= new ChangeLanguageEventHandler(OnLanguageChanged);
			}
		}

		/// <summary>
		/// Called when the language is changed.
		/// </summary>
		void OnLanguageChanged(LanguageManager languageManager)
		{
			// Keeps the cached table in step with language changes, including ones made through
			// LanguageManager directly.
			_currentLanguageValues = languageManager.RawTextDatabase;
		}

        /// <summary>
        /// Unknown codes are ignored, and the first matching language wins.
        /// </summary>
        public void ChangeLanguage(string languageCode) {
            foreach (var language in _availableLanguages) {
                if (language.languageCode == languageCode) {
                    _languageManager.ChangeLanguage(language);
                    break;
                }
            }
        }      

        /// <summary>
        /// Falls back to the key itself when no culture is loaded or the key is missing.
        /// </summary>
        public string GetString(string key) {
            if (_languageManager.CurrentlyLoadedCulture != null && _currentLanguageValues.ContainsKey(key)) {
                return _currentLanguageValues[key];
            } else {
                return key;
            }
        }


	}

}
