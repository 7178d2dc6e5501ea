/*
 * Drives the account-login panel. It fills button captions from the string table, wires the
 * inputs, toggle and buttons to handlers, and keeps the login button enabled only while both the
 * account and password fields hold text. Open first tries an automatic login from the persisted
 * GameSystemData, and shows the panel only when no login is started. Every login path ends in
 * LoginState.LoginToPolicyServer followed by ProcessSaveLoginSetting, which saves or wipes the
 * stored credentials depending on the save-account flag. The fields m_emLoginType, m_strAccount
 * and m_strPassword are the working copy shared between the inputs and the saved settings.
 */
using System;
using UnityEngine;

public class GUIAccountLogin : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the static accessor returns null until this component has awakened; an
	/// Awake on a later instance replaces it.
	/// </summary>
	protected static GUIAccountLogin _instance;

	/// <summary>
	/// Cached reference to the persisted settings object; the toggle, save and load paths all go
	/// through it, and the data manager's SaveData writes it out.
	/// </summary>
	private GameSystemData m_GameSystemData;

	/// <summary>
	/// Login type sent with the next server call and saved with the credentials;
	/// LoginFacebook_Success reuses whatever value it currently holds.
	/// </summary>
	private ENUM_LoginType m_emLoginType;

	private string m_strAccount;

	private string m_strPassword;

	private bool m_bFacebook_GameRuleReaded;

	public TextMesh m_AccountButtonText;

	public TextMesh m_PasswordButtonText;

	public GUITextInput m_AccountInput;

	public GUITextInput m_PasswordInput;

	public tk2dUIToggleControl m_SaveAccountToggleControl;

	public TextMesh m_SaveAccountText;

	public tk2dUIItem m_LoginButton;

	public TextMesh m_LoginButtonText;

	public tk2dSprite m_LoginDisableSprite;

	public tk2dUIItem m_InstantLoginButton;

	public TextMesh m_InstantLoginButtonText;

	public tk2dUIItem m_ExitButton;

	public TextMesh m_ExitButtonText;

	public tk2dSlicedSprite m_ExitDisableSprite;

	public tk2dUIItem m_RegisterButton;

	public TextMesh m_RegisterButtonText;

	public tk2dUIItem m_FBLoginButton;

	public TextMesh m_FBLoginButtonText;

	public tk2dUIItem m_AutoCreateButton;

	public TextMesh m_AutoCreateButtonText;

	public GameObject m_InputMaskCollider;

	public static GUIAccountLogin instance
	{
		get
		{
			return GUIAccountLogin._instance;
		}
	}

	protected virtual void Awake()
	{
		GUIAccountLogin._instance = this;
		// Requires Project2App and its data manager to exist before this component awakens.
		this.m_GameSystemData = Project2App.instance.m_GameDataManager.m_GameSystemData;

		this.m_LoginButtonText.text = GameDataDB.StrID(48);
		this.m_InstantLoginButtonText.text = GameDataDB.StrID(50);
		this.m_AccountButtonText.text = GameDataDB.StrID(46);
		this.m_PasswordButtonText.text = GameDataDB.StrID(47);
		this.m_ExitButtonText.text = GameDataDB.StrID(90);
		this.m_RegisterButtonText.text = GameDataDB.StrID(700);
		this.m_FBLoginButtonText.text = string.Empty;
		this.m_AutoCreateButtonText.text = GameDataDB.StrID(719);
	}

	private void Start()
	{
		// Sizes the mask collider to the full UI screen, so clicks outside the panel's controls
		// land on the mask.
		this.m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		this.m_SaveAccountToggleControl.IsOn = Project2App.instance.m_GameDataManager.m_GameSystemData.bSaveAccountName;
		this.m_SaveAccountToggleControl.OnToggle += new Action<tk2dUIToggleButton>(this.OnSaveAccountToggleButtonToggle);
		this.m_AccountInput.OnTextChange = new Action<GUITextInput>(this.OnAccountTextInputTextChange);
		this.m_PasswordInput.OnTextChange = new Action<GUITextInput>(this.OnPasswordInputTextChange);
		this.m_LoginButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnLoginButtonClick);
		this.m_InstantLoginButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnInstantLoginButtonClick);
		this.m_ExitButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnExitButtonClick);
		this.m_RegisterButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnRegisterButtonClick);
		this.m_FBLoginButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnFacebookLogin_Click);
		this.m_AutoCreateButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnAutoCreateBtn_Click);
		// The panel hides itself once wiring is done; it is shown again only through Open or
		// OpenEX.
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Handles Ctrl+V in IMGUI events and appends the clipboard text to whichever input has focus.
	/// The account field wins when both report focus, and the text always goes at the end, not at a
	/// caret position.
	/// </summary>
	private void OnGUI()
	{
		Event current = Event.current;

		if (this.m_AccountInput.IsFocus)
		{
			if (current.type == EventType.KeyDown && current.control && current.keyCode == KeyCode.V)
			{
				string pastedText = ClipboardHelper.clipBoard;
				this.m_AccountInput.Text += pastedText;
			}
		}
		else if (this.m_PasswordInput.IsFocus && current.type == EventType.KeyDown && current.control && current.keyCode == KeyCode.V)
		{
			string pastedText = ClipboardHelper.clipBoard;
			this.m_PasswordInput.Text += pastedText;
		}
	}

	private void Update()
	{
		// Keyboard handling is suspended while a message box is showing, and also when the
		// message-box singleton does not exist.
		if (Singleton<GUIMessageBox>.instance == null || Singleton<GUIMessageBox>.instance.gameObject.activeInHierarchy)
		{
			return;
		}
		//InputField狀態
		if (this.m_AccountInput.IsFocus)
		{
			// Enter or Tab in the account field moves focus to the password field instead of
			// submitting.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				this.m_AccountInput.SetFocus(false);
				this.m_PasswordInput.SetFocus();
				return;
			}
			if (Input.GetKeyDown(KeyCode.Tab))
			{
				this.m_AccountInput.SetFocus(false);
				this.m_PasswordInput.SetFocus();
				return;
			}
			// Any held key or click re-evaluates the login button, since typing may have emptied
			// or filled a field.
			if (Input.anyKey || Input.GetKeyDown(KeyCode.Mouse0))
			{
				this.RefreshLoginButton();
				return;
			}
		}
		else if (this.m_PasswordInput.IsFocus)
		{
			// Enter in the password field works as follows. With an empty account, focus jumps
			// back to the account field. With both fields filled, the login is submitted. With an
			// empty password, nothing happens.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				if (this.m_AccountInput.Text.Length == 0)
				{
					this.m_AccountInput.SetFocus();
					this.m_PasswordInput.SetFocus(false);
					return;
				}
				if (this.m_PasswordInput.Text.Length != 0)
				{
					this.m_PasswordInput.SetFocus(false);
					this.LoingServer_ByUI();
					return;
				}
			}
			else
			{
				if (Input.GetKeyDown(KeyCode.Tab))
				{
					this.m_AccountInput.SetFocus();
					this.m_PasswordInput.SetFocus(false);
					return;
				}
				if (Input.anyKey || Input.GetKeyDown(KeyCode.Mouse0))
				{
					this.RefreshLoginButton();
					return;
				}
			}
		}
		else
		{
			// With neither field focused, Enter submits whatever text is present, even an empty
			// field, because the login button's enabled state is not consulted here.
			if (Input.GetKeyDown(KeyCode.Mouse0))
			{
				this.RefreshLoginButton();
			}
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				this.LoingServer_ByUI();
			}
		}
	}

	/// <summary>
	/// Does nothing if the panel is already visible. If AutoLogin starts a login, the panel stays
	/// hidden; otherwise the button state is refreshed before the panel is shown.
	/// </summary>
	public virtual void Open()
	{
		if (base.gameObject.activeInHierarchy)
		{
			return;
		}

		//決定是否自動登入
		if (this.AutoLogin())
		{
			return;
		}

		this.RefreshLoginButton();
		base.gameObject.SetActive(true);
	}

	public virtual void OpenEX()
	{
		if (base.gameObject.activeInHierarchy)
		{
			return;
		}
		// Animates from 1.2x down to the current scale over 0.25 seconds. Close resets localScale
		// to 1, so a later ScaleFrom starts from the normal size.
		iTween.ScaleFrom(base.gameObject, iTween.Hash(new object[]
		{
			"x",
			1.2f,
			"y",
			1.2f,
			"time",
			0.25f,
			"easetype",
			iTween.EaseType.easeOutQuart
		}));
		this.Open();
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
		// Restores the login button collider that CloseEX disables for the length of its
		// animation.
		this.m_LoginButton.GetComponent<BoxCollider>().enabled = true;
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void CloseEX()
	{
		// Blocks login clicks during the 0.25-second scale-up; iTween then calls Close on this
		// game object, which re-enables the collider.
		this.m_LoginButton.GetComponent<BoxCollider>().enabled = false;
		iTween.ScaleTo(base.gameObject, iTween.Hash(new object[]
		{
			"x",
			1.2f,
			"y",
			1.2f,
			"time",
			0.25f,
			"easetype",
			iTween.EaseType.easeInQuart,
			"oncomplete",
			"Close",
			"oncompletetarget",
			base.gameObject
		}));
	}

	public ENUM_LoginType GetLoginType()
	{
		return this.m_emLoginType;
	}

	/// <summary>
	/// Copies the field text into the working fields before the server call, so
	/// ProcessSaveLoginSetting persists exactly what was sent.
	/// </summary>
	private void LoingServer_ByUI()
	{
		ZalleNo.Log(MsgLv.ENUM_Login, "一般帳號登入...", Array.Empty<object>());
		this.m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
		this.m_strAccount = this.m_AccountInput.Text;
		this.m_strPassword = this.m_PasswordInput.Text;
		LoginState.LoginToPolicyServer(this.m_emLoginType, this.m_strAccount, this.m_strPassword, true);
		this.ProcessSaveLoginSetting();
	}

	/// <summary>
	/// Uses the Facebook ID as both account and password. m_emLoginType is not set here, so the
	/// type sent is whatever was last loaded or assigned.
	/// </summary>
	private void LoginFacebook_Success(string FacebookID, string FacebookName)
	{
		Debug.Log("使用Facebook帳號[" + FacebookName + "]登入");
		this.m_strAccount = FacebookID;
		this.m_strPassword = FacebookID;
		LoginState.LoginToPolicyServer(this.m_emLoginType, this.m_strAccount, this.m_strPassword, true);
		this.ProcessSaveLoginSetting();
	}

	private void LoginFacebook_Fail()
	{
		this.ClearPassWord();
	}

	private bool AutoLogin()
	{
		return this.AutoLogin_ByUserData();
	}

	/// <summary>
	/// Loads the stored settings first. A non-normal type returns false with a warning. With
	/// save-account on, the stored values fill the inputs. An empty account or password returns
	/// false. A login is started, and true returned, only when bAutoLogin is also true. Example:
	/// account "a", password "b", save on and auto off fill the inputs and return false, so the
	/// panel shows.
	/// </summary>
	private bool AutoLogin_ByUserData()
	{
		if (this.m_GameSystemData.bAutoLogin)
		{
			ZalleNo.Log(MsgLv.ENUM_Login, "自動登入", Array.Empty<object>());
		}
		this.LoadLoginSetting();
		if (this.m_emLoginType != ENUM_LoginType.ENUM_LoginType_Normal)
		{
			Debug.LogWarning("AutoLogin_ByUserData:未知的登入方式[" + this.m_emLoginType + "]");
			return false;
		}
		if (this.m_GameSystemData.bSaveAccountName)
		{
			this.m_AccountInput.Text = this.m_strAccount;
			this.m_PasswordInput.Text = this.m_strPassword;
			this.RefreshLoginButton();
		}
		if (this.m_strAccount.Length == 0 || this.m_strPassword.Length == 0)
		{
			return false;
		}
		if (this.m_GameSystemData.bAutoLogin)
		{
			this.LoingServer_ByUI();
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true only when both the ID and the password in the server setting are non-empty and
	/// a normal login has been started with them.
	/// </summary>
	private bool AutoLogin_BySettingXML()
	{
		ServerSetting serverSetting = Project2App.instance.GetServerSetting();
		if (serverSetting.ID.Length > 0 && serverSetting.Password.Length > 0)
		{
			LoginState.LoginToPolicyServer(ENUM_LoginType.ENUM_LoginType_Normal, serverSetting.ID, serverSetting.Password, true);
			return true;
		}
		return false;
	}

	public void CheckLogout()
	{
		this.CheckLogout(false);
	}

	public void CheckLogout(bool DirectShow)
	{
	}

	private void CB_Logout(tk2dUIItem uiItem)
	{
		Project2App.instance.ExitApplication();
	}

	/// <summary>
	/// Clears the password in both the field and the working copy, then persists it.
	/// SaveLoginSetting also rewrites the current account and type. The login button ends up
	/// disabled because the password is now empty.
	/// </summary>
	public void ClearPassWord()
	{
		this.m_PasswordInput.Text = string.Empty;
		this.m_strPassword = string.Empty;
		this.SaveLoginSetting();
		this.RefreshLoginButton();
	}

	/// <summary>
	/// Called after each login request is sent. With save-account on, auto-login is armed and the
	/// credentials are saved. With it off, auto-login is cleared and the stored credentials are
	/// blanked. Both branches write to disk through SaveLoginSetting.
	/// </summary>
	public void ProcessSaveLoginSetting()
	{
		if (this.m_GameSystemData.bSaveAccountName)
		{
			this.m_GameSystemData.bAutoLogin = true;
			this.SaveLoginSetting();
		}
		else
		{
			this.m_GameSystemData.bAutoLogin = false;
			this.ClearLoginSetting();
		}
	}

	/// <summary>
	/// Resets the type to normal and blanks both credentials before persisting, so the next
	/// AutoLogin_ByUserData returns false at its empty check.
	/// </summary>
	public void ClearLoginSetting()
	{
		this.m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
		this.m_strAccount = string.Empty;
		this.m_strPassword = string.Empty;
		this.SaveLoginSetting();
	}

	/// <summary>
	/// A null argument leaves everything unchanged. Only the working fields change, not the input
	/// text, so RefreshLoginButton still reflects the inputs.
	/// </summary>
	public void SetLoginData_ForNewCreateAccount(string accountName, string password)
	{
		if (accountName == null || password == null)
		{
			return;
		}

		this.m_strAccount = accountName;
		this.m_strPassword = password;
		this.RefreshLoginButton();
	}

	/// <summary>
	/// The one place in this class that writes credentials back into GameSystemData;
	/// LoadLoginSetting is its inverse.
	/// </summary>
	private void SaveLoginSetting()
	{
		this.m_GameSystemData.emLoginType = this.m_emLoginType;
		this.m_GameSystemData.AccountName = this.m_strAccount;
		this.m_GameSystemData.Password = this.m_strPassword;
		Project2App.instance.m_GameDataManager.SaveData();
	}

	private void LoadLoginSetting()
	{
		this.m_emLoginType = this.m_GameSystemData.emLoginType;
		this.m_strAccount = this.m_GameSystemData.AccountName;
		this.m_strPassword = this.m_GameSystemData.Password;
	}

	/// <summary>
	/// Null inputs are tested before their Text is read. Either field missing or empty disables the
	/// button and shows the disable sprite.
	/// </summary>
	private void RefreshLoginButton()
	{
		if (this.m_AccountInput == null || this.m_AccountInput.Text == string.Empty || this.m_PasswordInput == null || this.m_PasswordInput.Text == string.Empty)
		{
			this.m_LoginButton.enabled = false;
			this.m_LoginDisableSprite.gameObject.SetActive(true);
			return;
		}
		this.m_LoginButton.enabled = true;
		this.m_LoginDisableSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Persists only the flag, and does so at once. Whether the credentials are kept is decided at
	/// the next login, in ProcessSaveLoginSetting.
	/// </summary>
	private void OnSaveAccountToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
	{
		GameDataManager m_GameDataManager = Project2App.instance.m_GameDataManager;
		if (toggledUIToggleButton.IsOn)
		{
			m_GameDataManager.m_GameSystemData.bSaveAccountName = true;
		}
		else
		{
			m_GameDataManager.m_GameSystemData.bSaveAccountName = false;
		}
		m_GameDataManager.SaveData();
	}

	private void OnAccountTextInputTextChange(GUITextInput uiItem)
	{
		this.RefreshLoginButton();
	}

	private void OnPasswordInputTextChange(GUITextInput uiItem)
	{
		this.RefreshLoginButton();
	}

	private void OnLoginButtonClick(tk2dUIItem uiItem)
	{
		this.LoingServer_ByUI();
		// Records the request time on GUILogin after the login call has been issued.
		GUILogin.instance.m_TimeStamp = Time.realtimeSinceStartup;
	}

	private void OnInstantLoginButtonClick(tk2dUIItem uiItem)
	{
		// Starts a login without sending the typed credentials or touching the saved settings.
		LoginState.StartLogin();
		GUILogin.instance.m_TimeStamp = Time.realtimeSinceStartup;
	}

	private void OnRegisterButtonClick(tk2dUIItem uiItem)
	{
		// Closes without animation before opening the registration panel.
		this.Close();
		Singleton<GUILoginAccountRegister>.instance.OpenEX();
	}

	private void OnGameRuleOk_Click_ForRegister(tk2dUIItem uiItem)
	{
		this.Close();
		Singleton<GUILoginAccountRegister>.instance.OpenEX();
	}

	public void OnFacebookLogin_Click(tk2dUIItem uiItem)
	{
		//執行FB登入
		Project2App.instance.FacebookSys.FBLoginFacebook(new LoginFacebookSucces_Callback(this.LoginFacebook_Success), new LoginFacebookFaile_Callback(this.LoginFacebook_Fail));
	}

	private void OnGameRuleOk_Click_ForFaceook(tk2dUIItem uiItem)
	{
		this.m_bFacebook_GameRuleReaded = true;
		Project2App.instance.FacebookSys.FBLoginFacebook(new LoginFacebookSucces_Callback(this.LoginFacebook_Success), new LoginFacebookFaile_Callback(this.LoginFacebook_Fail));
	}

	public void OnAutoCreateBtn_Click(tk2dUIItem uiItem)
	{
	}

	private void OnGameRuleOk_Click_ForAutoCreate(tk2dUIItem uiItem)
	{
	}

	private void OnExitButtonClick(tk2dUIItem uiItem)
	{
		// Exit asks for confirmation first; only the OK button of the box quits the application.
		Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(1703), Array.Empty<object>()));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnExitOKClick));
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	private void OnExitOKClick(tk2dUIItem uiItem)
	{
		Project2App.instance.ExitApplication();
	}
}
