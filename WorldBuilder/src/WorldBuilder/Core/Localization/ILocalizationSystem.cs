/*
 * Looks up localized strings by key, optionally within a domain registered to a folder and with
 * named parameters, and localizes everything under a UI Toolkit root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace WorldBuilder.Core.Localization
{
    public interface ILocalizationSystem
    {
        public void RegisterLocalizationFolder(string domain, string folderPath);
        public string Localize(string key, Dictionary<string, string> parameters = null);
        public string Localize(string domain, string key, Dictionary<string, string> parameters = null);
        public void LocalizeAll(VisualElement root, string domain, Dictionary<string, string> parameters = null);
    }
}
