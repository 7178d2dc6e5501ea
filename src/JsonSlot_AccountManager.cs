/*
 * Handles account-related game-server replies and sends the open-ID bind and unbind requests.
 * initServerHandler pairs each reply PacketID with its packet class and a handler. Each handler
 * casts the deserialized object and pushes its fields into Project2App state, the role system,
 * LoginState or message boxes. BindOpenID and RemoveBindOpenID open the wait-for-server dialog
 * after sending, and the matching result handlers close it first, so the dialog stays up until the
 * reply arrives. AutoBindOpenID chooses a Google or Apple bind by runtime platform and records the
 * bound ID in saved system data.
 */
using System;
using GameFramework;
using UnityEngine;
using Robot;

public class JsonSlot_AccountManager : BaseHandler
{
    #region Init
    public JsonSlot_AccountManager(NetGameApplication gameApplication) : base(gameApplication)
    {
    }
    /// <summary>
    /// The type given must be the class the handler casts to: a mismatch makes 'as' return null,
    /// and the handler then fails with NullReferenceException on its first field read.
    /// </summary>
    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GameServerInfo, typeof(JSONPG_StoC_GameServerInfo), this._JSONPG_StoC_GameServerInfo);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_AccountData, typeof(JSONPG_StoC_AccountData), this._JSONPG_StoC_AccountData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_LoadRoleDataResult, typeof(JSONPG_StoC_LoadRoleDataResult), this._JSONPG_StoC_LoadRoleDataResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleLoginData, typeof(JSONPG_StoC_RoleLoginData), this._JSONPG_StoC_RoleLoginData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BindOpenIDResult, typeof(JSONPG_StoC_BindOpenIDResult), this._JSONPG_StoC_BindOpenIDResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RemoveBindOpenIDResult, typeof(JSONPG_StoC_RemoveBindOpenIDResult), this._JSONPG_StoC_RemoveBindOpenIDResult);
    }
    #endregion

    #region ServerHandler
    private void _JSONPG_StoC_GameServerInfo(System.Object data)
    {
        JSONPG_StoC_GameServerInfo finalData = (data as JSONPG_StoC_GameServerInfo);
        LoginState.OnJson_CheckVersionAndLogin(finalData.Version_Android, finalData.Version_IOS, finalData.WorldID, finalData.ServerName, finalData.IP, finalData.Port, finalData.AccountID, finalData.SID);
    }
    private void _JSONPG_StoC_AccountData(System.Object data)
    {
        JSONPG_StoC_AccountData finalData = (data as JSONPG_StoC_AccountData);
        
        Project2App.instance.roleSystem.UpdateAccountData(finalData.iAccountDBID, 
                                                      finalData.emAccountType, 
                                                      finalData.strAccountName, 
                                                      finalData.uiSupportCode, 
                                                      finalData.iMaxRoleCount, 
                                                      finalData.iRoleSize, 
                                                      finalData.iMainPlayer);
        // Only PVE accounts get the two temporary values set, and this happens after
        // UpdateAccountData has stored the account fields.
        if (finalData.emAccountType == ENUM_AccountType.ENUM_AccountType_PVE)
        {
            Project2App.instance.roleSystem.SetTemp_PveTmpID();
            Project2App.instance.roleSystem.SetTemp_PveHardLv();
        }
    }
    private void _JSONPG_StoC_LoadRoleDataResult(System.Object data)
    {
        JSONPG_StoC_LoadRoleDataResult finalData = (data as JSONPG_StoC_LoadRoleDataResult);
        int iP8;

        // Success only logs a wait note; any other result shows a message box with the enum's
        // integer code formatted into text entry 7106.
        if (finalData.emResult == ENUM_LoadRoleDataResult.ENUM_LoadRoleDataRs_Success)
        {
            ZalleNo.Log("資料傳送中,請稍候");
        }
        else
        {
            string messageStr = "";
            messageStr = GameDataDB.StrID(7107);
            messageStr = messageStr + string.Format(GameDataDB.StrID(7106), (int)finalData.emResult);
            Singleton<GUIMessageBox>.instance.Show(messageStr, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        // The time zone is stored and the reset hour derived even when loading failed.
        Project2App.instance.m_ServerTimeZone = finalData.iTimeZone;
        // Reset hour is 24 minus the server hour offset, wrapped into 0..23 for offsets from -23
        // to 24. Offset 8 gives 16. Offset 0 gives 24, which % 24 turns into 0. Offset -5 gives
        // 29, which the first branch cuts to 5.
        iP8 = 24 - Project2App.instance.m_ServerTimeZone;

        if (iP8 > 24)
        {
            iP8 = iP8 - 24;
        }
        else
        {
            iP8 %= 24;
        }
        Project2App.instance.m_GameSysDailyResetHour = iP8;
    }

    private void _JSONPG_StoC_RoleLoginData(System.Object data)
    {
        JSONPG_StoC_RoleLoginData finalData = (data as JSONPG_StoC_RoleLoginData);

        Project2App.instance.roleSystem.UpdateRoleSimpleData(finalData.iAccountDBID, 
                                                                  finalData.iRoleDBID, 
                                                                  finalData.strRoleName, 
                                                                  finalData.iWorldID);
    }

    private void _JSONPG_StoC_BindOpenIDResult(System.Object data)
    {
        // Closes the dialog BindOpenID opened before anything else, including for the automatic
        // Google and Apple binds.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        JSONPG_StoC_BindOpenIDResult finalData = (data as JSONPG_StoC_BindOpenIDResult);

        // Any type other than Facebook is only logged, whatever the result; only Facebook results
        // reach the player.
        if (finalData.emOpenIDType != ENUM_OpenIDType.ENUM_OpenID_Facebook)
        {
            string strS = string.Format("----------系統自動綁定結果 opneIDType = {0}, emResult = {1}", finalData.emOpenIDType.ToString(), finalData.emResult.ToString());
            ZalleNo.Log(MsgLv.ENUM_Login, strS);
        }
        else
        { 
            if (finalData.emResult != ENUM_BindOpenIDResult.ENUM_BindOpenIDRs_Success)
            {
                // An ID already used by another account switches to retrieving that account from
                // the game server, using the ID held in tempRoleData.bindID, which is then cleared
                // to empty.
                if (finalData.emResult == ENUM_BindOpenIDResult.ENUM_BindOpenIDRs_OpenIDUsed)
                {
                    JsonSlot_ClientLogin.RetrieveAccount_FromGameServer(ENUM_OpenIDType.ENUM_OpenID_Facebook, Project2App.instance.roleSystem.GetRoleData().tempRoleData.bindID);
                    Project2App.instance.roleSystem.GetRoleData().tempRoleData.bindID = "";
                }
                else
                {
                    string messageStr = "";
                    messageStr = GameDataDB.StrID(7108);
                    messageStr = messageStr + string.Format(GameDataDB.StrID(7106), (int)finalData.emResult);
                    Singleton<GUIMessageBox>.instance.Show(messageStr, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
                    // Other failures show the result code and also end any open Facebook session.
                    if (Project2App.instance.FacebookSys.IsLoggedIn())
                    {
                        Project2App.instance.FacebookSys.FBLogoutFacebook();
                    }
                }
            }
            else
            {
                Project2App.instance.roleSystem.OnBindOpenIDSuccess();
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1827), GameDataDB.StrID(1826), ENUM_MessageBoxType.OK);
            }
        }
    }
    private void _JSONPG_StoC_RemoveBindOpenIDResult(System.Object data)
    {
        // Closes the dialog RemoveBindOpenID opened; failures show the result code, and success
        // calls OnRemoveBindOpenIDSuccess.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        JSONPG_StoC_RemoveBindOpenIDResult finalData = (data as JSONPG_StoC_RemoveBindOpenIDResult);

        if (finalData.emResult != ENUM_RemoveBindOpenIDResult.ENUM_RemoveBindOpenIDRs_Success)
        {
            string messageStr = "";
            messageStr = GameDataDB.StrID(7110);
            messageStr = messageStr + string.Format(GameDataDB.StrID(7106), (int)finalData.emResult);
           Singleton<GUIMessageBox>.instance.Show(messageStr, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            Project2App.instance.roleSystem.OnRemoveBindOpenIDSuccess();
        }
    }
    #endregion

    #region Utility
    /// <summary>
    /// Android binds the chosen Google email and iPhone binds the local Apple ID, each only while
    /// no ID of that kind is stored; other platforms bind nothing. m_PassChooseNow is cleared and
    /// data saved on every platform.
    /// </summary>
    public static void AutoBindOpenID()
    {

        ZalleNo.Log(MsgLv.ENUM_AreaSys, "Now PlatForm = " +  Application.platform.ToString() );
        if (Application.platform == RuntimePlatform.Android)
        {
            if (string.IsNullOrEmpty(Project2App.instance.m_GameDataManager.m_GameSystemData.BindGoogleOpenID))
            {
                JsonSlot_AccountManager.BindOpenID(ENUM_OpenIDType.ENUM_OpenID_Google, Project2App.instance.m_GameDataManager.m_GameSystemData.ChooseGoogleEmail);
                // The ID is stored before any result arrives. If the email is empty, BindOpenID
                // returns without sending and the stored value stays empty, so the next call tries
                // again.
                Project2App.instance.m_GameDataManager.m_GameSystemData.BindGoogleOpenID = Project2App.instance.m_GameDataManager.m_GameSystemData.ChooseGoogleEmail;
                Project2App.instance.m_GameDataManager.SaveData();
                ZalleNo.Log(MsgLv.ENUM_Login, "系統自動綁定GooglePlayID " + Project2App.instance.m_GameDataManager.m_GameSystemData.ChooseGoogleEmail );
                
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (string.IsNullOrEmpty(Project2App.instance.m_GameDataManager.m_GameSystemData.BindAppleOpenID))
            {
                JsonSlot_AccountManager.BindOpenID(ENUM_OpenIDType.ENUM_OpenID_Apple, Project2App.instance.m_NowLocalAppleID);
                Project2App.instance.m_GameDataManager.m_GameSystemData.BindAppleOpenID = Project2App.instance.m_NowLocalAppleID;
                Project2App.instance.m_GameDataManager.SaveData();
                ZalleNo.Log(MsgLv.ENUM_Login, "系統自動綁定AppleID " + Project2App.instance.m_NowLocalAppleID );
            }
        }
        Project2App.instance.m_GameDataManager.m_GameSystemData.m_PassChooseNow = false;
        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// Null or empty IDs are logged and dropped before anything is sent, so no wait dialog opens.
    /// Otherwise the request goes out through SwdServerService.send on the game-server connection,
    /// and the dialog stays until _JSONPG_StoC_BindOpenIDResult closes it.
    /// </summary>
    public static void BindOpenID(ENUM_OpenIDType openIDType, string openID)
    {
        if (string.IsNullOrEmpty(openID) == true)
        {
            ZalleNo.Log(MsgLv.ENUM_MainScene, "openID 是空的，不做自動綁定， openIDType = " + openIDType);
            return;
        }
        SwdServerService.send(
            new JSONPG_CtoS_BindOpenID()
            {
                emOpenIDType = openIDType,
                strOpenID = openID,
            });
        Singleton<GUIWaitServerResponse>.instance.Show();
    }

    /// <summary>
    /// The packet holds only its PKID; _JSONPG_StoC_RemoveBindOpenIDResult closes the wait dialog
    /// opened here.
    /// </summary>
    public static void RemoveBindOpenID()
    {
        SwdServerService.send(
            new JSONPG_CtoS_RemoveBindOpenID()
            {
            });
        Singleton<GUIWaitServerResponse>.instance.Show();
    }
    #endregion
}
