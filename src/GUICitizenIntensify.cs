/*
 * Previews and runs citizen enhancement in a Unity singleton menu. It reads the chosen citizen's
 * saved record and computed attributes from the role system, adds the experience of the offerings
 * selected in GUICitizenList_Min, and shows the projected level, the HP, attack-per-second and
 * defense gains, the gold cost and an experience bar. SetCitizneGUID picks the citizen. Open then
 * shows the companion list and calls RefreshCitizenData. GetCitizenIntensifyLv sets the two
 * level-cap flags as a side effect, and the bar layout, the button handlers and the success
 * handler read those flags later. A button press can pass a cap confirmation, then a payment
 * confirmation, then ProcessIntensify, which sends the request; IntensifySuccssProcess holds the
 * follow-up steps for a successful result.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;
using Robot;

[Prefab("Prefabs/HUD/Menu/CitizenIntensifyMenu")]
public class GUICitizenIntensify : Singleton<GUICitizenIntensify>
{
    public tk2dUIItem m_CloseButton = null;
    public GameObject m_InputMaskCollider = null;
    public tk2dSlicedSprite m_BG_Left = null;
    public tk2dSlicedSprite m_BG_Right = null;
    public tk2dSlicedSprite m_Title1Sprite = null;
    public GameObject m_CitizenList_MinMenu_RefPos = null;

    public TextMesh m_TitleText = null;
    public tk2dCameraAnchor m_CameraAnchorUpperCenter = null;

    public tk2dSprite m_LockSprite = null;
    public TextMesh m_NameText = null;
    public tk2dCameraAnchor m_CameraAnchorUpperLeft = null;
    public tk2dCameraAnchor m_CameraAnchorUpperRight = null;
    public GameObject m_PropertyContent = null;
    /// <summary>
    /// Cached from m_PropertyContent in Awake and used by every currency update method here, so it
    /// is null until Awake has run.
    /// </summary>
    private GUIPropertyContent m_PropContScript = null;
    /// <summary>
    /// Tip panel that Update hides when a left click lands on the input mask while the tip is
    /// showing.
    /// </summary>
    public GUITipSprite m_tipScript = null;

    public tk2dCameraAnchor m_CameraAnchorMiddleLeft = null;
    public TextMesh m_TypeTitleText = null;
    public tk2dSprite m_ArrowSprite = null;
    public TextMesh m_TypeNameText = null;
    public TextMesh m_LvText = null;
    public TextMesh m_LvFinalText = null;
    public TextMesh m_ExpText = null;
    public TextMesh m_ExpFinalText = null;
    public TextMesh m_HPText = null;
    public TextMesh m_HPFinalText = null;
    public TextMesh m_AttackText = null;
    public TextMesh m_AttackFinalText = null;
    public TextMesh m_DefenseText = null;
    public TextMesh m_DefenseFinalText = null;
    /// <summary>
    /// Quality badges, set in RefreshCitizenData from the citizen's quility_MaxHP, quility_Attack
    /// and quility_Defense values.
    /// </summary>
    public tk2dSprite m_HPQuilitySprite = null;
    public tk2dSprite m_AttackQuilitySprite = null;
    public tk2dSprite m_DefenseQuilitySprite = null;

    public tk2dCameraAnchor m_CameraAnchorMiddleRight = null;
    public tk2dUIItem m_IntensifyButton = null;
    public TextMesh m_IntensifyText = null;
    public TextMeshPro m_CostText = null;
    /// <summary>
    /// Overlay that gives the intensify button its disabled look; each place that enables or
    /// disables the button also toggles this overlay and the label colour.
    /// </summary>
    public tk2dSlicedSprite m_IntensifyButton_DisableSprite = null;

    /// <summary>
    /// Hidden while its texture loads and shown again by the SetTexture callback.
    /// </summary>
    public tk2dSpriteFromTexture m_CitizenIcon = null;
    public tk2dSprite m_StarIcon = null;
    public TextMeshPro m_LVText = null;
    public TextMesh m_LVMaxText = null;
    public TextMesh m_NeedExpText = null;
    public tk2dUIProgressBar m_ExpProgressBar = null;
    public GameObject m_UpgradeEffect = null;
    public GameObject m_LvUpEffect = null;
    /// <summary>
    /// Shown or hidden by GetCitizenIntensifyLv, depending on whether the projected level reaches a
    /// cap.
    /// </summary>
    public TextMesh m_LvLimitationText = null;

    /// <summary>
    /// Key of the citizen being enhanced in both citizenData and tempCitizenData; SetCitizneGUID
    /// changes it only when both records exist.
    /// </summary>
    [HideInInspector]
    public int m_CitizneGUID = 0;
    /// <summary>
    /// Pre-enhancement snapshot, filled field by field by SetCitizneGUID into objects this menu
    /// owns rather than keeping a reference to the role-system records.
    /// </summary>
    private S_CitizenData m_OldCitizenData = new S_CitizenData();
    private S_TempCitizenData m_OldTempCitizenData = new S_TempCitizenData();
    /// <summary>
    /// Projected level from the last RefreshCitizenData; ProcessIntensify compares it with the
    /// shown current level to decide m_ifLevelUp.
    /// </summary>
    private int m_FinalLv = 0;
    /// <summary>
    /// When true, IntensifySuccssProcess schedules PlayLvUpEffect.
    /// </summary>
    private bool m_ifLevelUp = false;

    /// <summary>
    /// Set by GetCitizenIntensifyLv: the capped branch sets one of the two flags to true, and the
    /// uncapped branch clears both. The exp bar, OnIntensifyButtonClick and IntensifySuccssProcess
    /// read them.
    /// </summary>
    private bool m_ReachLvLimitation = false;
    private bool m_ReachStarLvLimitation = false;

    /// <summary>
    /// Menus that Close opens once and then removes; OnCloseButtonClick queues the full citizen
    /// list here.
    /// </summary>
    [HideInInspector]
    public List<cSingleton> m_WaitOpenUIList = new List<cSingleton>();

    /// <summary>
    /// Creates the nested attribute objects up front, because SaveTempCitizenDataByValue writes
    /// straight into citizenAttr.final and would throw on a null chain.
    /// </summary>
    GUICitizenIntensify()
    {
        m_OldTempCitizenData.citizenAttr = new S_CharAttr();
        m_OldTempCitizenData.citizenAttr.table = new S_CharAttr_Table();
        m_OldTempCitizenData.citizenAttr.final = new S_CharAttr_Final();
    }

    /// <summary>
    /// Caches the property bar script, fills the localized titles, then places the arrow and type
    /// name from the measured width of the type title.
    /// </summary>
    protected virtual void Awake()
    {
        m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
        m_TitleText.text = GameDataDB.StrID(3601);
        m_TypeTitleText.text = string.Format("│ {0}", GameDataDB.StrID(119));
        m_IntensifyText.text = GameDataDB.StrID(3604);

        // Arrow x = title x + rendered title width + 10, and type name x = arrow x + 10; for
        // example, a title at 0 that is 60 wide puts the arrow at 70 and the type name at 80.
        Bounds Tmp = m_TypeTitleText.GetComponent<Renderer>().bounds;
        Vector3 Pos = m_ArrowSprite.transform.localPosition;
        Pos.x = m_TypeTitleText.transform.localPosition.x + Tmp.size.x + 10.0f;
        m_ArrowSprite.transform.localPosition = Pos;

        Pos = m_TypeNameText.transform.localPosition;
        Pos.x = m_ArrowSprite.transform.localPosition.x + 10.0f;
        m_TypeNameText.transform.localPosition = Pos;
    }

    /// <summary>
    /// Wires both buttons, gives the intensify button its disabled look, ties all five anchors to
    /// the GUI screen camera, and sizes the mask and backgrounds to the screen.
    /// </summary>
    private void Start()
    {
        InitPos();

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_IntensifyButton.OnClickUIItem += OnIntensifyButtonClick;

        m_IntensifyButton_DisableSprite.gameObject.SetActive(true);
        m_IntensifyText.color = Color.white;

        Camera GUICamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = GUICamera;
        m_CameraAnchorUpperRight.AnchorCamera = GUICamera;
        m_CameraAnchorUpperCenter.AnchorCamera = GUICamera;
        m_CameraAnchorMiddleLeft.AnchorCamera = GUICamera;
        m_CameraAnchorMiddleRight.AnchorCamera = GUICamera;
        
        // The mask collider covers the full UI screen, so the raycast in Update hits on a click
        // anywhere within the screen.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        // Each background takes half the screen width at full height; for example, a 1280-wide UI
        // gives each 640.
        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());
        // The title strip spans 80% of the screen width and keeps its own height.
        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);

        m_LVMaxText.text = GameDataDB.StrID(174);
    }

    /// <summary>
    /// Hides the tip on the frame the left mouse button goes down, but only when the tip is showing
    /// and the click ray hits the mask collider.
    /// </summary>
    private void Update()
    {
        if (m_tipScript.GetShow() && Input.GetKeyDown(KeyCode.Mouse0))
        {
            Ray TmpRay = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
            RaycastHit Hit;
            if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(TmpRay, out Hit, Mathf.Infinity))
            {
                m_tipScript.SetHide();
            }
        }
    }

    /// <summary>
    /// Registers with the translucent-mask and input-lock lists, which Close undoes. The companion
    /// list is opened before the refresh, which reads the selected offering experience and level
    /// from it.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        
        UpdatePropertyValue();
        Singleton<GUICitizenList_Min>.instance.Open();
        RefreshCitizenData();

        base.Open();

        // Set after base.Open, so this root object ends up on the Ignore Raycast layer whatever
        // that call set.
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    /// <summary>
    /// Re-enables the close button that CloseEX turns off. It opens each queued menu once and
    /// empties the queue, so a menu added once reopens only on the next Close.
    /// </summary>
    public override void Close()
    {
        base.Close();

        m_CloseButton.enabled = true;

        if (m_WaitOpenUIList.Count > 0)
        {
            foreach (cSingleton Temp in m_WaitOpenUIList)
            {
                Temp.Open();
            }
            m_WaitOpenUIList.Clear();
        }

        Singleton<GUICitizenList_Min>.instance.Close();

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
    }

    /// <summary>
    /// Disables the close button; Close turns it back on.
    /// </summary>
    public override void CloseEX()
    {
        base.CloseEX();
        m_CloseButton.enabled = false;
    }

    /// <summary>
    /// Sets gold, soul points and mall points from the player role without animation, unlike
    /// UpdateGoldNumber and UpdateStarDebrisPointNumber.
    /// </summary>
    void UpdatePropertyValue()
    {
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
    }

    public void UpdateGoldNumber(int Value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
    }

    public void UpdateItemMallPointNumber(int Value)
    {
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Value);
    }

    public void UpdateStarDebrisPointNumber(int Value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, Value);
    }

    /// <summary>
    /// A negative key, or a key missing from either dictionary, returns early and leaves both
    /// m_CitizneGUID and the snapshots unchanged.
    /// </summary>
    public void SetCitizneGUID(int citizenGUID)
    {
        if (citizenGUID < 0){return;}

        S_CitizenData TempData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out TempData);
        if (TempData == null){return;}

        S_TempCitizenData TempTempData = null;
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(citizenGUID, out TempTempData);
        if (TempTempData == null){return;}

        m_CitizneGUID = citizenGUID;

        SaveCitizenDataByValue(m_OldCitizenData, TempData);
        SaveTempCitizenDataByValue(m_OldTempCitizenData, TempTempData);
    }

    //儲存強化前的數值
    public void SaveCitizenDataByValue(S_CitizenData saveData, S_CitizenData TempData)
    {
        saveData.guid = TempData.guid;
        saveData.tmpID = TempData.tmpID;
        saveData.normalLV = TempData.normalLV;
        saveData.exp = TempData.exp;
        saveData.bunkerGUID = TempData.bunkerGUID;
        saveData.bizGUID = TempData.bizGUID;
        saveData.maxHP = TempData.maxHP;
        saveData.attack = TempData.attack;
        saveData.defense = TempData.defense;
        saveData.gold = TempData.gold;
        saveData.sp = TempData.sp;
    }

    public void SaveTempCitizenDataByValue(S_TempCitizenData saveData, S_TempCitizenData TempData)
    {
        saveData.hp = TempData.hp;
        saveData.citizenAttr.final.maxHP = TempData.citizenAttr.final.maxHP;
        saveData.citizenAttr.final.attack = TempData.citizenAttr.final.attack;
        saveData.citizenAttr.final.defense = TempData.citizenAttr.final.defense;
        saveData.citizenAttr.final.physicalAtk_Per = TempData.citizenAttr.final.physicalAtk_Per;
        saveData.citizenAttr.final.magicAtk_Per = TempData.citizenAttr.final.magicAtk_Per;
        saveData.citizenAttr.final.groundAtk_Per = TempData.citizenAttr.final.groundAtk_Per;
        saveData.citizenAttr.final.airAtk_Per = TempData.citizenAttr.final.airAtk_Per;
        saveData.citizenAttr.final.physicalDef_Per = TempData.citizenAttr.final.physicalDef_Per;
        saveData.citizenAttr.final.magicDef_Per = TempData.citizenAttr.final.magicDef_Per;
        saveData.citizenAttr.final.groundDef_Per = TempData.citizenAttr.final.groundDef_Per;
        saveData.citizenAttr.final.airDef_Per = TempData.citizenAttr.final.airDef_Per;
        saveData.citizenAttr.final.attackSpeed = TempData.citizenAttr.final.attackSpeed;
        saveData.citizenAttr.final.moveSpeed = TempData.citizenAttr.final.moveSpeed;
        saveData.citizenAttr.final.sightRange = TempData.citizenAttr.final.sightRange;
        saveData.citizenAttr.final.attackRange = TempData.citizenAttr.final.attackRange;
        saveData.citizenAttr.final.gold = TempData.citizenAttr.final.gold;
        saveData.citizenAttr.final.sp = TempData.citizenAttr.final.sp;
    }

    //以強化經驗來計算目前的強化等級
    public int GetCitizenIntensifyLv(int citizenGUID, int AddExp)
    {
        S_CitizenData RoleCitizenDataSingle = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out RoleCitizenDataSingle);
        if (RoleCitizenDataSingle == null)
        {
            return 0;
        }

        int Result = RoleCitizenDataSingle.normalLV;

        S_Citizen_Tmp TempData_Temp = GameDataDB.CitizenDB.GetData(RoleCitizenDataSingle.tmpID);
        if (TempData_Temp == null)
        {
            return Result;
        }

        // If the current-level row, the template or the max-level row is missing, the method
        // returns the current level early without touching the label or the flags.
        S_Intensify_Tmp UpgradeData_Start = GameDataDB.IntensifyDB.GetData(TempData_Temp.StarLV * 100 + RoleCitizenDataSingle.normalLV);
        if (UpgradeData_Start == null)
        {
            return Result;
        }

        int MaxLv = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(RoleCitizenDataSingle.tmpID);
        S_Intensify_Tmp UpgradeData_End = GameDataDB.IntensifyDB.GetData(TempData_Temp.StarLV * 100 + MaxLv);
        if (UpgradeData_End == null)
        {
            return Result;
        }

        // MaxLvExp is compared against total experience, the saved amount plus the added amount.
        // Example for 3 stars at level 2 with exp 80 plus 200 = 280, where 302 needs 100, 303
        // needs 250 and 304 needs 450: row 302 gives 2 and passes, row 303 gives 3 and passes, row
        // 304 gives 4 and 280 < 450 stops the loop, so the result is 4.
        int FinalExp = RoleCitizenDataSingle.exp + AddExp;
        S_Intensify_Tmp TempData = null;
        int TotalSize = GameDataDB.IntensifyDB.GetDataSize();
        // Rewinds the table iterator before reading. The early break on a GUID above the end row
        // relies on the rows coming in ascending GUID order.
        GameDataDB.IntensifyDB.ResetByOrder();
        for (int i = 0; i < TotalSize; i++)
        {
            TempData = GameDataDB.IntensifyDB.GetDataByOrder();

            if (TempData.GUID >= UpgradeData_Start.GUID)
            {
                if (TempData.GUID > UpgradeData_End.GUID)
                {
                    break;
                }

                Result = TempData.GUID % 100;

                if (FinalExp < TempData.MaxLvExp)
                {
                    break;
                }
            }
        }

        // Example with MaxLv 30 and limitation 20: a result of 25 is at or above 20, and TempMin
        // is 20 rather than MaxLv, so the result becomes 20 and m_ReachLvLimitation is set. When
        // both caps are equal, the star branch is taken.
        int LvLimitation = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();
        int TempMin = Mathf.Min(MaxLv, LvLimitation);
        if (Result >= MaxLv || Result >= LvLimitation)
        {
            m_LvLimitationText.gameObject.SetActive(true);

            if (TempMin == MaxLv)
            {
                Result = MaxLv;
                m_LvLimitationText.text = GameDataDB.StrID(3618);
                m_ReachStarLvLimitation = true;
            }
            else
            {
                Result = LvLimitation;
                m_LvLimitationText.text = GameDataDB.StrID(3615);
                m_ReachLvLimitation = true;
            }
        }
        else
        {
            m_LvLimitationText.gameObject.SetActive(false);
            m_ReachStarLvLimitation = m_ReachLvLimitation = false;
        }

        return Result;
    }

    //以強化經驗來計算目前的強化屬性加成
    public int GetCitizenIntensifyValueByType(int citizenGUID, int Type)
    {
        S_CitizenData RoleCitizenDataSingle = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out RoleCitizenDataSingle);
        if (RoleCitizenDataSingle == null)
        {
            return 0;
        }

        S_Citizen_Tmp TempData_Temp = GameDataDB.CitizenDB.GetData(RoleCitizenDataSingle.tmpID);
        if (TempData_Temp == null)
        {
            return 0;
        }

        S_Intensify_Tmp UpgradeData_Start = GameDataDB.IntensifyDB.GetData(TempData_Temp.StarLV * 100 + RoleCitizenDataSingle.normalLV);
        if (UpgradeData_Start == null)
        {
            return 0;
        }

        int AddExp = Singleton<GUICitizenList_Min>.instance.GetAllOblationExp();
        if (AddExp == 0)
        {
            return 0;
        }
        // The added experience is capped at GameDefine.ROLE_MAX_CITIZEN_EXP before the level is
        // projected.
        AddExp = Mathf.Min(AddExp, GameDefine.ROLE_MAX_CITIZEN_EXP);

        int LevelNumber = GetCitizenIntensifyLv(citizenGUID, AddExp);
        if (LevelNumber == RoleCitizenDataSingle.normalLV)
        {
            return 0;
        }

        S_Intensify_Tmp UpgradeData_End = GameDataDB.IntensifyDB.GetData(TempData_Temp.StarLV * 100 + LevelNumber);
        if (UpgradeData_End == null)
        {
            return 0;
        }

        S_Intensify_Tmp TempData = null;
        int TotalSize = GameDataDB.IntensifyDB.GetDataSize();
        GameDataDB.IntensifyDB.ResetByOrder();
        float Result_HP = RoleCitizenDataSingle.maxHP;
        float Result_Atk = RoleCitizenDataSingle.attack;
        float Result_Def = RoleCitizenDataSingle.defense;
        int Result = 0;
        for (int i = 0; i < TotalSize; i++)
        {
            TempData = GameDataDB.IntensifyDB.GetDataByOrder();

            if (TempData.GUID >= UpgradeData_Start.GUID)
            {
                // Uses >= so the end row is excluded: going from level 2 to level 4 applies rows
                // 302 and 303 only.
                if (TempData.GUID >= UpgradeData_End.GUID)
                {
                    break;
                }

                if (Type == 0)
                {
                    // Each row multiplies the running value by (1000 + bonus) / 1000 and rounds
                    // up. For example, maxHP 1000 with bonuses 50 and 60 gives 1050, then
                    // ceil(1113) = 1113.
                    Result_HP = Mathf.Ceil(Result_HP * (1000 + TempData.AddHP) / 1000.0f);
                    Result = (int)Result_HP;
                }
                else if (Type == 1)
                {
                    Result_Atk = Mathf.Ceil(Result_Atk * (1000 + TempData.AddAtk) / 1000.0f);
                    Result = (int)Result_Atk;
                }
                else if (Type == 2)
                {
                    Result_Def = Mathf.Ceil(Result_Def * (1000 + TempData.AddDef) / 1000.0f);
                    Result = (int)Result_Def;
                }
            }
        }

        return Result;
    }

    /// <summary>
    /// Returns silently if the citizen record, its template, its temp record or its final
    /// attributes are missing. GetCitizenIntensifyLv runs before the button and bar logic, which
    /// depend on the flags it sets.
    /// </summary>
    public void RefreshCitizenData()
    {
        S_CitizenData TempData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out TempData);
        if (TempData == null){return;}

        S_Citizen_Tmp CitizenData_Temp = GameDataDB.CitizenDB.GetData(TempData.tmpID);
        if (CitizenData_Temp == null){return;}

        S_TempCitizenData TempTempData = null;
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(m_CitizneGUID, out TempTempData);
        if (TempTempData == null){return;}

        S_CharAttr_Final FinalatData = TempTempData.citizenAttr.final;
        if (FinalatData == null){return;}

        m_LockSprite.gameObject.SetActive(TempData.optionFlag.StuffLock);

        m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(TempData.nameID));
        m_NameText.GetComponent<MitOutlineText>().UpdateFont();
        m_TypeNameText.text = string.Format("{0}", CitizenData_Temp.VocName_CH);
        m_TypeNameText.GetComponent<MitOutlineText>().UpdateFont();

        int AddExp = Singleton<GUICitizenList_Min>.instance.GetAllOblationExp();
        int FinalLv = GetCitizenIntensifyLv(m_CitizneGUID, AddExp);
        m_FinalLv = FinalLv;

        m_IntensifyButton.enabled = false;
        m_IntensifyButton_DisableSprite.gameObject.SetActive(true);
        m_IntensifyText.color = Color.white;

        // The button is enabled only when offerings add experience and the saved level is below
        // both the intensify limit and the star maximum.
        if (AddExp > 0 &&
            TempData.normalLV < Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation()
            && TempData.normalLV < Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(TempData.tmpID))
        {
            m_IntensifyButton.enabled = true;
            m_IntensifyButton_DisableSprite.gameObject.SetActive(false);
            m_IntensifyText.color = WelriNia.ConvertRGBToColor(241, 213, 171);
        }

        // N0 formats whole numbers with group separators and no decimals.
        m_LvText.text = string.Format("{0:N0}", TempData.normalLV);
        m_LvFinalText.text = string.Format("→ {0:N0}", FinalLv);
        m_ExpText.text = string.Format("{0:N0}", TempData.exp);
        m_ExpFinalText.text = string.Format("+ {0:N0}", AddExp);

        // Gain = projected HP minus current final maxHP, floored at 0; the floor also covers the
        // case where the projection returns 0 because the level does not change.
        int TempCurHP = Mathf.Max(GetCitizenIntensifyValueByType(m_CitizneGUID, 0) - (int)FinalatData.maxHP, 0);
        m_HPText.text = string.Format("{0:N0}", FinalatData.maxHP);
        m_HPFinalText.text = string.Format("+ {0:N0}", TempCurHP);

        // Attack is shown as damage per second; the projected attack value is passed as the second
        // argument to get the projected rate.
        int CurAttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(TempData.guid);
        int FinalAttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(TempData.guid, GetCitizenIntensifyValueByType(m_CitizneGUID, 1));
        m_AttackText.text = string.Format("{0:N0}/s", CurAttackDPS);
        m_AttackFinalText.text = string.Format("+ {0:N0}/s", Mathf.Max(FinalAttackDPS - CurAttackDPS, 0));

        int TempCurDef = Mathf.Max(GetCitizenIntensifyValueByType(m_CitizneGUID, 2) - (int)FinalatData.defense, 0);
        m_DefenseText.text = string.Format("{0:N0}", FinalatData.defense);
        m_DefenseFinalText.text = string.Format("+ {0:N0}", TempCurDef);

        m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(TempData.quility_MaxHP));
        m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(TempData.quility_Attack));
        m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(TempData.quility_Defense));

        int CurCitizenLv = Singleton<GUICitizenList_Min>.instance.GetSelectCitizenLv();
        // Cost depends on the total offering experience and the level reported by the companion
        // list; the same formula is used again in LvLimitationConfirmOK and
        // OnIntensifyConfirmBoxOK.
        int Cost = C_RoleDataEx.CalCitizenIntensifyCost(Singleton<GUICitizenList_Min>.instance.GetAllOblationExp(), CurCitizenLv);
        m_CostText.text = string.Format("{0:N0}", Cost);
        // VertexGradient is a struct, so the edited copy must be assigned back: a grey gradient
        // when the player's gold covers the cost, a red one otherwise.
        VertexGradient VertexGradientTemp = m_CostText.colorGradient;
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= Cost)
        {
            VertexGradientTemp.topLeft = new Color32(234, 234, 234, 255);
            VertexGradientTemp.topRight = new Color32(255, 255, 255, 255);
            VertexGradientTemp.bottomLeft = new Color32(157, 157, 157, 255);
            VertexGradientTemp.bottomRight = new Color32(158, 158, 158, 255);
            m_CostText.colorGradient = VertexGradientTemp;
        }
        else
        {
            VertexGradientTemp.topLeft = new Color32(254, 61, 29, 255);
            VertexGradientTemp.topRight = new Color32(254, 61, 29, 255);
            VertexGradientTemp.bottomLeft = new Color32(208, 25, 5, 255);
            VertexGradientTemp.bottomRight = new Color32(208, 25, 5, 255);
            m_CostText.colorGradient = VertexGradientTemp;
        }

        string CitizenSpriteName = SpriteHelper.GetCitizenWholeSpriteName(CitizenData_Temp.ResID, CitizenData_Temp.StarLV);
        // The icon stays hidden until the texture manager passes the loaded texture to SetTexture.
        m_CitizenIcon.gameObject.SetActive(false);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(CitizenSpriteName, SetTexture);

        string StarSpriteName = "Icon_Star" + CitizenData_Temp.StarLV;
        m_StarIcon.SetSprite(StarSpriteName);

        // <sub> is a TextMeshPro rich-text tag that makes the prefix string smaller and lowered
        // before the level number.
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), FinalLv);

        // The bar spans from the threshold of the previous level to the threshold of the shown
        // level; when a cap was hit, both lookups shift down one row. Example without a cap, 3
        // stars, FinalLv 4, 303 needs 250, 304 needs 450, total 280: 30 of 200, bar 0.15, text "30
        // / 200". The looked-up rows must exist, because MaxLvExp is read without a null check.
        int BeforeMaxExp = 0;
        int NowMaxExp = 0;
        if (FinalLv > 1)
        {
            if (m_ReachLvLimitation || m_ReachStarLvLimitation)
            {
                BeforeMaxExp = GameDataDB.IntensifyDB.GetData(CitizenData_Temp.StarLV * 100 + FinalLv - 2).MaxLvExp;
            }
            else
            {
                BeforeMaxExp = GameDataDB.IntensifyDB.GetData(CitizenData_Temp.StarLV * 100 + FinalLv - 1).MaxLvExp;
            }
        }

        if (m_ReachLvLimitation || m_ReachStarLvLimitation)
        {
            NowMaxExp = GameDataDB.IntensifyDB.GetData(CitizenData_Temp.StarLV * 100 + FinalLv - 1).MaxLvExp;
        }
        else
        {
            NowMaxExp = GameDataDB.IntensifyDB.GetData(CitizenData_Temp.StarLV * 100 + FinalLv).MaxLvExp;
        }

        int CurrUseExp = TempData.exp + AddExp - BeforeMaxExp;

        int MaxLv = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(TempData.tmpID);
        // At or above the star maximum the bar is forced full and the max label is shown; the "x /
        // y" text is still written from the row values.
        if (FinalLv >= MaxLv)
        {
            m_ExpProgressBar.Value = 1;
            m_LVMaxText.gameObject.SetActive(true);
        }
        else
        {
            m_ExpProgressBar.Value = (float)CurrUseExp / (float)(NowMaxExp - BeforeMaxExp);
            m_LVMaxText.gameObject.SetActive(false);
        }

        m_NeedExpText.text = CurrUseExp + " / " + (NowMaxExp - BeforeMaxExp);
    }

    /// <summary>
    /// Builds the sprite from the loaded texture at 1 pixel per meter, anchored at its centre, and
    /// only then shows the icon.
    /// </summary>
    void SetTexture(Texture texture)
    {
        m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_CitizenIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks the offerings and the citizen again, records whether the level will rise, sends the
    /// enhancement request with the selected offering keys, and shows the wait box only when the
    /// send call returns true.
    /// </summary>
    public void ProcessIntensify(int citizenGUID)
    {
        if (Singleton<GUICitizenList_Min>.instance.CheckCollectOblationValid() == false)
        {
            return;
        }
        if (CheckCanIntensify(citizenGUID) == false)
        {
            return;
        }

        m_ifLevelUp = false;
        // m_LvText holds the current level formatted with N0; for small levels this matches
        // ToString, so a different projected level marks a level-up.
        if (m_LvText.text.Equals(m_FinalLv.ToString()) == false)
        {
            m_ifLevelUp = true;
        }

        int[] intArray = new int[Singleton<GUICitizenList_Min>.instance.m_SelectCitizenGUID.Count];
        for (int i = 0; i < intArray.Length; i++)
        {
            intArray[i] = Singleton<GUICitizenList_Min>.instance.m_SelectCitizenGUID[i];
        }
        if (JsonSlot_Farm.CitizenIntensify(citizenGUID, intArray))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    /// <summary>
    /// Cancels the offering selection, plays the upgrade effect and the icon bounce, then
    /// recomputes the preview and the full citizen list.
    /// </summary>
    public void IntensifySuccssProcess()
    {
        Singleton<GUICitizenList_Min>.instance.OnCancelAll();

        m_IntensifyButton.enabled = false;
        m_IntensifyButton_DisableSprite.gameObject.SetActive(true);
        m_IntensifyText.color = WelriNia.ConvertRGBToColor(241, 213, 171);

        // Turning the effect off and then on re-enables it even when it was still active from an
        // earlier enhancement.
        m_UpgradeEffect.SetActive(false);
        m_UpgradeEffect.SetActive(true);

        m_LvUpEffect.SetActive(false);
        if (m_ifLevelUp)
        {
            // Invoked by name after 1.2 seconds; OnCloseButtonClick cancels it if the menu closes
            // first.
            Invoke("PlayLvUpEffect", 1.2f);
        }

        float Duration = 0.5f;
        Vector3 BigIcon = new Vector3(1.5f, 1.5f, 1.0f);
        Vector3 NormalIcon = new Vector3(1.0f, 1.0f, 1.0f);
        // The icon grows to 1.5x over 0.5 s with an elastic ease-in, then returns to 1x over 0.5 s
        // with an elastic ease-out (amplitude 0.3).
        DOTween.Sequence().Append(m_CitizenIcon.transform.DOScale(BigIcon, Duration).SetEase(Ease.InElastic, 0.3f, 0f))
            .Append(m_CitizenIcon.transform.DOScale(NormalIcon, Duration).SetEase(Ease.OutElastic, 0.3f, 0f));

        RefreshCitizenData();

        Singleton<GUICitizenListNew_Full>.instance.RefreshCitizenListAll();

        Project2App.PlaySoundEffectOneShotByGUID(20121);
        if (Project2App.instance.mapManager.AgentManager != null)
        {
            Project2App.instance.mapManager.AgentManager.CitizenIntensifyDone();
        }
        
        // While guide 4 has not been played, all tk2d buttons stay locked for 4 seconds until
        // UserGuideFinish unlocks them; guide 41 plays once when the star cap was reached.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(4) == false)
        {
            tk2dUIItem.SetLockButton(true);
            Invoke("UserGuideFinish", 4.0f);
        }

        if (m_ReachStarLvLimitation && Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(41) == false)
        {
            Singleton<GUIUserGuide>.instance.PlayByGUID(41);
        }
    }

    /// <summary>
    /// Unlocks the buttons locked in IntensifySuccssProcess and shows guide step 208.
    /// </summary>
    void UserGuideFinish()
    {
        tk2dUIItem.SetLockButton(false);
        Singleton<GUIUserGuide>.instance.ShowUserGuide(208);
    }

    void PlayLvUpEffect()
    {
        m_LvUpEffect.SetActive(true);

        Project2App.PlaySoundEffectOneShotByGUID(20122);
    }

    /// <summary>
    /// Expects a record for m_CitizneGUID. If its saved level has reached the star maximum, the
    /// message box is shown 2 seconds later.
    /// </summary>
    public void CheckIfIntensifyMaxLV()
    {
        S_CitizenData TempData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out TempData);

        if (TempData.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(TempData.tmpID))
        {
            Invoke("ShowMaxLvMessage", 2.0f);
        }
    }

    /// <summary>
    /// The box's confirm callback is OnCloseButtonClick, so dismissing it closes this menu;
    /// CancelInvoke drops any other pending call of the same method.
    /// </summary>
    void ShowMaxLvMessage()
    {
        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3609), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK, OnCloseButtonClick);
        
        CancelInvoke("ShowMaxLvMessage");
    }

    /// <summary>
    /// Static check with three ordered tests: the star maximum, level 99 and the experience cap.
    /// The first that fails shows its message and returns false. A missing record returns false
    /// without a message.
    /// </summary>
    public static bool CheckCanIntensify(int citizenGUID)
    {
        S_CitizenData TempData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out TempData);
        if (TempData == null){return false;}

        //判斷是否到了限制的最高等級
        int MaxLv = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(TempData.tmpID);
        if (TempData.normalLV >= MaxLv)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3608), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);
            
            return false;
        }

        //判斷是否到了最高等級
        if (TempData.normalLV >= 99)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3609), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);
            
            return false;
        }

        //判斷是否已經到注滿經驗值，無法再強化
        if (TempData.exp >= GameDefine.ROLE_MAX_CITIZEN_EXP)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3610), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Stops the effects and any pending level-up effect, queues the full citizen list so Close
    /// reopens it, then unloads character textures. While guide 4 is unplayed, that list is closed
    /// again with CloseEX and the map unit is deselected.
    /// </summary>
    void  OnCloseButtonClick(tk2dUIItem uiItem)
    {
        m_UpgradeEffect.SetActive(false);
        m_LvUpEffect.SetActive(false);
        CancelInvoke("PlayLvUpEffect");

        Singleton<GUICitizenListNew_Full>.instance.UpdateSelectedCitizenByGUID();

        m_WaitOpenUIList.Add(Singleton<GUICitizenListNew_Full>.instance);
        
        Close();

        Project2App.instance.m_TextureManager.UnLoadTexture(MitTextureManager.ENUM_TextureType.ENUM_TextureType_Character);
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(4) == false)
        {
            Singleton<GUICitizenListNew_Full>.instance.CloseEX();
            Project2App.instance.mapManager.DeSelectSelectingUnit();
        }
    }

    /// <summary>
    /// The star cap is checked before the level cap; either one asks for confirmation, with
    /// LvLimitationConfirmOK as the OK action. Otherwise the handler calls it directly with a null
    /// item.
    /// </summary>
    void  OnIntensifyButtonClick(tk2dUIItem uiItem)
    {
        if (m_ReachStarLvLimitation)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(3601)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3619)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(LvLimitationConfirmOK);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
            return;
        }
        else if (m_ReachLvLimitation)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(3601)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3616)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(LvLimitationConfirmOK);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
            return;
        }

        LvLimitationConfirmOK(null);
    }

    /// <summary>
    /// Validates the offerings, the record, the template and CheckCanIntensify, logging an
    /// editor-only error for the first three. It disables the button before showing the payment
    /// box; OnIntensifyConfirmBoxCancel turns it back on.
    /// </summary>
    void LvLimitationConfirmOK(tk2dUIItem uiItem)
    {
        if (Singleton<GUICitizenList_Min>.instance.CheckCollectOblationValid() == false)
        {
            WelriNia.DebugErrorLogForUnityEditor("祭品收集錯誤");
            return;
        }
        S_CitizenData TempData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out TempData);
        if (TempData == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("居民資料錯誤");
            return;
        }
        S_Citizen_Tmp TempData_Temp = GameDataDB.CitizenDB.GetData(TempData.tmpID);
        if (TempData_Temp == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("樣板錯誤");
            return;
        }
        if (CheckCanIntensify(m_CitizneGUID) == false)
        {
            return;
        }

        m_IntensifyButton.enabled = false;
        m_IntensifyButton_DisableSprite.gameObject.SetActive(true);
        m_IntensifyText.color = Color.white;

        int CurCitizenLv = Singleton<GUICitizenList_Min>.instance.GetSelectCitizenLv();
        int NeedGold = C_RoleDataEx.CalCitizenIntensifyCost(Singleton<GUICitizenList_Min>.instance.GetAllOblationExp(), CurCitizenLv);

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= NeedGold)
        {
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3601));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3605), NeedGold, GameDataDB.StrID(901), TempData_Temp.VocName_CH, GUICitizenListNew_Full.GetCitizenName(TempData.nameID)));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnIntensifyConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.SetExitButtonOnClick(OnIntensifyConfirmBoxCancel);

            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, NeedGold);
        }
        else
        {
            // The shortfall is priced in mall points; for example, 700 gold against a cost of 1000
            // leaves 300 gold to convert through GetResourceBuyPrice.
            int ResultDeficientValue = NeedGold - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3601));
            int AddMallPoint= 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, ResultDeficientValue, ref AddMallPoint);
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3606), ResultDeficientValue, GameDataDB.StrID(901), AddMallPoint, GameDataDB.StrID(903), TempData_Temp.VocName_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnIntensifyConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.SetExitButtonOnClick(OnIntensifyConfirmBoxCancel);

            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, AddMallPoint);
        }
    }

    /// <summary>
    /// Recomputes cost and balance at confirmation instead of reusing the dialog's values. With
    /// enough gold it proceeds. Otherwise, a positive mall-point price the player cannot cover
    /// opens the purchase prompt and registers this menu with the item mall's close list; any other
    /// case proceeds with ProcessIntensify.
    /// </summary>
    void OnIntensifyConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (Singleton<GUICitizenList_Min>.instance.CheckCollectOblationValid() == false)
        {
            return;
        }
        int CurCitizenLv = Singleton<GUICitizenList_Min>.instance.GetSelectCitizenLv();
        int NeedGold = C_RoleDataEx.CalCitizenIntensifyCost(Singleton<GUICitizenList_Min>.instance.GetAllOblationExp(), CurCitizenLv);

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= NeedGold)
        {
            ProcessIntensify(m_CitizneGUID);
        }
        else
        {
            int ResultDeficientValue = NeedGold - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int AddMallPoint = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, ResultDeficientValue, ref AddMallPoint);

            int NeedMoney = AddMallPoint;
            if (NeedMoney > 0)//做例外處理，有時候會是0的問題，
            {
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < NeedMoney)
                {
                    Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUICitizenIntensify>.instance);
                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                }
                else
                {
                    ProcessIntensify(m_CitizneGUID);
                }
            }
            else
            {
                ProcessIntensify(m_CitizneGUID);
            }
        }
    }

    /// <summary>
    /// Restores the enabled look that LvLimitationConfirmOK removed before opening the payment box.
    /// </summary>
    void OnIntensifyConfirmBoxCancel(tk2dUIItem uiItem)
    {
        m_IntensifyButton.enabled = true;
        m_IntensifyButton_DisableSprite.gameObject.SetActive(false);
        m_IntensifyText.color = WelriNia.ConvertRGBToColor(241, 213, 171);
    }

    /// <summary>
    /// Shows tip 30002, word-wrapped at width 999, at the clicked item's position, and only when no
    /// tip is showing; Update hides it on the next click on the mask.
    /// </summary>
    void OnStarChipClick(tk2dUIItem uiItem)
    {
        if (m_tipScript.GetShow() == false)
        {
            string TmpTip = GameDataDB.TipDB.GetData(30002).TipText;
            string WordWarp = TextMeshHelper.WarpWord(TmpTip, 999);
            m_tipScript.ShowTip(WordWarp, uiItem.transform.position);
        }
    }
}
