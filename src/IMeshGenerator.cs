using UnityEngine;

/// <summary>
/// A pooled builder of one cube face patch; GenMesh runs on a pool thread and the arrays are read
/// once State is Done.
/// </summary>
public interface IMeshGenerator
{
    GenState State { get; set; }
    int[] Tris { get; }
    Vector3[] Verts { get; }
    Vector3[] Normals { get; }
    Vector2[] Uvs { get; }
    Vector4[] Tangents { get; }
    void Collect();
    void GenMesh(CubeGen gen, IPlanetSampler planet);
}
