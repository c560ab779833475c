/*
 * Classifies asset kinds for the editor. A static table gives each kind a set of flag settings,
 * and the CanBe... queries test those flags through HasSetting. File endings are mapped to kinds
 * for import, and kinds are mapped back to their accepted endings. Kinds are also mapped to the
 * component type a GameObject must carry before the asset can be applied. A second set of ending
 * lists marks which formats count as internal for a kind. All data lives in static fields filled
 * at type initialization, so no call order is required.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using UnityEngine;
using WorldBuilder.Core.Components;
using GLTFast;
using Newtonsoft.Json;
using WorldBuilder.Plugins.Serialization;

namespace WorldBuilder.AssetManagment
{
    public static class AssetTypeUtilities
    {
        /// <summary>
        /// Flag settings per kind, combined with bitwise OR. The queries below index this table
        /// directly, so a kind with no entry makes them throw KeyNotFoundException. Scene, Project
        /// and Template carry only Hidden and Internal, so every slot, place and apply query
        /// returns false for them.
        /// </summary>
        private static Dictionary<AssetTypes, AssetTypeSettings> m_SettingsByAssetType = new Dictionary<AssetTypes, AssetTypeSettings>()
        {
            { AssetTypes.Undefined,     AssetTypeSettings.Nothing },
            { AssetTypes.Model3d,       AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.SkyBox,        AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.Material,      AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.Image,         AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.ImageSequence, AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.Text,          AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.Audio,         AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.Video,         AssetTypeSettings.Placable | AssetTypeSettings.FixedSlot },
            { AssetTypes.Script,        AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.Prototype,     AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.Avatar,        AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.TextObject,    AssetTypeSettings.Appliable | AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.TriggerZone,   AssetTypeSettings.Appliable | AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.SnapField,     AssetTypeSettings.Appliable | AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.Button,        AssetTypeSettings.Appliable | AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.Slider,        AssetTypeSettings.Appliable | AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.Knob,          AssetTypeSettings.Appliable | AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot },
            { AssetTypes.Environment,   AssetTypeSettings.Appliable | AssetTypeSettings.DynamicSlot },
            { AssetTypes.Scene,         AssetTypeSettings.Hidden | AssetTypeSettings.Internal },
            { AssetTypes.Project,       AssetTypeSettings.Hidden | AssetTypeSettings.Internal },
            { AssetTypes.Template,      AssetTypeSettings.Hidden | AssetTypeSettings.Internal },
        };

        /// <summary>
        /// Endings treated as internal per kind, lower case and without dots. IsInternalFileType
        /// compares against them after normalising its input the same way, and
        /// GetInternalFileTypesByAssetType hands out these arrays themselves.
        /// </summary>
        private static string[] m_InternalAudioFileTypes = new string[3] { "mp3", "wav", "ogg" };
        private static string[] m_InternalVideoFileTypes = new string[12] { "asf", "avi", "dv", "m4v", "mp4", "mov", "mpg", "mpeg", "ogv", "vp8", "webm", "wmv" };
        private static string[] m_InternalImageFileTypes = new string[3] { "jpg", "jpeg", "png"};
        private static string[] m_InternalModel3DFileTypes = new string[1] { "glb"};
        private static string[] m_InternalSkyboxTypes = new string[3] { "jpg", "png", "hdr" };
        /// <summary>
        /// True when the kind has either slot flag, fixed or dynamic.
        /// </summary>
        public static bool CanBeInASlot(AssetTypes assetType) => HasSetting(AssetTypeSettings.FixedSlot | AssetTypeSettings.DynamicSlot, m_SettingsByAssetType[assetType]);
        /// <summary>
        /// Only the FixedSlot flag counts here. For example, Environment has DynamicSlot alone and
        /// gives false, while Script gives true.
        /// </summary>
        public static bool CanBeInAFixedSlot(AssetTypes assetType) => HasSetting(AssetTypeSettings.FixedSlot, m_SettingsByAssetType[assetType]);
        /// <summary>
        /// Model3d has FixedSlot as its only slot flag, so this is false for it. Every kind from
        /// Script through Environment in the table gives true.
        /// </summary>
        public static bool CanBeInADynamicSlot(AssetTypes assetType) => HasSetting(AssetTypeSettings.DynamicSlot, m_SettingsByAssetType[assetType]);


        /// <summary>
        /// Placable is set for Model3d through Video in the table, and for no other kind.
        /// </summary>
        public static bool CanBePlaced(AssetTypes assetType) => HasSetting(AssetTypeSettings.Placable, m_SettingsByAssetType[assetType]);
        /// <summary>
        /// Appliable is set only for TextObject through Environment. Material and Image are not
        /// appliable here even though GetApplyComponentType maps them to components.
        /// </summary>
        public static bool CanBeApplied(AssetTypes assetType) => HasSetting(AssetTypeSettings.Appliable, m_SettingsByAssetType[assetType]);

        /// <summary>
        /// Maps a kind to the component type it is applied to; Text and TextObject share
        /// TextObjectData. Script and every kind not listed, such as Model3d or Environment, yield
        /// null, which HasRequiredComponent treats as no requirement.
        /// </summary>
        public static Type GetApplyComponentType(AssetTypes assetType)
        {
            if (assetType == AssetTypes.Material) return typeof(VisualObjectData); 
            if (assetType == AssetTypes.Image) return typeof(ImageScreenData);
            if (assetType == AssetTypes.ImageSequence) return typeof(ImageCollectionScreenData);
            if (assetType == AssetTypes.Text) return typeof(TextObjectData);
            if (assetType == AssetTypes.TextObject) return typeof(TextObjectData);
            if (assetType == AssetTypes.TriggerZone) return typeof(TriggerZoneData);
            if (assetType == AssetTypes.SnapField) return typeof(SnapFieldData);
            if (assetType == AssetTypes.Button) return typeof(ButtonData);
            if (assetType == AssetTypes.Slider) return typeof(SliderData);
            if (assetType == AssetTypes.Knob) return typeof(KnobData);
            if (assetType == AssetTypes.Audio) return typeof(AudioData);
            if (assetType == AssetTypes.Script) return null;
            if (assetType == AssetTypes.Video) return typeof(VideoScreenData);
            return null;
        }

        /// <summary>
        /// A null component type counts as satisfied, so kinds without a mapped component pass for
        /// any object. Otherwise the object itself, not its children, must carry that component.
        /// </summary>
        public static bool HasRequiredComponent(GameObject gameObject, AssetTypes assetType)
        {
            Type type = GetApplyComponentType(assetType);
            if(type == null) return true;
            return gameObject.GetComponent(type) != null;
        }

        /// <summary>
        /// Lookup ignores case and accepts an optional leading dot: '.PNG' is lowered to '.png',
        /// the dot is removed, and 'png' returns Image. Null or empty input gives Undefined, as
        /// does any ending not listed, including a lone '.' which becomes the empty string.
        /// </summary>
        public static AssetTypes GetAssetTypeByFileEnding(string fileEnding)
        {
            if(string.IsNullOrEmpty(fileEnding)) return AssetTypes.Undefined;
            fileEnding = fileEnding.ToLower();
            // Only one leading dot is removed, so '..png' stays '.png' and falls to Undefined.
            if (fileEnding[0] == '.') fileEnding = fileEnding.Substring(1, fileEnding.Length - 1);
            switch (fileEnding)
            {
                case "fbx": case "obj": case "ifc":
                    return AssetTypes.Model3d;
                case "jpg": case "jpeg": case "png": case "webp":
                    return AssetTypes.Image;
                case "mp3": case "wav": case "ogg":
                    return AssetTypes.Audio;
                case "asf": case "avi": case "dv": case "m4v": case "mp4": case "mov": case "mpg": case "mpeg": case "ogv": case "vp8": case "webm": case "wmv":
                    return AssetTypes.Video;
                case "pdf": case "ppt": case "pptx":
                    return AssetTypes.ImageSequence;
                case "csv": case "txt": case "odt":
                    return AssetTypes.Text;
                default:
                    return AssetTypes.Undefined;
            }
        }

        /// <summary>
        /// Returns a new array on each call, so callers may change it. Text and Script return null
        /// although csv, txt and odt map to Text in GetAssetTypeByFileEnding, so callers must
        /// handle null. Image includes webp and SkyBox includes hdr.
        /// </summary>
        public static string[] GetFileEndingsByAssetType(AssetTypes assetType)
        {
            switch (assetType)
            {
                case AssetTypes.Audio:
                    return new string[3] { "mp3", "wav", "ogg" };
                case AssetTypes.Video:
                    return new string[12] { "asf", "avi", "dv", "m4v", "mp4", "mov", "mpg", "mpeg", "ogv", "vp8", "webm", "wmv" };
                case AssetTypes.Image:
                    return new string[4] { "jpg", "jpeg", "png", "webp"};
                case AssetTypes.ImageSequence:
                    return new string[3] { "pdf", "ppt", "pptx" };
                case AssetTypes.Model3d:
                    return new string[3] { "fbx", "obj", "ifc" };
                case AssetTypes.SkyBox:
                    return new string[3] { "jpg", "png", "hdr" };
                case AssetTypes.Text:
                case AssetTypes.Script:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Needs a non-null, non-empty ending, which is lowered and has one leading dot stripped as
        /// in GetAssetTypeByFileEnding. ImageSequence shares the image list, so (ImageSequence,
        /// '.PNG') is true while (ImageSequence, 'pdf') is false. Kinds without a list give false.
        /// </summary>
        public static bool IsInternalFileType(AssetTypes assetType, string fileEnding)
        {
            fileEnding = fileEnding.ToLower();
            if (fileEnding[0] == '.') fileEnding = fileEnding.Substring(1, fileEnding.Length - 1);
            switch (assetType)
            {
                case AssetTypes.Audio:
                    return m_InternalAudioFileTypes.Contains(fileEnding);
                case AssetTypes.Video:
                    return m_InternalVideoFileTypes.Contains(fileEnding);
                case AssetTypes.Image:
                case AssetTypes.ImageSequence:
                    return m_InternalImageFileTypes.Contains(fileEnding);
                case AssetTypes.Model3d:
                        return m_InternalModel3DFileTypes.Contains(fileEnding);
                case AssetTypes.SkyBox:
                    return m_InternalSkyboxTypes.Contains(fileEnding);
                case AssetTypes.Text:
                case AssetTypes.Script:
                default:
                    return false;
            }
        }


        /// <summary>
        /// Returns the static arrays themselves, so a caller that writes into one changes what
        /// IsInternalFileType accepts from then on. ImageSequence gets the same array as Image, and
        /// other kinds get null.
        /// </summary>
        public static string[] GetInternalFileTypesByAssetType(AssetTypes assetType)
        {
            switch (assetType)
            {
                case AssetTypes.Audio:
                    return m_InternalAudioFileTypes;
                case AssetTypes.Video:
                    return m_InternalVideoFileTypes;
                case AssetTypes.Image:
                case AssetTypes.ImageSequence:
                    return m_InternalImageFileTypes;
                case AssetTypes.Model3d:
                    return m_InternalModel3DFileTypes;
                case AssetTypes.SkyBox:
                    return m_InternalSkyboxTypes;
                case AssetTypes.Text:
                case AssetTypes.Script:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Bitwise AND of the stored flags with the mask; any nonzero result means at least one
        /// masked flag is present. For example, Script (FixedSlot|DynamicSlot) against Placable
        /// gives 0, so false, while against FixedSlot|DynamicSlot the result is nonzero, so true.
        /// </summary>
        private static bool HasSetting(AssetTypeSettings checkSetting, AssetTypeSettings settings) => (settings & checkSetting) != 0;
    }
}
