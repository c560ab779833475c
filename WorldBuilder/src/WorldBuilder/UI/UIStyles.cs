using System;

namespace WorldBuilder.UI
{
    /// <summary>
    /// Look of a label.
    /// </summary>
    public enum LabelStyles
    {
        Default,
        SectionTitle,
        LabelFancy,
        H1LabelIcon,
        Monospace
    }

    /// <summary>
    /// Layout of a container; the flags may be combined.
    /// </summary>
    [Flags]
    public enum ContainerStyles
    {
        None = 0,
        Row = 1 << 0,
        Horizontal = 1 << 1,
        Centered = 1 << 2,
        MarginTop = 1 << 3
    }

    /// <summary>
    /// Look of a button.
    /// </summary>
    public enum ButtonStyles
    {
        Primary,
        Secondary,
        Warning,
        Error
    }

    /// <summary>
    /// Look of a dropdown field.
    /// </summary>
    public enum DropdownStyles
    {
        Default
    }

    /// <summary>
    /// Look of a table.
    /// </summary>
    public enum TableStyles
    {
        Default
    }

    /// <summary>
    /// Look of a table's column names.
    /// </summary>
    public enum TableLabelStyles
    {
        Monospace
    }

    /// <summary>
    /// Look of a table's text entries.
    /// </summary>
    public enum TableEntryStyles
    {
        Monospace
    }

    /// <summary>
    /// Look of an info box.
    /// </summary>
    public enum InfoBoxStyles
    {
        Warning
    }

    /// <summary>
    /// Look of a window.
    /// </summary>
    public enum WindowStyles
    {
        Default
    }

    /// <summary>
    /// Look of a popup's button.
    /// </summary>
    public enum PopupButtonType
    {
        Primary,
        Secondary
    }
}
