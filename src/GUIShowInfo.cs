/*
 * Shows a floating info panel beside a chosen HUD object, made of a small show button, a drag bar
 * and a scrollable text area. SetPos places the button beside the anchor on the requested side. It
 * then places the panel off the button, flipping to the opposite side or shifting it vertically
 * when it would leave the 0..1024 by 0..768 range. Finally it puts the drag bar on top of the
 * panel and parents the panel under it. SetBuildingData and SetCitizenData fill the text from role
 * data. A right click outside every part closes the menu, unless sticky mode keeps the panel up.
 */
using UnityEngine;
using TMPro;
using System;
using Robot;

[PrefabAttribute("Prefabs/HUD/Menu/ShowInfoMenu")]
public class GUIShowInfo : Singleton<GUIShowInfo> {
    /// <summary>
    /// Drag bar that carries the panel. After ProcessDragContent the scrollable area is its child,
    /// so hiding it also hides the panel.
    /// </summary>
    public tk2dUIItem m_DragContent;
    /// <summary>
    /// Small button placed at the anchor by SetMainPos; clicking it toggles the drag bar and panel.
    /// The extents of its ButtonGraphic child sprite drive both layout passes.
    /// </summary>
    public tk2dUIItem m_ButtonShowInfo;
    /// <summary>
    /// The panel itself. Its BoxCollider size is used as the panel size for placement and edge
    /// checks.
    /// </summary>
    public tk2dUIScrollableArea m_ScrollableAreaShowInfo;
    public TextMeshPro m_TextShowInfo;
	
    public tk2dUIToggleControl m_ToggleControlSticky;

    /// <summary>
    /// Anchor object given to SetPos. Update and SetMainPos read it, so both need SetPos to have
    /// run with a non-null object.
    /// </summary>
    private GameObject m_refGameObject = null;

    /// <summary>
    /// Requested side. SetShowInfoPos may overwrite it with the opposite side, so after SetPos it
    /// holds the side actually used.
    /// </summary>
    private ENUM_ShowInfoPlaceOrientation m_PlaceOrientation;

	/// <summary>
	/// When true, Close only hides the button, and SetShowInfoPos and ProcessDragContent return at
	/// once. The panel stays where it was while SetMainPos still moves the button.
	/// </summary>
	public bool m_Sticky = false;

    protected virtual void Awake() {
	}
    void Start() {
        this.InitPos();
		
        m_ButtonShowInfo.OnClickUIItem += OnShowButtonClick;

        GameDataManager tGDM = Project2App.instance.m_GameDataManager;
        // The toggle's start state comes from the saved system data. The handler is attached
        // afterwards, so this assignment does not pass through OnStickyToggleButtonToggle, and
        // m_Sticky stays false until the user toggles.
        m_ToggleControlSticky.IsOn = (tGDM.m_GameSystemData.bSaveAccountName);
        m_ToggleControlSticky.OnToggle += OnStickyToggleButtonToggle;
    }

    void Update() {
        // Reacts only to a right mouse press while the menu is active. The ray comes from the GUI
        // camera so that it lines up with the HUD colliders.
        if ( gameObject.activeInHierarchy &&
             Input.GetKeyDown( KeyCode.Mouse1 ) ) {
            Camera fromCamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>();
            Ray inputRay = fromCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            // Closes only when the ray misses all four colliders; the && chain stops at the first
            // hit. Each part must carry a BoxCollider, and the anchor check needs SetPos to have
            // set m_refGameObject.
            if ( !m_DragContent.GetComponent<BoxCollider>().Raycast(inputRay, out hitInfo, float.PositiveInfinity) &&
                 !m_ButtonShowInfo.GetComponent<BoxCollider>().Raycast(inputRay, out hitInfo, float.PositiveInfinity) &&
                 !m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().Raycast(inputRay, out hitInfo, float.PositiveInfinity) &&
                 !m_refGameObject.GetComponent<BoxCollider>().Raycast(inputRay, out hitInfo, float.PositiveInfinity) ){
                Close();
            }
        }
    }
    public override void Open() {
        // Reactivates the button first, because a sticky Close hides it without closing the menu.
        m_ButtonShowInfo.gameObject.SetActive( true );
        base.Open();
    }
    public override void Close() {
        if ( m_Sticky ) {
            m_ButtonShowInfo.gameObject.SetActive( false );
            return;
        }
        base.Close();
    }
    public override void CloseEX() {
        base.CloseEX();
    }
    public void SetDragContentVisible( bool bShow ) {
        m_DragContent.gameObject.SetActive( bShow );
    }
    public void SetScrollableAreaShowInfoVisible( bool bShow ) {
        m_ScrollableAreaShowInfo.gameObject.SetActive( bShow );
    }
    /// <summary>
    /// A null anchor leaves the previous placement untouched. The order matters: the panel is
    /// positioned from the button's new local position, and the drag bar from the panel's.
    /// </summary>
    public void SetPos( GameObject refGameObject, ENUM_ShowInfoPlaceOrientation emPlaceOrientation ) {
        if ( refGameObject == null )
            return;
        m_refGameObject = refGameObject;
        m_PlaceOrientation = emPlaceOrientation;
        SetMainPos();
        SetShowInfoPos( true );
        ProcessDragContent();
    }
	
