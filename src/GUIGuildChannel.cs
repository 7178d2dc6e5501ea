/*
 * Runs a slide-in chat panel with two tabs: tab 0 is the zone channel and tab 1 is the guild
 * channel. Awake docks the panel under the HUD's middle-left anchor, takes the channel system's
 * message lists, and fills the hint and cost labels from the function-switch table. Start wires
 * the buttons and picks the first tab. Open and MoveOut tween the panel between m_EndX and
 * m_StartX, and Close runs only when the outward tween finishes. Messages pushed in from outside
 * land in the scroll areas even while the panel is hidden, and raise a new-message flag that the
 * tag icons mirror. Sends are refused for two seconds after each request, and a zone send costs
 * either a free use or diamonds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using Regex = System.Text.RegularExpressions.Regex;
using DG.Tweening;
using Robot;

[PrefabAttribute(@"Prefabs/HUD/Menu/GuildChannel")]
public class GUIGuildChannel : Singleton<GUIGuildChannel>
{
    public tk2dUIItem m_CloseButton;

    public GUITextInput m_ZoneTextInput;
    public tk2dUIItem m_ZoneFreeEnterButton;
    public tk2dUIItem m_ZoneDiamondEnterButton;
    public GUITextInput m_GuildTextInput;
    public tk2dUIItem m_GuildEnterButton;

    public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;
    /// <summary>
    /// Index 0 is the zone tab's icon and index 1 the guild tab's icon, so UpdateTagNewIcon needs
    /// at least two entries here.
    /// </summary>
    public List<tk2dSprite> m_TagNewIcon = new List<tk2dSprite>();
    /// <summary>
    /// Per-tab flag, indexed by SelectedIndex, that records whether that tab's list has been built.
    /// Awake adds the two false entries.
    /// </summary>
    public List<bool> m_CreatedSlot = new List<bool>();

    public ChannelScrollableArea m_ZoneChannelScrollableArea;
    public ChannelScrollableArea m_GuildChannelScrollableArea;
    public GameObject m_ZoneChannel;  
    public GameObject m_GuildChannel;

    public TMPro.TextMeshPro m_ZoneFreeButtonText;
    public TMPro.TextMeshPro m_ZoneDiamondButtonText;
    public TextMesh m_ZoneHintText;

    /// <summary>
    /// Set at the end of Start, so the first Open leaves tab selection to Start.
    /// </summary>
    bool m_init = false;
    public bool m_Inside;  // 用來表示有沒有移入
    public float m_StartX; // 用來表示原始位置(移出位置)
    public float m_EndX;   // 用來表示最後位置(移入位置)

    /// <summary>
    /// Handed once to CreateGuildList the first time the guild tab is shown; later visits only
    /// refresh slot times.
    /// </summary>
    List<S_GuildMessageData> m_GuildMessageData;
    List<S_ZoneMessageData> m_ZoneMessageData;

    float m_ListLength;
    int m_SlotCounter;

    /// <summary>
    /// Unset DateTime fields default to DateTime.MinValue, so the first send is never blocked.
    /// After a request is accepted these become now plus two seconds.
    /// </summary>
    DateTime m_ZoneCDTime;
    DateTime m_GuildCDTime;
    protected virtual void Awake()
    {
        SetParent(GUIHUD.instance.m_MiddleLeftAnchor);

        // 將x和y座標的位置都歸零
        Vector3 position = this.transform.localPosition;
        position.x = position.y = 0;
        this.transform.localPosition = position;

        m_ListLength = 0;
        m_SlotCounter = 0;

        for(int i = 0; i < 2; i++)
            m_CreatedSlot.Add(false);

        // 文字輸入框
        int diamondCost = 0;
        // Without a function-switch row the cost stays 0 and the diamond label reads "X0".
        S_FunctionSwitch_Tmp functionSwitchTmp = GameDataDB.FunctionSwitchDB.GetData((int)ENUM_FunctionSwitchType.ENUM_FSType_ZoneMessageCost);
        if(functionSwitchTmp != null)
            diamondCost = functionSwitchTmp.Value1;

        m_GuildMessageData = Project2App.instance.m_ChannelSystem.m_GuildMessageList;
        m_ZoneMessageData = Project2App.instance.m_ChannelSystem.m_ZoneMessageList;

        m_GuildTextInput.emptyDisplayText = GameDataDB.StrID(3573);
        m_ZoneTextInput.emptyDisplayText = GameDataDB.StrID(3573);

        int freeCountMax = 0;
        functionSwitchTmp = GameDataDB.FunctionSwitchDB.GetData((int)ENUM_FunctionSwitchType.ENUM_FSType_ZoneMessageFreeCount);
        if(functionSwitchTmp != null)
            freeCountMax = functionSwitchTmp.Value1;

        // Puts the maximum free zone-message count into format string 4600 for the hint line.
        m_ZoneHintText.text = string.Format(GameDataDB.StrID(4600), freeCountMax);

        m_ZoneDiamondButtonText.text = string.Format("X{0}", diamondCost);
    }

    void Start()
    {
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_ZoneFreeEnterButton.OnClickUIItem += OnZoneFreeEnterButtonClick;
        m_ZoneDiamondEnterButton.OnClickUIItem += OnZoneDiamondEnterButtonClick;
        m_GuildEnterButton.OnClickUIItem += OnGuildEnterButtonClick;
        m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;

        // 如果接到新訊息，直接開啟公會頻道，否則預設開啟世界頻道
        if((Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID <= 0) || ((!Project2App.instance.m_ChannelSystem.m_GotNewGuildMessage) && (Project2App.instance.m_ChannelSystem.m_GotNewZoneMessage)))
            m_ToggleButtonGroupTag.SelectedIndex = 0;
        else
            m_ToggleButtonGroupTag.SelectedIndex = 1;

        // Applies the tab chosen above. The zone tab is used when the player has no guild
        // (guildDBID <= 0) or when only the zone flag is set. Otherwise the guild tab is used, so
        // a guild member with both flags set lands on guild. The direct call builds that tab's
        // list and clears its flag.
        OnPressTagBtn(m_ToggleButtonGroupTag);

        m_init = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void Open()
    {
        base.Open();

        // Start performs this selection itself, so it is repeated here only on later opens.
        if(m_init)
        {
        // 如果接到新訊息，直接開啟公會頻道，否則預設開啟世界頻道
        if((Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID <= 0) || ((!Project2App.instance.m_ChannelSystem.m_GotNewGuildMessage) && (Project2App.instance.m_ChannelSystem.m_GotNewZoneMessage)))
            m_ToggleButtonGroupTag.SelectedIndex = 0;
        else
            m_ToggleButtonGroupTag.SelectedIndex = 1;

        OnPressTagBtn(m_ToggleButtonGroupTag);
    }

        // Refreshes the free/diamond send button from the current free count before the panel
        // slides in.
        UpdateZoneChannelButton();
        // Kills any running tween without completing it, so a half-finished MoveOut cannot fire
        // Close after the panel reopens.
        DG.Tweening.ShortcutExtensions.DOKill(this.transform, false);
        // Slides to the in position over 0.5 s, and OpenDone then moves the panel back to the GUI
        // layer.
        DG.Tweening.ShortcutExtensions.DOLocalMoveX(this.transform, m_EndX, 0.5f, false).OnComplete(OpenDone);
        // Map input stays locked and the HUD menu disabled until Close undoes both.
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        GUIHUD.instance.EnableHUDMenu(false);
        m_Inside = true;
        UpdateTagNewIcon();
        cSingleton singleton = this;
        // Registers the panel with GUIRoot; Close removes it again.
        GUIRoot.instance.AddOpenUI(singleton, UICloseCondition.Both);
    }

    public override void OpenDone()
    {
        WelriNia.ChangeLayersRecursively(this.transform, "GUI");
    }

    public void MoveOut()
    {
        // Moves the panel to the TouchDisabled layer first, so taps are not taken while it slides
        // out.
        WelriNia.ChangeLayersRecursively(this.transform, "TouchDisabled");
        // 設定 Tween，移出後關閉
        DG.Tweening.ShortcutExtensions.DOKill(this.transform, false);
        // Close runs only from this tween's completion, so the panel keeps its registrations until
        // it is fully out.
        DG.Tweening.ShortcutExtensions.DOLocalMoveX(this.transform, m_StartX, 0.5f, false).OnComplete(Close);
    }

    public override void Close()
    {
        base.Close();
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        GUIHUD.instance.EnableHUDMenu(true);
        cSingleton singleton = this;
        GUIRoot.instance.RemoveOpenUI(singleton);
        m_Inside = false;
    }

    // 外部UI或按鈕呼叫頻道介面關閉
    public override void CloseEX()
    {
        // Goes through the close-button path, so outside callers get the slide-out and also close
        // the combat record window.
        OnCloseButtonClick(null);
    }

    public void UpdateZoneChannelButton()
    {
        // When no free uses are left only the diamond button shows; otherwise the free button
        // shows with "X" and the remaining count.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.zoneMsgFreeCount <= 0)
        {
            m_ZoneFreeEnterButton.gameObject.SetActive(false);
            m_ZoneDiamondEnterButton.gameObject.SetActive(true);
        }
        else
        {
            m_ZoneFreeButtonText.text = string.Format("X{0}", Project2App.instance.roleSystem.GetRoleData().baseRoleData.zoneMsgFreeCount);
            m_ZoneFreeEnterButton.gameObject.SetActive(true);
            m_ZoneDiamondEnterButton.gameObject.SetActive(false);
        }
    }

    public void UpdateTagNewIcon()
    {
        // Mirrors the channel system's two flags onto the tab icons; it does not clear any flag.
        if (Project2App.instance.m_ChannelSystem.m_GotNewZoneMessage)
        {
            m_TagNewIcon[0].gameObject.SetActive(true);
        }
        else
        {
            m_TagNewIcon[0].gameObject.SetActive(false);
        }

        if (Project2App.instance.m_ChannelSystem.m_GotNewGuildMessage)
        {
            m_TagNewIcon[1].gameObject.SetActive(true);
        }
        else
        {
            m_TagNewIcon[1].gameObject.SetActive(false);
        }
    }

    public void AddGuildMessage(S_GuildMessageData message)
    {
        // These flags record what was switched on here, so the original hidden state can be
        // restored after the scroll area adds the slot.
        bool isActiveChange = false;
        bool isActiveChange2 = false;

        if (!this.gameObject.activeInHierarchy)
        {
            isActiveChange = true;
            this.gameObject.SetActive(true);
        }

        if (!m_GuildChannel.activeInHierarchy)
        {
            isActiveChange2 = true;
            m_GuildChannel.SetActive(true);
        }

        m_GuildChannelScrollableArea.AddGuildMessage(message);

        if (isActiveChange)
            this.gameObject.SetActive(false);
        if (isActiveChange2)
            m_GuildChannel.SetActive(false);

        // After the restore, the page is inactive in hierarchy when the panel is closed or the
        // zone tab is showing. In either case the message counts as unread and the guild tab icon
        // lights.
        if(!m_GuildChannel.gameObject.activeInHierarchy)
        {
            Project2App.instance.m_ChannelSystem.SetNewGuildMessage();
            UpdateTagNewIcon();
        }
    }

    public void AddZoneMessage(S_ZoneMessageData message)
    {
        // Uses the same activate, add and restore steps as AddGuildMessage, but on the zone page.
        // No new-message flag is set in this method.
        bool isActiveChange = false;

        if (!this.gameObject.activeInHierarchy)
        {
            isActiveChange = true;
            this.gameObject.SetActive(true);
        }

        bool isActiveChange2 = false;
        if (!m_ZoneChannel.activeInHierarchy)
        {
            isActiveChange2 = true;
            m_ZoneChannel.SetActive(true);
        }

        m_ZoneChannelScrollableArea.AddZoneMessage(message);

        if (isActiveChange)
            this.gameObject.SetActive(false);
        if (isActiveChange2)
            m_ZoneChannel.SetActive(false);
    }

    /// <summary>
    /// Follows the guild path, but the scroll area adds the entry through AddShareCombatMessage;
    /// unread marking works the same way.
    /// </summary>
    public void AddShareCombatMessage(S_GuildMessageData message)
    {
        bool isActiveChange = false;
        bool isActiveChange2 = false;

        if (!this.gameObject.activeInHierarchy)
        {
            isActiveChange = true;
            this.gameObject.SetActive(true);
        }

        if (!m_GuildChannel.activeInHierarchy)
        {
            isActiveChange2 = true;
            m_GuildChannel.SetActive(true);
        }

        m_GuildChannelScrollableArea.AddShareCombatMessage(message);

        if (isActiveChange)
            this.gameObject.SetActive(false);
        if (isActiveChange2)
            m_GuildChannel.SetActive(false);

        if (!m_GuildChannel.gameObject.activeInHierarchy)
        {
            Project2App.instance.m_ChannelSystem.SetNewGuildMessage();
            UpdateTagNewIcon();
        }
    }

    void CloseCombatRecordWindow()
    {
        //避免因為Singleton會自動建立的機制，先查有沒有safeinstance、是否存在，如果存在再判斷是否有未關閉視窗
        if (Singleton<ChannelCombatRecordWindow>.m_IsAwake)
        {
            // The window is closed only when it is actually showing.
            if (Singleton<ChannelCombatRecordWindow>.instance.gameObject.activeInHierarchy)
            {
                Singleton<ChannelCombatRecordWindow>.instance.CloseEX();
            }
        }
    }

    // 按下取消按鈕
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        MoveOut();
        CloseCombatRecordWindow();
    }

    // 輸入區域內按下發送按鈕(免費)
    void OnZoneFreeEnterButtonClick(tk2dUIItem uiItem)
    {
        // An empty input does nothing, and during the cooldown a message box (strings 3565/3564)
        // is shown instead of sending.
        if (string.IsNullOrEmpty(m_ZoneTextInput.inputLabel.text) == false)
        {
            if (DateTime.UtcNow < m_ZoneCDTime)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
                return;
            }
            else
                SendZoneMessage();
        }
    }

    // 輸入區域內按下發送按鈕(付費)
    void OnZoneDiamondEnterButtonClick(tk2dUIItem uiItem)
    {
        if(string.IsNullOrEmpty(m_ZoneTextInput.inputLabel.text) == false)
        {
            // Falls back to 2 when the function-switch row is missing.
            int diamondCost = 2;
            S_FunctionSwitch_Tmp functionSwitchTmp = GameDataDB.FunctionSwitchDB.GetData((int)ENUM_FunctionSwitchType.ENUM_FSType_ZoneMessageCost);
            if(functionSwitchTmp != null)
                diamondCost = functionSwitchTmp.Value1;

            if (DateTime.UtcNow < m_ZoneCDTime)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
                return;
            }

            // When item-mall points are below the cost, the shortfall is computed against gold and
            // offered as a purchase. For example, cost 5 with gold 2 gives costExchange 3, and
            // GetResourceBuyPrice writes the price of 3 gold into cost.
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < diamondCost)
            {
                int costExchange = diamondCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

                Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3575));

                int cost = 0;
                C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, costExchange, ref cost);

                Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4601), costExchange, GameDataDB.StrID((int)ENUM_MoneyType.ENUM_MoneyType_Gold), cost, GameDataDB.StrID((int)ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)));
                // The confirm box's OK button sends through ConfirmSendZoneMessage.
                Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(ConfirmSendZoneMessage);
                Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, cost);
                return;
            }
            else
                SendZoneMessage();
        }
    }

    //有找鑽石兌換 => 彈找兌換視窗 => 點確認按鈕 => 送Server並在etc.cs ZoneMsgResult()函式內送訊息
    void ConfirmSendZoneMessage(tk2dUIItem uiItem)
    {
            SendZoneMessage();
    }

    void SendZoneMessage()
    {
        // The two-second cooldown starts when the request is accepted, not when the server
        // answers. The input is cleared only later, by SendZoneMessageSucceed.
        if (JsonSlot_Farm.SendZoneMsg(m_ZoneTextInput.Text) == true)
        {
            Singleton<GUIWaitServerResponse>.instance.Show(2f);
            m_ZoneCDTime = DateTime.UtcNow;
            m_ZoneCDTime = m_ZoneCDTime.AddMilliseconds(2 * 1000);
        }
    }

    // 輸入區域內按下發送按鈕
    void OnGuildEnterButtonClick(tk2dUIItem uiItem)
    {
        // Applies the empty-input check, the two-second cooldown and the wait box of the zone
        // path, using the guild cooldown and the guild send call.
        if(string.IsNullOrEmpty(m_GuildTextInput.inputLabel.text) == false)
        {
            if (DateTime.UtcNow < m_GuildCDTime)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
                return;
            }
            if (JsonSlot_Guild.SendGuildMsg(m_GuildTextInput.Text) == true)
            {
                Singleton<GUIWaitServerResponse>.instance.Show(2f);
                m_GuildCDTime = DateTime.UtcNow;
                m_GuildCDTime = m_GuildCDTime.AddMilliseconds(2 * 1000);
            }
        }
    }

    /// <summary>
    /// Hides both pages and then shows the selected one. A tab's list is built on its first visit
    /// and only has its slot times refreshed afterwards, and showing a tab clears its unread flag
    /// and icon.
    /// </summary>
    void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        m_GuildChannel.SetActive(false);
        m_ZoneChannel.SetActive(false);

        switch(toggleButtonGroup.SelectedIndex)
        {
            case 0:
                {
                    m_ZoneChannel.SetActive(true);
                    CloseCombatRecordWindow();
                    // 第一次開啟這個頁面
                    if( m_CreatedSlot[toggleButtonGroup.SelectedIndex] == false )
                    {
                        m_ZoneChannelScrollableArea.CreateZoneList(m_ZoneMessageData);
                        m_CreatedSlot[toggleButtonGroup.SelectedIndex] = true;
                    }
                    else
                    {
                        m_ZoneChannelScrollableArea.UpdateSlotsTime();
                    }

                    if(Project2App.instance.m_ChannelSystem.m_GotNewZoneMessage)
                    {
                        Project2App.instance.m_ChannelSystem.ReadNewZoneMessage();
                        m_TagNewIcon[0].gameObject.SetActive(false);
                    }
                }
                break;
            // 公會
            case 1:
                {
                    // Only guild members (guildDBID > 0) may see the guild page.
                    if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
                    {               
                        m_GuildChannel.SetActive(true);

                        // 第一次開啟這個頁面
                        if( m_CreatedSlot[toggleButtonGroup.SelectedIndex] == false )
                        {
                            m_GuildChannelScrollableArea.CreateGuildList(m_GuildMessageData);
                            m_CreatedSlot[toggleButtonGroup.SelectedIndex] = true;
                        }
                        else
                        {
                            m_GuildChannelScrollableArea.UpdateSlotsTime();
                        }

                        // 檢查有沒有新訊息
                        if(Project2App.instance.m_ChannelSystem.m_GotNewGuildMessage)
                        {
                            Project2App.instance.m_ChannelSystem.ReadNewGuildMessage();
                            m_TagNewIcon[1].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // Without a guild the zone page stays visible, message box 166/165 is
                        // shown, and the selection is forced back to tab 0.
                        m_ZoneChannel.SetActive(true);
                        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(166), GameDataDB.StrID(165), ENUM_MessageBoxType.OK);
                        m_ToggleButtonGroupTag.SelectedIndex = 0;
                    }
                }
                break;
        }
    }

    public void SendGuildMessageSucceed()
    {
        // Called once the server accepts the guild message, to empty the input line.
        m_GuildTextInput.Text = "";
    }

    public void SendZoneMessageSucceed()
    {
        // 清掉輸入列文字
        m_ZoneTextInput.Text = "";
        // 更新按鈕資訊
        m_ZoneFreeButtonText.text = string.Format("{0}", Project2App.instance.roleSystem.GetRoleData().baseRoleData.zoneMsgFreeCount);
        // When free uses remain, this rewrites the free label again in the "X{n}" form.
        UpdateZoneChannelButton();
    }
}
