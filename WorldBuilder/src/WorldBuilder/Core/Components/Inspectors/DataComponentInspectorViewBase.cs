/*
 * Inspector views build UI entries for one data component type, reported by TypeOfDataComponent,
 * and carry an icon. The generic variant fixes that type to T and forwards the untyped call to a
 * typed overload.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Misc;
using WorldBuilder.Plugins;
using WorldBuilder.Plugins.UI;

namespace WorldBuilder.Core.Components.Inspectors
{
    [GenerateRuntimeBindings]
    public abstract class DataComponentInspectorViewBase
    {
        private Texture2D m_Icon = null;
        public Texture2D Icon{ get => m_Icon; }

        public DataComponentInspectorViewBase(Texture2D icon) 
        {
            m_Icon = icon;
        }
        public abstract Type TypeOfDataComponent { get; }

        public abstract void CreateInspectorEntries(VisualElement window, IReferenceProvider referenceProvider, IUIElementFactory elementFactory, object instance);
    }

    [GenerateRuntimeBindings]
    public abstract class GenericDataComponentInspectorViewBase<T> : DataComponentInspectorViewBase where T : DataComponentBase
    {
        public GenericDataComponentInspectorViewBase(Texture2D icon) : base(icon) { }
        public override Type TypeOfDataComponent { get => typeof(T); }

        protected abstract void CreateInspectorEntries(VisualElement window, IReferenceProvider referenceProvider, IUIElementFactory elementFactory, T instance);

        public override void CreateInspectorEntries(VisualElement window, IReferenceProvider referenceProvider, IUIElementFactory elementFactory, object instance)
        {
            // The cast uses as, so an instance that is not a T reaches the typed overload as null
            // instead of throwing.
            CreateInspectorEntries(window, referenceProvider, elementFactory, instance as T);
        }
    }
}
