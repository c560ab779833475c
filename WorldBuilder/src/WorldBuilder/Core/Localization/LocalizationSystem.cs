using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Misc;

namespace WorldBuilder.Core.Localization
{
    /// <summary>
    /// Texts per key from JSON files, one object {"KEY": "text"} per language named after it (English.json): the
    /// builder's own texts (embedded in its dll) and one folder per registered domain. The system language is
    /// used, English where it has no text; "{name}" placeholders are filled from the parameters.
    /// </summary>
    public class LocalizationSystem : ILocalizationSystem
    {
        #region Methods
        /// <summary>
        /// Loads the builder's own texts.
        /// </summary>
        public LocalizationSystem()
        {
            m_BuilderTexts = LoadTexts(language =>
            {
                Assembly assembly = typeof(LocalizationSystem).Assembly;
                string resourceName = RESOURCE_PREFIX + language + ".json";
                return assembly.GetManifestResourceInfo(resourceName) != null ? DllFileLoader.LoadTextFile(assembly, resourceName) : null;
            });
        }

        /// <summary>
        /// Reads the domain's texts from the folder's language files; registering a domain again replaces them.
        /// </summary>
        public void RegisterLocalizationFolder(string domain, string folderPath)
        {
            Dictionary<string, string> texts = LoadTexts(language =>
            {
                string path = Path.Combine(folderPath, language + ".json");
                return File.Exists(path) ? File.ReadAllText(path) : null;
            });
            if (texts.Count == 0)
                Debug.LogWarning("No localization texts found in " + folderPath + " for " + domain);

            int index = m_Domains.FindIndex(entry => entry.Key == domain);
            if (index >= 0)
                m_Domains[index] = new KeyValuePair<string, Dictionary<string, string>>(domain, texts);
            else
                m_Domains.Add(new KeyValuePair<string, Dictionary<string, string>>(domain, texts));
        }

        /// <summary>
        /// The key's text from the builder's texts or else the first registered domain that has it; the key
        /// itself when none has.
        /// </summary>
        public string Localize(string key, Dictionary<string, string> parameters = null)
        {
            if (TryLocalize(m_BuilderTexts, key, parameters, out string text))
                return text;
            foreach (var domain in m_Domains)
            {
                if (TryLocalize(domain.Value, key, parameters, out text))
                    return text;
            }
            return key;
        }

        /// <summary>
        /// The key's text from the domain only ("" or null: the builder's texts); the key itself when it has none.
        /// </summary>
        public string Localize(string domain, string key, Dictionary<string, string> parameters = null)
        {
            return TryLocalize(GetDomainTexts(domain), key, parameters, out string text) ? text : key;
        }

        /// <summary>
        /// Replaces the text of root and every text element under it whose text is a key of the domain.
        /// </summary>
        public void LocalizeAll(VisualElement root, string domain, Dictionary<string, string> parameters = null)
        {
            Dictionary<string, string> texts = GetDomainTexts(domain);
            if (root is TextElement textElement && TryLocalize(texts, textElement.text, parameters, out string text))
                textElement.text = text;
            foreach (VisualElement child in root.Children())
                LocalizeAll(child, domain, parameters);
        }

        /// <summary>
        /// English texts overlaid with the system language's; read(language) gives a file's JSON or null.
        /// </summary>
        private static Dictionary<string, string> LoadTexts(System.Func<string, string> read)
        {
            var texts = new Dictionary<string, string>();
            foreach (SystemLanguage language in new[] { SystemLanguage.English, Application.systemLanguage }.Distinct())
            {
                string json = read(language.ToString());
                if (json == null)
                    continue;
                foreach (var entry in JsonConvert.DeserializeObject<Dictionary<string, string>>(json))
                    texts[entry.Key] = entry.Value;
            }
            return texts;
        }

        private Dictionary<string, string> GetDomainTexts(string domain)
        {
            if (string.IsNullOrEmpty(domain))
                return m_BuilderTexts;
            int index = m_Domains.FindIndex(entry => entry.Key == domain);
            return index >= 0 ? m_Domains[index].Value : null;
        }

        private static bool TryLocalize(Dictionary<string, string> texts, string key, Dictionary<string, string> parameters, out string text)
        {
            text = null;
            if (texts == null || key == null || !texts.TryGetValue(key, out text))
                return false;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                    text = text.Replace("{" + parameter.Key + "}", parameter.Value);
            }
            return true;
        }
        #endregion

        #region Fields
        private const string RESOURCE_PREFIX = "WorldBuilder.Localization.";
        private readonly Dictionary<string, string> m_BuilderTexts;
        private readonly List<KeyValuePair<string, Dictionary<string, string>>> m_Domains = new List<KeyValuePair<string, Dictionary<string, string>>>();
        #endregion
    }
}
