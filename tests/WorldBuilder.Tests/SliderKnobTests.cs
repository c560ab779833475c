/*
 * Drives slider and knob components in a scene and checks them through their handle transforms.
 * Value changes move or turn the handle, signals carry the value out and in, and Restore or a JSON
 * Load must give back the same handle position. Helpers at the end create identifiable scene
 * objects and read a handle's yaw as a signed angle, so the knob checks can compare angles such as
 * -90 directly.
 */
using System;

using UnityEngine;
using UnityEngine.XR.Content.Interaction;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The slider and the knob (SliderData, KnobData, ValueInteractableData with XRSlider and XRKnob).
    /// </summary>
    [Collection("Engine")]
    public class SliderKnobTests : SceneTest
    {
        #region Methods
        [Fact]
        public void SliderMovesItsHandleSendsItsValueAndIsRestored()
        {
            var output = Signal<FloatSignal>();
            var input = Signal<FloatSignal>();
            var slider = NewObject().AddComponent<SliderData>();
            // The slider is wired both ways: the output signal should mirror its value, and the
            // input signal should set it.
            slider.ValueSignalConnector.AddOutgoing(output.Id);
            slider.ValueSignalConnector.AddIncoming(input.Id);
            slider.ChangeMaxPosition(3f);
            slider.ChangeValue(0.75f);
            // With a max position of 3, value 0.75 expects the handle at z 2, and further down
            // value 1 expects z 3.
            Assert.Equal(2f, Part<Transform>(slider, "Handle").localPosition.z, 4);
            Assert.Equal(0.75f, output.Value);

            var restored = Restore(slider);
            Assert.Equal(2f, Part<Transform>(restored, "Handle").localPosition.z, 4);
            // Writing the XRSlider's own value, as an interaction would, must flow back into the
            // data component and out through the output signal.
            restored.GetComponent<XRSlider>().value = 0.25f;
            Assert.Equal((0.25f, 0.25f), (restored.Value, output.Value));
            // The input signal must reach the restored slider, so the incoming connection is
            // expected to survive Restore.
            input.ChangeValue(1f);
            Assert.Equal((1f, 1f), (restored.Value, output.Value));
            Assert.Equal(3f, Part<Transform>(restored, "Handle").localPosition.z, 4);
        }

        [Fact]
        public void KnobTurnsItsHandleWithinItsRangeInItsAngleStepsAlsoWhenRestored()
        {
            var knob = NewObject().AddComponent<KnobData>();
            knob.ChangeMinAngle(0f);
            knob.ChangeMaxAngle(180f);
            knob.ChangeValue(0.3f);
            // Value 0.3 over 0 to 180 degrees gives 0.3 × 180 = 54.
            Assert.Equal(54f, KnobAngle(knob), 3);
            // With 45-degree steps, 54 snaps to 45. Below, 0.6 × 180 = 108 snaps to 90, the nearer
            // step.
            knob.ChangeAngleIncrement(45f);
            Assert.Equal(45f, KnobAngle(knob), 3);

            var restored = Restore(knob);
            Assert.Equal(45f, KnobAngle(restored), 3);
            restored.ChangeValue(0.6f);
            Assert.Equal(90f, KnobAngle(restored), 3);
        }

        [Fact]
        public void ModelAssetBecomesTheHandleAndAMissingOneFallsBackToTheCube()
        {
            var model = Track(GameObject.CreatePrimitive(PrimitiveType.Cube));
            var slider = NewObject().AddComponent<SliderData>();
            slider.SetModelAsset(AddAsset(AssetTypes.Model3d, model));
            slider.ChangeValue(1f);
            // The model swap is only checked after a frame step.
            Engine.Step();
            var handle = Part<Transform>(slider, "Handle");
            Assert.Equal(1f, handle.localPosition.z, 4);
            // The model's collider has to be among the XRSlider's colliders, not just present on
            // the handle.
            Assert.Contains(handle.GetComponent<Collider>(), slider.GetComponent<XRSlider>().colliders);

            // A Guid that no asset has resets the stored Guid to empty and leaves a 24-vertex
            // mesh, Unity's cube, as the handle.
            slider.SetModelAsset(Guid.NewGuid());
            Engine.Step();
            Assert.Equal(Guid.Empty.ToString(), slider.ModelAssetGuid);
            Assert.Equal(24, Part<MeshFilter>(slider, "Handle").sharedMesh.vertices.Length);
        }

        [Fact]
        public void SceneObjectOnTheDefaultLayerBecomesTheHandleAndIsFoundAgainWhenRestored()
        {
            var wall = SceneObject("Wall");
            // Layer 5 makes the wall unacceptable; the lamp stays on the default layer 0 and is
            // accepted.
            wall.gameObject.layer = 5;
            var lamp = SceneObject("Lamp");
            lamp.transform.position = new Vector3(2f, 0f, 0f);
            var knob = NewObject().AddComponent<KnobData>();
            knob.ChangeModelSource(ValueInteractableData.ModelSources.Object);

            knob.ChangeObjectGuid(wall.Guid, out string error);
            Assert.NotNull(error);
            knob.ChangeObjectGuid(lamp.Guid, out error);
            Assert.Null(error);
            // Accepting an object moves the knob to that object's position.
            Assert.Equal(new Vector3(2f, 0f, 0f), knob.transform.position);
            knob.ChangeModelSource(ValueInteractableData.ModelSources.Object); // chosen again, the lamp stays
            Engine.Step();
            Assert.True(lamp != null && lamp.transform.parent == Part<Transform>(knob, "Visuals"));
            knob.ChangeValue(1f);
            // Value 1 turns the lamp to +90 degrees, and value 0 further down turns it to -90.
            Assert.Equal(90f, Angle(lamp.transform.localEulerAngles.y), 3);

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(knob);
            // Clearing the original knob's object before loading means the parent check below has
            // to be met by the restored knob finding the lamp by its saved Guid.
            knob.ChangeObjectGuid(Guid.Empty, out _);
            var restored = Load<KnobData>(json);
            Engine.Step();
            Assert.Same(Part<Transform>(restored, "Visuals"), lamp.transform.parent);
            restored.ChangeValue(0f);
            Assert.Equal(-90f, Angle(lamp.transform.localEulerAngles.y), 3);
        }

        private ObjectIdentifierData SceneObject(string name)
        {
            // Each scene object gets a fresh Guid, and AfterDeserialization is run by hand since
            // no load happens here.
            var identifier = NewObject(name).AddComponent<ObjectIdentifierData>();
            identifier.ChangeGuid(Guid.NewGuid());
            identifier.AfterDeserialization();
            return identifier;
        }

        private static float KnobAngle(KnobData knob)
        {
            return Angle(Part<Transform>(knob, "Handle").localEulerAngles.y);
        }

        private static float Angle(float degrees)
        {
            // Folds any Euler angle into -180 to 180: 270 gives (270 + 540) % 360 − 180 = −90, and
            // −90 stays −90 because C#'s % keeps the sign.
            return (degrees % 360f + 540f) % 360f - 180f;
        }
        #endregion
    }
}
