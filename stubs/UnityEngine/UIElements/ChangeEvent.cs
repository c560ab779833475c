// Stand-in for UnityEngine.UIElements value-change events (Unity engine): EventCallback<T>, ChangeEvent<T>,
// INotifyValueChanged<T> and the RegisterValueChangedCallback extension, delivering a change to the element's callbacks.
namespace UnityEngine.UIElements
{
    /// <summary>
    /// A callback receiving an event.
    /// </summary>
    public delegate void EventCallback<in TEventType>(TEventType evt);

    /// <summary>
    /// Sent when a field's value changes.
    /// </summary>
    public class ChangeEvent<T>
    {
        #region Properties
        /// <summary>The value after the change.</summary>
        public T newValue { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the event for a change to a value.
        /// </summary>
        public ChangeEvent(T next)
        {
            newValue = next;
        }
        #endregion
    }

    /// <summary>
    /// An element whose value can change.
    /// </summary>
    public interface INotifyValueChanged<T>
    {
        /// <summary>The value; setting a different value sends a ChangeEvent.</summary>
        T value { get; set; }

        /// <summary>Sets the value without sending a ChangeEvent.</summary>
        void SetValueWithoutNotify(T newValue);
    }

    /// <summary>
    /// Registration of value-change callbacks.
    /// </summary>
    public static class INotifyValueChangedExtensions
    {
        /// <summary>
        /// Registers a callback for the control's value changes; false when the control is not an element.
        /// </summary>
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is not VisualElement element) return false;
            element.RegisterCallback(callback);
            return true;
        }
    }
}
