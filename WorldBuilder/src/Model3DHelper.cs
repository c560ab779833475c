/*
 * Reworks an instantiated glTF model hierarchy in place so it is ready for interaction. The
 * wrapper is flattened first, so colliders and the later pivot and node passes act on the model's
 * own nodes. Then every mesh gets a collider. A post-order walk then recenters each mesh pivot and
 * dissolves nodes whose name contains "$AssimpFbx$", keeping their children's world placement.
 */
using UnityEngine;

public static class Model3DHelper
{
    public static void AdjustInstantiatedGltfImport(GameObject go)
    {
        Rechild(go.transform); // remove model parent, in case there is one
        AddMeshColliders(go.transform); // add mesh colliders to every model mesh
        RemoveAssimpFbxNodes(go.transform); // when it's a fbx node, remove all additional nodes.
    }
    
    private static void Rechild(Transform parent)
    {
        // Acts only on a single wrapper child; its children move up with world transforms kept
        // (SetParent true), then the emptied wrapper is destroyed.
        if (parent.childCount != 1)
            return;

        var child = parent.GetChild(0).gameObject;

        while (child.transform.childCount > 0)
        {
            child.transform.GetChild(0).SetParent(parent, true);
        }
        Object.Destroy(child);
    }

    private static void AddMeshColliders(Transform parent)
    {
        var meshFilters = parent.GetComponentsInChildren<MeshFilter>();
        foreach (var meshFilter in meshFilters)
        {
            var collider = meshFilter.gameObject.AddComponent<MeshCollider>();
            // CenterMeshPivot later reassigns this to the recentered mesh.
            collider.sharedMesh = meshFilter.sharedMesh;
        }
    }
    
    private static void RemoveAssimpFbxNodes(Transform node)
    {
        CenterMeshPivot(node);
        
        // Runs backwards because dissolving a child appends its children to the end of this node,
        // past the current index, so they are not visited twice.
        for (var i = node.childCount - 1; i >= 0; i--)
        {
            RemoveAssimpFbxNodes(node.GetChild(i));
        }
        
        if (node.name.Contains("$AssimpFbx$"))
        {
            var newParent = node.parent;
            while (node.childCount > 0)
            {
                Transform child = node.GetChild(0);
                Vector3 oldPos = child.position;
                Quaternion oldRot = child.rotation;
            
                Vector3 oldScale = child.lossyScale;
            
                // World position and rotation are restored after reparenting, and local scale is
                // rebuilt from world scales: a child at world scale 2 under a parent at 0.5 gets
                // 4.
                child.SetParent(newParent, false);
            
                child.position = oldPos;
                child.rotation = oldRot;
                child.localScale = new Vector3(
                    oldScale.x / newParent.lossyScale.x,
                    oldScale.y / newParent.lossyScale.y,
                    oldScale.z / newParent.lossyScale.z
                );
            }
            
            Object.Destroy(node.gameObject);
        }
    }
    
    private static void CenterMeshPivot(Transform node)
    {
        MeshFilter meshFilter = node.GetComponent<MeshFilter>();
        if (meshFilter != null && meshFilter.mesh != null)
        {
            // Reading mesh gives this object its own copy, so edits do not touch a shared asset.
            Mesh mesh = meshFilter.mesh;

            // Calculate local center of the mesh
            Vector3[] vertices = mesh.vertices;
            Vector3 center = Vector3.zero;
            for (int i = 0; i < vertices.Length; i++)
            {
                center += vertices[i];
            }
            // The pivot is the vertex average, not the bounds centre: vertices (0,0,0) and (2,0,0)
            // give (1,0,0) and become (-1,0,0) and (1,0,0).
            center /= vertices.Length;
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] -= center; // Shift vertices to center
            }
            mesh.vertices = vertices;
            mesh.RecalculateBounds();

            // Convert local center to world space
            Vector3 worldCenter = node.TransformPoint(center);
            
            // Set object position globaly to the center of the mesh
            node.position = worldCenter;
            
            // Adjust children position to avoid move them
            for (int i = 0; i < node.childCount; i++)
            {
                Transform child = node.GetChild(i);
                // Moving the node carried its children along, so this offset puts them back where
                // they were.
                child.position += node.TransformVector(-center);
            }

            // Add mesh collider if there is not one
            MeshCollider meshCollider = node.GetComponent<MeshCollider>();
            if (meshCollider == null)
            {
                meshCollider = node.gameObject.AddComponent<MeshCollider>();
            }
            meshCollider.sharedMesh = mesh;
        }
    }
}
