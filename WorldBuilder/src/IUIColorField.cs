/*
 * Wraps a UI Toolkit color field: its Root element and Button, reading and setting its Color, and
 * the parent and offset of its color picker window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;
public interface IUIColorField
{
    public VisualElement Root { get; }
    public UnityEngine.UIElements.Button Button { get; }

    public void ChangeColor(Color color);
    public Color GetColor();
    public void SetColorPickerWindowOffset(Vector2 offset);

    public void SetColorPickerParent(VisualElement parent);
    public void ResetColorPickerParent();
}
