/*
 * Runs Model3DHelper.AdjustInstantiatedGltfImport on transform trees built by hand, and compares
 * world poses and vertices recorded before the call with those after it. Engine.Step runs after
 * the call so that destroyed nodes are really gone. The first test expects three things: a lone
 * wrapper child is removed and its children are lifted onto the root; a mesh is recentred on its
 * own vertex centroid without moving in the world or altering the shared source mesh; and the new
 * mesh also goes into a MeshCollider. The second test expects nodes named with the FBX helper
 * marker to be removed while their children keep their world position, orientation and scale.
 */
using System.Linq;

using UnityEngine;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Model3DHelper.AdjustInstantiatedGltfImport on an instantiated model tree built here.
    /// </summary>
    [Collection("Engine")]
    public class Model3DHelperTests
    {
        #region Methods
        [Fact]
        public void LoneWrapperIsFlattenedAndMeshesGetCentredVerticesAndColliders()
        {
            // The root is offset and the wrapper is rotated 90° and scaled by 2, so lifting the
            // wrapper's children must fold a non-trivial parent transform into them to keep their
            // world poses.
            GameObject root = Node("Model", null, new Vector3(1, 0, 0), Vector3.zero, Vector3.one);
            GameObject wrapper = Node("Scene", root, new Vector3(0, 1, 0), new Vector3(0, 90, 0), new Vector3(2, 2, 2));
            GameObject cube = Node("Cube", wrapper, new Vector3(1, 0, 0), new Vector3(30, 0, 0), Vector3.one);
            GameObject handle = Node("Handle", cube, new Vector3(0, 0, 1), Vector3.zero, Vector3.one);
            GameObject empty = Node("Empty", wrapper, new Vector3(0, 0, 3), Vector3.zero, Vector3.one);
            // The vertex centroid is ((0+2+4+0)/4, (0+0+0+3)/4, 0) = (1.5, 0.75, 0), which is the
            // amount the helper has to move the vertices by.
            Mesh shared = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 3, 0) } };
            cube.AddComponent<MeshFilter>().sharedMesh = shared;
            // World-space vertices and child positions are taken before the call, so the later
            // checks can prove that recentring the mesh is cancelled out by moving its transform.
            Vector3[] worldVertices = WorldVertices(cube);
            Vector3 handlePosition = handle.transform.position, emptyPosition = empty.transform.position;
            Vector3 forward = cube.transform.forward;

            Model3DHelper.AdjustInstantiatedGltfImport(root);
            // The frame lets the destruction of the removed wrapper take effect before it is
            // checked.
            Engine.Step();

            // The check uses == rather than Assert.Null so that UnityEngine.Object's equality
            // operator, which reports a destroyed object as null, decides the result.
            Assert.True(wrapper == null);
            Assert.Equal(new[] { "Cube", "Empty" }, Children(root));
            SceneTest.AssertClose(emptyPosition, empty.transform.position);
            SceneTest.AssertClose(forward, cube.transform.forward);
            Mesh mesh = cube.GetComponent<MeshFilter>().sharedMesh;
            // A vertex sum of zero means the centroid (1.5, 0.75, 0) now lies at the mesh origin.
            SceneTest.AssertClose(Vector3.zero, mesh.vertices.Aggregate(Vector3.zero, (sum, v) => sum + v));
            for (int i = 0; i < worldVertices.Length; i++) SceneTest.AssertClose(worldVertices[i], WorldVertices(cube)[i]);
            SceneTest.AssertClose(handlePosition, handle.transform.position);
            // The collider must hold the recentred mesh itself, not the original one.
            Assert.Same(mesh, cube.GetComponent<MeshCollider>().sharedMesh);
            // The shared source mesh still has its third vertex at (4, 0, 0), so the helper
            // recentred a separate mesh and left the one it was given unchanged.
            Assert.Equal(new Vector3(4, 0, 0), shared.vertices[2]);
            // Empty has no MeshFilter, so it must not get a collider.
            Assert.Null(empty.GetComponent<MeshCollider>());
            Object.Destroy(root);
            Engine.Step();
        }

        [Fact]
        public void AssimpFbxNodesAreRemovedKeepingTheirChildrensWorldPose()
        {
            GameObject root = Node("Model", null, Vector3.zero, Vector3.zero, Vector3.one);
            GameObject body = Node("Body", root, Vector3.zero, Vector3.zero, Vector3.one);
            // The translation and rotation marker nodes carry the arm's offset, a 45° roll and a
            // uniform scale of 3, all of which have to be folded into Arm when the markers go.
            GameObject translation = Node("Arm_$AssimpFbx$_Translation", root, new Vector3(0, 2, 0), Vector3.zero, Vector3.one);
            GameObject rotation = Node("Arm_$AssimpFbx$_Rotation", translation, Vector3.zero, new Vector3(0, 0, 45), new Vector3(3, 3, 3));
            GameObject arm = Node("Arm", rotation, new Vector3(1, 0, 0), new Vector3(10, 0, 0), new Vector3(1, 2, 1));
            GameObject hand = Node("Hand", arm, new Vector3(0, 1, 0), Vector3.zero, Vector3.one);
            // Worked example: Arm's local (1, 0, 0) is scaled to (3, 0, 0), rolled 45° to about
            // (2.121, 2.121, 0) and offset by (0, 2, 0), giving a world position of about (2.121,
            // 4.121, 0). Its lossyScale is 3 × (1, 2, 1) = (3, 6, 3).
            Vector3 position = arm.transform.position, forward = arm.transform.forward, scale = arm.transform.lossyScale;
            Vector3 handPosition = hand.transform.position;

            Model3DHelper.AdjustInstantiatedGltfImport(root);
            Engine.Step();

            // Arm moves up to the root, after the existing Body child.
            Assert.Equal(new[] { "Body", "Arm" }, Children(root));
            Assert.True(translation == null && rotation == null);
            SceneTest.AssertClose(position, arm.transform.position);
            SceneTest.AssertClose(forward, arm.transform.forward);
            SceneTest.AssertClose(scale, arm.transform.lossyScale);
            // Only the marker nodes are removed, so Hand stays under Arm.
            Assert.Same(arm.transform, hand.transform.parent);
            SceneTest.AssertClose(handPosition, hand.transform.position);
            Object.Destroy(root);
            Engine.Step();
        }

        /// <summary>
        /// SetParent with worldPositionStays false makes the given values local to the parent. A
        /// null parent leaves the node at the scene root.
        /// </summary>
        private static GameObject Node(string name, GameObject parent, Vector3 position, Vector3 euler, Vector3 scale)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent?.transform, false);
            go.transform.localPosition = position;
            go.transform.localRotation = Quaternion.Euler(euler);
            go.transform.localScale = scale;
            return go;
        }

        private static string[] Children(GameObject go)
        {
            // The names come back in sibling order, so the asserts also check the order of the
            // children.
            return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).name).ToArray();
        }

        private static Vector3[] WorldVertices(GameObject go)
        {
            // TransformPoint applies position, rotation and scale, which gives each mesh vertex in
            // world space.
            return go.GetComponent<MeshFilter>().sharedMesh.vertices.Select(go.transform.TransformPoint).ToArray();
        }
        #endregion
    }
}
