/*
 * A GM command console: a text input runs typed commands on the client or sends them to the
 * server. Below it is a scrolling list of known commands, narrowed to those whose command text
 * contains the first word typed. Awake builds the fixed command catalogue once and then creates
 * the list rows through the nested controller. Opening the menu, editing the text, pasting,
 * browsing history and sending all end in RefreshGMCommandAll. That method sorts the catalogue,
 * refilters it into a shared list and has the controller redraw from it. Clicking a row copies its
 * command into the input, and each sent text is kept in a history browsed with Ctrl plus Up or
 * Down.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Prefab("Prefabs/HUD/Menu/GMCommandMenu")]
public class GUIGMCommand : Singleton<GUIGMCommand>
{
    /// <summary>
    /// Full catalogue filled by AddGMCommand. RefreshGMCommandAll sorts it in place by order,
    /// highest first, so its element order after the first refresh is not the order it was added
    /// in.
    /// </summary>
    List<S_GMCommand> m_GMCommandList = new List<S_GMCommand>();
    /// <summary>
    /// Filtered view of m_GMCommandList, rebuilt by StringFilter. The controller's m_DisplayData
    /// points at this same instance, so clearing or refilling it changes what the list reads at
    /// once.
    /// </summary>
    List<S_GMCommand> m_TempGMCommandList = new List<S_GMCommand>();
    /// <summary>
    /// Cursor into m_TypeCommandList for Ctrl+Up and Ctrl+Down browsing. It runs from 0 to Count,
    /// where Count means past the newest entry with an empty input. SendGmCommand resets it to
    /// Count after each send.
    /// </summary>
    int m_NowCommandIndex;
    /// <summary>
    /// Every non-empty text sent through SendGmCommand, oldest first. It includes text that no
    /// handler recognised, and duplicates are kept.
    /// </summary>
    List<string> m_TypeCommandList = new List<string>();

    List<cUI_GMCommandSlot> m_GMCommandSlot = new List<cUI_GMCommandSlot>();

    private PrefabAttribute Temp = new PrefabAttribute();

    /// <summary>
    /// Adapts the base list class to GM commands. m_DisplayData supplies the row count and per-row
    /// data, m_SlotList wraps each pooled row object, and a click on a row writes that row's
    /// command into the outer menu's input.
    /// </summary>
    [System.Serializable]
    public class GMCommandListDynamicListController : DynamicListController
    {
        /// <summary>
        /// Data index of the last clicked row. It is assigned before the range check in
        /// OnSlotButtonClick, so after an ignored click it can hold a value outside m_DisplayData.
        /// </summary>
        public int m_NowClickID { get; private set; }

        /// <summary>
        /// One wrapper per pooled row object, appended in CreateListGraphics. Rows handed back by
        /// the base class are matched to their wrapper by transform.
        /// </summary>
        public List<cUI_GMCommandSlot> m_SlotList = new List<cUI_GMCommandSlot>();
        /// <summary>
        /// Rows to show. RefreshGMCommandAll replaces this with the outer menu's filtered list
        /// instance.
        /// </summary>
        public List<S_GMCommand> m_DisplayData = new List<S_GMCommand>();

        public GMCommandListDynamicListController()
        {
            m_NowClickID = 0;

            // Layout spacing values read by the base list class.
            this.m_SpacingY = 2.0f;
            this.m_SpacingBuffer = 6.0f;
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// Lets the base class build the pooled row objects, then wraps each one in a
        /// cUI_GMCommandSlot with a sequential m_SlotGUID starting at 0 and subscribes to its
        /// click. Each call appends more wrappers and more click subscriptions, and Awake makes the
        /// one call.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int index = 0;
            foreach (Transform trans in m_UnusedContentItems)
            {
                cUI_GMCommandSlot slot = new cUI_GMCommandSlot();
                slot.Init(trans.gameObject);
                slot.m_SlotGUID = index;
                slot.m_Base.OnClickUIItem += OnSlotButtonClick;
                m_SlotList.Add(slot);
                index++;
            }
        }

        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            // The base class passes a row root transform. The wrapper owning it is found by
            // comparing transforms, and a root with no wrapper keeps whatever the base class did
            // to it.
            int findIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (findIndex < 0) return;

            // itemId indexes m_DisplayData directly, so it has to be below GetDisplayDataCount.
            m_SlotList[findIndex].SetData(m_DisplayData[itemId]);
        }

        /// <summary>
        /// Maps a click back to a data row. The clicked UI item is located among the cached rows by
        /// hierarchy, and that position is offset by m_FirstCachedItem. Example: if the first
        /// cached row shows item 10 and the click lands inside the third cached row, findIndex is 2
        /// and m_NowClickID is 12.
        /// </summary>
        private void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int index = 0;
            int findIndex = -1;
            foreach (Transform trans in m_CachedContentItems)
            {
                // Unity's IsChildOf also returns true for the transform itself, so a clickable
                // item that is the row root still matches its row.
                if (uiItem.transform.IsChildOf(trans))
                {
                    findIndex = index;
                    break;
                }
                index++;
            }
            m_NowClickID = m_FirstCachedItem + findIndex;

            // Clicks that do not map to a displayed row are dropped, including an index past a
            // list that was filtered shorter.
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count) return;

            S_GMCommand data = m_DisplayData[m_NowClickID];
            if (data == null) return;

            // Replaces any typed text with the catalogue command, which ends in a space so
            // parameters can follow directly. Focus is then put on the input so OnGUI's key
            // handling applies.
            Singleton<GUIGMCommand>.instance.m_TextInput.Text = data.Command;
            Singleton<GUIGMCommand>.instance.m_TextInput.SetFocus();
        }
    }

    /// <summary>
    /// Mask object behind the menu. Start sizes its collider and sliced sprite to the UI screen
    /// size.
    /// </summary>
    public GameObject m_InputMaskCollider;

    public tk2dUIItem m_ButtonClose;
    public tk2dUIItem m_ButtonSend;
    public tk2dUITextInput m_TextInput;

    /// <summary>
    /// Serialized list settings. Its scroll area feeds OnScroll only while this menu is enabled.
    /// </summary>
    public GMCommandListDynamicListController m_GMCommandListDynamicListController;

    /// <summary>
    /// Wires the button and text events, fills the catalogue and then creates the list rows. Close,
    /// Send and the input's selection button are set to ignore the lock. Open separately registers
    /// this menu in the map manager's lock-input list.
    /// </summary>
    private void Awake()
    {
        InitPos();
        m_ButtonClose.OnClickUIItem += OnCloseButtonClick;
        m_ButtonClose.SetIgnoreLock(true);
        m_ButtonSend.OnClickUIItem += OnSendButtonClick;
        m_ButtonSend.SetIgnoreLock(true);
        m_TextInput.selectionBtn.OnClickUIItem += OnTextInputTextButtonClick;
        m_TextInput.selectionBtn.SetIgnoreLock(true);
        // Every change reported by the input refilters the list.
        m_TextInput.OnTextChange += OnTextInputTextChange;

        // Fills m_GMCommandList. It is the only code in this class that adds to the catalogue.
        AddGMCommand();
        m_GMCommandListDynamicListController.CreateListGraphics();
    }

    private void Start()
    {
        // Covers the whole UI screen. The depth of 1 only gives the box collider some thickness.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
    }

    private void Update()
    {

    }

    private void OnEnable()
    {
        // Subscribing here and removing the handler in OnDisable keeps one scroll subscription
        // across repeated enable and disable cycles.
        m_GMCommandListDynamicListController.m_ScrollableArea.OnScroll += m_GMCommandListDynamicListController.OnScroll;
    }

    private void OnDisable()
    {
        m_GMCommandListDynamicListController.m_ScrollableArea.OnScroll -= m_GMCommandListDynamicListController.OnScroll;
    }

    /// <summary>
    /// Keys are handled only while the input has focus. Enter sends the text, Ctrl+V appends
    /// clipboard text, and Ctrl+Up or Ctrl+Down browse history. Enter is tested separately from the
    /// Ctrl branches, and only one Ctrl branch can match a given event.
    /// </summary>
    private void OnGUI()
    {
        if (m_TextInput != null && m_TextInput.IsFocus)
        {
            if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                SendGmCommand();
            }

            bool needRefreshGMCommandAll = false;
            Event e = Event.current;
			//Ctrl + V:貼上ClipBoard的字串
            if (e.type == EventType.KeyDown && e.control && e.keyCode == KeyCode.V)
            {
                string clipBoard = ClipboardHelper.clipBoard;
                // Clipboard text is appended to the end of the input, not inserted at a cursor.
                m_TextInput.Text += clipBoard;
                needRefreshGMCommandAll = true;
            }
            //Ctrl + ↑:往之前的指令回溯
            else if(e.type == EventType.KeyDown && e.control && e.keyCode == KeyCode.UpArrow)
            {
                int listCount = m_TypeCommandList.Count;
                if (listCount > 0)
                {
                    // Stepping back clamps at the oldest entry. Example: after three sends the
                    // index is 3, so Ctrl+Up moves it to 2 and shows the newest entry, and
                    // repeated presses stop at 0. The upper clamp pulls any index above the last
                    // entry back to Count - 1.
                    m_NowCommandIndex--;
                    if (m_NowCommandIndex < 0) m_NowCommandIndex = 0;
                    else if (m_NowCommandIndex >= listCount) m_NowCommandIndex = listCount - 1;
                    m_TextInput.Text = m_TypeCommandList[m_NowCommandIndex];
                    needRefreshGMCommandAll = true;
                }
            }
            //Ctrl + ↓:往之後的指令前進
            else if (e.type == EventType.KeyDown && e.control && e.keyCode == KeyCode.DownArrow)
            {
                int listCount = m_TypeCommandList.Count;
                if (listCount > 0)
                {
                    m_NowCommandIndex++;
                    // Stepping past the newest entry clears the input and parks the index at
                    // Count, so the next Ctrl+Up shows the newest entry again. Example: with 3
                    // entries and index 2, Ctrl+Down gives 3, which clears the text.
                    if(m_NowCommandIndex >= listCount)
                    {
                        m_TextInput.Text = "";
                        m_NowCommandIndex = listCount;
                    }
                    else
                    {
                        m_TextInput.Text = m_TypeCommandList[m_NowCommandIndex];
                    }
                    needRefreshGMCommandAll = true;
                }
            }

            // Text set from code in the branches above is followed by this explicit refresh.
            if(needRefreshGMCommandAll == true)
            {
                RefreshGMCommandAll();
            }
        }
    }

    /// <summary>
    /// Registers the menu as blocking map input and as an open UI that closes on mouse up. The list
    /// is refreshed before base.Open, so it already matches the current input text when shown.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        RefreshGMCommandAll();
        GUIRoot.instance.AddOpenUI(this, UICloseCondition.MouseUp);
        base.Open();
    }

    /// <summary>
    /// Undoes both registrations made in Open after the base close. Dropping focus makes OnGUI's
    /// IsFocus check fail, which stops its key handling.
    /// </summary>
    public override void Close()
    {
        base.Close();

        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        GUIRoot.instance.RemoveOpenUI(this);

        m_TextInput.SetFocus(false);
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    /// <summary>
    /// Appends the fixed catalogue. The first six entries get guid 1 to 6 by pre-incrementing from
    /// 0. Each later block sets id to a round base (100, 200, … 1000, 2000) for its first entry and
    /// pre-increments after that, so /delrole is 100 and /resetall is 101. Command keeps a trailing
    /// space for parameters, and a higher order places an entry higher in the list.
    /// </summary>
    void AddGMCommand()
    {
        S_GMCommand tempData = new S_GMCommand();

        int id = 0;

        #region Common
        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/userguide ";
        tempData.Parameter = "GUID";
        tempData.Description = "新手導引";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetuserguidefw ";
        tempData.Parameter = "GUID";
        tempData.Description = "重置教學FW,讓它變成未完成狀態";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/showdialogue ";
        tempData.Parameter = "GUID";
        tempData.Description = "劇情界面";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/skipuserguide ";
        tempData.Parameter = "";
        tempData.Description = "跳過新手導引";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/reloadobj ";
        tempData.Parameter = "";
        tempData.Description = "重新載入Server端 DBF";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/reloadobjc ";
        tempData.Parameter = "";
        tempData.Description = "重新載入Client端 DBF(含Language檔)";
        m_GMCommandList.Add(tempData);

        // Each block restarts from a fixed base, so adding an entry inside one block does not
        // shift the guids of later blocks.
        id = 100;

        tempData = new S_GMCommand();
        tempData.guid = id;
        // order -1 places these two entries below every other entry, which are all at 0 or above.
        tempData.order = -1;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/delrole ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "刪除角色(會斷線)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = -1;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetall ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "將遊戲重置至初始狀態(會斷線)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        // 9998 places this entry just after the 9999 group and before the 9990 entries. The 0
        // entries follow those.
        tempData.order = 9998;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/additemmall ";
        tempData.Parameter = "增減值 [帳號名稱]";
        tempData.Description = "增減商城點數";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9990;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addstarchip ";
        tempData.Parameter = "增減值 [帳號名稱]";
        tempData.Description = "增減星星碎片";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addgold ";
        tempData.Parameter = "增減值 [帳號名稱]";
        tempData.Description = "增減金幣";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addsp ";
        tempData.Parameter = "增減值 [帳號名稱]";
        tempData.Description = "增減靈魂能量";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addgameexp ";
        tempData.Parameter = "增加值 [帳號名稱]";
        tempData.Description = "增加建設經驗值(不可填負值)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addpvpexp ";
        tempData.Parameter = "增減值 [帳號名稱]";
        tempData.Description = "增減戰績";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9990;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setgachalv ";
        tempData.Parameter = "類型 值 [帳號名稱]";
        tempData.Description = "設定轉蛋階級 類型(0=鑽石 1=靈魂)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9990;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addgachascore ";
        tempData.Parameter = "類型 位置 增減值 [帳號名稱]";
        tempData.Description = "增減轉蛋分數 類型(0=鑽石 1=靈魂),位置(也就是第幾層)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetlimititem ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "重置限量商品購買數量";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetprotect ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "結束戰鬥保護(包含重置CD)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetrivallistcd ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "重置CD-刷新PVP對手列表";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setachieve ";
        tempData.Parameter = "GUID 領獎階段(0~4) 完成階段(0~4) 進度值 [帳號名稱]";
        tempData.Description = "設定成就資料";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetachieve ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "重置成就資料";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setpveleveldata ";
        tempData.Parameter = "GUID 分數 已獲得金幣 已獲得SP [帳號名稱]";
        tempData.Description = "設定PVE關卡資料";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setpvehardlv ";
        tempData.Parameter = "地圖編號 難度等級 [帳號名稱]";
        tempData.Description = "設定PVE地圖難度等級 地圖編號(ex:第1大關=0, 第2大關=1)";
        m_GMCommandList.Add(tempData);

        id = 200;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/getcitizen ";
        tempData.Parameter = "樣版編號 一般等級";
        tempData.Description = "取得居民";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setcitizen ";
        tempData.Parameter = "居民GUID 屬性名稱 最終值 [帳號名稱]";
        tempData.Description = "設定居民資料";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/delcitizen ";
        tempData.Parameter = "居民GUID [帳號名稱]";
        tempData.Description = "刪除居民";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addcitizenexp ";
        tempData.Parameter = "居民GUID 增加值 [帳號名稱]";
        tempData.Description = "增加居民經驗值(不可填負值)";
        m_GMCommandList.Add(tempData);

        id = 300;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/build ";
        tempData.Parameter = "建築物樣版編號";
        tempData.Description = "建築物建造(指定樣版,意即可指定等級)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/bcreate ";
        tempData.Parameter = "建築物GUID 樣版編號 X座標 Y座標";
        tempData.Description = "建築物建造(指定樣版,意即可指定等級)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/releaseassign ";
        tempData.Parameter = "建築物GUID [帳號名稱]";
        tempData.Description = "解除某一建築所有已指派居民";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setbuildingstate ";
        tempData.Parameter = "建築物GUID 狀態 [帳號名稱]";
        tempData.Description = "強制設定建築物狀態";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/cleanbarrack ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "清空兵營";
        m_GMCommandList.Add(tempData);

        id = 400;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/additem ";
        tempData.Parameter = "商城道具樣版編號 數量 [帳號名稱]";
        tempData.Description = "給予道具";
        m_GMCommandList.Add(tempData);

        id = 500;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/cleangp ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "清空所有神力(包含生產中及待生產)";
        m_GMCommandList.Add(tempData);

        id = 600;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/combat ";
        tempData.Parameter = "[對手帳號名稱] [帳號名稱]";
        tempData.Description = "進入戰鬥準備(預覽)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/practise ";
        tempData.Parameter = "";
        tempData.Description = "演習";
        m_GMCommandList.Add(tempData);

        id = 700;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/getquest ";
        tempData.Parameter = "任務樣版編號 [帳號名稱]";
        tempData.Description = "取得任務";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/getquestdr ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "取得每日隨機任務";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/delquest ";
        tempData.Parameter = "任務樣版編號 [帳號名稱]";
        tempData.Description = "刪除任務";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetdrquesttime ";
        tempData.Parameter = "[帳號名稱]";
        tempData.Description = "重置每日隨機任務刷新時間";
        m_GMCommandList.Add(tempData);

        id = 800;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/getgiftbox ";
        tempData.Parameter = "禮盒樣版編號 [帳號名稱]";
        tempData.Description = "獲得&開啟禮盒";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/gachatest ";
        tempData.Parameter = "商城樣版編號 測試次數";
        tempData.Description = "轉蛋機率測試";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addcastlespace ";
        tempData.Parameter = "增加值 [帳號名稱]";
        tempData.Description = "增加主堡居民空間(不可填負值)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/addworker ";
        tempData.Parameter = "增減值 [帳號名稱]";
        tempData.Description = "增減工人數";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetslotbonus ";
        tempData.Parameter = "";
        tempData.Description = "重置幸運轉盤獎勵";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 9999;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/slotbonustest ";
        tempData.Parameter = "測試盤數";
        tempData.Description = "幸運轉盤測試平均值";
        m_GMCommandList.Add(tempData);

        id = 900;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setpvescore ";
        tempData.Parameter = "GUID Value";
        tempData.Description = "Set Pve Score";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/startpve ";
        tempData.Parameter = "GUID";
        tempData.Description = "Start PVE Combat";
        m_GMCommandList.Add(tempData);

        id = 1000;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/destroy ";
        tempData.Parameter = "場景單位GUID";
        tempData.Description = "場景單位拆除";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/itemmallbuy ";
        tempData.Parameter = "商品樣版編號 [參數1 參數2 參數3]";
        tempData.Description = "購買商城商品";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/usegodpower ";
        tempData.Parameter = "神力類型 [帳號名稱]";
        tempData.Description = "使用神力(現有數量減1)";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/logout ";
        tempData.Parameter = "";
        tempData.Description = "登出重進帳號登入介面";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        // Parameter is not assigned here, so it keeps whatever value S_GMCommand starts with.
        tempData.Command = "/callronin ";
        tempData.Description = "呼叫浪人";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetad ";
        tempData.Description = "重置廣告設定";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/resetadnextshowtime ";
        tempData.Description = "重置廣告下次顯示時間";
        m_GMCommandList.Add(tempData);

        id = 2000;

        tempData = new S_GMCommand();
        tempData.guid = id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/CombatDebugGraph ";
        tempData.Parameter = "show";
        tempData.Description = "顯示戰鬥除錯圖形";
        m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/GetStr ";
        tempData.Parameter = "StrID";
        tempData.Description = "取得Language檔中的字串";
        m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/PlaySoundEffect ";
        tempData.Parameter = "SoundName";
        tempData.Description = "播放音效";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/replay ";
        tempData.Description = "重播";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/saveOpenningBattle ";
        tempData.Description = "儲存至開場戰鬥";
        m_GMCommandList.Add(tempData);

        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/playOpenningBattle ";
        tempData.Description = "播放開場戰鬥";
        m_GMCommandList.Add(tempData);
        
        tempData = new S_GMCommand();
        tempData.guid = ++id;
        tempData.order = 0;
        tempData.type = ENUM_GMCommandType.Common;
        tempData.Command = "/setlanguage ";
        tempData.Description = "設定語系";
        m_GMCommandList.Add(tempData);

        #endregion
    }

    /// <summary>
    /// Sorts by order, descending: the entry with the larger order compares as smaller and comes
    /// first. If either side is null, the pair compares as equal.
    /// </summary>
    public class TopPriorityComparer : IComparer<S_GMCommand>
    {
        public int Compare(S_GMCommand x, S_GMCommand y)
        {
            int order = 0;
            if (x != null && x != null && y != null && y != null)
            {
                if (x.order > y.order) order = -1;
                else if (x.order < y.order) order = 1;
                else order = 0;
            }
            return order;
        }
    }

    public void RefreshGMCommandAll()
    {
        // Sorts the master list in place on every refresh. It then filters by the first word of
        // the input into m_TempGMCommandList and has the controller redraw from it. Example: if
        // the first word is "/add", /additemmall, /addgold, /additem and every other command
        // containing "/add" are kept, in priority order.
        WelriNia.InsertionSort(m_GMCommandList, new TopPriorityComparer().Compare);
        StringFilter(m_GMCommandList, ref m_TempGMCommandList, GetFirstString(m_TextInput.Text));
        // Assigns the same list instance, so the controller keeps reading whatever later
        // StringFilter calls put into it.
        m_GMCommandListDynamicListController.m_DisplayData = m_TempGMCommandList;
        m_GMCommandListDynamicListController.UpdateListGraphics();
        m_GMCommandListDynamicListController.RefreshAllListObject();
    }

    /// <summary>
    /// Empty text is ignored completely. Otherwise ClientCommand.RunCommand is tried first, and
    /// only when it returns false is text starting with '/' sent to the server as a GM command.
    /// Text handled by neither is still recorded in history.
    /// </summary>
    void SendGmCommand()
    {
        if (m_TextInput.Text.Length > 0)
        {
            if (ClientCommand.RunCommand(m_TextInput.Text) == false)
            {
                if (m_TextInput.Text.Substring(0, 1) == "/")
                {
                    JsonSlot_SystemCmd.SendGMCommand(m_TextInput.Text);
                }

                // Reset and role-delete commands also clear this account's locally kept quest,
                // achievement, message and summoned-citizen lists, then save the game data. The
                // test is a substring match on the whole text, so any text containing either word
                // triggers it, with or without a leading '/'.
                if (m_TextInput.Text.Contains("resetall") || m_TextInput.Text.Contains("delrole"))
                {
                    string acName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
                    List<int> value = null;
                    // TryGetValue leaves value null when the account has no entry, so each list is
                    // cleared only if it exists. The same variable is reused for every lookup of a
                    // list of int.
                    Project2App.instance.m_GameDataManager.m_GameSystemData.NewQuestList.TryGetValue(acName, out value);
                    if (value != null) value.Clear();
                    Project2App.instance.m_GameDataManager.m_GameSystemData.QuestShow.TryGetValue(acName, out value);
                    if (value != null) value.Clear();
                    Project2App.instance.m_GameDataManager.m_GameSystemData.AchievementShow.TryGetValue(acName, out value);
                    if (value != null) value.Clear();
                    List<string> value2 = null;
                    Project2App.instance.m_GameDataManager.m_GameSystemData.MessageToShowList.TryGetValue(acName, out value2);
                    if (value2 != null) value2.Clear();
                    Project2App.instance.m_GameDataManager.m_GameSystemData.SummonedCitizen.TryGetValue(acName, out value);
                    if (value != null) value.Clear();
                    Project2App.instance.m_GameDataManager.SaveData();
                }
            }
            
            // Every non-empty send is recorded and clears the input, whether or not any handler
            // ran it. The history cursor is reset to Count and the list is refiltered for the
            // empty input.
            m_TypeCommandList.Add(m_TextInput.Text);
            m_TextInput.Text = "";
            m_NowCommandIndex = m_TypeCommandList.Count;
            RefreshGMCommandAll();
        }
    }

    /// <summary>
    /// Returns the first word from ConsoleCommand.GetCmdWords, or an empty string when there is
    /// none. StringFilter keeps every command for an empty string, because IndexOf finds it at 0.
    /// </summary>
    public string GetFirstString(string Str)
    {
        string[] strSplit = ConsoleCommand.GetCmdWords(Str, false);
        if (strSplit.Length == 0)
        {
            return "";
        }
        else
        {
            return strSplit[0];
        }
    }
    
    /// <summary>
    /// Keeps InData's order, so the filtered list stays in priority order. The match is a
    /// case-sensitive substring search anywhere in Command, not a prefix test. For example, "guide"
    /// keeps /userguide, /resetuserguidefw and /skipuserguide.
    /// </summary>
    void StringFilter(List<S_GMCommand> InData, ref List<S_GMCommand> OutData, string Filter)
    {
        // OutData is cleared in place rather than replaced, so the controller's reference to the
        // same list stays valid.
        OutData.Clear();
        foreach (S_GMCommand data in InData)
        {
            if (data.Command.IndexOf(Filter) >= 0)
            {
                OutData.Add(data);
            }
        }
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        Close();
    }

    void OnSendButtonClick(tk2dUIItem uiItem)
    {
        // Same path as pressing Enter while the input has focus.
        SendGmCommand();
    }

    void OnTextInputTextButtonClick(tk2dUIItem uiItem)
    {

    }

    void OnTextInputTextChange(tk2dUITextInput uiItem)
    {
        // Refilters on each text change reported by the input, through the same refresh that OnGUI
        // and SendGmCommand call.
        RefreshGMCommandAll();
    }

}
