// Stand-in for Unity's built-in primitive meshes (Unity engine): a unit cube and a sphere of diameter 1,
// built for GameObject.CreatePrimitive. Front faces follow Unity's winding (normal = (b - a) x (c - a)).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Builds the cube and sphere meshes of CreatePrimitive.</summary>
    internal static class Primitives
    {
        #region Methods
        /// <summary>A new mesh for the primitive type.</summary>
        internal static Mesh Create(PrimitiveType type)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            if (type == PrimitiveType.Cube)
            {
                AddCube(vertices, normals, uv, triangles);
            }
            else
            {
                // Every primitive type other than Cube gets this sphere mesh in this stub. Unity
                // instead builds a separate mesh for each of Capsule, Cylinder, Plane and Quad.
                AddSphere(vertices, normals, uv, triangles);
            }
            return new Mesh
            {
                name = type.ToString(),
                vertices = vertices.ToArray(),
                normals = normals.ToArray(),
                uv = uv.ToArray(),
                triangles = triangles.ToArray()
            };
        }

        private static void AddCube(List<Vector3> vertices, List<Vector3> normals, List<Vector2> uv,
            List<int> triangles)
        {
            Vector3[] faces = { Vector3.right, -Vector3.right, new Vector3(0f, 1f, 0f), Vector3.down,
                Vector3.forward, Vector3.back };
            foreach (Vector3 n in faces)
            {
                Vector3 u = n.y != 0f ? Vector3.right : new Vector3(0f, 1f, 0f);
                Vector3 v = Vector3.Cross(n, u);
                int start = vertices.Count;
                vertices.Add(0.5f * (n - u - v));
                vertices.Add(0.5f * (n + u - v));
                vertices.Add(0.5f * (n + u + v));
                vertices.Add(0.5f * (n - u + v));
                for (int i = 0; i < 4; i++)
                {
                    normals.Add(n);
                }
                uv.Add(new Vector2(0f, 0f));
                uv.Add(new Vector2(1f, 0f));
                uv.Add(new Vector2(1f, 1f));
                uv.Add(new Vector2(0f, 1f));
                triangles.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
            }
        }

        private static void AddSphere(List<Vector3> vertices, List<Vector3> normals, List<Vector2> uv,
            List<int> triangles)
        {
            const int rings = 16;
            const int segments = 24;
            for (int i = 0; i <= rings; i++)
            {
                float theta = MathF.PI * i / rings;
                for (int j = 0; j <= segments; j++)
                {
                    float phi = 2f * MathF.PI * j / segments;
                    Vector3 n = new Vector3(MathF.Sin(theta) * MathF.Cos(phi), MathF.Cos(theta),
                        MathF.Sin(theta) * MathF.Sin(phi));
                    vertices.Add(0.5f * n);
                    normals.Add(n);
                    uv.Add(new Vector2((float)j / segments, 1f - (float)i / rings));
                }
            }
            for (int i = 0; i < rings; i++)
            {
                for (int j = 0; j < segments; j++)
                {
                    int a = i * (segments + 1) + j;
                    int b = a + segments + 1;
                    triangles.AddRange(new[] { a, a + 1, b + 1, a, b + 1, b });
                }
            }
        }
        #endregion
    }
}
