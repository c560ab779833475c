/*
 * Provides SceneTest, a base for tests that run against the started builder, and SceneObjectTests,
 * which uses it to test the identity, transform, visibility and visual-object data components.
 * SceneTest records each object, asset and signal made through its helpers in three lists. Dispose
 * destroys, removes or deletes them all and then steps a frame, so the shared singletons are clean
 * for the next test. Reload, Restore and Load imitate saving and loading: components are
 * serialised with Json.NET, and a target gets new components populated from that JSON before
 * AfterDeserialization runs. Playing switches on the shallow-asset mode for one action and always
 * switches it off again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Plugins.Serialization;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Base of the scene and interactive object tests: the started builder's singletons, objects,
    /// signals and assets made by a test (removed after it), data components saved and restored as the builder does.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        #region Methods
        protected SceneTest()
        {
            // Each test needs the builder to be running already, so the constructor fails at once
            // if there is no provider.
            Assert.NotNull(Builder.Provider);
        }

        public void Dispose()
        {
            // Objects made with Child are not in this list, but they are destroyed together with
            // their tracked parent.
            foreach (GameObject go in m_Objects)
                GameObject.Destroy(go);
            foreach (Asset asset in m_Assets)
                AssetDatabase.Instance.RemoveAsset(asset);
            foreach (SignalBase signal in m_Signals)
                SignalsManager.Instance.Delete(signal);
            // Destruction takes effect at the end of a frame, so this step finishes the cleanup
            // before the next test starts.
            Engine.Step();
        }

        protected GameObject New(string name, Vector3 position = default)
        {
            var go = Track(new GameObject(name));
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// A new GameObject (removed after the test) with empty children of the given names.
        /// </summary>
        protected GameObject NewObject(string name = "Object", params string[] children)
        {
            var go = New(name);
            foreach (var child in children)
                Child(go, child);
            return go;
        }

        protected GameObject Track(GameObject go)
        {
            m_Objects.Add(go);
            return go;
        }

        protected static GameObject Child(GameObject parent, string name)
        {
            // Children are not tracked; they rely on their parent being destroyed. Passing false
            // keeps the new child's local pose at identity.
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Adds an ObjectIdentifierData and registers it, as placing an object does.
        /// </summary>
        protected static ObjectIdentifierData Identity(GameObject go)
        {
            var identity = go.AddComponent<ObjectIdentifierData>();
            // Registration is what makes the object findable later through
            // ObjectManager.Instance.GetObjectIdentifierData by its Guid.
            ObjectManager.Instance.RegisterObject(identity);
            return identity;
        }

        protected static Component AddComponent(GameObject go, Type type)
        {
            // The component type is only known at run time, for example from theory data. So
            // reflection picks the parameterless generic AddComponent<T>() (Type.EmptyTypes
            // excludes the other overloads) and closes it over that type.
            return (Component)typeof(GameObject).GetMethod(nameof(GameObject.AddComponent), Type.EmptyTypes)
                .MakeGenericMethod(type).Invoke(go, null);
        }

        /// <summary>
        /// Saves each data component of the object (JSON), destroys the object, adds the components to target (a new
        /// object when null), populates them from their JSON and then calls AfterDeserialization on each.
        /// </summary>
        protected GameObject Reload(GameObject original, GameObject target = null)
        {
            // Components on descendants are skipped, so only the object's own data components are
            // saved. Each one is saved as its type paired with its JSON.
            var saved = original.GetComponentsInChildren<DataComponentBase>(true)
                .Where(c => c.gameObject == original)
                .Select(c => (c.GetType(), JsonConvert.SerializeObject(c))).ToList();
            // The original is destroyed, and a frame stepped, before anything is restored. This
            // means it no longer exists when the restored components come up under the same saved
            // values.
            GameObject.Destroy(original);
            Engine.Step();

            target ??= New("Restored");
            var restored = new List<DataComponentBase>();
            foreach ((Type type, string json) in saved)
            {
                var component = (DataComponentBase)AddComponent(target, type);
                JsonConvert.PopulateObject(json, component);
                restored.Add(component);
            }
            // AfterDeserialization runs in a second pass, once every component has been populated,
            // so each one can see its already-restored siblings.
            foreach (DataComponentBase component in restored)
            {
                component.AfterDeserialization();
            }
            return target;
        }

        /// <summary>
        /// A new signal in the signals manager; a named one always invokes its listeners.
        /// </summary>
        protected T Signal<T>(string name = null) where T : SignalBase, new()
        {
            // An unnamed signal uses the parameterless constructor. A named one needs a
            // constructor taking a string and a bool; Activator throws if T has none.
            var signal = name == null ? new T() : (T)Activator.CreateInstance(typeof(T), name, true);
            SignalsManager.Instance.Add(signal);
            m_Signals.Add(signal);
            return signal;
        }

        protected Guid AddAsset(AssetTypes type, object assetObject)
        {
            var metaData = new AssetMetaData();
            // Each asset gets a new Guid and uses the enum member's name as its name.
            metaData.ChangeValues(Guid.NewGuid(), type, type.ToString(), "", null);
            var asset = new Asset(metaData);
            asset.SetAssetObject(assetObject);
            AssetDatabase.Instance.AddAsset(asset);
            m_Assets.Add(asset);
            return metaData.Id;
        }

        /// <summary>
        /// A mesh whose bounds are a cube of the given edge around the origin.
        /// </summary>
        protected static Mesh Cube(float size)
        {
            // Example: size 1 gives h = 0.5, so the corner vertices (-0.5, -0.5, -0.5) and (0.5,
            // 0.5, 0.5) span a unit cube. One triangle is enough to give the mesh valid indices.
            float h = size / 2f;
            return new Mesh
            {
                vertices = new[] { new Vector3(-h, -h, -h), new Vector3(h, h, h), new Vector3(h, -h, -h) },
                triangles = new[] { 0, 1, 2 }
            };
        }

        /// <summary>
        /// Runs the action as the player loads a scene: with shallow assets.
        /// </summary>
        protected static void Playing(Action action)
        {
            // The finally block resets both settings even when the action throws, so later tests
            // do not load in play mode or with a leftover shallow-asset map.
            DataComponentBase.SetLoadShallowAssets(true);
            DataComponentBase.SetShallowAssets(new Dictionary<string, ShallowAsset>());
            try
            {
                action();
            }
            finally
            {
                DataComponentBase.SetLoadShallowAssets(false);
                DataComponentBase.SetShallowAssets(null);
            }
        }

        /// <summary>
        /// Saves the component and restores it on a fresh component, then runs one frame.
        /// </summary>
        protected T Restore<T>(T saved, GameObject target = null) where T : DataComponentBase
        {
            return Load<T>(JsonConvert.SerializeObject(saved), target);
        }

        /// <summary>
        /// As the builder loads a component: added, populated from its JSON, AfterDeserialization; then one frame.
        /// </summary>
        protected T Load<T>(string json, GameObject target = null) where T : DataComponentBase
        {
            // NewObject tracks the new object, so a restored component with no given target is
            // removed after the test.
            var restored = (target ?? NewObject()).AddComponent<T>();
            JsonConvert.PopulateObject(json, restored);
            restored.AfterDeserialization();
            Engine.Step();
            return restored;
        }

        /// <summary>
        /// The component T on the descendant (or the object itself) of the given name.
        /// </summary>
        protected static T Part<T>(Component root, string name) where T : Component
        {
            // Inactive descendants are searched as well. First throws if no part has the name,
            // which fails the test.
            return root.GetComponentsInChildren<T>(true).First(part => part.gameObject.name == name);
        }

        internal static void AssertClose(Vector3 expected, Vector3 actual)
        {
            // Two vectors pass if they are less than 0.0001 apart, which allows for float error
            // after transform maths.
            Assert.True((expected - actual).magnitude < 1e-4f, $"Expected {expected}, got {actual}");
        }
        #endregion

        #region Fields
        private readonly List<GameObject> m_Objects = new List<GameObject>();
        private readonly List<Asset> m_Assets = new List<Asset>();
        private readonly List<SignalBase> m_Signals = new List<SignalBase>();
        #endregion
    }

    /// <summary>
    /// Object identity, transform, visibility and visual objects.
    /// </summary>
    [Collection("Engine")]
    public class SceneObjectTests : SceneTest
    {
        #region Methods
        [Theory]
        [InlineData(typeof(ObjectIdentifierData))]
        [InlineData(typeof(TransformData))]
        [InlineData(typeof(VisibilityData))]
        [InlineData(typeof(VisualObjectData))]
        [InlineData(typeof(LightData))]
        [InlineData(typeof(AudioData))]
        [InlineData(typeof(TriggerZoneData))]
        [InlineData(typeof(SnapFieldData))]
        public void SavedJsonHoldsOnlyTheComponentsOwnJsonProperties(Type type)
        {
            var expected = new List<string>();
            // Walks from the tested type up to DataComponentBase, stopping before it. At each
            // level it collects the JsonProperty names declared on that level only. DeclaredOnly
            // stops an inherited member from being counted once per level. An attribute's explicit
            // name is used where it gives one.
            for (Type t = type; t != typeof(DataComponentBase); t = t.BaseType)
            {
                foreach (MemberInfo member in t.GetMembers(BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (member.GetCustomAttribute<JsonPropertyAttribute>() is JsonPropertyAttribute attribute)
                    {
                        expected.Add(attribute.PropertyName ?? member.Name);
                    }
                }
            }

            // The component is saved fresh, with its default values.
            var json = JObject.Parse(JsonConvert.SerializeObject(AddComponent(New("Saved"), type)));

            // Both sides are sorted, so only the set of property names matters, not the order in
            // which they are serialised.
            Assert.Equal(expected.OrderBy(n => n), json.Properties().Select(p => p.Name).OrderBy(n => n));
        }

        [Fact]
        public void IdentityIsRestoredUnderItsSavedGuidNameAndTags()
        {
            ObjectIdentifierData identity = Identity(New("Chair"));
            int changes = 0;
            // The counting handler is attached only around the rename and removed in finally, so
            // it does not stay on the shared singleton. One rename must raise exactly one change
            // event.
            Action<List<ObjectIdentifierData>> onChanged = _ => changes++;
            ObjectManager.Instance.OnLocationObjectsChanged += onChanged;
            try
            {
                identity.ChangeName("Chair A");
            }
            finally
            {
                ObjectManager.Instance.OnLocationObjectsChanged -= onChanged;
            }
            identity.AddTag("red");
            identity.AddTag("wood");
            identity.RemoveTag("wood");
            // Removing a tag the object does not have is expected to log a warning rather than
            // throw.
            string log = Builder.CaptureLog(() => identity.RemoveTag("metal"));
            Guid guid = identity.Guid;

            var restored = Reload(identity.gameObject).GetComponent<ObjectIdentifierData>();

            Assert.Equal(1, changes);
            Assert.Contains("Warning: Tag metal couldn't be removed", log);
            Assert.Equal(guid, restored.Guid);
            // After the reload, the manager returns the restored component for the saved Guid.
            Assert.Same(restored, ObjectManager.Instance.GetObjectIdentifierData(guid));
            Assert.Equal("Chair A", restored.gameObject.name);
            Assert.Equal(new[] { "red" }, restored.Tags);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ParentIsReconstructedFromTheSavedGuidWhenAllowed(bool reconstruct)
        {
            ObjectIdentifierData table = Identity(New("Table", new Vector3(1f, 0f, 0f)));
            ObjectIdentifierData cup = Identity(New("Cup"));
            // The parent link and the reconstruct flag are both saved. Reload puts the copy at the
            // scene root, and only ReconstructParent may move it back under the table, and only
            // when the flag was set.
            cup.SetParent(table);
            cup.SetReconstructParent(reconstruct);
            Assert.Same(table.transform, cup.transform.parent);

            var restored = Reload(cup.gameObject).GetComponent<ObjectIdentifierData>();
            restored.ReconstructParent();

            Assert.Same(reconstruct ? table.transform : null, restored.transform.parent);
        }

        [Fact]
        public void ExposedChildGetsItsOwnIdentityAndKeepsItsVisibility()
        {
            GameObject lamp = Lamp("Lamp");
            ObjectIdentifierData lampIdentity = Identity(lamp);
            // Index paths start at the object itself: [0, 1] is the lamp's second child.
            lamp.AddComponent<VisualObjectData>().SetExposedChildrenIndexPaths(new List<int[]> { new[] { 0, 0 }, new[] { 0, 1 } });
            // Base's VisibilityData is destroyed to check that a child without one stays active
            // after the reload. The frame makes the destruction take effect.
            GameObject.Destroy(lamp.transform.GetChild(0).GetComponent<VisibilityData>());
            Engine.Step();
            GameObject shade = lamp.transform.GetChild(1).gameObject;
            var shadeIdentity = shade.GetComponent<ObjectIdentifierData>();
            Guid shadeGuid = shadeIdentity.Guid;

            Assert.True(shadeIdentity.IsExposedChild);
            Assert.Equal(lampIdentity.GuidString, shadeIdentity.ParentGuidAsString);
            Assert.Same(shadeIdentity, ObjectManager.Instance.GetObjectIdentifierData(shadeGuid));
            Assert.NotNull(shade.GetComponent<TransformData>());
            // Shade is hidden so that the restore has to apply its saved visibility.
            shade.GetComponent<VisibilityData>().ChangeVisibility(false);

            // The restore target is a new lamp with the same shape, because exposed children are
            // found again by their index paths.
            GameObject restored = Reload(lamp, Lamp("Restored"));
            GameObject restoredShade = restored.transform.GetChild(1).gameObject;

            Assert.Equal(shadeGuid, restoredShade.GetComponent<ObjectIdentifierData>().Guid);
            Assert.True(restoredShade.GetComponent<ObjectIdentifierData>().IsExposedChild);
            Assert.False(restoredShade.activeSelf);
            Assert.True(restored.transform.GetChild(0).gameObject.activeSelf); // its visibility component was gone
        }

        [Fact]
        public void ClearedOrRemovedExposedPathsTakeTheirGuidsAlong()
        {
            GameObject lamp = Lamp("Lamp");
            ObjectIdentifierData identity = Identity(lamp);
            // Path [0, 0, 0] (the Switch) is added and then cleared. Base and Shade are then
            // exposed and Base is removed again, which leaves only Shade. Its Guid must survive
            // the reload.
            identity.AddExposedChildPath(new List<int> { 0, 0, 0 });
            identity.ClearExposedChildPaths();
            identity.AddExposedChildPath(new List<int> { 0, 0 });
            identity.AddExposedChildPath(new List<int> { 0, 1 });
            identity.RemoveExposedChildPath(identity.ExposedChildPaths[0]);
            Guid shadeGuid = lamp.transform.GetChild(1).GetComponent<ObjectIdentifierData>().Guid;

            GameObject restored = Reload(lamp, Lamp("Restored"));

            Assert.Equal(shadeGuid, restored.transform.GetChild(1).GetComponent<ObjectIdentifierData>().Guid);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)] // as an exposed child is, under its parent
        public void TransformIsSavedInWorldSpaceAndPutBack(bool restoredUnderTheShelf)
        {
            GameObject box = New("Box");
            GameObject shelf = New("Shelf", new Vector3(0f, 1f, 0f));
            shelf.transform.localScale = new Vector3(2f, 2f, 2f);
            box.transform.SetParent(shelf.transform, false);
            var data = box.AddComponent<TransformData>();
            // These are the values set through the component. The direct move to world (5, 3, 4)
            // below then overrides the position, so saving has to read the current transform.
            data.ChangePosition(new Vector3(2f, 3f, 4f));
            data.ChangeRotation(new Vector3(0f, 90f, 0f));
            data.ChangeScale(new Vector3(1.5f, 1.5f, 1.5f));
            box.transform.position = new Vector3(5f, 3f, 4f); // moved directly, as the move gizmo does
            GameObject target = New("Restored");
            if (restoredUnderTheShelf) target.transform.SetParent(shelf.transform, false);

            Transform restored = Reload(box, target).transform;

            // The expectations are in world space whether or not the target is under the shelf.
            // The world scale of 3 is the box's 1.5 times the shelf's 2.
            AssertClose(new Vector3(5f, 3f, 4f), restored.position);
            AssertClose(new Vector3(0f, 90f, 0f), restored.rotation.eulerAngles);
            AssertClose(new Vector3(3f, 3f, 3f), restored.lossyScale);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChangeCenterPositionPutsTheCentreOnThePoint(bool parented)
        {
            GameObject box = New("Box");
            if (parented)
            {
                // The shelf is moved, turned 90° and scaled by 2, so the centre offset has to pass
                // through a non-trivial parent transform to land on the point.
                GameObject shelf = New("Shelf", new Vector3(10f, 0f, 0f));
                shelf.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                shelf.transform.localScale = new Vector3(2f, 2f, 2f);
                box.transform.SetParent(shelf.transform, false);
            }
            var data = box.AddComponent<TransformData>();
            data.ChangeCenterOffset(new Vector3(0f, 0.5f, 0f));

            data.ChangeCenterPosition(new Vector3(3f, 4f, 5f));

            AssertClose(new Vector3(3f, 4f, 5f), data.Center);
        }

        [Fact]
        public void VisibilityFollowsChangesAndItsSignalAndIsRestored()
        {
            GameObject sign = New("Sign");
            var visibility = sign.AddComponent<VisibilityData>();
            var shown = Signal<BoolSignal>("Sign shown");
            // The visibility is connected to the signal by its Id, and the object is hidden before
            // saving. After the reload, the object must start hidden and still follow the signal
            // both ways.
            visibility.IsVisibleSignalConnector.AddIncoming(shown.Id);
            visibility.ChangeVisibility(false);
            Assert.False(sign.activeSelf);

            GameObject restored = Reload(sign);
            Assert.False(restored.activeSelf);
            shown.ChangeValue(true);
            Assert.True(restored.activeSelf);
            shown.ChangeValue(false);
            Assert.False(restored.activeSelf);
        }

        [Fact]
        public void EditingRestoreParsesTheTypeAndRemovesPlayComponents()
        {
            GameObject crate = New("Crate");
            crate.AddComponent<VisualObjectData>().ChangeObjectType(VisualObjectTypes.Grabbable);
            GameObject target = New("Restored");
            // The target starts with play-time interaction components, which an editing restore is
            // expected to remove.
            target.AddComponent<TeleportationArea>();
            target.AddComponent<XRGrabInteractable>();

            var restored = Reload(crate, target).GetComponent<VisualObjectData>();
            // The extra frame lets components removed during the restore actually be destroyed
            // before the checks run.
            Engine.Step();

            Assert.Equal(VisualObjectTypes.Grabbable, restored.ObjectType);
            Assert.NotNull(target.GetComponent<MeshCollider>());
            Assert.Null(target.GetComponent<Rigidbody>());
            Assert.Null(target.GetComponent<TeleportationArea>());
            Assert.Null(target.GetComponent<XRGrabInteractable>());
        }

        [Theory]
        [InlineData(VisualObjectTypes.Solid, true)]
        [InlineData(VisualObjectTypes.Ghost, false)]
        public void PlayRestoreRemovesAGhostsPhysics(VisualObjectTypes type, bool keepsPhysics)
        {
            GameObject statue = New("Statue");
            statue.AddComponent<VisualObjectData>().ChangeObjectType(type);
            GameObject target = New("Restored");
            target.AddComponent<Rigidbody>();
            // A Solid object keeps the target's Rigidbody and both colliders: the child's
            // BoxCollider and one more that the restore adds. A Ghost loses all of them, including
            // the child's.
            Child(target, "Base").AddComponent<BoxCollider>();

            Playing(() => Reload(statue, target));
            Engine.Step();

            Assert.Equal(keepsPhysics, target.GetComponent<Rigidbody>() != null);
            Assert.Equal(keepsPhysics ? 2 : 0, target.GetComponentsInChildren<Collider>().Length);
        }

        [Fact]
        public void PlayRestoreSetsUpAGrabbableAndItsGravitySignal()
        {
            GameObject ball = New("Ball");
            var visual = ball.AddComponent<VisualObjectData>();
            visual.ChangeObjectType(VisualObjectTypes.Grabbable);
            visual.SetGravity(false);
            var gravity = Signal<BoolSignal>("Ball gravity");
            visual.HasGravitySignalConnector.AddIncoming(gravity.Id);
            GameObject target = New("Restored");
            var part = Child(target, "Part").AddComponent<MeshCollider>();
            // The child collider gets a real mesh, which the check below expects to become convex.
            // The target's own MeshCollider has no mesh and stays non-convex.
            part.sharedMesh = Cube(1f);

            Playing(() => Reload(ball, target));
            var body = target.GetComponent<Rigidbody>();

            // Interpolation and continuous collision detection are expected on the grabbable's
            // Rigidbody, and it keeps the saved gravity setting of off until the signal turns it
            // on.
            Assert.Equal(RigidbodyInterpolation.Interpolate, body.interpolation);
            Assert.Equal(CollisionDetectionMode.Continuous, body.collisionDetectionMode);
            Assert.False(body.useGravity);
            Assert.True(part.convex);
            Assert.False(target.GetComponent<MeshCollider>().convex); // no mesh
            gravity.ChangeValue(true);
            Assert.True(body.useGravity);
            Assert.True(target.GetComponent<VisualObjectData>().HasGravity);
        }

        [Fact]
        public void GravitySignalReachesARestoredObjectWithoutABody()
        {
            GameObject statue = New("Statue");
            var visual = statue.AddComponent<VisualObjectData>();
            visual.SetGravity(false);
            var gravity = Signal<BoolSignal>("Statue gravity");
            visual.HasGravitySignalConnector.AddIncoming(gravity.Id);

            // This restore is not inside Playing, so no Rigidbody is added, yet HasGravity must
            // still follow the signal.
            var restored = Reload(statue).GetComponent<VisualObjectData>();
            gravity.ChangeValue(true);

            Assert.True(restored.HasGravity);
        }

        [Fact]
        public void MaterialReachesTheObjectsOwnRenderersAndIsRestored()
        {
            var material = new Material(Shader.Find("Lit"));
            Guid materialId = AddAsset(AssetTypes.Material, material);
            GameObject table = New("Table");
            var visual = table.AddComponent<VisualObjectData>();
            // Adding VisualObjectData is expected to bring a MeshRenderer with it. Two empty slots
            // check that every slot gets the material, not only the first.
            var own = table.GetComponent<MeshRenderer>();
            own.sharedMaterials = new Material[2];
            var leg = Renderer(Child(table, "Leg"));
            var nested = Renderer(Child(table, "Cup"));
            // These children have their own identity, a trigger zone, or are inactive, and all of
            // them are expected to keep their own material.
            nested.gameObject.AddComponent<ObjectIdentifierData>();
            var zone = Renderer(Child(table, "Zone"));
            zone.gameObject.AddComponent<TriggerZoneData>();
            var hidden = Renderer(Child(table, "Hidden"));
            hidden.gameObject.SetActive(false);

            Assert.False(visual.ChangeMaterial(materialId));

            Assert.All(own.sharedMaterials.Append(leg.sharedMaterial), m => Assert.Same(material, m));
            Assert.All(new[] { nested, zone, hidden }, r => Assert.NotSame(material, r.sharedMaterial));
            GameObject target = New("Restored");
            MeshRenderer restored = Renderer(target);
            Reload(table, target);
            // The material is restored from its saved asset Guid through the asset database.
            Assert.Same(material, restored.sharedMaterial);
            Assert.True(target.GetComponent<VisualObjectData>().ChangeMaterial(Guid.Empty));
            Assert.Equal("", target.GetComponent<VisualObjectData>().MaterialAssetGuid);
        }

        /// <summary>
        /// Child 0 is Base, holding Switch, and child 1 is Shade. The index paths in the tests rely
        /// on this order.
        /// </summary>
        private GameObject Lamp(string name)
        {
            GameObject lamp = New(name);
            Child(Child(lamp, "Base"), "Switch");
            Child(lamp, "Shade");
            return lamp;
        }

        private static MeshRenderer Renderer(GameObject go)
        {
            var renderer = go.AddComponent<MeshRenderer>();
            // Every renderer starts with its own new material, so the NotSame checks can tell
            // whether the asset's material reached it.
            renderer.sharedMaterial = new Material(Shader.Find("Lit"));
            return renderer;
        }
        #endregion
    }
}
