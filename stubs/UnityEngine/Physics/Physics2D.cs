// Stand-in for the Unity engine (UnityEngine): 2D colliders with real point and circle tests in their own space, and the Physics2D queries over the live ones.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		internal bool Usable { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

		internal Vector2 ToLocal(Vector2 p)
		{
			return (Vector2)transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z)) - offset;
		}
		internal virtual bool ContainsLocal(Vector2 p) { return false; }
		internal virtual Vector2[] Outline() { return new Vector2[0]; }

		public bool OverlapPoint(Vector2 point) { return ContainsLocal(ToLocal(point)); }

		// The world box of the outline.
		public Bounds bounds
		{
			get
			{
				Vector2[] o = Outline();
				Bounds b = new Bounds(transform.TransformPoint(o.Length > 0 ? o[0] + offset : offset), Vector3.zero);
				foreach (Vector2 v in o) b.Encapsulate(transform.TransformPoint(v + offset));
				return b;
			}
		}

		// Inside, or an outline edge comes within the radius (tested in world space).
		internal bool OverlapCircle(Vector2 c, float r)
		{
			if (OverlapPoint(c)) return true;
			Vector2[] o = Outline();
			for (int i = 0; i < o.Length; i++)
			{
				Vector2 a = transform.TransformPoint(o[i] + offset), b = transform.TransformPoint(o[(i + 1) % o.Length] + offset);
				Vector2 ab = b - a;
				float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(c - a, ab) / ab.sqrMagnitude) : 0f;
				if ((a + ab * t - c).sqrMagnitude <= r * r) return true;
			}
			return false;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override bool ContainsLocal(Vector2 p) { return Mathf.Abs(p.x) <= size.x * 0.5f && Mathf.Abs(p.y) <= size.y * 0.5f; }
		internal override Vector2[] Outline()
		{
			float x = size.x * 0.5f, y = size.y * 0.5f;
			return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		Vector2[] m_Points;
		// A new collider with no sprite gets the engine's default pentagon.
		public PolygonCollider2D()
		{
			m_Points = new Vector2[5];
			for (int i = 0; i < 5; i++)
			{
				float a = (90f + 72f * i) * Mathf.Deg2Rad;
				m_Points[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 0.5f;
			}
		}
		public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = (Vector2[])value.Clone(); } }
		public int GetTotalPointCount() { return m_Points.Length; }
		internal override Vector2[] Outline() { return m_Points; }
		// Even-odd rule.
		internal override bool ContainsLocal(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
			{
				Vector2 a = m_Points[i], b = m_Points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
			}
			return inside;
		}
	}

	public static class Physics2D
	{
		public const int AllLayers = -1;

		/// <summary>
		/// By default every layer is searched here, Ignore Raycast included; Unity's Physics2D
		/// queries default to DefaultRaycastLayers, which leaves that layer out.
		/// </summary>
		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, AllLayers); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			foreach (Collider2D c in Physics.Live<Collider2D>())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point)) return c;
			return null;
		}
		/// <summary>
		/// This has the same default as OverlapPoint: all layers, where Unity defaults to
		/// DefaultRaycastLayers.
		/// </summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, AllLayers); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in Physics.Live<Collider2D>())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapCircle(point, radius)) list.Add(c);
			return list.ToArray();
		}
	}
}
