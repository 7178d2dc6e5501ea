// Stand-in for the engine's Standard Assets script MeshCombineUtility, which src/DummyOther.cs
// (M_CombineChildren) calls: merges mesh instances into one mesh, each vertex moved by its instance's matrix.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	// Strips are not made: the triangles are kept as a list either way.
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		foreach (MeshInstance combine in combines)
		{
			if (combine.mesh == null)
				continue;
			int offset = vertices.Count;
			foreach (Vector3 v in combine.mesh.vertices)
				vertices.Add(combine.transform.MultiplyPoint(v));
			uv.AddRange(combine.mesh.uv);
			foreach (int index in combine.mesh.triangles)
				triangles.Add(index + offset);
		}
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.Count == vertices.Count ? uv.ToArray() : new Vector2[vertices.Count];
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		return mesh;
	}
}
