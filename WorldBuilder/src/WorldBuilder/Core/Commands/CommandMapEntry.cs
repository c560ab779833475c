/*
 * An immutable description of one command binding: the command's Type, localization keys for its
 * name and description, a main key with up to two modifiers, and a voice command. Every value is
 * fixed in the constructor and exposed read-only.
 */
using System;

namespace WorldBuilder.Core.Commands
{
    public class CommandMapEntry
    {
        private Type m_CommandType = null;
        private string m_NameLocalizationKey = null;
        private string m_DescriptionLocalizationKey = null;
        private string m_MainKey = null;
        private string m_Modifier1 = null;
        private string m_Modifier2 = null;
        private string m_VoiceCommand = null;

        public Type CommandType { get => m_CommandType; }
        public string NameLocalizationKey { get => m_NameLocalizationKey; }
        public string DescriptionLocalizationKey { get => m_DescriptionLocalizationKey; }
        public string MainKey { get => m_MainKey; }
        public string Modifier1 { get => m_Modifier1; }
        public string Modifier2 { get => m_Modifier2; }

        public string VoiceCommand { get => m_VoiceCommand; }

        /// <summary>
        /// Only commandType, the two localization keys and mainKey are required; both modifiers and
        /// the voice command default to null.
        /// </summary>
        public CommandMapEntry(Type commandType, string nameLocalizationKey, string descriptionLocalizationKey,
         string mainKey, string modifier1 = null, string modifier2 = null, string voiceCommand = null)
        {
            m_CommandType = commandType;
            m_NameLocalizationKey = nameLocalizationKey;
            m_DescriptionLocalizationKey = descriptionLocalizationKey;
            m_MainKey = mainKey;
            m_Modifier1 = modifier1;
            m_Modifier2 = modifier2;
            m_VoiceCommand = voiceCommand;
        }
    }
}
