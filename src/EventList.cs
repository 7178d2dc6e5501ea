/*
 * Builds and drives the event-list panel: GetDataToShow reads the role's event slots, filters them
 * by tag, and fills m_EventShowDataList and the list controller with entries in the same order.
 * The controller then reports a selected index back through SetInfoUI, which fills the detail
 * pane, works out the attack fee and decides whether Attack and Preview are usable. The Attack and
 * Preview clicks check star level, gold and resource caps, then call PrepareEvent. PrepareEvent
 * maps the selection back to its role event slot and starts the event game. SetInfoUI stores the
 * fee in m_AttackNeedMoney, and the click handlers read it, so the detail pane must be filled for
 * the current selection before Attack is clicked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Robot;

/// <summary>
/// Tag used by GetDataToShow to filter events. REGULAR is an alias of DEFAULT (both 0) and
/// CHALLENGE is 1. GetDataToShow applies no filter for any other value, MAX included.
/// </summary>
public enum ENUM_EVENT_TAG_TYPE
{
    DEFAULT,
    REGULAR = DEFAULT,
    CHALLENGE,

    MAX
};

public class EventList : MonoBehaviour
{
    public GameObject m_SelfObject = null;
    public GameObject m_InfoContent;

    public SmartTextMesh m_EventInfo = null;

    public TextMesh m_PassTitle;
    public TextMesh m_PassDetail;
    public TextMesh m_StageRewardTitle;
    public TMPro.TextMeshPro m_GoldRewardValue;
    public TMPro.TextMeshPro m_SoulRewardValue;
    public TextMesh m_BonusTitle;
    public List<tk2dSprite> m_BonusSprites = new List<tk2dSprite>();

    public tk2dUIItem m_AttackButton = null;
    public tk2dSprite m_AttadkDisabledSprite;
    public TextMesh m_AttackButtonText = null;
    public TMPro.TextMeshPro m_AttackValue = null;
    public tk2dUIItem m_PreviewButton = null;
    public TextMesh m_PreviewButtonText;
    public tk2dSprite m_PreviewDisabledSprite;

    public EventDynamicListController m_EventListController = null;
    public static int m_NowClickID = 0;

    public List<EventShowData> m_EventShowDataList = new List<EventShowData>();

    /// <summary>
    /// Fee computed in SetInfoUI for the shown event. OnClickAttackButton,
    /// CheckIfEnoughResourceSpace and the buy-gold confirm all read it back instead of recomputing
    /// it.
    /// </summary>
    private int m_AttackNeedMoney = 0;

    protected virtual void Awake()
    {
        // The list graphics are built once and SetInfoUI is set as the selection callback. The
        // index the controller passes to SetInfoUI is used directly as an index into
        // m_EventShowDataList.
        m_EventListController.CreateListGraphics();
        m_EventListController.m_CallBackFunc = SetInfoUI;
        
        m_AttackButton.OnClickUIItem += OnClickAttackButton;
        m_PreviewButton.OnClickUIItem += OnClickPreviewButton;

        m_PassTitle.text = GameDataDB.StrID(2401);
        m_StageRewardTitle.text = GameDataDB.StrID(2402);
        m_BonusTitle.text = GameDataDB.StrID(2403);
        m_AttackButtonText.text = GameDataDB.StrID(2001);
        m_PreviewButtonText.text = GameDataDB.StrID(2009);
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        // These handlers are added here and removed in OnDisable, so each enable/disable cycle
        // keeps exactly one subscription instead of stacking duplicates.
        m_EventListController.m_ScrollableArea.OnScroll += m_EventListController.OnScroll;
        m_EventListController.m_ScrollableArea.OnScroll += m_EventListController.CheckIfShowNew;
    }
    
    private void OnDisable()
    {
        m_EventListController.m_ScrollableArea.OnScroll -= m_EventListController.OnScroll;
        m_EventListController.m_ScrollableArea.OnScroll -= m_EventListController.CheckIfShowNew;
    }

    public void Show()
    {
        m_SelfObject.SetActive(true);
        m_EventListController.UpdateListGraphics();
        m_EventListController.RefreshAllListObject();
        // Runs the new-badge check once by hand because no scroll event has fired yet when the
        // panel opens.
        m_EventListController.CheckIfShowNew(m_EventListController.m_ScrollableArea);

        // SetInfoUI indexes m_EventShowDataList, so the detail pane is filled only when at least
        // one entry exists. Otherwise it is hidden.
        if (m_EventListController.GetDisplayDataCount() > 0)
        {
            m_InfoContent.gameObject.SetActive(true);
            SetInfoUI(m_EventListController.m_NowClickID);
        }
        else
        {
            m_InfoContent.gameObject.SetActive(false);
        }

    }

    public void Hide()
    {
        m_SelfObject.SetActive(false);
    }

    public void GetDataToShow(ENUM_EVENT_TAG_TYPE tagType)
    {
        S_EventData d = Project2App.instance.roleSystem.GetRoleData().eventData;
        List<EventSlotData> eventList = new List<EventSlotData>();
        // m_EventShowDataList and eventList are rebuilt together and appended in the same order.
        // This keeps the controller's list indices lined up with m_EventShowDataList indices for
        // SetInfoUI.
        m_EventShowDataList.Clear();

        for (int i = 0; i < d.tmpID.Length; i++)
        {
            // A negative template ID marks an empty event slot, and the slot is skipped.
            if (d.tmpID[i] >= 0)
            {
                //從d.tmpID 進入 Event 樣板，獲得Event 樣板資料

                S_Event_Tmp now_Temp = GameDataDB.EventDB.GetData(d.tmpID[i]);

                if (now_Temp != null)
                {
                    // DEFAULT drops challenge events (IsChallenge == 1), and CHALLENGE drops
                    // non-challenge ones (IsChallenge == 0).
                    if (tagType == ENUM_EVENT_TAG_TYPE.DEFAULT)
                    {
                        if(now_Temp.IsChallenge == 1)
                            continue;
                    }
                    else if (tagType == ENUM_EVENT_TAG_TYPE.CHALLENGE)
                    {
                        if (now_Temp.IsChallenge == 0)
                            continue;
                    }

                    EventShowData slotData = new EventShowData();
                    slotData.m_SlotData.m_TmpID = d.tmpID[i];
                    slotData.m_SlotData.m_Name = now_Temp.Name_CH;
                    slotData.m_SlotData.m_IconID = now_Temp.ResID;
                    slotData.m_SlotData.m_PveProgress = now_Temp.PveTmpID;
                    slotData.m_SlotData.m_PveLv = now_Temp.PvpLv;
                    slotData.m_SlotData.m_Cycle = now_Temp.Cycle;
                    slotData.m_SlotData.m_BeginHour = now_Temp.BeginHour;
                    slotData.m_SlotData.m_EndTime = d.endTime[i];
                    // A negative stored progress is shown as 0. The reward calculations below
                    // still receive the raw progress value.
                    if (d.progress[i] < 0)
                        slotData.m_SlotData.m_NowProgress = 0;
                    else
                        slotData.m_SlotData.m_NowProgress = d.progress[i];
                    slotData.m_SlotData.m_MaxProgress = now_Temp.MaxHardLv;
                    slotData.m_SlotData.m_IsChallenge = now_Temp.IsChallenge;
                    slotData.m_SlotData.m_IsNew = Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewEvent(slotData.m_SlotData.m_TmpID);
                    
                    eventList.Add(slotData.m_SlotData);

                    slotData.m_InfoData.m_Info = now_Temp.Note_CH;
                    slotData.m_InfoData.m_PassCondition = now_Temp.FinishCond;
                    slotData.m_InfoData.m_CastleTmpID = now_Temp.CastleTmpID;
                    slotData.m_InfoData.m_GoldReward = Project2App.instance.roleSystem.GetRoleData().CalEventLootMax_Gold(now_Temp, d.progress[i]);
                    slotData.m_InfoData.m_SoulReward = Project2App.instance.roleSystem.GetRoleData().CalEventLootMax_SP(now_Temp, d.progress[i]);
                    // A challenge event that already has progress of 1 or more shows zero gold and
                    // soul rewards.
                    if (now_Temp.IsChallenge == 1 && d.progress[i] >= 1)
                    {
                        slotData.m_InfoData.m_GoldReward = 0;
                        slotData.m_InfoData.m_SoulReward = 0;
                    }

                    // Checks up to three gift-box slots. A slot with no template adds nothing, so
                    // m_BonusType holds 0 to 3 entries with the gaps closed up. A challenge event
                    // keys its gift IDs on its challenge GUID, while a regular event keys them on
                    // its template ID.
                    for (int j = 0; j < 3; ++j)
                    {
                        int gift_id;

                        if (now_Temp.IsChallenge == 1)
                        {
                            int challengeGUID = now_Temp.GetChallengeGUID();
                            gift_id = GameDefine.TMP_GIFTBOX_EVENT_STARTID + challengeGUID * 10 + j;
                        }
                        else
                        {
                            gift_id = GameDefine.TMP_GIFTBOX_EVENT_STARTID + d.tmpID[i] * 10 + j;
                        }
                        S_GiftBox_Tmp gift = GameDataDB.GiftBoxDB.GetData(gift_id);

                        if (gift != null)
                        {
                            slotData.m_InfoData.m_BonusType.Add(gift.Gifts[0].Type);
                        }
                    }

                    m_EventShowDataList.Add(slotData);
                }
            }
        }
        m_EventListController.SetListToShow(eventList);
    }

    /// <summary>
    /// Index must be a valid position in m_EventShowDataList. Challenge events also trigger a
    /// request for rank data.
    /// </summary>
    public virtual void SetInfoUI(int index)
    {
        EventSlotData eventSlotData = m_EventShowDataList[index].m_SlotData;

        if (eventSlotData.m_IsChallenge == 1)
        {
            Project2App.instance.roleSystem.GetRoleData().challengeRank.AskChallengeRankData(eventSlotData.m_TmpID);
        }

        EventInfoData eventInfoData = m_EventShowDataList[index].m_InfoData;
        m_EventInfo.UnwrappedText = eventInfoData.m_Info;
        // The text is forced to lay out now because its renderer bounds are read further down to
        // position the titles beneath it.
        m_EventInfo.NeedsLayout = true;
        m_EventInfo.ForceUpdate();

        // The pass-condition value offsets the string ID. For example, condition 0 reads string
        // 2413 as is, and condition 1 reads 2414, which is formatted with the castle unit's name.
        m_PassDetail.text = GameDataDB.StrID(2413 + eventInfoData.m_PassCondition);
        if (eventInfoData.m_PassCondition == 1)
        {
            S_Unit_Tmp castleData = GameDataDB.UnitDB.GetData(eventInfoData.m_CastleTmpID);
            if (castleData == null)
            {
                WelriNia.DebugErrorLogForUnityEditor("取 UNIT 樣板失敗");
            }
            else
            {
                m_PassDetail.text =  String.Format(GameDataDB.StrID(2413 + eventInfoData.m_PassCondition), castleData.Name_CH);
            }
        }
        m_GoldRewardValue.text = eventInfoData.m_GoldReward.ToString();
        m_SoulRewardValue.text = eventInfoData.m_SoulReward.ToString();
        
        // All bonus sprites are hidden first, then one is shown per bonus type. m_BonusSprites
        // needs at least as many entries as m_BonusType can hold, which is up to three.
        foreach (var bonusSprite in m_BonusSprites)
        {
            bonusSprite.gameObject.SetActive(false);
        }
        for (int i = 0; i < eventInfoData.m_BonusType.Count; ++i)
        {
            tk2dSprite bonusSprite = m_BonusSprites[i];
            GameObject fragment = bonusSprite.transform.Find("Fragment").gameObject;

            fragment.SetActive(false);

            tk2dSpriteCollectionData collectionData = null;

            collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");

            // If the icon collection cannot be loaded, this bonus sprite stays hidden because the
            // activation at the end of the loop is skipped.
            if (collectionData == null)
            {
                WelriNia.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
                continue;
            }


            switch (eventInfoData.m_BonusType[i])
            {
                case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                    if (!bonusSprite.SetSprite(collectionData, "Icon_ItemMallPoint_new"))
                    {
                        WelriNia.DebugErrorLogForUnityEditor("Resources can't find!  ResID: Icon_ItemMallPoint_new");
                    }
                    bonusSprite.scale = new Vector3(1.1f, 1.1f, 1);
                    break;
                case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                    if (!bonusSprite.SetSprite(collectionData, "Icon_Ticket_new"))
                    {
                        WelriNia.DebugErrorLogForUnityEditor("Resources can't find!  ResID: Icon_Ticket_new");
                    }
                    bonusSprite.scale = new Vector3(1.1f, 1.1f, 1);
                    break;
                case ENUM_GiftType.ENUM_GiftType_Item:
                    fragment.SetActive(true);

                    // Rebuilds the gift id with the same 200000 + id * 10 + slot formula as
                    // GetDataToShow, skipping missing slots, so it can fetch the item's ID and citizen.
                    S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData(eventSlotData.m_TmpID);
                    int giftBaseID = eventSlotData.m_IsChallenge == 1 ? eventTmp.GetChallengeGUID() : eventSlotData.m_TmpID;
                    S_GiftBox_Tmp gift = null;
                    // The loop stops once the i-th existing gift has been found. For example, if
                    // slot 0 is missing and slots 1 and 2 exist, then for i = 1 found goes -1, 0,
                    // 1 and the gift from slot 2 is used.
                    for (int j = 0, found = -1; found < i && j < 3; ++j)
                    {
                        int gift_id = GameDefine.TMP_GIFTBOX_EVENT_STARTID + giftBaseID * 10 + j;
                        gift = GameDataDB.GiftBoxDB.GetData(gift_id);
                        if (gift != null)
                            ++found;
                    }

                    if (gift != null)
                        SpriteHelper.SetGiftIconSprite(bonusSprite, null, gift.Gifts[0].Type, gift.Gifts[0].ID, gift.CitizenGUID);
                    break;
                case ENUM_GiftType.ENUM_GiftType_EP_STR:
                case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                case ENUM_GiftType.ENUM_GiftType_EP_INT:
                case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                    // The resource-name suffix is the gift type's integer value minus 7.
                    string resName = string.Format("Icon_StarChip{0}", (int)eventInfoData.m_BonusType[i] - 7);

                    if (!bonusSprite.SetSprite(collectionData, resName))
                    {
                        WelriNia.DebugErrorLogForUnityEditor("Resources can't find!  ResID: " + resName);
                    }
                    bonusSprite.scale = new Vector3(1, 1, 1);
                    break;
                default:
                    break;
            }
            bonusSprite.gameObject.SetActive(true);
        }

        // Places the pass title 20 units below the bottom edge of the wrapped info text, and the
        // stage-reward title 20 units below the pass detail, so the sections follow each text's
        // actual height.
        Bounds textBounds = m_EventInfo.GetComponent<Renderer>().bounds;
        Vector3 newPos = m_PassTitle.transform.position;
        newPos.y = m_EventInfo.transform.position.y - textBounds.size.y - 20;
        m_PassTitle.transform.position = newPos;

        textBounds = m_PassDetail.GetComponent<Renderer>().bounds;
        newPos = m_StageRewardTitle.transform.position;
        newPos.y = m_PassDetail.transform.position.y - textBounds.size.y - 20;
        m_StageRewardTitle.transform.position = newPos;

        int virtualhourGlassCap = 0;
        
        // Challenge events cost nothing to start. Any other event uses the combat fee.
        virtualhourGlassCap = CombatManager.CalPrepareCombatFee(false);
        if (eventSlotData.m_IsChallenge == 1)
        {
            virtualhourGlassCap = 0;
        }

        m_AttackNeedMoney = virtualhourGlassCap;
        // N0 adds group separators, so 1500 becomes "1,500" in a culture that uses commas. A zero
        // fee formats as "0", and that text is replaced by "Free".
        m_AttackValue.text = string.Format("{0:N0}", virtualhourGlassCap);
        if (m_AttackValue.text == "0")
        {
            m_AttackValue.text = "Free";
        }

        TMPro.VertexGradient tempColor = m_AttackValue.colorGradient;
        // When the player has less gold than the fee, the fee text uses a red gradient. Otherwise
        // it uses a grey-to-white gradient.
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < virtualhourGlassCap)
        {
            tempColor.topLeft = new Color32((byte)(254), (byte)61, (byte)29, (byte)255);
            tempColor.topRight = new Color32((byte)(254), (byte)61, (byte)29, (byte)255);
            tempColor.bottomLeft = new Color32((byte)(208), (byte)25, (byte)5, (byte)255);
            tempColor.bottomRight = new Color32((byte)(208), (byte)25, (byte)5, (byte)255);
            m_AttackValue.colorGradient = tempColor;
        }
        else
        {
            tempColor.topLeft = new Color32((byte)(234), (byte)234, (byte)234, (byte)255);
            tempColor.topRight = new Color32((byte)(255), (byte)255, (byte)255, (byte)255);
            tempColor.bottomLeft = new Color32((byte)(157), (byte)157, (byte)157, (byte)255);
            tempColor.bottomRight = new Color32((byte)(158), (byte)158, (byte)158, (byte)255);
            m_AttackValue.colorGradient = tempColor;
        }

        bool isProgressMax = false;

        if (m_EventShowDataList[index].m_SlotData.m_NowProgress >= m_EventShowDataList[index].m_SlotData.m_MaxProgress)
        {
            isProgressMax = true;
        }

        bool rankClosedCheck = false;
        TimeSpan rankClosedWaitTime = new TimeSpan(48, 0, 0);
        DateTime now = DateTime.UtcNow;
        // The end time is compared with the corrected current time plus 48 hours. For example, an
        // event ending 50 hours from now leaves 2 hours, which is positive, so it stays open,
        // while one ending 47 hours from now is closed.
        TimeSpan remainTime = eventSlotData.m_EndTime - (now + Project2App.instance.CorrectionTime + rankClosedWaitTime);
        TimeSpan zeroSpan = new TimeSpan(0);
        if (remainTime > zeroSpan)
            rankClosedCheck = true;
        
        // A regular event can be attacked until its progress reaches the maximum level. A
        // challenge event can be attacked only while it is outside the 48-hour window above.
        // Preview follows the same rule.
        bool CanAttack = false;
        if (m_EventShowDataList[index].m_SlotData.m_IsChallenge == 0)
        {
            CanAttack = !isProgressMax;
        }
        else
        {
            CanAttack = rankClosedCheck;
        }

        m_AttackButton.enabled = CanAttack;
        m_AttadkDisabledSprite.gameObject.SetActive(!CanAttack);

        m_PreviewButton.enabled = CanAttack;
        m_PreviewDisabledSprite.gameObject.SetActive(!(CanAttack));
    }

    protected void OnClickAttackButton(tk2dUIItem uiItem)
    {
        // With no barracks star level, the event menu and its parent are queued to close and
        // reopen around the barracks. A message box then offers to open the barracks, and the
        // attack does not proceed.
        if(Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv() <= 0)
        {
            Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(Singleton<GUIEventMenu>.instance.m_Parent);
            Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(Singleton<GUIEventMenu>.instance);
            Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(Singleton<GUIEventMenu>.instance.m_Parent);
            Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(Singleton<GUIEventMenu>.instance);
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4105), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK, Singleton<GUIBarrack>.instance.OnOpenButtonClick);
            return;
        }

        string eventName = m_EventShowDataList[m_EventListController.m_NowClickID].m_SlotData.m_Name;
        int moneyToAttack = m_AttackNeedMoney;
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= moneyToAttack)
        {
            // When the rewards would push gold or soul points past their caps, the player must
            // confirm, and confirming calls AttackEvent. User guide 40 plays only if it has not
            // played before.
            if (!CheckIfEnoughResourceSpace(m_EventShowDataList[m_EventListController.m_NowClickID]))
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4115));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(4116));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(AttackEvent);
                Singleton<GUIOKCancelBox>.instance.OpenEX();

                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                    Singleton<GUIUserGuide>.instance.PlayByGUID(40);

                return;
            }
            else
            {
                PrepareEvent(false);
                return;
            }
        }
        else
        {
            // When gold is short, only the missing amount is priced in item-mall points. The
            // confirm box shows that price, and OnBuyGoldThenAttackConfirmOKClick handles OK.
            int notEnoughGold = moneyToAttack - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int DataReturn_vHG = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, notEnoughGold, ref DataReturn_vHG);
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008),notEnoughGold, GameDataDB.StrID(901), DataReturn_vHG, GameDataDB.StrID(903), eventName));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldThenAttackConfirmOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, DataReturn_vHG);

        }
    }

    private void PrepareEvent(bool isPreview)
    {
        int eventPos = -1;
        // Looks for the selected event's template ID among the first five role event slots. The
        // slot index found is passed to the game setup and stored for later use.
        for (int i = 0; i < 5; ++i)
        {
            if (Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[i] == m_EventShowDataList[m_EventListController.m_NowClickID].m_SlotData.m_TmpID)
            {
                eventPos = i;
                break;
            }
        }

        if (isPreview)
        {
            // The first argument selects the mode: 0 for a preview and 1 for a real attack.
            JsonSlot_Event.PrepareEventGame(0, eventPos, 0);
        }
        else
        {
            JsonSlot_Event.PrepareEventGame(1, eventPos, 0);
        }

        Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos = eventPos;
        // The event position and its stored progress are saved in the temporary role data for use
        // after the event game is prepared.
        Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventHardLv = Project2App.instance.roleSystem.GetRoleData().eventData.progress[eventPos];

        // Sets the reopen-event-menu flag on whichever screen is active, checking the PVE screen
        // before the PVP screen.
        if (Singleton<GUIPVE>.instance.gameObject.activeInHierarchy == true)
        {
            GUIPVE.m_OpenEventMenu = true;
        }
        else
        {
            if (Singleton<GUIPVP>.instance.gameObject.activeInHierarchy == true)
            {
                GUIPVP.m_OpenEventMenu = true;
            }

        }
    }

    private void AttackEvent(tk2dUIItem uiItem)
    {
        PrepareEvent(false);
    }

    /// <summary>
    /// Returns false if the gold left after paying the fee plus the gold reward exceeds the gold
    /// cap, or if current soul points plus the soul reward exceed the soul cap. For example, 9000
    /// gold minus a 500 fee plus a 2000 reward gives 10500, which fails a 10000 cap.
    /// </summary>
    private bool CheckIfEnoughResourceSpace(EventShowData eventData)
    {
        int virtualGold = eventData.m_InfoData.m_GoldReward;
        int sp = eventData.m_InfoData.m_SoulReward;
        int vhg = m_AttackNeedMoney;

        int haveGold = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int goldMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
        int haveSp = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
        int spMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;

        if (((virtualGold + haveGold - vhg) > goldMax) ||
            ((sp + haveSp) > spMax))
        {
            return false;
        }

        return true;
    }

    protected void OnClickPreviewButton(tk2dUIItem uiItem)
    {
        PrepareEvent(true);
    }

    private void OnBuyGoldThenAttackConfirmOKClick(tk2dUIItem uiItem)
    {
        // The shortfall and its price are recomputed when OK is clicked, using the gold held at
        // that moment. If the price is above zero and the player's item-mall points do not cover
        // it, the in-app purchase prompt opens instead of the attack.
        int notEnoughGold = m_AttackNeedMoney - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int DataReturn_vHG = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, notEnoughGold, ref DataReturn_vHG);
        int totalCost = DataReturn_vHG;

        if (totalCost > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < totalCost)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
            return;
        }

        PrepareEvent(false);
    }
}
