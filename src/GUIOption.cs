/*
 * Drives the options menu: music and sound toggles and sliders, language choice, Facebook binding,
 * support links, server details and logout. Open copies the saved audio settings into the
 * controls, and Close writes them back and saves. Toggle and slider events apply mute and volume
 * to the game at once. A language change is saved only by the close button, which then forces a
 * logout. Facebook binding goes through the shared GUIOKCancelBox: its OK starts a login, and
 * Update then repeats every 0.1 seconds until the bound ID becomes nonzero or the login fails.
 */
using System.Collections.Generic;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/OptionMenu")] //註冊生成物件。
public class GUIOption : Singleton<GUIOption>
{
    public tk2dUIItem m_CloseButton;
    public GameObject m_InputMaskCollider;

    //遊戲音樂
    public TextMesh m_MusicText;
    public tk2dUIToggleControl m_MusicToggleControl;
    public tk2dUIScrollbar m_MusicScrollbar;
    public tk2dUIProgressBar m_MusicProgressBar;

    //遊戲音效
    public TextMesh m_SoundText;
    public tk2dUIToggleControl m_SoundToggleControl;
    public tk2dUIScrollbar m_SoundScrollbar;
    public tk2dUIProgressBar m_SoundProgressBar;

    //遊戲語言
    public TextMesh m_LanguageText;
    public ScrollDownMenu m_LanguageScrollDownMenu;
    /// <summary>
    /// OnCloseButtonClick compares this with the saved language to decide whether to store it and
    /// log out.
    /// </summary>
    ENUM_LanguageType m_Language;
    public ENUM_LanguageType LanguageType
    {
        get
        {
            return m_Language;
        }
        // The enum value doubles as the menu index. Value 0 selects the first entry (text 1810)
        // and value 1 the second (text 1811), in the order Awake fills m_LanguageList.
        set
        {
            m_Language = value;
            m_LanguageScrollDownMenu.SetSelectedText((int)m_Language);         
        }
    }

    List<string> m_LanguageList = new List<string>();

    //FB
    public TextMesh m_SocialTitle;
    public tk2dUIItem m_FbButton;
    public tk2dSprite m_FbIcon;
    public tk2dSprite m_FbButtonSprite;
    public TextMesh m_FbStatusText;
    public SmartTextMesh m_SocialNoteText;


    public tk2dUIItem m_PrivacyButton;
    public TextMesh m_PrivacyText;
    public tk2dUIItem m_CustomerServiceButton;
    public TextMesh m_CustomerServiceText;
    public tk2dUIItem m_FbFanButton;
    public TextMesh m_FbFanText;
    public tk2dUIItem m_MoreAppButton;
    public TextMesh m_MoreAppText;
    public UserHeadPicture headPicture;


    public tk2dUIItem m_LogOutButton;
    public TextMesh m_LogOutButtonText;
    public TextMesh m_serverName;
    public TextMesh m_IPAddress;
    public TextMesh m_account;
    public TextMesh m_DeviceID;
    public TextMesh m_SupportCodeText;

    protected virtual void Awake()
    {
        //多國語檔設定
        m_MusicText.text = GameDataDB.StrID(1801);
        m_SoundText.text = GameDataDB.StrID(1802);
        m_LanguageText.text = GameDataDB.StrID(1806);
        m_LogOutButtonText.text = GameDataDB.StrID(1803);

        //加入語言選項
        for (int i = 0; i < 2; i++)
        {
            m_LanguageList.Add(GameDataDB.StrID(1810 + i));
        }
        m_LanguageScrollDownMenu.SetDataToShow(m_LanguageList);

        m_SocialTitle.text = GameDataDB.StrID(1807);
        m_FbStatusText.text = GameDataDB.StrID(1808);
        m_SocialNoteText.UnwrappedText = GameDataDB.StrID(1820);

        m_FbButton.OnClickUIItem += OnFbButtonClick;

        m_PrivacyButton.OnClickUIItem += OnPrivacyButtonClick;
        m_CustomerServiceButton.OnClickUIItem += OnCustomerServiceButtonClick;
        // Bound straight to the Facebook system, with no handler of the menu's own.
        m_FbFanButton.OnClickUIItem += Project2App.instance.FacebookSys.FBOpenFanPage;
        m_MoreAppButton.OnClickUIItem += OnMoreAppButtonClick;

        //設定圖文資訊
        m_PrivacyText.text = GameDataDB.StrID(1840);
        m_PrivacyText.GetComponent<MitShadowText>().UpdateFont();

        m_CustomerServiceText.text = GameDataDB.StrID(1843);
        m_CustomerServiceText.GetComponent<MitShadowText>().UpdateFont();

        m_FbFanText.text = GameDataDB.StrID(1844);
        m_FbFanText.GetComponent<MitShadowText>().UpdateFont();

        m_MoreAppText.text = GameDataDB.StrID(1842);
        m_MoreAppText.GetComponent<MitShadowText>().UpdateFont();

        // Role data is used without a null check, so it must exist before the menu is first
        // created.
        S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();

        //加上角色SupportCode
        m_SupportCodeText.text = "Support Code:" + roleData.accountData.supportCode;
        m_SupportCodeText.GetComponent<MitOutlineText>().UpdateFont();
    }

