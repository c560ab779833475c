namespace WorldBuilder.Settings
{
    /// <summary>
    /// Typed key-value settings kept in one file. Each Write saves the file unless save is false;
    /// each Read returns defaultValue for an unknown key.
    /// </summary>
    public interface ISettingsSystem
    {
        public void Save();
        /// <summary>
        /// Replaces the settings in memory with those in the file and saves to it from then on.
        /// </summary>
        public void Load(string filepath);
        public void WriteString(string key, string value, bool save = true);
        public void WriteBool(string key, bool value, bool save = true);
        public void WriteInt(string key, int value, bool save = true);
        public void WriteFloat(string key, float value, bool save = true);
        public string ReadString(string key, string defaultValue = "");
        public bool ReadBool(string key, bool defaultValue = false);
        public int ReadInt(string key, int defaultValue = 0);
        public float ReadFloat(string key, float defaultValue = 0.0f);
    }
}
