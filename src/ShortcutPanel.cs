/*
 * Runs the shortcut menu panel, whose buttons jump to other game screens and then close the panel.
 * Start wires the click handlers and sets the localized captions. Each Open locks map input,
 * registers with GUIRoot, and enables or greys out the guild and power buttons depending on
 * whether the player owns the matching building. Open also refreshes the unread-mail badge.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using Robot;

[Prefab("Prefabs/HUD/Menu/ShortcutPanel")]
public class ShortcutPanel : Singleton<ShortcutPanel>
{
    public tk2dUIItem m_PanelShortcutCloseButton;
    public tk2dUIItem m_RankingButton;
    public tk2dUIItem m_GoBarrackButton;
    public tk2dUIItem m_GoPracticeButton;
    public tk2dUIItem m_GoGuildButton;
    public tk2dUIItem m_GoCreatePowerButton;
    public tk2dUIItem m_GoUpgradePowerButton;
    public tk2dUIItem m_GoMailButton;

    // Use this for initialization
    virtual protected void Awake()
    {
    }
	// Use this for initialization
	void Start () 
	{
        InitPos();        
        m_PanelShortcutCloseButton.OnClickUIItem += this.CloseShortcutPanel;
        m_GoBarrackButton.OnClickUIItem += this.OnGoBarrackButtonClick;
        m_GoPracticeButton.OnClickUIItem += this.OnGoPracticeButtonClick;
        m_GoGuildButton.OnClickUIItem += this.OnGoGuildButtonClick;
        m_RankingButton.OnClickUIItem += this.OnRankingButtonClick;
        m_GoCreatePowerButton.OnClickUIItem += this.OnGoCreatePowerButtonClick;
        m_GoUpgradePowerButton.OnClickUIItem += this.OnGoUpgradePowerButtonClick;
        m_GoMailButton.OnClickUIItem += this.OnGoMailButtonClick;

        // SetButtonText expects each button to have a "ButtonGraphic/Caption" child holding a
        // TextMesh or TextMeshPro.
        SetButtonText(m_GoBarrackButton, 3201);
        SetButtonText(m_GoPracticeButton, 1028);
        SetButtonText(m_GoGuildButton, 3577);
        SetButtonText(m_GoCreatePowerButton, 3303);
        SetButtonText(m_GoUpgradePowerButton, 3302);
        SetButtonText(m_GoMailButton, 1062);
        SetButtonText(m_RankingButton, 1003);
    }
	// Update is called once per frame
	void Update () 
	{		
	}

    public override void Open()
    {
        base.Open();
        WelriNia.ChangeLayersRecursively(this.transform, "GUI");
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        // Registering with UICloseCondition.Both lets GUIRoot close the panel under either of its
        // close conditions.
        Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);

        // The guild button depends on the guild building; both power buttons depend on the temple
        // building.
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild);
        SetButtonEnable(m_GoGuildButton, buildingData != null);
        buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        SetButtonEnable(m_GoCreatePowerButton, buildingData != null);
        SetButtonEnable(m_GoUpgradePowerButton, buildingData != null);
        // Puts the panel back at its parent's origin each time it opens.
        this.transform.localPosition = Vector3.zero;

        UpdateMailCount();
    }
    public override void OpenEX()
    {
        base.OpenEX();
    }
    public override void Close()
    {
        base.Close();
        // Resets the scale to 1 on every close, so the next open starts at full size.
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }
    public override void CloseEX()
    {
        Close();
    }
    void SetButtonEnable(tk2dUIItem button, bool isEnable)
    {
        // Disabled buttons are tinted gray and their tk2dUIItem is disabled; enabled ones go back
        // to white.
        tk2dSprite[] sprites = button.GetComponentsInChildren<tk2dSprite>();
        if (isEnable)
        {
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = Color.white;
            }
        }
        else
        {
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = Color.gray;
            }
        }
        button.enabled = isEnable;
    }
    void OnRankingButtonClick(tk2dUIItem clickedUIItem)
    {        
        // The argument false is passed to CheckCanUsePVP; when the check fails, a message box is
        // shown and nothing is downloaded. The panel stays open in both cases.
        if (!Singleton<GUIPVE>.instance.CheckCanUsePVP(false))
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1057), GameDataDB.StrID(1056), ENUM_MessageBoxType.OK);
            return;
        }

        Project2App.instance.m_RankSystem.DownLoadRankData();

        // Sends an analytics event tagged with the player's level as a string.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
        Project2App.instance.m_TalkingDataManager.OnEvent("EnterRankMenu", parameters);
    }

    void OnGoBarrackButtonClick(tk2dUIItem clickedUIItem)
    {
        Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
        CloseShortcutPanel(null);
    }

    void OnGoPracticeButtonClick(tk2dUIItem clickedUIItem)
    {
        // Practice needs at least one of item 13001; the panel closes whether or not combat is
        // started.
        if (!Project2App.instance.roleSystem.GetRoleData().CheckItemEnough(13001, 1))
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1901), GameDataDB.StrID(1902), ENUM_MessageBoxType.OK);
        }
        else
        {
            int roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
            JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice, -1, roleDBID, 0ul, 0u, false);
        }
        CloseShortcutPanel(null);
    }

    void OnGoGuildButtonClick(tk2dUIItem clickedUIItem)
    {
        // Repeats the building check from Open, so the guild menu opens only when the guild
        // building exists.
        if (Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild) == null)
        {
            return;
        }
        Singleton<GUIGuildMenu>.instance.OpenEX();
        CloseShortcutPanel(null);
    }

    void OnGoCreatePowerButtonClick(tk2dUIItem clickedUIItem)
    {
        // m_ShowType must be set before OpenEX so the temple screen opens in the chosen mode.
        Singleton<GUITemple>.instance.m_ShowType = ENUM_TempleShowType.Create;        
        Singleton<GUITemple>.instance.OpenEX();        
        CloseShortcutPanel(null);
    }

    void OnGoUpgradePowerButtonClick(tk2dUIItem clickedUIItem)
    {
        Singleton<GUITemple>.instance.m_ShowType = ENUM_TempleShowType.Upgrade;
        Singleton<GUITemple>.instance.OpenEX();
        CloseShortcutPanel(null);
    }

    void OnGoMailButtonClick(tk2dUIItem clickedUIItem)
    {
        Singleton<GUIMessage>.instance.JumpToMessage(-1);
        CloseShortcutPanel(null);
    }

    void CloseShortcutPanel(tk2dUIItem clickedUIItem)
    {
        Close();
    }
    
    void OnOptionButtonDown(tk2dUIItem clickedUIItem)
    {
        Singleton<GUIOption>.instance.OpenEX();

        if (Project2App.instance.GameVersion != ENUM_GameVersion.ENUM_GameVersion_Develop)
        {
            if (Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == ENUM_OpenIDType.ENUM_OpenID_Facebook)
            {
                if (!Project2App.instance.FacebookSys.IsLoggedIn())
                {
                    Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1823));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1841));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnUnbindOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnUnbindCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                }
            }
        }
        CloseShortcutPanel(null);
    }

    void OnUnbindOKClick(tk2dUIItem clickedUIItem)
    {
        JsonSlot_AccountManager.RemoveBindOpenID();
    }

    void OnUnbindCancelClick(tk2dUIItem clickedUIItem)
    {       
    }

    void SetButtonText(tk2dUIItem button, int strID)
    {
        // Tries a TextMesh caption first; if there is none, it writes to a TextMeshPro caption on
        // the same child.
        TextMesh text = button.transform.Find("ButtonGraphic/Caption").GetComponent<TextMesh>();
        if (text != null)
        {
            text.text = GameDataDB.StrID(strID);
            return;
        }

        button.transform.Find("ButtonGraphic/Caption").GetComponent<TextMeshPro>().text = GameDataDB.StrID(strID);
    }

    void UpdateMailCount()
    {
        // The badge shows only when there are new mails. For example, a count of 0 hides it, and a
        // count of 3 shows "3".
        int count = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewMailCount();

        GameObject mailCount = m_GoMailButton.transform.Find("UnreadMessageCount").gameObject;
        mailCount.SetActive(count > 0);
        mailCount.transform.Find("Count").GetComponent<TextMeshPro>().text = count.ToString();
    }
}
