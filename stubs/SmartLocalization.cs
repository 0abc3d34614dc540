// Stand-in for the localization plug-in (SmartLocalization): reads the game's language files,
// one .resx file a language named Language.<code>.resx, from Resources/Localization/ beside the
// program. The supported languages are the files present; English loads first, and the system
// language is reported when a file for it exists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class SmartCultureInfo
    {
        public string languageCode;

        internal SmartCultureInfo(string code) { languageCode = code; }
    }

    public class LanguageManager
    {
        const string DefaultLanguage = "en";
        static LanguageManager _instance;

        readonly List<SmartCultureInfo> _languages = new List<SmartCultureInfo>();
        Dictionary<string, string> _texts = new Dictionary<string, string>();
        SmartCultureInfo _loaded;

        public event ChangeLanguageEventHandler OnChangeLanguage;

        internal static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"); }
        }

        LanguageManager()
        {
            if (Directory.Exists(Folder))
            {
                foreach (string file in Directory.GetFiles(Folder, "Language.*.resx"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    _languages.Add(new SmartCultureInfo(name.Substring("Language.".Length)));
                }
            }
            SmartCultureInfo english = Find(DefaultLanguage);
            if (english != null) Load(english);
        }

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null) _instance = new LanguageManager();
                return _instance;
            }
        }

        public static bool HasInstance { get { return _instance != null; } }

        internal static void ResetInstance() { _instance = null; }

        public int NumberOfSupportedLanguages { get { return _languages.Count; } }

        public List<SmartCultureInfo> GetSupportedLanguages() { return new List<SmartCultureInfo>(_languages); }

        public SmartCultureInfo CurrentlyLoadedCulture { get { return _loaded; } }

        public Dictionary<string, string> RawTextDatabase { get { return _texts; } }

        SmartCultureInfo Find(string code)
        {
            foreach (SmartCultureInfo c in _languages)
            {
                if (string.Equals(c.languageCode, code, StringComparison.OrdinalIgnoreCase)) return c;
            }
            return null;
        }

        public SmartCultureInfo GetSupportedSystemLanguage()
        {
            CultureInfo system = CultureInfo.CurrentUICulture;
            return Find(system.Name) ?? Find(system.TwoLetterISOLanguageName);
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            Load(cultureInfo);
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        void Load(SmartCultureInfo culture)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Path.Combine(Folder, "Language." + culture.languageCode + ".resx"));
            foreach (XmlNode data in doc.GetElementsByTagName("data"))
            {
                XmlNode value = data.SelectSingleNode("value");
                texts[data.Attributes["name"].Value] = value == null ? "" : value.InnerText;
            }
            _texts = texts;
            _loaded = culture;
        }
    }
}
