/*
 * Key-value store for string, bool, int and float parameters. Reads take a default, which is an
 * empty string, false or zero unless one is given. GetEventHandle returns an IParameter whose
 * OnValueChanged event carries the key's typed value.
 */
using System;

namespace WorldBuilder.Parameter
{
    public interface IParameter<T>
    {
        public event Action<T> OnValueChanged;
    }

    public interface IParameterSystem
    {
        public IParameter<T> GetEventHandle<T>(string key);
        public void WriteString(string key, string value);
        public void WriteBool(string key, bool value);
        public void WriteInt(string key, int value);
        public void WriteFloat(string key, float value);

        public string ReadString(string key, string defaultValue = "");
        public bool ReadBool(string key, bool defaultValue = false);
        public int ReadInt(string key, int defaultValue = 0);
        public float ReadFloat(string key, float defaultValue = 0.0f);
    }
}