    // Use this for initialization
    void Start()
    {
        InitPos();

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_LogOutButton.OnClickUIItem += OnLogOutButtonClick;

        m_MusicToggleControl.OnToggle += OnMusicToggleControlButtonToggle;
        m_SoundToggleControl.OnToggle += OnSoundToggleControlButtonToggle;
        m_MusicScrollbar.OnScroll += OnMusicScrollbarScroll;
        m_SoundScrollbar.OnScroll += OnSoundScrollbarScroll;

        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        //單機版關閉不需要的選單
        if (Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Online)
        {
            m_serverName.gameObject.SetActive(true);
            m_IPAddress.gameObject.SetActive(true);
            m_account.gameObject.SetActive(true);
            m_DeviceID.gameObject.SetActive(true);
            m_LogOutButton.gameObject.SetActive(true);
        }
        else
        {
            m_serverName.gameObject.SetActive(false);
            m_IPAddress.gameObject.SetActive(false);
            m_account.gameObject.SetActive(false);
            m_DeviceID.gameObject.SetActive(false);
            m_LogOutButton.gameObject.SetActive(false);
        }

        // Shows the saved language in the drop-down; InitNowClickID is called only after the
        // selection has been set.
        LanguageType = Project2App.GetGameSystemData().languageType;
        m_LanguageScrollDownMenu.m_ScrollListDynamicListController.InitNowClickID();
    }

