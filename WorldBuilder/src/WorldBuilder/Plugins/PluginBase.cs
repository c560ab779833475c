/*
 * Base for plugins. Subclasses declare feature flags and setup dependencies, and receive
 * references and their file location through SetReferenceProvider and SetLibraryPath.
 * CreateSetupProcess builds a Process that logs its finish status; overrides can add setup work.
 * Settings and global parameters are read through the reference provider, so those properties need
 * SetReferenceProvider to have run first.
 */
using System;
using System.Reflection;

// Processes
using Daltavio.Processes;

// Project
using WorldBuilder.Settings;
using WorldBuilder.Parameter;

namespace WorldBuilder.Plugins
{
    public abstract class PluginBase
    {
        #region Properties
        /// <summary>
        /// Resolves the assembly of the runtime subclass, not the one that defines PluginBase.
        /// </summary>
        public Assembly Assembly => Assembly.GetAssembly(GetType());
        public string LibraryPath => m_LibraryPath;
        public string LibraryFolder => m_LibraryFolder;
        public Process SetupProcess => m_SetupProcess;

        /// <summary>
        /// Determines the plugins options during setup.
        /// </summary>
        public virtual PluginFeatureFlags Features => PluginFeatureFlags.None;
        public virtual Type[] SetupProcessDependencies => null;
        protected IReferenceProvider ReferenceProvider => m_ReferenceProvider;
        /// <summary>
        /// Throws a NullReferenceException until SetReferenceProvider has supplied a provider; the
        /// same holds for GlobalParameters.
        /// </summary>
        protected ISettingsSystem BuilderSettings => m_ReferenceProvider.BuilderSettings;
        protected IParameterSystem GlobalParameters => m_ReferenceProvider.GlobalParameters;
        #endregion
        #region Methods
        [Flags]
        public enum PluginFeatureFlags : ulong
        {
            /// <summary>
            /// Each flag has its own bit, so flags combine: Tool | Theme is 8 | 16 = 24.
            /// </summary>
            None                       = 0,
            Login                      = 1 << 0,
            ValidateLicense            = 1 << 1,
            Wizard                     = 1 << 2,
            Tool                       = 1 << 3,
            Theme                      = 1 << 4,
            AssetsProvider             = 1 << 5,
            Localization               = 1 << 6,
            Publishing                 = 1 << 7,
            ProjectTemplateProvider    = 1 << 8,
            LocationTemplateProvider   = 1 << 9,
            AssetImporter              = 1 << 10,
            ProductLibrary             = 1 << 11,
        }

        /// <summary>
        /// Called right at the start before setting up the project.
        /// </summary>
        public virtual void CreateSetupProcess()
        {
            // Name() is virtual, so a subclass override shows in the process name and in the
            // finish log.
            m_SetupProcess = new Process($"Setup: {Name()}", null);
            m_SetupProcess.onFinished += (status) => UnityEngine.Debug.Log($"Finished plugin [{Name()}] setup with result: {status}");
        }

		/// <summary>
		/// True if any bit of flag is set in Features. With a combined flag such as Login | Wizard,
		/// one matching bit is enough; None always gives false.
		/// </summary>
		public bool CheckFeature(PluginFeatureFlags flag) => (Features & flag) != 0;
        
        public virtual string Name() => $"{GetType()}";
        
        /// <summary>
        /// Provide a description for the plugin, shown (e.g.) as a tooltip in the plugin menu.
        /// </summary>
        public virtual string Description() => "invalid plugin has no decription";
        
        public void SetReferenceProvider(IReferenceProvider referenceProvider) => m_ReferenceProvider = referenceProvider;
        
        public void SetLibraryPath(string libraryPath)
        {
            m_LibraryPath = libraryPath;
            // The folder is worked out once, here, as the directory that contains the library
            // path.
            m_LibraryFolder = System.IO.Path.GetDirectoryName(libraryPath);
        }
        #endregion
        #region Fields
        protected Process m_SetupProcess = null;
        private IReferenceProvider m_ReferenceProvider = null;
        private string m_LibraryPath = null;
        private string m_LibraryFolder = null;
        #endregion
    }
}
