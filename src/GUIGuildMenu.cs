/*
 * Drives a three-tab guild menu: one tab shows a guild list, one shows the player's own guild (or
 * the edit panel initialised with null when guildDBID is not positive), and one shows a mercenary
 * panel. Awake picks the starting tab from the player's guild id, and Start sizes the backgrounds
 * and the input mask to the screen. OpenEX requests the guild list from the server at most once
 * every ten minutes while the cached list is empty, refreshes currency values and re-applies the
 * current tab. Open and Close add and remove the menu from the translucent-mask and input-lock
 * lists, and CloseEX also hides the mercenary and citizen popups opened from here.
 */
using System;
using UnityEngine;

[Prefab("Prefabs/HUD/Menu/GuildMenu")]
public class GUIGuildMenu : Singleton<GUIGuildMenu>
{
    public GameObject m_InputMaskCollider;

    public GameObject m_GuildList;
    public GameObject m_MyGuild;

    public GuildMercenary m_GuildMercenary;

    public SearchGuildList m_SearchGuildList;
    public GuildDetail m_GuildDetail;

    public EditGuild m_EditGuild;
    public MyGuildDetail m_MyGuildDetail;

    public GameObject m_MercenaryListPosRef;
    public GameObject m_CitizenListPosRef;

    public MercenaryTipSprite m_MercenaryTip;

    public tk2dSlicedSprite m_Title1Sprite;

    public TextMesh m_TitleText;

    public tk2dSlicedSprite m_BG_Left;
    public tk2dSlicedSprite m_BG_Right;

    public GUIPropertyContent m_PropContScript;

    public tk2dUIItem m_CloseButton;

    public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;

    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public tk2dCameraAnchor m_CameraAnchorUpperRight;

    private GuildSystem m_GuildSystem;

    /// <summary>
    /// Earliest UTC time another guild list request may be sent. It starts at DateTime's default
    /// minimum, so the first open always passes; OpenEX moves it ten minutes ahead only after a
    /// request goes out.
    /// </summary>
    private DateTime m_CDTime_GetList = new DateTime();

    protected virtual void Awake()
    {
        m_GuildSystem = Project2App.instance.m_GuildSystem;

        m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;

        // A positive guildDBID counts as guild membership, so members start on tab index 1 and
        // everyone else on index 0.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            m_ToggleButtonGroupTag.SelectedIndex = 1;
        }
        else
        {
            m_ToggleButtonGroupTag.SelectedIndex = 0;
        }
        var guiCamScript = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;

