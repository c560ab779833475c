// Stand-in for UnityEngine.UIElements controls (Unity engine): TextElement, Label, Button, BaseField<T>, TextField,
// Toggle, DropdownField, Image and TreeView - elements holding text or a value, raising clicks and value changes.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// An element showing text.
    /// </summary>
    public class TextElement : VisualElement
    {
        /// <summary>The text shown.</summary>
        public string text { get; set; } = string.Empty;
    }

    /// <summary>
    /// A text label.
    /// </summary>
    public class Label : TextElement
    {
        /// <summary>
        /// Creates a label with text.
        /// </summary>
        public Label(string text = "")
        {
            this.text = text;
        }
    }

    /// <summary>
    /// A clickable button.
    /// </summary>
    public class Button : TextElement
    {
        #region Events
        /// <summary>Raised when the button is clicked.</summary>
        public event Action clicked;
        #endregion

        #region Methods
        /// <summary>
        /// Creates a button, optionally with a click handler.
        /// </summary>
        public Button(Action clickEvent = null)
        {
            if (clickEvent != null) clicked += clickEvent;
        }

        /// <summary>
        /// Clicks the button: raises clicked when the button is enabled in its hierarchy.
        /// </summary>
        public void Click()
        {
            if (enabledInHierarchy) clicked?.Invoke();
        }
        #endregion
    }

    /// <summary>
    /// A labelled field holding a value; a changed value sends ChangeEvent to registered callbacks.
    /// </summary>
    public class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        #region Properties
        /// <summary>The field's label text.</summary>
        public string label { get; set; }

        /// <summary>
        /// The value; setting a different value sends a ChangeEvent.
        /// </summary>
        public virtual TValueType value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(m_Value, value)) return;
                SetValueWithoutNotify(value);
                SendEvent(new ChangeEvent<TValueType>(m_Value));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a field with a label.
        /// </summary>
        public BaseField(string label = null)
        {
            this.label = label;
        }

        /// <summary>
        /// Sets the value without sending a ChangeEvent.
        /// </summary>
        public virtual void SetValueWithoutNotify(TValueType newValue)
        {
            m_Value = newValue;
        }
        #endregion

        #region Fields
        private TValueType m_Value;
        #endregion
    }

    /// <summary>
    /// A text input field.
    /// </summary>
    public class TextField : BaseField<string>
    {
        /// <summary>
        /// Creates a text field with a label.
        /// </summary>
        public TextField(string label = null) : base(label)
        {
            SetValueWithoutNotify(string.Empty);
        }
    }

    /// <summary>
    /// A check box field.
    /// </summary>
    public class Toggle : BaseField<bool>
    {
        /// <summary>
        /// Creates a toggle with a label.
        /// </summary>
        public Toggle(string label = null) : base(label)
        {
        }
    }

    /// <summary>
    /// A field choosing one string from a list; value and index stay in step.
    /// </summary>
    public class DropdownField : BaseField<string>
    {
        #region Properties
        /// <summary>The choices offered.</summary>
        public List<string> choices { get; set; } = new List<string>();

        /// <summary>
        /// The index of the value in choices (-1 when not found); setting it sets the value.
        /// </summary>
        public int index
        {
            get => value == null ? -1 : choices.IndexOf(value);
            set => this.value = value >= 0 && value < choices.Count ? choices[value] : null;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a dropdown with a label, choices and the initially chosen index (no event).
        /// </summary>
        public DropdownField(string label = null, List<string> choices = null, int defaultIndex = -1) : base(label)
        {
            if (choices != null) this.choices = choices;
            if (defaultIndex >= 0 && defaultIndex < this.choices.Count) SetValueWithoutNotify(this.choices[defaultIndex]);
        }
        #endregion
    }

    /// <summary>
    /// An element showing a texture.
    /// </summary>
    public class Image : VisualElement
    {
        /// <summary>The texture shown.</summary>
        public Texture image { get; set; }
    }

    /// <summary>
    /// A tree of items.
    /// </summary>
    public class TreeView : VisualElement
    {
    }
}
