/*
 * Runs the login scene. On entry it checks network reachability and the policy-server setting,
 * then recovers an account through an OpenID, plays the opening battle, or starts a policy-server
 * login. The static methods form a callback chain. StartLogin either asks the policy server to
 * auto-create an account or logs in with stored credentials. OnRequestCreateAccountReturn saves a
 * new account and logs in on the open connection. OnJson_CheckVersionAndLogin checks versions and
 * connects to the game server named in the reply, using the login type, name and password kept in
 * static fields since the request.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using GameFramework;
using UnityEngine;
using Robot;

public class LoginState : SceneState
{
	/// <summary>
	/// Connection target for the game server, filled either from the policy server's reply or,
	/// without a policy-server IP, from the local server setting with WorldID 1.
	/// </summary>
	public class GameServer
	{
		public string ServerName;

		public string IP;

		public int Port;

		public int WorldID;
	}

	/// <summary>
	/// Written by LoginToPolicyServer and read back by OnJson_CheckVersionAndLogin when the policy
	/// server answers; static so the static callbacks can reach them.
	/// </summary>
	private static ENUM_LoginType m_LoginType;

	private static string m_Name;

	private static string m_Password;

	/// <summary>
	/// Cleared in begin and set by LoginSucessResultHandler, so IAP setup is attempted only on the
	/// first success after entering this state.
	/// </summary>
	public bool m_IsLoginSucess;

	public LoginState(string name, string sceneName, GameApplication gameApplication)
		: base(name, sceneName, gameApplication)
	{
	}

	public override void begin()
	{
		base.begin();
		m_IsLoginSucess = false;
		// Reachability is checked first so no connection setup starts while offline; the early
		// return skips the policy-server check.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_NoInternet;
			Project2App.instance.ChangeStateByLoading("DisconnectState");
			return;
		}
		PolicyServerSetting policyServerSetting = Project2App.instance.GetPolicyServerSetting();
		// A null IP or a zero State both count as no usable setting and lead to DisconnectState
		// with a different disconnect type than the offline case.
		if (policyServerSetting.ServerIP == null || policyServerSetting.State == 0)
		{
			Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_NoConnectSetting;
			Project2App.instance.ChangeStateByLoading("DisconnectState");
		}
		else
		{
			TryToRetrieveAccount();
		}
	}

	public void TryToRetrieveAccount()
	{
		// When the email choice menu needs to show, this method stops and starts no login.
		if (Singleton<EmailChooseMenu>.instance.CheckNeedShowMenu())
		{
			return;
		}
		// A stored account name skips OpenID recovery. Otherwise the platform picks the OpenID
		// source: the chosen Google email on Android, the local Apple ID on iPhone. Any other
		// platform logs in directly.
		if (!string.IsNullOrEmpty(Project2App.instance.m_GameDataManager.m_GameSystemData.AccountName))
		{
			LoginProcess();
			ZalleNo.Log(MsgLv.ENUM_AreaSys, "----------直接走登入流程，已有帳號 " + Project2App.instance.m_GameDataManager.m_GameSystemData.AccountName);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			CheckOpenIDExistAndRetrieveAccount(ENUM_OpenIDType.ENUM_OpenID_Google, Project2App.instance.m_GameDataManager.m_GameSystemData.ChooseGoogleEmail);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			CheckOpenIDExistAndRetrieveAccount(ENUM_OpenIDType.ENUM_OpenID_Apple, Project2App.instance.m_NowLocalAppleID);
		}
		else
		{
			ZalleNo.Log(MsgLv.ENUM_AreaSys, "----------非安卓以及IOS平台，直接走登入流程");
			LoginProcess();
		}
	}

	private void CheckOpenIDExistAndRetrieveAccount(ENUM_OpenIDType opneIDType, string openID)
	{
		// An empty ID falls back to the normal login; otherwise recovery is handed to Project2App
		// and this class starts no login here.
		if (string.IsNullOrEmpty(openID))
		{
			ZalleNo.Log(MsgLv.ENUM_AreaSys, "----------沒有允許權限，故不自動取回，走正常登入流程");
			LoginProcess();
		}
		else
		{
			Project2App.instance.TryToRetrieveAccount(opneIDType, openID);
		}
	}

	public void LoginProcess()
	{
		// Until the opening battle has been played, it is loaded and replayed instead of logging
		// in, and an open policy-server connection is dropped; none of the login branches below
		// run in that case.
		if (!Project2App.instance.m_GameDataManager.m_GameSystemData.IsOpenningBattlePlayed)
		{
			Project2App.instance.combatManager.LoadOpenningBattleData();
			Project2App.instance.combatManager.Replay(true, false);
			if (Project2App.instance.serverSevice.IsConnectToPolicyServer())
			{
				ZalleNo.Log(MsgLv.ENUM_AreaSys, "---------進行開場戰鬥，先與PolicyServer斷線");
				Project2App.instance.serverSevice.DisconnectPolicyServer();
			}
		}
		else
		{
			// With a nonzero GameVersion and a Facebook-bound account, the Facebook login is
			// started before the version switch; its success callback only fetches the player
			// profile.
			if (Project2App.instance.GameVersion != 0 && Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == ENUM_OpenIDType.ENUM_OpenID_Facebook)
			{
				Project2App.instance.FacebookSys.FBLoginFacebook(LoginFacebook_Success, null);
			}
			// Develop opens the manual account window when it exists, Australia starts the
			// automatic login, and any other version starts neither.
			switch (Project2App.instance.GameVersion)
			{
			case ENUM_GameVersion.ENUM_GameVersion_Develop:
				if (GUIAccountLogin.instance != null)
				{
					GUIAccountLogin.instance.OpenEX();
				}
				break;
			case ENUM_GameVersion.ENUM_GameVersion_Australia:
				StartLogin();
				break;
			}
			Project2App.Inittk2dUIAudioManager();
		}
	}

	public override void update()
	{
		base.update();
		// FacebookSys is ticked every frame while this state is active.
		Project2App.instance.FacebookSys.Update();
	}

	public override void end()
	{
		base.end();
	}

	public override void suspend()
	{
		Debug.Log("LoginState.suspend");
		base.suspend();
	}

	public override void resume()
	{
		Debug.Log("LoginState.resume");
		base.resume();
	}

	public static void StartLogin()
	{
		ZalleNo.Log(MsgLv.ENUM_Login, "開始登入.");
		// Only an empty string means no account yet and triggers auto-creation; any other name,
		// including null, goes to the normal login.
		if (Project2App.instance.m_GameDataManager.m_GameSystemData.AccountName == "")
		{
			RequestPolicyServerAutoCreateAccount();
		}
		else
		{
			LoginToPolicyServer(ENUM_LoginType.ENUM_LoginType_Normal, Project2App.instance.m_GameDataManager.m_GameSystemData.AccountName, Project2App.instance.m_GameDataManager.m_GameSystemData.Password, needConnect: true);
		}
	}

	public static void RequestPolicyServerAutoCreateAccount()
	{
		PolicyServerSetting policyServerSetting = Project2App.instance.GetPolicyServerSetting();
		// An empty IP only logs a warning: no request is sent, so no create-account reply follows.
		if (policyServerSetting.ServerIP.Length == 0)
		{
			Debug.LogWarning("無法取得PolicyServer的連線設定, 無法連線PolicyServer建立帳號.");
		}
		else if (Project2App.instance.serverSevice.IsConnectToPolicyServer())
		{
			// When already connected, the auto-create flag is set and the create request is sent
			// on the existing connection; otherwise the server info and flag are set before
			// ConnectToPolicyServer is called.
			ZalleNo.Log(MsgLv.ENUM_AreaSys, "---------自動創建新帳號修正: 若已經連結Policy先進行斷線再連線 !");
			Project2App.instance.serverSevice.SetPolicyServerAutoCreateAccount();
			JsonSlot_ClientLogin.CreateAccount("AUTO_CREATE", "1234");
		}
		else
		{
			ZalleNo.Log(MsgLv.ENUM_AreaSys, "向Policy Server請求自動創建新帳號.");
			Project2App.instance.serverSevice.SetPolicyServerConnectServerInfo(policyServerSetting.ServerIP, policyServerSetting.ServerPort);
			Project2App.instance.serverSevice.SetPolicyServerAutoCreateAccount();
			Project2App.instance.serverSevice.ConnectToPolicyServer();
		}
	}

	public static void OnRequestCreateAccountReturn(ENUM_CreateAccount_Result result, string accountName)
	{
		// The wait dialog closes for every result.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		if (result == ENUM_CreateAccount_Result.ENUM_CreateAccount_Success)
		{
			// On success the account is saved with the same fixed password passed to
			// CreateAccount, then login goes over the still-open policy connection (needConnect
			// false).
			Project2App.GetGameSystemData().AccountName = accountName;
			Project2App.GetGameSystemData().Password = "1234";
			Project2App.instance.m_GameDataManager.SaveData();
			if (Project2App.instance.GameVersion != 0)
			{
				FB.LogAppEvent("AccountCreateCompleted");
			}
			GameAppsFlyerManager.Instance.TrackCreateRole();
			LoginToPolicyServer(ENUM_LoginType.ENUM_LoginType_Normal, Project2App.GetGameSystemData().AccountName, Project2App.GetGameSystemData().Password, needConnect: false);
		}
		else
		{
			// Any failure drops the policy connection. The listed results show a general message
			// plus the numeric result formatted into StrID(7106), ServerShutdown has its own
			// message, and any other result leaves the message empty; confirming logs out.
			Project2App.instance.serverSevice.DisconnectPolicyServer();
			string message = "";
			switch (result)
			{
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_Failed:
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_NoDefaultSetting:
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_DBError:
			case ENUM_CreateAccount_Result.ENUM_CreatAccount_MissionFail:
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_AddItemFail:
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_CaptainFail:
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_HeroFail:
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_ShipFail:
			case ENUM_CreateAccount_Result.ENUM_CreateAccount_MainShipFail:
				message = GameDataDB.StrID(7102) + string.Format(GameDataDB.StrID(7106), (int)result);
				break;
			default:
				if (result == ENUM_CreateAccount_Result.ENUM_CreateAccount_ServerShutdown)
				{
					message = GameDataDB.StrID(7103);
				}
				break;
			}
			Singleton<GUIMessageBox>.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnCreateAccountFailed);
		}
	}

	/// <summary>
	/// Stores type, name and password for the reply handler. With needConnect it connects fresh
	/// from the policy setting, or, if that IP is empty, skips the policy server and connects to
	/// the game server from the local setting; without it, login is sent on the current connection.
	/// </summary>
	public static void LoginToPolicyServer(ENUM_LoginType loginType, string name, string password, bool needConnect)
	{
		m_LoginType = loginType;
		m_Name = name;
		m_Password = password;
		if (needConnect)
		{
			PolicyServerSetting policyServerSetting = Project2App.instance.GetPolicyServerSetting();
			if (policyServerSetting.ServerIP.Length == 0)
			{
				LoginGameServer_DebugMode(name, password);
				return;
			}
			if (Debug.isDebugBuild)
			{
				ZalleNo.Log(MsgLv.ENUM_Login, "登入Policy Server IP[" + policyServerSetting.ServerIP + "] Port[" + policyServerSetting.ServerPort + "]");
			}
			Project2App.instance.serverSevice.SetPolicyServerConnectServerInfo(policyServerSetting.ServerIP, policyServerSetting.ServerPort);
			Project2App.instance.serverSevice.SetPolicyServerNameAndPassword(loginType, name, password);
			Project2App.instance.serverSevice.ConnectToPolicyServer();
		}
		else
		{
			Project2App.instance.serverSevice.SetPolicyServerNameAndPassword(loginType, name, password);
			Project2App.instance.serverSevice.LoginToPolicyServer();
		}
	}

	public static void OnCreateAccountFailed(tk2dUIItem uiItem)
	{
		Project2App.instance.GameLogOut(true);
	}

	private static void LoginGameServer_DebugMode(string Name, string Password)
	{
		ServerSetting serverSetting = Project2App.instance.GetServerSetting();
		Debug.LogWarning("無法取得PolicyServer的設定資訊,使用預設連線資訊 ServerURL[" + serverSetting.ServerURL + "] Port[" + serverSetting.ServerPort + "]");
		// Built from the local server setting; the empty SID passed below matches the normal login
		// path.
		GameServer theGameServer = new GameServer
		{
			ServerName = "DevelopGameServer",
			IP = serverSetting.ServerURL,
			Port = serverSetting.ServerPort,
			WorldID = 1
		};
		LoginGameServer(theGameServer, Name, Password, "");
	}

	private static void LoginGameServer(GameServer TheGameServer, string name, string password, string SID)
	{
		// The role system gets the credentials before the game-server connection info is set and
		// ConnectGameServer is called.
		Project2App.instance.roleSystem.SetRoleNameAndPassword(name, password);
		Project2App.instance.serverSevice.SetGameServerConnectServerInfo(TheGameServer.IP, TheGameServer.Port, 0);
		Project2App.instance.serverSevice.SetGameServerNameAndPassword(name, password, SID, TheGameServer.WorldID);
		Project2App.instance.serverSevice.ConnectGameServer();
	}

	public static void OnJson_CheckVersionAndLogin(string ServerVersion_Android, string ServerVersion_IOS, int WorldID, string ServerName, string IP, int Port, string AccountName_ForOpenID, string SID)
	{
		// The policy connection is closed before the version check, so it is dropped whether or
		// not the check passes.
		Project2App.instance.serverSevice.DisconnectPolicyServer();
		// Only the Android server version is compared; the iOS version and AccountName_ForOpenID
		// are not read here.
		if (CheckVersion(ServerVersion_Android))
		{
			GameServer theGameServer = new GameServer();
			theGameServer.WorldID = WorldID;
			theGameServer.ServerName = ServerName;
			theGameServer.IP = IP;
			theGameServer.Port = Port;
			ZalleNo.Log(MsgLv.ENUM_NetWork, $"WorldID[{WorldID}] GameServer[{theGameServer.ServerName}] IP[{theGameServer.IP}] Port[{theGameServer.Port}]");
			// Only the Normal login type proceeds; any other type logs a warning and no
			// game-server connection is made.
			switch (m_LoginType)
			{
			case ENUM_LoginType.ENUM_LoginType_Normal:
				LoginGameServer(theGameServer, m_Name, m_Password, "");
				break;
			default:
				Debug.LogWarning("OnJson_CheckVersionAndLogin:未知的登入方式[" + m_LoginType + "]");
				break;
			}
		}
	}

	public void LoginSucessResultHandler()
	{
		ZalleNo.Log(MsgLv.ENUM_Login, "登入成功");
		if (GUIAccountLogin.instance != null)
		{
			GUIAccountLogin.instance.CloseEX();
		}
		// IAP is set up only when not yet initialized and no success has been recorded since
		// begin.
		if (!Project2App.instance.itemmallSystem.IsIAPInit() && !m_IsLoginSucess)
		{
			Project2App.instance.itemmallSystem.InitIAP();
		}
		m_IsLoginSucess = true;
	}

	public static void LoginResultFaultHandler(ENUM_PlayerLogin_Result emResult)
	{
		// Results not listed below keep this prefix plus code; each listed case replaces it
		// entirely.
		string message = GameDataDB.StrID(10) + $" {(int)emResult}:";
		switch (emResult)
		{
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Failed:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_AlreadyLogin:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_ErrorOption:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_AccountNotUse:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_AccountOnGameServer:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Systemdisable:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_ExpendBillionFail:
			message = GameDataDB.StrID(7105);
			break;
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_LoginDuplicate_AccountLock:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_LoginDuplicate_CliLock:
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_LoginDuplicate_DBLock:
			message = GameDataDB.StrID(25);
			break;
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_ServerShutdown:
			message = GameDataDB.StrID(56);
			break;
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_ConnectionsFull:
			message = GameDataDB.StrID(32);
			break;
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_AccountNotExist:
			message = GameDataDB.StrID(22);
			break;
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_PasswordError:
			message = GameDataDB.StrID(24);
			break;
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Banned:
			message = GameDataDB.StrID(26);
			break;
		case ENUM_PlayerLogin_Result.ENUM_PlayerLogin_LoginLockEnable:
			message = GameDataDB.StrID(50);
			break;
		}
		// Results whose enum value lies between Failed and Exit inclusive get their numeric code
		// appended through StrID(7106).
		if (emResult >= ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Failed && emResult <= ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Exit)
		{
			message += string.Format(GameDataDB.StrID(7106), (int)emResult);
		}
		Debug.LogWarning(message);
		// Auto login is switched off before the box is shown, and the box is shown with
		// needDisconnect set.
		Project2App.instance.m_GameDataManager.m_GameSystemData.bAutoLogin = false;
		Singleton<GUIMessageBox>.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnLoginFaultBtn, needDisconnect: true);
	}

	public static void OnLoginFaultBtn(tk2dUIItem uiItem)
	{
		Project2App.instance.GameLogOut(true);
	}

	/// <summary>
	/// Two checks, each showing a message box and returning false on mismatch. On Android, the
	/// string-table entry at the area ID must equal the area version stored in MitApkConfig. On
	/// every platform, the server version must equal Project2ConfigReader.ClientVersion. The entry
	/// at area ID + 1 is the update URL that OnVersionFaultButtonClick also reads.
	/// </summary>
	private static bool CheckVersion(string serverVersion)
	{
		ZalleNo.Log(MsgLv.ENUM_Login, "Server Version: " + serverVersion);
		MitApkConfig holder = MitApkConfig.GetHolder();
		string text = GameDataDB.StrID(holder.GetOwnAreaID());
		string googlePlayURL = GameDataDB.StrID(holder.GetOwnAreaID() + 1);
		string text2 = $"--------------- nowAreaVerson = {text} , OldAreaVerson = {holder.GetOwnAreaVerson()} , nowGooglePlayURL = {googlePlayURL} ";
		ZalleNo.Log(MsgLv.ENUM_AreaSys, text2);
		if (Application.platform == RuntimePlatform.Android && text != holder.GetOwnAreaVerson())
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(399), GameDataDB.StrID(10), ENUM_MessageBoxType.OK, OnVersionFaultButtonClick);
			return false;
		}
		if (serverVersion != Project2ConfigReader.ClientVersion)
		{
			string str = string.Format(GameDataDB.StrID(1), Project2ConfigReader.ClientVersion, serverVersion);
			Singleton<GUIMessageBox>.instance.Show(str, GameDataDB.StrID(10), ENUM_MessageBoxType.OK, OnVersionFaultButtonClick);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Develop quits. Australia quits when there is no packing info or no update URL, otherwise
	/// opens the store page. Afterwards, and for any other version, the box is shown again with
	/// this same handler, so each click repeats this.
	/// </summary>
	private static void OnVersionFaultButtonClick(tk2dUIItem uiItem)
	{
		switch (Project2App.instance.GameVersion)
		{
		case ENUM_GameVersion.ENUM_GameVersion_Develop:
			Application.Quit();
			break;
		case ENUM_GameVersion.ENUM_GameVersion_Australia:
		{
			if (PackingInfoMgr.GetNowPackingInfo() == null)
			{
				Application.Quit();
				return;
			}
			string text = GameDataDB.StrID(MitApkConfig.GetHolder().GetOwnAreaID() + 1);
			if (text.Length == 0)
			{
				Debug.LogWarning("打包資訊中沒有設定GooglePlay的更新位置!");
				Application.Quit();
				return;
			}
			PluginSystem.OpenGooglePlay(text);
			break;
		}
		}
		Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(93), GameDataDB.StrID(10), ENUM_MessageBoxType.OK, OnVersionFaultButtonClick);
	}

	private void LoginFacebook_Success(string facebookID, string facebookName)
	{
		Project2App.instance.FacebookSys.GetPlayerProfile();
	}

	/// <summary>
	/// Returns null, so this scene supplies no music list.
	/// </summary>
	protected override List<string> getRequireMusics()
	{
		return null;
	}
}
