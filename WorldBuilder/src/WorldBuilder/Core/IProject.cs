/*
 * Gives read access to a project's name, folders, settings, builder settings file name and
 * locations. It also deletes an export, adds, deletes and saves publishing targets, and saves
 * placing slots.
 */
using System.IO;
using Newtonsoft.Json;
using WorldBuilder.Settings;
using WorldBuilder.Publishing;
using UnityEngine;

namespace WorldBuilder.Core
{
    public interface IProject
    {
        public string Name { get; }
        public string Path { get; }
        public string AssetPath { get; }
        public string ExportsPath { get; }
        public string TempDirectoryPath { get; }
        public ISettingsSystem ProjectSettings { get; }
        void DeleteExport(Export export);
        void SavePublishingTargetList();
        void AddPublishingTarget(PublishingTarget target);
        void DeletePublishingTarget(PublishingTarget target);
        void SavePlacingSlots();
        ILocation[] ILocations { get; }

        public string BuilderProjectSettingsFileName { get; }
    }
}
