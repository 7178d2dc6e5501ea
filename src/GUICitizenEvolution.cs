/*
 * Each stage reads the same role data again: Open fills the currency bar and calls
 * RefreshCitizenData, which builds both cost panels and sets which buttons work. A panel click
 * goes to AskEvolution, which checks the citizen again and opens the confirm box. Its OK goes to
 * OnEvolutionConfirmOK, which either offers the purchase screen or sends the request and shows the
 * wait indicator. EvolutionSuccess and the currency updates then refresh the preview.
 * m_CitizneGUID and m_AskType carry the chosen citizen and the chosen payment between these calls,
 * so SetCitizneGUID should come before Open.
 */
using System;
using UnityEngine;
using TMPro;
using Robot;

/// <summary>
/// Screen for raising one citizen at its star's top level to the next star (template tmpID + 1).
/// It previews the result and pays the CitizenEvolution row by the citizen type's evolution points
/// plus gold (request type 0) or item mall points (type 1).
/// </summary>
[Prefab("Prefabs/HUD/Menu/CitizenEvolutionMenu")]
public class GUICitizenEvolution : Singleton<GUICitizenEvolution>
{
    public tk2dUIItem m_CloseButton = null;
    public GameObject m_InputMaskCollider = null;
    public tk2dSlicedSprite m_BG_Left = null;
    public tk2dSlicedSprite m_BG_Right = null;
    public TextMesh m_TitleText = null;
    public tk2dCameraAnchor m_CameraAnchorUpperLeft = null;
    public tk2dCameraAnchor m_CameraAnchorUpperRight = null;
    public tk2dCameraAnchor m_CameraAnchorMiddleCenter = null;
    public GameObject m_PropertyContent = null;
    /// <summary>
    /// Taken from m_PropertyContent in Awake; it shows the gold, soul and item mall point totals at
    /// the top of the screen.
    /// </summary>
    private GUIPropertyContent m_PropContScript = null;

    public TextMesh m_NameText = null;
    public TextMesh m_TypeNameText = null;
    public tk2dSpriteFromTexture m_CitizenIcon = null;
    public tk2dSprite m_StarIcon = null;
    public tk2dSprite m_NextStarIcon = null;
    public TextMesh m_ResourceText = null;
    public TextMesh m_ConditionText = null;
    public GameObject m_UpgradeEffect = null;

    // Indexed by the request type: 0 pays gold, 1 pays item mall points.
    public EvolutionData[] m_EvolutionData = new EvolutionData[2];

    /// <summary>
    /// The citizen being previewed. SetCitizneGUID changes it only to a GUID found in the role's
    /// citizenData, so an unknown GUID leaves the previous citizen in place.
    /// </summary>
    [HideInInspector]
    public int m_CitizneGUID = 0;
    /// <summary>
    /// Holds which button was pressed (0 gold, 1 item mall points) between AskEvolution and
    /// OnEvolutionConfirmOK, because the confirm box's callback receives only the clicked UI item.
    /// </summary>
    private int m_AskType = 0;

    protected virtual void Awake()
    {
        m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
        m_TitleText.text = GameDataDB.StrID(3620);
        // Each panel's caption comes from consecutive language ids, 3621 for the gold panel and
        // 3622 for the item mall panel.
        for (int i = 0; i < m_EvolutionData.Length; i++)
        {
            m_EvolutionData[i].m_Text.text = GameDataDB.StrID(3621 + i);
        }
    }

    private void Start()
    {
        InitPos();

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_EvolutionData[0].m_Button.OnClickUIItem += OnGoldEvolutionButtonClick;
        m_EvolutionData[1].m_Button.OnClickUIItem += OnItemMallEvolutionButtonClick;

        // The input mask covers the whole UI screen, and the two backgrounds each take half of its
        // width.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());

        // All three anchors follow the GUI camera, so the layout tracks that camera's screen
        // edges.
        Camera GUICamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = GUICamera;
        m_CameraAnchorUpperRight.AnchorCamera = GUICamera;
        m_CameraAnchorMiddleCenter.AnchorCamera = GUICamera;
    }

    public override void Open()
    {
        // Paired with the removals in Close, as in the intensify screen.
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        // The currency bar is loaded from the role data each time the screen opens, and without
        // animation.
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
        m_UpgradeEffect.SetActive(false);
        // The preview and button states are filled before base.Open.
        RefreshCitizenData();

        base.Open();
    }

