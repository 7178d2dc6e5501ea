/*
 * Runs the temple menu, where soul points buy units of god powers and level them up, with one ball
 * slot and one queue slot per power position. Awake wires the slots and buttons. Open and a
 * once-a-second Update redraw everything from the role data, which the HUD, PVE and PVP screens
 * also read. Two catch-up methods move the creation queue and upgrades forward by comparing stored
 * start times with the corrected UTC clock. Self-rescheduling Invoke timers run those catch-ups
 * again at the next due moment. Button handlers check soul or item mall points and send requests
 * through JsonSlot_Farm or JsonSlot_ItemMall, and take soul points only when the send call returns
 * true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Robot;

/// <summary>
/// Temple screen: prays (creates) god powers with soul points and upgrades them. Creation runs as
/// one queue over all slots in createOrder; only the head (order 1) has a createTime, the start of
/// the unit being made. The client advances the queue and the upgrade on its own timers, as the
/// JsonSlot_Farm senders change the same data before the server answers.
/// </summary>
[Prefab("Prefabs/HUD/Menu/TempleMenu")]
public class GUITemple : Singleton<GUITemple>
{
    public tk2dUIItem m_CloseButton = null;
    public GameObject m_InputMaskCollider = null;
    public TextMesh m_TitleText = null;
    public tk2dCameraAnchor m_CameraAnchorUpperLeft = null;
    public tk2dCameraAnchor m_CameraAnchorUpperRight = null;
    public tk2dCameraAnchor m_CameraAnchorMiddleCenter = null;
    public GameObject m_PropertyContent = null;
    /// <summary>
    /// Cached in Awake from m_PropertyContent, so it is null until Awake has run.
    /// </summary>
    private GUIPropertyContent m_PropContScript = null;

    // The balls hold children "GodPowerBall0".."GodPowerBall4", the queue "PraySlot0".."PraySlot4".
    public GameObject m_BallContent = null;
    public GameObject m_PrayContent = null;
    public GameObject m_CreateContent = null;
    public GameObject m_UpgradeContent = null;

    public TextMesh m_NameText = null;
    public TextMesh m_NoteText = null;
    public TMPro.TextMeshPro m_LvText = null;
    public TMPro.TextMeshPro m_CountText = null;
    public TMPro.TextMeshPro m_CostText = null;
    public TextMesh m_TimeText = null;
    public TextMesh m_MessageText = null;

    public tk2dUIItem m_ActionButton = null;
    public TextMesh m_ActionButtonText = null;
    public tk2dSlicedSprite m_ActionButton_DisableSprite = null;
    public tk2dUIItem m_CancelButton = null;
    public TextMesh m_CancelButtonText = null;
    public tk2dUIItem m_FinishNowButton = null;
    public TextMesh m_FinishNowButtonText = null;
    public TMPro.TextMeshPro m_FinishNowCostText = null;
    public tk2dUIItem m_PrayAllButton = null;
    public TextMesh m_PrayAllButtonText = null;
    public tk2dUIItem m_FillAllButton = null;
    public TextMesh m_FillAllButtonText = null;
    public TMPro.TextMeshPro m_FillAllCostText = null;

    /// <summary>
    /// Set by the caller before OpenEX. Read by OpenEX to choose the start slot and by every
    /// refresh to pick create or upgrade content.
    /// </summary>
    [HideInInspector]
    public ENUM_TempleShowType m_ShowType = ENUM_TempleShowType.Create;

    /// <summary>
    /// Sizes both slot arrays and bounds every position loop, so valid positions run from 0 to
    /// GOD_POWER_NUM - 1.
    /// </summary>
    private const int GOD_POWER_NUM = (int)ENUM_GodPowerID.MAX_GOD_POWER_NUM;
    /// <summary>
    /// Marks a time that is not set. Running checks use "&gt; NoTime" and idle checks use "&lt;=
    /// NoTime", so any date at or before this one counts as not started.
    /// </summary>
    private static readonly DateTime NoTime = new DateTime(1970, 1, 1);

    /// <summary>
    /// Indexed by power position. Each ball's m_SlotGUID and m_NowPos equal its index.
    /// </summary>
    private cUI_GodPowerBallSlot[] m_BallSlots = new cUI_GodPowerBallSlot[GOD_POWER_NUM];
    private cUI_GodPowerPraySlot[] m_PraySlots = new cUI_GodPowerPraySlot[GOD_POWER_NUM];
    /// <summary>
    /// Position of the selected power. It drives the info panel, the action buttons and which ball
    /// shows its arrow.
    /// </summary>
    private int m_NowPos = 0;
    /// <summary>
    /// Seconds gathered since the last timed redraw in Update.
    /// </summary>
    private float m_RefreshTime = 0f;

    protected virtual void Awake()
    {
        // Each slot child must exist under its exact name, because the result of Find is used
        // without a check.
        m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            m_BallSlots[i] = new cUI_GodPowerBallSlot();
            m_BallSlots[i].Init(m_BallContent.transform.Find("GodPowerBall" + i).GetComponent<tk2dUIItem>());
            m_BallSlots[i].m_SlotGUID = i;
            m_BallSlots[i].m_NowPos = i;
            // Every ball shares one handler, which finds the clicked slot by comparing m_Base with
            // the sender.
            m_BallSlots[i].m_Base.OnClickUIItem += OnBallSlotClick;
            m_PraySlots[i] = new cUI_GodPowerPraySlot();
            m_PraySlots[i].Init(m_PrayContent.transform.Find("PraySlot" + i).gameObject);
        }
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_ActionButton.OnClickUIItem += OnActionButtonClick;
        m_CancelButton.OnClickUIItem += OnCancelButtonClick;
        m_FinishNowButton.OnClickUIItem += OnFinishNowButtonClick;
        m_FillAllButton.OnClickUIItem += OnFillAllButtonClick;
        m_PrayAllButton.OnClickUIItem += OnPrayAllButtonAsk;
        m_TitleText.text = GameDataDB.StrID(3301);
        m_CancelButtonText.text = GameDataDB.StrID(3304);
        m_PrayAllButtonText.text = GameDataDB.StrID(1050);
        m_FinishNowButtonText.text = GameDataDB.StrID(1016);
        m_FillAllButtonText.text = GameDataDB.StrID(5020);
    }

    private void Start()
    {
        InitPos();
        // Sizes the mask collider to the whole screen so it covers everything behind the menu.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        Camera GUICamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = GUICamera;
        m_CameraAnchorUpperRight.AnchorCamera = GUICamera;
        m_CameraAnchorMiddleCenter.AnchorCamera = GUICamera;
    }

    private void Update()
    {
        // The queue timers count down on screen once a second.
        m_RefreshTime += Time.deltaTime;
        // Resetting to zero drops any fraction past one second, so the gap between redraws is
        // never shorter than a second.
        if (m_RefreshTime < 1.0f)
        {
            return;
        }
        m_RefreshTime = 0f;
        // These calls only redraw. The role data itself moves forward through the Invoke timers
        // and catch-up methods.
        RefreshPraySlots();
        RefreshSelectInfo();
    }

    public override void OpenEX()
    {
        // Upgrade mode starts on the power being upgraded, else on the first owned one.
        m_NowPos = 0;
        // In create mode the condition never holds, so the selection stays at position 0.
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            S_GodPower GodPower = GetRoleData().GetGodPower_ByPos(i);
            if (m_ShowType == ENUM_TempleShowType.Upgrade && GodPower != null && GodPower.upgradeTime > NoTime)
            {
                m_NowPos = i;
                break;
            }
        }
        base.OpenEX();
    }

    public override void Open()
    {
        // Open adds the menu to the mask and input-lock lists and Close removes it again, so these
        // calls must stay paired.
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        base.Open();
        // Restarts the count so the first timed redraw comes a full second after RefreshDataAll.
        m_RefreshTime = 0f;
        RefreshDataAll();
    }

    public override void Close()
    {
        base.Close();
        // CloseEX turns the close button off and Close turns it back on, so it stays off between
        // those two calls.
        m_CloseButton.enabled = true;
        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
    }

    public override void CloseEX()
    {
        base.CloseEX();
        m_CloseButton.enabled = false;
    }

    public void UpdateSPNumber(int Value)
    {
        // Soul points change with an animation, while UpdateItemMallPointNumber sets diamonds
        // directly.
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, Value);
    }

    public void UpdateItemMallPointNumber(int Value)
    {
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Value);
    }

    static C_RoleDataEx GetRoleData()
    {
        return Project2App.instance.roleSystem.GetRoleData();
    }

    static DateTime Now()
    {
        // Every start and end time in this class is compared against this corrected clock, not the
        // raw device time.
        return DateTime.UtcNow + Project2App.instance.CorrectionTime;
    }

    /// <summary>
    /// An addLv of 1 looks up the next level. The result is null when the power is missing or no
    /// template exists for that ID, which is how the last level is detected.
    /// </summary>
    static S_GodPower_Tmp GetTemplate(C_RoleDataEx roleData, int pos, int addLv)
    {
        S_GodPower GodPower = roleData.GetGodPower_ByPos(pos);
        if (GodPower == null)
        {
            return null;
        }
        // Template IDs are (pos + 1) * 10 + lv, so slot 2 at level 3 is 33.
        return GameDataDB.GodPowerDB.GetData((pos + 1) * 10 + GodPower.lv + addLv);
    }

    public static S_GodPower_Tmp GetGodPowerTemplate(int pos)
    {
        return GetTemplate(GetRoleData(), pos, 0);
    }

    /// <summary>
    /// A power is owned when the temple stands and its level reaches the template's EnableLv.
    /// </summary>
    public static bool GetIsOwnGodPower(int pos)
    {
        // No temple building means nothing is owned, whatever the levels are.
        S_BuildingData Temple = GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (Temple == null)
        {
            return false;
        }
        S_GodPower_Tmp Template = GetGodPowerTemplate(pos);
        return Template != null && Template.EnableLv <= GetRoleData().GetBuildingLv(Temple);
    }

    /// <summary>
    /// Units that praying all would still add: each owned power up to its stack (at most 20).
    /// Nothing can be prayed without a temple or while a power upgrades.
    /// </summary>
    public static int GetGodPowerCanCreatCount()
    {
        // Example for one owned power: MaxHeap 30, nowCount 12, waitCount 3 gives Min(30, 20) - 12
        // - 3 = 5 more units. Math.Max keeps a full or over-full power at 0.
        if (GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple) == null || GetRoleData().IsAnyGodPowerUpgrading())
        {
            return 0;
        }
        int Count = 0;
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            if (GetIsOwnGodPower(i))
            {
                S_GodPower GodPower = GetRoleData().GetGodPower_ByPos(i);
                // The template cannot be null here, because GetIsOwnGodPower already required it,
                // and a non-null template implies the power exists.
                Count += Math.Max(0, Math.Min(GetGodPowerTemplate(i).MaxHeap, 20) - GodPower.nowCount - GodPower.waitCount);
            }
        }
        return Count;
    }

    public static int GetGodPowerCreateAllCost()
    {
        return GetRoleData().CalGPFillNeedSP();
    }

    public static int GetGodPowerCreateAllTime()
    {
        return GetRoleData().CalTotalGPCreateRemainTime(1);
    }

    /// <summary>
    /// Moves the creation queue on to now: each unit whose CreateTime has passed is added, the next
    /// unit starts where the last ended, and an emptied slot leaves the queue. Returns true on any
    /// change.
    /// </summary>
    static bool GodPowerCreateCatchUp(C_RoleDataEx roleData)
    {
        // Guard allows at most 20 units for each position, the largest queue the cap allows, so
        // the loop cannot run without end.
        bool Changed = false;
        DateTime TimeNow = Now();
        for (int Guard = 0; Guard < 20 * GOD_POWER_NUM; Guard++)
        {
            int Pos = roleData.GetGPHighestCreateOrderPos();
            S_GodPower GodPower = roleData.GetGodPower_ByPos(Pos);
            S_GodPower_Tmp Template = GetTemplate(roleData, Pos, 0);
            if (GodPower == null || Template == null)
            {
                break;
            }
            // A head with no start time starts now, and the loop ends because its first unit
            // cannot be done yet.
            if (GodPower.createTime <= NoTime)
            {
                GodPower.createTime = TimeNow;
                Changed = true;
                break;
            }
            // Units follow one another from the previous end time, not from now. Example:
            // CreateTime 60, start 10:00:00, waitCount 3, now 10:02:30. Units finish at 10:01 and
            // 10:02, the head moves to 10:02, and the third unit (due 10:03) stops the loop.
            DateTime DoneTime = GodPower.createTime.AddSeconds(Template.CreateTime);
            if (DoneTime > TimeNow)
            {
                break;
            }
            // A head with no waiting units adds nothing, but it still counts as a change and falls
            // through to leave the queue.
            if (GodPower.waitCount > 0)
            {
                GodPower.nowCount++;
                GodPower.waitCount--;
            }
            Changed = true;
            if (GodPower.waitCount > 0)
            {
                GodPower.createTime = DoneTime;
                continue;
            }
            // The slot is reset before the order update. The next head is then read by the highest
            // order and inherits DoneTime, so time already passed counts toward it.
            GodPower.waitCount = 0;
            GodPower.createTime = NoTime;
            roleData.UpdateGPCreateOrder_CreateCompleted();
            S_GodPower Next = roleData.GetGodPower_ByPos(roleData.GetGPHighestCreateOrderPos());
            if (Next != null)
            {
                Next.createTime = DoneTime;
            }
        }
        return Changed;
    }

    /// <summary>
    /// Each running upgrade whose end has passed gains one level. The end uses the template of the
    /// level it started from, and after lv++ every lookup moves to the next ID, for example 33 to
    /// 34.
    /// </summary>
    static bool GodPowerUpgradeCatchUp(C_RoleDataEx roleData)
    {
        bool Changed = false;
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            S_GodPower GodPower = roleData.GetGodPower_ByPos(i);
            S_GodPower_Tmp Template = GetTemplate(roleData, i, 0);
            if (GodPower == null || Template == null || GodPower.upgradeTime <= NoTime)
            {
                continue;
            }
            if (GodPower.upgradeTime.AddSeconds(Template.UpgradeTime) <= Now())
            {
                GodPower.lv++;
                GodPower.upgradeTime = NoTime;
                Changed = true;
            }
        }
        return Changed;
    }

    /// <summary>
    /// Before a battle the finished units and upgrades are counted in, so the fight starts with
    /// the powers the player holds by now.
    /// </summary>
    public static void GodPowerCreateProcessForBattle()
    {
        // Upgrades are settled first, so the creation catch-up reads templates at any new level.
        GodPowerUpgradeCatchUp(GetRoleData());
        GodPowerCreateCatchUp(GetRoleData());
    }

    public void GodPowerCreateProcessInvoke()
    {
        // Removes any pending timer first so only one creation timer is ever queued.
        // GodPowerCreateProcess calls back into this method, which forms a loop that stops when
        // the queue is empty.
        CancelInvoke("GodPowerCreateProcess");
        bool Changed = GodPowerCreateCatchUp(GetRoleData());
        S_GodPower GodPower = GetRoleData().GetGodPower_ByPos(GetRoleData().GetGPHighestCreateOrderPos());
        S_GodPower_Tmp Template = GetTemplate(GetRoleData(), GetRoleData().GetGPHighestCreateOrderPos(), 0);
        // After catch-up a non-empty queue always has a head with a start time. An empty queue
        // schedules nothing.
        if (GodPower != null && Template != null && GodPower.createTime > NoTime)
        {
            float Remain = (float)(GodPower.createTime.AddSeconds(Template.CreateTime) - Now()).TotalSeconds;
            // The extra 0.1 s makes the end time already past when the timer fires. Example: 42.3
            // s left fires at 42.4 s; a negative remainder clamps to 0.
            Invoke("GodPowerCreateProcess", Mathf.Max(Remain, 0f) + 0.1f);
        }
        // The next timer is set before the screens are told, so a failing screen cannot stop it.
        UpdateBuildingTimer();
        if (Changed)
        {
            OnGodPowerDataChanged();
        }
    }

    public void GodPowerUpgradeProcessInvoke()
    {
        CancelInvoke("GodPowerUpgradeProcess");
        bool Changed = GodPowerUpgradeCatchUp(GetRoleData());
        // Only the first running upgrade found gets a timer.
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            S_GodPower GodPower = GetRoleData().GetGodPower_ByPos(i);
            S_GodPower_Tmp Template = GetGodPowerTemplate(i);
            if (GodPower != null && Template != null && GodPower.upgradeTime > NoTime)
            {
                float Remain = (float)(GodPower.upgradeTime.AddSeconds(Template.UpgradeTime) - Now()).TotalSeconds;
                Invoke("GodPowerUpgradeProcess", Mathf.Max(Remain, 0f) + 0.1f);
                break;
            }
        }
        UpdateBuildingTimer();
        if (Changed)
        {
            OnGodPowerDataChanged();
        }
    }

    void GodPowerCreateProcess()
    {
        GodPowerCreateProcessInvoke();
    }

    void GodPowerUpgradeProcess()
    {
        GodPowerUpgradeProcessInvoke();
    }

    /// <summary>
    /// The server tells of a finished unit or upgrade; what is due by now is counted in. A note
    /// that comes just before the client's own timer leaves the rest to that timer.
    /// </summary>
    public void GodPowerCompleteByServerNote()
    {
        // Upgrades are handled before creation, the same order used for battle. Each call cancels
        // and reschedules its own timer, so an early note cannot leave two timers queued.
        GodPowerUpgradeProcessInvoke();
        GodPowerCreateProcessInvoke();
        RefreshBuildingTime();
    }

    // Item 2102: the running upgrade finishes at once.
    public void GodPowerUpgradeComplete()
    {
        // Every running upgrade is raised without checking its time. The process call that follows
        // then finds nothing to do and reports no change, so the screens are told here directly.
        foreach (KeyValuePair<int, S_GodPower> pair in GetRoleData().godPower)
        {
            if (pair.Value.upgradeTime > NoTime)
            {
                pair.Value.lv++;
                pair.Value.upgradeTime = NoTime;
            }
        }
        GodPowerUpgradeProcessInvoke();
        OnGodPowerDataChanged();
    }

    // Item 2103: every unit waiting in the queue is made at once.
    public void GodPowerCreate_ItemMallComplete()
    {
        foreach (KeyValuePair<int, S_GodPower> pair in GetRoleData().godPower)
        {
            // Math.Max keeps a negative waiting count from lowering nowCount.
            pair.Value.nowCount += Math.Max(pair.Value.waitCount, 0);
        }
        GetRoleData().CancelAllGPCreating();
        // Cancels the pending creation timer and reschedules it from whatever queue is left after
        // the cancel.
        GodPowerCreateProcessInvoke();
        OnGodPowerDataChanged();
    }

    // Item 2104: every owned power is filled to its stack and the queue is emptied.
    public void GodPowerCreate_ItemMallFill()
    {
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            if (GetIsOwnGodPower(i))
            {
                // Sets the count to the capped stack: MaxHeap 12 gives 12, MaxHeap 35 gives 20.
                GetRoleData().GetGodPower_ByPos(i).nowCount = Math.Min(GetGodPowerTemplate(i).MaxHeap, 20);
            }
        }
        GetRoleData().CancelAllGPCreating();
        GodPowerCreateProcessInvoke();
        OnGodPowerDataChanged();
    }

    /// <summary>
    /// The temple redraws only while it is shown, while the HUD button updates whenever the HUD
    /// exists. PVE and PVP are checked for m_IsAwake and being active before their instance is
    /// used.
    /// </summary>
    void OnGodPowerDataChanged()
    {
        if (gameObject.activeInHierarchy)
        {
            RefreshDataAll();
        }
        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdatePrayAllButton();
        }
        if (Singleton<GUIPVE>.m_IsAwake && Singleton<GUIPVE>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIPVE>.instance.UpdatePrayAllButton();
        }
        if (Singleton<GUIPVP>.m_IsAwake && Singleton<GUIPVP>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIPVP>.instance.UpdatePrayAllButton();
        }
    }

    static int GetUpgradeRemainSeconds()
    {
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            S_GodPower GodPower = GetRoleData().GetGodPower_ByPos(i);
            S_GodPower_Tmp Template = GetGodPowerTemplate(i);
            if (GodPower != null && Template != null && GodPower.upgradeTime > NoTime)
            {
                // Rounds up, so 12.2 s left shows as 13. An end already past gives 0. Only the
                // first running upgrade is read.
                return Math.Max(0, (int)Math.Ceiling((GodPower.upgradeTime.AddSeconds(Template.UpgradeTime) - Now()).TotalSeconds));
            }
        }
        return 0;
    }

    /// <summary>
    /// Hands the player's temple on the city map its remaining work time: the upgrade, else the
    /// whole queue. Outside the city map (login, battle) there is no such building.
    /// </summary>
    public void RefreshBuildingTime()
    {
        S_BuildingData Temple = GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        MapManager Map = Project2App.instance.mapManager;
        // Returns unless the player's own city map is loaded in manage mode and no visit is in
        // progress.
        if (Temple == null || Map == null || !Map.IsMapInitialed || Map.GameMode != ENUM_GameMode.ENUM_GameMode_Manage || Project2App.instance.m_VisitSystem.Visiting)
        {
            return;
        }
        Building TempleBuilding = Map.FindBuilding(Temple.guid);
        if (TempleBuilding == null)
        {
            return;
        }
        // A running upgrade takes priority over the creation queue for the building's timer.
        int Remain = GetRoleData().IsAnyGodPowerUpgrading() ? GetUpgradeRemainSeconds() : GetRoleData().CalTotalGPCreateRemainTime(0);
        TempleBuilding.SetUpdateTime(new TimeSpan(0, 0, Remain));
    }

    // The map timer shows a fixed span, so it is renewed each second while the temple works.
    void UpdateBuildingTimer()
    {
        // Cancelling first keeps repeats from stacking. The repeat keeps going until a later
        // UpdateBuildingTimer call finds the temple idle.
        CancelInvoke("RefreshBuildingTime");
        RefreshBuildingTime();
        if (GetRoleData().IsAnyGodPowerUpgrading() || GetRoleData().IsAnyGodPowerCreating())
        {
            InvokeRepeating("RefreshBuildingTime", 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// True when some owned power could start its upgrade now: nothing is being made or upgraded,
    /// the temple level allows the next level and the soul points pay for it.
    /// </summary>
    public bool NeedShowPowerLvUpPrompt()
    {
        if (GetRoleData().IsAnyGodPowerUpgrading() || GetRoleData().IsAnyGodPowerCreating())
        {
            return false;
        }
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            // The upgrade price sits on the current level's template, the same field the action
            // button charges. CanUpgrade has already made sure that template exists.
            if (CanUpgrade(i) && GetRoleData().baseRoleData.sp >= GetGodPowerTemplate(i).UpgradeCost)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ownership requires the current template. The next-level template must also exist and be
    /// allowed by the temple level, so a power at its last level cannot upgrade.
    /// </summary>
    static bool CanUpgrade(int pos)
    {
        if (!GetIsOwnGodPower(pos))
        {
            return false;
        }
        S_GodPower_Tmp NextTemplate = GetTemplate(GetRoleData(), pos, 1);
        S_BuildingData Temple = GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        // Temple is not null here, because GetIsOwnGodPower returned true only when the building
        // exists.
        return NextTemplate != null && NextTemplate.EnableLv <= GetRoleData().GetBuildingLv(Temple);
    }

    public void RefreshDataAll()
    {
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, GetRoleData().baseRoleData.sp);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, GetRoleData().GetItemMallPoint());

        m_CreateContent.SetActive(m_ShowType == ENUM_TempleShowType.Create);
        m_UpgradeContent.SetActive(m_ShowType == ENUM_TempleShowType.Upgrade);

        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            m_BallSlots[i].SetData();
            m_BallSlots[i].SetArrowContentVisible(i == m_NowPos);
        }
        RefreshPraySlots();
        RefreshSelectInfo();

        int CanCreateCount = GetGodPowerCanCreatCount();
        m_PrayAllButton.gameObject.SetActive(m_ShowType == ENUM_TempleShowType.Create && CanCreateCount > 0);
        int FillPrice = 0;
        // When nothing can be prayed, the price is not computed and the fill cost text shows 0.
        bool CanFill = CanCreateCount > 0 && GetRoleData().CalPrice_GPFillInstantDone(ref FillPrice);
        m_FillAllButton.gameObject.SetActive(m_ShowType == ENUM_TempleShowType.Create && CanFill);
        m_FillAllCostText.text = string.Format("{0:N0}", FillPrice);
    }

    /// <summary>
    /// Create mode lists the queue by createOrder; upgrade mode shows the power being upgraded.
    /// </summary>
    void RefreshPraySlots()
    {
        List<int> ShowPos = new List<int>();
        // Walks orders from 1 upward, so the pray slots list the queue head first. Example:
        // position 3 at order 1 and position 0 at order 2 gives [3, 0]. In upgrade mode only the
        // order 1 pass can match, so each upgrading power appears once.
        for (int Order = 1; Order <= GOD_POWER_NUM; Order++)
        {
            for (int i = 0; i < GOD_POWER_NUM; i++)
            {
                S_GodPower GodPower = GetRoleData().GetGodPower_ByPos(i);
                if (GodPower != null && (m_ShowType == ENUM_TempleShowType.Create ? GodPower.createOrder == Order && GodPower.waitCount > 0 : Order == 1 && GodPower.upgradeTime > NoTime))
                {
                    ShowPos.Add(i);
                }
            }
        }
        // Slots past the list are cleared and hidden, so a slot freed by a finished power
        // disappears on the next redraw.
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            if (i < ShowPos.Count)
            {
                m_PraySlots[i].m_Base.gameObject.SetActive(true);
                m_PraySlots[i].SetData(ShowPos[i]);
            }
            else
            {
                m_PraySlots[i].SetEmpty();
                m_PraySlots[i].m_Base.gameObject.SetActive(false);
            }
        }
    }

    void RefreshSelectInfo()
    {
        S_GodPower GodPower = GetRoleData().GetGodPower_ByPos(m_NowPos);
        S_GodPower_Tmp Template = GetGodPowerTemplate(m_NowPos);
        // With no data the buttons are hidden or disabled, but the texts keep their last values.
        if (GodPower == null || Template == null)
        {
            SetActionButtonEnable(false);
            m_CancelButton.gameObject.SetActive(false);
            m_FinishNowButton.gameObject.SetActive(false);
            return;
        }
        bool Own = GetIsOwnGodPower(m_NowPos);
        m_NameText.text = Template.Name_CH;
        m_NoteText.text = Template.Note_CH;
        m_LvText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), GodPower.lv);
        // The count shows the full MaxHeap, while praying stops at Min(MaxHeap, 20).
        m_CountText.text = string.Format("{0}<sub>/</sub>{1}", GodPower.nowCount, Template.MaxHeap);
        m_MessageText.text = Own ? "" : string.Format(GameDataDB.StrID(3308), Template.EnableLv);

        int FinishSeconds = 0;
        if (m_ShowType == ENUM_TempleShowType.Create)
        {
            m_ActionButtonText.text = GameDataDB.StrID(3302);
            m_CostText.text = string.Format("{0:N0}", Template.CreateCost);
            m_TimeText.text = WelriNia.TimeSpanToString(Template.CreateTime);
            // Example: MaxHeap 25, nowCount 18, waitCount 2 gives 20, which is not below Min(25,
            // 20), so the button turns off.
            SetActionButtonEnable(Own && !GetRoleData().IsAnyGodPowerUpgrading() && GodPower.nowCount + GodPower.waitCount < Math.Min(Template.MaxHeap, 20));
            m_CancelButton.gameObject.SetActive(GodPower.waitCount > 0);
            // In create mode the finish-now price covers the whole queue, not only the selected
            // power.
            FinishSeconds = GetRoleData().CalTotalGPCreateRemainTime(0);
        }
        else
        {
            S_GodPower_Tmp NextTemplate = GetTemplate(GetRoleData(), m_NowPos, 1);
            m_ActionButtonText.text = GameDataDB.StrID(3303);
            // The cost shown is the current template's UpgradeCost, the price of the next level.
            // "--" and a fixed string mark the last level.
            m_CostText.text = NextTemplate == null ? "--" : string.Format("{0:N0}", Template.UpgradeCost);
            m_TimeText.text = NextTemplate == null ? GameDataDB.StrID(174) : WelriNia.TimeSpanToString(Template.UpgradeTime);
            // An upgrade can start only while nothing is being made or upgraded anywhere.
            SetActionButtonEnable(CanUpgrade(m_NowPos) && !GetRoleData().IsAnyGodPowerUpgrading() && !GetRoleData().IsAnyGodPowerCreating());
            m_CancelButton.gameObject.SetActive(GodPower.upgradeTime > NoTime);
            FinishSeconds = GodPower.upgradeTime > NoTime ? GetUpgradeRemainSeconds() : 0;
        }

        int Price = 0;
        if (FinishSeconds > 0)
        {
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, FinishSeconds, ref Price);
        }
        // The finish-now button is shown only when there is time left and the price lookup gives a
        // positive price.
        m_FinishNowButton.gameObject.SetActive(Price > 0);
        m_FinishNowCostText.text = string.Format("{0:N0}", Price);
    }

    void SetActionButtonEnable(bool enable)
    {
        // A disabled tk2dUIItem takes no clicks, and the disable sprite shows that state.
        m_ActionButton.enabled = enable;
        m_ActionButton_DisableSprite.gameObject.SetActive(!enable);
    }

    void OnBallSlotClick(tk2dUIItem uiItem)
    {
        for (int i = 0; i < GOD_POWER_NUM; i++)
        {
            if (m_BallSlots[i].m_Base == uiItem)
            {
                m_NowPos = i;
                RefreshDataAll();
                return;
            }
        }
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    bool CheckSP(int cost)
    {
        if (GetRoleData().baseRoleData.sp >= cost)
        {
            return true;
        }
        // A shortage shows a message box and returns false, so callers only need to stop.
        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3309), GameDataDB.StrID(3301), ENUM_MessageBoxType.OK);
        return false;
    }

    /// <summary>
    /// Create mode prays one unit of the chosen power; upgrade mode asks before upgrading it. The
    /// soul points are paid here, once the sender has taken the request.
    /// </summary>
    void OnActionButtonClick(tk2dUIItem uiItem)
    {
        S_GodPower_Tmp Template = GetGodPowerTemplate(m_NowPos);
        if (Template == null)
        {
            return;
        }
        if (m_ShowType == ENUM_TempleShowType.Create)
        {
            // CheckSP runs first, so no request is sent without enough soul points.
            if (CheckSP(Template.CreateCost) && JsonSlot_Farm.GodPowerCreate(m_NowPos, 1))
            {
                Project2App.instance.roleSystem.AddSP(-Template.CreateCost, false);
            }
            return;
        }
        // Soul points are checked before the confirm box opens and again in OnUpgradeConfirmOK,
        // since they can change while the box is open.
        if (!CheckSP(Template.UpgradeCost))
        {
            return;
        }
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3303));
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3305), Template.UpgradeCost, WelriNia.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP), Template.Name_CH, WelriNia.TimeSpanToString(Template.UpgradeTime)));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnUpgradeConfirmOK);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    void OnUpgradeConfirmOK(tk2dUIItem uiItem)
    {
        S_GodPower_Tmp Template = GetGodPowerTemplate(m_NowPos);
        if (Template != null && CheckSP(Template.UpgradeCost) && JsonSlot_Farm.GodPowerUpgrade(m_NowPos))
        {
            Project2App.instance.roleSystem.AddSP(-Template.UpgradeCost, false);
        }
    }

    // The senders give the soul points back: all of a waiting unit, half of an upgrade.
    void OnCancelButtonClick(tk2dUIItem uiItem)
    {
        if (m_ShowType == ENUM_TempleShowType.Create)
        {
            // Creation cancels one unit of the selected power at once, with no confirmation box.
            JsonSlot_Farm.GodPowerCreateCancel(m_NowPos, 1);
            return;
        }
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3304));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3306));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnUpgradeCancelConfirmOK);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    void OnUpgradeCancelConfirmOK(tk2dUIItem uiItem)
    {
        JsonSlot_Farm.GodPowerUpgradeCancel(m_NowPos);
    }

    /// <summary>
    /// Pays the remaining time with item mall points: item 2103 ends the whole queue, 2102 the
    /// upgrade. The answer arrives in JsonSlot_ItemMall, which calls the completions here.
    /// </summary>
    void OnFinishNowButtonClick(tk2dUIItem uiItem)
    {
        // The same seconds that priced the button here set the price shown in the box.
        int Seconds = m_ShowType == ENUM_TempleShowType.Create ? GetRoleData().CalTotalGPCreateRemainTime(0) : GetUpgradeRemainSeconds();
        int Price = 0;
        if (Seconds <= 0 || !C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, Seconds, ref Price))
        {
            return;
        }
        Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1016));
        Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3307), Price, GameDataDB.StrID(903)));
        Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnFinishNowConfirmOK);
        Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, Price);
    }

    void OnFinishNowConfirmOK(tk2dUIItem uiItem)
    {
        // Time has passed while the box was open, so the price is taken again.
        int Seconds = m_ShowType == ENUM_TempleShowType.Create ? GetRoleData().CalTotalGPCreateRemainTime(0) : GetUpgradeRemainSeconds();
        int Price = 0;
        if (Seconds <= 0 || !C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, Seconds, ref Price) || !CheckItemMallPoint(Price))
        {
            return;
        }
        if (m_ShowType == ENUM_TempleShowType.Create)
        {
            // Creation sends position 0 and the whole queue's seconds, while the upgrade sends the
            // selected position.
            JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_GODPOWER_CREATE, 1, 0, Seconds, 0, 0);
        }
        else
        {
            JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_GODPOWER_UPGRADE, 1, m_NowPos, Seconds, 0, 0);
        }
    }

    // Too few item mall points offers the purchase screen, which closes this one when it ends.
    bool CheckItemMallPoint(int price)
    {
        if (GetRoleData().GetItemMallPoint() >= price)
        {
            return true;
        }
        // Registers this screen on the item mall's wait-close list before offering the purchase.
        Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(this);
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(144));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1419));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
        return false;
    }

    // Item 2104 fills every power at once for the soul points and the time it would take.
    void OnFillAllButtonClick(tk2dUIItem uiItem)
    {
        int Price = 0;
        // The fill price must be computable and affordable before the request is sent.
        if (!GetRoleData().CalPrice_GPFillInstantDone(ref Price) || !CheckItemMallPoint(Price))
        {
            return;
        }
        // Sends the full create-all time, the same value the pray-all box shows.
        JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_GODPOWER_FILL, 1, 0, GetRoleData().CalTotalGPCreateRemainTime(1), 0, 0);
    }

    void OnPrayAllButtonAsk(tk2dUIItem uiItem)
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1050));
        // The box shows the create-all cost, the soul point name and the total time, all read when
        // it opens.
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1051), GetGodPowerCreateAllCost(), WelriNia.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP), WelriNia.TimeSpanToString(GetGodPowerCreateAllTime())));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnPrayAllButtonClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    /// <summary>
    /// Prays every owned power up to its stack (the HUD, PVE and PVP screens confirm first). The
    /// cost is taken before the sender raises the waiting counts it is computed from.
    /// </summary>
    public void OnPrayAllButtonClick(tk2dUIItem uiItem)
    {
        // Count and cost are read again here, since the queue can change while the box is open.
        int Count = GetGodPowerCanCreatCount();
        int Cost = GetGodPowerCreateAllCost();
        if (Count <= 0 || !CheckSP(Cost))
        {
            return;
        }
        // The counts of all powers are added together, so a total above 20 is sent as 20.
        if (JsonSlot_Farm.GodPowerCreate(-1, Math.Min(Count, 20)))
        {
            Project2App.instance.roleSystem.AddSP(-Cost, false);
        }
    }
}