	private void SetMainPos() {
        // Parenting the button under this object puts it in the same local frame as the panel,
        // which SetShowInfoPos relies on. Setting Transform.parent keeps the world position, so
        // this alone does not move it.
        m_ButtonShowInfo.transform.parent = gameObject.transform;
		
        // The anchor's half-size comes from the first source present: a ButtonGraphic child's
        // sliced sprite, the anchor's own sliced sprite, its sprite's untrimmed bounds, its
        // BoxCollider, or a fixed 20. Every choice is multiplied by m_MitHUDScale.
        tk2dSlicedSprite tk2dSlicedSprite = null;
        // A ButtonGraphic child without a tk2dSlicedSprite leaves the variable null, so the later
        // sources are tried.
        if( m_refGameObject.transform.Find("ButtonGraphic") )
            tk2dSlicedSprite = m_refGameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite refSlicedSprite = m_refGameObject.GetComponent<tk2dSlicedSprite>();
        tk2dSprite tk2dSprite = m_refGameObject.GetComponent<tk2dSprite>();
        BoxCollider boxCollider = m_refGameObject.GetComponent<BoxCollider>();
		// Extents are already half the graphic size, so the later fExtents/2 adds a quarter of the
		// button size.
		float fExtentsX = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
        float fExtentsY = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.y;
        Vector3 objPos = new Vector3();
		
		switch ( m_PlaceOrientation )
        {
            case ENUM_ShowInfoPlaceOrientation.UP:
            {
                // Example: anchor at y 300, sliced height 80, scale 1 and button extent y 16 give
                // 300 + 40 + 8 = 348. The x value follows the anchor, and z stays on this object's
                // plane.
                objPos.y = m_refGameObject.transform.position.y;
                if( tk2dSlicedSprite )
                    objPos.y += tk2dSlicedSprite.dimensions.y / 2 * Project2App.instance.m_MitHUDScale;
                else if( refSlicedSprite != null )
                    objPos.y += refSlicedSprite.dimensions.y / 2 * Project2App.instance.m_MitHUDScale;
                else if ( tk2dSprite != null )
					objPos.y += (tk2dSprite.CurrentSprite.GetUntrimmedBounds().size / 2 * Project2App.instance.m_MitHUDScale).y;
                else if ( boxCollider != null )
                    objPos.y += boxCollider.size.y / 2 * Project2App.instance.m_MitHUDScale;
                else
                    objPos.y += 20 * Project2App.instance.m_MitHUDScale;
                objPos.y += fExtentsY/2 * Project2App.instance.m_MitHUDScale;
                objPos.x = m_refGameObject.transform.position.x;
                objPos.z = gameObject.transform.position.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Right:
            {
                // Same scheme as UP along x: the button sits just right of the anchor's right
                // edge, level with its centre.
                objPos.x = m_refGameObject.transform.position.x;
                if( tk2dSlicedSprite )
                    objPos.x += tk2dSlicedSprite.dimensions.x / 2 * Project2App.instance.m_MitHUDScale;
                else if( refSlicedSprite != null )
                    objPos.x += refSlicedSprite.dimensions.x / 2 * Project2App.instance.m_MitHUDScale;
                else if ( tk2dSprite != null )
					objPos.x += (tk2dSprite.CurrentSprite.GetUntrimmedBounds().size / 2 * Project2App.instance.m_MitHUDScale).x;
                else if ( boxCollider != null )
                    objPos.x += boxCollider.size.x / 2 * Project2App.instance.m_MitHUDScale;
                else
                    objPos.x += 20 * Project2App.instance.m_MitHUDScale;
                objPos.x += fExtentsX/2 * Project2App.instance.m_MitHUDScale;
                objPos.y = m_refGameObject.transform.position.y;
                objPos.z = gameObject.transform.position.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Down:
            {
                // Mirror of UP. It subtracts instead, so the button sits below the anchor's bottom
                // edge.
                objPos.y = m_refGameObject.transform.position.y;
                if( tk2dSlicedSprite )
                    objPos.y -= tk2dSlicedSprite.dimensions.y / 2 * Project2App.instance.m_MitHUDScale;
                else if( refSlicedSprite != null )
                    objPos.y -= refSlicedSprite.dimensions.y / 2 * Project2App.instance.m_MitHUDScale;
                else if ( tk2dSprite != null )
					objPos.y -= (tk2dSprite.CurrentSprite.GetUntrimmedBounds().size / 2 * Project2App.instance.m_MitHUDScale).y;
                else if ( boxCollider != null )
                    objPos.y -= boxCollider.size.y / 2 * Project2App.instance.m_MitHUDScale;
                else
                    objPos.y -= 20 * Project2App.instance.m_MitHUDScale;
                objPos.y -= fExtentsY/2 * Project2App.instance.m_MitHUDScale;
                objPos.x = m_refGameObject.transform.position.x;
                objPos.z = gameObject.transform.position.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Left:
            {
                // Mirror of Right: the button sits left of the anchor's left edge.
                objPos.x = m_refGameObject.transform.position.x;
                if( tk2dSlicedSprite )
                    objPos.x -= tk2dSlicedSprite.dimensions.x / 2 * Project2App.instance.m_MitHUDScale;
                else if( refSlicedSprite != null )
                    objPos.x -= refSlicedSprite.dimensions.x / 2 * Project2App.instance.m_MitHUDScale;
                else if ( tk2dSprite != null )
					objPos.x -= (tk2dSprite.CurrentSprite.GetUntrimmedBounds().size / 2 * Project2App.instance.m_MitHUDScale).x;
                else if ( boxCollider != null )
                    objPos.x -= boxCollider.size.x / 2 * Project2App.instance.m_MitHUDScale;
                else
                    objPos.x -= 20 * Project2App.instance.m_MitHUDScale;
                objPos.x -= fExtentsX/2 * Project2App.instance.m_MitHUDScale;
                objPos.y = m_refGameObject.transform.position.y;
                objPos.z = gameObject.transform.position.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Original:
            {
                // The button goes on the anchor's centre, and only z is replaced.
                objPos = m_refGameObject.transform.position;
                objPos.z = gameObject.transform.position.z;
                break;
            }
        }
        m_ButtonShowInfo.transform.position = objPos;
    }

    private void SetShowInfoPos( bool bFirst ) {
        // Sticky mode keeps the panel where it was; the recursive calls below also stop here.
        if ( m_Sticky )
            return;
        // The panel may still be a child of the drag bar from an earlier ProcessDragContent.
        // Reparenting it here makes its localPosition share the button's frame.
        m_ScrollableAreaShowInfo.transform.parent = gameObject.transform;

        float fExtentsX = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
        float fExtentsY = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.y;
        
        float fScrollableAreaShowInfoX = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size.x;
        float fScrollableAreaShowInfoY = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size.y;

        // 處理所有顯示方式的Pos
        Vector3 localPos = new Vector3();
        // Every side shifts the panel right of the button except Left, which shifts it left. UP
        // puts the panel's bottom edge at the button centre minus half its extent, so the panel
        // grows upward; every other side puts its top edge at the button centre plus half its
        // extent, so it grows downward. Example for Right: button at (100,200), extents (16,16)
        // and a 300 by 400 panel give x = 100+8+150 = 258 and y = 200+8-200 = 8.
        switch ( m_PlaceOrientation )
        {
            case ENUM_ShowInfoPlaceOrientation.UP:
            {
                localPos = m_ButtonShowInfo.transform.localPosition;
                localPos.x += fExtentsX / 2;
                localPos.x += fScrollableAreaShowInfoX / 2;
                localPos.y -= fExtentsY / 2;
                localPos.y += fScrollableAreaShowInfoY / 2;
                localPos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Right:
            {
                localPos = m_ButtonShowInfo.transform.localPosition;
                localPos.x += fExtentsX / 2;
                localPos.x += fScrollableAreaShowInfoX / 2;
                localPos.y += fExtentsY / 2;
                localPos.y -= fScrollableAreaShowInfoY / 2;
                localPos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Down:
            {
                localPos = m_ButtonShowInfo.transform.localPosition;
                localPos.x += fExtentsX / 2;
                localPos.x += fScrollableAreaShowInfoX / 2;
                localPos.y += fExtentsY / 2;
                localPos.y -= fScrollableAreaShowInfoY / 2;
                localPos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Left:
            {
                localPos = m_ButtonShowInfo.transform.localPosition;
                localPos.x -= fExtentsX / 2;
                localPos.x -= fScrollableAreaShowInfoX / 2;
                localPos.y += fExtentsY / 2;
                localPos.y -= fScrollableAreaShowInfoY / 2;
                localPos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
                break;
            }
            case ENUM_ShowInfoPlaceOrientation.Original:
            {
                localPos = m_ButtonShowInfo.transform.localPosition;
                localPos.x += fExtentsX / 2;
                localPos.x += fScrollableAreaShowInfoX / 2;
                localPos.y += fExtentsY / 2;
                localPos.y -= fScrollableAreaShowInfoY / 2;
                localPos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
                break;
            }
        }
        m_ScrollableAreaShowInfo.transform.localPosition = localPos;

        // These are the panel's edges in the coordinates of this object's parent, found by adding
        // this object's local offset. They are compared with 0..1024 across and 0..768 up, and the
        // values from this first placement are reused below even after a flip.
        float fExtentsTop = gameObject.transform.localPosition.y + localPos.y + fScrollableAreaShowInfoY / 2;
        float fExtentsBottom = gameObject.transform.localPosition.y + localPos.y - fScrollableAreaShowInfoY / 2;
        float fExtentsLeft = gameObject.transform.localPosition.x + localPos.x - fScrollableAreaShowInfoX / 2;
        float fExtentsRight = gameObject.transform.localPosition.x + localPos.x + fScrollableAreaShowInfoX / 2;;
        // Only the first pass may flip. The recursive call passes false, so a flip happens at most
        // once and the new side is never flipped back.
        if ( bFirst ) {
            switch ( m_PlaceOrientation )
            {
                case ENUM_ShowInfoPlaceOrientation.UP:
                {
                    // On overflow past the top, switch to Down and redo the button, panel and drag
                    // bar for the new side.
                    if ( fExtentsTop > 768 ) {
                        m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.Down;
                        SetMainPos();
                        SetShowInfoPos( false );
                        ProcessDragContent();
                    }
                    break;
                }
                case ENUM_ShowInfoPlaceOrientation.Right:
                {
                    // Right flips to Left when the right edge passes 1024. Down and Left below do
                    // the same against 0 at the bottom and on the left.
                    if ( fExtentsRight > 1024 ) {
                        m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.Left;
                        SetMainPos();
                        SetShowInfoPos( false );
                        ProcessDragContent();
                    }
                    break;
                }
                case ENUM_ShowInfoPlaceOrientation.Down:
                {
                    if ( fExtentsBottom < 0 ) {
                        m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.UP;
                        SetMainPos();
                        SetShowInfoPos( false );
                        ProcessDragContent();
                    }
                    break;
                }
                case ENUM_ShowInfoPlaceOrientation.Left:
                {
                    if ( fExtentsLeft < 0 ) {
                        m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.Right;
                        SetMainPos();
                        SetShowInfoPos( false );
                        ProcessDragContent();
                    }
                    break;
                }
                case ENUM_ShowInfoPlaceOrientation.Original:
                {
                    // Original never flips; it only moves the panel vertically. It grows up from
                    // the button when the bottom is below 0, or grows down when the top passes
                    // 768; the bottom check wins when both apply.
                    if ( fExtentsBottom < 0 ) {
                        localPos.y = ( m_ButtonShowInfo.transform.localPosition.y );
                        localPos.y -= fExtentsY / 2;
                        localPos.y += fScrollableAreaShowInfoY / 2;
                    } else if ( fExtentsTop > 768 ) {
                        localPos.y = ( m_ButtonShowInfo.transform.localPosition.y );
                        localPos.y += fExtentsY / 2;
                        localPos.y -= fScrollableAreaShowInfoY / 2;
                    }
                    m_ScrollableAreaShowInfo.transform.localPosition = localPos;
                    break;
                }
            }

            // Runs after any flip, so it tests the side now in use. Right, Left and Original get
            // the same vertical clamp, using the edges measured before the flip; Right and Left
            // share those values because their y formula is the same.
            if ( m_PlaceOrientation == ENUM_ShowInfoPlaceOrientation.Right ||
                 m_PlaceOrientation == ENUM_ShowInfoPlaceOrientation.Left ||
                 m_PlaceOrientation == ENUM_ShowInfoPlaceOrientation.Original ) {
                // A flip's ProcessDragContent has made the panel a child of the drag bar, so it is
                // moved back before its localPosition is read.
                m_ScrollableAreaShowInfo.transform.parent = gameObject.transform;
                localPos = m_ScrollableAreaShowInfo.transform.localPosition;
                if ( fExtentsBottom < 0 ) {
                    localPos.y = ( m_ButtonShowInfo.transform.localPosition.y );
                    localPos.y -= fExtentsY / 2;
                    localPos.y += fScrollableAreaShowInfoY / 2;
                } else if ( fExtentsTop > 768 ) {
                    localPos.y = ( m_ButtonShowInfo.transform.localPosition.y );
                    localPos.y += fExtentsY / 2;
                    localPos.y -= fScrollableAreaShowInfoY / 2;
                }
                m_ScrollableAreaShowInfo.transform.localPosition = localPos;
                // The drag bar must follow the clamped panel, and ProcessDragContent ends by
                // parenting the panel to the drag bar again.
                ProcessDragContent();
            }
        }
    }

    private void ProcessDragContent() {
        // Sticky mode leaves the drag bar and the panel hierarchy as they are.
        if ( m_Sticky )
            return;
        // The panel must be under this object so that its localPosition is comparable with the
        // drag bar's.
        m_ScrollableAreaShowInfo.transform.parent = gameObject.transform;
        Vector2 size = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size;
        float tScrollableAreaShowInfoxHeight = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size.y;
        Vector2 dimensionsDrag = m_DragContent.transform.Find("SlicedSpriteDrag").GetComponent<tk2dSlicedSprite>().dimensions;
        float tDragContentHeight = m_DragContent.transform.Find("SlicedSpriteDrag").GetComponent<tk2dSlicedSprite>().dimensions.y;
        Vector3 objPos = new Vector3();
        objPos = m_ScrollableAreaShowInfo.transform.localPosition;
        // The drag bar's centre goes half the panel height plus half its own height above the
        // panel centre, so it sits on the panel's top edge. Example: panel y 8 and height 400 with
        // drag height 40 give 8 + 200 + 20 = 228.
        objPos.y += tScrollableAreaShowInfoxHeight / 2 + tDragContentHeight / 2;
        objPos.z = m_DragContent.transform.localPosition.z;
        m_DragContent.transform.localPosition = objPos;
        // Making the panel a child of the drag bar lets dragging move both, and lets
        // SetDragContentVisible hide both; the reparent keeps the world position.
        m_ScrollableAreaShowInfo.transform.parent = m_DragContent.transform;
    }

    /// <summary>
    /// Builds the text for one building from role data and its unit template. A missing building or
    /// missing template shows the Null Data!! text instead.
    /// </summary>
    public void SetBuildingData(int GUID) {
        if ( Project2App.instance == null )
            return;
        S_BuildingData refBuildData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue( GUID, out refBuildData );
        if ( refBuildData == null ) {
            m_TextShowInfo.text = "Null Data!!";
            return;
        }
        S_Unit_Tmp refUnitTmp = GameDataDB.UnitDB.GetData( refBuildData.tmpID );
        if ( refUnitTmp == null ) {
            m_TextShowInfo.text = "Null Data!!";
            return;
        }
        // Every label is preceded by strY and every value by strX, as inline markers for the text
        // component.
        string strX = "^0";
        string strY = "^1";
        string tString;
        tString = ( strY + "iGUID: " + strX + refBuildData.guid + "\n" +
                    strY + "iBuildingID: " + strX + refBuildData.tmpID + "\n" +
                    strY + "x: " + strX + refBuildData.x + "\n" +
                    strY + "y: " + strX + refBuildData.y + "\n" +
                    strY + "emType: " + strX + refUnitTmp.Type + "\n" +
                    strY + "tCreateTime: " + strX + refBuildData.createTime + "\n" +
                    strY + "iLevel: " + strX + refUnitTmp.Level + "\n" +
                    strY + "emState: " + strX + refBuildData.state + "\n" +
                    strY + "tBuffEndTime: " + strX + refBuildData.buffEndTime );
        // GUID 0 always gets the castle lines, whatever its template type. Other GUIDs choose by
        // type, and types without a case get only the shared lines.
        if ( refBuildData.guid == 0 ) {
            tString += "\n" + strY + "spaceExpand_Worker: " + strX + refBuildData.castle.spaceExpand_Worker +
                        "\n" + strY + "spaceExpand_Citizen: " + strX + refBuildData.castle.spaceExpand_Citizen +
                        "\n" + strY + "spaceExpand_BarrackStarLv: " + strX + refBuildData.castle.spaceExpand_BarrackStarLv;
        }
        else {
            switch ( refUnitTmp.Type )
            {
                case ENUM_UnitType.ENUM_UnitType_Castle:
                {
                    tString += "\n" + strY + "spaceExpand_Worker: " + strX + refBuildData.castle.spaceExpand_Worker +
                                "\n" + strY + "spaceExpand_Citizen: " + strX + refBuildData.castle.spaceExpand_Citizen +
                                "\n" + strY + "spaceExpand_BarrackStarLv: " + strX + refBuildData.castle.spaceExpand_BarrackStarLv;
                    break;
                }
                case ENUM_UnitType.ENUM_UnitType_Bunker:
                {
                    // The loop count is fixed at three, so the bunker arrays must hold at least
                    // three entries.
                    for ( int i = 0; i < 3; ++i ) {
                        tString += "\n" + strY + "citizenGUID[" + i + "]: " + strX + refBuildData.bunker.citizenGUID[i];
                    }
                    for ( int i = 0; i < 3; ++i ) {
                        tString += "\n" + strY + "defPosIndex[" + i + "]: " + strX + refBuildData.bunker.defPosIndex[i];
                    }
                    break;
                }
                // Gold and SP share the business record: three citizen GUIDs, then its start time.
                case ENUM_UnitType.ENUM_UnitType_Gold:
                case ENUM_UnitType.ENUM_UnitType_SP:
                {
                    for ( int i = 0; i < 3; ++i ) {
                        tString += "\n" + strY + "iCitizenGUID[" + i + "]: " + strX + refBuildData.business.citizenGUID[i];
                    }
                    tString += "\n" + strY + "tStartTime: " + strX + refBuildData.business.startTime;
                    break;
                }
            }
        }
        m_TextShowInfo.text = tString;
    }
    /// <summary>
    /// Needs both the stored citizen record and the temporary record under the same GUID. If either
    /// is missing, the text shows Null Data!!.
    /// </summary>
    public void SetCitizenData(int GUID) {
        if ( Project2App.instance == null )
            return;
        S_CitizenData refCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue( GUID, out refCitizenData );
        if ( refCitizenData == null ) {
            m_TextShowInfo.text = "Null Data!!";
            return;
        }
        S_TempCitizenData refTempCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue( GUID, out refTempCitizenData );
        if ( refTempCitizenData == null ) {
            m_TextShowInfo.text = "Null Data!!";
            return;
        }
        string strX = "^0";
        string strY = "^1";
        string tString;
        // Stored fields come first, then current hp and the final computed attributes; the bare
        // newlines split the stats into groups.
        tString = ( strY + "guid: " + strX + GUID + "\n" +
                    strY + "citizenID: " + strX + refCitizenData.tmpID + "\n" +
                    strY + "normalLV: " + strX + refCitizenData.normalLV + "\n" +
                    strY + "exp: " + strX + refCitizenData.exp + "\n" +
                    strY + "bunkerGUID: " + strX + refCitizenData.bunkerGUID + "\n" +
                    strY + "bizGUID: " + strX + refCitizenData.bizGUID + "\n" +
                    
                    "\n" + 
                    
                    strY + "hp: " + strX + refTempCitizenData.hp + "\n" +
                    strY + "maxHP: " + strX + refTempCitizenData.citizenAttr.final.maxHP + "\n" +
                    strY + "attack: " + strX + refTempCitizenData.citizenAttr.final.attack + "\n" +
                    strY + "defense: " + strX + refTempCitizenData.citizenAttr.final.defense + "\n" +
                    
                    "\n" + 
                    
                    strY + "physicalAtk_Per: " + strX + refTempCitizenData.citizenAttr.final.physicalAtk_Per + "\n" +
                    strY + "magicAtk_Per: " + strX + refTempCitizenData.citizenAttr.final.magicAtk_Per + "\n" +
                    strY + "groundAtk_Per: " + strX + refTempCitizenData.citizenAttr.final.groundAtk_Per + "\n" +
                    strY + "airAtk_Per: " + strX + refTempCitizenData.citizenAttr.final.airAtk_Per + "\n" +

                    "\n" +

                    strY + "physicalDef_Per: " + strX + refTempCitizenData.citizenAttr.final.physicalDef_Per + "\n" +
                    strY + "magicDef_Per: " + strX + refTempCitizenData.citizenAttr.final.magicDef_Per + "\n" +
                    strY + "groundDef_Per: " + strX + refTempCitizenData.citizenAttr.final.groundDef_Per + "\n" +
                    strY + "airDef_Per: " + strX + refTempCitizenData.citizenAttr.final.airDef_Per + "\n" +

                    "\n" +

                    strY + "attackSpeed: " + strX + refTempCitizenData.citizenAttr.final.attackSpeed + "\n" +
                    strY + "moveSpeed: " + strX + refTempCitizenData.citizenAttr.final.moveSpeed + "\n" +
                    strY + "sightRange: " + strX + refTempCitizenData.citizenAttr.final.sightRange + "\n" +
                    strY + "attackRange: " + strX + refTempCitizenData.citizenAttr.final.attackRange + "\n" +

                    "\n" +

                    strY + "gold: " + strX + refTempCitizenData.citizenAttr.final.gold + "\n" +
                    strY + "sp: " + strX + refTempCitizenData.citizenAttr.final.sp );
        m_TextShowInfo.text = tString;
    }
    
    /// <summary>
    /// Flips the drag bar's own active flag. With the panel parented under it, this shows or hides
    /// the whole panel.
    /// </summary>
    void OnShowButtonClick( tk2dUIItem clickedUIItem ) {
        SetDragContentVisible( !m_DragContent.gameObject.activeSelf );
    }

    /// <summary>
    /// Mirrors the toggle into m_Sticky. The change affects only later Close, SetShowInfoPos and
    /// ProcessDragContent calls.
    /// </summary>
    void OnStickyToggleButtonToggle( tk2dUIToggleButton toggledUIToggleButton ) {
        if ( toggledUIToggleButton.IsOn ) {
            m_Sticky = true;
        }
        else {
            m_Sticky = false;
        }
    }
}