    public override void Close()
    {
        base.Close();
        // Reverses CloseEX, which disables the close button, so a later Open starts with it
        // usable.
        m_CloseButton.enabled = true;
        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
    }

    public override void CloseEX()
    {
        base.CloseEX();
        m_CloseButton.enabled = false;
    }

    public void UpdateGoldNumber(int Value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
        // Cost colours and button states depend on gold, so they are rebuilt only while the screen
        // is showing.
        if (gameObject.activeInHierarchy)
        {
            RefreshCitizenData();
        }
    }

    public void UpdateItemMallPointNumber(int Value)
    {
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Value);
        if (gameObject.activeInHierarchy)
        {
            RefreshCitizenData();
        }
    }

    public void SetCitizneGUID(int citizenGUID)
    {
        if (Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
        {
            m_CitizneGUID = citizenGUID;
        }
    }

    /// <summary>
    /// Example: value 1000, curBase 200, nextBase 260 gives 1000 * 260 / 200 = 1300. value 1001
    /// gives 1301.3, which rounds up to 1302. When curBase is 0 or less, the value is truncated and
    /// returned unscaled, so there is no division by zero.
    /// </summary>
    static int ScaleByTemplate(double value, int curBase, int nextBase)
    {
        // The citizen's own value grows as the template's base does from this star to the next.
        if (curBase <= 0)
        {
            return (int)value;
        }
        return (int)Math.Ceiling(value * nextBase / curBase);
    }

    /// <summary>
    /// Returns the evolution row of the citizen, or null with the reason shown in the condition
    /// text: a material citizen, the top star, or a level below its star's top level.
    /// </summary>
    S_CitizenEvolution_Tmp GetEvolutionTemplate(S_CitizenData citizen, S_Citizen_Tmp template, S_Citizen_Tmp nextTemplate)
    {
        // The condition text starts out visible and is hidden only after every check passes.
        m_ConditionText.gameObject.SetActive(true);
        if (template.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF || nextTemplate == null)
        {
            m_ConditionText.text = GameDataDB.StrID(3623);
            return null;
        }
        int MaxLv = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(citizen.tmpID);
        if (citizen.normalLV < MaxLv)
        {
            m_ConditionText.text = string.Format(GameDataDB.StrID(3624), MaxLv);
            return null;
        }
        m_ConditionText.gameObject.SetActive(false);
        // The row is keyed by the current template's star level, not by the citizen or template
        // id.
        return GameDataDB.CitizenEvolutionDB.GetData(template.StarLV);
    }

    public void RefreshCitizenData()
    {
        C_RoleDataEx RoleData = Project2App.instance.roleSystem.GetRoleData();
        S_CitizenData Citizen = null;
        RoleData.citizenData.TryGetValue(m_CitizneGUID, out Citizen);
        S_TempCitizenData TempCitizen = null;
        RoleData.tempCitizenData.TryGetValue(m_CitizneGUID, out TempCitizen);
        // Both the citizen and its computed attributes are required; if either is missing, nothing
        // on the screen is updated.
        if (Citizen == null || TempCitizen == null || TempCitizen.citizenAttr.final == null)
        {
            return;
        }
        S_Citizen_Tmp Template = GameDataDB.CitizenDB.GetData(Citizen.tmpID);
        if (Template == null)
        {
            return;
        }
        // Next star is the template id plus one; null means the citizen is already at the top
        // star.
        S_Citizen_Tmp NextTemplate = GameDataDB.CitizenDB.GetData(Citizen.tmpID + 1);
        S_CitizenEvolution_Tmp Evolution = GetEvolutionTemplate(Citizen, Template, NextTemplate);

        m_NameText.text = GUICitizenListNew_Full.GetCitizenName(Citizen.nameID);
        m_TypeNameText.text = Template.VocName_CH;
        m_StarIcon.SetSprite("Icon_Star" + Template.StarLV);
        m_NextStarIcon.SetSprite("Icon_Star" + (NextTemplate != null ? NextTemplate.StarLV : Template.StarLV));
        // The portrait stays hidden until the texture finishes loading and SetTexture shows it.
        m_CitizenIcon.gameObject.SetActive(false);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(SpriteHelper.GetCitizenWholeSpriteName(Template.ResID, Template.StarLV), SetTexture);

        S_CharAttr_Final Final = TempCitizen.citizenAttr.final;
        // At the top star, After is the current template, so the stats are scaled against the
        // template they already use.
        S_Citizen_Tmp After = NextTemplate != null ? NextTemplate : Template;
        int HP = (int)Final.maxHP;
        int FinalHP = ScaleByTemplate(Final.maxHP, Template.Attr.MaxHP, After.Attr.MaxHP);
        int Defense = (int)Final.defense;
        int FinalDefense = ScaleByTemplate(Final.defense, Template.Attr.Defense, After.Attr.Defense);
        int AttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(Citizen.guid);
        // The next-star DPS is computed by passing the scaled attack to GetCitizenAttackDPS
        // instead of the citizen's own attack.
        int FinalAttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(Citizen.guid, ScaleByTemplate(Citizen.attack, Template.Attr.Attack, After.Attr.Attack));
        int MaxLv = RoleData.GetCitizenMaxNormalLV(Citizen.tmpID);
        // The next maximum level is looked up by the After template's GUID.
        int FinalMaxLv = RoleData.GetCitizenMaxNormalLV(After.GUID);

        // Evolution points are kept per citizen type, and the index is clamped to the last entry.
        // For example, with three entries and type 5, entry 2 is read.
        int EvolutionPoint = RoleData.baseRoleData.evolutionPoint[Math.Min((int)Template.Type, RoleData.baseRoleData.evolutionPoint.Length - 1)];
        m_ResourceText.text = Evolution == null ? "--" : string.Format("{0:N0} / {1:N0}", EvolutionPoint, Evolution.ResourceCost);
        // Enough applies to both panels, so without the points or a row neither button works.
        bool Enough = Evolution != null && EvolutionPoint >= Evolution.ResourceCost;

        for (int i = 0; i < m_EvolutionData.Length; i++)
        {
            m_EvolutionData[i].m_LvText.text = string.Format("{0:N0}", MaxLv);
            m_EvolutionData[i].m_LvFinalText.text = string.Format("→ {0:N0}", FinalMaxLv);
            m_EvolutionData[i].m_HPText.text = string.Format("{0:N0}", HP);
            // The gains are clamped at zero, so the preview never shows a drop.
            m_EvolutionData[i].m_HPFinalText.text = string.Format("+ {0:N0}", Mathf.Max(FinalHP - HP, 0));
            m_EvolutionData[i].m_AttackText.text = string.Format("{0:N0}/s", AttackDPS);
            m_EvolutionData[i].m_AttackFinalText.text = string.Format("+ {0:N0}/s", Mathf.Max(FinalAttackDPS - AttackDPS, 0));
            m_EvolutionData[i].m_DefenseText.text = string.Format("{0:N0}", Defense);
            m_EvolutionData[i].m_DefenseFinalText.text = string.Format("+ {0:N0}", Mathf.Max(FinalDefense - Defense, 0));

            // Without a row both costs show 0. The buttons still stay off, because Enough is
            // false.
            int Cost = Evolution == null ? 0 : (i == 0 ? Evolution.GoldCost : Evolution.ItemmallPointCost);
            int Have = i == 0 ? RoleData.baseRoleData.gold : RoleData.GetItemMallPoint();
            m_EvolutionData[i].m_CostText.text = string.Format("{0:N0}", Cost);
            SetCostColor(m_EvolutionData[i].m_CostText, Have >= Cost);
            // Gold must be on hand; too few item mall points leads to the purchase screen.
            bool Enable = Enough && (i == 1 || Have >= Cost);
            // Example: Enough is true, with 500 gold against a cost of 800. The gold button is
            // off, while the item mall button stays on whatever the point total.
            m_EvolutionData[i].m_Button.enabled = Enable;
            m_EvolutionData[i].m_Button_DisableSprite.gameObject.SetActive(!Enable);
        }
    }

    static void SetCostColor(TMPro.TextMeshPro costText, bool enough)
    {
        // VertexGradient is a struct, so it is copied, its four corners are changed, and it is
        // assigned back. Red means the player cannot afford the cost; grey means they can.
        VertexGradient Gradient = costText.colorGradient;
        Gradient.topLeft = enough ? new Color32(234, 234, 234, 255) : new Color32(254, 61, 29, 255);
        Gradient.topRight = enough ? new Color32(255, 255, 255, 255) : new Color32(254, 61, 29, 255);
        Gradient.bottomLeft = enough ? new Color32(157, 157, 157, 255) : new Color32(208, 25, 5, 255);
        Gradient.bottomRight = enough ? new Color32(158, 158, 158, 255) : new Color32(208, 25, 5, 255);
        costText.colorGradient = Gradient;
    }

    void SetTexture(Texture texture)
    {
        // The sprite is built centred, at one pixel per meter, from the loaded texture.
        m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_CitizenIcon.gameObject.SetActive(true);
    }

    void OnGoldEvolutionButtonClick(tk2dUIItem uiItem)
    {
        AskEvolution(0);
    }

    void OnItemMallEvolutionButtonClick(tk2dUIItem uiItem)
    {
        AskEvolution(1);
    }

    void AskEvolution(int type)
    {
        S_CitizenData Citizen = null;
        // The citizen and row are looked up again instead of reusing the preview.
        // GetEvolutionTemplate also refreshes the condition text, so a citizen that no longer
        // qualifies gets no confirm box.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out Citizen);
        S_Citizen_Tmp Template = Citizen == null ? null : GameDataDB.CitizenDB.GetData(Citizen.tmpID);
        S_CitizenEvolution_Tmp Evolution = Template == null ? null : GetEvolutionTemplate(Citizen, Template, GameDataDB.CitizenDB.GetData(Citizen.tmpID + 1));
        if (Evolution == null)
        {
            return;
        }
        // The payment type is stored only when a confirm box is actually opened.
        m_AskType = type;
        int Cost = type == 0 ? Evolution.GoldCost : Evolution.ItemmallPointCost;
        ENUM_MoneyType MoneyType = type == 0 ? ENUM_MoneyType.ENUM_MoneyType_Gold : ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint;
        Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3620));
        Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3625), Cost, WelriNia.GetMoneyStringByType(MoneyType), Template.VocName_CH, GUICitizenListNew_Full.GetCitizenName(Citizen.nameID)));
        Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnEvolutionConfirmOK);
        // The money type and cost are passed to the confirm box.
        Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, MoneyType, Cost);
    }

    void OnEvolutionConfirmOK(tk2dUIItem uiItem)
    {
        S_CitizenData Citizen = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out Citizen);
        S_Citizen_Tmp Template = Citizen == null ? null : GameDataDB.CitizenDB.GetData(Citizen.tmpID);
        // Here the row is looked up directly by the template's star, not through
        // GetEvolutionTemplate.
        S_CitizenEvolution_Tmp Evolution = Template == null ? null : GameDataDB.CitizenEvolutionDB.GetData(Template.StarLV);
        if (Evolution == null)
        {
            return;
        }
        // Too few item mall points offers the purchase screen, which closes this one when done.
        if (m_AskType == 1 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < Evolution.ItemmallPointCost)
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(this);
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(144));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1419));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
            return;
        }
        // The wait indicator is shown only when CitizenEvolution returns true.
        if (JsonSlot_Farm.CitizenEvolution(m_AskType, m_CitizneGUID))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    /// <summary>
    /// The server has raised the citizen (its role sync carries the new template), so the preview
    /// now shows the new star and the list behind is rebuilt.
    /// </summary>
    public void EvolutionSuccess()
    {
        // Turning the effect off and then on restarts it even if it is already active.
        m_UpgradeEffect.SetActive(false);
        m_UpgradeEffect.SetActive(true);
        if (gameObject.activeInHierarchy)
        {
            RefreshCitizenData();
        }
        // The citizen list is rebuilt whether or not this screen is active.
        Singleton<GUICitizenListNew_Full>.instance.RefreshCitizenListAll();
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        m_UpgradeEffect.SetActive(false);
        // The list's selection is updated, this screen closes, and character textures are unloaded
        // before the list is opened again.
        Singleton<GUICitizenListNew_Full>.instance.UpdateSelectedCitizenByGUID();
        Close();
        Project2App.instance.m_TextureManager.UnLoadTexture(MitTextureManager.ENUM_TextureType.ENUM_TextureType_Character);
        Singleton<GUICitizenListNew_Full>.instance.OpenEX();
    }
}
