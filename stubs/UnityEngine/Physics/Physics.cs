// Stand-in for the Unity engine (UnityEngine): rays, layer masks, 3D colliders with real box ray casts, the Physics queries over the live colliders, rigid bodies as plain holders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + m_Direction * distance; }
		public override string ToString() { return "Origin: " + origin + ", Dir: " + m_Direction; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
		// The engine's built-in layers keep their numbers; the project's layers are numbered from 8 as they are first named.
		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			int i = s_Names.IndexOf(name);
			if (i >= 0) return i;
			if (s_Names.Count >= 32) return -1;
			// An unknown name becomes a new layer here; Unity gives -1 for a name not set up in
			// the project.
			s_Names.Add(name);
			return s_Names.Count - 1;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		internal bool Usable { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}

		// Slab test in the box's own space; the distance stays in world units because the local
		// direction is the image of the unit world direction.
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tMin = 0f, tMax = maxDistance;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			// A ray starting inside the box leaves tMin at 0 and axis at -1, giving a hit at
			// distance 0 with a zero normal; Unity's ray casts skip a collider that contains the
			// ray's origin.
			Vector3 n = Vector3.zero;
			if (axis >= 0) { n[axis] = d[axis] > 0 ? -1f : 1f; n = t.TransformDirection(n).normalized; }
			hitInfo = new RaycastHit { collider = this, distance = tMin, point = ray.GetPoint(tMin), normal = n };
			return true;
		}
	}

	/// <summary>
	/// It inherits the base collider, so its bounds are a point at the transform and its Raycast
	/// never hits, whereas Unity gives it a capsule that ray casts can hit.
	/// </summary>
	public class CharacterController : Collider { }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; private set; }
		public bool freezeRotation { get; set; }

		// A push (for unit mass) away from the centre that falls off linearly to nothing at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 p = transform.position, from = explosionPosition - Vector3.up * upwardsModifier;
			float dist = Vector3.Distance(p, explosionPosition);
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			// The push goes straight into velocity as if for unit mass, whereas Unity turns the
			// force into velocity through the body's mass and the physics step.
			velocity += (p - from).normalized * (explosionForce * scale);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Live<Collider>())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out h, maxDistance)) continue;
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			}
			return found;
		}

		// Colliders whose box reaches within the radius of the position.
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Live<Collider>())
			{
				Bounds b = c.bounds;
				Vector3 q = position;
				for (int i = 0; i < 3; i++) q[i] = Mathf.Clamp(q[i], b.min[i], b.max[i]);
				if ((q - position).sqrMagnitude <= radius * radius) list.Add(c);
			}
			return list.ToArray();
		}

		// No collisions are simulated, so there is nothing to leave out.
		public static void IgnoreCollision(Collider a, Collider b) { }

		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(T)))
			{
				T c = (T)o;
				if (c is Collider ? ((Collider)(object)c).Usable : ((Collider2D)(object)c).Usable) yield return c;
			}
		}
	}
}
