// Stand-in for UnityEngine.UIElements style types (Unity engine): IStyle, StyleFloat, StyleLength, StyleEnum<T>,
// DisplayStyle, CustomStyleProperty<T> and ICustomStyle - plain holders of the style values set on an element.
namespace UnityEngine.UIElements
{
    /// <summary>
    /// How an element takes part in layout.
    /// </summary>
    public enum DisplayStyle
    {
        Flex,
        None
    }

    /// <summary>
    /// A float style value.
    /// </summary>
    public struct StyleFloat
    {
        /// <summary>
        /// The value.
        /// </summary>
        public float value;

        /// <summary>
        /// Wraps a float.
        /// </summary>
        public StyleFloat(float v)
        {
            value = v;
        }

        /// <summary>
        /// Converts a float to a style value.
        /// </summary>
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
    }

    /// <summary>
    /// A length style value in pixels.
    /// </summary>
    public struct StyleLength
    {
        /// <summary>The length in pixels.</summary>
        public float value;

        /// <summary>Converts a pixel length to a style value.</summary>
        public static implicit operator StyleLength(float v) => new StyleLength { value = v };
    }

    /// <summary>
    /// An enum style value.
    /// </summary>
    public struct StyleEnum<T> where T : struct, System.IConvertible
    {
        /// <summary>
        /// The value.
        /// </summary>
        public T value;

        /// <summary>
        /// Wraps an enum value.
        /// </summary>
        public StyleEnum(T v)
        {
            value = v;
        }

        /// <summary>
        /// Converts an enum value to a style value.
        /// </summary>
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
    }

    /// <summary>
    /// The inline style of an element.
    /// </summary>
    public interface IStyle
    {
        /// <summary>How much the element grows in its container.</summary>
        StyleFloat flexGrow { get; set; }
        /// <summary>How much the element shrinks in its container.</summary>
        StyleFloat flexShrink { get; set; }
        /// <summary>Whether the element is shown (Flex) or hidden (None).</summary>
        StyleEnum<DisplayStyle> display { get; set; }
        /// <summary>The element's width.</summary>
        StyleLength width { get; set; }
        /// <summary>The element's height.</summary>
        StyleLength height { get; set; }
    }

    /// <summary>
    /// Names a custom (--name) style property.
    /// </summary>
    public struct CustomStyleProperty<T>
    {
        /// <summary>
        /// The property name, e.g. "--color-main".
        /// </summary>
        public string name { get; }

        /// <summary>
        /// Names a property.
        /// </summary>
        public CustomStyleProperty(string propertyName)
        {
            name = propertyName;
        }
    }

    /// <summary>
    /// Read access to an element's custom style values.
    /// </summary>
    public interface ICustomStyle
    {
        /// <summary>
        /// Gets a colour property; false when the element has no such value.
        /// </summary>
        bool TryGetValue(CustomStyleProperty<Color> property, out Color value);
    }
}
