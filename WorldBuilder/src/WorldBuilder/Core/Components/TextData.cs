/*
 * Parses CSV text into a per-key list of translations and picks the entry matching the system
 * language. The header row must contain a "key" column and at least one other column named after a
 * SystemLanguage value, matched case-insensitively. Otherwise the whole input is stored as a
 * single plain text under "key". For example, headers "key,English,German" and a row
 * "hi,Hello,Hallo" give TextLibrary["hi"] = ["hi","Hello","Hallo"]. With the system set to German,
 * GetText("hi") then returns "Hallo", falling back to "Hello" when that cell is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CsvHelper;
using System.IO;
using System.Linq;
using CsvHelper.Configuration;
using System.Globalization;
using Newtonsoft.Json;

namespace WorldBuilder.Core.Components
{
    public class TextData
    {
        /// <summary>
        /// One recognized header: its lowercased name and the CSV column it was found in.
        /// </summary>
        class Language
        {
            public string Key;
            public int Index;
        }

        /// <summary>
        /// Each row's list follows the order of m_Languages, and the key column is itself one of
        /// those entries.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, List<string>> m_TextLibrary = new Dictionary<string, List<string>>();

        [JsonPropertyAttribute("AssetGuid")]
        private string m_AssetGuid;

        [JsonIgnore]
        public Dictionary<string, List<string>> TextLibrary
        {
            get { return m_TextLibrary; }
        }

        [JsonIgnore]
        private List<Language> m_Languages = new List<Language>();

        /// <summary>
        /// Equals the number of recognized columns, counted on the first stored row; zero means the
        /// input was plain text.
        /// </summary>
        [JsonIgnore]
        public int EntriesCount { get; private set; } = 0;
        [JsonIgnore]
        private bool m_EntriesCounted = false;

        [JsonIgnore]
        public string AssetGuid
        {
            get { return m_AssetGuid; }
        }

        public string GetText(string key)
        {
            // For plain text, the single stored string is returned for any key requested.
            if (EntriesCount == 0) // There's no text registered, it's only the key given
                return m_TextLibrary["key"][0];

            int index = GetLanguageIndex();
            // A missing key throws.
            string text = m_TextLibrary[key][index];

            // Falls back to the English text and then to the key.
            if (string.IsNullOrEmpty(text))
                text = m_TextLibrary[key][GetEnglishIndex()];

            if (string.IsNullOrEmpty(text))
                text = key;

            if (string.IsNullOrEmpty(text))
                text = "NO TEXT FOUND";

            return text;
        }

        public void AssignValue(string value)
        {
            m_Languages.Clear();
            m_TextLibrary.Clear();

            m_EntriesCounted = false;
            EntriesCount = 0;

            // Setting MissingFieldFound to null stops CsvHelper from throwing on rows shorter than
            // the header.
            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture);
            config.MissingFieldFound = null;

            bool isTable = true;
            bool parsedHeaders = false;

            // The text goes through a temporary file that is deleted after parsing; concurrent
            // calls share the same path.
            string path = Path.GetTempPath() + "tmptextfile.txt";
            File.WriteAllText(path, value);

            using (StreamReader sr = new StreamReader(path))
            {
                using (CsvReader csv = new CsvReader(sr, config))
                {
                    // The key column, taken from the headers once they are read.
                    int keyColumnIndex = 0;
                    while (csv.Read())
                    {
                        if (isTable)
                        {
                            if (parsedHeaders)
                            {
                                GetEntries(csv, keyColumnIndex);
                                continue;
                            }
                            else
                            {
                                GetHeaders(csv, out isTable);
                                // The key column index comes from the headers; when no key column
                                // is found, it falls back to 0.
                                keyColumnIndex = m_Languages.Find(l => l.Key == "key")?.Index ?? 0;
                                parsedHeaders = true;
                            }
                        }

                        // When the first row is not a valid header, the raw input is stored whole
                        // and parsing stops.
                        if (!isTable)
                        {
                            m_TextLibrary.Add("key", new List<string>());
                            m_TextLibrary["key"].Add(value);
                            break;
                        }
                    }

                    csv.Dispose();
                }

                sr.Dispose();
                sr.Close();
            }

            File.Delete(path);
        }

        void GetHeaders(CsvReader csv, out bool isTable)
        {
            bool validKeyParsed = false;

            List<string> languages = new List<string>() { "key" };
            languages.AddRange(Enum.GetNames(typeof(SystemLanguage)).ToList());

            // Checks only the first 1 + (number of SystemLanguage names) columns; a header in a
            // later column is not recognized.
            for (int i = 0; i < languages.Count; i++)
            {
                string field = csv.GetField(i)?.ToLower();

                if (string.IsNullOrEmpty(field))
                    continue;

                foreach (string language in languages)
                {
                    if (field == language.ToLower())
                    {
                        m_Languages.Add(new Language() { Index = i, Key = field });
                        break;
                    }
                }
            }

            foreach (Language language in m_Languages)
            {
                if (language.Key == "key")
                {
                    validKeyParsed = true;
                    break;
                }
            }

            // A table needs at least two recognized columns, one of which is "key".
            if (m_Languages.Count <= 1 || !validKeyParsed)
            {
                m_TextLibrary.Clear();
                isTable = false;
            }
            else
            {
                isTable = true;
            }
        }

        /// <summary>
        /// Cells are stored in m_Languages order; empty or missing cells become "".
        /// </summary>
        void GetEntries(CsvReader csv, int keyIndex)
        {
            string key = csv.GetField(keyIndex);

            // A repeated key keeps its first row.
            if (!m_TextLibrary.TryAdd(key, new List<string>()))
                return;

            foreach (Language language in m_Languages)
            {
                string field = csv.GetField(language.Index);

                if (string.IsNullOrEmpty(field))
                    field = "";

                m_TextLibrary[key].Add(field);

                if (!m_EntriesCounted)
                    EntriesCount++;
            }

            m_EntriesCounted = true;
        }

        /// <summary>
        /// Returns the position in m_Languages, which is also the position in each row's list, not
        /// the CSV column index.
        /// </summary>
        private int GetLanguageIndex()
        {
            SystemLanguage language = Application.systemLanguage;

            foreach (Language lang in m_Languages)
            {
                if (lang.Key == language.ToString().ToLower())
                {
                    return m_Languages.IndexOf(lang);
                }
            }

            // With no matching language column the English text is used (the first column before the headers are read).
            return GetEnglishIndex();
        }

        private int GetEnglishIndex()
        {
            // FindIndex returns -1 when there is no English column, so the result falls back to 0.
            return Math.Max(0, m_Languages.FindIndex(l => l.Key == "english"));
        }

        public void SetAsset(Guid guid)
        {
            m_AssetGuid = guid.ToString();
        }
    }
}
