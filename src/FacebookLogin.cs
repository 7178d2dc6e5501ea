/*
 * Wraps the Facebook Unity SDK in static methods that initialize it, log in, and fetch the
 * player's profile and picture, friend lists and any user's picture, caching the results in static
 * fields. Each public request calls an FB API method. Its callback parses the reply with LitJson,
 * updates the caches, then reports through FunctionFinish, which passes the command, a success
 * flag and an optional parameter to the one registered FBFunctionFinish listener. DebugMsg passes
 * text to the FBResultMessage listener in the same way. If a listener is not registered first, its
 * notifications are dropped without notice. Every FBInit resets the player profile and the friend
 * dictionary, but the user-picture cache persists.
 */
using UnityEngine;
using Robot;

static public class FacebookLogin
{
    /// <summary>
    /// Only one listener is held for each kind of callback, and a later call replaces the earlier
    /// one.
    /// </summary>
    public static void SetFBResultMessageCB(FBResultMessage pMsgCB) { m_pMsgCB = pMsgCB; }
    public static void SetFBFunctionFinishCB(FBFunctionFinish pFinishCB) { m_pFinishCB = pFinishCB; }
    
    ////////////////////////////////////////////////////
    //初始化FB
    public static void FBInit()
    {
        // Emptying these caches means each init and login cycle rebuilds its data; m_pUserPicture
        // is not cleared, so user pictures fetched earlier stay cached.
        m_pPlayerProfile.Reset();
        m_pFriendProfile.Clear();

        // Once FB.Init has completed, later calls skip it and report Init success synchronously,
        // so the finish listener can run before FBInit returns.
        if (m_isFBInit)
        {
            OnInitComplete();
        }
        else
        {
            Facebook.Unity.FB.Init(OnInitComplete, OnHideUnity);
        }
    }

    static void OnInitComplete()
    {
        string DebugMsg = "FB.Init 成功 : 使用者是否登入 " + Facebook.Unity.FB.IsLoggedIn.ToString();
        // Recording this makes every later FBInit take the synchronous path above.
        m_isFBInit = true;
        FacebookLogin.DebugMsg(DebugMsg, true);
        FunctionFinish(ENUM_FaceBookCmd.Init, true);
    }

    private static void OnHideUnity(bool isGameShown)
    {
        // Passed to FB.Init as the visibility callback; it only logs the flag.
        DebugMsg("FB.Init 通知遊戲是否顯示:" + isGameShown.ToString(), true);
    }


    //////////////////////////////////////////////////
    //FB登入
    public static bool IsLoggedIn()
    {
        return Facebook.Unity.FB.IsLoggedIn;
    }

    public static void FBLogout()
    {
        Facebook.Unity.FB.LogOut();
    }

    public static void FBLogin()
    {
        if (IsLoggedIn())
        {
            Debug.Log("FBLogin:已經登入過了");
            FunctionFinish(ENUM_FaceBookCmd.Login, true);
        }
        Debug.Log("FBLogin:執行登入");

        var perms = new System.Collections.Generic.List<string>();
        perms.Add("public_profile");
        perms.Add("email");
        perms.Add("user_friends");
        // AuthCallback receives the outcome of this read-permission request and reports it as the
        // Login command.
        Facebook.Unity.FB.LogInWithReadPermissions(perms, AuthCallback);

    }
    
    private static void CallFBLoginForPublish()
    {
        var perms = new System.Collections.Generic.List<string>();
        perms.Add("publish_actions");
        Facebook.Unity.FB.LogInWithPublishPermissions(perms, AuthCallback);
    }


