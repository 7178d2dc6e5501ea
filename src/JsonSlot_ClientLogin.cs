/*
 * Sends the account and login requests and handles their four replies. Each static sender fills a
 * request and passes it either to SendToPolicy or to send. All senders except ChangeServerLogin
 * then show the wait-for-server overlay, and every registered reply handler closes it. The
 * retrieve-account reply branches on success and on OpenID type: Facebook, Google, Apple or other.
 * The create-account reply goes straight to LoginState. The login reply runs either LoginState's
 * success handler plus a combat history save, or its fault handler.
 */
using System;
using GameFramework;
using UnityEngine;
using Robot;

public class JsonSlot_ClientLogin : BaseHandler
{

    public JsonSlot_ClientLogin(NetGameApplication gameApplication)
        : base(gameApplication)
    {
    }

    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CheckOpenIDResult, typeof(JSONPG_StoC_CheckOpenIDResult), _JSONPG_StoC_CheckOpenIDResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RetrieveAccountResult, typeof(JSONPG_StoC_RetrieveAccountResult), _JSONPG_StoC_RetrieveAccountResult);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_CreateAccountResult, typeof(JSONPG_StoC_CreateAccountResult), _JSONPG_StoC_CreateAccountResult);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_LoginResult, typeof(JSONPG_StoC_LoginResult), _JSONPG_StoC_LoginResult);
    }

    /// <summary>
    /// The reply's fields are not read, so closing the wait overlay is the whole handling.
    /// </summary>
    private void _JSONPG_StoC_CheckOpenIDResult(object data)
    {
        GUIWaitServerResponse.instance.CloseEX();
    }

    /// <summary>
    /// Reports a failed retrieval according to the OpenID provider, or on success records the
    /// account name and continues per provider.
    /// </summary>
    private void _JSONPG_StoC_RetrieveAccountResult(object data)
    {
        // The overlay closes before any branching, so every outcome path starts with it hidden.
        GUIWaitServerResponse.instance.CloseEX();

        JSONPG_StoC_RetrieveAccountResult jsonPG_StoC_RetrieveAccountResult = data as JSONPG_StoC_RetrieveAccountResult;
        if (jsonPG_StoC_RetrieveAccountResult.emResult != ENUM_RetrieveAccount_Result.ENUM_RetrieveAccount_Success)
        {
            // A Facebook failure picks its message by result code, then logs out of any live
            // Facebook session.
            if (jsonPG_StoC_RetrieveAccountResult.emOpenIDType == ENUM_OpenIDType.ENUM_OpenID_Facebook)
            {
                string strDebugMessage = "";
                // RetrieveFail has its own message and title, while any other code shows the
                // generic error with its number placed into the 7106 template.
                if (jsonPG_StoC_RetrieveAccountResult.emResult == ENUM_RetrieveAccount_Result.ENUM_RetrieveAccount_RetrieveFail)
                {
                    strDebugMessage = GameDataDB.StrID(1824);
                    GUIMessageBox.instance.Show(strDebugMessage, GameDataDB.StrID(1823), ENUM_MessageBoxType.OK);
                }
                else
                {
                    strDebugMessage = GameDataDB.StrID(7104) + string.Format(GameDataDB.StrID(7106), (int)jsonPG_StoC_RetrieveAccountResult.emResult);
                    GUIMessageBox.instance.Show(strDebugMessage, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
                }

                // The logout follows either failure message, and happens only when Facebook
                // reports a session.
                if (Project2App.instance.FacebookSys.IsLoggedIn())
                {
                    Project2App.instance.FacebookSys.FBLogoutFacebook();
                }
            }
            else if (jsonPG_StoC_RetrieveAccountResult.emOpenIDType == ENUM_OpenIDType.ENUM_OpenID_Google)
            {
                // Google results go to EmailChooseMenu on both paths, with the last argument false
                // here and true on success.
                EmailChooseMenu.instance.RetrieveAccountResult(jsonPG_StoC_RetrieveAccountResult.strOpenID,
                    jsonPG_StoC_RetrieveAccountResult.strOpenID_FB, false);
            }
            else if (jsonPG_StoC_RetrieveAccountResult.emOpenIDType == ENUM_OpenIDType.ENUM_OpenID_Apple)
            {
                (Project2App.instance.GetGameStateByName("LoginState") as LoginState).LoginProcess();
            }
            else
            {
                (Project2App.instance.GetGameStateByName("LoginState") as LoginState).LoginProcess();
                // Unknown OpenID types restart LoginProcess, as Apple failures do, and also log
                // the type as an error.
                Debug.LogError("錯誤的 Openid " + jsonPG_StoC_RetrieveAccountResult.emOpenIDType);
            }
        }
        else
        {
            // Retrieve 成功，保存結果。登入遊戲時能直接為玩家準備好帳號
            Project2App.instance.roleSystem.GetRoleData().tempRoleData.retrievedAccountName = jsonPG_StoC_RetrieveAccountResult.strAccountName;

            // On Facebook success the player confirms in the OK/Cancel box, whose OK button runs
            // OnFBRetrieveAccountSuccess.
            if (jsonPG_StoC_RetrieveAccountResult.emOpenIDType == ENUM_OpenIDType.ENUM_OpenID_Facebook)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(1821)));
                // A non-empty role name fills the 1825 template with the name and castle level. An
                // empty one shows 1822 and drops the policy server connection.
                if (jsonPG_StoC_RetrieveAccountResult.strRoleName != "")
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1825), jsonPG_StoC_RetrieveAccountResult.strRoleName, jsonPG_StoC_RetrieveAccountResult.iCastleLv.ToString()));
                else
                {
                    Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1822));
                    Project2App.instance.serverSevice.DisconnectPolicyServer();
                }
                // The OK handler is set for both message variants, including the one that follows
                // the disconnect.
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Project2App.instance.roleSystem.OnFBRetrieveAccountSuccess);
                Project2App.instance.m_GUIOkCancelBoxZ = Singleton<GUIOKCancelBox>.instance.transform.position.z; //將原本的position z 備存
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                // After opening, the box moves to z = -490 with x and y unchanged, and its
                // previous z was saved in m_GUIOkCancelBoxZ just before.
                Singleton<GUIOKCancelBox>.instance.transform.position = new Vector3(Singleton<GUIOKCancelBox>.instance.transform.position.x, Singleton<GUIOKCancelBox>.instance.transform.position.y, -490);
            }
            else if (jsonPG_StoC_RetrieveAccountResult.emOpenIDType == ENUM_OpenIDType.ENUM_OpenID_Google)
            {
                EmailChooseMenu.instance.RetrieveAccountResult(jsonPG_StoC_RetrieveAccountResult.strOpenID,
                    jsonPG_StoC_RetrieveAccountResult.strOpenID_FB, true);
            }
            else if (jsonPG_StoC_RetrieveAccountResult.emOpenIDType == ENUM_OpenIDType.ENUM_OpenID_Apple)
            {
                // On Apple success, a bound Facebook OpenID is written to game data as the binding
                // and saved before the role system continues.
                if (!string.IsNullOrEmpty(jsonPG_StoC_RetrieveAccountResult.strOpenID_FB))
                {
                    Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
                    ZalleNo.Log(MsgLv.ENUM_Login, "有FB綁定 = {0}，設定讓登入時登入FB ", jsonPG_StoC_RetrieveAccountResult.strOpenID_FB);
                    Project2App.instance.m_GameDataManager.SaveData();
                }

                // This runs whether or not a Facebook binding was found.
                Project2App.instance.roleSystem.OnRetrieveAccountSuccess(ENUM_OpenIDType.ENUM_OpenID_Apple); 
            }
            else
            {
                (Project2App.instance.GetGameStateByName("LoginState") as LoginState).LoginProcess();
                // As on the failure path, an unknown type restarts LoginProcess and logs an error.
                Debug.LogError("錯誤的 Openid " + jsonPG_StoC_RetrieveAccountResult.emOpenIDType);
            }
        }
    }

    private void _JSONPG_StoC_CreateAccountResult(object data)
    {
        GUIWaitServerResponse.instance.CloseEX();

        JSONPG_StoC_CreateAccountResult jsonPG_StoC_CreateAccountResult = data as JSONPG_StoC_CreateAccountResult;
        // The int result is cast to ENUM_CreateAccount_Result and handed, with the account name,
        // to the static LoginState callback.
        LoginState.OnRequestCreateAccountReturn((ENUM_CreateAccount_Result)jsonPG_StoC_CreateAccountResult.emCreateAccountResult,
                                                jsonPG_StoC_CreateAccountResult.AccountName);
    }

    private void _JSONPG_StoC_LoginResult(object data)
    {
        ZalleNo.Log(MsgLv.ENUM_Login, "_JSONPG_StoC_LoginResult Start");

        GUIWaitServerResponse.instance.CloseEX();

        // The int code is cast to ENUM_PlayerLogin_Result, and only ENUM_PlayerLogin_Success takes
        // the success path.
        ENUM_PlayerLogin_Result result = (ENUM_PlayerLogin_Result)(data as JSONPG_StoC_LoginResult).LoginResult;

        if (result == ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Success)
        {
            LoginState loginState = Project2App.instance.GetGameStateByName("LoginState") as LoginState;
            // Without a LoginState the handler logs and returns early, so the closing log line is
            // skipped.
            if (loginState == null)
            {
                Debug.LogError("loginState == null!");
                return;
            }
            else
            {
                // LoginState's success handling runs first, and combat history is saved into role
                // data afterwards, only while connected to the game server.
                loginState.LoginSucessResultHandler();

                if (Project2App.instance.serverSevice.IsConnectToGameServer())
                {
                    Project2App.instance.m_CombatHistoryManager.SaveToPlayerRoleData();
                }
            }
        }
        else
        {
            // Every non-success code goes unchanged to the static LoginState fault handler.
            LoginState.LoginResultFaultHandler(result);
        }

        ZalleNo.Log(MsgLv.ENUM_Login, "_JSONPG_StoC_LoginResult End");
    }

    /// <summary>
    /// Asks the policy server about an OpenID, and the reply handler in this class only closes the
    /// overlay shown here.
    /// </summary>
    public static void CheckOpenID_FromPolicyServer(ENUM_OpenIDType openIDType, string openID)
    {
        JSONPG_CtoS_CheckOpenID jsonPG_CtoS_CheckOpenID = new JSONPG_CtoS_CheckOpenID();
        jsonPG_CtoS_CheckOpenID.strOpenID = openID;
        jsonPG_CtoS_CheckOpenID.emOpenIDType = openIDType;

        SwdServerService.SendToPolicy(jsonPG_CtoS_CheckOpenID); //跟政策伺服器取 OpenID
        GUIWaitServerResponse.instance.Show();
    }

    /// <summary>
    /// Builds the same request as RetrieveAccount_FromGameServer, and the two differ only in
    /// destination: SendToPolicy here, send there.
    /// </summary>
    public static void RetrieveAccount_FromPolicyServer(ENUM_OpenIDType openIDType, string openID)
    {
        JSONPG_CtoS_RetrieveAccount jsonPG_CtoS_RetrieveAccount = new JSONPG_CtoS_RetrieveAccount();
        jsonPG_CtoS_RetrieveAccount.strOpenID = openID;
        jsonPG_CtoS_RetrieveAccount.emOpenIDType = openIDType;

        SwdServerService.SendToPolicy(jsonPG_CtoS_RetrieveAccount); //跟政策伺服器取 OpenID
        GUIWaitServerResponse.instance.Show();
    }

    /// <summary>
    /// Game-server variant of the retrieve request, sent with send instead of SendToPolicy.
    /// </summary>
    public static void RetrieveAccount_FromGameServer(ENUM_OpenIDType openIDType, string openID)
    {
        JSONPG_CtoS_RetrieveAccount jsonPG_CtoS_RetrieveAccount = new JSONPG_CtoS_RetrieveAccount();
        jsonPG_CtoS_RetrieveAccount.strOpenID = openID;
        jsonPG_CtoS_RetrieveAccount.emOpenIDType = openIDType;

        SwdServerService.send(jsonPG_CtoS_RetrieveAccount); // 跟資料伺服器取 OpenID
        GUIWaitServerResponse.instance.Show();
    }

    /// <summary>
    /// The account name and password go into the request as given and are sent to the policy
    /// server.
    /// </summary>
    public static void CreateAccount(string AccontName, string Password)
    {
        JSONPG_CtoS_CreateAccount jsonPG_CtoS_CreateAccount = new JSONPG_CtoS_CreateAccount();
        jsonPG_CtoS_CreateAccount.AccontName = AccontName;
        jsonPG_CtoS_CreateAccount.Password = Password;

        SwdServerService.SendToPolicy(jsonPG_CtoS_CreateAccount); //跟政策伺服器申請 CreateAccount
        GUIWaitServerResponse.instance.Show();
    }

    /// <summary>
    /// Builds a normal-type login request from the given credentials, world SID, last time and the
    /// client's stored language.
    /// </summary>
    public static void LoginToGameServer(string name, string password, string sid, int worldid, DateTime lastDefCHTime)
    {
        ZalleNo.Log(MsgLv.ENUM_Login, "LoginToGameServer Start");

        JSONPG_CtoS_RequestLogin jsonPG_CtoS_RequestLogin = new JSONPG_CtoS_RequestLogin();
        jsonPG_CtoS_RequestLogin.Account = name;
        jsonPG_CtoS_RequestLogin.Password = password;
        jsonPG_CtoS_RequestLogin.SID = sid;
        jsonPG_CtoS_RequestLogin.emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
        // H gives an unpadded 24-hour hour while minutes and seconds are two digits, so the time
        // part reads 21:05:07 in the evening and 9:05:07 in the morning.
        jsonPG_CtoS_RequestLogin.LastDefCHTime = lastDefCHTime.ToString("yyyy-MM-dd H:mm:ss");
        // The language comes from the stored game system data, not from a parameter.
        jsonPG_CtoS_RequestLogin.emLanguageType = Project2App.GetGameSystemData().languageType;

        SwdServerService.send(jsonPG_CtoS_RequestLogin); //跟資料伺服器取 Login
        // After sending, GUILogin shows the 61 string with 0.5f as its second argument, and then
        // the wait overlay opens.
        GUILogin.instance.ShowMessage(GameDataDB.StrID(61), 0.5f);
        GUIWaitServerResponse.instance.Show();

        ZalleNo.Log(MsgLv.ENUM_Login, "LoginToGameServer End");
    }

    /// <summary>
    /// Sends a server-change login to the current server, and unlike the other senders it does not
    /// show the wait overlay.
    /// </summary>
    public static void ChangeServerLogin(string AccountName, string AuthCode, int RoleDBID)
    {
        JSONPG_CtoS_ChangeServerLogin jsonPG_CtoS_ChangeServerLogin = new JSONPG_CtoS_ChangeServerLogin();
        jsonPG_CtoS_ChangeServerLogin.AccountName = AccountName;
        jsonPG_CtoS_ChangeServerLogin.AuthCode = AuthCode;
        jsonPG_CtoS_ChangeServerLogin.RoleDBID = RoleDBID;

        SwdServerService.send(jsonPG_CtoS_ChangeServerLogin); //跟當前的資料伺服器 changeServerLogin
    }
}
