using GameFramework;
using UnityEngine;
using Robot;

/// <summary>
/// Game state for the city map. MapManager enters it once the map is built. Each frame a mouse
/// drag pans the main camera, a release throws it on, and the scroll wheel zooms around the cursor.
/// </summary>
public class MainState : SceneState
{
    public bool IsCameraMoving { get { return m_IsCameraMoving; } }

    int mouseDownX;
    int mouseDownY;
    int mouseHoldX;
    int mouseHoldY;
    float lastMouseHoldTime;
    Vector3 mouseDownCameraPosition;
    bool m_IsCameraMoving;
    bool m_IsCameraBeginMove;

    public MainState(string name, string sceneName, GameApplication gameApplication)
    : base(name, sceneName, gameApplication)
    {}

    protected override System.Collections.Generic.List<string> getRequireMusics() { return null; }

    public override void begin()
    {
        base.begin();
        Project2App.instance.roleSystem.SetTemp_GameState(Project2App.instance.roleSystem.GetRoleData().roleDBID, ENUM_RoleGameState.ENUM_RoleGameState_Farm);
        Project2App.Inittk2dUIAudioManager();
    }

    /// <summary>
    /// MapManager clears the flag when it takes the pointer (moving a unit, editing roads), so the
    /// release that follows throws no camera.
    /// </summary>
    public void SetIsCameraMovingFlag(bool value)
    {
        m_IsCameraMoving = value;
    }

    /// <summary>
    /// Makes the given pointer position the new drag anchor, as a fresh press would.
    /// </summary>
    public void SetMouseDown(int x, int y)
    {
        mouseDownCameraPosition = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position;
        mouseDownX = x;
        mouseDownY = y;
        mouseHoldX = x;
        mouseHoldY = y;
        lastMouseHoldTime = Time.time;
        iTween.Stop(Project2App.instance.mit2DSystem.GetMainCameraObject());
        m_IsCameraBeginMove = true;
    }

    public override void update()
    {
        base.update();
        Project2App app = Project2App.instance;
        if (app.mit2DSystem.m_LockMainCamera || app.mapManager == null || app.mapManager.IsLockInputMenuOpen())
        {
            return;
        }
        int mouseX = (int)Input.mousePosition.x;
        int mouseY = (int)Input.mousePosition.y;
        GameObject cameraObject = app.mit2DSystem.GetMainCameraObject();

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            SetMouseDown(mouseX, mouseY);
        }
        // Holds of 0.05 seconds or less do not move the camera, so a tap does not shift the map.
        if (Input.GetKey(KeyCode.Mouse0) && m_IsCameraBeginMove)
        {
            if (Time.time - lastMouseHoldTime > 0.05f)
            {
                Vector2 move = ScaleMove(mouseX - mouseDownX, mouseY - mouseDownY);
                cameraObject.transform.position = ClampPosition(mouseDownCameraPosition.x - move.x, mouseDownCameraPosition.y - move.y, 0f);
                mouseHoldX = mouseX;
                mouseHoldY = mouseY;
                m_IsCameraMoving = true;
            }
        }
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            // The last-frame movement, doubled, is the throw distance; it eases out in 0.5 s.
            if (m_IsCameraMoving && m_IsCameraBeginMove && Time.time - lastMouseHoldTime > 0.05f)
            {
                Vector2 move = ScaleMove((mouseX - mouseHoldX) * 2, (mouseY - mouseHoldY) * 2);
                Vector3 target = ClampPosition(cameraObject.transform.position.x - move.x, cameraObject.transform.position.y - move.y, 200f);
                iTween.MoveTo(cameraObject, iTween.Hash("name", "MoveCamera", "x", target.x, "y", target.y, "time", 0.5f, "easetype", iTween.EaseType.easeOutCirc));
            }
            m_IsCameraMoving = false;
            m_IsCameraBeginMove = false;
        }

        // Each wheel step zooms by 0.1 between 0.5 and 1.5, keeping the point under the cursor.
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0f)
        {
            Camera camera = app.mit2DSystem.GetMainCamera().GetComponent<Camera>();
            Vector3 beforeZoom = camera.ScreenToWorldPoint(Input.mousePosition);
            app.mit2DSystem.GetMainCamera().ZoomFactor = Mathf.Clamp(app.mit2DSystem.GetMainCamera().ZoomFactor + (wheel > 0f ? 0.1f : -0.1f), 0.5f, 1.5f);
            app.mit2DSystem.GetMainCamera().UpdateCameraMatrix();
            Vector3 pos = cameraObject.transform.position - (camera.ScreenToWorldPoint(Input.mousePosition) - beforeZoom);
            cameraObject.transform.position = ClampPosition(pos.x, pos.y, 0f);
        }
    }

    /// <summary>
    /// Screen pixels to world units: at zoom 0.5 a 100 pixel drag moves the camera 200 units.
    /// </summary>
    Vector2 ScaleMove(int moveX, int moveY)
    {
        float correction = 1 / Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor / Project2App.instance.mit2DSystem.ResolutionRatio;
        return new Vector2((int)(moveX * correction), (int)(moveY * correction));
    }

    /// <summary>
    /// Pan limits are x from -1200 to 1470 and y from -230 to 1800, scaled by the zoom-dependent
    /// factor and pulled in by margin units on each side.
    /// </summary>
    Vector3 ClampPosition(float posX, float posY, float margin)
    {
        float c = WelriNia.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);
        posX = Mathf.Clamp(posX, (-1200f + margin) * c, (1470f - margin) * c);
        posY = Mathf.Clamp(posY, (-230f + margin) * c, (1800f - margin) * c);
        return new Vector3(posX, posY, -1000f);
    }

    public override void end()
    {
        base.end();
        m_IsCameraMoving = false;
        m_IsCameraBeginMove = false;
    }
}
