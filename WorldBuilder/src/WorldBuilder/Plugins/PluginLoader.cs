using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Daltavio.Processes;
using UnityEngine;

namespace WorldBuilder.Plugins
{
    /// <summary>
    /// Loads the plugins of a plugins folder (one subfolder per plugin) and starts their setup processes.
    /// </summary>
    public static class PluginLoader
    {
        #region Methods
        /// <summary>
        /// Loads every assembly in each subfolder of <paramref name="pluginsFolder"/>, makes each non-abstract
        /// PluginBase subclass once, hands it the reference provider and its library path, registers the
        /// localization folder of an ILocalization plugin, creates its setup process and then starts the setup
        /// processes, each once the setup processes of its dependencies have finished.
        /// </summary>
        public static List<PluginBase> LoadPlugins(IReferenceProvider referenceProvider, string pluginsFolder)
        {
            List<PluginBase> plugins = new List<PluginBase>();
            if (!Directory.Exists(pluginsFolder))
            {
                Debug.LogWarning($"No plugins folder at {pluginsFolder}");
                return plugins;
            }

            HashSet<Type> createdTypes = new HashSet<Type>();
            foreach (string folder in Directory.GetDirectories(pluginsFolder).OrderBy(f => f, StringComparer.Ordinal))
            {
                foreach (string libraryPath in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(libraryPath);
                        foreach (Type type in assembly.GetTypes())
                        {
                            if (type.IsAbstract || !typeof(PluginBase).IsAssignableFrom(type) || !createdTypes.Add(type))
                            {
                                continue;
                            }
                            PluginBase plugin = (PluginBase)Activator.CreateInstance(type);
                            plugin.SetReferenceProvider(referenceProvider);
                            plugin.SetLibraryPath(libraryPath);
                            if (plugin is ILocalization localization)
                            {
                                referenceProvider.LocalizationSystem.RegisterLocalizationFolder(plugin.Name(),
                                    Path.Combine(plugin.LibraryFolder, localization.LocalizationFolderName));
                            }
                            plugin.CreateSetupProcess();
                            plugins.Add(plugin);
                            Debug.Log($"Loaded plugin [{plugin.Name()}] from {libraryPath}");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Could not load plugins from {libraryPath}: {e.GetBaseException().Message}");
                    }
                }
            }

            foreach (PluginBase plugin in plugins)
            {
                StartSetup(plugin, plugins);
            }
            return plugins;
        }

        /// <summary>
        /// Starts the plugin's setup process now if the setup processes of its dependencies have finished,
        /// otherwise from the onFinished of the last of them to finish.
        /// </summary>
        private static void StartSetup(PluginBase plugin, List<PluginBase> plugins)
        {
            Process setup = plugin.SetupProcess;
            if (setup == null)
            {
                return;
            }
            List<Process> waiting = new List<Process>();
            foreach (Type dependency in plugin.SetupProcessDependencies ?? Type.EmptyTypes)
            {
                List<PluginBase> found = plugins.FindAll(p => p != plugin && dependency.IsInstanceOfType(p));
                if (found.Count == 0)
                {
                    Debug.LogWarning($"Plugin [{plugin.Name()}] depends on [{dependency}], which is not loaded.");
                }
                foreach (PluginBase other in found)
                {
                    if (other.SetupProcess != null && !other.SetupProcess.IsFinished())
                    {
                        waiting.Add(other.SetupProcess);
                    }
                }
            }
            if (waiting.Count == 0)
            {
                setup.Start();
                return;
            }
            foreach (Process process in waiting)
            {
                process.onFinished += status =>
                {
                    if (waiting.All(p => p.IsFinished()))
                    {
                        setup.Start();
                    }
                };
            }
        }
        #endregion
    }
}
