// Stand-in for UnityEngine.UIElements.VisualElement and UQueryExtensions (Unity engine): a tree of named elements
// with style classes, an enabled flag, inline style values, custom style values and name/class queries.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// An element of a UI tree.
    /// </summary>
    public class VisualElement
    {
        #region Properties
        /// <summary>
        /// The element's name (used by Q).
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Tooltip text.
        /// </summary>
        public string tooltip { get; set; }

        /// <summary>
        /// Number of direct children.
        /// </summary>
        public int childCount => m_Children.Count;

        /// <summary>
        /// The direct child at an index.
        /// </summary>
        public VisualElement this[int index] => m_Children[index];

        /// <summary>
        /// Whether this element itself is enabled.
        /// </summary>
        public bool enabledSelf { get; set; } = true;

        /// <summary>
        /// True when this element and all its ancestors are enabled.
        /// </summary>
        public bool enabledInHierarchy => enabledSelf && (m_Parent == null || m_Parent.enabledInHierarchy);

        /// <summary>
        /// The element's inline style.
        /// </summary>
        public IStyle style => m_Style;

        /// <summary>
        /// The custom (--name) style values resolved for this element.
        /// </summary>
        public ICustomStyle customStyle => m_CustomStyle;
        #endregion

        #region Methods
        /// <summary>
        /// Appends a child, taking it from its previous parent.
        /// </summary>
        public void Add(VisualElement child)
        {
            child.m_Parent?.m_Children.Remove(child);
            child.m_Parent = this;
            m_Children.Add(child);
        }

        /// <summary>
        /// Removes a direct child.
        /// </summary>
        public void Remove(VisualElement child)
        {
            if (m_Children.Remove(child)) child.m_Parent = null;
        }

        /// <summary>
        /// Removes all children.
        /// </summary>
        public void Clear()
        {
            foreach (var child in m_Children) child.m_Parent = null;
            m_Children.Clear();
        }

        /// <summary>
        /// The direct children in order.
        /// </summary>
        public IEnumerable<VisualElement> Children()
        {
            return m_Children.ToArray();
        }

        /// <summary>
        /// Adds a style class (once).
        /// </summary>
        public void AddToClassList(string className)
        {
            if (!string.IsNullOrEmpty(className) && !m_Classes.Contains(className)) m_Classes.Add(className);
        }

        /// <summary>
        /// Removes a style class.
        /// </summary>
        public void RemoveFromClassList(string className)
        {
            if (className != null) m_Classes.Remove(className);
        }

        /// <summary>
        /// Whether the element has a style class.
        /// </summary>
        public bool ClassListContains(string className)
        {
            return className != null && m_Classes.Contains(className);
        }

        /// <summary>
        /// Sets a custom style colour (the value a stylesheet's --name property gives this element).
        /// </summary>
        public void SetCustomStyle(string propertyName, Color value)
        {
            m_CustomStyle.m_Colors[propertyName] = value;
        }

        /// <summary>
        /// Calls the callbacks registered for an event of this type on this element.
        /// </summary>
        internal void SendEvent<TEventType>(TEventType evt)
        {
            foreach (var callback in m_Callbacks.ToArray())
            {
                if (callback is EventCallback<TEventType> typed) typed(evt);
            }
        }

        /// <summary>
        /// Registers a callback for events of one type.
        /// </summary>
        internal void RegisterCallback<TEventType>(EventCallback<TEventType> callback)
        {
            if (!m_Callbacks.Contains(callback)) m_Callbacks.Add(callback);
        }
        #endregion

        #region Fields
        private VisualElement m_Parent = null;
        private readonly List<VisualElement> m_Children = new List<VisualElement>();
        private readonly List<string> m_Classes = new List<string>();
        private readonly List<System.Delegate> m_Callbacks = new List<System.Delegate>();
        private readonly InlineStyle m_Style = new InlineStyle();
        private readonly CustomStyleValues m_CustomStyle = new CustomStyleValues();
        #endregion

        /// <summary>
        /// Holds the inline style values.
        /// </summary>
        private sealed class InlineStyle : IStyle
        {
            public StyleFloat flexGrow { get; set; }
            public StyleFloat flexShrink { get; set; }
            public StyleEnum<DisplayStyle> display { get; set; }
            public StyleLength width { get; set; }
            public StyleLength height { get; set; }
        }

        /// <summary>
        /// Holds the custom style colours by property name.
        /// </summary>
        private sealed class CustomStyleValues : ICustomStyle
        {
            public readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

            public bool TryGetValue(CustomStyleProperty<Color> property, out Color value)
            {
                if (property.name != null) return m_Colors.TryGetValue(property.name, out value);
                value = default;
                return false;
            }
        }
    }

    /// <summary>
    /// Queries over an element and its descendants.
    /// </summary>
    public static class UQueryExtensions
    {
        /// <summary>
        /// The first element (the element itself, then descendants depth-first) of type T matching the name and class,
        /// or null.
        /// </summary>
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            if (e is T match && (name == null || e.name == name) && (className == null || e.ClassListContains(className)))
                return match;
            for (int i = 0; i < e.childCount; i++)
            {
                var found = e[i].Q<T>(name, className);
                if (found != null) return found;
            }
            return null;
        }
    }
}
