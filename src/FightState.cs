/*
 * Runs the combat scene's camera controls each frame. A mouse or single-finger drag pans the main
 * camera, and releasing it flings the camera with an eased tween. A two-finger pinch or the scroll
 * wheel zooms while keeping the point under the fingers or cursor fixed. All camera input is
 * ignored while the camera is locked, a blocking menu or cast is active, the pointer is on the HUD
 * input collider, or combat data is missing, opening or ended. The three camera flags, the saved
 * press points and the camera snapshot carry a gesture across frames, so a pinch can hand over to
 * a drag without a jump, and every placed position is clamped to a box scaled from the current
 * zoom.
 */
using GameFramework;
using UnityEngine;
using Robot;

public class FightState : SceneState
{
    /// <summary>
    /// Set on every frame the left mouse button is held, and cleared by a pinch frame or by a
    /// release that ends a drag.
    /// </summary>
    public bool IsCameraMoving { get { return m_IsCameraMoving; } }
    public FightState(string name, string sceneName, GameApplication gameApplication)
    : base(name, sceneName, gameApplication)
    {}

    protected override System.Collections.Generic.List<string> getRequireMusics(){ return null; }

    public override void suspend()
    {
        Debug.Log("FightState.suspend");
        base.suspend();
    }

    public override void resume()
    {
        Debug.Log("FightState.resume");
        base.resume();
    }

    MapManager mapManager;
    CombatManager combatManager;

    /// <summary>
    /// Screen point where the current drag started; drag offsets are measured from here against
    /// mouseDownCameraPosition.
    /// </summary>
    int mouseDownX;
    int mouseDownY;

    /// <summary>
    /// Camera position captured at drag start; each held frame places the camera relative to this
    /// snapshot, recomputing from the start instead of adding per-frame deltas.
    /// </summary>
    Vector3 mouseDownCameraPosition;

    bool m_IsCameraMoving;
    /// <summary>
    /// Set when a press, or a finger lift that ends a pinch, starts a drag; the release fling runs
    /// only while it is set.
    /// </summary>
    bool m_IsCameraBeginMove;
    /// <summary>
    /// True during a pinch; the first pinch frame finds it false and only records the distance and
    /// centre baseline.
    /// </summary>
    bool m_IsCameraZooming;

    /// <summary>
    /// Pointer position at the previous drag frame, so on release the difference to it is the last
    /// frame's movement.
    /// </summary>
    int mouseHoldX;
    int mouseHoldY;
    /// <summary>
    /// Time of the press or hand-over; drag and fling both wait until 0.05 s have passed, so a
    /// quick click neither moves nor flings the camera.
    /// </summary>
    float lastMouseHoldTime;
    
    /// <summary>
    /// Previous pinch centre and finger distance, compared against the current frame.
    /// </summary>
    Vector2 lastTouchCenter;
    float lastTouchDist;

    public override void begin()
    {
        // Caches the managers, starts at zoom 0.5, which is the lowest value the zoom clamps
        // allow, saves game data and marks the current role as attacking.
        mapManager = Project2App.instance.mapManager;
        combatManager = Project2App.instance.combatManager;
        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = 0.5f;

        Project2App.instance.m_GameDataManager.SaveData();
        Project2App.instance.roleSystem.SetTemp_GameState(Project2App.instance.roleSystem.GetRoleData().roleDBID, ENUM_RoleGameState.ENUM_RoleGameState_Attack);
        
        Project2App.Inittk2dUIAudioManager();
    }

