/*
 * Stores named parameters as strings in one dictionary, each wrapped in a typed InvocableParameter
 * that raises change events. Write methods create an entry of their type on first use, and
 * afterwards only update an entry of that same type. Read methods parse the stored string and fall
 * back to a default. GetEventHandle hands out the typed entry so callers can subscribe to its
 * events, creating a default entry if the key is new.
 */
using System;
using System.Collections.Generic;

// UI Elements
using UnityEngine.UIElements;

namespace WorldBuilder.Parameter
{
    public class ParameterSystem : IParameterSystem
    {
        #region IParameterSystem
        public IParameter<T> GetEventHandle<T>(string key)
        {
            // if a parameter with this name exists return it as an IParameter<T>.
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                // The "as" cast returns null when the stored entry has another type, for example
                // asking for IParameter<int> on a key written as a string.
                return parameter as IParameter<T>;
            }
            // return Parameter with default Value
            else
            {
                // A default entry is created only for string, bool, int or float. For any other T
                // nothing is written, and the lookup below returns null.
                if (typeof(T) == typeof(string)) WriteString(key, "");
                else if (typeof(T) == typeof(bool)) WriteBool(key, false);
                else if (typeof(T) == typeof(int)) WriteInt(key, 0);
                else if (typeof(T) == typeof(float)) WriteFloat(key, 0);

                if (m_Parameters.TryGetValue(key, out Parameter checkParam))
                {
                    return checkParam as IParameter<T>;
                }
                else
                {
                    return null;
                }
            }
        }

        public List<KeyValuePair<string, string>> ParameterList()
        {
            List<KeyValuePair<string, string>> parameterList = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, Parameter> parameter in m_Parameters)
            {
                // Values are the stored strings, so a float shows as its ToString text in the
                // current culture.
                parameterList.Add(new KeyValuePair<string, string>(parameter.Key, parameter.Value.Value));
            }

            return parameterList;
        }

        public List<Tuple<KeyValuePair<string, string>, Type>> ParameterListWithTypes()
        {
            List<Tuple<KeyValuePair<string, string>, Type>> parameterList = new List<Tuple<KeyValuePair<string, string>, Type>>();
            foreach (KeyValuePair<string, Parameter> parameter in m_Parameters)
            {
                KeyValuePair<string, string> param = new KeyValuePair<string, string>(parameter.Key, parameter.Value.Value);
                // Gives null only for a Parameter outside the four typed kinds, and the Write
                // methods create only those four.
                Type paramType = GetParameterType(parameter.Value);
                Tuple<KeyValuePair<string, string>, Type> paramWithType = new Tuple<KeyValuePair<string, string>, Type>(param, paramType);
                parameterList.Add(paramWithType);
            }

            return parameterList;
        }

        public void Clear()
        {
            // Subscribers keep references to the removed parameter objects. Those objects get no
            // further changes, because later writes create new entries.
            m_Parameters.Clear();
        }

        public void WriteString(string key, string value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                // A key that already holds another type is left unchanged without error:
                // WriteString on a bool key does nothing.
                if (param is InvocableParameter<string> stringParam)
                {
                    stringParam.ChangeValue(value);
                }
            }
            else
            {
                // Strings need no parsing, so the identity function serves as the parser for old
                // values.
                m_Parameters[key] = new InvocableParameter<string>(value, text => text);
            }
        }

        public void WriteBool(string key, bool value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                if (param is InvocableParameter<bool> boolParam)
                {
                    boolParam.ChangeValue(value);
                }
            }
            else
            {
                // bool.ToString gives "True" or "False", which bool.Parse and ReadBool read back.
                m_Parameters[key] = new InvocableParameter<bool>(value.ToString(), bool.Parse);
            }
        }

        public void WriteInt(string key, int value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                if (param is InvocableParameter<int> intParam)
                {
                    intParam.ChangeValue(value);
                }
            }
            else
            {
                m_Parameters[key] = new InvocableParameter<int>(value.ToString(), int.Parse);
            }
        }

        public void WriteFloat(string key, float value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                if (param is InvocableParameter<float> floatParam)
                {
                    floatParam.ChangeValue(value);
                }
            }
            else
            {
                // ToString and float.Parse both use the current culture, so the round trip holds
                // within one culture.
                m_Parameters[key] = new InvocableParameter<float>(value.ToString(), float.Parse);
            }
        }

        public void TryParseAndWrite(string key, string value)
        {
            // The order matters: "true" becomes a bool, "42" an int and "4.5" a float. Once a key
            // exists, its type is fixed: after "1" is stored as an int, a later "1.5" goes to
            // WriteFloat and is ignored.
            if (bool.TryParse(value, out bool boolValue)) WriteBool(key, boolValue);
            else if (int.TryParse(value, out int intValue)) WriteInt(key, intValue);
            else if (float.TryParse(value, out float floatValue)) WriteFloat(key, floatValue);
            else
            {
                WriteString(key, value);
            }
        }

        public string ReadString(string key, string defaultValue = "")
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                // Returns the raw stored string for any type, for example "True" for a bool.
                return param.Value;
            }
            return defaultValue;
        }

        public bool ReadBool(string key, bool defaultValue = false)
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                // Text that does not parse falls back to defaultValue instead of throwing; the
                // same holds for ReadInt and ReadFloat.
                return bool.TryParse(param.Value, out bool value) ? value : defaultValue;
            }
            return defaultValue;
        }

        public int ReadInt(string key, int defaultValue = 0)
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                return int.TryParse(param.Value, out int value) ? value : defaultValue;
            }
            return defaultValue;
        }

        public float ReadFloat(string key, float defaultValue = 0)
        {
            if (m_Parameters.TryGetValue(key, out Parameter param))
            {
                return float.TryParse(param.Value, out float value) ? value : defaultValue;
            }
            return defaultValue;
        }
        #endregion

        #region Internal
        private Type GetParameterType(Parameter parameter)
        {
            if (parameter is InvocableParameter<string>) return typeof(string);
            else if (parameter is InvocableParameter<bool>) return typeof(bool);
            else if (parameter is InvocableParameter<int>) return typeof(int);
            else if (parameter is InvocableParameter<float>) return typeof(float);
            else return null;
        }

        /// <summary>
        /// An untyped base lets one dictionary hold all value types, with the string Value as the
        /// single stored form.
        /// </summary>
        private class Parameter
        {
            public string Value;
        }

        private class InvocableParameter<T> : Parameter, IParameter<T>
        {
            /// <summary>
            /// value is the initial value already turned into a string; parseFunc turns stored text
            /// back into T to report old values.
            /// </summary>
            public InvocableParameter(string value, Func<string, T> parseFunc)
            {
                Value = value;
                m_ParseFunc = parseFunc;
            }

            public void ChangeValue(T value)
            {
                try
                {
                    // The old value is parsed before the string is overwritten. If parsing throws,
                    // the error is logged and the stored value stays unchanged; if a handler
                    // throws, the new value is already stored.
                    var oldValue = m_ParseFunc == null ? value : m_ParseFunc(Value);
                    Value = value.ToString();
                    // Events fire even when the new value equals the old one.
                    OnValueChanged?.Invoke(value);
                    OnValueChangedOldAndNew?.Invoke(oldValue, value);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }
            }

            public event Action<T> OnValueChanged;
            public event Action<T, T> OnValueChangedOldAndNew;

            private Func<string, T> m_ParseFunc;
        }
        #endregion

        /// <summary>
        /// Keys are compared with the default string comparer, so they are case-sensitive.
        /// </summary>
        private Dictionary<string, Parameter> m_Parameters = new Dictionary<string, Parameter>();
    }
}