    private static void AuthCallback(Facebook.Unity.ILoginResult result)
    { 
        string DebugMsg = "";
        bool bLoginSuccess = false;
        // Only an SDK error counts as failure. A reply with no error and no session, the case
        // logged below as cancelled, is still reported as Login success, which is why
        // FacebookSystem checks IsLoggedIn again when it handles that result.
        if (result.Error != null)
        {
            DebugMsg = "登入錯誤:" + result.Error;
            bLoginSuccess = false;
        }
        else
        { 
            DebugMsg = "登入成功:" + result.RawResult+"\n";
            bLoginSuccess = true;
        }
        FacebookLogin.DebugMsg(DebugMsg, true);
        FunctionFinish(ENUM_FaceBookCmd.Login, bLoginSuccess);
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            Debug.Log(aToken.UserId);

            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }
    //////////////////////////////////////////////////
    //取得玩家FB基本資料
    public static void FBGetPlayerProfile()
    {
        Debug.Log("FBGetPlayerProfile是否已經登入:" + IsLoggedIn().ToString());
        // An Id already present means the profile was fetched before, so GetPlayerInfo is reported
        // at once without a request.
        if (m_pPlayerProfile.Id.Length <= 0)
        {
            Facebook.Unity.FB.API("/me?fields=id,name", Facebook.Unity.HttpMethod.GET, OnGetPlayerProfileCallback);
        }
        else
        {
            FunctionFinish(ENUM_FaceBookCmd.GetPlayerInfo, true);
        }

        // The picture is handled separately from the profile, so one call produces two finish
        // notifications, GetPlayerInfo and GetPlayerPicture, which can arrive in either order.
        if (m_pPlayerProfile.Picture == null)
        {
            Facebook.Unity.FB.API(GetPictureURL("me",72, 72), Facebook.Unity.HttpMethod.GET, OnPlayerPictureCallback);
        }
        else
        {
            FunctionFinish(ENUM_FaceBookCmd.GetPlayerPicture, true);
        }
    }
    static private void OnGetPlayerProfileCallback( Facebook.Unity.IGraphResult result)
    {
        if (result.Error != null)
        {
            DebugMsg("取得玩家本身資料錯誤:" + result.Error, true);
            FunctionFinish(ENUM_FaceBookCmd.GetPlayerInfo, false);
            return;
        }
        DebugMsg("玩家Profile:" + result.RawResult, true);

        
        // The reply is mapped by its id and name fields, which are the fields requested in
        // FBGetPlayerProfile.
        FB_RoleProfile pPlayer = LitJson.JsonMapper.ToObject<FB_RoleProfile>(result.RawResult);

        m_pPlayerProfile.Reset();
        m_pPlayerProfile.Id = pPlayer.id;
        m_pPlayerProfile.Name = pPlayer.name;
        // The player's own entry is always flagged AppInstalled.
        m_pPlayerProfile.AppInstalled = true;

        FunctionFinish(ENUM_FaceBookCmd.GetPlayerInfo, true);
    }
    static private void OnPlayerPictureCallback( Facebook.Unity.IGraphResult result )
    {
        if (result.Error != null)
        {
            DebugMsg("取得玩家照片錯誤:" + result.Error, true);
            FunctionFinish(ENUM_FaceBookCmd.GetPlayerPicture, false);
            return;
        }
        DebugMsg("玩家照片:" + result.RawResult, false);
        // Caching the texture makes later FBGetPlayerProfile calls report GetPlayerPicture without
        // a new request.
        m_pPlayerProfile.Picture = result.Texture;
        FunctionFinish(ENUM_FaceBookCmd.GetPlayerPicture, true);
        
    }

    public static FacebookRole GetPlayerProfile()
    {
        return m_pPlayerProfile;
    }

    //////////////////////////////////////////////////
    //取得玩家FB好友
    public static void FBGetFriendList(int Limit)
    {
        // Limit goes into the query unchanged, so 50 gives /me/friends?fields=id,name&limit=50;
        // only the data array of this one reply is read.
        Facebook.Unity.FB.API(string.Format("/me/friends?fields=id,name&limit={0}",Limit), Facebook.Unity.HttpMethod.GET, OnGetFriendListCallback);
    }

