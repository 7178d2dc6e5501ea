/*
 * Builds and runs the barrack screen: a grid of two rows of eight citizen slots, a set of
 * mercenary slots and a star total. It shows either the player's own role data, which can be
 * edited, or another role's data, which is read-only. Awake clones the reference row and slot
 * objects once, and Open refreshes every slot from m_RoleDataEx. Clicks, drags and drops on slots
 * become BarrackOperationData entries through AddOperation. Each entry is applied to the local
 * role data at once and queued in m_OperationList; the list is cleared on Open and sent to the
 * server, in recorded order, from Close. Slot indices travel in object names and are parsed back
 * in the input handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/BarrackMenu")]
public class GUIBarrack : Singleton<GUIBarrack>
{
    /// <summary>
    /// One per grid row, filled in CreateSlot; Close uses these fields to put the row and its
    /// content sprite back where they started.
    /// </summary>
    public class S_BarrackTeam
    {
        /// <summary>
        /// Row index: 0 for the top row, 1 for the second.
        /// </summary>
        public int m_TeamID;
        public GameObject m_Team;
        public TMPro.TextMeshPro m_TeamText;
        /// <summary>
        /// Reparented in CreateSlot to the same parent as the row, so it no longer moves with the
        /// row object.
        /// </summary>
        public tk2dSprite m_TeamContent;
        /// <summary>
        /// Taken from CreateSlot's unlock list, or 1 when that list has no entry for this row;
        /// RefreshSlot compares it with the barrack building level.
        /// </summary>
        public int m_UnlockLv;
        public TextMesh m_UnlockLvText;
        /// <summary>
        /// Local position captured right after the row is placed in CreateSlot; Close restores it.
        /// </summary>
        public Vector3 m_OriLocalPos;
    }

    /// <summary>
    /// Indexed by slot number (row * COL_SIZE + col), because CreateSlot adds slots in exactly that
    /// order.
    /// </summary>
    private List<cUI_BarrackSlot> m_BarrackSlotList = new List<cUI_BarrackSlot>();
    public List<S_BarrackTeam> m_TeamList = new List<S_BarrackTeam>();
    /// <summary>
    /// Only m_OriLocalPos is filled, from the mercenary frame, in CreateSlot.
    /// </summary>
    public S_BarrackTeam m_MercenaryTeamData = new S_BarrackTeam();

    /// <summary>
    /// Index i is mercenary slot i; RefreshMercenarySlots uses the same index as the key of role
    /// data mercenaryIn.
    /// </summary>
    public List<cUI_BarrackMercenarySlot> m_MercenarySlot = new List<cUI_BarrackMercenarySlot>();

    // 開啟 UI 前要先把這個 UI 關閉
    // 汎用，所有需要查看兵營，且必須暫時關閉的 UI 方便在此添加
    [HideInInspector]
    public List<cSingleton> m_WaitCloseUIList = new List<cSingleton>();

    /// <summary>
    /// UIs to reopen when the barrack is closed with the close button or backspace;
    /// OnCloseButtonClick opens each one, then clears the list.
    /// </summary>
    [HideInInspector]
    public List<cSingleton> m_WaitOpenUIList = new List<cSingleton>();

    /// <summary>
    /// Assigned outside this class and not used by any method here.
    /// </summary>
    public UI_BarrackControl m_UI_BarrackControl;

    public tk2dUIItem m_CloseButton;
    public GameObject m_InputMaskCollider;
    public tk2dSlicedSprite m_BG_Left;
    public tk2dSlicedSprite m_BG_Right;

    public TextMesh m_TitleText;
    public tk2dSlicedSprite m_Title1Sprite;

    public TMPro.TextMeshPro m_StarText;
    public tk2dUIItem m_addStarButton;

    /// <summary>
    /// Shown only on the player's own barrack, through the role system's PvP-exp check; a slot
    /// click hides it.
    /// </summary>
    public GameObject m_PromptObj;

    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public tk2dCameraAnchor m_CameraAnchorUpperRight;

    /// <summary>
    /// Template for one slot button, cloned 16 times in CreateSlot and then deactivated; each
    /// clone's name is this name plus the slot index.
    /// </summary>
    public GameObject m_BarrackSlotRefObj;
    /// <summary>
    /// Template for one row, cloned per row in CreateSlot and then deactivated; its sliced-sprite
    /// height sets the row spacing.
    /// </summary>
    public GameObject m_TeamRefObj;
    public GameObject m_SmallTeamRefObj;
    /// <summary>
    /// Anchor position for team content sprites; Close places row 0's content here and each later
    /// row's content lower by the row spacing.
    /// </summary>
    public GameObject m_TeamContentRefObj;

    public tk2dSlicedSprite m_MercenaryFrame;
    public tk2dSprite m_MercenaryTextContent;
    public TMPro.TextMeshPro m_MercenaryText;

    public tk2dUIItem m_GoSummonButton;
    public tk2dUIItem m_GoIntensifyButton;

    /// <summary>
    /// 8 columns by 2 rows gives 16 slots, the same number the literal 16 caps in the slot loops
    /// and range checks below.
    /// </summary>
    const int COL_SIZE = 8;
    const int ROW_SIZE = 2;

    /// <summary>
    /// Index of the highlighted slot, in the range 0 to 15; Start sets it to 0, and clicks, drops
    /// and GUID lookups change it.
    /// </summary>
    public int m_SelectSlotID { get; private set; }

    /// <summary>
    /// Pending edits for this session, in the order the player made them; Open clears the list and
    /// Close sends it.
    /// </summary>
    List<BarrackOperationData> m_OperationList = new List<BarrackOperationData>();

    // 玩家之前的角色資料
    C_RoleDataEx m_RoleDataEx;
    /// <summary>
    /// True only when the screen was opened without foreign role data; every slot handler returns
    /// early when false, so another role's barrack is view-only.
    /// </summary>
    bool m_MyOwnBarrack;

    /// <summary>
    /// Popup that CheckCloseCitizenSimpleMsgObj hides on a left click outside m_NowSlotButtonBase;
    /// both fields are set from outside this class.
    /// </summary>
    public GameObject m_NowEnableCitizenSimpleMsgObj;
    public GameObject m_NowSlotButtonBase;

    /// <summary>
    /// Runs before Start and before any Open, so the 16 slots and m_BarrackSlotList already exist
    /// when RefreshSlot first indexes them.
    /// </summary>
    protected virtual void Awake()
    {
        CreateSlot();

        m_MercenaryText.text = GameDataDB.StrID(3503);
    }

    // Use this for initialization
    void Start()
    {
        // Layout is sized from the UI screen size. For example, on a 1280×720 UI screen the input
        // mask collider is 1280×720, each half background is 640×720 and the title sprite is 1024
        // wide, which is 80% of the width.
        InitPos();

        m_SelectSlotID = 0;

        Camera screenCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = screenCamera;
        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);
        m_CameraAnchorUpperRight.AnchorCamera = screenCamera;

        m_TitleText.text = GameDataDB.StrID(3201);

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_addStarButton.OnClickUIItem += PressAddStarBtn;

        m_GoSummonButton.OnClickUIItem += OnGoSummonButtonClick;
        m_GoIntensifyButton.OnClickUIItem += OnGoIntensifyButtonClick;

        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
    }

    /// <summary>
    /// Polled every frame because the popup closes on any left click outside its slot, not on an
    /// event sent to it.
    /// </summary>
    void Update()
    {
        CheckCloseCitizenSimpleMsgObj();
    }

    /// <summary>
    /// Needs m_RoleDataEx and m_MyOwnBarrack set first, which OpenEXWithRoleData does. Slots are
    /// refreshed before base.Open so the first frame shows current data.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.PlayBGMusicByGUID(10012);
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        // The add-star, summon and intensify buttons are shown only on the player's own barrack.
        m_addStarButton.gameObject.SetActive(m_MyOwnBarrack);
        RefreshSlot();
        RefreshMercenarySlots();

        base.Open();

        // 初始設定
        m_OperationList.Clear();
        CheckShowPrompt();
        m_GoSummonButton.gameObject.SetActive(m_MyOwnBarrack);
        m_GoIntensifyButton.gameObject.SetActive(m_MyOwnBarrack);

        // Registers the screen with the root UI so that backspace closes it through the same path
        // as the close button.
        Singleton<GUIRoot>.instance.AddOpenUI(gameObject, OnBackSpaceClose, UICloseCondition.Backspace);
    }

    public override void OpenEX()
    {
        OpenEXWithRoleData(null);
    }

    /// <summary>
    /// A null argument means the player's own barrack: live role data and editing on. Any other
    /// value shows that role's barrack read-only.
    /// </summary>
    public void OpenEXWithRoleData(C_RoleDataEx roleDataEx = null)
    {
        if (roleDataEx == null)
        {
            m_RoleDataEx = Project2App.instance.roleSystem.GetRoleData();
            m_MyOwnBarrack = true;
        }
        else
        {
            m_RoleDataEx = roleDataEx;
            m_MyOwnBarrack = false;
        }

        // Both fields are set before base.OpenEX; Open, RefreshSlot and every slot handler read
        // them.
        base.OpenEX();
    }

    /// <summary>
    /// Full teardown: re-enables the close button, resets row layout, releases the mask, input lock
    /// and music, updates the user guide, and then sends the queued edits to the server.
    /// </summary>
    public override void Close()
    {
        base.Close();

        m_CloseButton.enabled = true;

        // 還原子代角落位置
        GameObject _ParentObj = m_TeamContentRefObj;
        // Holds the previous row's original y, so each step finds the gap between neighbouring
        // rows.
        float _PreY = 0.0f;

        float _AngleY = 0.0f;
        // Rows are restored to their starting scale and position; the z value is copied from the
        // original z.
        for (int i = 0; i < Singleton<GUIBarrack>.instance.m_TeamList.Count; i++)
        {
            S_BarrackTeam _BarrackTeam = Singleton<GUIBarrack>.instance.m_TeamList[i];

            _BarrackTeam.m_Team.gameObject.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
            _BarrackTeam.m_Team.gameObject.transform.localPosition = new UnityEngine.Vector3(
                _BarrackTeam.m_OriLocalPos.x,
                _BarrackTeam.m_OriLocalPos.y,
                _BarrackTeam.m_OriLocalPos.z);
            if (i == 0)
            {
                _PreY = _BarrackTeam.m_OriLocalPos.y;
            }

            // Worked case: with rows at y 0 and -45, i = 0 gives 0, so row 0's content sits at the
            // anchor; i = 1 gives (-45 - 0) * 1 = -45, so row 1's content sits 45 lower.
            _AngleY = (_BarrackTeam.m_OriLocalPos.y - _PreY) * i;

            _BarrackTeam.m_TeamContent.gameObject.transform.localPosition = new UnityEngine.Vector3(
                    _ParentObj.transform.localPosition.x,
                    _ParentObj.transform.localPosition.y + _AngleY,
                    _ParentObj.transform.localPosition.z);

            _PreY = _BarrackTeam.m_OriLocalPos.y;
        }

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Project2App.instance.PlayBGMusicByGUID(10010);


        // When the sell-citizen guide step has been played but the open-barrack step has not,
        // closing the barrack marks the open-barrack step played and moves the guide on.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuideData.Type.GoSellCitizen))
        {
            // 如果進入過兵營後玩家才領取教學獎勵，順便把兵營會碰到的步驟檢查寫回去
            // 讓玩家下次開啟遊戲時能夠直接推一般步驟
            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuideData.Type.OpenBarrack))
            {
                Singleton<GUIUserGuide>.instance.SetUserGuidePlayed((int)UserGuideData.Type.OpenBarrack);
                Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
            }
        }

        // 初始化 AssignedCitizenCount
        WelriNia.InitAssignedCitizenCount();

        // 最後送出伺服器哪
        SendOperationToServer();

        Singleton<GUIRoot>.instance.RemoveOpenUI(gameObject);
    }

    /// <summary>
    /// Disables the close button, and Close turns it back on, so the button cannot be pressed again
    /// while the screen is closing.
    /// </summary>
    public override void CloseEX()
    {
        base.CloseEX();

        m_CloseButton.enabled = false;
    }

    /// <summary>
    /// Uses the same guide gate as CheckUserGuideIsDone: during that guide stage, a star total
    /// under 8 shows a message and stays in the barrack. Otherwise it leaves through the
    /// close-button path and opens the item mall on its barrack goods.
    /// </summary>
    void PressAddStarBtn(tk2dUIItem uiItem)
    {
        // 過新手開市後進兵營時如果星數未達賣出居民則出提示訊息並且不開市集
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuideData.Type.GoSellCitizen))
        {
            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuideData.Type.OpenBarrack))
            {
                if (m_RoleDataEx.GetBarrackNowStarLv() < 8)
                {
                    string _MsgTitle = GameDataDB.StrID(3216);
                    string _MsgContent = GameDataDB.StrID(3215);
                    Singleton<GUIMessageBox>.instance.Show(_MsgTitle, _MsgContent, ENUM_MessageBoxType.OK);

                    return;
                }
            }
        }

        OnCloseButtonClick(null);

        Singleton<GUIItemMall>.instance.GoToGoods((int)ENUM_MenuType.ENUM_MenuType_Barrack);
    }

    /// <summary>
    /// Builds the grid once from the reference objects. Rows are stacked downward by the row height
    /// plus 5, and slots are spaced across by the slot width plus 9. For example, a slot sprite 60
    /// wide gives a step of 69, so column 3 sits 207 to the right of the reference slot.
    /// </summary>
    void CreateSlot()
    {
        // 計算每排的高度
        Vector2 _DimensionsY = m_TeamRefObj.GetComponent<tk2dSlicedSprite>().dimensions;
        float _DistanceY = 5f + _DimensionsY.y;
        // 計算每個招募欄位的寬跳
        float _DistanceSlotX = 9f;
        tk2dSlicedSprite _slotsprite = m_BarrackSlotRefObj.transform.Find("ButtonGraphic").gameObject.GetComponent<tk2dSlicedSprite>();
        float _SlotX = _slotsprite.dimensions.x + _DistanceSlotX;


         //獲取解鎖各排需要的等級
        int UnlockLv = 0;
        // Each time a ResourceMaxDB record, read in table order, raises the barrack size above
        // every earlier record, that record's GUID is stored. For sizes 8, 8, 16 on GUIDs 1, 2, 3
        // the list is [1, 3], so row 0 unlocks at 1 and row 1 at 3.
        List<int> NeedUnlockList = new List<int>();
        S_ResourceMax_Tmp resourceMaxTmp = null;
        int _ListSize = GameDataDB.ResourceMaxDB.GetDataSize();
        GameDataDB.ResourceMaxDB.ResetByOrder();

        for (int i = 0; i < _ListSize; i++)
        {
            resourceMaxTmp = GameDataDB.ResourceMaxDB.GetDataByOrder();
            if (resourceMaxTmp != null)
            {
                int size = resourceMaxTmp.Castle[(int)ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize];
                if (UnlockLv < size)
                {
                    UnlockLv = size;
                }
                else
                {
                    // A record that does not raise the size adds no unlock step, so equal or
                    // smaller sizes are skipped.
                    continue;
                }
                int Tmp_guid = resourceMaxTmp.GetGUID();
                NeedUnlockList.Add(Tmp_guid);
            }
        }
        // 要一個一個產生
        for (int iRow = 0; iRow < ROW_SIZE; iRow++)
        {
            GameObject objTeam = Instantiate(m_TeamRefObj);
            objTeam.name = m_TeamRefObj.name + iRow.ToString();
            objTeam.transform.parent = m_TeamRefObj.transform.parent;
            objTeam.transform.localScale = m_TeamRefObj.transform.localScale;
            // Row 0 sits at the reference y and row 1 one row spacing lower. Their z values are
            // the reference z minus 4 and minus 2.
            objTeam.transform.localPosition = new UnityEngine.Vector3(
                m_TeamRefObj.transform.localPosition.x,
                m_TeamRefObj.transform.localPosition.y - _DistanceY * iRow,
                m_TeamRefObj.transform.localPosition.z - (2 - iRow) * 2);

            S_BarrackTeam _BarrackTeam = new S_BarrackTeam();
            _BarrackTeam.m_TeamID = iRow;
            _BarrackTeam.m_Team = objTeam;
            _BarrackTeam.m_TeamContent = objTeam.transform.Find("TeamContent").GetComponent<tk2dSprite>();
            _BarrackTeam.m_TeamText = objTeam.transform.Find("TeamContent/TeamText").GetComponent<TMPro.TextMeshPro>();
            _BarrackTeam.m_TeamText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(3214), iRow + 1);

            int nowUnlock = 1;
            if(iRow<NeedUnlockList.Count)
            {
                nowUnlock = NeedUnlockList[iRow];
            }
            _BarrackTeam.m_UnlockLv = nowUnlock;
            _BarrackTeam.m_UnlockLvText = objTeam.transform.Find("UnlockText").GetComponent<TextMesh>();
            _BarrackTeam.m_UnlockLvText.text = string.Format(GameDataDB.StrID(168),nowUnlock);
            _BarrackTeam.m_OriLocalPos = objTeam.transform.localPosition;
            m_TeamList.Add(_BarrackTeam);

            // Moved out from under the row so its position can be set on its own; Close places it
            // relative to m_TeamContentRefObj.
            _BarrackTeam.m_TeamContent.transform.parent = _BarrackTeam.m_Team.transform.parent;


            for (int iCol = 0; iCol < COL_SIZE; iCol++)
            {
                int iSlot = iRow * COL_SIZE + iCol;

                // Stops at 16 slots even if the row or column constants change, matching the
                // 16-entry range checks used elsewhere.
                if (iSlot + 1 > 16)
                {
                    break;
                }

                GameObject objSlot = Instantiate(m_BarrackSlotRefObj);
                // The trailing number in this name is the slot index; the click, drag and drop
                // handlers read it back with Substring, so the prefix and the number must stay as
                // built here.
                objSlot.name = m_BarrackSlotRefObj.name + iSlot.ToString();
                objSlot.transform.parent = objTeam.transform;
                objSlot.transform.localScale = m_BarrackSlotRefObj.transform.localScale;
                objSlot.transform.localPosition = new UnityEngine.Vector3(
                    m_BarrackSlotRefObj.transform.localPosition.x + _SlotX * iCol,
                    0,
                    0);

                // Each slot forwards click, drag and drop to this class; the handlers find which
                // slot was hit from the object name.
                cUI_BarrackSlot bseSlot = new cUI_BarrackSlot();
                bseSlot.Init(objSlot);
                bseSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
                bseSlot.m_Base.OnDragUIItem += OnSlotButtonDrag;
                bseSlot.m_Base.OnDropUIItem += OnSlotButtonDrop;
                m_BarrackSlotList.Add(bseSlot);
            }
        }

        m_MercenaryTeamData.m_OriLocalPos = m_MercenaryFrame.transform.localPosition;

        // The templates are hidden so only the clones are visible.
        m_TeamRefObj.SetActive(false);
        m_BarrackSlotRefObj.SetActive(false);
    }

    /// <summary>
    /// Rebuilds every slot from the role data. Slots at or past the barrack capacity are locked. An
    /// open slot whose GUID has no citizen record offers Add. Any other slot shows its citizen.
    /// With a capacity of 10, for example, slots 10 to 15 are locked.
    /// </summary>
    public void RefreshSlot()
    {
        int _SizeTmp = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);

        // 刷新文字
        for (int iRow = 0; iRow < ROW_SIZE; iRow++)
        {
            for (int iCol = 0; iCol < COL_SIZE; iCol++)
            {
                int iSlot = iRow * COL_SIZE + iCol;

                if (iSlot + 1 > 16)
                {
                    break;
                }

                // Cleared first so a slot reused for another state keeps none of its old citizen
                // display.
                m_BarrackSlotList[iSlot].SetEmpty();

                if (iSlot >= _SizeTmp)
                {
                    m_BarrackSlotList[iSlot].SetSlotType(ENUM_BarrackNewSlotType.Lock);
                    continue;
                }

                int _CitizenGUID = m_RoleDataEx.barrackData.citizenGUID[iSlot];

                S_CitizenData _CitizenData = null;
                m_RoleDataEx.citizenData.TryGetValue(_CitizenGUID, out _CitizenData);
                if (_CitizenData == null)
                {
                    m_BarrackSlotList[iSlot].SetSlotType(ENUM_BarrackNewSlotType.Add);
                    continue;
                }
                else
                {
                    m_BarrackSlotList[iSlot].SetSlotType(ENUM_BarrackNewSlotType.Normal);
                    m_BarrackSlotList[iSlot].SetData(_CitizenGUID, m_RoleDataEx, m_MyOwnBarrack);
                }
            }
        }


        // Star text and selection are refreshed before the building lookup, so they update even
        // when that lookup fails and the method returns early.
        RefreshStarLv();
        if (m_MyOwnBarrack)
        {
            // Only the player's own barrack shows a selected slot.
            RefreshSelectContent();
        }
        S_BuildingData _BuildingData = m_RoleDataEx.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack);
        if (_BuildingData == null)
        {
            Debug.Log("無法取得兵營建築物資料");
            return;
        }

        // A row's unlock text stays visible until the barrack building level reaches that row's
        // m_UnlockLv.
        int _nowLevel = m_RoleDataEx.GetBuildingLv(_BuildingData);
        foreach (S_BarrackTeam _BarrackTeam in m_TeamList)
        {
            _BarrackTeam.m_UnlockLvText.gameObject.SetActive(true);
            if (_nowLevel >= _BarrackTeam.m_UnlockLv)
            {
                _BarrackTeam.m_UnlockLvText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A viewed barrack never shows the prompt; for the player's own barrack, the role system
    /// decides.
    /// </summary>
    void CheckShowPrompt()
    {
        if (m_MyOwnBarrack == false)
        {
            m_PromptObj.SetActive(false);
            return;
        }

        Project2App.instance.roleSystem.SetShowPromptByPvpExp(m_PromptObj);
    }

    /// <summary>
    /// Shows the current barrack star total against the allowed maximum, using format string 3211.
    /// </summary>
    public void RefreshStarLv()
    {
        int _NowStarLv = m_RoleDataEx.GetBarrackNowStarLv();
        int _MaxStarLv = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);

        string _StrTemp = "";
        string _StrID = GameDataDB.StrID(3201);
        _StrTemp += string.Format(GameDataDB.StrID(3211), _NowStarLv, _MaxStarLv);

        m_StarText.text = _StrTemp;
    }

    /// <summary>
    /// The guild building level is the number of open mercenary slots. At level 2 with four slots,
    /// slots 0 and 1 offer Add, and slots 2 and 3 are locked showing levels 3 and 4.
    /// </summary>
    void RefreshMercenarySlots()
    {
        int _SizeTmp = m_RoleDataEx.GetBuildingLv(m_RoleDataEx.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));
        for (int i = 0; i < m_MercenarySlot.Count; i++)
        {
            cUI_BarrackMercenarySlot _MercenarySlot = m_MercenarySlot[i];
            if (i < _SizeTmp)
            {
                _MercenarySlot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD);
            }
            else
            {
                _MercenarySlot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK);
                _MercenarySlot.SetLockTextLv(i + 1);
            }
        }

        // mercenaryIn is keyed by slot index; a hired entry disables the slot's button, and a key
        // beyond the open count is only logged.
        foreach (KeyValuePair<int, S_MercenaryIn> _Pair in m_RoleDataEx.mercenaryIn)
        {
            if (_Pair.Key < _SizeTmp)
            {
                cUI_BarrackMercenarySlot _Slot = m_MercenarySlot[_Pair.Key];
                _Slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED);
                _Slot.m_ItemButton.enabled = false;
                _Slot.SetData(_Pair.Value, m_MyOwnBarrack);
            }
            else
            {
                WelriNia.DebugErrorLogForUnityEditor("SetSlotData - 等級與資料 key 值不符");
            }
        }
    }

    /// <summary>
    /// Queues a delete for the citizen in the selected slot; nothing happens if no slot is selected
    /// or the slot's GUID has no citizen record.
    /// </summary>
    public void RemoveCitizenFromSelectSlot()
    {
        if (m_SelectSlotID < 0)
        {
            return;
        }

        int _CitizenGUID = m_BarrackSlotList[m_SelectSlotID].m_GUID;

        if (!m_RoleDataEx.citizenData.ContainsKey(_CitizenGUID))
        {
            return;
        }

        AddOperation(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Del, m_SelectSlotID, _CitizenGUID, false);
    }

    /// <summary>
    /// Leaves the selection unchanged when no slot holds this GUID, because FindIndex then returns
    /// -1.
    /// </summary>
    public void SetSelectSlotIDByGUID(int GUID)
    {
        int _TmpID = m_BarrackSlotList.FindIndex(r => r.m_GUID.Equals(GUID));
        if (_TmpID < 0 || _TmpID >= m_BarrackSlotList.Count)
        {
            return;
        }
        m_SelectSlotID = _TmpID;
        RefreshSelectContent();
    }

    /// <summary>
    /// Highlights only the selected slot. Slots past capacity are cleared instead, so a locked slot
    /// never keeps a highlight.
    /// </summary>
    void RefreshSelectContent()
    {
        int _Tmp = m_SelectSlotID;
        if (_Tmp < 0 || _Tmp >= 16)
        {
            return;
        }

        int _SizeTmp = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);

        for (int iRow = 0; iRow < ROW_SIZE; iRow++)
        {
            for (int iCol = 0; iCol < COL_SIZE; iCol++)
            {
                int iSlot = iRow * COL_SIZE + iCol;

                if (iSlot >= 16)
                {
                    break;
                }

                if (iSlot >= _SizeTmp)
                {
                    m_BarrackSlotList[iSlot].SetEmpty();
                    continue;
                }

                if (_Tmp == iSlot)
                {
                    m_BarrackSlotList[iSlot].m_SelectContent.SetActive(true);
                }
                else
                {
                    m_BarrackSlotList[iSlot].m_SelectContent.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Returns whether placing the incoming citizen, in place of the outgoing one, keeps the
    /// barrack star total within its maximum. It returns false without a message when either
    /// citizen or its template cannot be found.
    /// </summary>
    private bool CheckStarLimit(int inCitizenGUID, int outCitizenGUID, bool bShowMessage)
    {
        S_CitizenData _InCitizenData = null;
        m_RoleDataEx.citizenData.TryGetValue(inCitizenGUID, out _InCitizenData);
        if (_InCitizenData == null)
        {
            Debug.Log("找不到居民的資料，CitizenGUID: " + inCitizenGUID);
            return false;
        }

        S_Citizen_Tmp _InCitizenDataTmp = GameDataDB.CitizenDB.GetData(_InCitizenData.tmpID);
        if (_InCitizenDataTmp == null)
        {
            Debug.Log("找不到居民的樣板資料，TemplateID: " + _InCitizenData.tmpID);
            return false;
        }

        int _NowStarLv = m_RoleDataEx.GetBarrackNowStarLv();
        int _MaxStarLv = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);

        int _CheckPosInBarrack = m_RoleDataEx.GetPosInBarrack(inCitizenGUID);

        int _InCitizenStarLevel = _InCitizenDataTmp.StarLV;
        // Templates of 6 stars or more count as 5 toward the barrack total.
        if (_InCitizenStarLevel >= 6)
            _InCitizenStarLevel = 5;

        // 表示沒有要換哪一個人上去
        if (outCitizenGUID == GameDefine.INVALID_GUID)
        {
            Debug.LogWarning("CheckStarLimit - outCitizenGUID == GameDefine.INVALID_GUID");
            Debug.LogWarning("BarrackPos:"+ _CheckPosInBarrack+", AddStar:"+ _InCitizenStarLevel);
            // A citizen already in the barrack adds nothing more. Otherwise, at a total of 20 out
            // of 24, a 5-star citizen fails (25 > 24) and a 4-star citizen passes (24).
            if (_CheckPosInBarrack >= 0)
            {
                _InCitizenStarLevel = 0;
            }
            Debug.LogWarning("NowStarLv:" + _NowStarLv + ", AddStar:" + _InCitizenStarLevel + ", MaxStarLv:" + _MaxStarLv);
            if (_NowStarLv + _InCitizenStarLevel > _MaxStarLv)
            {
                if (bShowMessage)
                {
                    string _MsgTitle = GameDataDB.StrID(3212);
                    string _MsgContent = GameDataDB.StrID(3213);
                    Singleton<GUIMessageBox>.instance.Show(_MsgTitle, _MsgContent, ENUM_MessageBoxType.OK);
                }

                return false;
            }
        }
        else
        {
            S_CitizenData _OutCitizenData = null;
            m_RoleDataEx.citizenData.TryGetValue(outCitizenGUID, out _OutCitizenData);
            if (_OutCitizenData == null)
            {
                Debug.LogError("找不到居民的資料，CitizenGUID: " + outCitizenGUID);
                return false;
            }

            S_Citizen_Tmp _OutCitizenDataTmp = GameDataDB.CitizenDB.GetData(_OutCitizenData.tmpID);
            if (_OutCitizenDataTmp == null)
            {
                Debug.LogError("找不到居民的樣板資料，TemplateID: " + _OutCitizenData.tmpID);
                return false;
            }

            // Replacing someone subtracts the outgoing citizen's template StarLV. At 24 out of 24,
            // putting in a 5-star for a 3-star fails (26 > 24), while putting it in for a 5-star
            // passes.
            if (_CheckPosInBarrack >= 0)
            {
                _InCitizenStarLevel = 0;
            }
            if (_NowStarLv + _InCitizenStarLevel - _OutCitizenDataTmp.StarLV > _MaxStarLv)
            {
                if (bShowMessage)
                {
                    string _MsgTitle = GameDataDB.StrID(3212);
                    string _MsgContent = GameDataDB.StrID(3213);
                    Singleton<GUIMessageBox>.instance.Show(_MsgTitle, _MsgContent, ENUM_MessageBoxType.OK);
                }

                return false;
            }
        }

        return true;
    }


    //檢查是否完成新手引導
    private bool CheckUserGuideIsDone()
    {
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuideData.Type.GoSellCitizen))
        {
            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuideData.Type.OpenBarrack))
            {
                if (m_RoleDataEx.GetBarrackNowStarLv() < 8)
                {
                    string _MsgTitle = GameDataDB.StrID(3216);
                    string _MsgContent = GameDataDB.StrID(3215);
                    Singleton<GUIMessageBox>.instance.Show(_MsgTitle, _MsgContent, ENUM_MessageBoxType.OK);

                    return false;
                }
            }
        }
        return true;
    }

    void OnBackSpaceClose()
    {
        OnCloseButtonClick(null);
    }
    /// <summary>
    /// When other UIs are waiting to be reopened, they open first and the barrack closes fully with
    /// Close; otherwise both the barrack and the mini citizen list go through CloseEX.
    /// </summary>
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        if (CheckUserGuideIsDone() == false)
            return;

        if (m_WaitOpenUIList.Count > 0)
        {
            foreach (cSingleton _SingletonTmp in m_WaitOpenUIList)
            {
                _SingletonTmp.Open();
            }
            m_WaitOpenUIList.Clear();

            if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUICitizenListNew_Mini>.instance.Close();
            }

            Close();

            return;
        }
        if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUICitizenListNew_Mini>.instance.CloseEX();
        }

        CloseEX();
    }

    /// <summary>
    /// Makes the clicked slot the selection, even a locked one. For an Add or Normal slot whose
    /// barrack building is editable, it opens the mini citizen list in battle mode and syncs that
    /// list's selection to the slot's citizen, or to no selection when the slot is empty.
    /// </summary>
    void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        if (!m_MyOwnBarrack)
        {
            return;
        }

        m_PromptObj.SetActive(false);

        // The slot index is the part of the object name after the reference slot's name, as built
        // in CreateSlot.
        int _Tmp = Convert.ToInt32(uiItem.gameObject.name.Substring(m_BarrackSlotRefObj.name.Length));

        if (_Tmp < 0 || _Tmp >= 16)
        {
            return;
        }

        int _CitizenGUID = m_RoleDataEx.barrackData.citizenGUID[_Tmp];

        m_SelectSlotID = _Tmp;

        if (m_BarrackSlotList[_Tmp].m_SlotType == ENUM_BarrackNewSlotType.Normal || m_BarrackSlotList[_Tmp].m_SlotType == ENUM_BarrackNewSlotType.Add)
        {
            S_BuildingData _BuildingData = m_RoleDataEx.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack);
            if (_BuildingData != null)
            {
                if (GUIBuilding.CheckCanEdit(_BuildingData.guid, true))
                {
                    Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(_BuildingData.guid);

                    if (!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
                    {
                        Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false, ENUM_CitizenListNewShowType.Battle);

                        // 兵營需要一些最後的刷新
                        Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBarrackNew(true);
                    }
                }
            }
        }

        if (_CitizenGUID == GameDefine.INVALID_GUID)
        {
            Singleton<GUICitizenListNew_Mini>.instance.SetNonSelected();
        }
        else
        {
            Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(_CitizenGUID);
        }

        RefreshSelectContent();

        bool _Tmp3 = Input.GetKey(KeyCode.LeftShift);
    }

    /// <summary>
    /// Only a slot holding a known citizen starts a drag; the exchange data records the barrack as
    /// the source, with the citizen GUID and its slot.
    /// </summary>
    void OnSlotButtonDrag(tk2dUIItem uiItem)
    {
        if (!m_MyOwnBarrack)
        {
            return;
        }

        if (uiItem == null)
        {
            return;
        }

        int _Tmp = Convert.ToInt32(uiItem.gameObject.name.Substring(m_BarrackSlotRefObj.name.Length));

        if (_Tmp < 0 || _Tmp >= 16)
        {
            return;
        }

        int _CitizenGUID = m_RoleDataEx.barrackData.citizenGUID[_Tmp];

        if (!m_RoleDataEx.citizenData.ContainsKey(_CitizenGUID))
        {
            return;
        }

        S_ExchangeData _Info = new S_ExchangeData();

        _Info.m_From_type = ENUM_EXCHANGE_TYPE.BARRACK;
        _Info.m_GUID = _CitizenGUID;
        _Info.m_SlotID = _Tmp;

        if (Singleton<GUIExchangeInfo>.instance != null)
        {
            Singleton<GUIExchangeInfo>.instance.Drag(_Info);
        }
    }

    /// <summary>
    /// Ends a drag on a slot. A move inside the barrack becomes Add on an empty slot or Switch on a
    /// filled one, with no star check. A citizen dragged in from the mini list must pass
    /// CheckStarLimit and is added with auto-lock on.
    /// </summary>
    void OnSlotButtonDrop(tk2dUIItem uiItem)
    {
        if (!m_MyOwnBarrack)
        {
            return;
        }

        // No drag is in progress, so there is nothing to drop or to reset.
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
        {
            return;
        }

        if (uiItem == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        int _Tmp = Convert.ToInt32(uiItem.gameObject.name.Substring(m_BarrackSlotRefObj.name.Length));

        if (_Tmp < 0 || _Tmp >= 16)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        S_ExchangeData _Info = Singleton<GUIExchangeInfo>.instance.m_Info;

        if (_Info == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        // Dropping a citizen back on its own slot just ends the drag.
        if (m_RoleDataEx.GetPosInBarrack(_Info.m_GUID) == _Tmp)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        // The target becomes the selection even when the star check below rejects the drop.
        m_SelectSlotID = _Tmp;

        switch (_Info.m_From_type)
        {
            case ENUM_EXCHANGE_TYPE.BARRACK:
                {
                    if (m_BarrackSlotList[_Tmp].m_GUID < 0)
                    {
                        AddOperation(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add, _Tmp, _Info.m_GUID, false);
                    }
                    else
                    {
                        AddOperation(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Switch, _Tmp, _Info.m_GUID, false);
                    }

                    break;
                }
            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
                {
                    if (CheckStarLimit(_Info.m_GUID, m_BarrackSlotList[_Tmp].m_GUID, /* 是否提示訊息*/true) == false)
                    {
                        break;
                    }

                    AddOperation(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add, _Tmp, _Info.m_GUID, /* 自動上鎖*/true);

                    break;
                }
        }

        // Every path that gets past the early checks ends by calling Drop, so the exchange state
        // is reset for the next drag.
        Singleton<GUIExchangeInfo>.instance.Drop();
    }

    /// <summary>
    /// Fills the selected slot without replacing anyone: INVALID_GUID as the outgoing citizen makes
    /// CheckStarLimit treat this as a pure addition.
    /// </summary>
    public void AssignByAssignButton(int GUID)
    {
        if (CheckStarLimit(GUID, GameDefine.INVALID_GUID, /* 是否提示訊息*/true) == true)
        {
            AddOperation(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add, m_SelectSlotID, GUID, /* 自動上鎖*/true);
        }
    }

    public void OnOpenButtonClick(tk2dUIItem uiItem)
    {
        GoToBarrack();
    }

    /// <summary>
    /// Closes every UI registered in the wait-close list before opening, and opens the player's own
    /// barrack only when it is not already showing.
    /// </summary>
    public void GoToBarrack()
    {
        if (m_WaitCloseUIList.Count > 0)
        {
            foreach (cSingleton _SingletonTmp in m_WaitCloseUIList)
            {
                _SingletonTmp.Close();
            }

            m_WaitCloseUIList.Clear();
        }

        if (!gameObject.activeInHierarchy)
        {
            OpenEX();
        }
    }

    /// <summary>
    /// Closes the barrack with full Close, so pending edits are sent before the summon screen
    /// opens.
    /// </summary>
    void OnGoSummonButtonClick(tk2dUIItem uiItem)
    {
        if (CheckUserGuideIsDone() == false)
            return;

        Close();
        Singleton<GUISummon>.instance.OpenEX();
    }

    public void OnGoIntensifyButtonClick(tk2dUIItem uiItem)
    {
        if (CheckUserGuideIsDone() == false)
            return;

        Close();
        Singleton<GUICitizenListNew_Full>.instance.OpenEX();
    }

    /// <summary>
    /// Does nothing unless a popup is showing. A left click whose ray from the GUI camera misses
    /// the current slot button's collider hides the popup.
    /// </summary>
    void CheckCloseCitizenSimpleMsgObj()
    {
        if (m_NowEnableCitizenSimpleMsgObj == null)
            return;

        if (!m_NowEnableCitizenSimpleMsgObj.activeInHierarchy)
            return;

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(UnityEngine.Input.mousePosition);
            RaycastHit hit;

            if (!m_NowSlotButtonBase.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
            {
                m_NowEnableCitizenSimpleMsgObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Records the edit for the server and applies it to the local role data at once, so the grid
    /// and the mini list show the result before Close sends it.
    /// </summary>
    public void AddOperation(ENUM_BarrackDeployType type, int SlotID, int citizenGUID, bool autolock)
    {
        BarrackOperationData data = new BarrackOperationData();
        data.DeployType = type;
        data.SlotID = SlotID;
        data.CitizenGUID = citizenGUID;
        data.AutoLock = autolock;
        m_OperationList.Add(data);

        switch(type)
        {
            case ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add:
                {
                    // 在陣列中找到被搬到其他兵營的那個人，並且將他原來的兵營欄位清掉
                    int _ClearIndex = -1;
                    // Add also moves a citizen that is already placed: its old slot is cleared to
                    // -1 before the citizen is written into the target.
                    for (int i = 0; i < m_RoleDataEx.barrackData.citizenGUID.Length; i++)
                    {
                        if (m_RoleDataEx.barrackData.citizenGUID[i] == citizenGUID)
                        {
                            _ClearIndex = i;
                            break;
                        }
                    }
                    if (_ClearIndex >= 0)
                    {
                        Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, _ClearIndex, -1);
                    }
                    Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, SlotID, citizenGUID);

                    if (autolock)
                    {
                        S_CitizenData _CitizenData = null;
                        m_RoleDataEx.citizenData.TryGetValue(citizenGUID, out _CitizenData);
                        if (_CitizenData != null)
                        {
                            // Sets the citizen's local lock flag to true, mirroring the lock
                            // request that SendOperationToServer sends.
                            _CitizenData.optionFlag.StuffLock = Convert.ToBoolean(autolock);
                        }
                    }
                }
                break;
            case ENUM_BarrackDeployType.ENUM_BarrackDeployType_Switch:
                {
                    // 在原先排序中找出這個 CitizenGUID 所在的位置
                    int _FindFromIndex = -1;
                    for (int i = 0; i < m_RoleDataEx.barrackData.citizenGUID.Length; i++)
                    {
                        if (m_RoleDataEx.barrackData.citizenGUID[i] == citizenGUID)
                        {
                            _FindFromIndex = i;
                            break;
                        }
                    }
                    // Switch swaps two slots. With A in slot 2 and B in slot 5, moving A to slot 5
                    // first writes B into slot 2 and then A into slot 5. B is written back only
                    // when A was found and slot 5 was not empty.
                    int _FindToCitizenGUID = m_RoleDataEx.barrackData.citizenGUID[SlotID];

                    // 要先清掉原來的
                    if (_FindFromIndex >= 0 && _FindToCitizenGUID != GameDefine.INVALID_GUID)
                    {
                        Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, _FindFromIndex, _FindToCitizenGUID);
                    }
                    Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, SlotID, citizenGUID);
                }
                break;
            case ENUM_BarrackDeployType.ENUM_BarrackDeployType_Del:
                {
                    Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, SlotID, GameDefine.INVALID_GUID);
                }
                break;
        }

        // Redraws the grid from the updated data. An open mini list is refreshed too, so it shows
        // who is now placed or removed.
        RefreshSlot();

        // 若移除兵營居民時，要把居民資料一併更新
        if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUICitizenListNew_Mini>.instance.RefreshCitizenListAll();

            // 如果有鎖定的居民圖示則也要一起刷新
            Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton();
        }
    }

    /// <summary>
    /// Sends each queued edit in the order it was made, so the server sees the same sequence as the
    /// local data. An auto-lock edit is followed by a lock request with value 1. The wait indicator
    /// appears only when at least one edit was sent.
    /// </summary>
    void SendOperationToServer()
    {
        if (m_OperationList.Count > 0)
        {
            for (int i = 0; i < m_OperationList.Count; i++)
            {
                BarrackOperationData bData = m_OperationList[i];
                JsonSlot_Farm.BarrackDeploy(bData.DeployType, bData.SlotID, bData.CitizenGUID);
                if (bData.AutoLock)
                {
                    JsonSlot_Farm.SetCitizenStaffLock(bData.CitizenGUID, Convert.ToInt32(bData.AutoLock));
                }
            }

            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }
}
