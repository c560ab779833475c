/*
 * Shows the textures of one collection asset on a screen mesh, one frame at a time, stepping
 * through them on a timer or on boolean signals. After deserialization the stored guid string is
 * resolved to a list of TextureFrame objects. SetImages then shows the start frame and schedules a
 * one-time resize that waits until that frame's texture has a size. Update calls NextImage
 * whenever autoplay is on and the scheduled time has passed. Three signal connectors drive
 * autoplay, next and previous, and each reacts only when its new value is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using WorldBuilder.AssetManagment;
using WorldBuilder.Signals;

namespace WorldBuilder.Core.Components
{
    public class ImageCollectionScreenData : ScreenData
    {
        [JsonIgnore] public bool IsLooping => m_IsLooping;
        /// <summary>
        /// NextImage reads this only while autoplay is on; wrapping to the first frame needs both
        /// autoplay and looping.
        /// </summary>
        [JsonProperty("IsLooping")] private bool m_IsLooping = true;

        [JsonIgnore] public float DisplayInterval => m_DisplayInterval;
        /// <summary>
        /// Seconds between automatic advances; SetImages and SetAutoPlay also use it to push back
        /// the next advance.
        /// </summary>
        [JsonProperty("DisplayInterval")] private float m_DisplayInterval = 3;

        // AssetGuAsString, because we need a string representation for the serialization of the objects. We then later get the correct asset guid calling the GetAssetReferences function and the deserialization logic is handled by the blueprint.
        [JsonProperty("AssetGuidAsString")] private string m_AssetGuidAsString;

        // AssetGuid to easier get the correct asset guid. Since our json settings do not serialize this property, this value is not persisted. This is relevant to make the equal operator work.
        [JsonIgnore] private Guid m_AssetGuid;
        [JsonIgnore] public Guid AssetGuid => m_AssetGuid;

        /// <summary>
        /// Stays null until SetImages receives a non-null list; Update does nothing while this is
        /// null or empty.
        /// </summary>
        [JsonIgnore] private List<TextureFrame> m_TextureFrames;
        [JsonIgnore] private int m_Index;

        [JsonProperty("AutoPlay")] private bool m_AutoPlay = true;
        [JsonIgnore] public bool AutoPlay => m_AutoPlay;

        [JsonProperty("AutoPlaySignalConnector")] private SignalConnector m_AutoPlaySignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore] public SignalConnector AutoPlaySignalConnector => m_AutoPlaySignalConnector;

        [JsonProperty("NextImageSignalConnector")] private SignalConnector m_NextImageSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore] public SignalConnector NextImageSignalConnector => m_NextImageSignalConnector;

        [JsonProperty("PreviousImageSignalConnector")] private SignalConnector m_PreviousImageSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore] public SignalConnector PreviousImageSignalConnector => m_PreviousImageSignalConnector;

        [JsonIgnore] private Coroutine m_InitialAdjustScreenCoroutine = null;

        /// <summary>
        /// Time.time at which autoplay advances next.
        /// </summary>
        [JsonIgnore] private float m_NextUpdate = 0;

        void Update() 
        {
            if (m_TextureFrames == null || m_TextureFrames.Count == 0)
                return;

            if (m_AutoPlay && m_NextUpdate <= Time.time)
            {
                // The next deadline is measured from the frame that fired. With an interval of 3,
                // a deadline of 13 reached at 13.02 sets the next one to 16.02.
                m_NextUpdate = Time.time + m_DisplayInterval;
                NextImage();
            }
        }

        public void SetAsset(Guid guid)
        {
            m_AssetGuid = guid;
            // ChangeImageCollectionAsset also writes the guid and its string, always starting at
            // frame 0.
            ChangeImageCollectionAsset(m_AssetGuid, 0);
        }

        public override void AfterDeserialization()
        {
            base.AfterDeserialization();

            // Retrieving the TextureFrames just has the benefit of being a ShallowAsset
            var textureFrames = string.IsNullOrEmpty(m_AssetGuidAsString) ? null : GetObjectFromAssetGuid<List<TextureFrame>>(m_AssetGuidAsString);
            // SetImages returns early on a null list, so an empty or unresolvable guid leaves the
            // current frames as they are.
            SetImages(textureFrames, 0);

            // A screen saved before any asset was assigned keeps the empty guid.
            Guid.TryParse(m_AssetGuidAsString, out m_AssetGuid);

            // Removing before adding keeps a repeated AfterDeserialization from registering the
            // handler twice; removing a handler that was never added has no effect.
            m_AutoPlaySignalConnector.IncomingBoolActions -= SetAutoPlay;
            m_AutoPlaySignalConnector.IncomingBoolActions += SetAutoPlay;
            m_AutoPlaySignalConnector.Setup();

            m_NextImageSignalConnector.IncomingBoolActions -= NextImage;
            m_NextImageSignalConnector.IncomingBoolActions += NextImage;
            m_NextImageSignalConnector.Setup();

            m_PreviousImageSignalConnector.IncomingBoolActions -= PreviousImage;
            m_PreviousImageSignalConnector.IncomingBoolActions += PreviousImage;
            m_PreviousImageSignalConnector.Setup();
        }

        /// <summary>
        /// Return the guids of your assets that area referenced by this component.
        /// Otherwise, those assets can not be loaded automatically.
        /// Unfortunately, this cannot be done programmatically, since we cannot make safe assumptions on reflection with such custom
        /// blueprint components.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetAssetReferences()
        {
            List<string> assetReferences = new List<string>();
            // Always exactly one entry: the stored guid string as it is.
            assetReferences.Add(m_AssetGuidAsString);
            return assetReferences;
        }

        public void ChangeImageCollectionAsset(Guid assetGuid, int startIndex)
        {
            var textureFrames = GetObjectFromAssetGuid<List<TextureFrame>>(assetGuid);
            // The guid fields below are updated even when the lookup returns null and SetImages
            // keeps the old frames.
            SetImages(textureFrames, startIndex);
            m_AssetGuid = assetGuid;
            m_AssetGuidAsString = assetGuid.ToString();
        }

        public void SetImages(List<TextureFrame> textureFrames, int startIndex)
        {
            if (textureFrames == null)
                return;

            m_TextureFrames = textureFrames;
            m_Index = startIndex;

            // The list and index are stored before this check. With 5 frames, a startIndex of 4
            // passes (5 < 5 is false), but a startIndex of 5 returns without changing the texture.
            if (m_TextureFrames.Count < startIndex + 1)
                return;

            if (m_TextureFrames[startIndex] == null)
                return;

            m_MeshRenderer.material.mainTexture = m_TextureFrames[m_Index].Texture;
            m_MeshRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

            // A new resize waits only if none is pending; a pending wait reads whatever m_Index
            // holds when it checks.
            if (m_InitialAdjustScreenCoroutine == null)
                m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());

            // Restarting the timer gives the first frame of a new set its full interval.
            m_NextUpdate = Time.time + m_DisplayInterval;
        }

        public void NextImage()
        {
            // With 4 frames at index 3, autoplay plus looping wraps to 0. Otherwise the index
            // stays at 3 and UpdateImage is skipped. With autoplay off, looping is ignored and the
            // index stops at the last frame.
            if (m_AutoPlay && IsLooping)
                m_Index = (m_Index + 1) % m_TextureFrames.Count;
            else if (m_Index < m_TextureFrames.Count - 1)
                m_Index++;
            else
                return;


            UpdateImage();
        }

        public void PreviousImage()
        {
            // Never wraps; stepping back stops at the first frame.
            if (m_Index <= 0)
                return;

            m_Index--;

            UpdateImage();
        }

        public void ChangeIsLooping(bool isLooping)
        {
            m_IsLooping = isLooping;
        }

        public void ChangeDisplayInterval(float displayInterval)
        {
            m_DisplayInterval = displayInterval;
        }

        public void SetAutoPlay(bool autoPlay)
        {
            m_AutoPlay = autoPlay;
            // The first automatic advance comes a full interval after this call.
            m_NextUpdate = Time.time + m_DisplayInterval;
        }

        #region Private functions
        private IEnumerator InitialAdjustScreenCoroutine()
        {
            // WaitUntil checks once per frame until the current frame's texture has a nonzero
            // width and height, then sets the ratio and resizes once.
            yield return new WaitUntil(() => m_TextureFrames[m_Index].Texture.width != 0 && m_TextureFrames[m_Index].Texture.height != 0);
            UpdateContentRatio();
            AdjustSize();

            m_InitialAdjustScreenCoroutine = null;
        }

        private void UpdateContentRatio()
        {
            var texture = m_TextureFrames[m_Index].Texture;
            if (texture.width == 0 || texture.height == 0) return;

            // A 1920×1080 texture gives 1.777…; a texture with zero width or height keeps the
            // previous ratio.
            m_ContentRatio = (float)texture.width / (float)texture.height;
        }

        private void UpdateImage()
        {
            if (m_TextureFrames != null && m_Index >= 0 && m_Index < m_TextureFrames.Count)
            {
                var textureFrame = m_TextureFrames[m_Index];

                if (textureFrame == null)
                    return;

                var oldRatio = m_ContentRatio;

                UpdateContentRatio();

                // Resizing happens only when the ratio changes, so stepping between two 4:3 frames
                // leaves the screen size alone.
                if (oldRatio != m_ContentRatio)
                {
                    AdjustSize();
                }

                m_MeshRenderer.material.mainTexture = textureFrame.Texture;
                m_MeshRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
            }
        }

        /// <summary>
        /// A signal acts only when its new value is true; a false value is ignored.
        /// </summary>
        private void PreviousImage(bool oldValue, bool newValue)
        {
            if (newValue)
                PreviousImage();
        }

        private void NextImage(bool oldValue, bool newValue) 
        {
            if (newValue)
                NextImage();
        }

        private void SetAutoPlay(bool oldValue, bool newValue)
        {
            // A false signal never turns autoplay off.
            if (newValue)
                SetAutoPlay(true);
        }
        #endregion Private functions
    }
}
