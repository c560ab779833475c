/*
 * A selectable UI Toolkit entry; Select and Unselect take an invoke flag, default true, alongside
 * the OnSelect and OnUnselect events, which pass the entry itself.
 */
using System;
using UnityEngine.UIElements;

public interface IUISelectionEntry
{
    event Action<IUISelectionEntry> OnSelect;
    event Action<IUISelectionEntry> OnUnselect;
    VisualElement TopElement { get; }
    bool IsSelected { get; }
    void Select(bool invoke = true);
    void Unselect(bool invoke = true);
    void ToggleSelection();
}
