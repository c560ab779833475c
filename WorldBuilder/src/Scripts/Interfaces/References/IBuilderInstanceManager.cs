/*
 * Collects hook lists of process factories for the stages of a load and of a save, with one class
 * for each. Each class stores five lists and exposes the other names as properties that return a
 * neighbouring stored list. A stage's "pre" hooks are therefore the same list as the previous
 * stage's "post" hooks, and adding under either name adds to both.
 */
using Daltavio.Processes;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.AssetManagment;

namespace Scripts.Interfaces.References
{
    public class LoadProcessHooks
    {
        public List<System.Func<Process>> PreLoadProcessHooks = new List<System.Func<Process>>();

        public List<System.Func<Process>> PostLoadLocationDataProcessHooks = new List<System.Func<Process>>();
        /// <summary>
        /// Same list as PreLoadProcessHooks, not a separate one.
        /// </summary>
        public List<System.Func<Process>> PreLoadLocationDataProcessHooks => PreLoadProcessHooks;

        public List<System.Func<Process>> PostLoadLocationProcessHooks = new List<System.Func<Process>>();
        /// <summary>
        /// Returns the post-location-data list, so hooks registered there also count as
        /// pre-location hooks.
        /// </summary>
        public List<System.Func<Process>> PreLoadLocationProcessHooks => PostLoadLocationDataProcessHooks;

        public List<System.Func<Process>> PostLoadAssetExportListProcessHooks = new List<System.Func<Process>>();
        public List<System.Func<Process>> PreLoadAssetExportListProcessHooks => PostLoadLocationProcessHooks;

        public List<System.Func<Process>> PreLoadLogicFileProcessHooks => PostLoadAssetExportListProcessHooks;
        public List<System.Func<Process>> PostLoadProcessHooks = new List<System.Func<Process>>(); 
        /// <summary>
        /// Both logic-file names resolve to lists stored for other stages: pre to the
        /// asset-export-list post hooks, post to the overall post-load hooks.
        /// </summary>
        public List<System.Func<Process>> PostLoadLogicFileProcessHooks => PostLoadProcessHooks;
    }


    /// <summary>
    /// Mirrors LoadProcessHooks for saving, with the same sharing between each stage's pre hooks
    /// and the previous stage's post hooks.
    /// </summary>
    public class SaveProcessHooks
    {
        public List<System.Func<Process>> PreSaveProcessHooks = new List<System.Func<Process>>();

        public List<System.Func<Process>> PostSaveLocationDataProcessHooks = new List<System.Func<Process>>();
        public List<System.Func<Process>> PreSaveLocationDataProcessHooks => PreSaveProcessHooks;

        public List<System.Func<Process>> PostSaveLocationProcessHooks = new List<System.Func<Process>>();
        public List<System.Func<Process>> PreSaveLocationProcessHooks => PostSaveLocationDataProcessHooks;

        public List<System.Func<Process>> PostSaveAssetExportListProcessHooks = new List<System.Func<Process>>();
        public List<System.Func<Process>> PreSaveAssetExportListProcessHooks => PostSaveLocationProcessHooks;

        public List<System.Func<Process>> PreSaveLogicFileProcessHooks => PostSaveAssetExportListProcessHooks;
        public List<System.Func<Process>> PostSaveProcessHooks = new List<System.Func<Process>>();
        public List<System.Func<Process>> PostSaveLogicFileProcessHooks => PostSaveProcessHooks;
    }
}