    public override void update()
    {
        int mouseX = (int)Input.mousePosition.x;
        int mouseY = (int)Input.mousePosition.y;

        // 按下拖曳地圖
        bool isCanMoveCamera = true;
        // GetCombatData() is tested for null before its state is read; the short-circuit of ||
        // keeps the later state checks from running on null.
        if (Project2App.instance.mit2DSystem.m_LockMainCamera
            || Project2App.instance.mapManager.IsLockInputMenuOpen()
            || combatManager.IsGodPowerCasting()
            || combatManager.IsTacticalCasting()
            || GUIHUDFight.instance.IsOnEatInputCollider()
            || Project2App.instance.combatManager.GetCombatData() == null
            || Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End
            || Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle
            )
        {
            isCanMoveCamera = false;
        }

        if (isCanMoveCamera)
        {
            // Exactly two touches take the pinch path; three or more touches skip all camera
            // input.
            if (Input.touchCount == 2)
            {
                // Zoom changes only on frames where both fingers moved.
                if (Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    Touch touch0 = Input.GetTouch(0);
                    Touch touch1 = Input.GetTouch(1);

                    float currentDist = Vector2.Distance(touch0.position, touch1.position);

                    Vector2 currCenter = (touch0.position + touch1.position) / 2;

                    // On the first pinch frame the flag is still false, so only the baseline
                    // stored below is recorded and no zoom is applied.
                    if (m_IsCameraZooming)
                    {
                        float touchDistDelta = currentDist - lastTouchDist;

                        Vector3 beforeZome = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(currCenter);

                        // Example: fingers spread 100 px, giving 0.3; at ZoomFactor 0.5 and
                        // ResolutionRatio 1 the corrections make it 0.6, so ZoomFactor goes from
                        // 0.5 to 1.1, and any result outside 0.5 to 1.5 is clamped back.
                        float zoomDelta = touchDistDelta * 0.003f;

                        float resolutionCorrection = 1 / Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
                        zoomDelta = zoomDelta * resolutionCorrection;

                        float resolutionCorrection2 = 1 / Project2App.instance.mit2DSystem.ResolutionRatio;
                        zoomDelta = zoomDelta * resolutionCorrection2;

                        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor + zoomDelta;

                        if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor > 1.5f)
                        {
                            Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = 1.5f;
                        }
                        else if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor < 0.5f)
                        {
                            Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = 0.5f;
                        }
                        

                        // The matrix is rebuilt before the second ScreenToWorldPoint so that the
                        // after-point is measured with the new zoom.
                        Project2App.instance.mit2DSystem.GetMainCamera().UpdateCameraMatrix();

                        Vector3 afterZoom = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(currCenter);

                        Vector3 diff = afterZoom - beforeZome;

                        // Moving the camera back by the difference keeps the world point under the
                        // pinch centre at the same screen spot.
                        Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position - diff;


                        // A pinch is not a drag, so the moving flag is cleared and the release
                        // fling cannot fire from it.
                        m_IsCameraMoving = false;

                        // Pinch pan runs only when the centre moved more than 5 px; the camera
                        // moves opposite to the fingers by the scaled centre movement, so the map
                        // follows them.
                        if (Vector2.Distance(lastTouchCenter, currCenter) > 5f)
                        {
                            int mouseMoveX = (int)(lastTouchCenter.x - currCenter.x);
                            int mouseMoveY = (int)(lastTouchCenter.y - currCenter.y);

                            mouseMoveX = (int)(mouseMoveX * resolutionCorrection);
                            mouseMoveY = (int)(mouseMoveY * resolutionCorrection);

                            mouseMoveX = (int)(mouseMoveX * resolutionCorrection2);
                            mouseMoveY = (int)(mouseMoveY * resolutionCorrection2);

                            // The pan limits are scaled by a factor computed from the new zoom: x
                            // stays between -1200 and 1470, and y between -230 and 1800, each
                            // times that factor.
                            float corrention = WelriNia.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                            float posX = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.x + mouseMoveX;
                            if (posX > 1470f * corrention)
                            {
                                posX = 1470f * corrention;
                            }
                            else if (posX < -1200f * corrention)
                            {
                                posX = -1200f * corrention;
                            }

                            float posY = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.y + mouseMoveY;
                            if (posY > 1800f * corrention)
                            {
                                posY = 1800f * corrention;
                            }
                            else if (posY < -230f * corrention)
                            {
                                posY = -230f * corrention;
                            }

                            Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(posX, posY, Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.z);
                        }
                    }
                    // Baseline for the next pinch frame, stored on the first frame as well.
                    m_IsCameraZooming = true;

                    lastTouchDist = currentDist;
                    lastTouchCenter = currCenter;


                }

                // When one finger lifts, the remaining finger becomes the new drag origin and hold
                // point, the camera snapshot is retaken and any tween stopped, so a single-finger
                // drag continues from here without a jump.
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
                {
                    mouseDownCameraPosition = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position;

                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        mouseDownX = (int)Input.GetTouch(1).position.x;
                        mouseDownY = (int)Input.GetTouch(1).position.y;
                    }
                    else
                    {
                        mouseDownX = (int)Input.GetTouch(0).position.x;
                        mouseDownY = (int)Input.GetTouch(0).position.y;
                    }

                    iTween.Stop(Project2App.instance.mit2DSystem.GetMainCameraObject());

                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        mouseHoldX = (int)Input.GetTouch(1).position.x;
                        mouseHoldY = (int)Input.GetTouch(1).position.y;
                    }
                    else
                    {
                        mouseHoldX = (int)Input.GetTouch(0).position.x;
                        mouseHoldY = (int)Input.GetTouch(0).position.y;
                    }

