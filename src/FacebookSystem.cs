/*
 * Instance front end over FacebookLogin that runs the login sequence and turns SDK results into
 * game callbacks and message boxes. FBLoginFacebook stores the success and failure callbacks and
 * starts FBInit. FunctionFinish, registered by Initialize, receives every completion and advances
 * m_emFBLoginState, and Update acts on that state: after init it logs in or fetches the profile,
 * and after login it checks the session again. The GetPlayerInfo result passes the player's id and
 * name to the success callback and then requests installed friends. Initialize must run before any
 * request, and most query methods do nothing or return null or 0 unless CheckLogin passes.
 */
using System.Collections.Generic;
using UnityEngine;
using NPBinding = VoxelBusters.NativePlugins.NPBinding;
using Robot;

public class FacebookSystem
{
    /// <summary>
    /// FunctionFinish sets InitSuccess and LoginSuccess, and Update_FaceLoginState consumes them
    /// and returns to Wait.
    /// </summary>
    enum ENUM_FBLoginState { 
        Wait,
        InitSuccess,
        LoginSuccess,
    }
    public void Initialize()
    {
        //註冊成功登入Callback
        FacebookLogin.SetFBResultMessageCB(new FBResultMessage(ResultMessage));
        //註冊Function執行完成Callback
        FacebookLogin.SetFBFunctionFinishCB(new FBFunctionFinish(FunctionFinish));
    }
    public void Release()
    {

    }
    public bool IsLoggedIn()
    {
        return FacebookLogin.IsLoggedIn();
    }

    public void Update()
    {
        // The next login step therefore starts from this call rather than from inside the SDK
        // callback that reported the result.
        Update_FaceLoginState();
    }

    LoginFacebookSucces_Callback m_LoginSuccessCB = null;
    LoginFacebookFaile_Callback m_LoginFailCB = null;
    int m_LoginErrorTimes = 0;
    /// <summary>
    /// While true, a successful init stays in InitSuccess without logging in until the flag is
    /// cleared and Update runs again.
    /// </summary>
    bool m_NotAutoLoginAfterInit = false;
    ENUM_FBLoginState m_emFBLoginState = ENUM_FBLoginState.Wait;

    //////////////////////////////////////////////////
    //FB登入
    public void FBLoginFacebook(LoginFacebookSucces_Callback pSuccessCB, LoginFacebookFaile_Callback pFailCB)
    {
        Debug.Log("Facebook登入...");
        m_LoginSuccessCB = pSuccessCB;
        m_LoginFailCB = pFailCB;
        // Resetting these makes every explicit login continue on its own after init, even if
        // SetNotAutoLoginAfterInit(true) was called earlier.
        m_NotAutoLoginAfterInit = false;
        m_emFBLoginState = ENUM_FBLoginState.Wait;
        FacebookLogin.FBInit();
    }
    public void FBLogoutFacebook()
    {
        Debug.Log("Facebook登出");
        FacebookLogin.FBLogout();
    }
    public void FBFriendList(int Limit)
    {
        // Friend queries need both an SDK session and a fetched player Id; otherwise the call
        // returns with no callback at all.
        if (CheckLogin() == false)
            return;
        FacebookLogin.FBGetFriendList(Limit);
    }
    public void FBUserPicture(string FriendID)
    {
        if (CheckLogin() == false)
            return;
        FacebookLogin.FBGetUserPicture(FriendID);
    }
    public void FBAppInstalledFriend(int Limit)
    {
        if (CheckLogin() == false)
            return;
        FacebookLogin.FBGetAppInstalledFriend(Limit);
    }

    public void FBAppRequest(Facebook.Unity.FacebookDelegate<Facebook.Unity.IAppRequestResult> callBack)
    {
        if (CheckLogin() == false)
            return;
        FacebookLogin.FBAppRequest(callBack);
    }

