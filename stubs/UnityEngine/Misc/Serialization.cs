// Stand-in for UnityEngine.SerializeField / TooltipAttribute / ISerializationCallbackReceiver (Unity engine):
// serialization markers (JsonUtility honours SerializeField and calls the callbacks).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Marks a non-public field as serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Gives a field a tooltip text for the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        #region Fields
        /// <summary>
        /// The tooltip text.
        /// </summary>
        public readonly string tooltip;
        #endregion

        #region Methods
        /// <summary>
        /// A tooltip with the given text.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
        #endregion
    }

    /// <summary>
    /// Lets a type prepare its data before serialization and restore it after deserialization.
    /// </summary>
    public interface ISerializationCallbackReceiver
    {
        /// <summary>
        /// Called before the object is serialized.
        /// </summary>
        void OnBeforeSerialize();

        /// <summary>
        /// Called after the object is deserialized.
        /// </summary>
        void OnAfterDeserialize();
    }
}
