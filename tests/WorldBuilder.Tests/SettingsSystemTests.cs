/*
 * Tests of SettingsSystem against a JSON file in a fresh temporary folder: saving on each write,
 * reading values back by type, entries of an unknown type, and a missing file. A second
 * SettingsSystem that loads the same path shows what was actually written to disk. The constructor
 * creates the folder and Dispose deletes it, once for each test.
 */
using System;
using System.IO;
using System.Linq;

using Newtonsoft.Json.Linq;

using WorldBuilder.Settings;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The builder's settings file.
    /// </summary>
    public class SettingsSystemTests : IDisposable
    {
        #region Methods
        public SettingsSystemTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void EachWriteSavesAndLoadReadsValuesBackByType()
        {
            var settings = new SettingsSystem();
            settings.Load(SettingsFile);
            settings.WriteString("name", "Demo");
            settings.WriteBool("flag", true);
            settings.WriteInt("count", 12);
            settings.WriteFloat("scale", 2.5f);
            // Passing false skips saving, so a fresh load does not see this key and ReadInt
            // returns the given default of -1.
            settings.WriteInt("unsaved", 1, false);

            var loaded = new SettingsSystem();
            loaded.Load(SettingsFile);

            Assert.Equal("Demo", loaded.ReadString("name"));
            Assert.True(loaded.ReadBool("flag"));
            Assert.Equal(12, loaded.ReadInt("count"));
            Assert.Equal(2.5f, loaded.ReadFloat("scale"));
            Assert.Equal(-1, loaded.ReadInt("unsaved", -1));
        }

        [Fact]
        public void UnknownTypeEntryIsParsedKeptAndSavedWithTheOtherEntries()
        {
            // The first entry has type 0 and a value that reads as a number, while the second
            // entry has type 1.
            File.WriteAllText(SettingsFile, "{\"settings\":[" +
                "{\"key\":\"guessed\",\"value\":\"42\",\"settingType\":0}," +
                "{\"key\":\"named\",\"value\":\"Demo\",\"settingType\":1}]}");
            var settings = new SettingsSystem();

            // Loading alone rewrites the file. The guessed entry is read as the int 42 and saved
            // with type 3, while the typed entry keeps type 1.
            settings.Load(SettingsFile);

            Assert.Equal(42, settings.ReadInt("guessed"));
            Assert.Equal("Demo", settings.ReadString("named"));
            var saved = JObject.Parse(File.ReadAllText(SettingsFile))["settings"]
                .ToDictionary(s => (string)s["key"], s => (int)s["settingType"]);
            Assert.Equal(3, saved["guessed"]);
            Assert.Equal(1, saved["named"]);
        }

        [Fact]
        public void MissingFileLoadsEmptyAndTheNextWriteCreatesIt()
        {
            var settings = new SettingsSystem();
            settings.Load(SettingsFile);
            settings.WriteInt("count", 1);

            // Loading a different path drops the values from the first file, and the missing file
            // is not created until a write happens.
            settings.Load(Path.Combine(m_Folder, "other.json"));

            Assert.Equal(-1, settings.ReadInt("count", -1));
            Assert.False(File.Exists(Path.Combine(m_Folder, "other.json")));
            settings.WriteBool("flag", true);
            Assert.True(File.Exists(Path.Combine(m_Folder, "other.json")));
        }
        #endregion

        #region Fields
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private string SettingsFile => Path.Combine(m_Folder, "settings.json");
        #endregion
    }
}