    static private void OnGetFriendListCallback(Facebook.Unity.IGraphResult result)
    {
        if (result.Error != null)
        {
            DebugMsg("取得玩家好友列表錯誤:" + result.Error, true);
            FunctionFinish(ENUM_FaceBookCmd.GetFriendList, false);
            return;
        }
        DebugMsg("取得玩家好友列表:" + result.RawResult, false);

        FB_FriendList pFriendLost = LitJson.JsonMapper.ToObject<FB_FriendList>(result.RawResult);
        // A null mapping or a missing data array is reported as failure rather than as an empty
        // list.
        if (pFriendLost == null)
        {
            DebugMsg("轉換玩家好友列表失敗", true);
            FunctionFinish(ENUM_FaceBookCmd.GetFriendList, false);
            return;
        }

        if (pFriendLost.data == null)
        {
            DebugMsg("轉換玩家好友列表失敗,data為空", true);
            FunctionFinish(ENUM_FaceBookCmd.GetFriendList, false);
            return;
        }
        int nCount = pFriendLost.data.Length;

        for (int i = 0; i < nCount; i++)
        {
            FB_friends_data pFriendData = pFriendLost.data[i];
            // Entries already present are left as they are, so a known friend keeps its
            // AppInstalled flag and any cached picture; new entries start with AppInstalled false.
            if (m_pFriendProfile.ContainsKey(pFriendData.id))
            {
                continue;
            }
            AddNewFriendProfile(pFriendData.id, pFriendData.name, false);
        }

        FunctionFinish(ENUM_FaceBookCmd.GetFriendList, true);
    }
    static private void AddNewFriendProfile(string ID,string Name,bool AppInstalled,bool bForDebug = false)
    {
        // Skipping IDs already present keeps Dictionary.Add from meeting a duplicate key, which
        // would throw. A new entry has no picture until FBGetFriendPicture loads one.
        if (m_pFriendProfile.ContainsKey(ID))
        {
            return;
        }
        FacebookRole pInfo = new FacebookRole();
        pInfo.Id = ID;
        pInfo.Name = Name;
        pInfo.Picture = null;
        pInfo.AppInstalled = AppInstalled;
        pInfo.bDebugData = bForDebug;
        m_pFriendProfile.Add(ID, pInfo);
        
    }
    static public void AddNewFriendProfile_ForDebug(string ID, string Name, bool AppInstalled)
    {
        Debug.Log("加入Debug用FriendProfile:ID[" + ID + "] Name["+ Name + "] AppInstalled[+AppInstalled+]");
        // The entry goes into the same dictionary as real friends, told apart only by bDebugData.
        AddNewFriendProfile(ID, Name, AppInstalled, true);
    }
    static public int GetFriendListCount()
    {
        return m_pFriendProfile.Count;
    }
    static public System.Collections.Generic.List<string> GetFriendID(string id)
    {
        System.Collections.Generic.List<string> pGetID = new System.Collections.Generic.List<string>();
        // Collects the Id of every cached friend, in the dictionary's enumeration order.
        foreach (FacebookRole pData in m_pFriendProfile.Values)
        {
            pGetID.Add(pData.Id);
        }
        return pGetID;
    }

    static public System.Collections.Generic.Dictionary<string, FacebookRole> GetFriendProfile()
    {
        // Returns the live dictionary rather than a copy, so callers see later additions and
        // FBInit's Clear.
        return m_pFriendProfile;
    }
    static public FacebookRole GetFriendProfileByID(string id)
    {
        // Unknown ids give null instead of the KeyNotFoundException the indexer would throw.
        if (m_pFriendProfile.ContainsKey(id)==true)
        {
            return m_pFriendProfile[id];
        }
        return null;
    }

