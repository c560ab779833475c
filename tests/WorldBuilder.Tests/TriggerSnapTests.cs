/*
 * Exercises trigger zones and snap fields in a running scene. Each test builds objects with New,
 * Ball or Field, advances the engine with Engine.Step so physics and Update run, then asserts on
 * colliders, rigidbodies, holograms and the signals the components send. Field configures a
 * SnapFieldData, reloads it and steps twice, so every snap-field test works on a restored
 * component. Each test uses its own x range (500, 600, 680, 700, 800, 840) so its triggers stay
 * apart from the other tests' objects in the shared engine collection.
 */
using System;
using System.Linq;

using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Signals;

using Xunit;

using static WorldBuilder.Core.Components.SnapFieldData;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Trigger zones and snap fields (objects are placed far from each other's tests).
    /// </summary>
    [Collection("Engine")]
    public class TriggerSnapTests : SceneTest
    {
        #region Methods
        [Fact]
        public void PlacedChangedAndRestoredZoneBuildsMeshAndTriggerAtItsSize()
        {
            var zone = New("Zone", new Vector3(500f, 0f, 0f)).AddComponent<TriggerZoneData>();
            // The size is set before placement, so placing must build the visual child at 2 by 1
            // by 3.
            zone.ChangeSize(new Vector3(2f, 1f, 3f));

            zone.OnPlace();
            Engine.Step();
            AssertZone(zone.gameObject, new Vector3(2f, 1f, 3f));
            // This change is checked without a step, so the collider and the mesh must follow a
            // size change at once.
            zone.ChangeSize(new Vector3(1f, 2f, 1f));
            AssertZone(zone.gameObject, new Vector3(1f, 2f, 1f));
            // Reload saves and restores the zone; after one step the restored zone must keep the
            // changed 1 by 2 by 1 size, not the initial 2 by 1 by 3.
            GameObject restored = Reload(zone.gameObject);
            Engine.Step();
            AssertZone(restored, new Vector3(1f, 2f, 1f));
        }

        /// <summary>
        /// Columns are identity, layer, zone enabled, expected IsTriggered and expected send. Only
        /// the disabled zone stays untriggered, and an object on layer 0 without an identity
        /// triggers the zone but sends nothing.
        /// </summary>
        [Theory]
        [InlineData(true, 0, true, true, true)]
        [InlineData(false, 0, true, true, false)]
        [InlineData(false, 30, true, true, true)] // the XR hand layer is sent without an identity
        [InlineData(true, 0, false, false, false)]
        public void ObjectEnteringTheZoneIsSentOnTheObjectSignal(bool hasIdentity, int layer, bool zoneEnabled,
            bool triggered, bool sent)
        {
            var zone = New("Zone", new Vector3(500f, 0f, 0f)).AddComponent<TriggerZoneData>();
            var entered = Signal<ObjectSignal>("Zone entered");
            // The connector gets the signal's id, so entries are sent on that signal.
            zone.ObjectSignalConnector.AddOutgoing(entered.Id);
            int sends = 0;
            ObjectIdentifierData sentObject = null;
            entered.OnValueChanged += (_, o) => { sends++; sentObject = o; };
            zone.OnPlace();
            Engine.Step();
            // Enabled is set only after placement and the first step.
            zone.enabled = zoneEnabled;
            // The ball starts 10 units away, so its collider is registered outside the zone.
            GameObject ball = New("Ball", new Vector3(510f, 0f, 0f));
            ball.layer = layer;
            ball.AddComponent<BoxCollider>();
            ObjectIdentifierData identity = hasIdentity ? Identity(ball) : null;
            // This step runs with the ball still outside the zone, so the move below counts as an
            // entry.
            Engine.Step();

            ball.transform.position = new Vector3(500.5f, 0f, 0f);
            Engine.Step();

            Assert.Equal(triggered, zone.IsTriggered());
            Assert.Equal(sent ? 1 : 0, sends);
            // The very identity instance must be sent, or null when nothing is sent.
            Assert.Same(sent ? identity : null, sentObject);
            Engine.Step();
            Assert.False(zone.IsTriggered()); // until the next Update
        }

        /// <summary>
        /// A ball with a centre offset must snap so that its TransformData centre meets the field
        /// centre. It must stop as a kinematic body without gravity, and a second ball must be
        /// refused while the field is occupied.
        /// </summary>
        [Fact]
        public void MatchingObjectSnapsToTheCentreAndIsReleasedWhenItLeaves()
        {
            var entered = Signal<ObjectSignal>("Field entered");
            SnapFieldData field = Field(new Vector3(600f, 0f, 0f), f => f.ObjectSignalConnector.AddOutgoing(entered.Id));
            GameObject ball = Ball("Ball", new Vector3(620f, 0f, 0f));
            // A 0.1 vertical offset makes the centre differ from the position, so the snap has to
            // account for the offset.
            ball.GetComponent<TransformData>().ChangeCenterOffset(new Vector3(0f, 0.1f, 0f));
            var body = ball.GetComponent<Rigidbody>();
            // The ball is moving, so the test can show that the snap sets its velocity to zero.
            body.linearVelocity = new Vector3(1f, 0f, 0f);
            GameObject second = Ball("Second", new Vector3(640f, 0f, 0f));

            // The ball enters 0.3 and 0.2 off the centre, so it must be pulled in to the centre.
            ball.transform.position = new Vector3(600.3f, 0.2f, 0f);
            Engine.Step();

            AssertClose(field.GetComponent<TransformData>().Center, ball.GetComponent<TransformData>().Center);
            Assert.Equal((true, false, Vector3.zero), (body.isKinematic, body.useGravity, body.linearVelocity));
            Assert.Same(ball.GetComponent<ObjectIdentifierData>(), entered.Value);
            // The hologram is hidden while the field holds an object.
            Assert.False(HologramShown(field));
            // At 600.2 the second ball is inside the field, yet it must keep this position.
            second.transform.position = new Vector3(600.2f, 0f, 0f);
            Engine.Step();
            Assert.False(second.GetComponent<Rigidbody>().isKinematic); // refused while occupied
            Assert.Equal(new Vector3(600.2f, 0f, 0f), second.transform.position);
            // Counting the step after the second ball's entry, these steps let three frames pass
            // after the snap, so the exit below is not ignored.
            second.transform.position = new Vector3(640f, 0f, 0f);
            Engine.Step();
            Engine.Step(); // exits directly after a snap are ignored for three frames

            ball.transform.position = new Vector3(620f, 0f, 0f);
            Engine.Step();
            // Leaving must make the body non-kinematic again, turn gravity back on and show the
            // hologram.
            Assert.Equal((false, true), (body.isKinematic, body.useGravity));
            Assert.True(HologramShown(field));
        }

        [Fact]
        public void AnObjectSnapsIntoAFieldWhoseHologramIsBeingRebuilt()
        {
            // The field is left at its default configuration.
            SnapFieldData field = Field(new Vector3(680f, 0f, 0f), f => { });
            GameObject ball = Ball("Ball", new Vector3(660f, 0f, 0f));

            // CaptureLog collects the log output of these steps, so a thrown exception would show
            // up in the text.
            string log = Builder.CaptureLog(() =>
            {
                // Setting the type to its current value still starts a rebuild, and the snap below
                // happens during that rebuild.
                field.ChangeSnapFieldType(field.SnapFieldType); // the hologram is set again in the next frame
                // The ball enters 0.05 from the field centre.
                ball.transform.position = new Vector3(680.05f, 0f, 0f);
                Engine.Step();
                ball.transform.position = new Vector3(660f, 0f, 0f);
                Engine.Step();
            });

            Assert.True(ball.GetComponent<Rigidbody>().isKinematic); // an exit directly after the snap is ignored
            Assert.DoesNotContain("Exception", log);
        }

        /// <summary>
        /// Columns are field type, behaviour, field tags, ball tags, LogicRunner enabled and
        /// expected snap. TagsEqual with a against a,b fails because the sets differ. TagsAny with
        /// a,b against b,c passes on the shared b. TagsContainedIn with a,b against a passes
        /// because the ball's tags lie within the field's.
        /// </summary>
        [Theory]
        [InlineData(SnapFieldTypes.Zone, SnapBehaviors.All, "", "", true, true)]
        [InlineData(SnapFieldTypes.Zone, SnapBehaviors.All, "", "", false, false)]
        [InlineData(SnapFieldTypes.Zone, SnapBehaviors.TagsEqual, "a", "a,b", true, false)]
        [InlineData(SnapFieldTypes.Zone, SnapBehaviors.TagsAny, "a,b", "b,c", true, true)]
        [InlineData(SnapFieldTypes.Zone, SnapBehaviors.TagsContainedIn, "a,b", "a", true, true)]
        [InlineData(SnapFieldTypes.Object, SnapBehaviors.All, "", "", true, true)] // by the ball's guid
        [InlineData(SnapFieldTypes.Asset, SnapBehaviors.All, "", "", true, false)] // the ball is another asset
        public void OnlyAMatchingObjectSnapsWhileTheLogicRuns(SnapFieldTypes type, SnapBehaviors behavior,
            string fieldTags, string ballTags, bool logicRuns, bool snaps)
        {
            GameObject ball = Ball("Ball", new Vector3(700f, 0f, 0f));
            var identity = ball.GetComponent<ObjectIdentifierData>();
            foreach (string tag in Tags(ballTags))
            {
                identity.AddTag(tag);
            }
            // The statue is a separate model asset, so an Asset field set to it refuses the ball.
            Guid statueId = AddAsset(AssetTypes.Model3d, Statue());
            SnapFieldData field = Field(new Vector3(720f, 0f, 0f), f =>
            {
                f.ChangeSnapBehavior(behavior);
                f.Tags.UnionWith(Tags(fieldTags));
                f.ChangeObjectGuid(identity.Guid);
                f.ChangeAssetGuid(statueId);
                f.ChangeSnapFieldType(type);
            });
            var runner = GameObject.Find("LogicRunner").GetComponent<LogicRunner>();

            // The finally block re-enables the runner, so later tests in the shared engine find it
            // running even if the step throws.
            runner.enabled = logicRuns;
            try
            {
                ball.transform.position = new Vector3(720.05f, 0f, 0f);
                Engine.Step();
            }
            finally
            {
                runner.enabled = true;
            }

            // A kinematic body shows that the ball snapped.
            Assert.Equal(snaps, ball.GetComponent<Rigidbody>().isKinematic);
        }

        /// <summary>
        /// An empty field must have one child named after its kind: the zone visual, a copy named
        /// after the chosen object, or a clone of the chosen asset.
        /// </summary>
        [Theory]
        [InlineData(SnapFieldTypes.Zone, "TriggerZoneVisual")]
        [InlineData(SnapFieldTypes.Object, "SnapFieldVisual_Ball")]
        [InlineData(SnapFieldTypes.Asset, "Statue(Clone)")]
        public void HologramOfAnEmptyFieldShowsItsKindOfObject(SnapFieldTypes type, string hologram)
        {
            GameObject ball = Ball("Ball", new Vector3(800f, 0f, 0f));
            Guid statueId = AddAsset(AssetTypes.Model3d, Statue());

            SnapFieldData field = Field(new Vector3(820f, 0f, 0f), f =>
            {
                f.ChangeObjectGuid(ball.GetComponent<ObjectIdentifierData>().Guid);
                f.ChangeAssetGuid(statueId);
                f.ChangeSnapFieldType(type);
            });

            Assert.Equal(hologram, Assert.Single(field.transform.Cast<Transform>()).name);
            // Every collider under the field must be a trigger.
            Assert.All(field.GetComponentsInChildren<Collider>(), c => Assert.True(c.isTrigger));
            Assert.True(HologramShown(field));
        }

        [Fact]
        public void ZoneFieldsHologramTakesTheZoneColour()
        {
            SnapFieldData field = Field(new Vector3(840f, 0f, 0f), f => f.ChangeSnapFieldType(SnapFieldTypes.Zone));

            // The colour is checked without a step, so it must reach ZoneMaterial's _BaseColor at
            // once.
            field.ChangeZoneColor(new Color(0f, 0f, 1f, 0.5f));

            Material material = field.GetComponentInChildren<MeshRenderer>().sharedMaterial;
            Assert.Equal(("ZoneMaterial", new Color(0f, 0f, 1f, 0.5f)), (material.name, material.GetColor("_BaseColor")));
        }

        /// <summary>
        /// Checks the zone's single visual child: a trigger BoxCollider and a mesh whose bounds
        /// both equal the size. The zone itself must have a kinematic Rigidbody, and the material
        /// must be ZoneMaterial in its default red at 0.35 alpha.
        /// </summary>
        private static void AssertZone(GameObject zone, Vector3 size)
        {
            GameObject visual = Assert.Single(zone.transform.Cast<Transform>()).gameObject;
            var collider = visual.GetComponent<BoxCollider>();
            Assert.Equal((true, size), (collider.isTrigger, collider.size));
            Assert.Equal(size, visual.GetComponent<MeshFilter>().sharedMesh.bounds.size);
            Assert.True(zone.GetComponent<Rigidbody>().isKinematic);
            Material material = visual.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal(("ZoneMaterial", new Color(1f, 0f, 0f, 0.35f)), (material.name, material.GetColor("_BaseColor")));
        }

        /// <summary>
        /// A snap field configured by the inspector, saved and restored; its hologram is built over two frames.
        /// </summary>
        private SnapFieldData Field(Vector3 position, Action<SnapFieldData> configure)
        {
            GameObject field = New("Field", position);
            field.AddComponent<TransformData>();
            configure(field.AddComponent<SnapFieldData>());
            // Only the restored component is returned; the configured original is not used again.
            var restored = Reload(field).GetComponent<SnapFieldData>();
            Engine.Step();
            Engine.Step();
            return restored;
        }

        /// <summary>
        /// A placed object with a model (a 0.2 cube with its mesh collider) and a rigidbody.
        /// </summary>
        private GameObject Ball(string name, Vector3 position)
        {
            GameObject ball = New(name, position);
            Identity(ball);
            ball.AddComponent<TransformData>();
            // No MeshFilter or MeshCollider is added here, so the two GetComponent calls below
            // rely on them being present once VisualObjectData is added.
            ball.AddComponent<VisualObjectData>();
            Mesh mesh = Cube(0.2f);
            ball.GetComponent<MeshFilter>().sharedMesh = mesh;
            ball.GetComponent<MeshCollider>().sharedMesh = mesh;
            ball.AddComponent<Rigidbody>();
            return ball;
        }

        private GameObject Statue()
        {
            // The statue sits at y -500, away from every test area, and callers register it as a
            // model asset.
            GameObject statue = New("Statue", new Vector3(0f, -500f, 0f));
            statue.AddComponent<MeshFilter>().sharedMesh = Cube(1f);
            statue.AddComponent<MeshRenderer>();
            statue.AddComponent<MeshCollider>().sharedMesh = statue.GetComponent<MeshFilter>().sharedMesh;
            return statue;
        }

        private static bool HologramShown(SnapFieldData field)
        {
            var renderers = field.GetComponentsInChildren<Renderer>();
            // This is false when there are no renderers, so a field without a hologram counts as
            // hidden.
            return renderers.Length > 0 && renderers.All(r => r.enabled);
        }

        private static string[] Tags(string tags)
        {
            // Empty entries are dropped, so an empty string gives no tags.
            return tags.Split(',', StringSplitOptions.RemoveEmptyEntries);
        }
        #endregion
    }
}