        m_CameraAnchorUpperLeft.AnchorCamera = guiCamScript;
        // Title width is 80% of the UI screen width, so 1280 gives 1024; the height is kept.
        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y, 0);

        m_CameraAnchorUpperRight.AnchorCamera = guiCamScript;

        m_TitleText.text = GameDataDB.StrID(3577);

    }

    private void Start()
    {
        InitPos();

        // The mask collider covers the whole UI screen, so the raycast in Update hits it wherever
        // the mouse is over the menu.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
       
        // Each background covers half the screen width and the full height, so together the two
        // fill the screen.
        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI(), 0f);
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI(), 0f);

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;

        InitToogleTagTitle();
    }

    void Update()
    {
        // A right click while the mercenary tip is visible is tested only against the mask
        // collider, using a ray from the GUI camera. A hit hides the tip.
        if (m_MercenaryTip.GetShow() && Input.GetKeyDown(KeyCode.Mouse1))
        {
            var cam = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>();
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
            {
                m_MercenaryTip.SetHide();
            }
        }
    }

    public void InitToogleTagTitle()
    {
        // This assumes ToggleBtns holds at least three buttons, each with a child named "Text"
        // that has a TextMesh and a MitShadowText. The labels use consecutive string ids starting
        // at 3501.
        for (int i = 0; i < 3; ++i)
        {
            TextMesh toggleTag = m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>();
            toggleTag.text = GameDataDB.StrID(3501 + i);

            toggleTag.GetComponent<MitShadowText>().UpdateFont();
        }

        // Members get a different label on button 1 and see the third tab; non-members have the
        // third button hidden.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            TextMesh toggleTag = m_ToggleButtonGroupTag.ToggleBtns[1].transform.Find("Text").GetComponent<TextMesh>();
            toggleTag.text = GameDataDB.StrID(3504);
            toggleTag.GetComponent<MitShadowText>().UpdateFont();

            m_ToggleButtonGroupTag.ToggleBtns[2].gameObject.SetActive(true);
        }
        else
        {
            m_ToggleButtonGroupTag.ToggleBtns[2].gameObject.SetActive(false);
        }
    }

    public override void OpenEX()
    {
        // A request is made only when no default list is cached and the cooldown has passed. If
        // GetGuildList returns false, the cooldown is left alone, so the next open tries again.
        // For example, a request sent at time T blocks further requests until T plus ten minutes.
        if (m_GuildSystem.GetDefaultGuildListCount() == 0 && m_CDTime_GetList <= DateTime.UtcNow)
        {
            if (JsonSlot_Guild.GetGuildList())
            {
                // The wait overlay stays up until the server responds.
                Singleton<GUIWaitServerResponse>.instance.Show();
                m_CDTime_GetList = DateTime.UtcNow;
                m_CDTime_GetList = m_CDTime_GetList.AddMinutes(10);
            }
        }

        UpdatePropertyValue();

        // Re-applies the current tab so the visible panel matches SelectedIndex, even if the index
        // changed while the menu was closed.
        OnPressTagBtn(m_ToggleButtonGroupTag);

        gameObject.SetActive(true);

        // The description text is refreshed only after the menu object has been activated, and
        // only when tab index 1 is selected.
        if (m_ToggleButtonGroupTag.SelectedIndex == 1)
        {
            m_MyGuildDetail.m_DesTextMesh.ForceUpdate();
        }
        
        base.OpenEX();

        // Registers the menu so Backspace closes it through CloseEX, which unregisters it again.
        Singleton<GUIRoot>.instance.AddOpenUI(gameObject, CloseEX, UICloseCondition.Backspace);
    }

    public override void Open()
    {
        base.Open();
        // Moves the menu onto the GUI layer; CloseEX moves it back to TouchDisabled.
        WelriNia.ChangeLayersRecursively(transform, "GUI");

        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
    }

    public override void OpenDone()
    {
    }

    public override void Close()
    {
        base.Close();
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
    }

    public override void CloseEX()
    {
        base.CloseEX();
        CloseDynamicUI();
        WelriNia.ChangeLayersRecursively(transform, "TouchDisabled");

        Singleton<GUIRoot>.instance.RemoveOpenUI(gameObject);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Touches only popups whose singleton reports it is awake and whose object is active in the
    /// hierarchy.
    /// </summary>
    private void CloseDynamicUI()
    {
        if (Singleton<GUIMercenaryListMenu>.m_IsAwake)
        {
            if (Singleton<GUIMercenaryListMenu>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUIMercenaryListMenu>.instance.Show(false);
            }
        }
        

        if (Singleton<GUICitizenListNew_Mini>.m_IsAwake)
        {
            if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUICitizenListNew_Mini>.instance.CloseEX();   //關閉公民
            }
        }
    }

    void UpdatePropertyValue()
    {
        // Writes the current values without animation. The diamond value comes from
        // GetItemMallPoint rather than from baseRoleData.
        m_PropContScript.updateValue(
            ENU_PROPERTY.ENU_PROPERTY_GOLD,
            Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);

        m_PropContScript.updateValue(
            ENU_PROPERTY.ENU_PROPERTY_SOUL,
            Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);

        m_PropContScript.updateValue(
            ENU_PROPERTY.ENU_PROPERTY_DIAMOND,
            Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());

        m_PropContScript.updateValue(
            ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP,
            Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.starChip);

    }

    /// <summary>
    /// These animated variants leave the value change to callers that have a new amount.
    /// </summary>
    public void UpdateDiamondWithAnimation(int value)
    {
        m_PropContScript.updateValueWithAnimation(
            ENU_PROPERTY.ENU_PROPERTY_DIAMOND,
            value);
    }

    public void UpdateGoldWithAnimation(int value)
    {
        m_PropContScript.updateValueWithAnimation(
            ENU_PROPERTY.ENU_PROPERTY_GOLD,
            value);
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        // The selected tab's text gets one color and the other two tabs get another.
        for (int i = 0; i < 3; ++i)
        {
            if (i != toggleButtonGroup.SelectedIndex)
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(130, 145, 150);
            }
            else
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(235, 230, 220);
            }
        }

        // All three panels and any popups are hidden first, so only the case that matches shows
        // something. An index that matches no case leaves everything hidden.
        m_GuildList.SetActive(false);
        m_MyGuild.SetActive(false);
        m_GuildMercenary.gameObject.SetActive(false);

        CloseDynamicUI();

        switch (toggleButtonGroup.SelectedIndex)
        {
            default:
                break;

            case (int)ENUM_GUILD_TAG_TYPE.ENUM_GUILD_TAG_TYPE_LIST:
                m_GuildList.SetActive(true);
                break;

            case (int)ENUM_GUILD_TAG_TYPE.ENUM_GUILD_TAG_TYPE_MYGUILD:
                {
                    m_MyGuild.SetActive(true);

                    // A member sees their guild detail; a non-member gets the edit panel with no
                    // guild data.
                    if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
                    {
                        ShowMyGuildDetail();
                    }
                    else
                    {
                        m_MyGuildDetail.gameObject.SetActive(false);
                        m_EditGuild.gameObject.SetActive(true);

                        m_EditGuild.InitUI(null);
                    }
                }
                break;

            case (int)ENUM_GUILD_TAG_TYPE.ENUM_GUILD_TAG_TYPE_MERCENARY:
                // The mercenary panel is opened with its own Show method rather than SetActive.
                m_GuildMercenary.Show();
                break;
        }
    }

    /// <summary>
    /// Casting the enum to an index assumes its values match the order of the toggle buttons.
    /// OnPressTagBtn is called directly to refresh the panels.
    /// </summary>
    public void SwitchToogleTag(ENUM_GUILD_TAG_TYPE tagType)
    {
        m_ToggleButtonGroupTag.SelectedIndex = (int)tagType;
        OnPressTagBtn(m_ToggleButtonGroupTag);
    }

    #region Guild_List
    public void ShowGuildList()
    {
        m_SearchGuildList.gameObject.SetActive(true);
        m_GuildDetail.gameObject.SetActive(false);
    }

    public void ShowGuildDetail(S_GuildBaseData guildData)
    {
        m_SearchGuildList.gameObject.SetActive(false);

        m_GuildDetail.gameObject.SetActive(true);
        // The member list is initialised before SetUIData fills in the guild's data.
        m_GuildDetail.InitMemberList();
        m_GuildDetail.SetUIData(guildData);
    }
    #endregion

    #region My_Guild
    public void ShowMyGuildDetail()
    {
        m_MyGuildDetail.gameObject.SetActive(true);
        m_MyGuildDetail.InitMemberList();

        // The data comes from the guild system's cached m_MyGuildData.
        m_MyGuildDetail.SetUIData(Project2App.instance.m_GuildSystem.m_MyGuildData);

        m_EditGuild.gameObject.SetActive(false);
    }

    public void ShowEditGuild()
    {
        m_MyGuildDetail.gameObject.SetActive(false);
        m_EditGuild.gameObject.SetActive(true);

        // Unlike the non-member path in OnPressTagBtn, this passes the current guild data, so the
        // panel opens filled in.
        m_EditGuild.InitUI(Project2App.instance.m_GuildSystem.m_MyGuildData);
    }
    #endregion

    #region Merceanry
    public void ShowTip(S_MercenaryIn mercenary, Vector3 pos)
    {
        m_MercenaryTip.ShowTip(mercenary, pos);
    }
    #endregion
}
/// <summary>
/// Groups one S_Unit_Tmp record with the widgets that show its name, price, time, icons and disable
/// mask. It has no logic of its own.
/// </summary>
public class UIBuildItem
{
    public S_Unit_Tmp data;
    public GameObject itemButton;
    public tk2dTextMesh name;
    public tk2dTextMesh price;
    public tk2dTextMesh time;
    public tk2dSprite itemIcon;
    public tk2dSprite currencyIcon;
    public GameObject disableMask;
}

/// <summary>
/// Holds one citizen entry's object, its guid and its button, background, portrait, guid text, star
/// icon and level text widgets. It has no logic of its own.
/// </summary>
public class UIItemPKDefenseSideCitizen
{
    public GameObject itemObject;
    public int guid;

    public tk2dUIItem citizenButton;
    public tk2dSprite buttonBackground;
    public tk2dSprite portrait;
    public TMPro.TextMeshPro guidText;
    public tk2dSprite starIcon;
    public TMPro.TextMeshPro levelText;
}
