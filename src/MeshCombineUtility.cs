/*
 * Gathers every instance's geometry into shared lists in one pass and only then builds the result,
 * so the returned Mesh is new and the source meshes are only read. Instances that share a target
 * index end up in one sub-mesh, in input order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Merges mesh instances into one mesh. Each instance's sub-mesh is moved by its matrix and added
/// to the sub-mesh given by its targetSubMeshIndex.
/// </summary>
public class MeshCombineUtility
{
    public class MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
        public int targetSubMeshIndex;
    }

    public static Mesh Combine(IEnumerable<MeshInstance> combines, bool generateStrips)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var uv = new List<Vector2>();
        var subMeshes = new List<List<int>>();

        foreach (var combine in combines)
        {
            // Triangle indices are shifted by the vertices already added.
            var offset = vertices.Count;
            var sourceVertices = combine.mesh.vertices;
            var sourceNormals = combine.mesh.normals;
            var sourceUV = combine.mesh.uv;

            for (var i = 0; i < sourceVertices.Length; i++)
            {
                vertices.Add(combine.transform.MultiplyPoint(sourceVertices[i]));
                // MultiplyVector drops translation, and the result is renormalized because scaling
                // changes its length. A mesh with fewer normals or UVs than vertices gets zeros,
                // so all three lists keep the same length.
                normals.Add(i < sourceNormals.Length ? combine.transform.MultiplyVector(sourceNormals[i]).normalized : Vector3.zero);
                uv.Add(i < sourceUV.Length ? sourceUV[i] : Vector2.zero);
            }

            // A target index past the current count adds an empty list for each skipped index. For
            // example, target 2 on an empty list gives three sub-meshes, the first two empty.
            while (subMeshes.Count <= combine.targetSubMeshIndex)
            {
                subMeshes.Add(new List<int>());
            }
            foreach (var index in combine.mesh.GetTriangles(combine.subMeshIndex))
            {
                // For example, after a first instance with 4 vertices, index 0 of the second
                // instance is stored as 4.
                subMeshes[combine.targetSubMeshIndex].Add(index + offset);
            }
        }

        var mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uv.ToArray();
        mesh.subMeshCount = subMeshes.Count;
        for (var i = 0; i < subMeshes.Count; i++)
        {
            mesh.SetTriangles(subMeshes[i].ToArray(), i);
        }
        return mesh;
    }
}