    //////////////////////////////////////////////////
    //取得指定FB好友的照片(七角形)
    static public void FBGetFriendPicture(string FriendID)
    {

        if (m_pFriendProfile.ContainsKey(FriendID) == false)
        {
            // The player's own id is not in the friend dictionary, so it goes to the
            // player-picture request, and its result arrives as GetPlayerPicture rather than
            // GetFriendPicture. Any other unknown id fails at once, with the id as parameter.
            if (FriendID == m_pPlayerProfile.Id)
            {
                Facebook.Unity.FB.API(GetPictureURL("me", 72, 72), Facebook.Unity.HttpMethod.GET, OnPlayerPictureCallback);
                return;
            }
            else
            {
                DebugMsg("FriendProfile中沒有這位好友:" + FriendID, true);
                FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, false, FriendID);
                return;
            }
        }
        else
        {
            // A friend whose picture is already cached is reported at once without a request.
            if (m_pFriendProfile[FriendID].Picture !=null)
            {
                FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, true, FriendID);
                return;
            }
        }
        string strPictureURL = GetPictureURL(FriendID, 72, 72);
        DebugMsg("取得好友照片URL:" + strPictureURL, true);

        Facebook.Unity.FB.API(strPictureURL, Facebook.Unity.HttpMethod.GET, (Facebook.Unity.IGraphResult pictureResult) =>
        {
            if (pictureResult.Error != null)
            {
                DebugMsg("取得好友照片錯誤:" + pictureResult.Error, true);
                FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, false, FriendID);
                return;
            }
            // The lambda captures FriendID, so the texture is stored on that friend's entry and
            // the id is passed to the listener.
            m_pFriendProfile[FriendID].Picture = pictureResult.Texture;
            FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, true, FriendID);
        }
        );
    }

    //////////////////////////////////////////////////
    //取得指定FB玩家的照片(七角形)
    static public void FBGetUserPicture(string facebookID)
    {
        // Accepts any Facebook id, friend or not, and caches in m_pUserPicture. Its results are
        // reported under the GetFriendPicture command with the id as parameter.
        if (m_pUserPicture.ContainsKey(facebookID))
        {
            FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, true, facebookID);
            return;
        }
        string strPictureURL = GetPictureURL(facebookID, 72, 72);
        DebugMsg("取得使用者照片URL:" + strPictureURL, true);

        Facebook.Unity.FB.API(strPictureURL, Facebook.Unity.HttpMethod.GET, (Facebook.Unity.IGraphResult pictureResult) =>
        {
            if (pictureResult.Error != null)
            {
                DebugMsg("取得使用者照片錯誤:" + pictureResult.Error, true);
                FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, false, facebookID);
                return;
            }
            // The cache fills only when a reply arrives, so two requests for the same id can be
            // pending together. This check stops the second reply from calling Dictionary.Add with
            // a duplicate key, and the first texture is kept.
            if (!m_pUserPicture.ContainsKey(facebookID))
            {
                m_pUserPicture.Add(facebookID, pictureResult.Texture);
            }       
            FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, true, facebookID);
        }
        );
    }

    static public Texture FBGetUserPictureTexture(string facebookID)
    {
        // Gives null until FBGetUserPicture's reply for that id has been stored.
        if (m_pUserPicture.ContainsKey(facebookID))
        {
            return m_pUserPicture[facebookID];
        }
        return null;
    }
    //////////////////////////////////////////////////
    //取得有安裝同樣App的FB好友
    static public void FBGetAppInstalledFriend(int Limit)
    {
        // Asks for each friend's installed field, with the same limit handling as FBGetFriendList.
        Facebook.Unity.FB.API(string.Format("/me/friends?fields=name,installed&limit={0}", Limit), Facebook.Unity.HttpMethod.GET, OnGetAppInstalledFriendCallback);
    }
    static private void OnGetAppInstalledFriendCallback(Facebook.Unity.IGraphResult result)
    {
        if (result.Error != null)
        {
            DebugMsg("取得安裝同樣App的好友錯誤:" + result.Error, true);
            FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend, false);
            return;
        }

        DebugMsg("取得安裝同樣App的好友:" + result.RawResult, false);

        FB_AppInstalled pFriendLost = LitJson.JsonMapper.ToObject<FB_AppInstalled>(result.RawResult);

        if (pFriendLost == null)
        {
            DebugMsg("取得安裝同樣App的好友錯誤", true);
            FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend, false);
            return;
        }

        if (pFriendLost.data == null)
        {
            DebugMsg("轉換安裝同樣App的好友失敗,data為空", true);
            FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend, false);
            return;
        }

        int nInstalledCnt = 0;
        int nCount = pFriendLost.data.Length;
        for (int i = 0; i < nCount; i++)
        {
            FB_app_installed_data pInstalledData = pFriendLost.data[i];

            // nInstalledCnt counts installed friends in this reply only and becomes the finish
            // parameter; for example, 3 of 10 friends installed passes 3.
            if (pInstalledData.installed == true)
            {
                nInstalledCnt++;
            }

            // Known friends only have their AppInstalled flag refreshed. Unknown ones are added
            // with the name and flag from this reply, so this call alone can fill the friend
            // dictionary.
            if (m_pFriendProfile.ContainsKey(pInstalledData.id))
            {
                m_pFriendProfile[pInstalledData.id].AppInstalled = pInstalledData.installed;
                continue;
            }
            AddNewFriendProfile(pInstalledData.id, pInstalledData.name, pInstalledData.installed);
            
        }
        FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend, true, nInstalledCnt);
    }

    //////////////////////////////////////////////////
    //邀請好友
    static public void FBAppRequest( Facebook.Unity.FacebookDelegate<Facebook.Unity.IAppRequestResult> callback)
    {
        // Sends an app request with empty message and title, filtered to app_non_users. Because
        // strFilter is empty, excludeiIDs is null and no one is excluded. The result goes straight
        // to the caller's delegate, not through FunctionFinish.
        string strMessage = "";
        string strTitle = "";
        string strFilter = "";
        System.Collections.Generic.List<object> filters = new System.Collections.Generic.List<object>(new string[] { "app_non_users" });
        string[] excludeiIDs = (strFilter != "") ? strFilter.Split(',') : null;
        Facebook.Unity.FB.AppRequest(
            strMessage,
            null,
            filters,
            excludeiIDs,
            null,
            "{}",
            strTitle,
            callback);
    }
    static private void OnAppRequestCallback(Facebook.Unity.IAppRequestResult result)
    {
        if (result.Error != null)
        {
            DebugMsg("邀請好友錯誤:" + result.Error, true);
            FunctionFinish(ENUM_FaceBookCmd.AppRequest, false);
            return;
        }
        DebugMsg("邀請好友:" + result.RawResult, false);

        FB_AppRequest pAppInviteFriends = LitJson.JsonMapper.ToObject<FB_AppRequest>(result.RawResult);

        FunctionFinish(ENUM_FaceBookCmd.AppRequest, true, pAppInviteFriends.to);
    }
    //////////////////////////////////////////////////
    //ActivateApp
    static public void ActivateApp()
    {
        // FacebookSystem calls this after every successful Init.
        Facebook.Unity.FB.ActivateApp();
    }

    //////////////////////////////////////////////////
    //////////////////////////////////////////////////
    //////////////////////////////////////////////////
    //////////////////////////////////////////////////
    //工具
    static private void DebugMsg(string Msg, bool bShowOnUnityDebug)
    {

        // bShowOnUnityDebug controls only the ZalleNo log; the message listener, when set,
        // receives every message.
        if (bShowOnUnityDebug == true)
        {
            ZalleNo.Log(MsgLv.ENUM_FB, Msg);
        }
        if (m_pMsgCB != null)
        {
            m_pMsgCB(Msg);
        }
    }

    static private void FunctionFinish(ENUM_FaceBookCmd emCmd, bool bResult, object Param = null)
    {
        // With no listener registered, completions, failures included, are dropped.
        if (m_pFinishCB != null)
        {
            m_pFinishCB(emCmd, bResult, Param);
        }
    }

    // return the URL for the picture of a friend of the player
    static private string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
    {
        // Builds a Graph API picture path. For example, GetPictureURL("me", 72, 72) gives
        // /me/picture?g&width=72&height=72, and with no optional arguments it gives just
        // /me/picture.
        string url = string.Format("/{0}/picture", facebookID);
        string Param = "";
        Param = width.HasValue ? "&width=" + width.ToString() : "";
        Param += height.HasValue ? "&height=" + height.ToString() : "";
        Param += type != null ? "&type=" + type : "";
        if (Param != "")
        {
            url += "?g" + Param;
        }
        return url;
    }
    static private void FB_PaserExample()
    {
        string strJson = "{\r\n" +
            "\t\t\t\t\t\t\t\t\"id\": \"100000264714613\", \r\n" +
            "\t  \t\t\t\t\t\t\t\"friends\": \r\n" +
            "\t  \t\t\t\t\t\t\t{\r\n" +
            "\t    \t\t\t\t\t\t\"data\": [\r\n" +
            "\t      \t\t\t\t\t\t\t\t{\r\n" +
            "\t        \t\t\t\t\t\t\t\t\"name\": \"BBB\",\r\n" +
            "\t        \t\t\t\t\t\t\t\t\"id\": \"543490194\"\r\n" +
            "\t      \t\t\t\t\t\t\t\t}, \r\n" +
            "\t      \t\t\t\t\t\t\t\t{\r\n" +
            "\t        \t\t\t\t\t\t\t\t\"name\": \"XXX\",\r\n" +
            "\t        \t\t\t\t\t\t\t\t\"id\": \"551515409\"\r\n" +
            "\t      \t\t\t\t\t\t\t\t}\r\n" +
            "\t    \t\t\t\t\t\t\t\t]\r\n" +
            "\t  \t\t\t\t\t\t\t}\r\n" +
            "\t\t\t\t\t\t\t}";


        LitJson.JsonData jsonobj = LitJson.JsonMapper.ToObject(strJson);

        //檢查有沒有資料
        if (jsonobj["friends"].ToString().Length == 0 || jsonobj["friends"]["data"].ToString().Length == 0)
            return;

        int nCount = jsonobj["friends"]["data"].Count;
        for (int i = 0; i < nCount; i++)
        {
            //抓出每一個Key/Value的資料
            string strFriendID = (string)jsonobj["friends"]["data"][i]["id"];
            string strFriendName = (string)jsonobj["friends"]["data"][i]["name"];
        }
    }


    /// <summary>
    /// Not touched by FBInit's resets, so once it is set FBInit no longer calls FB.Init.
    /// </summary>
    private static bool m_isFBInit = false;
    //基本玩家資料
    private static FacebookRole m_pPlayerProfile = new FacebookRole();
    //好友
    private static System.Collections.Generic.Dictionary<string, FacebookRole> m_pFriendProfile = new System.Collections.Generic.Dictionary<string, FacebookRole>();
    /// <summary>
    /// Pictures keyed by Facebook id for FBGetUserPicture, stored apart from the friend entries and
    /// never cleared in this class.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, Texture> m_pUserPicture = new System.Collections.Generic.Dictionary<string, Texture>();
    //Event
    private static FBResultMessage m_pMsgCB = null;
    private static FBFunctionFinish m_pFinishCB = null;
}
