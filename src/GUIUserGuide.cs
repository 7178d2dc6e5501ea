/*
 * Runs the tutorial overlay. Guide records are loaded from the UserGuideFS table into
 * m_UserGuideDB, each with its played flag read from role data. The Play methods decide whether a
 * record's guide should be shown, silently completed, or suppressed. ShowUserGuide builds one step
 * from a UserGuideDB template by instantiating its prefab and wiring its click targets. Every
 * click path ends in OnDeviceReturnBtnPress, which runs the step's EndAction and then calls Close.
 * Close either chains to the step's NextID (at once, or after LinkDelayTime via Update) or
 * finishes the chain, marks the step's flag played and queues the next CheckFlag guide. While a
 * chain is open, the menu is registered in the map manager's lock-input list and tk2d buttons are
 * globally locked, so anything that must stay clickable is marked SetIgnoreLock.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;

[Prefab("Prefabs/HUD/Menu/UserGuideMenu")]
public class GUIUserGuide : Singleton<GUIUserGuide>
{
    /// <summary>
    /// Full-screen catch-all item. Start sizes its collider to the screen, so a tap anywhere closes
    /// the step unless a specific click target is required. It is deactivated while a real button
    /// elsewhere must be pressed, so taps can reach that button.
    /// </summary>
    public tk2dUIItem m_BaseGUI;
    /// <summary>
    /// Instance of the current step's prefab under m_UserGuideContent. DelUIGameObject destroys it
    /// whenever a step is replaced or closed.
    /// </summary>
    private GameObject m_GuideUIGameObj = null;
    /// <summary>
    /// Marker prefab parented to a building's tile. Its lifetime is separate from the step overlay:
    /// only DelMapGuideUIGameObject removes it, when the marker is clicked.
    /// </summary>
    private GameObject m_MapGuideUIGameObj = null;
    /// <summary>
    /// UserGuideDB id of the step on screen, or 0 when none. Close and DoEndAction look the
    /// template up again through this value.
    /// </summary>
    private int m_NowGuideID = 0;
    /// <summary>
    /// NextID of the current step. When it is above 0, Close chains to it instead of finishing.
    /// </summary>
    private int m_NextGuideID = 0;
    /// <summary>
    /// Guide to show after the map marker is clicked. While it is nonzero,
    /// ShowNextTypeCheckFlagGuide holds back.
    /// </summary>
    private int m_ClickNextGuideID = 0;
    /// <summary>
    /// Building chosen by the last ShowMapGuide. The OpenUI end action for GUIInfoAndUpgrade and
    /// the marker click handler both read it.
    /// </summary>
    private Building m_Building = null;

    public tk2dSlicedSprite m_Background;

    /// <summary>
    /// Seconds left before m_NextGuideID is shown. Close derives it from LinkDelayTime in
    /// milliseconds, so 1500 gives 1.5 s.
    /// </summary>
    private float m_DelayShow = 0f;

    /// <summary>
    /// Set when a new step replaces one already shown. The next OnDeviceReturnBtnPress then skips
    /// Close once, so a step started by an end action is not torn down immediately.
    /// </summary>
    private bool m_bNoHide = false;
    /// <summary>
    /// This flag and the next two mark that the step needs a specific target clicked. While any of
    /// them is set, OnBaseBtn_Click ignores taps.
    /// </summary>
    private bool m_bClickHere = false;
    private bool m_bClickBuilding = false;
    private bool m_bClickButton = false;
    /// <summary>
    /// Button in another UI hooked by Check_ClickHereForButton. It is kept so ReleaseClickButton
    /// can unhook it and restore its lock.
    /// </summary>
    private tk2dUIItem m_ClickButtonItem = null;
    /// <summary>
    /// UserGuideFS record key to mark played when the current step ends, or -1 for none. The value
    /// comes from the step template's UserGuideFlag.
    /// </summary>
    private int m_userGuideFlag = -1;

    /// <summary>
    /// Becomes true in ShowUserGuide or CreateUserGuideGameObject and false only when Close
    /// finishes a chain. While true, no CheckFlag guide starts.
    /// </summary>
    private bool m_isShowingGuide = false;
    private bool m_pauseUserGuide = false;

    public GameObject m_UserGuideContent;
    public GameObject m_InputMaskCollider;

    /// <summary>
    /// SetIgnoreLock lets the base item keep receiving clicks after Open locks all buttons.
    /// ResetUserGuideData needs the role system's data to be ready, because it reads played flags
    /// from it.
    /// </summary>
    protected virtual void Awake()
    {
        m_BaseGUI.SetIgnoreLock(true);
        m_BaseGUI.OnClickUIItem += OnBaseBtn_Click;

        ResetUserGuideData();
    }

    private void Start()
    {
        InitPos();
        // The collider sizes are in UI units, so the catch-all item and the input mask cover the
        // whole screen at any resolution.
        m_BaseGUI.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
        m_Background.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
    }

    private void Update()
    {
        // Counts down only while a delayed chain is pending. The menu was left open by Close, and
        // OnBaseBtn_Click ignores taps until the next step appears.
        if( m_DelayShow > 0f )
        {
            m_DelayShow -= Time.deltaTime;
            if( m_DelayShow <= 0f )
            {
                ShowUserGuide(m_NextGuideID);
            }
        }
    }

    private void OnDestroy()
    {
        // Releases the global button lock so other UI is not left locked if the menu is destroyed
        // mid-guide.
        tk2dUIItem.SetLockButton(false);
    }

    /// <summary>
    /// Registers the menu as an input-locking menu before opening it. The global lock then blocks
    /// every tk2d item except those marked ignore-lock.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        base.Open();

        tk2dUIItem.SetLockButton(true);
    }

    public int GetNowGuideID()
    {
        return m_NowGuideID;
    }

    public int GetNextGuideID()
    {
        return m_NextGuideID;
    }

    /// <summary>
    /// Clearing the next id makes the following Close take the finishing path instead of chaining.
    /// </summary>
    public void InitNextGuideID()
    {
        m_NextGuideID = 0;
    }

    /// <summary>
    /// NowID is saved before m_NowGuideID is zeroed, because the template lookups below still need
    /// the closed step's id.
    /// </summary>
    public override void Close()
    {
        DelUIGameObject();
        int NowID = m_NowGuideID;
        m_NowGuideID = 0;

        // The step's pending flag is written to role data and to the sync slot whether the chain
        // continues or ends.
        if(m_userGuideFlag >= 0 )
        {
            this.SetUserGuidePlayed(m_userGuideFlag);
            m_userGuideFlag = -1;
        }

        // Chaining path: the menu stays open and the button lock stays on. The next step appears
        // after the closed step's LinkDelayTime, or at once when that is 0 or the template is
        // missing.
        if (m_NextGuideID > 0)
        {
            S_UserGuide_Tmp pCurrentGuideTMP = GameDataDB.UserGuideDB.GetData(NowID);
            if (pCurrentGuideTMP != null && pCurrentGuideTMP.LinkDelayTime > 0)
            {
                m_DelayShow = pCurrentGuideTMP.LinkDelayTime * 0.001f;
            }
            else
            {
                ShowUserGuide(m_NextGuideID);
            }
        }
        else
        {
            // Finishing path: the lock is released, the menu closes and is unregistered from the
            // lock-input list, and an end-of-guide dialogue is shown if one exists.
            tk2dUIItem.SetLockButton(false);
            base.Close();
            if(m_SaveFunctionName.Length > 0)
            {
                m_SaveFunctionName = "";
            }
            Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
            //檢查教學結束有無對應的對話
            S_UserGuide_Tmp pData = GameDataDB.UserGuideDB.GetData(NowID);
            if (pData != null)
            {
                // The dialogue is shown only if DialogueDB has a template for this id; otherwise
                // nothing happens.
                int DialogueGUID = pData.DialogueID;
                if (GameDataDB.DialogueDB.GetData(DialogueGUID) != null)
                {
                    GUIDialogue.instance.ShowDialogue(DialogueGUID, -1);
                }
            }

            // Recomputes the pending CheckFlag guide, so ShowNextTypeCheckFlagGuide has a fresh
            // candidate once the chain is over.
            m_typeOneGuideGUID = GetNextTypeCheckFlagGuideGUID();
            m_isShowingGuide = false;
        }
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    /// <summary>
    /// Every click path arrives here. The end action runs first, while m_NowGuideID still names the
    /// step. If that action started another step through ShowUserGuide, m_bNoHide is set, Close is
    /// skipped once and the flag is cleared. The method always returns true, consuming the back
    /// press.
    /// </summary>
    public override bool OnDeviceReturnBtnPress()
    {
        DoEndAction();
        if (!m_bNoHide)
        {
            this.Close();
        }
        else
        {
            m_bNoHide = false;
        }
        return true;
    }

    /// <summary>
    /// Unhooks any external button before destroying the overlay, so the hooked handler cannot fire
    /// for a step that no longer exists.
    /// </summary>
    void DelUIGameObject()
    {
        ReleaseClickButton();
        if (m_GuideUIGameObj != null)
        {
            GameObject.Destroy(m_GuideUIGameObj);
            m_GuideUIGameObj = null;
        }
    }

    /// <summary>
    /// Undoes Check_ClickHereForButton: removes the handler, puts the button back under the global
    /// lock and reactivates the catch-all item. The item is reactivated even when no button was
    /// hooked.
    /// </summary>
    private void ReleaseClickButton()
    {
        if (m_ClickButtonItem != null)
        {
            m_ClickButtonItem.OnClickUIItem -= OnClickHereForButtonBtn_Click;
            m_ClickButtonItem.SetIgnoreLock(false);
            m_ClickButtonItem = null;
        }
        m_BaseGUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores whichever HUD controls ShowMapGuide disabled for the current game mode, then
    /// unregisters and destroys the marker. Nothing happens when no marker exists.
    /// </summary>
    void DelMapGuideUIGameObject()
    {
        if (m_MapGuideUIGameObj != null)
        {
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Normal)
            {
                GUIHUD.instance.EnableHUDMenu(true);
            }
            else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
            {
                GUIHUDFight.instance.m_BackToMapMenuButton.enabled = true;
                GUIHUDFight.instance.m_FightButton.enabled = true;
            }

            Project2App.instance.mapManager.RemoveLockInputMenuList(m_MapGuideUIGameObj);
            GameObject.Destroy(m_MapGuideUIGameObj);
            m_MapGuideUIGameObj = null;
        }
    }

    /// <summary>
    /// Rebuilds every record from the tables and the current role flags, then picks the first
    /// pending CheckFlag guide. Call it after role data changes.
    /// </summary>
    public void ResetUserGuideData()
    {
        CreateDB();
        m_typeOneGuideGUID = GetNextTypeCheckFlagGuideGUID();
    }

    public void UpdateNextTypeCheckFlagGuideGUID()
    {
        m_typeOneGuideGUID = GetNextTypeCheckFlagGuideGUID();
    }

    /// <summary>
    /// ResetByOrder rewinds the table's ordered cursor; each GetDataByOrder then returns the next
    /// of Count rows. Null rows are skipped.
    /// </summary>
    void CreateDB()
    {
        m_UserGuideDB.Clear();
        int Count = GameDataDB.UserGuideFSDB.GetDataSize();
        GameDataDB.UserGuideFSDB.ResetByOrder();
        for (int idx = 0; idx < Count; ++idx)
        {
            S_UserGuideFS_Tmp pTmp = GameDataDB.UserGuideFSDB.GetDataByOrder();
            if (pTmp != null)
            {
                AddRecrodToUserGuideDB(pTmp.GUID,
                                        pTmp.Name,
                                        pTmp.CondType,
                                        pTmp.Cond,
                                        pTmp.UnitCheck,
                                        pTmp.UserGuideID,
                                        pTmp.RelativeGUID);
            }
        }
    }

    void AddRecrodToUserGuideDB(int GUID, string name, int condType, int condition, int unitCheck, int userGuideID, int relativeGUID)
    {
        // The first row with a given GUID wins; later duplicates are logged and dropped.
        if (m_UserGuideDB.ContainsKey(GUID))
        {
            Debug.LogWarning("AddRecrodToUserGuideDB:有重覆的GUID[" + GUID + "]");
            return;
        }
        UserGuideRecord record = new UserGuideRecord();
        // The played state starts from the role's saved flag, so guides already completed in
        // earlier sessions are not replayed.
        record.bPlayed = Project2App.instance.roleSystem.GetRoleData().GetUserGuideFlag(GUID);
        record.name = name;
        record.condType = (ENUM_UserGuideType)condType;
        record.cond = condition;
        record.unitCheck = unitCheck;
        record.userGuideID = userGuideID;
        record.relativeGUID = relativeGUID;
        m_UserGuideDB.Add(GUID, record);
    }

    public void PlayWinPVEGuide(string pveID)
    {
        // Builds a record name from the PVE id; for example, pveID "3" looks up the record named
        // "WinPVE3".
        string str = "WinPVE" + pveID;
        PlayByName(str);
    }

    /// <summary>
    /// Takes the first record, in dictionary enumeration order, matching both type and condition.
    /// Returns true only when a step is actually shown. A missing or already played record, a
    /// played relativeGUID, or a satisfied unit check all return false.
    /// </summary>
    public bool PlayByTypeAndCondition(ENUM_UserGuideType type, int condition)
    {
        UserGuideRecord record = null;
        int recordGUID = -1;
        foreach (KeyValuePair<int, UserGuideRecord> kp in m_UserGuideDB)
        {
            if (kp.Value.condType == type && kp.Value.cond == condition)
            {
                record = kp.Value;
                recordGUID = kp.Key;
                break;
            }
        }

        if ((record != null) && !record.bPlayed)
        {
            // A played relativeGUID suppresses this guide: its flag is rewritten as unplayed in
            // memory, role data and the sync slot, and nothing is shown.
            if (UserGuidePlayedCheckByGUID(record.relativeGUID))
            {
                SetUserGuideUnplayed(recordGUID);
            }
            else
            {
                // If the player already owns a building of the record's unit type, the guide
                // counts as done without being shown.
                if (UserGuideUnitCheck(recordGUID))
                {
                    SetUserGuidePlayed(recordGUID);
                }
                else
                {
                    // 播放教學
                    ShowUserGuide(record.userGuideID);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same decision sequence as PlayByTypeAndCondition, but the record is matched on name and no
    /// result is returned. Records with a null name never match.
    /// </summary>
    public void PlayByName(string name)
    {
        UserGuideRecord record = null;
        int recordGUID = -1;
        foreach (KeyValuePair<int, UserGuideRecord> kp in m_UserGuideDB)
        {
            if (kp.Value.name != null && kp.Value.name.Equals(name))
            {
                record = kp.Value;
                recordGUID = kp.Key;
                break;
            }
        }

        if ((record != null) && !record.bPlayed)
        {
            if (UserGuidePlayedCheckByGUID(record.relativeGUID))
            {
                SetUserGuideUnplayed(recordGUID);
            }
            else
            {
                if (UserGuideUnitCheck(recordGUID))
                {
                    SetUserGuidePlayed(recordGUID);
                }
                else
                {
                    // 播放教學
                    ShowUserGuide(record.userGuideID);
                }
            }
        }
    }
 
    /// <summary>
    /// The argument is compared with the record key, the UserGuideFS GUID, not with the record's
    /// userGuideID.
    /// </summary>
    public void PlayByGUID(int userGuideID)
    {
        UserGuideRecord record = null;
        int recordGUID = -1;

        foreach (KeyValuePair<int, UserGuideRecord> kp in m_UserGuideDB)
        {
            if (kp.Key == userGuideID)
            {
                record = kp.Value;
                recordGUID = kp.Key;
                break;
            }
        }

        if (record != null && !record.bPlayed)
        {
            if (UserGuidePlayedCheckByGUID(record.relativeGUID) == true)
            {
                SetUserGuideUnplayed(recordGUID);
            }
            else
            {
                if (UserGuideUnitCheck(recordGUID))
                {
                    SetUserGuidePlayed(recordGUID);
                }
                else
                {
                    // 播放教學
                    ShowUserGuide(record.userGuideID);
                }
            }
        }
    }

    /// <summary>
    /// A negative unitCheck means no building requirement, so the result is false. Otherwise the
    /// UnitDB template is passed to the map manager's building-type check.
    /// </summary>
    bool UserGuideUnitCheck(int userGuideFSGUID)
    {
       
        UserGuideRecord record = null;
        int recordGUID = -1;

        foreach (KeyValuePair<int, UserGuideRecord> kp in m_UserGuideDB)
        {
            if (kp.Key == userGuideFSGUID)
            {
                record = kp.Value;
                recordGUID = kp.Key;
                break;
            }
        }

        if (record.unitCheck < 0)
        {
            return false;
        }

        S_Unit_Tmp pUnitData = GameDataDB.UnitDB.GetData(record.unitCheck);

        if (Project2App.instance.mapManager.CheckHaveBuildingType(pUnitData))
        {
            return true;
        }

        return false;
    }

	/// <summary>
	/// Affects only ShowNextTypeCheckFlagGuide; the Play methods still show guides while paused.
	/// </summary>
	public void PauseCheckFlagUserGuide()
	{
		m_pauseUserGuide = true;
	}

	public void ResumeCheckFlagUserGuide()
	{
		m_pauseUserGuide = false;	
	}

    /// <summary>
    /// Starts the pending CheckFlag guide only when all of these hold: one exists, no input-locking
    /// menu is open, no guide chain is running, road edit mode is off, and no map-marker follow-up
    /// is waiting. The candidate is cleared after one attempt, so it is not tried again until
    /// Close, ResetUserGuideData or UpdateNextTypeCheckFlagGuideGUID recompute it.
    /// </summary>
    public void ShowNextTypeCheckFlagGuide()
    {
		if( m_pauseUserGuide )
		{
			return;
		}

        if( m_typeOneGuideGUID != -1 && 
            Project2App.instance.mapManager.IsLockInputMenuOpen() == false && 
            m_isShowingGuide == false && 
            Project2App.instance.mapManager.RoadEditMode == false &&
            m_ClickNextGuideID == 0)
        {
            if (UserGuideUnitCheck(m_typeOneUserGuideRecordID))//有找到就直接設定完成
            {
                SetUserGuidePlayed(m_typeOneUserGuideRecordID);
            }
            else
            {
                ShowUserGuide(m_typeOneGuideGUID);
            }
            m_typeOneGuideGUID = -1;
            m_typeOneUserGuideRecordID = -1;
        }
    }

    /// <summary>
    /// Only unplayed CheckFlag records are considered. A cond of -1 means no prerequisite; any
    /// other cond is the key of a record that must already be played. For example, record 5 with
    /// cond 3 qualifies once record 3 is played. The first qualifying record whose relativeGUID is
    /// not played sets m_typeOneUserGuideRecordID to its key, and its userGuideID is returned.
    /// </summary>
    int GetNextTypeCheckFlagGuideGUID() //取下一個GUID，-1表示沒有
    {
        UserGuideRecord record = null;

        foreach (KeyValuePair<int, UserGuideRecord> kp in m_UserGuideDB)
        {
            if (kp.Value.condType == ENUM_UserGuideType.CheckFlag)
            {
                if (kp.Value.bPlayed == false)
                {
                    if (kp.Value.cond == -1)
                    {
                        record = kp.Value;
                    }
                    else
                    {
                        // A prerequisite key missing from m_UserGuideDB is logged, and the record
                        // is skipped.
                        if (m_UserGuideDB.ContainsKey(kp.Value.cond) == true)
                        {
                            record = m_UserGuideDB[kp.Value.cond];
                            if (record.bPlayed == true)
                            {
                                record = kp.Value;
                            }
                            else
                            {
                                record = null;
                            }
                        }
                        else
                        {
                            record = null;
                            Debug.LogWarning("GetNextTypeCheckFlagGuideGUID 無法取得[" + kp.Value.cond + "]對應的記錄");
                        }
                    }
                }
                if (record != null)
                {
                    // A candidate with a played relativeGUID is written back as unplayed and
                    // skipped, and the search continues with the next record.
                    if (UserGuidePlayedCheckByGUID(record.relativeGUID))
                    {
                        SetUserGuideUnplayed(kp.Key);
                        record = null;
                    }
                    else
                    {
                        m_typeOneUserGuideRecordID = kp.Key;
                        break;//有找到了
                    }
                }
            }
        }
        if (record == null)
        {
            return -1;
        }
        return record.userGuideID;
    }

    public List<UserGuideRecord> GetRecordByType(ENUM_UserGuideType type)
    {
        // Returns a new list holding the same record objects, so changes to bPlayed through it
        // affect m_UserGuideDB.
        List<UserGuideRecord> recordList = new List<UserGuideRecord>();
        foreach (KeyValuePair<int, UserGuideRecord> kp in m_UserGuideDB)
        {
            if (kp.Value.condType == type)
            {
                recordList.Add(kp.Value);
            }
        }
        return recordList;
    }

    /// <summary>
    /// Unknown keys are ignored. A known key is marked in memory, in role data and in the sync
    /// slot. Analytics receives a mission begin and completion back to back under "UserGuide" plus
    /// the key.
    /// </summary>
    public void SetUserGuidePlayed(int GUID)
    {
        if (m_UserGuideDB.ContainsKey(GUID))
        {
            m_UserGuideDB[GUID].bPlayed = true;

            Project2App.instance.roleSystem.GetRoleData().SetUserGuideFlag(GUID, true);
            JsonSlot_RoleSync.SetUserGuideFlag(GUID, true);

            Project2App.instance.m_TalkingDataManager.OnMissionBegin("UserGuide" + GUID);
            Project2App.instance.m_TalkingDataManager.OnMissionCompleted("UserGuide" + GUID);
            Debug.LogWarning("Send Talking Data: UserGuide" + GUID);
        }
    }


    /// <summary>
    /// Mirrors SetUserGuidePlayed without any analytics event.
    /// </summary>
    public void SetUserGuideUnplayed(int GUID)
    {
        if (m_UserGuideDB.ContainsKey(GUID))
        {
            m_UserGuideDB[GUID].bPlayed = false;

            Project2App.instance.roleSystem.GetRoleData().SetUserGuideFlag(GUID, false);
            JsonSlot_RoleSync.SetUserGuideFlag(GUID, false);
        }
    }
    public bool UserGuidePlayedCheckByGUID(int GUID)
    {
        // Negative ids mean "no related guide" and count as not played. Unknown ids are logged and
        // also count as not played.
        if (GUID < 0)
        {
            return false;
        }

        UserGuideRecord record;
        if (m_UserGuideDB.ContainsKey(GUID))
        {
            record = m_UserGuideDB[GUID];
        }
        else
        {
            Debug.LogWarning("m_UserGuideDB 無法取得[" + GUID + "]對應的記錄");
            return false;
        }
        return record.bPlayed;
    }

    /// <summary>
    /// When no record matches type and condition, the result is true, so callers treat a guide that
    /// does not exist as already done.
    /// </summary>
    public bool UserGuidePlayedCheckCommon(ENUM_UserGuideType type, int condition)
    {
        UserGuideRecord record = null;
        foreach (KeyValuePair<int, UserGuideRecord> kp in m_UserGuideDB)
        {
            if (kp.Value.condType == type && kp.Value.cond == condition)
            {
                if (kp.Value.cond == condition)
                {
                    record = kp.Value;
                    break;
                }
            }
        }
        if (record == null)
        {
            return true;
        }

        return record.bPlayed;
    }

    /// <summary>
    /// Marks every record played in memory, role data and the sync slot, without analytics. The
    /// pending CheckFlag candidate is not recomputed here.
    /// </summary>
    public void SkipUserGuide()
    {
        foreach ( int key in m_UserGuideDB.Keys )
        {
            m_UserGuideDB[key].bPlayed = true;

            Project2App.instance.roleSystem.GetRoleData().SetUserGuideFlag(key, true);
            JsonSlot_RoleSync.SetUserGuideFlag(key, true);
        }
    }

    public void UnskipUserGuide()
    {

    }

    /// <summary>
    /// A chain step. A step already on screen sets m_bNoHide; a closed menu is opened, and an open
    /// one has its overlay destroyed. The replaced step's pending flag is marked played before
    /// state is reset for the new id.
    /// </summary>
    public void ShowUserGuide(int UserGuildID)
    {
        ZalleNo.Log(MsgLv.ENUM_UserGuide, "目前教學編號:" + UserGuildID);
        m_isShowingGuide = true;

        if (m_NowGuideID != 0)
        {
            m_bNoHide = true;
        }
        if (!gameObject.activeInHierarchy)
        {
            Open();
        }
        else
        {
            DelUIGameObject();
        }
        if (m_userGuideFlag >= 0)
        {
            this.SetUserGuidePlayed(m_userGuideFlag);
        }
        m_NowGuideID = 0;
        m_NextGuideID = 0;
        m_GuideUIGameObj = null;
        m_userGuideFlag = -1;

        S_UserGuide_Tmp pUserGuideTmp = GameDataDB.UserGuideDB.GetData(UserGuildID);

        // A missing template goes straight to Close. Because m_NextGuideID was just zeroed, this
        // finishes the chain.
        if (pUserGuideTmp == null)
        {
            Debug.LogWarning("要開啟的教學[" + UserGuildID + "]樣版不存在");
            this.Close();
            return;
        }
        // The id is set before any DoEndAction call below, so the action read is this step's own.
        m_NowGuideID = UserGuildID;
        m_userGuideFlag = pUserGuideTmp.UserGuideFlag;

        // The template's UseBG value toggles the dimming background; 0 hides it.
        m_Background.gameObject.SetActive(pUserGuideTmp.UseBG != 0);

        m_NextGuideID = pUserGuideTmp.NextID;

        // A step with no GUIName has no overlay. It only runs its EndAction, if any, and closes,
        // chaining to NextID when one is set.
        if ((pUserGuideTmp.GUIName == null) || (pUserGuideTmp.GUIName == ""))
        {
            if (pUserGuideTmp.EndAction != null && pUserGuideTmp.EndAction.Length > 0)
            {
                DoEndAction();
                this.Close();
                return;
            }
            this.Close();
            return;
        }

        m_GuideUIGameObj = CreateUserGuideGameObject(pUserGuideTmp);
        // If the prefab cannot be created, the step is handled like a step without a GUIName.
        if (m_GuideUIGameObj == null)
        {
            Debug.LogError("教學UI[" + pUserGuideTmp.GUIName + "]生成失敗");
            if (pUserGuideTmp.EndAction != null && pUserGuideTmp.EndAction.Length > 0)
            {
                DoEndAction();
                this.Close();
                return;
            }
            this.Close();
            return;
        }

        // Decides which click target, if any, advances this step. m_bClickBuilding is cleared
        // because overlay steps do not use a building marker; ShowMapGuide sets it again when a
        // marker exists.
        Check_ClickHere(pUserGuideTmp);
        Check_ClickHereForButton(pUserGuideTmp);
        m_bClickBuilding = false;
    }

    /// <summary>
    /// A child named "ClickHere" carrying a tk2dUIItem becomes the only control that advances the
    /// step; taps elsewhere on the catch-all item are ignored.
    /// </summary>
    void Check_ClickHere(S_UserGuide_Tmp pUserGuideTmp)
    {
        m_bClickHere = false;
        GameObject clickHere = MitCustomTools.GetGameObject(m_GuideUIGameObj, "ClickHere", false);
        if (clickHere == null)
        {
            return;
        }
        tk2dUIItem clickHereButton = clickHere.GetComponent<tk2dUIItem>();
        if (clickHereButton == null)
        {
            Debug.LogWarning("學教中的ClickHere元件不是Button元件");
            return;
        }

        m_bClickHere = true;
        clickHereButton.OnClickUIItem += OnClickHereBtn_Click;
        clickHereButton.SetIgnoreLock(true);
    }

    /// <summary>
    /// Looks in the map marker, not the step overlay, for a "ClickHereForBuilding" item, and hooks
    /// it to the building click handler.
    /// </summary>
    void Check_ClickHereForBuilding(S_UserGuide_Tmp pUserGuideTmp, GameObject guideUIGameObj)
    {
        m_bClickBuilding = false;
        GameObject clickHere = MitCustomTools.GetGameObject(guideUIGameObj, "ClickHereForBuilding", false);
        if (clickHere == null)
        {
            return;
        }
        tk2dUIItem clickHereButton = clickHere.GetComponent<tk2dUIItem>();
        if (clickHereButton == null)
        {
            Debug.LogWarning("學教中的ClickHere元件不是Button元件");
            return;
        }

        m_bClickBuilding = true;
        clickHereButton.OnClickUIItem += OnClickHereForBuildingBtn_Click;
        clickHereButton.SetIgnoreLock(true);
    }

    /// <summary>
    /// A "ClickHereForButton" child in the overlay means a real button in another UI must be
    /// pressed. BaseUIName names that UI and UIElementName names the button inside it.
    /// </summary>
    void Check_ClickHereForButton(S_UserGuide_Tmp pUserGuideTmp)
    {
        m_bClickButton = false;
        bool BaseUIName_Exist = false;
        if (pUserGuideTmp.BaseUIName != null && pUserGuideTmp.BaseUIName != "")
        {
            BaseUIName_Exist = true;
        }

        GameObject clickHere = MitCustomTools.GetGameObject(m_GuideUIGameObj, "ClickHereForButton", false);
        if (clickHere == null)
        {
            // A BaseUIName without the matching child suggests the prefab's child is misnamed, so
            // a warning is logged.
            if (BaseUIName_Exist)
            {
                Debug.LogWarning("Prefab名稱: " + pUserGuideTmp.GUIName + "的Button元件名稱可能有誤");
            }
            return;
        }

        if (clickHere.GetComponent<tk2dUIItem>() == null)
        {
            Debug.LogWarning("學教中的ClickHereForButton元件不是Button元件");
            return;
        }

        if ((pUserGuideTmp.BaseUIName == null) || (pUserGuideTmp.BaseUIName == ""))
        {
            Debug.LogWarning("學教中的ClickHereForButton元件，需要填寫 界面名稱 BaseUIName");
            return;
        }

        if ((pUserGuideTmp.UIElementName == null) || (pUserGuideTmp.UIElementName == ""))
        {
            Debug.LogWarning("學教中的ClickHereForButton元件，需要填寫 介面中的元件名稱 UIElementName");
            return;
        }

        GameObject clickBaseUIElementObj = null;
        // The two HUDs are reached through their own singletons; any other name goes through the
        // GUI manager.
        if (pUserGuideTmp.BaseUIName == "GUIHUD")
        {
            clickBaseUIElementObj = GUIHUD.instance.gameObject;
        }
        else if (pUserGuideTmp.BaseUIName == "GUIHUDFight")
        {
            clickBaseUIElementObj = GUIHUDFight.instance.gameObject;
        }
        else
        {
            cSingleton pBaseUI = Project2App.instance.guiManager.GetGUI(pUserGuideTmp.BaseUIName);
            if (pBaseUI == null)
            {
                Debug.Log(string.Format("指定的UI找不到:{0}", pUserGuideTmp.BaseUIName));
                return;
            }

            clickBaseUIElementObj = pBaseUI.gameObject;
        }

        if (clickBaseUIElementObj == null)
        {
            return;
        }

        GameObject pUIElementObj = MitCustomTools.GetGameObject(clickBaseUIElementObj, pUserGuideTmp.UIElementName, false);
        if (pUIElementObj == null)
        {
            Debug.LogWarning(string.Format("找不到教學中指定的Button元件:{0}", pUserGuideTmp.UIElementName));
            return;
        }

        tk2dUIItem clickUIElement = pUIElementObj.GetComponent<tk2dUIItem>();
        if (clickUIElement == null)
        {
            Debug.LogWarning("教學中指定的元件不是Button元件");
            return;
        }

        // The real button is hooked and exempted from the global lock. The catch-all item is
        // deactivated so taps reach that button instead of closing the step.
        m_bClickButton = true;
        m_ClickButtonItem = clickUIElement;
        clickUIElement.OnClickUIItem += OnClickHereForButtonBtn_Click;
        clickUIElement.SetIgnoreLock(true);
        m_BaseGUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loads the prefab from "Prefabs/HUD/UserGuideUI/" plus GUIName, instantiates it under
    /// m_UserGuideContent, points its tk2d anchors at the GUI camera and fills up to ten
    /// description labels. It also sets m_isShowingGuide, so creating a map marker blocks CheckFlag
    /// guides too.
    /// </summary>
    public GameObject CreateUserGuideGameObject(S_UserGuide_Tmp pUserGuideTmp)
    {
        if (pUserGuideTmp == null)
        {
            Debug.LogWarning("CreateUserGuideGameObject:傳入的關卡樣版是空的");
            return null;
        }

        m_isShowingGuide = true;

        //生成教學相關介面
        GameObject pFile = Resources.Load("Prefabs/HUD/UserGuideUI/" + pUserGuideTmp.GUIName, typeof(GameObject)) as GameObject;
        if (pFile == null)
        {
            Debug.LogWarning("CreateUserGuideGameObject:要使用的Prefab:[" + pUserGuideTmp.GUIName + "]不存在");
            return null;
        }
        GameObject pObj = GameObject.Instantiate(pFile);
        if (pObj == null)
        {
            return null;
        }
        // Map markers are parented here too at first; ShowMapGuide reparents them to the
        // building's tile afterwards.
        pObj.transform.parent = GUIUserGuide.instance.m_UserGuideContent.transform;
        pObj.transform.localPosition = Vector3.zero;
        pObj.transform.localScale = new Vector3(1f, 1f, 1f);

        //計算使用那個錨點
        SetCameraAnchor(pObj, "Anchor (LowerCenter)");
        // Anchors missing from the prefab are skipped silently, so every known anchor name can be
        // tried.
        SetCameraAnchor(pObj, "Anchor (MiddleCenter)");
        SetCameraAnchor(pObj, "Anchor (MiddleRight)");
        SetCameraAnchor(pObj, "Anchor (MiddleLeft)");
        SetCameraAnchor(pObj, "Anchor (UpperLeft)");
        SetCameraAnchor(pObj, "Anchor (LowerRight)");
        SetCameraAnchor(pObj, "Anchor (LowerLeft)");
        SetCameraAnchor(pObj, "Anchor (UpperRight)");
        SetCameraAnchor(pObj, "Anchor (UpperCenter)");
        //設定對應的連串的文字
        SetDescLab(pObj, pUserGuideTmp.Desc1, "Guild_1");
        // Empty descriptions leave the prefab's own text; each group "Guild_n" receives Descn.
        SetDescLab(pObj, pUserGuideTmp.Desc2, "Guild_2");
        SetDescLab(pObj, pUserGuideTmp.Desc3, "Guild_3");
        SetDescLab(pObj, pUserGuideTmp.Desc4, "Guild_4");
        SetDescLab(pObj, pUserGuideTmp.Desc5, "Guild_5");
        SetDescLab(pObj, pUserGuideTmp.Desc6, "Guild_6");
        SetDescLab(pObj, pUserGuideTmp.Desc7, "Guild_7");
        SetDescLab(pObj, pUserGuideTmp.Desc8, "Guild_8");
        SetDescLab(pObj, pUserGuideTmp.Desc9, "Guild_9");
        SetDescLab(pObj, pUserGuideTmp.Desc10, "Guild_10");

        return pObj;
    }

    /// <summary>
    /// Returns silently at any missing piece: name, child object, anchor component or GUI camera.
    /// </summary>
    static void SetCameraAnchor(GameObject GuideUIGameObj, string CameraAnchorName)
    {
        if (CameraAnchorName == null || CameraAnchorName.Length == 0)
        {
            return;
        }
        GameObject pCameraAnchorObj = MitCustomTools.GetGameObject(GuideUIGameObj, CameraAnchorName, false);
        if (pCameraAnchorObj == null)
        {
            return;
        }

        tk2dCameraAnchor pCameraAnchor = pCameraAnchorObj.GetComponent<tk2dCameraAnchor>();
        if (pCameraAnchor == null)
        {
            return;
        }
        Camera pCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        if (pCamera == null)
        {
            return;
        }
        pCameraAnchor.AnchorCamera = pCamera;
    }

    static void SetDescLab(GameObject GuideUIGameObj, string strDesc, string GuideGroupName)
    {
        if (strDesc == null || strDesc.Length == 0)
        {
            return;
        }
        if (GuideGroupName == null || GuideGroupName.Length == 0)
        {
            return;
        }
        GameObject pGroupObj = MitCustomTools.GetGameObject(GuideUIGameObj, GuideGroupName);
        if (pGroupObj == null)
        {
            Debug.LogWarning("教學界面[" + GuideUIGameObj.name + "]中沒有包含元件[" + GuideGroupName + "]");
            return;
        }
        // The text is written to the group's "DescLab" child TextMesh.
        TextMesh pTextLabTMP = pGroupObj.transform.Find("DescLab").GetComponent<TextMesh>();
        if (pTextLabTMP == null)
        {
            return;
        }
        pTextLabTMP.text = strDesc;
    }

    /// <summary>
    /// Dispatches on the first keyword found anywhere in the command, checked in this order:
    /// CloseUI, OpenUI, OpenMapGuide, Callback, MoveCamera. The command is split into words; words
    /// after the first are arguments.
    /// </summary>
    void DoEndAction()
    {
        S_UserGuide_Tmp pUserGuideTmp = GameDataDB.UserGuideDB.GetData(m_NowGuideID);
        if (pUserGuideTmp == null)
        {
            Debug.LogWarning("DoEndAction:要開啟的教學[" + m_NowGuideID + "]樣版不存在");
            return;
        }

        if (pUserGuideTmp.EndAction == null || pUserGuideTmp.EndAction.Length == 0)
        {
            return;
        }

        if (pUserGuideTmp.EndAction.IndexOf("CloseUI") >= 0)//表示結束要有檢查和動作
        {
            DoEndAction_CloseUI(pUserGuideTmp.EndAction);
        }
        else if (pUserGuideTmp.EndAction.IndexOf("OpenUI") >= 0)//表示結束要有檢查和動作
        {
            DoEndAction_OpenUI(pUserGuideTmp.EndAction);
        }
        else if (pUserGuideTmp.EndAction.IndexOf("OpenMapGuide") >= 0)//表示結束要有檢查和動作
        {
            DoEndAction_OpenMapGuide(pUserGuideTmp.EndAction);
        }
        else if (pUserGuideTmp.EndAction.IndexOf("Callback") >= 0)//表示結束要有檢查和動作
        {
            DoEndAction_Callback(pUserGuideTmp.EndAction);
        }
        else if (pUserGuideTmp.EndAction.IndexOf("MoveCamera") >= 0)//表示結束要有檢查和動作
        {
            DoEndAction_MoveCamera(pUserGuideTmp.EndAction);
        }
        else
        {
            Debug.LogWarning("教學結束:沒有針對命令[" + pUserGuideTmp.EndAction + "]設對應的動作");
        }
    }

    /// <summary>
    /// Expects "CloseUI &lt;name&gt;"; commands with fewer than two words are ignored.
    /// </summary>
    void DoEndAction_CloseUI(string Command)
    {
        string[] SplitParam = ConsoleCommand.GetCmdWords(Command);
        if (SplitParam.Length < 2)
        {
            return;
        }

        string UIName = SplitParam[1];
        if (Project2App.instance.guiManager.HideGUI(UIName) == false)
        {
            Debug.LogWarning("教學結束:無法關閉指定的界面[" + UIName + "]");
        }
    }

    void DoEndAction_OpenUI(string Command)
    {
        string[] SplitParam = ConsoleCommand.GetCmdWords(Command);
        if (SplitParam.Length < 2)
        {
            return;
        }

        string UIName = SplitParam[1];
        // The upgrade window is opened in upgrade mode if needed and then bound to m_Building.
        // That field is set by an earlier ShowMapGuide.
        if (UIName == typeof(GUIInfoAndUpgrade).Name)//指定開啟建築物升級界面
        {
            if (!GUIInfoAndUpgrade.instance.gameObject.activeInHierarchy)
            {
                GUIInfoAndUpgrade.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Upgrade);
            }
            GUIInfoAndUpgrade.instance.SetDataByBuildingGUID(m_Building.m_GUID);
            return;
        }
        if (Project2App.instance.guiManager.ShowGUI(UIName) == false)
        {
            Debug.LogWarning("教學結束:無法開起指定的界面[" + UIName + "]");
        }
    }

    /// <summary>
    /// Expects "OpenMapGuide &lt;id&gt; [nextGuide]". The same number serves as the UserGuideDB
    /// template id and as the building template to search for. For example, "OpenMapGuide 120 121"
    /// shows marker 120 over the matching building, and guide 121 follows the marker click.
    /// </summary>
    void DoEndAction_OpenMapGuide(string Command)
    {
        string[] SplitParam = ConsoleCommand.GetCmdWords(Command);
        if (SplitParam.Length < 2)
        {
            return;
        }
        int MapGuideID = 0;
        int.TryParse(SplitParam[1], out MapGuideID);

        // Reset before parsing, so omitting the third word clears any earlier follow-up guide.
        m_ClickNextGuideID = 0;
        if (SplitParam.Length >= 3)
        {
            int.TryParse(SplitParam[2], out m_ClickNextGuideID);
        }

        if (MapGuideID == 0)
        {
            Debug.LogWarning("DoEndAction_OpenMapGuide:無法從指令[" + Command + "]取得指定MapGuideID");
            return;
        }
        int GUID = GetBuildingGUID(MapGuideID, true);
        ShowMapGuide(MapGuideID, GUID);

        // The camera moves only if the building exists.
        if (Project2App.instance.mapManager.FindBuilding(GUID) != null)
        {
            Mit2DCamera.MoveToBuilding(GUID, null);
        }

    }

    /// <summary>
    /// Expects "MoveCamera X Y". Unparsable coordinates become 0. The move takes 0.5 s.
    /// </summary>
    void DoEndAction_MoveCamera(string Command)
    {
        string[] SplitParam = ConsoleCommand.GetCmdWords(Command);
        if (SplitParam.Length < 3)
        {
            return;
        }
        int X = 0;
        int.TryParse(SplitParam[1], out X);

        int Y = 0;
        int.TryParse(SplitParam[2], out Y);

        Mit2DCamera.MoveTo(X, Y, 0.5f, null);
    }

    /// <summary>
    /// Expects exactly "Callback &lt;target&gt; &lt;method&gt;". The method is found by name among
    /// the target's public methods and called with no arguments. Target names not listed below
    /// invoke nothing.
    /// </summary>
    void DoEndAction_Callback(string Command)
    {
        string[] SplitParam = ConsoleCommand.GetCmdWords(Command);
        if (SplitParam.Length != 3)
        {
            return;
        }

		if (SplitParam[1] == "GUIHUD")
        {
            GUIHUD.instance.GetType().GetMethod(SplitParam[2]).Invoke(GUIHUD.instance, null);
        }
        else if (SplitParam[1] == "GUIUserGuide")
        {
            this.GetType().GetMethod(SplitParam[2]).Invoke(this, null);
        }
        else if (SplitParam[1] == "GUIHUDFight")
        {
            GUIHUDFight.instance.GetType().GetMethod(SplitParam[2]).Invoke(GUIHUDFight.instance, null);
        }
        else if (SplitParam[1] == "MapManager")
        {
            Project2App.instance.mapManager.GetType().GetMethod(SplitParam[2]).Invoke(Project2App.instance.mapManager, null);
        }
        else if (SplitParam[1] == "GUIOption")
        {
            GUIOption.instance.GetType().GetMethod(SplitParam[2]).Invoke(GUIOption.instance, null);
        }
        else if (SplitParam[1] == "WelriNia")
        {
            // WelriNia is a type, not an instance, so its method is called as a static method.
            typeof(WelriNia).GetMethod(SplitParam[2]).Invoke(typeof(WelriNia), null);
        }

        System.Type type = System.Type.GetType(SplitParam[1]);
    }

    /// <summary>
    /// Normal mode searches the player's own buildings and combat mode the defending side's. Any
    /// other mode returns -1, and -1 is always logged.
    /// </summary>
    public int GetBuildingGUID(int MapGuideID, bool bShowMessage)
    {
        int BuildingGUID = -1;
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Normal)
        {
            BuildingGUID = GUIBuildingList.GetBuildingGUIDByTemplateID(MapGuideID);
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            BuildingGUID = GUIBuildingList.GetDefenseSideBuildingGUIDByTemplateID(MapGuideID);
        }

        if (BuildingGUID == -1)
        {
            Debug.LogWarning("GetBuildingGUID:無法取得指定的自己建築物:[" + MapGuideID + "]");
        }
        return BuildingGUID;
    }

    /// <summary>
    /// Shows a marker over a building and confines input to it. If the template or the building is
    /// missing, it returns without changing anything beyond m_Building.
    /// </summary>
    public void ShowMapGuide(int MapGuideID, int buildingGUID)
    {
        S_UserGuide_Tmp pMapGuideTmp = GameDataDB.UserGuideDB.GetData(MapGuideID);
        if (pMapGuideTmp == null)
        {
            Debug.LogWarning("ShowMapGuide:無法取得UserGuide[" + MapGuideID + "]的樣版");
            return;
        }

        m_Building = Project2App.instance.mapManager.FindBuilding(buildingGUID);
        if (m_Building == null)
        {
            return;
        }

        // Deselecting and reselecting the tile refreshes a building that is already selected.
        if (m_Building.IsOnSelect)
        {
            m_Building.LocatedTile.DeSelect();
            m_Building.LocatedTile.OnSelect();
        }

        Tile LocatedTile = m_Building.LocatedTile;
        
        //生成教學相關介面
        m_MapGuideUIGameObj = CreateUserGuideGameObject(pMapGuideTmp);
        if (m_MapGuideUIGameObj == null)
        {
            Debug.LogWarning("ShowMapGuide:無法產生教學元件[" + pMapGuideTmp.GUIName + "]");
            return;
        }

        Check_ClickHereForBuilding(pMapGuideTmp, m_MapGuideUIGameObj);

        m_MapGuideUIGameObj.transform.parent = LocatedTile.transform;
        // Lifts the marker above the tile origin by half the building sprite's height, keeping the
        // marker's own z. For example, a sprite 80 units tall puts the marker at y 40.
        m_MapGuideUIGameObj.transform.localPosition
            = new Vector3(0, m_Building.GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y * 0.5f, m_MapGuideUIGameObj.transform.localPosition.z);

        m_MapGuideUIGameObj.transform.localScale = new Vector3(1f, 1f, 1f);
        // The marker is moved to the Default layer so the map camera renders it with the building,
        // instead of the GUI camera.
        WelriNia.ChangeLayersRecursively(m_MapGuideUIGameObj.transform, "Default");
        // Disables the HUD controls for the current mode; DelMapGuideUIGameObject re-enables the
        // same set.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Normal)
        {
            GUIHUD.instance.EnableHUDMenu(false);
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            GUIHUDFight.instance.m_BackToMapMenuButton.enabled = false;
            GUIHUDFight.instance.m_FightButton.enabled = false;
        }
        Project2App.instance.mapManager.AddLockInputMenuList(m_MapGuideUIGameObj);
    }

    void OnBaseBtn_Click(tk2dUIItem uiItem)
    {
        // Taps are ignored while a specific target must be clicked or a delayed next step is
        // pending.
        if (m_bClickHere || m_bClickBuilding || m_bClickButton || (m_DelayShow > 0f))
        {
            return;
        }
        this.OnDeviceReturnBtnPress();
    }

    void OnClickHereBtn_Click(tk2dUIItem uiItem)
    {
        this.OnDeviceReturnBtnPress();
    }

    /// <summary>
    /// Selects the building the marker pointed at and removes the marker. It then starts the
    /// follow-up guide from the OpenMapGuide command, if any, and clears that id afterwards.
    /// </summary>
    void OnClickHereForBuildingBtn_Click(tk2dUIItem uiItem)
    {
        m_Building.LocatedTile.OnSelect();
        DelMapGuideUIGameObject();

        if (m_ClickNextGuideID > 0)
        {
            ShowUserGuide(m_ClickNextGuideID);
            m_ClickNextGuideID = 0;
        }
    }

    /// <summary>
    /// The button's lock exemption is dropped before advancing, so it is locked again under the
    /// guide's global lock. The catch-all item is reactivated, and the handler unhooks itself.
    /// </summary>
    void OnClickHereForButtonBtn_Click(tk2dUIItem uiItem)
    {
        uiItem.SetIgnoreLock(false);
        OnDeviceReturnBtnPress();
        m_BaseGUI.gameObject.SetActive(true);
        uiItem.OnClickUIItem -= OnClickHereForButtonBtn_Click;
    }

    private string m_SaveFunctionName = "";

    /// <summary>
    /// userGuideID of the pending CheckFlag guide, or -1 for none.
    /// </summary>
    private int m_typeOneGuideGUID = -1;
    /// <summary>
    /// m_UserGuideDB key of that pending guide, used to mark it played.
    /// </summary>
    private int m_typeOneUserGuideRecordID = -1;

    /// <summary>
    /// Keyed by UserGuideFS GUID; each record's userGuideID points into UserGuideDB.
    /// </summary>
    private Dictionary<int, UserGuideRecord> m_UserGuideDB = new Dictionary<int, UserGuideRecord>();
}
