// Stand-in for the 2D Toolkit (tk2d) cameras: tk2dCamera (native resolution, zoom, screen extents over the
// object's Camera) and tk2dCameraAnchor (holds the camera it anchors to). Nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;
	[SerializeField] float zoomFactor = 1f;

	public Vector2 NativeResolution { get { return new Vector2(nativeResolutionWidth, nativeResolutionHeight); } }
	public Vector2 TargetResolution { get { return new Vector2(Screen.width, Screen.height); } }
	public float ZoomFactor { get { return zoomFactor; } set { zoomFactor = Mathf.Max(0.001f, value); UpdateCameraMatrix(); } }
	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}
	// The visible area in world units from the lower left: the native height over the zoom, the width
	// following the screen's aspect.
	public Rect ScreenExtents
	{
		get
		{
			float h = nativeResolutionHeight / zoomFactor;
			return new Rect(0f, 0f, h * Screen.width / Screen.height, h);
		}
	}

	void Awake() { UpdateCameraMatrix(); }
	public void UpdateCameraMatrix()
	{
		Camera c = ScreenCamera;
		if (c == null) return;
		c.orthographic = true;
		c.orthographicSize = nativeResolutionHeight * 0.5f / zoomFactor;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] Camera anchorCamera;
	public Camera AnchorCamera { get { return anchorCamera; } set { anchorCamera = value; } }
}
