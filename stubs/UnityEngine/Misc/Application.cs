// Stand-in for UnityEngine.Application / SystemLanguage (Unity engine): the program's folders, the user's
// language, and opening URLs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Languages, with Unity's member names and numbers (Hugarian is Unity's spelling; Hungarian is an alias).
    /// </summary>
    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hugarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
        Hungarian = 18,
    }

    /// <summary>
    /// Facts about the running program.
    /// </summary>
    public static class Application
    {
        #region Properties
        /// <summary>
        /// The program's data folder: "Data" in the program's folder (not created).
        /// </summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>
        /// A folder for files kept between runs: "WorldBuilder" in the user's local application data folder
        /// (created when read, as Unity guarantees it exists).
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WorldBuilder");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The language of the current UI culture; English for the invariant culture and unlisted languages.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                string iso = culture.TwoLetterISOLanguageName;
                if (iso == "zh")
                {
                    string n = culture.Name;
                    bool traditional = n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO");
                    return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                return s_Languages.TryGetValue(iso, out SystemLanguage language) ? language : SystemLanguage.English;
            }
        }

        /// <summary>
        /// The URL of the last OpenURL call (null before any).
        /// </summary>
        public static string LastOpenedURL { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Opens a URL: records it in LastOpenedURL and logs it (no browser is started).
        /// </summary>
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("Open URL: " + url);
        }
        #endregion

        #region Fields
        /// <summary>
        /// ISO 639-1 codes of the languages SystemLanguage names.
        /// </summary>
        private static readonly Dictionary<string, SystemLanguage> s_Languages = new Dictionary<string, SystemLanguage>
        {
            { "af", SystemLanguage.Afrikaans }, { "ar", SystemLanguage.Arabic }, { "eu", SystemLanguage.Basque },
            { "be", SystemLanguage.Belarusian }, { "bg", SystemLanguage.Bulgarian }, { "ca", SystemLanguage.Catalan },
            { "cs", SystemLanguage.Czech }, { "da", SystemLanguage.Danish }, { "nl", SystemLanguage.Dutch },
            { "en", SystemLanguage.English }, { "et", SystemLanguage.Estonian }, { "fo", SystemLanguage.Faroese },
            { "fi", SystemLanguage.Finnish }, { "fr", SystemLanguage.French }, { "de", SystemLanguage.German },
            { "el", SystemLanguage.Greek }, { "he", SystemLanguage.Hebrew }, { "hu", SystemLanguage.Hungarian },
            { "is", SystemLanguage.Icelandic }, { "id", SystemLanguage.Indonesian }, { "it", SystemLanguage.Italian },
            { "ja", SystemLanguage.Japanese }, { "ko", SystemLanguage.Korean }, { "lv", SystemLanguage.Latvian },
            { "lt", SystemLanguage.Lithuanian }, { "no", SystemLanguage.Norwegian }, { "nb", SystemLanguage.Norwegian },
            { "nn", SystemLanguage.Norwegian }, { "pl", SystemLanguage.Polish }, { "pt", SystemLanguage.Portuguese },
            { "ro", SystemLanguage.Romanian }, { "ru", SystemLanguage.Russian }, { "sh", SystemLanguage.SerboCroatian },
            { "sr", SystemLanguage.SerboCroatian }, { "hr", SystemLanguage.SerboCroatian }, { "bs", SystemLanguage.SerboCroatian },
            { "sk", SystemLanguage.Slovak }, { "sl", SystemLanguage.Slovenian }, { "es", SystemLanguage.Spanish },
            { "sv", SystemLanguage.Swedish }, { "th", SystemLanguage.Thai }, { "tr", SystemLanguage.Turkish },
            { "uk", SystemLanguage.Ukrainian }, { "vi", SystemLanguage.Vietnamese },
        };
        #endregion
    }
}
