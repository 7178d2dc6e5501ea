/*
 * Implements a drag-and-drop carrier for citizens and mercenaries. A caller passes an
 * S_ExchangeData describing where the unit came from, and Drag looks up its template to fill the
 * icon, frame, stars and level, then opens the menu and keeps it under the cursor every frame.
 * While the left button stays held, drags from the barrack and building buttons show a cancel
 * sprite once the cursor has been off every UI item for more than 500 ms. On release over no UI
 * item, OnRootMouseClick undoes the assignment for the source type. Over an item, only a true
 * CheckIfDropUIItemNull triggers Drop, which closes the menu, resets the shared data and clears
 * the drag flags.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Describes the origin of a dragged unit. A value of -1 in an ID field means unset, and Drag
/// checks m_GUID first, then m_RoleDBID.
/// </summary>
public class S_ExchangeData
{
    public ENUM_EXCHANGE_TYPE m_From_type;
    public int m_GUID;
    public int m_RoleDBID;
    public int m_SlotID;

    public S_ExchangeData()
    {
        init();
    }

    /// <summary>
    /// Drop also calls this on the object that Drag stored, and because the class is a reference
    /// type, the caller's own instance is reset too.
    /// </summary>
    public void init()
    {
        m_From_type = ENUM_EXCHANGE_TYPE.NULL;
        m_GUID = -1;
        m_RoleDBID = -1;
        m_SlotID = -1;
    }
}

[Prefab("Prefabs/HUD/Menu/ExchangeInfoMenu")]
public class GUIExchangeInfo : Singleton<GUIExchangeInfo>
{
    public S_ExchangeData m_Info = new S_ExchangeData();
    public GameObject MainConten = null;

    public tk2dSprite m_IconSprite = null;
    public tk2dSprite m_Frame = null;
    public TextMeshPro m_LVText = null;
    public tk2dSprite m_StarSprite = null;

    public tk2dTextMesh m_DebugGUIDText = null;
    public tk2dTextMesh m_SlotNumText = null;

    public GameObject m_CoolDownContent = null;
    public tk2dUIProgressBar m_CoolDownProgressBar = null;
    public tk2dTextMesh m_CoolDownTimeText = null;

    public tk2dSlicedSprite m_MaskSprite = null;
    public tk2dSprite m_CancelSprite = null;

    /// <summary>
    /// True from Drag until Drop. It blocks a second Drag and gates UpdateDragPos.
    /// </summary>
    private bool m_on_drag = false;
    private int m_mouse_offset_x = 0;
    /// <summary>
    /// The dragged icon is drawn 25 world units above the cursor, with no horizontal shift.
    /// </summary>
    private int m_mouse_offset_y = 25;

    //判斷拖曳出框外的時間用
    private bool m_DragOut = false;
    /// <summary>
    /// Marks the start of the current off-UI stretch. It is set only once per stretch, on the frame
    /// m_DragOut turns true.
    /// </summary>
    private DateTime m_LastDragOutTime;
    /// <summary>
    /// Milliseconds the cursor must stay off UI before the cancel sprite appears.
    /// </summary>
    private const float m_DragOutDuration = 500f;

    protected virtual void Awake()
    {
        // Drag later overwrites these placeholder texts, but only in the branches that find a
        // record.
        InitUI();
    }

    private void InitUI()
    {
        m_LVText.text = "1";
        m_DebugGUIDText.text = "-1";
        m_SlotNumText.text = "-1";
        m_CoolDownContent.SetActive(false);
        m_CoolDownProgressBar.Value = 0;
        m_CoolDownTimeText.text = "";
        m_CancelSprite.gameObject.SetActive(false);
    }
    
    void Start()
    {
        InitPos();
    }


    void Update()
    {
        // This runs every frame the button is held, even with no drag active. m_Info's type is
        // NULL then, so the switch does nothing.
        if (Input.GetKey(KeyCode.Mouse0))
        {
            switch (m_Info.m_From_type)
            {
                case ENUM_EXCHANGE_TYPE.BARRACK://  當物品是來自兵營的時候，判斷是否拖曳過久
                case ENUM_EXCHANGE_TYPE.BUILDING_ASSIGNJOBBUTTON://  當物品是來自建築物分配按鈕的時候，判斷是否拖曳過久
                case ENUM_EXCHANGE_TYPE.BUILDING_GUARDBUTTON:
                    var hitObject = RaycastForUIItem();
                    // Worked trace: the first frame off UI stamps the time, and any later frame
                    // more than 500 ms past that stamp shows the cancel sprite. Moving back over
                    // any UI item clears both the flag and the sprite.
                    if (hitObject == null)
                    {
                        if (!m_DragOut)
                        {
                            m_LastDragOutTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;//  這邊的Time先用最簡單的方式計算即可。
                            m_DragOut = true;
                        }
                        else if (WelriNia.ElapsedTime(m_LastDragOutTime).TotalMilliseconds > m_DragOutDuration)
                        {
                            m_CancelSprite.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        m_DragOut = false;
                        m_CancelSprite.gameObject.SetActive(false);
                    }
                    break;
            }
        }
        else if(Input.GetKeyUp(KeyCode.Mouse0))
        {
            tk2dUIItem uiItem = RaycastForUIItem();

            // Releasing over empty space runs the source-specific undo. Over an item, Drop happens
            // only when that item's CheckIfDropUIItemNull returns true; otherwise nothing is done
            // here.
            if (uiItem == null)
                OnRootMouseClick();
            else if (uiItem.CheckIfDropUIItemNull())
                Drop();
        }

        // After a Drop on this frame, m_on_drag is already false, so the position update is
        // skipped.
        if (m_on_drag == false)
        {
            return;
        }

        UpdateDragPos();
    }


    public static tk2dUIItem RaycastForUIItem()
    {
        tk2dUICamera ui_cmera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<tk2dUICamera>();
        RaycastHit hit;
        // The ray is limited to the GUI camera's far clip distance and its FilteredMask. The first
        // hit's tk2dUIItem is returned, which is null when that collider has none.
        if (Physics.Raycast(ui_cmera.HostCamera.ScreenPointToRay(Input.mousePosition), out hit, ui_cmera.HostCamera.farClipPlane, ui_cmera.FilteredMask) == true)
        {
            if (hit.collider != null)
            {
                // Holding left Control logs the hit object's name.
                if (Input.GetKey(KeyCode.LeftControl))
                {
                    Debug.Log("hit object is " + hit.collider.gameObject.name);
                }

                return hit.collider.GetComponent<tk2dUIItem>();
            }
        }
        return null;
    }


    public static tk2dUIItem RaycastForUIItemIgnoreUIMask()
    {
        RaycastHit hit;
        // This first ray has no layer mask and no distance limit.
        if (Physics.Raycast(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
        {
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.GetComponent<tk2dUIMask>() != null)
                {
                    // A hit tk2dUIMask is deactivated before the filtered raycast below so the ray
                    // can reach items beneath it.
                    hit.collider.gameObject.SetActive(false);
                }
            }
        }

        tk2dUIItem uiItem = RaycastForUIItem();

        if (uiItem != null && Input.GetKey(KeyCode.LeftControl))
        {
            Debug.Log("hit UIItem is " + uiItem.gameObject.name);
        }

        if (hit.collider != null)
        {
            if (hit.collider.gameObject.GetComponent<tk2dUIMask>() != null)
            {
                // The out parameter still holds the first hit, so the same mask object that was
                // deactivated above is reactivated here.
                hit.collider.gameObject.SetActive(true);
            }
        }

        return uiItem;
    }


    public Collider RaycastForUICollider()
    {
        tk2dUICamera ui_cmera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<tk2dUICamera>();
        RaycastHit hit;
        if (Physics.Raycast(ui_cmera.HostCamera.ScreenPointToRay(Input.mousePosition), out hit, ui_cmera.HostCamera.farClipPlane, ui_cmera.FilteredMask))
        {
            // Uses the same filtered ray as RaycastForUIItem but returns the collider whether or
            // not it has a tk2dUIItem.
            return hit.collider;
        }
        return null;
    }

    void UpdateDragPos()
    {
        Vector3 worldPos = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        // A fixed z of -300 is used whatever the cursor's depth.
        this.gameObject.transform.position = new Vector3(worldPos.x + m_mouse_offset_x, worldPos.y + m_mouse_offset_y, -300.0f);
    }

    public override void Open()
    {
        // The map input lock is added before the base open and removed after the base close.
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);

        base.Open();
    }

    

    public override void Close()
    {
        base.Close();
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
    }


    public override void CloseEX()
    {
        base.CloseEX();
    }


    public void Drag(S_ExchangeData info)
    {
        // Ignored while a drag is active; a new Drag works only after Drop.
        if (m_on_drag == true)
        {
            return;
        }

        C_RoleDataEx role_data = Project2App.instance.roleSystem.GetRoleData();
        if (role_data == null)
        {
            return;
        }

        m_on_drag = true;

        // Stores the caller's reference, not a copy; Drop later calls init on it.
        m_Info = info;

        int tmpID = 0;

        string iconResID = "";
        string soldierFrameResID = "";

        //current tmpID
        if (info.m_GUID >= 0)
        {
            S_CitizenData citizenData;
            if (role_data.citizenData.TryGetValue(info.m_GUID, out citizenData))
            {
                tmpID = citizenData.tmpID;

                S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(tmpID);
                if (tmp != null)
                {
                    iconResID = tmp.ResID;
                    // Example: StarLV 3 gives the frame Frame1_Star3 and the star icon Icon_Star3.
                    soldierFrameResID = "Frame1_Star" + tmp.StarLV;
                    string starResID = "Icon_Star" + tmp.StarLV;
                    m_StarSprite.SetSprite(starResID);
                }

                // Level text is string ID 164 in subscript followed by the level number.
                m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), citizenData.normalLV);

                m_DebugGUIDText.text = "GUID " + citizenData.guid;
                m_SlotNumText.text = "";
            }
        }
        else if (info.m_RoleDBID >= 0)
        {
            if (info.m_From_type == ENUM_EXCHANGE_TYPE.MERCENARY_LIST)
            {
                MercenaryData mercenary_data = Project2App.instance.m_GuildSystem.GetMercenaryDataWithRoleDBID(info.m_RoleDBID);

                if (mercenary_data != null)
                {
                    S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(mercenary_data.tmpID);
                    if (tmp != null)
                    {
                        iconResID = tmp.ResID;
                        soldierFrameResID = "Frame1_Star" + tmp.StarLV;
                        string starResID = "Icon_Star" + tmp.StarLV;
                        m_StarSprite.SetSprite(starResID);
                    }

                    m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), mercenary_data.normalLV);

                    m_DebugGUIDText.text = "DBID " + mercenary_data.roleDBID;
                    m_SlotNumText.text = "";
                }
            }
            else if (info.m_From_type == ENUM_EXCHANGE_TYPE.MY_MERCENARY)
            {
                S_GuildMemberData member_data = Project2App.instance.m_GuildSystem.m_MyMemberData;

                if (member_data != null)
                {
                    S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(member_data.tmpID);
                    if (tmp != null)
                    {
                        iconResID = tmp.ResID;
                        soldierFrameResID = "Frame1_Star" + tmp.StarLV;
                        string starResID = "Icon_Star" + tmp.StarLV;
                        m_StarSprite.SetSprite(starResID);
                    }

                    m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), member_data.normalLV);

                    m_DebugGUIDText.text = "GUID " + member_data.citizenGUID;
                    m_SlotNumText.text = "";
                }
            }
            else
            {
                S_MercenaryIn mercenary_data = null;
                // The first entry whose fromRoleDBID matches wins; no match leaves the texts
                // unchanged.
                foreach (var kvPair in Project2App.instance.roleSystem.GetRoleData().mercenaryIn)
                {
                    if (kvPair.Value.fromRoleDBID == info.m_RoleDBID)
                    {
                        mercenary_data = kvPair.Value;
                        break;
                    }
                }
                if (mercenary_data != null)
                {
                    S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(mercenary_data.tmpID);
                    if (tmp != null)
                    {
                        iconResID = tmp.ResID;
                        soldierFrameResID = "Frame1_Star" + tmp.StarLV;
                        string starResID = "Icon_Star" + tmp.StarLV;
                        m_StarSprite.SetSprite(starResID);
                    }

                    m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), mercenary_data.normalLV);

                    m_DebugGUIDText.text = "DBID " + mercenary_data.fromRoleDBID;
                    m_SlotNumText.text = "";
                }
            }
        }

        switch (info.m_From_type)
        {
            case ENUM_EXCHANGE_TYPE.BARRACK:
                {
                    if (info.m_GUID >= 0)
                    {
                        // Slot IDs are zero-based, so SlotID 0 shows No.1.
                        m_SlotNumText.text = "No." + (m_Info.m_SlotID + 1);
                    }
                    break;
                }
            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
                {
                    if (info.m_GUID >= 0)
                    {
                        string slotNum = "";
                        int pos = role_data.GetPosInBarrack(info.m_GUID);//查角色GUID是否位於兵營的出兵格指定角色上陣

                        // A negative position means the citizen is not deployed, and the label is
                        // emptied.
                        if (pos >= 0)
                        {
                            slotNum = "No." + (pos + 1);
                        }
                        else
                        {
                            slotNum = "";
                        }

                        m_SlotNumText.text = slotNum;
                    }

                    break;
                }
        }

        // Empty IDs, left when no template or record was found, skip SetSprite. A failed SetSprite
        // only logs a warning.
        if (null != iconResID && "" != iconResID)
        {
            if (false == m_IconSprite.SetSprite(iconResID))
            {
                Debug.LogWarning("Resources can't find! TempleteID: " + tmpID + ", ResID: " + iconResID);
            }
        }

        if (null != soldierFrameResID && "" != soldierFrameResID)
        {
            if (false == m_Frame.SetSprite(soldierFrameResID))
            {
                Debug.LogWarning("Resources can't find! TempleteID: " + tmpID + ", ResID: " + soldierFrameResID);
            }
        }

        // Positions the carrier before opening so it appears at the cursor on its first visible
        // frame.
        UpdateDragPos();

        Open();
    }

    public void Drop()
    {
        // Closes first, then resets the shared data, then clears the drag and cancel state.
        Close();

        m_Info.init();

        m_on_drag = false;
        m_DragOut = false;
        m_CancelSprite.gameObject.SetActive(false);
    }


    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    public void OnRootMouseClick()
    {
        // Reached when the button is released over no UI item. Each source undoes its own
        // assignment, and every case ends in Drop.
        switch (m_Info.m_From_type)
        {
            case ENUM_EXCHANGE_TYPE.BARRACK:
                {
                    // Queues a delete for the source slot and GUID in the barrack.
                    Singleton<GUIBarrack>.instance.AddOperation(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Del, m_Info.m_SlotID, m_Info.m_GUID, false);

                    Drop();
                    break;
                }
            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
            case ENUM_EXCHANGE_TYPE.MERCENARY_LIST:
            case ENUM_EXCHANGE_TYPE.HIRED_MERCENARY:
                Drop();
                break;
            case ENUM_EXCHANGE_TYPE.BUILDING_ASSIGNJOBBUTTON:
                S_CitizenData data = null;
                // An unknown GUID just drops without calling BuildingAssign.
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_Info.m_GUID, out data);
                if (data == null)
                {
                    Drop();
                    break;
                }
                // Calls BuildingAssign on the citizen's bizGUID for the source slot with -1 as the
                // last argument. The guard case below does the same with bunkerGUID.
                JsonSlot_Farm.BuildingAssign(data.bizGUID, m_Info.m_SlotID, -1);
                Drop();
                break;
            case ENUM_EXCHANGE_TYPE.BUILDING_GUARDBUTTON:
                S_CitizenData guardData = null;
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_Info.m_GUID, out guardData);
                if (guardData == null)
                {
                    Drop();
                    break;
                }
                JsonSlot_Farm.BuildingAssign(guardData.bunkerGUID, m_Info.m_SlotID, -1);
                Drop();
                break;
            case ENUM_EXCHANGE_TYPE.PK_DEFENSE:
                bool result = JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Del,
                    m_Info.m_SlotID, m_Info.m_GUID);
                // The wait indicator is shown only when the deploy call returns true; the drop
                // happens either way.
                if (result)
                {
                    GUIWaitServerResponse.instance.Show();
                }

                Drop();
                break;
            case ENUM_EXCHANGE_TYPE.PK_ATTACK:
                Project2App.instance.pkManager.PKAtkCitizenDeploy(m_Info.m_SlotID, -1);

                Singleton<GUIPKBunker>.instance.Close();
                // Example: slot 23 reopens the bunker with 2 as the second argument, from integer
                // division by 10.
                Singleton<GUIPKBunker>.instance.Open(1, m_Info.m_SlotID / 10);

                Drop();
                break;
            case ENUM_EXCHANGE_TYPE.MY_MERCENARY:
                // Passes -1 to AssignMercenary on the guild menu's mercenary panel.
                Singleton<GUIGuildMenu>.instance.m_GuildMercenary.AssignMercenary(-1);
                Drop();
                break;
            default:
                Drop();
                break;
        }
    }
}
