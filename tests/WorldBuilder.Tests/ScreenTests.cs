/*
 * Tests for the screen components: the plain screen sizes its mesh from width, height and screen
 * type, the image screen takes its height from a loaded image, the image collection screen steps
 * through frames, and the video screen plays a short clip. Each test builds a screen on an object
 * from the SceneTest helpers and wires BoolSignal or StringSignal instances into its signal
 * connectors. Most tests then check the screen returned by Restore, so the settings and the wiring
 * must carry over to it. Sizes are read from the mesh's fourth vertex through Corner, and textures
 * from the renderer's material. The Engine collection keeps these tests from running in parallel
 * with the others that drive the same engine.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Scripts.Serialization;
using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The screen and image screen, the image collection screen and the video screen.
    /// </summary>
    [Collection("Engine")]
    public class ScreenTests : SceneTest
    {
        #region Methods
        [Fact]
        public void ImageScreenShowsItsImageAtTheImagesAspectAndIsRestored()
        {
            // A fresh image screen with no image chosen has a 1.6 by 0.9 mesh, which is a 16:9
            // shape.
            var screen = NewObject().AddComponent<ImageScreenData>();
            Assert.Equal(new Vector3(1.6f, 0.9f, 0f), Corner(screen));
            // The chosen image isn't loaded yet: a built-in image, read from the Resources folder when the screen asks.
            string name = "ScreenTest_" + Guid.NewGuid().ToString("N");
            // The Resources folder under the test output is created if it is missing. The GUID in
            // the name keeps each run's file separate.
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Resources")).FullName, name + ".png");
            // The picture is 200 by 100 pixels, so once it loads the screen should take a 2:1
            // shape.
            File.WriteAllBytes(file, AssetLoadingTests.TwoColourPng(200, 100, Color.red, Color.red));
            var metaData = new AssetMetaData();
            metaData.ChangeValues(Guid.NewGuid(), AssetTypes.Image, name, "", null);
            // The origin's path is the name the file was written under, without the .png ending.
            metaData.Origin.ChangeValues(AssetSourceTypes.Local, null, null, null, null, name, null);
            // No object and no local path are passed, so the asset can get its texture only
            // through LoadBuiltInAssetProcess.
            var asset = new Asset(null, metaData, null, loadAssetProcess: new LoadBuiltInAssetProcess(metaData));
            // Registering the asset in AssetDatabase is what lets SetImage find it by its id.
            AssetDatabase.Instance.AddAsset(asset);
            try
            {
                screen.SetImage(metaData.Id);
                // Loading is asynchronous. The builder is stepped until the asset reports that it
                // is loaded, and then one more engine step runs before the size is checked.
                Builder.StepUntil(() => asset.IsLoaded);
                Engine.Step();
                // The width stays 1.6 and the height follows the image: 1.6 × 100 / 200 = 0.8.
                Assert.Equal(0.8f, Corner(screen).y, 4);
                // The box collider takes the new mesh size and has a depth of 0.01.
                Assert.Equal(new Vector3(1.6f, 0.8f, 0.01f), screen.GetComponent<BoxCollider>().size);

                var restored = Restore(screen);
                // The restored screen shows the very texture object that the asset holds.
                Assert.Same(asset.GetObject(), restored.GetComponent<MeshRenderer>().material.mainTexture);
                Assert.Equal(0.8f, Corner(restored).y, 4);
            }
            finally
            {
                // The asset and the file are removed even when an assertion fails, so the shared
                // database and folder stay clear for later tests.
                AssetDatabase.Instance.RemoveAsset(asset);
                File.Delete(file);
            }
        }

        /// <summary>
        /// Each case asks for width 2 and height 1 against the default 16:9 content. FixedWidth
        /// keeps 2 and sets the height to 2 × 9/16 = 1.125. FixedHeight keeps 1 and sets the width
        /// to 16/9 ≈ 1.7778. With both sides fixed the mesh stays 2 by 1 and the texture is scaled
        /// sideways instead: 2 ÷ (16/9) = 1.125.
        /// </summary>
        [Theory]
        [InlineData(ScreenData.ScreenTypes.FixedWidth, 2f, 1.125f, 1f)]
        [InlineData(ScreenData.ScreenTypes.FixedHeight, 1.7778f, 1f, 1f)]
        [InlineData(ScreenData.ScreenTypes.FixedWidthAndFixedHeight, 2f, 1f, 1.125f)]
        public void ScreenTypeDecidesWhichSideFollowsTheContentRatio(ScreenData.ScreenTypes type, float width,
            float height, float textureScaleX)
        {
            // A plain ScreenData has no image, so the content ratio used is the default one.
            var screen = NewObject().AddComponent<ScreenData>();
            screen.ChangeScreenType(type);
            screen.ChangeWidth(2f);
            screen.ChangeHeight(1f);

            Assert.Equal(width, Corner(screen).x, 3);
            Assert.Equal(height, Corner(screen).y, 3);
            Assert.Equal(textureScaleX, screen.GetComponent<MeshRenderer>().material.mainTextureScale.x, 3);
        }

        /// <summary>
        /// SolidAndTeleport gets no Rigidbody. Grabbable gets one, which is kinematic when gravity
        /// is off. The frame's MeshCollider is made convex in exactly the cases that get a body.
        /// </summary>
        [Theory]
        [InlineData(ScreenDataTypes.SolidAndTeleport, true, false, false)]
        [InlineData(ScreenDataTypes.Grabbable, true, true, false)]
        [InlineData(ScreenDataTypes.Grabbable, false, true, true)]
        public void GrabbableScreenLoadedFromTheHopperGetsABodyAndConvexColliders(ScreenDataTypes type, bool gravity,
            bool body, bool kinematic)
        {
            var screen = NewObject().AddComponent<ScreenData>();
            screen.ChangeScreenDataType(type);
            screen.SetGravity(gravity);
            // The target has a Frame child, and its MeshCollider gets an empty mesh so that the
            // collider has a mesh to work with.
            var target = NewObject("Screen", "Frame");
            var frame = target.transform.GetChild(0).gameObject.AddComponent<MeshCollider>();
            frame.sharedMesh = new Mesh();

            ScreenData restored = null;
            // Restoring runs inside Playing, and the body and colliders are checked on the result.
            Playing(() => restored = Restore(screen, target));
            var rigidbody = restored.GetComponent<Rigidbody>();
            Assert.Equal(body, rigidbody != null);
            Assert.Equal(kinematic, rigidbody != null && rigidbody.isKinematic);
            Assert.Equal(body, frame.convex);
        }

        /// <summary>
        /// Frame 1 is the square frame, so moving to it changes the screen's height as well as its
        /// texture.
        /// </summary>
        [Fact]
        public void ImageCollectionStepsThroughItsFramesBySignalsAndAutoplay()
        {
            List<TextureFrame> frames = Frames();
            var next = Signal<BoolSignal>();
            var previous = Signal<BoolSignal>();
            var autoPlay = Signal<BoolSignal>();
            var screen = NewObject().AddComponent<ImageCollectionScreenData>();
            screen.NextImageSignalConnector.AddIncoming(next.Id);
            screen.PreviousImageSignalConnector.AddIncoming(previous.Id);
            screen.AutoPlaySignalConnector.AddIncoming(autoPlay.Id);
            // Autoplay starts off, so at first only the signals move the frames. The 2 second
            // interval matters only once the autoplay signal turns autoplay on.
            screen.SetAutoPlay(false);
            screen.ChangeDisplayInterval(2f);
            screen.SetAsset(AddAsset(AssetTypes.ImageSequence, frames));

            var restored = Restore(screen);
            Assert.Same(frames[0].Texture, Shown(restored));
            // The next signal moves to the square frame, and at width 1.6 a square frame gives a
            // height of 1.6.
            next.ChangeValue(true);
            Assert.Same(frames[1].Texture, Shown(restored));
            Assert.Equal(1.6f, Corner(restored).y, 4);
            // Two previous signals from frame 1 end on frame 0. The second one does not wrap to
            // the last frame while autoplay is off.
            previous.ChangeValue(true);
            previous.ChangeValue(true);
            Assert.Same(frames[0].Texture, Shown(restored));

            // After 1 second of the 2 second interval the frame is unchanged. The next 1.5 seconds
            // bring the total to 2.5, which is past the interval, so frame 1 shows.
            autoPlay.ChangeValue(true);
            Engine.Step(1f);
            Assert.Same(frames[0].Texture, Shown(restored));
            Engine.Step(1.5f);
            Assert.Same(frames[1].Texture, Shown(restored));
        }

        /// <summary>
        /// The screen is saved with signal wiring but no asset, and the restored copy still gets
        /// its connector: the autoplay signal turns AutoPlay on.
        /// </summary>
        [Fact]
        public void ImageCollectionSavedWithoutAnAssetRestoresWithItsSignals()
        {
            var autoPlay = Signal<BoolSignal>();
            var screen = NewObject().AddComponent<ImageCollectionScreenData>();
            screen.AutoPlaySignalConnector.AddIncoming(autoPlay.Id);
            screen.SetAutoPlay(false);

            var restored = Restore(screen);

            autoPlay.ChangeValue(true);
            Assert.True(restored.AutoPlay);
        }

        /// <summary>
        /// Three NextImage calls from frame 0 go to 1, then 2, then past the end. The third call
        /// wraps to frame 0 only when autoplay and looping are both on; otherwise the screen stays
        /// on frame 2.
        /// </summary>
        [Theory]
        [InlineData(true, true, 0)]
        [InlineData(false, true, 2)]
        [InlineData(true, false, 2)]
        public void NextImageWrapsAroundOnlyWhenAutoplayingAndLooping(bool autoPlay, bool looping, int last)
        {
            List<TextureFrame> frames = Frames();
            var screen = NewObject().AddComponent<ImageCollectionScreenData>();
            screen.SetAutoPlay(autoPlay);
            screen.ChangeIsLooping(looping);
            screen.SetAsset(AddAsset(AssetTypes.ImageSequence, frames));

            for (int i = 0; i < 3; i++)
                screen.NextImage();
            Assert.Same(frames[last].Texture, Shown(screen));
        }

        /// <summary>
        /// The clip is 10 frames at 10 per second, so it lasts one second and 0.5 seconds is its
        /// midpoint.
        /// </summary>
        [Theory]
        [InlineData(0f)]
        [InlineData(90f)] // the bar lies along the turned screen
        public void VideoScreenPlaysItsAssetThroughSignalsAndItsIndicatorFollowsTheFrame(float turn)
        {
            var play = Signal<BoolSignal>();
            var pause = Signal<BoolSignal>();
            var stop = Signal<BoolSignal>();
            var isPlaying = Signal<BoolSignal>();
            var screen = NewVideoObject().AddComponent<VideoScreenData>();
            screen.PlaySignalConnector.AddIncoming(play.Id);
            screen.PauseSignalConnector.AddIncoming(pause.Id);
            screen.StopSignalConnector.AddIncoming(stop.Id);
            screen.IsPlayingSignalConnector.AddOutgoing(isPlaying.Id);
            // VideoPath is 32 by 16, so at width 1.6 the screen's height becomes 1.6 × 16 / 32 =
            // 0.8.
            screen.SetAsset(AddAsset(AssetTypes.Video, VideoPath));

            GameObject target = NewVideoObject();
            // The target is turned, and the indicator is read in the target's own axes through
            // InverseTransformPoint, so the result must not depend on the turn.
            target.transform.rotation = Quaternion.Euler(0f, turn, 0f);
            var restored = Restore(screen, target);
            Assert.Equal(0.8f, restored.Height, 4);
            var indicator = Part<Transform>(restored, "TimeIndicator");
            play.ChangeValue(true);
            // Half a second after the play signal, the outgoing isPlaying signal is true.
            Engine.Step(0.5f);
            Assert.True(isPlaying.Value);
            // A zero-length step runs one more update without moving time forward, and only then
            // is the indicator read.
            Engine.Step(0f);
            // Halfway through the clip the indicator sits halfway along the 1.6 width: 0.5 × 1.6 =
            // 0.8.
            Assert.Equal(0.8f, target.transform.InverseTransformPoint(indicator.position).x, 4);

            pause.ChangeValue(true);
            Engine.Step();
            Assert.False(isPlaying.Value);
            // Pausing leaves the indicator where it was.
            Assert.Equal(0.8f, target.transform.InverseTransformPoint(indicator.position).x, 4);
            stop.ChangeValue(true);
            // Unlike pause, stop moves the indicator away from the halfway point, and this happens
            // without an engine step.
            Assert.Equal(0.016f, target.transform.InverseTransformPoint(indicator.position).x, 4);
        }

        /// <summary>
        /// With play on start, the one-second clip begins by itself. The two steps of 0.6 seconds
        /// make 1.2 seconds, which is past its end. A non-looping player then reports false through
        /// IsPlaying and through its outgoing signal, while a looping player is still playing.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void VideoEndStopsThePlayerUnlessItLoops(bool looping)
        {
            var isPlaying = Signal<BoolSignal>();
            var screen = NewVideoObject().AddComponent<VideoScreenData>();
            screen.IsPlayingSignalConnector.AddOutgoing(isPlaying.Id);
            screen.ChangeIsLooping(looping);
            screen.ChangePlayOnStart(true);
            screen.SetAsset(AddAsset(AssetTypes.Video, VideoPath));

            Engine.Step(0.6f);
            Assert.True(isPlaying.Value);
            Engine.Step(0.6f);
            Engine.Step(0f);
            Assert.Equal(looping, screen.IsPlaying);
            Assert.Equal(looping, isPlaying.Value);
        }

        [Fact]
        public void SetUrlSignalReachesThePlayerOnlyInUrlModeAndPlayStopFollowsItsSignal()
        {
            var url = Signal<StringSignal>();
            var playStop = Signal<BoolSignal>();
            var screen = NewVideoObject().AddComponent<VideoScreenData>();
            screen.SetUrlSignalConnector.AddIncoming(url.Id);
            screen.PlayStopSignalConnector.AddIncoming(playStop.Id);

            var restored = Restore(screen, NewVideoObject());
            // In the default source mode the URL signal is ignored, so VideoUrl stays null.
            url.ChangeValue(VideoPath);
            Assert.Null(restored.VideoUrl);
            restored.ChangeVideoSource(VideoScreenData.VideoScreenTypes.Url);
            url.ChangeValue(VideoPath);
            // Once the source mode is Url, the same signal value is stored in the string form that
            // Uri gives for the file path.
            Assert.Equal(new Uri(VideoPath).ToString(), restored.VideoUrl);
            Engine.Step();
            // After one step, the clip's 2:1 shape sets the height to 0.8.
            Assert.Equal(0.8f, restored.Height, 4);

            // A PlayStop value of true plays and false stops, and each takes effect at once
            // without a step.
            playStop.ChangeValue(true);
            Assert.True(restored.IsPlaying);
            playStop.ChangeValue(false);
            Assert.False(restored.IsPlaying);
        }

        /// <summary>
        /// The object is built from the names VideoScreen, Timeline and TimeIndicator. The video
        /// test finds the TimeIndicator part by that name.
        /// </summary>
        private GameObject NewVideoObject()
        {
            return NewObject("VideoScreen", "Timeline", "TimeIndicator");
        }

        /// <summary>
        /// Three frames, the middle one square.
        /// </summary>
        private static List<TextureFrame> Frames()
        {
            return new List<TextureFrame>
            {
                new TextureFrame { Texture = new Texture2D(160, 90) },
                new TextureFrame { Texture = new Texture2D(100, 100) },
                new TextureFrame { Texture = new Texture2D(160, 90) }
            };
        }

        private static Texture Shown(ScreenData screen)
        {
            return screen.GetComponent<MeshRenderer>().material.mainTexture;
        }

        /// <summary>
        /// The screen mesh's top right corner (width, height).
        /// </summary>
        private static Vector3 Corner(ScreenData screen)
        {
            // The code relies on vertex 3 being the top right corner, so x is the width and y is
            // the height.
            return screen.GetComponent<MeshFilter>().sharedMesh.vertices[3];
        }
        #endregion

        #region Fields
        /// <summary>
        /// A 32x16 video of 10 frames at 10 frames per second.
        /// </summary>
        private static readonly string VideoPath = Path.Combine(AppContext.BaseDirectory, "Data", "Tiny.mp4");
        #endregion
    }
}