                    // Resetting the time makes the following drag wait 0.05 s, as after a fresh
                    // press.
                    lastMouseHoldTime = Time.time;

                    m_IsCameraBeginMove = true;
                    m_IsCameraZooming = false;
                }
            }
            else if (Input.touchCount < 2)
            {
                // A fresh left press stops any running fling tween and records the drag origin,
                // the camera snapshot and the press time.
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {
                    mouseDownCameraPosition = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position;


                    mouseDownX = mouseX;
                    mouseDownY = mouseY;

                    iTween.Stop(Project2App.instance.mit2DSystem.GetMainCameraObject());

                    mouseHoldX = mouseX;
                    mouseHoldY = mouseY;

                    lastMouseHoldTime = Time.time;

                    m_IsCameraBeginMove = true;
                    m_IsCameraZooming = false;
                }

                if (
                Input.GetKey(KeyCode.Mouse0)
                )
                {
                    if (Time.time - lastMouseHoldTime > 0.05f)
                    {
                        // If the pinch flag is still set when a single-pointer drag runs, the
                        // origin is re-anchored at the current pointer, so the offset is not
                        // measured from an old press.
                        if (m_IsCameraZooming)
                        {
                            mouseDownCameraPosition = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position;


                            mouseDownX = mouseX;
                            mouseDownY = mouseY;

                            iTween.Stop(Project2App.instance.mit2DSystem.GetMainCameraObject());

                            mouseHoldX = mouseX;
                            mouseHoldY = mouseY;

                            lastMouseHoldTime = Time.time;

                            m_IsCameraBeginMove = true;
                            m_IsCameraZooming = false;
                        }

                        // Example: the pointer is 40 px right of the press, with ZoomFactor 0.5
                        // and ResolutionRatio 2; 40 becomes 80 and then 40, so the camera sits 40
                        // units left of its snapshot. Each step truncates to int.
                        int mouseMoveX = mouseX - mouseDownX;
                        int mouseMoveY = mouseY - mouseDownY;

                        float resolutionCorrection = 1 / Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
                        mouseMoveX = (int)(mouseMoveX * resolutionCorrection);
                        mouseMoveY = (int)(mouseMoveY * resolutionCorrection);

                        float resolutionCorrection2 = 1 / Project2App.instance.mit2DSystem.ResolutionRatio;
                        mouseMoveX = (int)(mouseMoveX * resolutionCorrection2);
                        mouseMoveY = (int)(mouseMoveY * resolutionCorrection2);

                        float corrention = WelriNia.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                        float posX = mouseDownCameraPosition.x - mouseMoveX;
                        if (posX > 1470f * corrention)
                        {
                            posX = 1470f * corrention;
                        }
                        else if (posX < -1200f * corrention)
                        {
                            posX = -1200f * corrention;
                        }

                        float posY = mouseDownCameraPosition.y - mouseMoveY;
                        if (posY > 1800f * corrention)
                        {
                            posY = 1800f * corrention;
                        }
                        else if (posY < -230f * corrention)
                        {
                            posY = -230f * corrention;
                        }

                        // Drag and scroll always set z to -1000.
                        Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(posX, posY, -1000f);

                        // Updated on every drag frame, so at release it holds the previous frame's
                        // position.
                        mouseHoldX = mouseX;
                        mouseHoldY = mouseY;
                    }

                    // Set even before the 0.05 s wait has passed, so a short click still reaches
                    // the release check.
                    m_IsCameraMoving = true;
                }

                // The fling runs only for a drag begun by a press and only while no pinch is
                // active.
                if (
                m_IsCameraMoving
                && (
                Input.GetKeyUp(KeyCode.Mouse0)
                )
                && m_IsCameraBeginMove
                && !m_IsCameraZooming
                )
                {
                    if (Time.time - lastMouseHoldTime > 0.05f)
                    {
                        // The last frame's movement is doubled and scaled like the drag. For
                        // example, 10 px at ZoomFactor 1 and ratio 1 sends the camera 20 units the
                        // other way. The target is clamped to the box shrunk by 200 times the
                        // factor on each side, and it is reached by a 0.5 s easeOutCirc tween
                        // named MoveCamera.
                        int mouseMoveX = (mouseX - mouseHoldX) * 2;
                        int mouseMoveY = (mouseY - mouseHoldY) * 2;

                        float resolutionCorrection = 1 / Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
                        mouseMoveX = (int)(mouseMoveX * resolutionCorrection);
                        mouseMoveY = (int)(mouseMoveY * resolutionCorrection);

                        float resolutionCorrection2 = 1 / Project2App.instance.mit2DSystem.ResolutionRatio;
                        mouseMoveX = (int)(mouseMoveX * resolutionCorrection2);
                        mouseMoveY = (int)(mouseMoveY * resolutionCorrection2);

                        float corrention = WelriNia.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                        float posX = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.x - mouseMoveX;
                        if (posX > 1470f * corrention - 200 * corrention)
                        {
                            posX = 1470f * corrention - 200 * corrention;
                        }
                        else if (posX < -1200f * corrention + 200 * corrention)
                        {
                            posX = -1200f * corrention + 200 * corrention;
                        }

                        float posY = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.y - mouseMoveY;
                        if (posY > 1800f * corrention - 200 * corrention)
                        {
                            posY = 1800f * corrention - 200 * corrention;
                        }
                        else if (posY < -230f * corrention + 200 * corrention)
                        {
                            posY = -230f * corrention + 200 * corrention;
                        }

                        iTween.MoveTo(Project2App.instance.mit2DSystem.GetMainCameraObject(), iTween.Hash("name", "MoveCamera",
                                                                                                                   "x", posX,
                                                                                                                   "y", posY,
                                                                                                                   "time", 0.5f,
                                                                                                                   "easetype", iTween.EaseType.easeOutCirc));
                    }

                    // Both flags clear even when the fling was skipped for a short click.
                    m_IsCameraMoving = false;
                    m_IsCameraBeginMove = false;
                }

                // Scroll up zooms in by a fixed 0.1 while the factor is below 1.5, ignoring
                // ResolutionRatio, then re-anchors on the cursor and clamps to the box.
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    Vector3 beforeZome = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

                    if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor < 1.5f)
                    {
                        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor + 0.1f;
                    }

                    Project2App.instance.mit2DSystem.GetMainCamera().UpdateCameraMatrix();

                    Vector3 afterZoom = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

                    Vector3 diff = afterZoom - beforeZome;

                    Vector3 posStart = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position - diff;



                    float corrention = WelriNia.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                    float posX = posStart.x;
                    if (posX > 1470f * corrention)
                    {
                        posX = 1470f * corrention;
                    }
                    else if (posX < -1200f * corrention)
                    {
                        posX = -1200f * corrention;
                    }

                    float posY = posStart.y;
                    if (posY > 1800f * corrention)
                    {
                        posY = 1800f * corrention;
                    }
                    else if (posY < -230f * corrention)
                    {
                        posY = -230f * corrention;
                    }

                    Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(posX, posY, -1000f);
                }

                // Scroll down steps out by 0.1 while the factor is above 0.5, with the same
                // anchoring and clamping.
                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    Vector3 beforeZome = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

                    if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor > 0.5f)
                    {
                        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor - 0.1f;
                    }

                    Project2App.instance.mit2DSystem.GetMainCamera().UpdateCameraMatrix();

                    Vector3 afterZoom = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

                    Vector3 diff = afterZoom - beforeZome;

                    Vector3 posStart = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position - diff;



                    float corrention = WelriNia.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                    float posX = posStart.x;
                    if (posX > 1470f * corrention )
                    {
                        posX = 1470f * corrention ;
                    }
                    else if (posX < -1200f * corrention )
                    {
                        posX = -1200f * corrention ;
                    }

                    float posY = posStart.y;
                    if (posY > 1800f * corrention )
                    {
                        posY = 1800f * corrention ;
                    }
                    else if (posY < -230f * corrention )
                    {
                        posY = -230f * corrention ;
                    }

                    Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(posX, posY, -1000f);
                }


            }

        }

        // Debug

        if (Input.GetKeyDown(KeyCode.Return) 
            || Input.GetKeyDown(KeyCode.KeypadEnter)
            )
        {
            // Enter works regardless of the camera checks: it opens the GM command window and
            // focuses its text field if hidden, and flips isGMMode on every press.
            if (!Singleton<GUIGMCommand>.instance.gameObject.activeSelf)
            {
                Singleton<GUIGMCommand>.instance.Open();
                Singleton<GUIGMCommand>.instance.m_TextInput.SetFocus();
            }
            bool onOff = !isGMMode;
            isGMMode = onOff;
        }
    }

    bool isGMMode = false;

    public override void end()
    {
        base.end();
    }
}
