/*
 * Wraps a UI Toolkit TreeView of objects, with refresh, programmatic selection and a
 * selection-changed event carrying ObjectIdentifierData lists.
 */
using System;
using System.Collections.Generic;
using WorldBuilder.Core.Components;

namespace WorldBuilder
{
    public interface IUIHierarchyTreeView
    {
        public event Action<List<ObjectIdentifierData>> OnSelectionChanged;
        public UnityEngine.UIElements.TreeView TreeView { get; }
        public void Refresh();
        public void Select(List<ObjectIdentifierData> selectedObjects);
    }
}