    /// <summary>
    /// Runs every frame and also on the 0.1 second repeat started by OnFbButtonClickCallback; both
    /// paths pump the Facebook system. Once BindedOpenID is nonzero the repeat is cancelled, while
    /// the per-frame calls continue.
    /// </summary>
    void Update()
    {
        Project2App.instance.FacebookSys.Update();
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID != 0)
        {
            if (IsInvoking("Update"))
                CancelInvoke("Update");
        }
    }

    public virtual void OpenEX()
    {
        gameObject.SetActive(true);

        // The social note is flagged and forced before base.OpenEX so that its text is laid out
        // when the menu appears.
        m_SocialNoteText.NeedsLayout = true;
        m_SocialNoteText.ForceUpdate();

        base.OpenEX();
    }

    public override void Open()
    {
        Project2App.instance.FacebookSys.Update();
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        // Saved audio values are loaded into the controls on every opening, so any unsaved control
        // state from an earlier visit is replaced.
        InitFromSaveData();

        Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);

        GetServerInfo();

        base.Open();

        UpdateFbButton();

        //單機版不用抓頭像
        if (Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Online)
        {
            // Online builds load the player's Facebook picture; offline builds hide the picture
            // object, and Open never shows it again.
            headPicture.SetFacebookID(FacebookLogin.GetPlayerProfile().Id);
        }
        else
        {
            headPicture.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Audio settings are persisted here: UIDataToSaveData writes the toggle and slider values and
    /// saves them. The close button that CloseEX disabled is enabled again for the next opening.
    /// </summary>
    public override void Close()
    {
        base.Close();

        m_CloseButton.enabled = true;

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        UIDataToSaveData();

        m_LanguageScrollDownMenu.ShowList(false);

        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }

    public override void CloseEX()
    {
        base.CloseEX();

        // Stays disabled until Close runs, so the button cannot fire twice.
        m_CloseButton.enabled = false;
    }

    //----------public function----------

    //讀取遊戲內原先的數值
    public void InitFromSaveData()
    {
        GameSystemData gameSystemData = Project2App.instance.m_GameDataManager.m_GameSystemData;
        // A missing system data object leaves the controls as they were.
        if (gameSystemData == null) return;

        //音樂
        m_MusicToggleControl.IsOn = !gameSystemData.bMusicMute;
        m_MusicScrollbar.Value = gameSystemData.MusicVol;
        m_MusicProgressBar.Value = gameSystemData.MusicVol;

        //音效
        m_SoundToggleControl.IsOn = !gameSystemData.bSoundMute;
        m_SoundScrollbar.Value = gameSystemData.SoundVol;
        m_SoundProgressBar.Value = gameSystemData.SoundVol;
    }

    //將UI內的數值存回遊戲設定資料
    public void UIDataToSaveData()
    {
        // Volumes are read from the scrollbars only; the progress bars are not read.
        GameSystemData gameSystemData = Project2App.instance.m_GameDataManager.m_GameSystemData;
        if (gameSystemData == null) return;

        gameSystemData.bMusicMute = !m_MusicToggleControl.IsOn;
        gameSystemData.MusicVol = m_MusicScrollbar.Value;

        gameSystemData.bSoundMute = !m_SoundToggleControl.IsOn;
        gameSystemData.SoundVol = m_SoundScrollbar.Value;

        Project2App.instance.m_GameDataManager.SaveData();
    }

    public void UpdateFbButton()
    {
        // Unbound (ID 0) shows the plain icon and text 1809. Bound shows the shine icon and text
        // 1808 and disables the button so binding cannot start again.
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == 0)
        {
            m_FbButtonSprite.SetSprite("Icon_facebook_2");
            m_FbStatusText.text = GameDataDB.StrID(1809);
        }
        else
        {
            m_FbButtonSprite.SetSprite("Icon_facebook_shine");
            m_FbStatusText.text = GameDataDB.StrID(1808);
            m_FbButton.enabled = false;
        }
    }





    //----------button event----------

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        // Only a changed language leads to saving here. It is stored, sent through RoleSetValue as
        // its int value and saved, the audio settings are saved too, and the game logs out. With
        // the language unchanged, only CloseEX runs.
        CloseEX();

        if (m_Language != Project2App.GetGameSystemData().languageType)
        {
            Project2App.GetGameSystemData().languageType = m_Language;
            JsonSlot_RoleSync.RoleSetValue(ENUM_RoleSyncType.ENUM_RoleSyncType_LanguageType, (int)m_Language);

            Project2App.instance.m_GameDataManager.SaveData();
            UIDataToSaveData();
            Project2App.instance.GameLogOut(true);
        }
    }

    public void OnFbButtonClick(tk2dUIItem uiItem)
    {
        ShowBindFBMessage();
    }

    /// <summary>
    /// The box drops its OK handlers after an OK click, so each call registers this one again; no
    /// cancel handler is added.
    /// </summary>
    public void ShowBindFBMessage()
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1832));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1845));

        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnFbButtonClickCallback);

        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    /// <summary>
    /// The login is skipped when an ID is already bound; the success and fail callbacks finish the
    /// binding or stop the polling.
    /// </summary>
    void ConfirmBindFB(tk2dUIItem uiItem)
    {
        //如果蛋還沒被綁定
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == 0)
        {
            Project2App.instance.FacebookSys.FBLoginFacebook(FacebookLoginSuccess, FacebookLoginFail);

            Debug.Log("開始登入Facebook");
        }
    }

    //----------OKBox----------
    public void OnFbButtonClickCallback(tk2dUIItem uiItem)
    {
        ConfirmBindFB(null);


        // First run comes after 0.1 seconds, then every 0.1 seconds. Update cancels it once
        // BindedOpenID is nonzero, and FacebookLoginFail cancels it on failure.
        InvokeRepeating("Update", 0.1f, 0.1f);
    }

    public void OnPrivacyButtonClick(tk2dUIItem uiItem)
    {
        Application.OpenURL(GameDataDB.StrID(1848));
    }

    public void OnCustomerServiceButtonClick(tk2dUIItem uiItem)
    {
        S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
        // No mail is opened when the role data or the current packing info is missing.
        if (roleData == null)
        {
            Debug.LogWarning("無法取得玩家角色資訊");
            return;
        }

        if (null == PackingInfoMgr.GetNowPackingInfo())
        {
            return;
        }

        VoxelBusters.NativePlugins.MailShareComposer mailComposer = new VoxelBusters.NativePlugins.MailShareComposer();


        mailComposer.Subject = GameDataDB.StrID(2501);

        // Body layout: text 2502 followed by the role name, a newline, text 2503 followed by the
        // support code, a newline, then text 2504 and a newline.
        mailComposer.Body = GameDataDB.StrID(2502);
        mailComposer.Body += roleData.baseRoleData.roleName;
        mailComposer.Body += "\n";
        mailComposer.Body += GameDataDB.StrID(2503);
        mailComposer.Body += roleData.accountData.supportCode;
        mailComposer.Body += "\n";
        mailComposer.Body += GameDataDB.StrID(2504);
        mailComposer.Body += "\n";

        mailComposer.IsHTMLBody = false;
        mailComposer.ToRecipients = new string[] { GameDataDB.StrID(1846) };

        VoxelBusters.NativePlugins.NPBinding.Sharing.ShowView(mailComposer);
    }

    public void OnMoreAppButtonClick(tk2dUIItem uiItem)
    {
        Application.OpenURL("market://search?q=pub:Pelmevel XL");
    }

    //----------logout----------
    void OnLogOutButtonClick(tk2dUIItem uiItem)
    {
        // Asks for confirmation in the shared box; only its OK leads to OnLogOutOKClick.
        Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(1703)));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1805));

        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnLogOutOKClick);

        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }
    public void OnLogOutOKClick(tk2dUIItem uiItem)
    {
        // Auto login is cleared, and Facebook logs out if logged in, before GameLogOut runs.
        Project2App.instance.m_GameDataManager.m_GameSystemData.bAutoLogin = false;

        if (Project2App.instance.FacebookSys.IsLoggedIn())
        {
            Project2App.instance.FacebookSys.FBLogoutFacebook();
        }
        Project2App.instance.GameLogOut(true);
    }

    //----------toggle control event----------
    void OnMusicToggleControlButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
        // Toggle on means unmuted.
        if (toggledUIToggleButton.IsOn)
            Project2App.instance.SetBGMusicMute(false);
        else
            Project2App.instance.SetBGMusicMute(true);
    }

    void OnSoundToggleControlButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
        // The sound toggle governs background sound, effect sound and the tk2d UI audio source
        // together.
        if (toggledUIToggleButton.IsOn)
        {
            Project2App.instance.SetBGSoundMute(false);
            Project2App.instance.SetEffectSoundMute(false);

            tk2dUIAudioManager.Instance.GetComponent<AudioSource>().mute = false;
        }
        else
        {
            Project2App.instance.SetBGSoundMute(true);
            Project2App.instance.SetEffectSoundMute(true);

            tk2dUIAudioManager.Instance.GetComponent<AudioSource>().mute = true;
        }
    }

    //----------scroll bar event----------
    void OnMusicScrollbarScroll(tk2dUIScrollbar scrollableBar)
    {
        Project2App.instance.SetBGMusicVolume(scrollableBar.Value);
    }

    void OnSoundScrollbarScroll(tk2dUIScrollbar scrollableBar)
    {
        // A single slider value drives all three sound volumes.
        Project2App.instance.SetBGSoundVolume(scrollableBar.Value);
        Project2App.instance.SetEffectSoundVolume(scrollableBar.Value);

        tk2dUIAudioManager.Instance.GetComponent<AudioSource>().volume = scrollableBar.Value;
    }

    void GetServerInfo()
    {
        // Reads the resource ConnectSetting as XML. The name in OperatorSetting's
        // ConnectSettingURL picks a descendant of LoadFromWebServer whose URL is the address: for
        // the name Alpha, the lookup is LoadFromWebServer, then Alpha, then URL. If the resource
        // or a checked node is missing the method returns early, and all four labels, account and
        // device ID included, stay unchanged.
        TextAsset config = (TextAsset)Resources.Load("ConnectSetting", typeof(TextAsset));
        if (config == null)
            return;

        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // With no resolver, external resources that the XML references are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(config.text);

        System.Xml.XmlNode node = doc.SelectSingleNode("descendant::OperatorSetting");
        if (null == node)
            return;

        string serverName = node.SelectSingleNode("descendant::ConnectSettingURL").InnerText;

        node = doc.SelectSingleNode("descendant::LoadFromWebServer");
        if (null == node)
            return;

        // The server name is used as an element name inside the XPath query.
        System.Xml.XmlNode childNode = node.SelectSingleNode("descendant::" + serverName);
        if (null == childNode)
            return;

        string serverIP = childNode.SelectSingleNode("descendant::URL").InnerText;

        m_serverName.text = "伺服器:" + serverName;
        m_IPAddress.text = "IP位址:" + serverIP;
        m_account.text = "帳號:" + Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        m_DeviceID.text = "裝置ID:" + SystemInfo.deviceUniqueIdentifier;
    }

    void FacebookLoginSuccess(string facebookID, string facebookName)
    {
        // Binds the Facebook ID to the account and keeps it on the temporary role data;
        // BindedOpenID, which the repeating Update polls, is not set here.
        JsonSlot_AccountManager.BindOpenID(ENUM_OpenIDType.ENUM_OpenID_Facebook, facebookID);
        Project2App.instance.roleSystem.GetRoleData().tempRoleData.bindID = facebookID;
    }

    void FacebookLoginFail()
    {
        // Shows an error box and stops the 0.1 second polling.
        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1830), GameDataDB.StrID(1828), ENUM_MessageBoxType.OK);
        if (IsInvoking("Update"))
            CancelInvoke("Update");
    }
}
