/*
 * Drives ButtonData and XRPushButton through scenarios and checks what they show and signal. Each
 * ButtonData test builds a button with SceneTest helpers and often passes it through Restore. It
 * then reads child parts by name with Part, pushes the button with InvokeTestPush or a fingertip
 * collider, and reads the BoolSignal wired to its clicked connector. Signal pulses and physics
 * only advance on Engine.Step, so the order of pushes, steps and asserts is itself what is
 * checked. The push-button tests share NewPushButton and MoveHand, which move a test hover
 * interactor along the button's up axis one frame at a time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using TMPro;

using UnityEngine;
using UnityEngine.XR.Content.Interaction;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The button (ButtonData with ButtonPhysics) and the XR push button.
    /// </summary>
    [Collection("Engine")]
    public class ButtonTests : SceneTest
    {
        #region Methods
        /// <summary>
        /// Sets text, a left icon, an image and a click sound, and wires the clicked signal. The
        /// copy returned by Restore must show all of them and pulse the signal for exactly one
        /// frame on a push.
        /// </summary>
        [Fact]
        public void ButtonShowsItsPartsPulsesItsSignalAndIsRestored()
        {
            var texture = new Texture2D(20, 10);
            var clicked = Signal<BoolSignal>();
            var button = NewObject().AddComponent<ButtonData>();
            button.SetText("Go");
            button.ChangeIconPlacement(ButtonData.IconPlacement.Left);
            button.SetImage(AddAsset(AssetTypes.Image, texture));
            button.SetClickedSound(AddAsset(AssetTypes.Audio, AudioClip.Create("click", 4410, 1, 44100, false)));
            button.ClickedSignalConnector.AddOutgoing(clicked.Id);

            var restored = Restore(button);
            var text = restored.GetComponentInChildren<TextMeshPro>();
            Assert.Equal("Go", text.text);
            // With the icon placed on the left, the text is expected at x 0.25 while y stays 0.
            Assert.Equal(new Vector2(0.25f, 0f), text.rectTransform.anchoredPosition);
            // Assert.Same requires the icon sprite to wrap the very Texture2D that was added as an
            // asset.
            Assert.Same(texture, Part<SpriteRenderer>(restored, "Icon").sprite.texture);

            // The push sets the signal true and starts the click sound at once; one Engine.Step
            // later the signal is back to false.
            restored.InvokeTestPush(true);
            Assert.True(clicked.Value);
            Assert.True(restored.GetComponent<AudioSource>().isPlaying);
            Engine.Step();
            Assert.False(clicked.Value);
        }

        /// <summary>
        /// Each row gives the clicked value after a push, after one more frame, after the release
        /// and after a second push. Click pulses true for one frame. Toggle turns true, stays true
        /// through the frame and the release, and the second push flips it to false. Hold is still
        /// false on the push, becomes true only after a frame, goes false on release, and the
        /// second push gives false again before any frame runs.
        /// </summary>
        [Theory]
        [InlineData(ButtonPhysics.PushMode.Click, true, false, false, true)]
        [InlineData(ButtonPhysics.PushMode.Toggle, true, true, true, false)]
        [InlineData(ButtonPhysics.PushMode.Hold, false, true, false, false)]
        public void PushModeDecidesHowTheClickedSignalFollowsThePush(ButtonPhysics.PushMode mode, bool down,
            bool nextFrame, bool up, bool secondDown)
        {
            var clicked = Signal<BoolSignal>();
            var button = NewObject().AddComponent<ButtonData>();
            button.ClickedSignalConnector.AddOutgoing(clicked.Id);
            button.ChangePushMode(mode);

            button.InvokeTestPush(true);
            Assert.Equal(down, clicked.Value);
            Engine.Step();
            Assert.Equal(nextFrame, clicked.Value);
            button.InvokeTestPush(false);
            Assert.Equal(up, clicked.Value);
            button.InvokeTestPush(true);
            Assert.Equal(secondDown, clicked.Value);
        }

        /// <summary>
        /// Sets a blue deactivated colour on an inactive button. The restored copy must draw its
        /// bottom sprite in blue, switch to the normal colour when activated, and release the blue
        /// sprite and texture.
        /// </summary>
        [Fact]
        public void DeactivatedButtonShowsItsDeactivatedColourUntilActivatedAgain()
        {
            var blue = new Color(0f, 0f, 1f, 1f);
            var button = NewObject().AddComponent<ButtonData>();
            button.ChangeDeactivatedColor(blue);
            button.ChangeIsActive(false);

            var restored = Restore(button);
            // Pixel reads the first pixel of the sprite's texture, so the check compares the
            // generated texture's colour, not the renderer's colour property.
            Assert.Equal(blue, Pixel(Part<SpriteRenderer>(restored, "BottomRenderer")));
            Sprite deactivated = Part<SpriteRenderer>(restored, "BottomRenderer").sprite;
            Texture2D deactivatedTexture = deactivated.texture;
            restored.ChangeIsActive(true);
            Assert.Equal(restored.NormalColor, Pixel(Part<SpriteRenderer>(restored, "BottomRenderer")));
            // The old sprite and texture are held in locals. After one frame, Unity's overloaded
            // == makes them equal null, which happens once they have been destroyed.
            Engine.Step();
            Assert.True(deactivated == null && deactivatedTexture == null); // the earlier colour's are released
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FingertipPushClicksOnceUnlessTheButtonIsDeactivated(bool isActive)
        {
            var clicked = Signal<BoolSignal>();
            var button = NewObject().AddComponent<ButtonData>();
            // The finger is placed relative to the button, so only z changes from step to step.
            button.transform.position = new Vector3(0f, 20f, 0f);
            button.ClickedSignalConnector.AddOutgoing(clicked.Id);
            button.ChangeIsActive(isActive);
            var finger = NewObject("Fingertip");
            // A tiny box with a kinematic Rigidbody supplies the rigidbody the physics engine
            // needs to report trigger contacts with the button.
            finger.AddComponent<BoxCollider>().size = 0.01f * Vector3.one;
            finger.AddComponent<Rigidbody>().isKinematic = true;

            // In front of the 0.05 deep face, on it, at the bottom (twice), then out of the trigger.
            var pulses = new List<bool>();
            // Trace for an active button: the frames in front of the face and on it give false,
            // and the first frame at the bottom gives true. Staying there gives false again
            // because the click is a one-frame pulse, and leaving gives false. A deactivated
            // button gives false on every frame.
            foreach (float z in new[] { -0.03f, 0.01f, 0.048f, 0.048f, -0.1f })
            {
                finger.transform.position = button.transform.position + new Vector3(0f, 0f, z);
                Engine.Step();
                pulses.Add(clicked.Value);
            }
            Assert.Equal(new[] { false, false, isActive, false, false }, pulses);
            // The colour is checked after the finger has left: an active button is expected to
            // keep the clicked colour, an inactive one the deactivated colour.
            Assert.Equal(isActive ? button.ClickedColor : button.DeactivatedColor,
                Pixel(Part<SpriteRenderer>(button, "BottomRenderer")));
        }

        /// <summary>
        /// Center places the text at the origin and disables its MeshRenderer; Top moves the text
        /// down to y -0.25 and keeps it shown.
        /// </summary>
        [Theory]
        [InlineData(ButtonData.IconPlacement.Center, 0f, 0f, false)]
        [InlineData(ButtonData.IconPlacement.Top, 0f, -0.25f, true)]
        public void IconPlacementMovesOrHidesTheText(ButtonData.IconPlacement placement, float x, float y,
            bool textShown)
        {
            var button = NewObject().AddComponent<ButtonData>();
            button.SetText("Go");
            button.SetImage(AddAsset(AssetTypes.Image, new Texture2D(20, 10)));
            button.ChangeIconPlacement(placement);

            var text = button.GetComponentInChildren<TextMeshPro>();
            Assert.Equal(new Vector2(x, y), text.rectTransform.anchoredPosition);
            Assert.Equal(textShown, text.GetComponent<MeshRenderer>().enabled);
        }

        [Fact]
        public void ImageMayBeATextureFrameAndAMissingImageRemovesTheIcon()
        {
            var texture = new Texture2D(8, 8);
            var button = NewObject().AddComponent<ButtonData>();
            // An ImageSequence asset is accepted as a TextureFrame, and its Texture becomes the
            // icon sprite's texture.
            button.SetImage(AddAsset(AssetTypes.ImageSequence, new TextureFrame { Texture = texture }));
            Assert.Same(texture, Part<SpriteRenderer>(button, "Icon").sprite.texture);

            // A fresh Guid was never added as an asset. The button is expected to clear its image
            // guid, drop the sprite and disable the icon renderer.
            button.SetImage(Guid.NewGuid());
            Assert.Null(button.ImageAssetGuid);
            Assert.Null(Part<SpriteRenderer>(button, "Icon").sprite);
            Assert.False(Part<SpriteRenderer>(button, "Icon").enabled);
        }

        [Fact]
        public void DimensionsScaleTheButtonAndCounterScaleTheIconButNeverToZero()
        {
            var button = NewObject().AddComponent<ButtonData>();
            // Trace: the first change scales the Button part to (2, 0.5, 0.1) and the icon by the
            // reciprocal in x and y, 1/2 = 0.5 and 1/0.5 = 2, with z left at 1. The second change
            // has x = 0, and both scales are expected unchanged, so a zero dimension is not
            // applied.
            button.ChangeButtonDimensions(button.ButtonDimensions, new Vector3(2f, 0.5f, 0.1f));
            button.ChangeButtonDimensions(button.ButtonDimensions, new Vector3(0f, 1f, 1f));

            Assert.Equal(new Vector3(2f, 0.5f, 0.1f), Part<Transform>(button, "Button").localScale);
            Assert.Equal(new Vector3(0.5f, 2f, 1f), Part<Transform>(button, "Icon").localScale);
        }

        /// <summary>
        /// In mesh mode with top and bottom models, the restored button must give the top model a
        /// convex trigger MeshCollider, show ModelBottom and hide BaseForeground.
        /// </summary>
        [Fact]
        public void MeshModeUsesTheTopAndBottomModelsAndRejectsAModelOfTwoMeshes()
        {
            var button = NewObject().AddComponent<ButtonData>();
            button.ChangeButtonMode(ButtonData.ButtonMode.MeshMode);
            button.SetModelTop(AddAsset(AssetTypes.Model3d, Cube()));
            button.SetModelBottom(AddAsset(AssetTypes.Model3d, Cube()));

            var restored = Restore(button);
            var topCollider = Part<MeshCollider>(restored, "ModelTop");
            Assert.True(topCollider.isTrigger && topCollider.convex);
            Assert.True(Part<Transform>(restored, "ModelBottom").gameObject.activeSelf);
            Assert.False(Part<Transform>(restored, "BaseForeground").gameObject.activeSelf);

            // A cube with a child cube holds two meshes. Setting it as the top model is expected
            // to leave ModelTopAssetGuid null and to hide ModelBottom as well.
            var twoMeshes = Cube();
            Cube().transform.SetParent(twoMeshes.transform);
            restored.SetModelTop(AddAsset(AssetTypes.Model3d, twoMeshes));
            Assert.Null(restored.ModelTopAssetGuid);
            Assert.False(Part<Transform>(restored, "ModelBottom").gameObject.activeSelf);
        }

        /// <summary>
        /// The hand starts 0.05 above the button. Moving to -0.05 gives value 0.4 without a press.
        /// Moving to -0.2 fires one press, sets value 1 and holds the cap at -0.11. Moving back
        /// above fires one release and returns the cap to 0.
        /// </summary>
        [Fact]
        public void PushButtonPressesPastItsPressDistanceAndReleasesWhenTheHandLeaves()
        {
            (XRPushButton push, Hand hand) = NewPushButton(false);
            int presses = 0, releases = 0;
            push.onPress.AddListener(() => presses++);
            push.onRelease.AddListener(() => releases++);

            MoveHand(push, hand, -0.05f);
            Assert.Equal(0.4f, push.value, 4);
            Assert.Equal(0, presses);
            MoveHand(push, hand, -0.2f);
            Assert.Equal((1, 0), (presses, releases));
            Assert.Equal(1f, push.value, 4);
            Assert.Equal(-0.11f, push.button.localPosition.y, 4);
            MoveHand(push, hand, 0.05f);
            Assert.Equal((1, 1), (presses, releases));
            Assert.Equal(0f, push.button.localPosition.y);
        }

        /// <summary>
        /// A full press and release sets toggleValue true and leaves the cap at -0.1 instead of 0;
        /// the next full press sets it back to false.
        /// </summary>
        [Fact]
        public void TogglePushButtonFlipsOnEachFullPress()
        {
            (XRPushButton push, Hand hand) = NewPushButton(true);

            MoveHand(push, hand, -0.2f);
            MoveHand(push, hand, 0.05f);
            Assert.True(push.toggleValue);
            Assert.Equal(-0.1f, push.button.localPosition.y, 4);
            MoveHand(push, hand, -0.2f);
            Assert.False(push.toggleValue);
        }

        /// <summary>
        /// A ray interactor's hover is expected to raise no hoverEntered event. The hand then
        /// leaves and re-enters from 0.05 below, and pushing further down from there must not
        /// press.
        /// </summary>
        [Fact]
        public void NeitherARayNorAHandComingFromBelowPressesThePushButton()
        {
            (XRPushButton push, Hand hand) = NewPushButton(false);
            int presses = 0, hovers = 0;
            push.onPress.AddListener(() => presses++);
            push.hoverEntered.AddListener(_ => hovers++);
            push.HoverEnter(NewObject("Ray").AddComponent<XRRayInteractor>());
            Assert.Equal(0, hovers);

            push.HoverExit(hand);
            hand.Attach.position = push.transform.position + new Vector3(0f, -0.05f, 0f);
            push.HoverEnter(hand);
            MoveHand(push, hand, -0.05f);
            MoveHand(push, hand, -0.2f);
            Assert.Equal(0, presses);
        }

        /// <summary>
        /// Builds a button at (1, 1, 1) with a child Cap as its moving part, sets the toggle field
        /// and runs one frame. It then places a hand 0.05 above, hovers it and runs another frame
        /// before returning.
        /// </summary>
        private (XRPushButton, Hand) NewPushButton(bool toggle)
        {
            var go = NewObject("PushButton");
            go.transform.position = new Vector3(1f, 1f, 1f);
            var cap = new GameObject("Cap");
            cap.transform.SetParent(go.transform, false);
            var push = go.AddComponent<XRPushButton>();
            push.button = cap.transform;
            // The toggle flag is serialized scene data (no setter), as a prefab would give it.
            typeof(XRPushButton).GetField("m_ToggleButton", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(push, toggle);
            Engine.Step();
            var hand = new Hand { Attach = NewObject("Hand").transform };
            hand.Attach.position = go.transform.position + new Vector3(0f, 0.05f, 0f);
            push.HoverEnter(hand);
            Engine.Step();
            return (push, hand);
        }

        /// <summary>
        /// Places the hand at the given height above (positive) or below (negative) the button's
        /// origin and runs one frame so the button sees the new position.
        /// </summary>
        private static void MoveHand(XRPushButton push, Hand hand, float height)
        {
            hand.Attach.position = push.transform.position + new Vector3(0f, height, 0f);
            Engine.Step();
        }

        /// <summary>
        /// Only the first pixel of the sprite texture is read and compared to the expected colour.
        /// </summary>
        private static Color Pixel(SpriteRenderer renderer)
        {
            return renderer.sprite.texture.GetPixels()[0];
        }

        /// <summary>
        /// A cube primitive at y -50, passed to Track and used as a Model3d asset.
        /// </summary>
        private GameObject Cube()
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.position = new Vector3(0f, -50f, 0f);
            Track(cube);
            return cube;
        }
        #endregion

        /// <summary>
        /// A hand whose attach transform the test moves.
        /// </summary>
        private sealed class Hand : IXRHoverInteractor
        {
            /// <summary>
            /// Returned for every interactable, so moving this transform is what moves the hand.
            /// </summary>
            public Transform Attach;

            public Transform GetAttachTransform(IXRInteractable interactable) => Attach;
        }
    }
}
