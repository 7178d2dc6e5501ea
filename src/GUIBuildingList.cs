/*
 * Shows the player's own buildings in a scrollable menu that can be filtered by category tab and
 * sorted by a chosen attribute, and computes per-building figures such as attack DPS and
 * production output. Building data is gathered from the role data into m_CollectShowUnit, kept
 * current by UpdateBuildingData, and then RefreshSlotAll sorts it, filters it into m_TempShowUnit
 * and hands that list to the nested list controller for drawing. While the menu is open,
 * RefreshSlotAll repeats once per second, so time-based outputs stay current. Selection state
 * lives in the controller (m_NowClickID and m_NowClickBuildingGUID), and the Go and Info buttons
 * act on it. TopPriorityComparer reads the sort type and reverse flag from the singleton instance
 * on every comparison, so those settings must be in place before a refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Robot;

////& Menu attributes
[Prefab("Prefabs/HUD/Menu/BuildingListMenu")]

/////////////
//# Class # //
public class GUIBuildingList : Singleton<GUIBuildingList>
{
    public tk2dUIItem   m_CloseButton;
    /// <summary>
    /// Start sizes this collider to the full UI screen width and height, so it covers the whole
    /// screen behind the menu.
    /// </summary>
    public GameObject   m_InputMaskCollider;

    public tk2dUIItem   m_MoreSortButton;
    public tk2dUIItem   m_GoButton;
    public tk2dUIItem   m_InfoButton;

    public TextMesh     m_MoreSortText;
    public TextMesh     m_GoText;
    public TextMesh     m_InfoText;

    public tk2dUIToggleButtonGroup  m_TagToggleButtonGroup;

    /// <summary>
    /// Five left/right sprite pairs, indexed by the sort type cast to int;
    /// OnSortToggleButtonGroupChange hides all of them and then shows the pair for the HP, Attack,
    /// Defense, ProduceSpeed or Output sort.
    /// </summary>
    public tk2dSlicedSprite[]   m_StatusSprite_L = new tk2dSlicedSprite[5];
    public tk2dSlicedSprite[]   m_StatusSprite_R = new tk2dSlicedSprite[5];

    public GameObject   m_AttributeSortContent;
    public TextMesh     m_ReverseText;
    /// <summary>
    /// Six tab labels, filled by InitTag from consecutive string IDs; the count matches the six tag
    /// indices accepted in OnTagToggleButtonGroupChange.
    /// </summary>
    public TextMesh[]   m_TagTextMeshGroup = new TextMesh[6];
    /// <summary>
    /// Seven sort-option labels, filled by InitAttributeSort; the GUID sort type has no case there,
    /// so a label at that index keeps its authored text.
    /// </summary>
    public TextMesh[]   m_AttributeText    = new TextMesh[7];

    public tk2dUIToggleButtonGroup  m_ToggleButtonGroupSort;
    public tk2dUIToggleControl      m_ToggleControlAttributeReverse;
    
    /// <summary>
    /// The tag group sets m_Type, and GetBuildingDataByTypeFilter keeps only buildings whose unit
    /// type matches it.
    /// </summary>
    private S_BuildingTypeFilter    m_BuildingTypeFilter      = new S_BuildingTypeFilter();
    /// <summary>
    /// Public because TopPriorityComparer reads sortType and reverseSort through
    /// Singleton&lt;GUIBuildingList&gt;.instance during every comparison.
    /// </summary>
    public  S_BuildingAttributeSort m_BuildingAttributeSort   = new S_BuildingAttributeSort();

    // Data
    private List<S_BuildingData> m_CollectShowUnit = new List<S_BuildingData>();
    /// <summary>
    /// m_CollectShowUnit holds every valid building in sorted order; m_TempShowUnit holds the
    /// filtered subset and is the same list object the controller displays, so it is cleared and
    /// refilled in place on each refresh.
    /// </summary>
    private List<S_BuildingData> m_TempShowUnit = new List<S_BuildingData>();

    public BuilingListDynamicListController m_BuilingListDynamicListController;

    /// <summary>
    /// The list slots are created first, so later refreshes have slot objects to bind; the building
    /// data is collected before any refresh can read it.
    /// </summary>
    protected virtual void Awake()
    {
        m_BuilingListDynamicListController.CreateListGraphics();
        InitAttributeSort();
        CollectShowUnit();
        InitTag();
        // The tag handler is subscribed here rather than in Start, so tab changes work from the
        // moment the object wakes.
        m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;
    }

    // Use this for initialization
    void Start ()
    {
        InitPos();

        // The screen-sized collider depth is 1, which only needs to be nonzero for the box to be
        // hit.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        // All sort indicator sprites start hidden; the sort handler below shows the pair for the
        // active sort.
        for (int i = 0; i < 5; i++)
        {
            m_StatusSprite_L[i].gameObject.SetActive(false);
            m_StatusSprite_R[i].gameObject.SetActive(false);
        }

        m_MoreSortText.text    = GameDataDB.StrID(123) + "\n" + GameDataDB.StrID(124);
        m_GoText.text          = GameDataDB.StrID(1307);
        m_InfoText.text        = GameDataDB.StrID(104);

        m_CloseButton.OnClickUIItem                 += OnCloseButtonClick;
        m_MoreSortButton.OnClickUIItem              += OnMoreSortButtonClick;
        m_GoButton.OnClickUIItem                    += OnGoButtonClick;
        m_InfoButton.OnClickUIItem                  += OnInfoButtonClick;

        m_ToggleButtonGroupSort.OnChange             += OnSortToggleButtonGroupChange;
        // Assigning index 2 and then index 0 moves the selection through Defense and ends on index
        // 0, with the OnChange handler already subscribed to apply the sort type, sprites and
        // refresh.
        m_ToggleButtonGroupSort.SelectedIndex =2;
        m_ToggleButtonGroupSort.SelectedIndex = 0;
        m_ToggleControlAttributeReverse.IsOn        = false;
        // IsOn is set to false before subscribing, so that assignment never reaches
        // OnAttributeReverseToggleButtonToggle and m_ReverseText keeps its authored text until the
        // first real toggle.
        m_ToggleControlAttributeReverse.OnToggle    += OnAttributeReverseToggleButtonToggle;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Closes the sort popup on any left click that lands outside it. Each click casts a ray
        // from the GUI camera against the popup's box and the MoreSort button's box.
        if (m_AttributeSortContent.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                bool bNotCollider = true;

                // Check AttributeSort
                if (m_AttributeSortContent.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
                {
                    bNotCollider = false;
                }

                // Check MoreSortButton
                if (m_MoreSortButton.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
                {
                    bNotCollider = false;
                }

                // A click on the MoreSort button is excluded here, so the button's own toggle in
                // OnMoreSortButtonClick decides the popup state without being overridden.
                if (bNotCollider)
                {
                    m_AttributeSortContent.SetActive(false);
                }
            }
        }
    }

    void OnEnable()
    {
        // The scroll handler is added on enable and removed on disable as a pair, so repeated
        // activation never stacks duplicate subscriptions.
        m_BuilingListDynamicListController.m_ScrollableArea.OnScroll += m_BuilingListDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        m_BuilingListDynamicListController.m_ScrollableArea.OnScroll -= m_BuilingListDynamicListController.OnScroll;
    }

    /// <summary>
    /// Registers the menu with the translucent mask list, the map input-lock list and GUIRoot's
    /// open-UI list; Close undoes each registration.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);

        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        // Starts the once-per-second refresh almost immediately, so the list is filled on the
        // first frames after opening; Close cancels it by the same method name.
        InvokeRepeating("RefreshSlotAll", 0.0001f, 1f);

        Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);

        base.Open();
    }

    /// <summary>
    /// Re-enables the close button that CloseEX disabled, stops the repeating refresh and removes
    /// the menu from the three registries that Open added it to.
    /// </summary>
    public override void Close()
    {
        base.Close();

        m_CloseButton.enabled = true;

        CancelInvoke("RefreshSlotAll");

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);

        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }

    public override void CloseEX()
    {
        base.CloseEX();

        // Disables the close button after CloseEX so it cannot be clicked again; Close turns it
        // back on.
        m_CloseButton.enabled = false;
    }

    /// <summary>
    /// Runs over at most seven sort buttons, stopping early if the toggle group has fewer and
    /// skipping empty slots, and casts each index to ENUM_BuildingListAttributeSortType to pick its
    /// label string.
    /// </summary>
    void InitAttributeSort()
    {
        for (int i = 0; i < 7; i++)
        {
            if (i >= m_ToggleButtonGroupSort.ToggleBtns.Length)
            {
                break;
            }

            if (m_ToggleButtonGroupSort.ToggleBtns[i] == null)
            {
                continue;
            }

            tk2dUIToggleControl Btn_Control = m_ToggleButtonGroupSort.ToggleBtns[i].GetComponent<tk2dUIToggleControl>();

            switch ((ENUM_BuildingListAttributeSortType)i)
            {
            case ENUM_BuildingListAttributeSortType.HP:
                m_AttributeText[i].text = GameDataDB.StrID(112);
                break;
            case ENUM_BuildingListAttributeSortType.Attack:
                m_AttributeText[i].text = GameDataDB.StrID(113);
                break;
            case ENUM_BuildingListAttributeSortType.Defense:
                m_AttributeText[i].text = GameDataDB.StrID(114);
                break;
            case ENUM_BuildingListAttributeSortType.ProduceSpeed:
                m_AttributeText[i].text = GameDataDB.StrID(120);
                break;
            case ENUM_BuildingListAttributeSortType.Output:
                m_AttributeText[i].text = GameDataDB.StrID(121);
                break;
            case ENUM_BuildingListAttributeSortType.Level:
                m_AttributeText[i].text = GameDataDB.StrID(122);
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds m_CollectShowUnit from the role's buildingData dictionary, keeping only non-null
    /// entries whose tmpID exists in UnitDB; an empty dictionary leaves the list empty.
    /// </summary>
    public void CollectShowUnit()
    {
        m_CollectShowUnit.Clear();

        if (Project2App.instance.roleSystem.GetRoleData().buildingData.Count <= 0)
        {
            return;
        }

        foreach (KeyValuePair<int, S_BuildingData> info in Project2App.instance.roleSystem.GetRoleData().buildingData)
        {
            if ((info.Value != null) && (GameDataDB.UnitDB.GetData(info.Value.tmpID) != null))
            {
                m_CollectShowUnit.Add(info.Value);
            }
        }
    }

	void InitTag()
    {
        for (int i = 0; i < 6; i++)
        {
            m_TagTextMeshGroup[i].text = GameDataDB.StrID(1501 + i);
        }
    }

    /// <summary>
    /// Updates the cached list with a single building change, but only when roleDBID is the current
    /// player's. A building is matched by guid: it is removed when tmpID is -1 or bDestroy is set,
    /// replaced otherwise, and appended when no guid matches. Sorting and filtering wait for the
    /// next RefreshSlotAll.
    /// </summary>
    public void UpdateBuildingData(int roleDBID, S_BuildingData buildingData, bool bDestroy)
    {
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == roleDBID)
        {
            int key = m_CollectShowUnit.FindIndex(r => { return r.guid.Equals(buildingData.guid); });
            if (key != -1)
            {
                if ((buildingData.tmpID == -1) || (bDestroy))
                {
                    m_CollectShowUnit.RemoveAt(key);
                }
                else
                {
                    m_CollectShowUnit[key] = buildingData;
                }
            }
            else
            {
                m_CollectShowUnit.Add(buildingData);
            }
        }
    }

    /// <summary>
    /// Sorts the full list, filters it by the current tab, and then redraws the list controller and
    /// resyncs its selected GUID. It runs once per second while open and after every tab, sort or
    /// reverse change.
    /// </summary>
    public void RefreshSlotAll()
    {
        // Sorting happens before filtering because the filter copies entries in input order, so
        // the displayed subset keeps the comparer's order.
        WelriNia.InsertionSort<S_BuildingData>(m_CollectShowUnit, new TopPriorityComparer().Compare);
        GetBuildingDataByTypeFilter(m_CollectShowUnit, ref m_TempShowUnit, m_BuildingTypeFilter);

        // Assigning the same m_TempShowUnit instance each time keeps the controller's
        // m_DisplayData pointing at the list that the filter refills.
        m_BuilingListDynamicListController.m_DisplayData = m_TempShowUnit;
        m_BuilingListDynamicListController.UpdateListGraphics();
        m_BuilingListDynamicListController.RefreshAllListObject();
        // InitBuildingGUID runs last, after the display list is final, so a selection index left
        // past the end of a shrunken list falls back to 0 before the GUID is read.
        m_BuilingListDynamicListController.InitBuildingGUID();
    }

    /// <summary>
    /// Pulses the Go and Info buttons to 1.1 by 1.2 scale over 0.1 s; only the Go tween calls
    /// OnScaleComplete on this object, which then scales both buttons back to 1 over another 0.1 s.
    /// </summary>
    public void ScaleButton()
    {
        // Scale
        iTween.ScaleTo(m_GoButton.gameObject, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f,
            "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleComplete", "oncompletetarget", this.gameObject));

        iTween.ScaleTo(m_InfoButton.gameObject, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f,
            "easetype", iTween.EaseType.linear));
    }

    public void OnScaleComplete()
    {
        //Scale回去
        iTween.ScaleTo(m_GoButton.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.1f,
       "easetype", iTween.EaseType.linear));

        iTween.ScaleTo(m_InfoButton.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.1f,
            "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Returns 0 if the building, its unit template, its temp data (logged) or its normal skill is
    /// missing. Otherwise it computes DPS from the building's final attack in tempBuildingData, the
    /// skill's Effect_Power as a percentage and the skill's Touch_AttackDelay.
    /// </summary>
    public static int GetBuildingAttackDPSByGUID(int buildingGUID)
    {
        S_BuildingData buildData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildData);

        if (buildData == null)
        {
            return 0;
        }

        S_Unit_Tmp buildingUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID);
        if (buildingUnit == null)
        {
            return 0;
        }

        S_TempBuildingData tempBuildingData = null;
        Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(buildingGUID, out tempBuildingData);

        if (tempBuildingData == null)
        {
            Debug.Log(string.Format("S_TempBuildingData not Find!, GUID: {0}", buildingGUID));
            return 0;
        }

         int DPS = 0;

        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(buildingUnit.SkillID_N);
        if (skillTmp == null)
        {
            Debug.LogWarning("S_Skill_Tmp can't find! UnitTempleteID: " + buildingUnit.GUID + ", SkillID_N: " + buildingUnit.SkillID_N);
        }
        else
        {
            // Example: final attack 200, Effect_Power 150 and Touch_AttackDelay 500 give 200 × 1.5
            // × 1000 / 500 = 600.
            DPS = Mathf.RoundToInt((float)(tempBuildingData.buildAttr.final.attack * skillTmp.Effect_Power * 0.01f * 1000f / skillTmp.Touch_AttackDelay));
        }

        return DPS;
    }

    /// <summary>
    /// Uses the same formula as GetBuildingAttackDPSByGUID but takes attack from the template's
    /// base Attr.Attack, so it needs no placed building; it returns 0 for an unknown template or
    /// skill.
    /// </summary>
    public static int GetBuildingAttackDPSByTempleteID(int TempleteGUID)
    {
        S_Unit_Tmp buildingUnit = GameDataDB.UnitDB.GetData(TempleteGUID);
        if (buildingUnit == null)
        {
            Debug.Log(string.Format("S_Unit_Tmp not Find!, TmpID: {0}", TempleteGUID));
            return 0;
        }

        int DPS = 0;

        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(buildingUnit.SkillID_N);
        if (skillTmp == null)
        {
            Debug.LogWarning("S_Skill_Tmp can't find! UnitTempleteID: " + buildingUnit.GUID + ", SkillID_N: " + buildingUnit.SkillID_N);
        }
        else
        {
            // Example: template attack 80, Effect_Power 100 and Touch_AttackDelay 1000 give 80 × 1
            // × 1000 / 1000 = 80.
            DPS = Mathf.RoundToInt((float)(buildingUnit.Attr.Attack * skillTmp.Effect_Power * 0.01f * 1000f / skillTmp.Touch_AttackDelay));
        }

        return DPS;
    }

    /// <summary>
    /// Returns a per-mille factor that starts at 1000. The loop adds the gold value of each
    /// assigned citizen for Gold buildings, or the sp value for SP buildings; other unit types stay
    /// at 1000. It returns 0 when the building or template is missing.
    /// </summary>
    public static int GetCitizenBusinessPlus(int buildingGUID)
    {
        // 計算居民經營(加成或減成)

        S_BuildingData buildData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildData);

        if (buildData == null)
        {
            return 0;
        }

        //這裡算出來的數值是百分比，金幣/經驗 800~1200 == 80%~120%；
        //守衛/工程師 800~2000 == 80%~200%
        float businessPlus = 1000;

        // 經營
        S_Unit_Tmp buildingUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID);
        if (buildingUnit == null)
        {
            return 0;
        }

        // Reads exactly three citizen slots from business.citizenGUID; a slot whose GUID has no
        // entry in citizenData adds nothing.
        for (int i = 0; i < 3; ++i)
        {
            S_CitizenData citizenData = null;
            Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(buildData.business.citizenGUID[i], out citizenData);
            if (citizenData != null)
            {
                if (buildingUnit.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                {
                    businessPlus += citizenData.gold;
                }
                else if (buildingUnit.Type == ENUM_UnitType.ENUM_UnitType_SP)
                {
                    businessPlus += citizenData.sp;
                }
            }
        }

        // Example: a Gold building with citizens at -50, 100 and 0 gold returns 1050, which the
        // output methods scale by 0.001 to a 1.05 multiplier.
        return (int)businessPlus;
    }

    /// <summary>
    /// Returns a percentage, or 0 when the building, its temp data or the template is missing;
    /// callers multiply it by 0.01.
    /// </summary>
    public static float GetLocationBusinessPlus(int buildingGUID)
    {
        // 計算地域加成(加成或減成)

        S_BuildingData buildData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildData);

        if (buildData == null)
        {
            return 0f;
        }

        S_TempBuildingData tempBuildingData = null;
        Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(buildData.guid, out tempBuildingData);
        if (tempBuildingData == null)
        {
            return 0f;
        }

        // 經營
        S_Unit_Tmp buildingUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(1);
        if (buildingUnit == null)
        {
            return 0f;
        }

        // Adds 100 to the level-based bonus from CalLocationLvPlus, which takes the template Level
        // and the building's locationLv. A bonus of 20 gives 120, which becomes a 1.2 multiplier.
        return C_RoleDataEx.CalLocationLvPlus(buildingUnit.Level, tempBuildingData.locationLv) + 100f;
    }

    public static int GetProduceOutputValuePerHour(int buildingGUID)
    {
        return GetProduceOutputValuePerHour(buildingGUID, true, false);
    }

    /// <summary>
    /// Hourly value is 60 × ProductPrice, times the citizen and location multipliers when bPlus is
    /// set. bNextLv selects the next-level template for ProductPrice.
    /// </summary>
    public static int GetProduceOutputValuePerHour(int buildingGUID, bool bPlus, bool bNextLv)
    {
        S_BuildingData buildData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildData);

        if (buildData == null)
        {
            return 0;
        }

        S_Unit_Tmp buildingUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID, bNextLv);
        if (buildingUnit == null)
        {
            return 0;
        }

        // With bPlus false both multipliers are 1, so the result is the unmodified template value.
        float citizenBusinessPlus = bPlus ? GetCitizenBusinessPlus(buildingGUID) * 0.001f : 1f;
        float locationBusinessPlus = bPlus ? GetLocationBusinessPlus(buildingGUID) * 0.01f : 1f;
        // Example: ProductPrice 5 with multipliers 1.05 and 1.1 gives 60 × 5 × 1.155 = 346.5,
        // which floors to 346.
        return (Mathf.FloorToInt(60f * buildingUnit.ProductPrice * citizenBusinessPlus * locationBusinessPlus));
    }

    public static int GetProduceOutputValue(int buildingGUID)
    {
        return GetProduceOutputValue(buildingGUID, true, false);
    }

    /// <summary>
    /// Multiplies the units produced so far (GetProduceOutput) by ProductPrice and the optional
    /// multipliers. bNextLv changes only the ProductPrice template, because GetProduceOutput always
    /// reads the current template.
    /// </summary>
    public static int GetProduceOutputValue(int buildingGUID, bool bPlus, bool bNextLv)
    {
        S_BuildingData buildData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildData);

        if (buildData == null)
        {
            return 0;
        }

        S_Unit_Tmp buildingUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID, bNextLv);
        if (buildingUnit == null)
        {
            return 0;
        }

        float citizenBusinessPlus = bPlus ? GetCitizenBusinessPlus(buildingGUID) * 0.001f : 1f;
        float locationBusinessPlus = bPlus ? GetLocationBusinessPlus(buildingGUID) * 0.01f : 1f;
        // Example: 30 units produced, ProductPrice 4, multipliers 1.0 and 1.2 give 30 × 4 × 1.2 =
        // 144.
        return (Mathf.FloorToInt(GetProduceOutput(buildingGUID) * buildingUnit.ProductPrice * citizenBusinessPlus * locationBusinessPlus));
    }

    public static int GetProduceMaxOutputValue(int buildingGUID)
    {
        return GetProduceMaxOutputValue(buildingGUID, true, false);
    }

    /// <summary>
    /// Same as GetProduceOutputValue, but with the template's ProductMax in place of the elapsed
    /// count, giving the value of a full production cycle.
    /// </summary>
    public static int GetProduceMaxOutputValue(int buildingGUID, bool bPlus, bool bNextLv)
    {
        S_BuildingData buildData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildData);

        if (buildData == null)
        {
            return 0;
        }

        S_Unit_Tmp buildingUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID, bNextLv);
        if (buildingUnit == null)
        {
            return 0;
        }

        float citizenBusinessPlus = bPlus ? GetCitizenBusinessPlus(buildingGUID) * 0.001f : 1f;
        float locationBusinessPlus = bPlus ? GetLocationBusinessPlus(buildingGUID) * 0.01f : 1f;
        return (Mathf.FloorToInt(buildingUnit.ProductMax * buildingUnit.ProductPrice * citizenBusinessPlus * locationBusinessPlus));
    }

    /// <summary>
    /// Counts whole minutes since business.startTime, measured on the server-corrected UTC clock,
    /// and caps the count at ProductMax. It returns 0 when the building is missing, not in the
    /// Normal state, or has no template.
    /// </summary>
    public static int GetProduceOutput(int buildingGUID)
    {
        //計算單位類建築進行中的產出
        S_BuildingData buildData = null;

        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildData);

        if (buildData == null)
        {
            return 0;
        }

        if (buildData.state != ENUM_BuildingState.ENUM_BuildingState_Normal)
        {
            return 0;
        }

        S_Unit_Tmp buildingUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID);
        if (buildingUnit == null)
        {
            return 0;
        }

        // CorrectionTime is added to the local UTC time before subtracting, so elapsed time is
        // measured against the same clock as startTime.
        TimeSpan deltaTime = (DateTime.UtcNow + Project2App.instance.CorrectionTime) - buildData.business.startTime;

        // A start time still in the future gives a negative span, which returns 0 instead of a
        // negative count.
        if (deltaTime.TotalSeconds < 0)
        {
            return 0;
        }

        // Example: 90.5 minutes elapsed with ProductMax 60 floors to 90 and is capped to 60; 12.9
        // minutes gives 12.
        return Mathf.Min(Mathf.FloorToInt((float)deltaTime.TotalMinutes), buildingUnit.ProductMax);
    }

    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    private void OnMoreSortButtonClick(tk2dUIItem uiItem)
    {
        // Uses activeSelf, so the popup toggles on each press; Update skips this button when
        // deciding to hide the popup.
        m_AttributeSortContent.SetActive(!m_AttributeSortContent.activeSelf);
    }

    /// <summary>
    /// Returns the guid of the first building with this template in dictionary enumeration order,
    /// or -1 when none match.
    /// </summary>
    public static int GetBuildingGUIDByTemplateID(int TemplateID)
    {
        foreach (var build in Project2App.GetRoleSystem().GetRoleData().buildingData)
        {
            if (build.Value.tmpID == TemplateID)
            {
                return build.Value.guid;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same search as GetBuildingGUIDByTemplateID but over the defending side's role data from the
    /// combat manager.
    /// </summary>
    public static int GetDefenseSideBuildingGUIDByTemplateID(int TemplateID)
    {
        foreach (var build in Project2App.instance.combatManager.DefenseSideRoleData.buildingData)
        {
            if (build.Value.tmpID == TemplateID)
            {
                return build.Value.guid;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns true as soon as a building of the given unit type is found. A building whose
    /// template is missing makes it log and return false at once, even if a later building would
    /// match.
    /// </summary>
    public static bool GetIfHaveBuildingType(ENUM_UnitType type)
    {
        foreach (var building in Project2App.GetRoleSystem().GetRoleData().buildingData)
        {
            S_Unit_Tmp unit = GameDataDB.UnitDB.GetData(building.Value.tmpID);
            if (unit == null)
            {
                WelriNia.DebugErrorLogForUnityEditor("GetIfHaveBuildingType - 無法取得單位樣版");
                return false;
            }
            if (unit.Type == type)
            {
                return true;
            }
        }
        return false;
    }
    private void OnGoButtonClick(tk2dUIItem uiItem)
    {
        // Acts on the GUID stored by the list controller on slot click or refresh; it returns
        // silently if the map has no building with that GUID.
        int buildingGUID = m_BuilingListDynamicListController.m_NowClickBuildingGUID;

        Building buildingTarget = Project2App.instance.mapManager.FindBuilding(buildingGUID);

        if (buildingTarget == null)
        {
            return;
        }

        // The building's tile is selected before the camera moves to it and the menu starts
        // closing.
        buildingTarget.LocatedTile.OnSelect();

        Mit2DCamera.MoveToBuilding(buildingGUID);

        CloseEX();

    }

    /// <summary>
    /// Opens the info panel in Normal mode only if it is not already active, then points it at the
    /// currently selected building.
    /// </summary>
    private void OnInfoButtonClick(tk2dUIItem uiItem)
    {
        int buildingGUID = m_BuilingListDynamicListController.m_NowClickBuildingGUID;

        if (!Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Normal);
        }

        Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(buildingGUID);
    }

    /// <summary>
    /// Applies the chosen tab as the type filter, refreshes, resets the selection to the first row
    /// and shows that row's building in the info panel.
    /// </summary>
    private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        int nIndex = toggleButtonGroup.SelectedIndex;

        // Only indices 0 to 5 are accepted, matching the six tag labels; any other index,
        // including a negative one, leaves the filter unchanged.
        if (nIndex < 0 || nIndex >= 6)
        {
            return;
        }

        m_BuildingTypeFilter.m_Type = (ENUM_BuildingListBuildingSortType)toggleButtonGroup.SelectedIndex;
        RefreshSlotAll();

        // Selection is reset to index 0 after the refresh, so the highlight and info panel follow
        // the first entry of the newly filtered list.
        m_BuilingListDynamicListController.SetNowClickID(0);
        m_BuilingListDynamicListController.RefreshSelectContent();

        // Reads the slot at position m_NowClickID (0 after the reset); a slot with no bound data
        // leaves the info panel unchanged.
        S_BuildingData BuildingData = m_BuilingListDynamicListController.m_SlotList[m_BuilingListDynamicListController.m_NowClickID].m_BuildingData;

        if (BuildingData == null)
        {
            return;
        }

        Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(BuildingData.guid);
    }

    /// <summary>
    /// Turns one entry of the filter's type flag array on or off and refreshes.
    /// </summary>
    private void OnTypeFilterToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
        // The index is the numeric suffix of the GameObject's name after "CheckboxControlFilter",
        // so "CheckboxControlFilter3" gives 3; Convert.ToInt32 throws if the suffix is not a
        // number.
        int index = Convert.ToInt32(toggledUIToggleButton.gameObject.name.Substring("CheckboxControlFilter".Length));

        if (index < 0 || index >= 6)
        {
            return;
        }

        if (toggledUIToggleButton.IsOn == true)
        {
            m_BuildingTypeFilter.type[index] = true;
        }
        else
        {
            m_BuildingTypeFilter.type[index] = false;
        }

        RefreshSlotAll();
    }

    /// <summary>
    /// Stores the chosen sort type for TopPriorityComparer, moves the indicator sprites to that
    /// option, and refreshes so the list re-sorts.
    /// </summary>
    void OnSortToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        int nIndex = toggleButtonGroup.SelectedIndex;

        // Indices 0 to 6 cover the seven sort options labelled in InitAttributeSort.
        if (nIndex < 0 || nIndex >= 7)
        {
            return;
        }

        m_BuildingAttributeSort.sortType = (ENUM_BuildingListAttributeSortType)toggleButtonGroup.SelectedIndex;

        for (int i = 0; i < 5; ++i)
        {
            m_StatusSprite_L[i].gameObject.SetActive(false);
            m_StatusSprite_R[i].gameObject.SetActive(false);
        }

        // Only HP, Attack, Defense, ProduceSpeed and Output show an indicator pair; Level and GUID
        // leave all sprites hidden.
        switch (m_BuildingAttributeSort.sortType)
        {
        case ENUM_BuildingListAttributeSortType.HP:
            m_StatusSprite_L[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            m_StatusSprite_R[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            break;
        case ENUM_BuildingListAttributeSortType.Attack:
            m_StatusSprite_L[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            m_StatusSprite_R[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            break;
        case ENUM_BuildingListAttributeSortType.Defense:
            m_StatusSprite_L[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            m_StatusSprite_R[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            break;
        case ENUM_BuildingListAttributeSortType.ProduceSpeed:
            m_StatusSprite_L[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            m_StatusSprite_R[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            break;
        case ENUM_BuildingListAttributeSortType.Output:
            m_StatusSprite_L[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            m_StatusSprite_R[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
            break;
        }

        RefreshSlotAll();
    }

    /// <summary>
    /// Sets the reverse flag read by TopPriorityComparer, shows the matching label and re-sorts.
    /// </summary>
    private void OnAttributeReverseToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
        if (toggledUIToggleButton.IsOn == true)
        {
            m_BuildingAttributeSort.reverseSort = true;
            m_ReverseText.text = GameDataDB.StrID(118);
        }
        else
        {
            m_BuildingAttributeSort.reverseSort = false;
            m_ReverseText.text = GameDataDB.StrID(117);
        }

        RefreshSlotAll();
    }

    //建築物依照類型篩選
    public void GetBuildingDataByTypeFilter(List<S_BuildingData> InData, ref List<S_BuildingData> OutData, S_BuildingTypeFilter TypeFilter)
    {
        // OutData is cleared first, and because it is the controller's display list, the visible
        // data is rebuilt on each call. Buildings without a unit template are skipped.
        OutData.Clear();

        foreach (var info in InData)
        {
            S_Unit_Tmp building = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(info.guid);

            if (building == null) continue;

            if (CheckBuildNewType(TypeFilter.m_Type,building.Type))
            {
                OutData.Add(info);
            }
        }
    }

    /// <summary>
    /// Maps a list tab to unit types: Gold and Soul match a single type, Defense and Function defer
    /// to C_RoleDataEx checks, and Decoration matches the Deco type.
    /// </summary>
    public static bool CheckBuildNewType(ENUM_BuildingListBuildingSortType BuildNewType, ENUM_UnitType UnitType)
    {
        // Check Gold
        if (BuildNewType == ENUM_BuildingListBuildingSortType.Gold)
        {
            if (UnitType == ENUM_UnitType.ENUM_UnitType_Gold)
            {
                return true;
            }
        }
        // Check Soul
        else if (BuildNewType == ENUM_BuildingListBuildingSortType.Soul)
        {
            if (UnitType == ENUM_UnitType.ENUM_UnitType_SP)
            {
                return true;
            }
        }
        // Check Defense
        else if (BuildNewType == ENUM_BuildingListBuildingSortType.Defense)
        {
            if (C_RoleDataEx.IsDefBuildingUnit(UnitType))
            {
                return true;
            }
        }
        // Check Function
        else if (BuildNewType == ENUM_BuildingListBuildingSortType.Function)
        {
            if (C_RoleDataEx.IsFunctionBuildingUnit(UnitType))
            {
                return true;
            }
        }
        // Check Decoration
        else if (BuildNewType == ENUM_BuildingListBuildingSortType.Decoration)
        {
                return UnitType == ENUM_UnitType.ENUM_UnitType_Deco;
        }

        // Any tab value not handled above, or a type that fails its tab's check, returns false and
        // keeps the building out of the list.
        return false;
    }

    /////////////////
    //# ListClass # //
    [Serializable]
    public class BuilingListDynamicListController : DynamicListController
    {
        /// <summary>
        /// m_NowClickID is a row index into m_DisplayData; m_NowClickBuildingGUID is the building
        /// guid for that row, which the Go and Info buttons read. It is -1 until a row is resolved.
        /// </summary>
        public int m_NowClickID { get; private set; }
        public int m_NowClickBuildingGUID { get; private set; }

        /// <summary>
        /// Negative indices are ignored and the previous selection is kept; an index past the end
        /// is corrected later by InitBuildingGUID or RefreshSelectContent.
        /// </summary>
        public void SetNowClickID(int ClickID)
        {
            if (ClickID < 0)
            {
                return;
            }

            m_NowClickID = ClickID;
        }

        /// <summary>
        /// One entry per recycled list row, created in CreateListGraphics; rows are matched to
        /// slots by their root transform.
        /// </summary>
        public List<cUI_BuildingListSlot>   m_SlotList     = new List<cUI_BuildingListSlot>();
        /// <summary>
        /// Points at GUIBuildingList's filtered list after each RefreshSlotAll; the initial empty
        /// list only serves until then.
        /// </summary>
        public List<S_BuildingData>         m_DisplayData  = new List<S_BuildingData>();

        public BuilingListDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickBuildingGUID = -1;
        }

        /// <summary>
        /// Resyncs the selected GUID with the selected row. An index at or past the end of a
        /// shrunken list falls back to row 0, and an empty list leaves both values as they were.
        /// </summary>
        public void InitBuildingGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            S_BuildingData pBuildingData = m_DisplayData[m_NowClickID];
            if (pBuildingData == null)
            {
                return;
            }

            m_NowClickBuildingGUID = pBuildingData.guid;
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// Wraps each unused content item from the base class in a slot and hooks its base button
        /// to OnSlotButtonClick; this must run before any data is displayed.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int i = 0;
            foreach (Transform child in m_UnusedContentItems)
            {
                cUI_BuildingListSlot pSlot = new cUI_BuildingListSlot();
                pSlot.Init(child.gameObject);
                pSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
                m_SlotList.Add(pSlot);
                i++;
            }
        }

        /// <summary>
        /// Called when a recycled row is shown for display index itemId; it finds the slot whose
        /// base transform is contentRoot, binds that data and highlights it only if it is the
        /// selected row.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int index = m_SlotList.FindIndex(r => { return r.m_Base.transform.Equals(contentRoot); });

            if (index < 0)
            {
                return;
            }

            m_SlotList[index].SetData(m_DisplayData[itemId]);
            m_SlotList[index].m_SelectContent.SetActive(false);
            // The highlight is cleared first and then set only for the selected row, so a recycled
            // row never keeps an old highlight.
            if (m_NowClickID != -1 && itemId == m_NowClickID)
            {
                m_SlotList[index].m_SelectContent.SetActive(true);
            }
        }

        /// <summary>
        /// Empties the slot bound to a row that the base controller is clearing; rows without a
        /// matching slot are ignored.
        /// </summary>
        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int index = m_SlotList.FindIndex(r => { return r.m_Base.transform.Equals(contentRoot); });
            if (index < 0)
            {
                return;
            }

            m_SlotList[index].SetEmpty();
        }

        /// <summary>
        /// Highlights the slot showing the selected building, looked up by guid rather than by row.
        /// If that building's slot is not among the current slots, all highlights stay as they
        /// were.
        /// </summary>
        public void RefreshSelectContent()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return ;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            S_BuildingData pBuildingData = m_DisplayData[m_NowClickID];
            if (pBuildingData == null)
            {
                return;
            }

            // Matching on m_GUID finds the building even when the recycled slot order differs from
            // the display order.
            int Index  = m_SlotList.FindIndex(r => { return r.m_GUID.Equals(pBuildingData.guid); });
            
            if (Index < 0 || Index >= m_SlotList.Count)
            {
                return;
            }

            foreach (cUI_BuildingListSlot SlotStatus in m_SlotList)
            {
                SlotStatus.m_SelectContent.SetActive(false);
            }

            m_SlotList[Index].m_SelectContent.SetActive(true);
        }

        /// <summary>
        /// Converts a click on a recycled row back into a display index, then updates the
        /// selection, highlight, info panel and button pulse.
        /// </summary>
        private void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int i = 0, id = -1;
            foreach (Transform child in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(child))
                {
                    id = i;
                    break;
                }
                ++i;
            }

            // The row's position among the cached items is offset by m_FirstCachedItem; for
            // example, the third cached row (id 2) with first cached item 10 is display index 12.
            m_NowClickID = m_FirstCachedItem + id;

            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }

            S_BuildingData pBuildingData = m_DisplayData[m_NowClickID];
            if (pBuildingData == null)
            {
                return;
            }

            m_NowClickBuildingGUID = pBuildingData.guid;

            RefreshSelectContent();

            Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(pBuildingData.guid);

            // Pulses the Go and Info buttons through the outer singleton to signal that they now
            // target this building.
            Singleton<GUIBuildingList>.instance.ScaleButton();
        }
    }

    /// <summary>
    /// Orders buildings by the selected attribute, largest first, with ties broken by template
    /// Order, smallest first. The reverse flag then flips the final result.
    /// </summary>
    public class TopPriorityComparer : IComparer<S_BuildingData>
    {
        public int Compare(S_BuildingData x, S_BuildingData y)
        {
            int iReturnCompare = 0;

            double val1 = 0;
            double val2 = 0;

            double order1 = 0;
            double order2 = 0;

            // If either building is null, both values and orders stay 0, so the comparison returns
            // 0.
            if (x != null && x != null && y != null && y != null)
            {
                // A building without temp data or without a unit template or attribute table
                // compares equal to the other building.
                if (!Project2App.instance.roleSystem.GetRoleData().tempBuildingData.ContainsKey(x.guid) ||
                    !Project2App.instance.roleSystem.GetRoleData().tempBuildingData.ContainsKey(y.guid))
                {
                    return 0;
                }

                S_Unit_Tmp xUT = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(x.guid);
                S_Unit_Tmp yUT = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(y.guid);

                if (xUT == null || yUT == null)
                {
                    return 0;
                }

                S_BuildAttr_Table xTable = xUT.Attr;
                S_BuildAttr_Table yTable = yUT.Attr;

                if (xTable == null || yTable == null)
                {
                    return 0;
                }

                order1 = xUT.Order;
                order2 = yUT.Order;

                switch (Singleton<GUIBuildingList>.instance.m_BuildingAttributeSort.sortType)
                {
                case ENUM_BuildingListAttributeSortType.HP:
                    val1 = xTable.MaxHP;
                    val2 = yTable.MaxHP;
                    break;
                case ENUM_BuildingListAttributeSortType.Defense:
                    val1 = xTable.Defense;
                    val2 = yTable.Defense;
                    break;
                case ENUM_BuildingListAttributeSortType.Attack:
                    // Attack compares DPS only when both buildings are towers. A tower always
                    // comes before a non-tower, and two non-towers compare equal; these direct
                    // returns skip both the Order tie-break and the reverse flag.
                    if (xUT.Type == ENUM_UnitType.ENUM_UnitType_Tower && yUT.Type == ENUM_UnitType.ENUM_UnitType_Tower)
                    {
                        val1 = GUIBuildingList.GetBuildingAttackDPSByGUID(x.guid);
                        val2 = GUIBuildingList.GetBuildingAttackDPSByGUID(y.guid);
                    }
                    else if (xUT.Type == ENUM_UnitType.ENUM_UnitType_Tower && yUT.Type != ENUM_UnitType.ENUM_UnitType_Tower)
                    {
                        return -1;
                    }
                    else if (xUT.Type != ENUM_UnitType.ENUM_UnitType_Tower && yUT.Type == ENUM_UnitType.ENUM_UnitType_Tower)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                    break;
                case ENUM_BuildingListAttributeSortType.ProduceSpeed:
                    val1 = 0;
                    val2 = 0;
                    break;
                case ENUM_BuildingListAttributeSortType.Output:
                    val1 = xUT.ProductPrice * xUT.ProductMax;
                    val2 = yUT.ProductPrice * yUT.ProductMax;
                    break;
                case ENUM_BuildingListAttributeSortType.Level:
                    val1 = xUT.Level;
                    val2 = yUT.Level;
                    break;
                case ENUM_BuildingListAttributeSortType.GUID:
                    val1 = x.guid;
                    val2 = y.guid;
                    break;
                }
            }

            // The higher value returns -1, so it sorts first. Example: MaxHP 500 against 300
            // returns -1 and puts x ahead.
            if (val1 > val2)
            {
                iReturnCompare = -1;
            }
            else if (val1 < val2)
            {
                iReturnCompare = 1;
            }
            else
            {
                iReturnCompare = 0;
            }

            // The Order comparison is computed largest-first and then negated, so equal values
            // fall back to ascending Order. Example: Order 2 against 5 gives 1, negated to -1,
            // which puts x first.
            if (iReturnCompare == 0)
            {
                if (order1 > order2)
                {
                    iReturnCompare = -1;
                }
                else if (order1 < order2)
                {
                    iReturnCompare = 1;
                }
                else
                {
                    iReturnCompare = 0;
                }

                iReturnCompare = -iReturnCompare;
            }

            // The reverse flag negates the whole result, flipping both the attribute order and the
            // Order tie-break.
            if (Singleton<GUIBuildingList>.instance.m_BuildingAttributeSort.reverseSort == true)
            {
                iReturnCompare = -iReturnCompare;
            }

            return iReturnCompare;
        }
    }
}