    public void FBOpenFanPage(tk2dUIItem uiItem)
    {
        // The FB-liked achievement is completed only when the guide check passes, either the stage
        // check or the PVP refresh count (2 or more) holds, and its reward and finish stages are
        // both still 0.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(42) == true)
        {
            if (WelriNia.CheckIfStageCompleted(7) || Project2App.instance.m_GameDataManager.m_GameSystemData.GetPVPRefreshTimes() >= 2)
            {
                var achievement = Project2App.instance.roleSystem.GetRoleData().achievement;
                var nCurGotRewardStage = achievement.rewardStage[(int)ENUM_AchievementType.ENUM_Achievement_FBLiked];
                var nCurFinishStage = achievement.finishStage[(int)ENUM_AchievementType.ENUM_Achievement_FBLiked];
                if (nCurGotRewardStage == nCurFinishStage && nCurGotRewardStage == 0)
                {
                    JsonSlot_Achievement.CompleteAchievement(ENUM_AchievementType.ENUM_Achievement_FBLiked);
                }
            }
        }

        if (NPBinding.Sharing.IsFBShareServiceAvailable())
        {
            Application.OpenURL(string.Format("fb://page/{0}", GameDataDB.StrID(1852)));
        }
        else
        {
            Application.OpenURL(GameDataDB.StrID(1847));
        }
    }
    
    public FacebookRole GetPlayerProfile()
    {
        if (CheckLogin() == false)
            return null;
        return FacebookLogin.GetPlayerProfile();
    }

    public int GetFriendListCount()
    {
        if (CheckLogin() == false)
            return 0;
        return FacebookLogin.GetFriendListCount();
    }
    public List<string> GetAllFriendID()
    {
        if (CheckLogin() == false)
            return null;
        // Passes an empty id; the returned list holds every cached friend Id.
        return FacebookLogin.GetFriendID("");
    }
    public Dictionary<string, FacebookRole> GetFriendProfile()
    {
        if (CheckLogin() == false)
            return null;
        return FacebookLogin.GetFriendProfile();
    }
    public FacebookRole GetFriendProfileByID(string id)
    {
        if (CheckLogin() == false)
            return null;
        return FacebookLogin.GetFriendProfileByID(id);
    }

    public Texture GetUsetPictureByID(string id)
    {
        if (CheckLogin() == false)
            return null;
        // Reads the FBGetUserPicture cache, so it gives null until that id's picture has arrived.
        return FacebookLogin.FBGetUserPictureTexture(id);
    }

    //////////////////////////////////////////////////
    //登入成功與否Callback
    void ResultMessage(string Msg)
    {

    }

