// Stand-in for the Unity engine (UnityEngine): Camera with the real screen/world projections (orthographic and perspective), Light, and Screen (a 1136x640 screen).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The engine's defaults for a new camera: perspective, 60 degrees of view, drawing to the whole screen.
		const float FieldOfView = 60f, NearClipPlane = 0.3f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float farClipPlane { get; set; } = 1000f;
		public float[] layerCullDistances { get; set; } = new float[32];
		static float Aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (any == null) any = c;
				}
				return any;
			}
		}

		// Half the width and height of the view at the given distance in front of the camera.
		Vector2 HalfExtents(float distance)
		{
			float h = orthographic ? orthographicSize : distance * Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * Aspect, h);
		}

		Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 e = HalfExtents(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * e.x, (v.y * 2f - 1f) * e.y, v.z);
			return transform.position + transform.rotation * local;
		}
		Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 e = HalfExtents(local.z);
			if (e.x == 0f || e.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / e.x * 0.5f + 0.5f, local.y / e.y * 0.5f + 0.5f, local.z);
		}
		static Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		static Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, NearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public static class Screen
	{
		public static int width { get; } = 1136;
		public static int height { get; } = 640;
	}
}
