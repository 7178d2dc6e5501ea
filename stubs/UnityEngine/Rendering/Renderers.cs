// Stand-in for the Unity engine (UnityEngine): renderers, materials, meshes and text meshes as plain data holders; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }

		// The world box of the mesh that a MeshFilter beside it holds, or a point at the transform.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter[] mf = gameObject != null ? gameObject.GetComponents<MeshFilter>() : new MeshFilter[0];
				Mesh m = mf.Length > 0 ? mf[0].sharedMesh : null;
				// Any renderer without a MeshFilter mesh, a LineRenderer included, gets a
				// zero-size box at its position; Unity's line and trail renderers have bounds that
				// enclose what they draw.
				if (m == null || m.vertices.Length == 0) return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(t.TransformPoint(m.vertices[0]), Vector3.zero);
				foreach (Vector3 v in m.vertices) b.Encapsulate(t.TransformPoint(v));
				return b;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; }
		}
		public Material[] sharedMaterials { get { return m_Materials ?? new Material[0]; } set { m_Materials = value; } }
		// As in the engine, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (m_Materials == null || m_Materials.Length == 0 || m_Materials[0] == null) m_Materials = new[] { new Material() };
				else if (m_Materials[0].m_Owner != this) m_Materials[0] = new Material(m_Materials[0]);
				m_Materials[0].m_Owner = this;
				return m_Materials[0];
			}
			set { sharedMaterial = value; if (value != null) value.m_Owner = this; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> m_Positions = new List<Vector3>();
		public void SetVertexCount(int count)
		{
			while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
			if (m_Positions.Count > count) m_Positions.RemoveRange(count, m_Positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	public class TrailRenderer : Renderer { }

	public class Material : Object
	{
		internal Renderer m_Owner;
		Dictionary<string, object> m_Props = new Dictionary<string, object>();

		internal Material() { }
		internal Material(Material source)
		{
			name = source.name;
			m_Props = new Dictionary<string, object>(source.m_Props);
		}

		public Texture mainTexture
		{
			get { object v; return m_Props.TryGetValue("_MainTex", out v) ? (Texture)v : null; }
			set { m_Props["_MainTex"] = value; }
		}
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST.offset"] = value; }
		public void SetTextureScale(string name, Vector2 value) { m_Props[name + "_ST.scale"] = value; }

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.m_Props = new Dictionary<string, object>(m_Props);
			m.m_Owner = null;
			return m;
		}
	}

	public class Mesh : Object
	{
		internal MeshFilter m_Owner;
		/// <summary>
		/// The array is kept and handed out as it is, so writing into a returned array changes the
		/// mesh; Unity copies it on each get and set.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		/// <summary>
		/// Only RecalculateNormals and Clear set this; Unity lets normals be assigned.
		/// </summary>
		public Vector3[] normals { get; private set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		/// <summary>
		/// This is always 1 and cannot be set, while a Unity mesh can hold several submeshes.
		/// </summary>
		public int subMeshCount { get { return 1; } }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		// Each vertex gets the normalised sum of the face normals of the triangles that use it.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.vertices = (Vector3[])vertices.Clone(); m.normals = (Vector3[])normals.Clone(); m.uv = (Vector2[])uv.Clone();
			m.colors = (Color[])colors.Clone(); m.triangles = (int[])triangles.Clone();
			m.m_Owner = null;
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		// As in the engine, reading mesh gives this filter its own copy (or a new mesh when it has none).
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh();
				else if (m_Mesh.m_Owner != this) m_Mesh = (Mesh)m_Mesh.CloneAsset();
				m_Mesh.m_Owner = this;
				return m_Mesh;
			}
			set { m_Mesh = value; if (value != null) value.m_Owner = this; }
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Font : Object { }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public float tabSize { get; set; } = 4f;
		public float offsetZ { get; set; }
		public bool richText { get; set; } = true;
	}
}
