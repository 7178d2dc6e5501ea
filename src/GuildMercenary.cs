/*
 * Runs the guild mercenary panel. Slot i is unlocked when i is below the guild building level, and
 * hired mercenaries come from the role data's mercenaryIn dictionary, whose keys are slot indices.
 * Drags between slots, the mercenary list and the citizen list pass through GUIExchangeInfo: drag
 * handlers store an S_ExchangeData, and drop handlers read its source type, act, then call Drop.
 * Hiring checks for duplicates and gold, sending shortfalls through item-mall boxes, and assigning
 * the player's own citizen has a two-second cooldown. Server requests go through JsonSlot_Guild,
 * and the wait dialog opens only when a request returns true.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;
using Robot;

public class GuildMercenary : MonoBehaviour
{
    public List<cUI_BarrackMercenarySlot> m_MercenarySlot = new List<cUI_BarrackMercenarySlot>();
    private List<bool> m_SlotUsed = new List<bool>();
    public TextMesh m_TopFrameTitle;
    public TextMesh m_TopFrameNote;
    public TextMesh m_BottomFrameTitle;
    public TextMesh m_BottomFrameNote;

    public TextMesh m_RewardText; // 1000 CP內容
    public TMPro.TextMeshPro m_DiamondAmountText;  //!< 鑽石獎勵量文字
    public tk2dUIItem m_CollectBtn;
    public tk2dSprite m_CollectBtnDisableSprite;

    //存放我的傭兵欄
    public cUI_CitizenSlot m_MyMercenarySlot;

    /// <summary>
    /// Read once in Awake from the role data; every lookup below treats its keys as slot indices.
    /// </summary>
    private Dictionary<int, S_MercenaryIn> m_MercenaryList;

    /// <summary>
    /// -1 means no slot is selected.
    /// </summary>
    public int m_SelectedSlotIndex { get; private set; }
    /// <summary>
    /// Assignment is refused while this time lies in the future. Awake sets it to the current time,
    /// so the first assignment is allowed.
    /// </summary>
    public DateTime m_CDTime { get; private set; }

    /// <summary>
    /// Holds the pending hire between HireMercenary and ConfirmHireMercenary, because the box's OK
    /// callback receives only the clicked item. Show resets both fields to -1.
    /// </summary>
    int m_MercenaryRoleDBID = -1;
    int m_SlotIndexForHire = -1;

    //=========================================================================
    protected virtual void Awake()
    {
        // The handlers on the player's own slot are added once here, unlike the slot handlers,
        // which InitSlots detaches and re-attaches.
        m_MyMercenarySlot.m_ItemButton.OnClickUIItem += OnMyMercenarySlotClick;
        m_MyMercenarySlot.m_ItemButton.OnDropUIItem += OnMyMercenarySlotDrop;
        m_MyMercenarySlot.m_ItemButton.OnDragUIItem += OnMyMercenarySlotDrag;
        m_CollectBtn.OnClickUIItem += OnCollectButtonClick;

        m_RewardText.text = string.Format(GameDataDB.StrID(3563));

        m_MercenaryList = Project2App.instance.roleSystem.GetRoleData().mercenaryIn;
        m_CDTime = DateTime.UtcNow;
    }//Awake()
    //-------------------------------------------------------------------------
    void Start()
    {
        m_TopFrameTitle.text = GameDataDB.StrID(3558);
        m_TopFrameNote.text = GameDataDB.StrID(3560);
        m_BottomFrameTitle.text = GameDataDB.StrID(3559);
        // The 20 passed here is the same figure RefreshRewardInfo compares mcBonus_Got against.
        m_BottomFrameNote.text = string.Format(GameDataDB.StrID(3561), 20);
    }//Start()
    //-------------------------------------------------------------------------
    void OnEnable()
    {
    }//OnEnable()
    //-------------------------------------------------------------------------
    void OnDisable()
    {
    }//OnDisable()
    //-------------------------------------------------------------------------
    public void Show()
    {
        // Clears any pending hire before the slots are rebuilt.
        m_MercenaryRoleDBID = -1;
        m_SlotIndexForHire = -1;
        gameObject.SetActive(true);
        // InitSlots runs here and again inside SetSlotsData; each call removes and re-adds the
        // click, drop and drag handlers, so every slot handler stays attached once.
        InitSlots();
        SetSlotsData();
        RefreshRewardInfo();
        RefreshMyMercenarySlot();
    }//Show()
    //-------------------------------------------------------------------------
    public void SetCDTime()
    {
        m_CDTime = DateTime.UtcNow;
        // Example: after an accepted request, further assignment is blocked for the next 2000 ms.
        m_CDTime = m_CDTime.AddMilliseconds(2000f);
    }//SetCDTime()
    //------------------------------------------------------------------------- 
    public void HireMercenary(int roleDBID, int posIndex)
    {
        m_MercenaryRoleDBID = roleDBID;
        m_SlotIndexForHire = posIndex;


        // With no data for the role nothing happens, though the pending IDs stay stored.
        MercenaryData md = Project2App.instance.m_GuildSystem.GetMercenaryData(m_MercenaryRoleDBID);

        if (md == null)
            return;

        // 1.檢查是否已經有傭兵
        if (CheckIfMercenaryHired(roleDBID))
        {
            // Rejects a role that is already in one of this panel's slots or that the guild system
            // reports as hired.
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3571), GameDataDB.StrID(3570), ENUM_MessageBoxType.OK);
            return;
        }

        // 2.檢查是否足夠換傭兵
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < md.cost)
        {
            // Example: a cost of 500 with 320 gold leaves a shortfall of 180, which
            // GetResourceBuyPrice turns into an item-mall point price for the box text.
            int insufficientNum = md.cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3575));

            int CostItemMallPoint = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, insufficientNum, ref CostItemMallPoint);
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3579),
                insufficientNum,
                GameDataDB.StrID(901),
                CostItemMallPoint,
                GameDataDB.StrID(903)
                ));
            // OK on the box re-enters through ConfirmHireMercenary, which reads the pending IDs
            // stored above.
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(ConfirmHireMercenary);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint,
                CostItemMallPoint);
            return;
        }

        // With enough gold no box is shown, and the hire goes straight through the confirm path.
        ConfirmHireMercenary(null);

    }
    //------------------------------------------------------------------------- 
    public void ConfirmHireMercenary(tk2dUIItem uiItem)
    {
        // Gold is checked again here, because this method also runs as a box callback after
        // HireMercenary's own check.
        MercenaryData md = Project2App.instance.m_GuildSystem.GetMercenaryData(m_MercenaryRoleDBID);

        if (md == null)
            return;

        // 2.檢查是否足夠換傭兵
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < md.cost)
        {
            int insufficientNum = md.cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int CostItemMallPoint = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, insufficientNum, ref CostItemMallPoint);
            // Only a positive price the player cannot pay leads to the purchase prompt. Otherwise
            // the hire request is sent even though gold is short.
            if (CostItemMallPoint > 0 &&
                Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < CostItemMallPoint)
            {
                //将会关闭当前 界面
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIGuildMenu>.instance);
                // The guild menu is added to the item mall's close list before this prompt opens.
                // OK and Cancel are routed to the item mall's IAP handlers.
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                return;
            }
            HireProcess(m_MercenaryRoleDBID, m_SlotIndexForHire);
            return;
        }

        HireProcess(m_MercenaryRoleDBID, m_SlotIndexForHire);
    }
    //------------------------------------------------------------------------- 
    public void HireProcess(int roleDBID, int posIndex)
    {
        // The return value is the only feedback here; on false no wait dialog appears and nothing
        // else happens.
        if (JsonSlot_Guild.HireMercenary(roleDBID, posIndex) == true)
        {
            // 等待server回應
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }
    //-------------------------------------------------------------------------
    void InitSlots()
    {
        // The guild building's level is the number of unlocked slots.
        int guleAssignLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(
          Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));

        for (int i = 0; i < m_MercenarySlot.Count; ++i)
        {
            cUI_BarrackMercenarySlot slot = m_MercenarySlot[i];
            // Example: at level 3, slots 0 to 2 become ADD and slot 3 becomes LOCK labelled 4, its
            // index plus one.
            if (i < guleAssignLv)
            {
                slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD);
            }
            else
            {
                slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK);
                slot.SetLockTextLv(i + 1);
            }

            // Removing each handler before adding it keeps exactly one subscription, however often
            // InitSlots runs.
            slot.m_ItemButton.OnClickUIItem -= OnMercenarySlotClick;
            slot.m_ItemButton.OnDropUIItem -= OnMercenarySlotDrop;
            slot.m_ItemButton.OnDragUIItem -= OnMercenarySlotDrag;
            slot.m_ItemButton.OnClickUIItem += OnMercenarySlotClick;
            slot.m_ItemButton.OnDropUIItem += OnMercenarySlotDrop;
            slot.m_ItemButton.OnDragUIItem += OnMercenarySlotDrag;
        }
    }//InitSlots()
    //-------------------------------------------------------------------------
    public void SetSlotsData()
    {
        int guldAssignLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(
            Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));
        //如果m_MercenaryList里面没有数据就return
       
        if (m_MercenaryList == null)
            return;

        // Every slot is reset to ADD or LOCK before the hired entries are laid over it, so a slot
        // whose mercenary is gone shows as empty. A null list returns before this and leaves the
        // slots as they were.
        InitSlots();

        foreach (KeyValuePair<int, S_MercenaryIn> kvp in m_MercenaryList)
        {
            // Keys at or above the unlocked count are logged and skipped, so the key used below
            // always indexes an unlocked slot.
            if (kvp.Key < guldAssignLv)
            {
                cUI_BarrackMercenarySlot slot = m_MercenarySlot[kvp.Key];
                slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED);
                slot.SetData(kvp.Value, true);
            }
            else
            {
                WelriNia.DebugErrorLogForUnityEditor("SetSlotData - 等級與資料 key 值不符");
            }
        }
    }//SetSlotData()
    //-------------------------------------------------------------------------
    public void UpdateMercenarySlot(int pos)
    {
        int guldAssignLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(
            Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));

        // pos must be a valid index into m_MercenarySlot even for a locked slot, because the slot
        // is fetched before the level check.
        cUI_BarrackMercenarySlot slot = m_MercenarySlot[pos];
        if (pos < guldAssignLv)
        {
            // Only a matching key changes the slot. A locked pos or a missing entry leaves it as
            // it was rather than resetting it to ADD.
            foreach (KeyValuePair<int, S_MercenaryIn> kvp in m_MercenaryList)
            {
                if (kvp.Key == pos)
                {
                    slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED);
                    slot.SetData(kvp.Value, true);

                    return;
                }
            }
        }
    }
    //-------------------------------------------------------------------------
    public void UnselectMercenarySlot()
    {
        // Skipping at -1 avoids indexing the slot list with the no-selection value.
        if (m_SelectedSlotIndex != -1)
        {
            m_MercenarySlot[m_SelectedSlotIndex].SetSelected(false);
            m_SelectedSlotIndex = -1;
        }
    }//UnselectMercenarySlot()
    //-------------------------------------------------------------------------
    public void SetMyMercenaryUnselected()
    {
        m_MyMercenarySlot.SetSelected(false);
    }//SetMyMercenaryUnselected()
    //--------------------------------------------------------------------------
    public bool CheckIfSlotAvaliable(int index)
    {
        bool isAvaliable = true;

        // A slot counts as free only while its m_RoleDBID is -1.
        if (m_MercenarySlot[index].m_RoleDBID != -1)
        {
            isAvaliable = false;
        }

        return isAvaliable;
    }//CheckIfSlotAvaliable()
    //--------------------------------------------------------------------------
    public bool CheckIfMercenaryHired(int roleDBID)
    {
        // Checks this panel's own slots first, then the guild system.
        int index = m_MercenarySlot.FindIndex(x => x.m_RoleDBID == roleDBID);

        if (index != -1)
            return true;

        if (Project2App.instance.m_GuildSystem.CheckIfHiredFromRoleDBID(roleDBID))
        {
            return true;
        }  

        return false;
    }//CheckIfMercenaryHired()
    //--------------------------------------------------------------------------
    public void AssignMercenary(int GUID)
    {
        if (m_CDTime > DateTime.UtcNow)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
            return;
        }

        if (JsonSlot_Guild.SetupMercenaryOut(GUID) == true)
        {
            // 等待server回應
            Singleton<GUIWaitServerResponse>.instance.Show();
            // The cooldown starts only after the request is accepted, so a refused request does
            // not block the next try.
            SetCDTime();
        }
    }
    //--------------------------------------------------------------------------
    public void OnMercenarySlotClick(tk2dUIItem uiItem)
    {
        // Clears the old highlight before the clicked slot is found and highlighted.
        UnselectMercenarySlot();

        m_SelectedSlotIndex = m_MercenarySlot.FindIndex(x => x.m_ItemButton.Equals(uiItem));
        if (m_SelectedSlotIndex != -1)
        {
            m_MercenarySlot[m_SelectedSlotIndex].SetSelected(true);
        }

        if (!Singleton<GUIMercenaryListMenu>.instance.gameObject.activeInHierarchy)
            Singleton<GUIMercenaryListMenu>.instance.Show(true);

        S_MercenaryIn mi = null;
        // Looks up the mercenaryIn entry keyed by the selected index; an empty slot finds none and
        // shows no tip.
        foreach (KeyValuePair<int, S_MercenaryIn> kvp in m_MercenaryList)
        {
            if (kvp.Key == m_SelectedSlotIndex)
            {
                mi = kvp.Value;
                break;
            }
        }

        if (mi != null)
        {
            Vector3 basePosition = m_MercenarySlot[m_SelectedSlotIndex].transform.position;
            // Places the tip 48 units above the slot.
            basePosition.y += 48f;
            Singleton<GUIGuildMenu>.instance.ShowTip(mi, basePosition);
        }

    }//OnMercenarySlotClick()
    //--------------------------------------------------------------------------
    public void OnMercenarySlotDrag(tk2dUIItem uiItem)
    {
        int dragPosIndex = m_MercenarySlot.FindIndex(x => x.m_ItemButton.Equals(uiItem));

        // A button outside the slot list cancels any drag in progress.
        if (dragPosIndex == -1)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        // Empty slots cannot be dragged.
        if (m_MercenarySlot[dragPosIndex].m_RoleDBID == -1)
            return;

        // The drop handlers read source type, role and slot index from this; a drop on another
        // slot uses m_SlotID as the origin of the move.
        S_ExchangeData info = new S_ExchangeData();
        info.m_From_type = ENUM_EXCHANGE_TYPE.HIRED_MERCENARY;
        info.m_RoleDBID = m_MercenarySlot[dragPosIndex].m_RoleDBID;
        info.m_SlotID = dragPosIndex;

        if (Singleton<GUIExchangeInfo>.instance != null)
        {
            Singleton<GUIExchangeInfo>.instance.Drag(info);
        }

    }//OnMercenarySlotDrag()
    //--------------------------------------------------------------------------
    public void OnMercenarySlotDrop(tk2dUIItem uiItem)
    {
        // A NULL source type means no drag is in progress, so the drop is ignored.
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NULL)
            return;

        if (uiItem == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        S_ExchangeData info = Singleton<GUIExchangeInfo>.instance.m_Info;


        if (info == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        int dropPosIndex = m_MercenarySlot.FindIndex(x => x.m_ItemButton.Equals(uiItem));

        if (dropPosIndex == -1)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        switch (info.m_From_type)
        {
            case ENUM_EXCHANGE_TYPE.MERCENARY_LIST:
                // A drop from the mercenary list needs an empty target. The check goes through the
                // guild menu's GuildMercenary rather than this instance.
                if (!Singleton<GUIGuildMenu>.instance.m_GuildMercenary.CheckIfSlotAvaliable(dropPosIndex))
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3569), GameDataDB.StrID(3568), ENUM_MessageBoxType.OK);
                    Singleton<GUIExchangeInfo>.instance.Drop();
                    return;
                }

                HireMercenary(info.m_RoleDBID, dropPosIndex);
                break;
            case ENUM_EXCHANGE_TYPE.HIRED_MERCENARY:
                // A move between slots sends the source and target slot indices.
                if (JsonSlot_Guild.SetMercenaryPos(info.m_SlotID, dropPosIndex))
                {
                    // 等待server回應
                    Singleton<GUIWaitServerResponse>.instance.Show();

                }

                break;
            case ENUM_EXCHANGE_TYPE.MY_MERCENARY:
                break;
            default:
                WelriNia.DebugErrorLogForUnityEditor("OnMercenarySlotDrop - TempExchangeData.m_From_type is wrong");
                break;
        }

        // Every path past the early checks ends here and clears the exchange state.
        Singleton<GUIExchangeInfo>.instance.Drop();
    }//OnMercenarySlotDrop()
    //--------------------------------------------------------------------------
    public void OnMyMercenarySlotClick(tk2dUIItem uiItem)
    {
        m_MyMercenarySlot.SetSelected(true);
        var buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild);
        // The mini citizen list is given the guild building's GUID before it opens or selects
        // anything.
        Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(buildingData.guid);

        // 人民列表未開啟先開
        if (!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false, ENUM_CitizenListNewShowType.Mercenary);
            Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForMercenaryMenu(true);
        }

        // 選取自己的人民
        int mercenaryGuid = Project2App.instance.m_GuildSystem.m_MyMemberData.citizenGUID;
        // -1 means no citizen is assigned, so the first citizen in the list's display data is
        // selected instead.
        if (-1 == mercenaryGuid)
        {
            mercenaryGuid = Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_DisplayData[0].guid;
        }

        Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(mercenaryGuid);
    }//OnMyMercenarySlotClick()
    //-------------------------------------------------------------------------
    public void OnMyMercenarySlotDrop(tk2dUIItem uiItem)
    {
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NULL)
            return;

        if (uiItem == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        S_ExchangeData info = Singleton<GUIExchangeInfo>.instance.m_Info;

        if (info == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        switch (info.m_From_type)
        {
            // Only a citizen dragged from the mini citizen list is assigned; drags that start from
            // mercenary slots are ignored here.
            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
                AssignMercenary(info.m_GUID);
                break;
            case ENUM_EXCHANGE_TYPE.MY_MERCENARY: // 傭兵不可拖曳給自己
                break;
            case ENUM_EXCHANGE_TYPE.HIRED_MERCENARY: // 傭兵不可拖曳給自己
                break;
            default:
                WelriNia.DebugErrorLogForUnityEditor("OnMyMercenarySlotDrop - TempExchangeData.m_From_type is wrong");
                break;
        }

        Singleton<GUIExchangeInfo>.instance.Drop();
    }//OnMyMercenarySlotDrop()
    //--------------------------------------------------------------------------
    void OnMyMercenarySlotDrag(tk2dUIItem uiItem)
    {
        // A tmpID that is not positive means no citizen is assigned, so there is nothing to drag.
        if (Project2App.instance.m_GuildSystem.m_MyMemberData.tmpID <= 0)
            return;

        S_ExchangeData info = new S_ExchangeData();
        info.m_From_type = ENUM_EXCHANGE_TYPE.MY_MERCENARY;
        info.m_RoleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
        // Slot 0 is used because there is a single own-mercenary slot.
        info.m_SlotID = 0;

        if (Singleton<GUIExchangeInfo>.instance != null)
        {
            Singleton<GUIExchangeInfo>.instance.Drag(info);
        }

    }//OnMyMercenarySlotDrag()

    void OnCollectButtonClick(tk2dUIItem uiItem)
    {
        if (JsonSlot_Guild.GetMercenaryBonus())
        {
            // 等待server回應
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    public void RefreshMyMercenarySlot()
    {
        S_GuildMemberData myMemberData = Project2App.instance.m_GuildSystem.m_MyMemberData;
        // A tmpID above 0 marks an assigned citizen. The slot is filled from the member data using
        // only template, level and GUID.
        if (myMemberData.tmpID > 0)
        {
            S_CitizenData citizenData = new S_CitizenData();
            citizenData.tmpID = myMemberData.tmpID;
            citizenData.normalLV = myMemberData.normalLV;
            citizenData.guid = myMemberData.citizenGUID;
            m_MyMercenarySlot.SetData(citizenData);
        }
        else
        {
            m_MyMercenarySlot.SetEmpty();
        }
    }


    public void RefreshRewardInfo()
    {
        S_GuildMemberData gmd = Project2App.instance.m_GuildSystem.m_MyMemberData;
        if (gmd == null)
            return;
        // The reward text shows once 20 or more bonuses have been collected.
        if (gmd.mcBonus_Got >= 20)
            m_RewardText.gameObject.SetActive(true);
        else
            m_RewardText.gameObject.SetActive(false);
        // Example: mcBonus_Can 3 shows "X3" and enables the button; 0 or less disables it and
        // shows the disabled overlay.
        m_DiamondAmountText.text = "X" + gmd.mcBonus_Can;
        if (gmd.mcBonus_Can <= 0)
        {
            m_CollectBtn.enabled = false;
            m_CollectBtnDisableSprite.gameObject.SetActive(true);
        }
        else
        {
            m_CollectBtn.enabled = true;
            m_CollectBtnDisableSprite.gameObject.SetActive(false);
        }
    }

}//class GuildMercenary
