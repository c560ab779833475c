/*
 * Keeps typed application settings in a ParameterSystem and mirrors them to one JSON file through
 * Unity's JsonUtility. Load sets the file path and fills the store, and every later Save rewrites
 * the whole file from the store, so Load must run before any save. Each entry is stored as a key,
 * a string value and a type tag. On load the tag selects the typed write, and entries with an
 * unknown tag are parsed by guess and then saved again with their resolved type.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using WorldBuilder.Parameter;

namespace  WorldBuilder.Settings
{
    public class SettingsSystem : ISettingsSystem 
    {
        private string m_Filepath = null;
        /// <summary>
        /// Holds all setting values in memory; reads never touch the file.
        /// </summary>
        private ParameterSystem m_ParameterSystem = new ParameterSystem();

        /// <summary>
        /// Wrapper type, because JsonUtility cannot serialize a bare list at the top level.
        /// </summary>
        [Serializable]
        private class SettingsContainer
        {
            public List<Setting> settings;
        }

        [Serializable]
        private class Setting
        {
            public string key;
            public string value;
            public SettingType settingType;
        }

        /// <summary>
        /// Unity's JsonUtility writes enum fields as their numeric value, so the order of these
        /// members is part of the file format. Inserting a member would change what existing files
        /// mean.
        /// </summary>
        private enum SettingType : byte
        {
            Unknown,
            String,
            Bool,
            Int,
            Float
        }

        public void Save()
        {
            var settings = new List<Setting>();
            // Any value whose type has no SettingType is logged and skipped, so it never reaches
            // the file.
            foreach (var (setting, type) in m_ParameterSystem.ParameterListWithTypes())
            {
                var settingType = GetSettingTypeFromType(type);

                if (settingType == SettingType.Unknown)
                {
                    Debug.LogError("Couldn't save setting with Key = " + setting.Key + " and Value = " + setting.Value +
                                   " because SettingType is Unknown");
                    continue;
                }
                
                settings.Add(new Setting
                {
                    key = setting.Key,
                    value = setting.Value,
                    settingType = settingType
                });
            }
                
            var container = new SettingsContainer();
            container.settings = settings;

            var json = JsonUtility.ToJson(container, true);
            // m_Filepath stays null until Load is called, and writing to a null path throws
            // ArgumentNullException. Any Save, including one triggered by a Write method,
            // therefore needs Load first.
            File.WriteAllText(m_Filepath, json);
        }

        public void Load(string filepath)
        {
            // The store is cleared and the path recorded before the existence check. A missing
            // file leaves empty settings, and the next Save creates that file.
            m_ParameterSystem.Clear();
            m_Filepath = filepath;
            
            if (!File.Exists(m_Filepath)) return;

            var json = File.ReadAllText(m_Filepath);
            var container = JsonUtility.FromJson<SettingsContainer>(json);

            bool parsedUnknown = false;
            foreach (var element in container.settings)
            {
                // bool.Parse, int.Parse and float.Parse throw on a malformed value. That stops the
                // load partway, with earlier entries already written to the store.
                if (element.settingType == SettingType.String) m_ParameterSystem.WriteString(element.key, element.value);
                else if (element.settingType == SettingType.Bool) m_ParameterSystem.WriteBool(element.key, bool.Parse(element.value));
                else if (element.settingType == SettingType.Int) m_ParameterSystem.WriteInt(element.key, int.Parse(element.value));
                else if (element.settingType == SettingType.Float) m_ParameterSystem.WriteFloat(element.key, float.Parse(element.value));
                else
                {
                    Debug.LogWarning("Unknown settingType detected while loading setting with key = " + element.key + " and value = " + element.value + ". Trying to parse and save with resulting settingType.");
                    
                    m_ParameterSystem.TryParseAndWrite(element.key, element.value);
                    parsedUnknown = true;
                }
            }

            // An entry of Unknown type is rewritten with the type it was parsed as, once all
            // entries are loaded.
            if (parsedUnknown) Save();
        }

        /// <summary>
        /// Passing save as false lets a caller batch several writes and then call Save once,
        /// because each Save rewrites the entire file.
        /// </summary>
        public void WriteString(string key, string value, bool save=true)
        {
            m_ParameterSystem.WriteString(key, value);
            
            if(save)
                Save();
        }

        public void WriteBool(string key, bool value, bool save = true)
        {
            m_ParameterSystem.WriteBool(key, value);
            
            if(save)
                Save();
        }

        public void WriteInt(string key, int value, bool save = true)
        {
            m_ParameterSystem.WriteInt(key, value);
            
            if(save)
                Save();
        }

        public void WriteFloat(string key, float value, bool save = true)
        {
            m_ParameterSystem.WriteFloat(key, value);
            
            if(save)
                Save();
        }

        /// <summary>
        /// The default is handed to the parameter store, which decides when it applies.
        /// </summary>
        public string ReadString(string key, string defaultValue = "")
        {
            return m_ParameterSystem.ReadString(key, defaultValue);
        }

        public bool ReadBool(string key, bool defaultValue = false)
        {
            return m_ParameterSystem.ReadBool(key, defaultValue);
        }

        public int ReadInt(string key, int defaultValue = 0)
        {
            return m_ParameterSystem.ReadInt(key, defaultValue);
        }

        public float ReadFloat(string key, float defaultValue = 0.0f)
        {
            return m_ParameterSystem.ReadFloat(key, defaultValue);
        }
        
        /// <summary>
        /// Only exact type matches count. Types such as double or long map to Unknown, and Save
        /// drops those entries with an error.
        /// </summary>
        private SettingType GetSettingTypeFromType(Type type)
        {
            if (type == typeof(string)) return SettingType.String;
            if (type == typeof(bool)) return SettingType.Bool;
            if (type == typeof(int)) return SettingType.Int;
            if (type == typeof(float)) return SettingType.Float;
            return SettingType.Unknown;
        }
    }
}
