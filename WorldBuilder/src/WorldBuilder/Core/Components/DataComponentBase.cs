using System;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.Misc;
using WorldBuilder.Plugins.Serialization;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Provides base functionality for data components on blueprints.
    /// </summary>
    [GenerateRuntimeBindings]
    public abstract class DataComponentBase : MonoBehaviour
    {
        /// <summary>
        /// Layer indices must stay in Unity's 0–31 range and must not collide with each other.
        /// </summary>
        public const int DEFAULT_LAYER = 0;

        public const int TELEPORT_LAYER = 31;
        public const int INTERACTABLE_LAYER = 28;

        public const int INTERACTION_DEFAULT_LAYER = 29; // Ray layer after INTERACTABLE_LAYER

        public const int PLAYER_LAYER = 30;

        public const int HAND_LAYER = 27;

        public const int GIZMO_LAYER = 10;

        /// <summary>
        /// Layers by role, cast to int for GameObject.layer; Panel (a free layer) holds button parts.
        /// </summary>
        public enum LayerCategory
        {
            Default = DEFAULT_LAYER,
            Panel = 25
        }

        /// <summary>
        /// This flag is static and shared by every component. It must be set before
        /// deserialization, because GetObjectFromAssetGuid branches on it.
        /// </summary>
        private static bool s_LoadShallowAssets;

        /// <summary>
        /// It must be assigned with SetShallowAssets whenever the shallow flag is on; otherwise
        /// lookups throw on the null dictionary.
        /// </summary>
        private static Dictionary<string, ShallowAsset> s_ShallowAssets;

        /// <summary>
        /// Gets a list of asset references which are guids as strings. The will be extracted automatically.
        /// Thus, it is import to implement the class and include all guids which are of type Guid or string and can 
        /// be parsed as Guids.
        /// </summary>
        /// <returns>List of asset references as strings.</returns>
        public abstract List<string> GetAssetReferences();

        /// <summary>
        /// Is called after everything was deserialized, so you are free to query any component of other blueprints and 
        /// asset GUIDs for assets.
        /// </summary>
        public abstract void AfterDeserialization();

        /// <summary>
        /// Describes whether or not to load shallow assets. Shallow assets have all the information of real
        /// assets but not the underlying data. E.g. a shallow image asset will have the size of the image
        /// but no image data.
        /// This is helpful to provide an asset selector UI that shows all relevant information but does not
        /// load the full assets into memory
        /// </summary>
        /// <param name="loadShallowAssets">True if shallow assets should be load on deserialization</param>
        public static void SetLoadShallowAssets(bool loadShallowAssets)
        {
            s_LoadShallowAssets = loadShallowAssets;
        }

        /// <summary>
        /// Describes whether or not to load shallow assets. Shallow assets have all the information of real
        /// assets but not the underlying data. E.g. a shallow image asset will have the size of the image
        /// but no image data.
        /// This is helpful to provide an asset selector UI that shows all relevant information but does not
        /// load the full assets into memory
        /// </summary>
        /// <returns>True if shallow assets should be load on deserialization</returns>
        public static bool LoadShallowAssets => s_LoadShallowAssets;

        /// <summary>
        /// Sets shallow assets to fetch data from. This should be set whenever we are trying to load shallow assets.
        /// </summary>
        /// <param name="shallowAssets">Shallow assets to load data from</param>
        public static void SetShallowAssets(Dictionary<string, ShallowAsset> shallowAssets)
        {
            s_ShallowAssets = shallowAssets;
        }

        #region Getters / Setters

        /// <summary>
        /// Helper function to get a existing component from the unit or adds it if not present
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T AddOrGetComponent<T>() where T : Component
        {
            // Reuses an existing component, so repeated calls (Awake and AfterDeserialization)
            // never add duplicates.
            if (gameObject.TryGetComponent<T>(out T value)) return value; // return existing if present

            return gameObject.AddComponent<T>(); // else add comp and return
        }

        /// <summary>
        /// Gets an asset object from an asset guid provided as a string.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="assetGuid">The asset guid as a string.</param>
        /// <returns>The loaded object if it exists, null otherwise.</returns>
        protected T GetObjectFromAssetGuid<T>(string assetGuid) where T : class
        {
            if (s_LoadShallowAssets)
            {
                // A GUID missing from the shallow set yields null, not an exception.
                if (!s_ShallowAssets.ContainsKey(assetGuid))
                    return null;

                // A type mismatch gives null through the "as" cast rather than throwing.
                return s_ShallowAssets[assetGuid].Object as T;
            }
            else
                return GetObjectFromAssetGuid<T>(new Guid(assetGuid));
        }

        /// <summary>
        /// Gets an asset object from an asset guid provided as a GUID.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="assetGuid">The asset GUID.</param>
        /// <returns>The loaded object if it exists, null otherwise.</returns>
        protected T GetObjectFromAssetGuid<T>(Guid assetGuid) where T : class
        {
            if (s_LoadShallowAssets)
            {
                // The shallow lookup uses the GUID's default "D" string form, so dictionary keys
                // must use that same format.
                return GetObjectFromAssetGuid<T>(assetGuid.ToString());
            }
            else
            {
                // An unknown GUID gives a null asset, and the null-conditional call turns that
                // into a null result.
                return AssetDatabase.Instance.Search(assetGuid)?.GetObject() as T;
            }
        }
        #endregion Getters / Setters

        #region Inspector
        public virtual void OnInspectorClosed()
        {
        }

        public virtual void OnInspectorOpened()
        {
        }
        #endregion Inspector
    }
}
