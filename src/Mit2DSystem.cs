using UnityEngine;

/// <summary>
/// The cameras of the 2D layer: the main (scene) camera that shows the map and the GUI camera
/// that shows the windows, both tk2d cameras. Each scene registers its own camera objects; the
/// screens read them here to cast rays, convert points and size their masks.
/// </summary>
public class Mit2DSystem
{
    /// <summary>
    /// Pointer movement, in screen pixels at the GUI camera's native height, that still counts
    /// as a tap and not as a drag.
    /// </summary>
    const float TOUCH_TOLERANCE = 10f;

    GameObject m_MainCameraObject;
    GameObject m_GUICameraObject;

    /// <summary>
    /// While true (tutorials, dialogs that move the camera themselves) the scene states do not
    /// drag or zoom the main camera.
    /// </summary>
    public bool m_LockMainCamera { get; private set; }

    public void SetMainCamera(GameObject cameraObject)
    {
        m_MainCameraObject = cameraObject;
    }

    public void SetGUICamera(GameObject cameraObject)
    {
        m_GUICameraObject = cameraObject;
    }

    public GameObject GetMainCameraObject()
    {
        return m_MainCameraObject;
    }

    public GameObject GetGUICameraObject()
    {
        return m_GUICameraObject;
    }

    public tk2dCamera GetMainCamera()
    {
        return m_MainCameraObject == null ? null : m_MainCameraObject.GetComponent<tk2dCamera>();
    }

    public tk2dCamera GetGUICamera()
    {
        return m_GUICameraObject == null ? null : m_GUICameraObject.GetComponent<tk2dCamera>();
    }

    public void LockMainCamera()
    {
        m_LockMainCamera = true;
    }

    public void UnLockMainCamera()
    {
        m_LockMainCamera = false;
    }

    /// <summary>
    /// Screen height over the GUI camera's native height: 2 on a screen twice as tall as the
    /// layout, 1 when no GUI camera is set.
    /// </summary>
    public float ResolutionRatio
    {
        get
        {
            tk2dCamera guiCamera = GetGUICamera();
            if (guiCamera == null || guiCamera.nativeResolutionHeight <= 0)
                return 1f;
            return (float)Screen.height / guiCamera.nativeResolutionHeight;
        }
    }

    public float TouchFT
    {
        get { return TOUCH_TOLERANCE * ResolutionRatio; }
    }
}