    public void Update_FaceLoginState()
    {
        switch (m_emFBLoginState)
        {
            case ENUM_FBLoginState.InitSuccess:
                if (m_NotAutoLoginAfterInit == false)
                {
                    // An existing session skips the login dialog and goes straight to the profile
                    // fetch.
                    if (FacebookLogin.IsLoggedIn() == false)
                    {
                        FacebookLogin.FBLogin();
                    }
                    else
                    {
                        FacebookLogin.FBGetPlayerProfile();
                    }
                    m_emFBLoginState = ENUM_FBLoginState.Wait;
                }
                break;
            case ENUM_FBLoginState.LoginSuccess:
                // AuthCallback reports Login success for any reply without an error, so the
                // session is checked again here. With no session, the user sees a message box and
                // the failure callback runs.
                if (FacebookLogin.IsLoggedIn() == false)
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(812), GameDataDB.StrID(1701), ENUM_MessageBoxType.OK);
                    if (m_LoginFailCB != null)
                    {
                        m_LoginFailCB();
                    }
                }
                else
                {
                    FacebookLogin.FBGetPlayerProfile();
                }
                // Returning to Wait makes each state act once per transition.
                m_emFBLoginState = ENUM_FBLoginState.Wait;
                break;
        }
    }

    void FunctionFinish(ENUM_FaceBookCmd emCmd, bool bResult, object Param)
    {
        ZalleNo.Log(MsgLv.ENUM_FB, "Facebook功能[" + emCmd + "]執行完成,執行結果[" + bResult.ToString() + "]");
        // Every failure goes to ShowFBError. Picture failures stay silent, and Init or Login
        // failures also invoke m_LoginFailCB.
        if (bResult == false)
        {
            ShowFBError(emCmd);
            if ((emCmd == ENUM_FaceBookCmd.Init || emCmd == ENUM_FaceBookCmd.Login) && m_LoginFailCB != null)
            {
                m_LoginFailCB();
            }
            return;
        }
        switch (emCmd)
        {
            //登入一開始,要Init成功才能登入
            //如果是登入過了,就直接Init成功
            case ENUM_FaceBookCmd.Init:
                // ActivateApp runs on every Init success, including the synchronous one when the
                // SDK was initialized earlier.
                FacebookLogin.ActivateApp();
                ZalleNo.Log(MsgLv.ENUM_FB, "FBInit成功:目前是否已經登入:" + FacebookLogin.IsLoggedIn().ToString());
                m_emFBLoginState = ENUM_FBLoginState.InitSuccess;
                break;
            case ENUM_FaceBookCmd.Login:
                m_emFBLoginState = ENUM_FBLoginState.LoginSuccess;
                break;
            //登入成功後,取得玩家的FB基本資料ID/Name
            case ENUM_FaceBookCmd.GetPlayerInfo:
                {
                    FacebookRole pUserInfo = FacebookLogin.GetPlayerProfile();
                    if (pUserInfo == null)
                    {
                        ShowError(GameDataDB.StrID(810));
                        return;
                    }
                    if (m_LoginSuccessCB != null)
                    {
                        // Success is delivered here, once a profile Id and Name exist, not when
                        // Login completes.
                        m_LoginSuccessCB(pUserInfo.Id, pUserInfo.Name);
                    }
                    // CheckLogin passes here because a profile Id is present, and the reply
                    // arrives as GetAppInstalledFriend.
                    FBAppInstalledFriend(100);
                }
                break;
            //取得玩家照片
            case ENUM_FaceBookCmd.GetPlayerPicture:
                break;
            //顯示自己好友列表/設定使用者名稱圖片
            case ENUM_FaceBookCmd.GetFriendList:
                break;
            //自己的好友照片-載入完成(GetFriendList時會FB_FriendList,這時候資料還不全)
            case ENUM_FaceBookCmd.GetFriendPicture:
                string FriendID = (string)Param;
                break;
            //好友中有安裝App的好友-載入完成(GetFriendList時會FB_FriendList,這時候資料還不全)
            case ENUM_FaceBookCmd.GetAppInstalledFriend:
                WelriNia.CheckFriendList();
                break;
            case ENUM_FaceBookCmd.AppRequest:
                break;
        }
    }

    bool CheckLogin()
    {
        //是否已經登入
        FacebookRole pUserInfo = FacebookLogin.GetPlayerProfile();
        // Requires both an SDK session and a non-empty player Id, so queries wait until
        // GetPlayerInfo has filled the profile.
        if (FacebookLogin.IsLoggedIn() == false ||
            pUserInfo == null ||
            pUserInfo.Id.Length <= 0)
        {
            return false;
        }
        return true;
    }
    //////////////////////////////////////////////////
    //錯誤訊息
    void ShowFBError(ENUM_FaceBookCmd emCmd)
    {
        // Each failing command maps to a string-table id inserted into format string 809. Picture
        // commands return early, so their failures show nothing, and a command not listed keeps
        // StrID 0.
        int StrID = 0;
        switch (emCmd)
        {
            case ENUM_FaceBookCmd.Login:
                StrID = 801;
                break;
            case ENUM_FaceBookCmd.Init:
                StrID = 802;
                break;
            case ENUM_FaceBookCmd.GetPlayerInfo:
                StrID = 803;
                break;
            case ENUM_FaceBookCmd.GetFriendList:
                StrID = 805;
                break;
            case ENUM_FaceBookCmd.GetAppInstalledFriend:
                StrID = 807;
                break;
            case ENUM_FaceBookCmd.AppRequest:
                StrID = 808;
                break;
            case ENUM_FaceBookCmd.GetPlayerPicture:
            case ENUM_FaceBookCmd.GetFriendPicture:
                return;
        }
        string FBErrorMsg = string.Format(GameDataDB.StrID(809), GameDataDB.StrID(StrID));
        Singleton<GUIMessageBox>.instance.Show(FBErrorMsg, GameDataDB.StrID(1701), ENUM_MessageBoxType.OK);
    }

    void ShowError(string Msg)
    {
        Singleton<GUIMessageBox>.instance.Show(Msg, GameDataDB.StrID(1701), ENUM_MessageBoxType.OK);
    }

    public void SetNotAutoLoginAfterInit(bool value)
    {
        // Affects only the next InitSuccess handling, and FBLoginFacebook resets it to false.
        m_NotAutoLoginAfterInit = value;
    }
}
