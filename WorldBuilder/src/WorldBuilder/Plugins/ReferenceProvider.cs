using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Scripts.Interfaces.References;
using UnityEngine;
using UnityEngine.UIElements;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core;
using WorldBuilder.Core.Commands;
using WorldBuilder.Core.Components;
using WorldBuilder.Core.Gizmos;
using WorldBuilder.Core.Localization;
using WorldBuilder.Nodes;
using WorldBuilder.Parameter;
using WorldBuilder.Plugins.UI;
using WorldBuilder.Settings;
using WorldBuilder.Signals;
using WorldBuilder.UI;

namespace WorldBuilder.Plugins
{
    /// <summary>
    /// The builder's start component: on Awake it adds the scene singletons, creates the shared systems it hands
    /// out and loads the plugins from the "Plugins" folder beside the program.
    /// </summary>
    public class ReferenceProvider : MonoBehaviour, IReferenceProvider
    {
        #region Properties
        /// <inheritdoc/>
        public IUIElementFactory ElementFactory { get; private set; }
        /// <inheritdoc/>
        public ILocalizationSystem LocalizationSystem { get; private set; }
        /// <inheritdoc/>
        public IPopupSystem PopupSystem { get; private set; }
        /// <inheritdoc/>
        public ISettingsSystem BuilderSettings { get; private set; }
        /// <inheritdoc/>
        public IParameterSystem GlobalParameters { get; private set; }
        /// <inheritdoc/>
        public IUIMenu SettingsMenu { get; private set; }
        /// <inheritdoc/>
        public IUIMenu ImportersMenu { get; private set; }
        /// <inheritdoc/>
        public IAssetDataProvider AssetDataProvider { get; private set; }
        /// <inheritdoc/>
        public IAssetDatabase AssetDatabase { get; private set; }
        /// <inheritdoc/>
        public AssetManagment.IAssetImporter AssetImporter { get; private set; }
        /// <inheritdoc/>
        public IRuntimeScriptingManager RuntimeScriptingManager { get; private set; }
        /// <inheritdoc/>
        public ICursorController CursorController { get; private set; }
        /// <summary>
        /// The plugins loaded at the start.
        /// </summary>
        public IReadOnlyList<PluginBase> Plugins { get; private set; }
        #endregion

        #region Methods
        private void Awake()
        {
            gameObject.AddComponent<SignalsManager>();
            gameObject.AddComponent<ObjectManager>();
            gameObject.AddComponent<AssetManagment.AssetDatabase>();
            gameObject.AddComponent<AudioManager>();
            gameObject.AddComponent<CommandSystem>().ReferenceProvider = this;
            new GameObject("LogicRunner").AddComponent<LogicRunner>();

            // The scene fills the gizmo spawner's serialized entries; here the start does it. Each prefab is a blank
            // placeholder (missing art) under an inactive holder, as prefabs stay out of the scene.
            GameObject gizmoPrefabs = new GameObject("GizmoPrefabs");
            gizmoPrefabs.SetActive(false);
            List<GizmoSpawner.GizmoData> gizmoData = new List<GizmoSpawner.GizmoData>();
            foreach (Type dataComponent in new[] { typeof(LightData), typeof(AudioData) })
            {
                GameObject prefab = new GameObject(dataComponent.Name.Replace("Data", "Gizmo"));
                prefab.transform.SetParent(gizmoPrefabs.transform);
                gizmoData.Add(new GizmoSpawner.GizmoData { DataComponentType = dataComponent.FullName, Prefab = prefab });
            }
            typeof(GizmoSpawner).GetField("m_GizmoData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameObject.AddComponent<GizmoSpawner>(), gizmoData);

            // The scene fills the colour provider's serialized document field; here the start does it.
            UIDocument document = gameObject.AddComponent<UIDocument>();
            UIStyleColorProvider colorProvider = gameObject.AddComponent<UIStyleColorProvider>();
            typeof(UIStyleColorProvider).GetField("m_Document", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(colorProvider, document);
            VisualElement uiRoot = document.rootVisualElement;

            SettingsSystem settings = new SettingsSystem();
            settings.Load(Path.Combine(Application.persistentDataPath, SETTINGS_FILE_NAME));
            BuilderSettings = settings;
            GlobalParameters = new ParameterSystem();
            LocalizationSystem = new LocalizationSystem();
            PopupSystem = new PopupSystem(uiRoot, LocalizationSystem);
            ElementFactory = new ElementFactory(LocalizationSystem);
            CursorController = new CursorController();
            SettingsMenu = new UIMenu("SettingsMenu", uiRoot, LocalizationSystem);
            ImportersMenu = new UIMenu("ImportersMenu", uiRoot, LocalizationSystem);
            AssetDataProvider = new AssetDataProvider();
            AssetDatabase = AssetManagment.AssetDatabase.Instance;
            AssetImporter = new AssetManagment.AssetImporter();
            RuntimeScriptingManager = new RuntimeScriptingManager();

            Plugins = PluginLoader.LoadPlugins(this, Path.Combine(AppContext.BaseDirectory, "Plugins"));
        }
        #endregion

        #region Fields
        private const string SETTINGS_FILE_NAME = "BuilderSettings.json";
        #endregion
    }
}
