/*
 * Acts as the game's root application object. It boots the client, keeps global managers and game
 * systems reachable through the static instance, and hosts shared services: web requests,
 * background music, sound effects, translucent mask bookkeeping and scene transfers. initialize
 * builds the GameDataManager and 2D system, checks the network, then starts InitializeNormalGame.
 * That coroutine reads config, languages and the game DB and downloads resources. Only after that
 * does it create the message queue, server handlers, game systems, states, client commands and
 * audio, and then switch to LoginState. Update drives the message queue, the background music
 * replay cycle and the idle logout each frame, while scene changes pass through LoadingState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameFramework;
using VoxelBusters.NativePlugins;
using DG.Tweening;
using Robot;

/// <summary>
/// Completion callback for LoadURL and LoadDataFromWebServer. On success the string is the response
/// text; on failure it is the request error or the text "www not done".
/// </summary>
public delegate void LoadUrlDone(bool bIsSucc,string Text);
/// <summary>
/// Completion callback for LoadTextureURL; the texture passed is null whenever the flag is false.
/// </summary>
public delegate void LoadTextureUrlDone(bool bIsSucc, Texture pTexture);
/// <summary>
/// Callback run by StartCoroutineForCommon, receiving the same parameter list that was handed to
/// it.
/// </summary>
public delegate void CallBackForCommon(List<object> parms);
public delegate void OKCancelBoxCB();
/// <summary>
/// 遊戲一開始的進入點
/// </summary>
public class Project2App : NetGameApplication
{
    /// <summary>
    /// Set to true near the end of InitializeNormalGame, after every init step has finished and
    /// just before the switch to LoginState. It stays false when initialize stopped at the network
    /// check.
    /// </summary>
    [HideInInspector]
    public bool InitializeOK = false;       //初始化完成了

    #region ClientControllerValue

    /// <summary>
    /// Public and not assigned in this class. InitializeNormalGame starts it only when the current
    /// packing info carries a TalkingData ID.
    /// </summary>
    public TalkingDataManager m_TalkingDataManager;
    /// <summary>
    /// These three are fetched with GetComponent in Start, so they come from components on this
    /// same GameObject and stay null if that object lacks them.
    /// </summary>
    public MitTextureManager m_TextureManager;
    public CharacterResourceManager m_CharacterResourcesManager;
    public SoundResourceManager m_SoundResourcesManager;

    public bool m_firstLogin = false;
    #endregion

    #region BackEnvironmentMusic
    /// <summary>
    /// The three sources are added to this GameObject by InitBackSound and are null until then, so
    /// the mute and volume setters further down need InitBackSound to have run first.
    /// </summary>
    private AudioSource AudioSource_BackMusic = null;   //BackGround Music
    private AudioSource AudioSource_BackSound   = null;   //BackGround Sound
    private AudioSource AudioSource_SoundEffect = null;   //Sound Effect

    /// <summary>
    /// Replay state read by Update_BGMousic. BackMusicCoolDown is the pause between repeat rounds,
    /// and zero or less means no managed repeat. The timer counts that pause down, and
    /// BackMusicPlayerTimes records whether the clip has played once or twice in the current round.
    /// </summary>
    private float BackMusicCoolDown = 0;
    private float BackMusicCoolDownTimer = 0;
    private int   BackMusicPlayerTimes = 0;
    #endregion

    #region  config data
    /// <summary>
    /// Holds server, policy server and web server settings once ReadConfig has completed inside
    /// InitializeNormalGame; the Get...Setting methods read from it.
    /// </summary>
    Project2ConfigReader m_ConfigReader = new Project2ConfigReader();
 
    [HideInInspector]
    public float m_MitHUDScale = 1.0f;
    #endregion

    #region Center BroadCast
    /// <summary>
    /// 接收到的公告文字
    /// </summary>
    public BroadcastMessage m_BroadcastMessage = null;
    #endregion

    #region 系統時間
    /// <summary>
    /// Whole-hour offset that ServerTimeNow adds on top of the corrected UTC clock.
    /// </summary>
    [HideInInspector]
    public int m_ServerTimeZone = 0;
    [HideInInspector]
    public int m_GameSysDailyResetHour = 0;
    private DateTime m_RequestNowTime;
    public DateTime RequestNowTime       { get { return m_RequestNowTime; } set { m_RequestNowTime = value; } }

    /// <summary>
    /// Offset added to the device UTC clock to line it up with the server; its setter is public, so
    /// it is filled from outside this class.
    /// </summary>
    private TimeSpan m_CorrectionTime;
    public System.TimeSpan CorrectionTime        { get { return m_CorrectionTime; }   set { m_CorrectionTime = value; } }
    
    /// <summary>
    /// Builds server local time from the device clock. For example, with CorrectionTime at 30
    /// seconds and m_ServerTimeZone at 8, a UTC time of 12:00:00 gives 20:00:30.
    /// </summary>
    public DateTime ServerTimeNow                { get { return DateTime.UtcNow + CorrectionTime + new System.TimeSpan(m_ServerTimeZone,0,0); } }
    #endregion

    #region 公用服務:SevOption
    /// <summary>
    /// 是否改顯示真實訊息
    /// </summary>
    public bool isShowDebugMessage = false;
    #endregion

    #region 解決記憶體不足問題
    /// <summary>
    /// Real time of the last primary mouse button press; Update logs the player out once 600
    /// seconds pass beyond it. It starts at zero, so the first count runs from application start.
    /// </summary>
    private float m_LastInputTime;
    #endregion

    #region 關卡變更
    /// <summary>
    /// Target level for the next scene transfer. Each Transfer method sets it before scheduling
    /// DoTransfer, so it is in place when SceneTransferState is entered.
    /// </summary>
    private ENUM_Level m_NextLevel = ENUM_Level.ENUM_Level_NONE;
    public ENUM_Level NextLevel
    {
        get { return m_NextLevel; }
        set { m_NextLevel = value; }
    }
    #endregion

    #region BuildingComplete in CombatScene
    /// <summary>
    /// Created in initialize only after the network check passes, so it is null when initialize
    /// returned early.
    /// </summary>
    private List<int> m_BuildingCompleteDuringCombat;
    public List<int> BuildingCompleteDuringCombat { get { return m_BuildingCompleteDuringCombat; } }
    #endregion

    #region GameLevel Up Condition
    public bool m_GameLevelUpFlag = false;
    #endregion

    #region 擴地轉場
    private bool m_MapExpandTransferFlag = false;
    public bool MapExpandTransferFlag
    {
        get { return m_MapExpandTransferFlag; }
        set { m_MapExpandTransferFlag = value; }
    }
    #endregion

    #region 戰鬥場景轉換
    private bool m_EnteredCombatScene = false;
    public bool EnteredCombatScene
    {
        get { return m_EnteredCombatScene; }
        set { m_EnteredCombatScene = value; }
    }
    #endregion

    //PVP斷線
    public ENUM_DisconnectType m_DisconnectType = ENUM_DisconnectType.ENUM_Disconnect_UNKNOWN;
    /// <summary>
    /// Raised for one second after each resume from pause, then cleared by ResetDePauseFlag through
    /// Invoke.
    /// </summary>
    private bool m_DePauseFlag = false;

    #region UI的狀態
    /// <summary>
    /// UI state shared across screens; the side menus count as open until something sets the flag
    /// to false.
    /// </summary>
    public class S_UIStatus
    {
        public bool m_LeftRightMenuOpen;
        public S_UIStatus()
        {
            this.m_LeftRightMenuOpen = true;
        }

        /// <summary>
        /// 左右側邊的主選單是否打開
        /// </summary>
        public bool IsLeftRightMenuOpen
        {
            get
            {
                return this.m_LeftRightMenuOpen;
            }
            set
            {
                this.m_LeftRightMenuOpen = value;
            }
        }
    }
    public S_UIStatus m_UIStatus = new S_UIStatus();
    #endregion

    #region 遊戲背景

    private string m_BackgroundTextureName;
    public string BackgroundTextureName
    {
        get { return m_BackgroundTextureName; }
        set { m_BackgroundTextureName = value; }
    }
    #endregion

    #region 是否被登入重複登入訊號登出
    private bool m_DuplicateLoginFlag = false;
    public bool DuplicateLoginFlag
    {
        get { return m_DuplicateLoginFlag;  }
        set { m_DuplicateLoginFlag = value; }
    }
    #endregion

    /// <summary>
    /// Receives this class's OnApplicationPause and OnApplicationQuit calls.
    /// </summary>
    public LocalNotificationSystem LocalNotificationSys = new LocalNotificationSystem();

    #region Facebook
    /// <summary>
    /// This and the other system properties with private setters are created in InitGameSystem and
    /// stay null until InitializeNormalGame reaches that step.
    /// </summary>
    public FacebookSystem FacebookSys { get; private set; }
    #endregion

    #region 公會系統
    public GuildSystem m_GuildSystem { get; private set; }
    #endregion

    #region Rank系統
    public RankSystem m_RankSystem { get; private set; }
    #endregion

    #region iOS Singular Release Build Review Flag
    private bool m_iOSReviewFlag = false;
    public bool iOSReviewFlag
    {
        get { return m_iOSReviewFlag; }
        set { m_iOSReviewFlag = value; }
    }
    #endregion

    #region ItemMall
    public ItemmallSystem itemmallSystem { get; private set; }
    #endregion

    #region VisitSystem
    public VisitSystem m_VisitSystem { get; private set; }
    #endregion

    #region ChatSystem
    public ChannelSystem m_ChannelSystem { get; private set; }
    #endregion

    #region 遊戲版本
    /// <summary>
    /// Read from MitApkConfig's holder on every access rather than cached here.
    /// </summary>
    public ENUM_GameVersion GameVersion { get { return MitApkConfig.GetHolder().m_GameVersion; } }
    #endregion

    #region Gui
    public float m_GUIOkCancelBoxZ;
    #endregion

    /// <summary>
    /// Real time when the last pause began; compared on resume against the 90-second restart limit.
    /// </summary>
    float m_OnApplicationPauseTime = 0f;
    public bool DePauseFlag { get { return m_DePauseFlag; } }

    #region 惡無限副本
    public bool m_IsEvilKC = false;
    #endregion


    /// <summary>
    /// Casts the framework's shared application object, giving null when that object is not a
    /// Project2App. Every static helper in this class goes through it.
    /// </summary>
    public static Project2App instance
    {
        get
        {
            return GameFramework.GameApplication._instance as Project2App;
        }
    }


    public RoleSystem roleSystem { get; private set; }
    


    public Mit2DSystem mit2DSystem { get; private set; }

    /// <summary>
    /// 管理地圖的建築區域
    /// </summary>
    public MapManager mapManager
    {
        get;
        set;
    }

    public CombatManager combatManager { get; private set; }

    /// <summary>
    /// 管理PK
    /// </summary>
    public PKManager pkManager
    {
        get;
        set;
    }

    /// <summary>
    /// 管理戰鬥史
    /// </summary>
    public CombatHistoryManager m_CombatHistoryManager { get; private set; }
    

    /// <summary>
    /// 管理商城的內容與資料
    /// </summary>
    public ItemMallManager m_ItemMallManager
    {
        get;
        private set;
    }


    /// <summary>
    /// 遊戲的暫時資料
    /// </summary>
    public GameDataManager m_GameDataManager { get; private set; }


    #region 提供遊戲一進來時的設定
    /// <summary>
    /// Static shortcut that returns null until InitGameSystem has run.
    /// </summary>
    public static RoleSystem GetRoleSystem()
    {
        return instance.roleSystem;
    }

    /// <summary>
    /// Needs m_GameDataManager, which initialize creates before anything in this class calls this,
    /// including CheckInternetConnect.
    /// </summary>
    public static GameSystemData GetGameSystemData()
    {
        return instance.m_GameDataManager.m_GameSystemData;
    }
    #endregion

    #region iOS測試設置 - m_NowLocalAppleID
    public string m_NowLocalAppleID;
    #endregion

    /// <summary>
    /// On iPhone the game services user is requested before base.Start runs; the resource manager
    /// components are looked up after it.
    /// </summary>
    void Start()
    {
        ZalleNo.Init(MitApkConfig.GetHolder().m_DebugMsgLv, MitApkConfig.GetHolder().m_IsOnlyShowThisDebugLv);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GetLocalUserID();
        }
        base.Start();

        this.m_TextureManager               = this.GetComponent<MitTextureManager>();
        this.m_CharacterResourcesManager    = this.GetComponent<CharacterResourceManager>();
        this.m_SoundResourcesManager        = this.GetComponent<SoundResourceManager>();
    }

    #region GameService

    /// <summary>
    /// Reads the local player's identifier immediately when already authenticated; otherwise it
    /// starts authentication and leaves storing the identifier to OnAuthenticated. Nothing happens
    /// when game services are unavailable, and the identifier is stored only on iPhone.
    /// </summary>
    void GetLocalUserID()
    {
        bool isAvailable = NPBinding.GameServices.IsAvailable();
        UnityEngine.Debug.Log("---- GameService Available : " + isAvailable);

        // Authenticate local user
        if (isAvailable)
        {
            bool authenticated = NPBinding.GameServices.LocalUser.IsAuthenticated;
            UnityEngine.Debug.Log("---- Local User is Authenticated : " + authenticated);

            if (authenticated)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    m_NowLocalAppleID = NPBinding.GameServices.LocalUser.Identifier;
                }
                UnityEngine.Debug.Log("---- Local User Identifier : " + NPBinding.GameServices.LocalUser.Identifier);
            }
            else
            {
                NPBinding.GameServices.LocalUser.Authenticate(OnAuthenticated);
            }
        }
    }

    /// <summary>
    /// Authentication result handler; on failure m_NowLocalAppleID keeps its previous value and
    /// only the error text is logged.
    /// </summary>
    void OnAuthenticated(bool _success, string _error)
    {
        if (_success)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                m_NowLocalAppleID = NPBinding.GameServices.LocalUser.Identifier;
            }
            UnityEngine.Debug.Log("----OnAuthenticated success!!, Local User Identifier : " + NPBinding.GameServices.LocalUser.Identifier);
        }
        else
        {
            UnityEngine.Debug.Log("---- Authenticate failed : " + _error);
        }
    }
    #endregion

    //每彈
    public override void Update()
    {
        base.Update();

        // Pumps the message queue once per frame; MessageIsEmptyHandler pops a game state when the
        // queue reports it is empty.
        MessageQueueSystem.getInstance().update();

        Update_BGMousic();
        //處理記憶體
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            m_LastInputTime = Time.realtimeSinceStartup;
        }

        // Idle check: after more than 600 seconds of real time without a click, the timer restarts
        // and automatic reconnect is switched off. The player is then disconnected from the game
        // and chat servers without a restart.
        if (Time.realtimeSinceStartup > (m_LastInputTime + 600))//10分鐘內如果沒有做任何動作則回到登入關卡
        {
            m_LastInputTime = Time.realtimeSinceStartup;
            m_AutoReConnect = false;
            GameLogOut(false);
        }
    }

    void OnDestroy()
    {
    }

    void OnApplicationQuit()
    {
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "Quit Game");
        // Closes both server connections before the application exits, then lets the notification
        // system react to the quit.
        if (serverSevice != null)
        {
            serverSevice.DisconnectGameServer();
            serverSevice.DisconnectChatServer();
        }
        LocalNotificationSys.OnApplicationQuit();
    }


    //遊戲暫停
    void OnApplicationPause(bool pauseStatus)
    {
        base.OnApplicationPause(pauseStatus);
        LocalNotificationSys.OnApplicationPause(pauseStatus);

        if (pauseStatus == true)//遊戲暫停
        {
            // Records when the pause began so the resume branch can measure how long the app was
            // away.
            m_OnApplicationPauseTime = Time.realtimeSinceStartup;
        }
        else//遊戲恢復
        {
            // Resuming after more than 90 seconds restarts the game unless the item mall system
            // reports an order in progress. For example, a 120-second pause restarts and a
            // 60-second pause does not.
            if ((Time.realtimeSinceStartup - m_OnApplicationPauseTime) > 90f)
            {
                if (instance.itemmallSystem == null || (instance.itemmallSystem != null && !instance.itemmallSystem.CheckIfMakingOrder()))
                {
                    GameReStart();
                }
            }
            // DePauseFlag is raised for one second after every resume, whether or not a restart
            // was triggered above.
            m_DePauseFlag = true;
            Invoke("ResetDePauseFlag", 1.0f);
        }
    }

    /// <summary>
    /// Target of the one-second Invoke in OnApplicationPause, which calls it by name.
    /// </summary>
    void ResetDePauseFlag()
    {
        m_DePauseFlag = false;
    }

    void GameResume()
    {
    }

    /// <summary>
    /// 玩家登出遊戲
    /// </summary>
    /// <param name="restartGame"></param>
    public void GameLogOut(bool restartGame)
    {
        ZalleNo.Log(MsgLv.ENUM_Login, "GameLogOut");
        // Game and chat connections are dropped first; with restartGame false the client stays
        // disconnected in its current scene.
        if (serverSevice != null)
        {
            serverSevice.DisconnectGameServer();
            serverSevice.DisconnectChatServer();
        }
        if (restartGame)
        {
            GameReStart();
        }
    }

    /// <summary>
    /// 遊戲重開
    /// </summary>
    public void GameReStart()
    {
        ZalleNo.Log(MsgLv.ENUM_Login, "GameReStart");
        // Data is saved first because every step after it tears the session down. The Application
        // object is destroyed, tweens are killed, all asset bundles are released, and unused
        // assets are unloaded and collected. Then the GUI is released and the Start scene is
        // loaded fresh.
        m_GameDataManager.SaveData();
        //清除紀錄
        UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("Application"));
        Holoville.HOTween.HOTween.Kill();

        //清除所有AssetBundle
        ResourceMgr.ReleaseAssetBundleAll();
        //清除記憶體
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        //關閉所有GUI

        guiManager.Release();

        Application.LoadLevel("Start");
    }

    /// <summary>
    /// 嘗試取回使用者的帳號
    /// </summary>
    public void TryToRetrieveAccount(ENUM_OpenIDType OpenIDType,string openID)
    {

        Debug.Log(string.Format("----------嘗試連線PolicyServer並取回帳號 opneIDType = {0}, openID = {1}", OpenIDType.ToString(), openID));
        // An existing policy server connection is dropped so the new address and the retrieval
        // request apply to a fresh connection. Both setters must run before ConnectToPolicyServer.
        if (serverSevice.IsConnectToPolicyServer())
        {
            serverSevice.DisconnectPolicyServer();
        }

        
        PolicyServerSetting Setting = instance.GetPolicyServerSetting();
        Debug.Log("登入Policy Server IP[" +Setting.ServerIP +"] Port[" +Setting.ServerPort+"]");
        serverSevice.SetPolicyServerConnectServerInfo(Setting.ServerIP, Setting.ServerPort);
        serverSevice.SetPolicyRetrieveAccount(OpenIDType, openID);
        serverSevice.ConnectToPolicyServer();
    }

    /// <summary>
    /// 遊戲初始化
    /// </summary>
    protected override void initialize()
    {
        // After the base setup, the random seed is taken from the clock: hour times minute times
        // second plus the tick count cast to int. At 10:20:30 the product part is 6000.
        base.initialize();

        //設定亂數用的seed值
        UnityEngine.Random.seed = System.DateTime.Now.Hour * System.DateTime.Now.Minute * System.DateTime.Now.Second + (int)System.DateTime.Now.Ticks;

        // DOTween is set up with tween recycling and safe mode enabled and logging limited to
        // errors.
        DG.Tweening.DOTween.Init(true, true, LogBehaviour.ErrorsOnly);

        //設定遊戲GameData
        this.m_GameDataManager = new GameDataManager();

        //設定遊戲GUI
        this.mit2DSystem = new Mit2DSystem();
        // The GUI camera is found by the object name tk2dCamera, so that object must be in the
        // scene when initialize runs.
        this.mit2DSystem.SetGUICamera(GameObject.Find("tk2dCamera"));

        // The GameDataManager above is created first because CheckInternetConnect reads the
        // language from it. Without a connection a message box appears and initialize returns
        // here, skipping the init coroutine, the 30 fps cap and the combat building list. The
        // box's OK button restarts the game.
        if (!CheckInternetConnect())
            return;

        // Started but not awaited: initialize returns while InitializeNormalGame keeps running
        // over later frames.
        StartCoroutine(this.InitializeNormalGame());

        UnityEngine.Application.targetFrameRate = 30;
        //CC戰鬥用
        this.m_BuildingCompleteDuringCombat = new List<int>();

    }

    private IEnumerator InitializeNormalGame()
    {
        ZalleNo.Log("Initialize Normal Game Mode");

        Project2App_UI.InitUI(this.guiManager);

        ResourceMgr.Init();

        // Config is read and waited on before anything that needs server or resource paths.
        yield return StartCoroutine(this.m_ConfigReader.ReadConfig());
        m_GameDataManager.CheckDetelableGameData();

        //啟動talkingData
        if (PackingInfoMgr.GetNowPackingInfo().TalkingDataID != "")
        {
            // TalkingData starts only when the packing info carries an ID.
            this.m_TalkingDataManager.StartTalkingData();
        }

        //重新整理資源點樹
        ResourceMgr.ResetResourceDB();

        //啟動AppsFlyer
        GameAppsFlyerManager.Instance.Init();

        // Only the RunTime resource type loads web resource paths; other types go straight on to
        // languages.
        if (C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime)
        {
            yield return StartCoroutine(ResourceWebPathMgr.LoadAllResourcePath(this.m_ConfigReader));
        }
        // Languages, the game DB and the resource download run one after another, each awaited.
        // The audio setup further down looks its music up in GameDataDB.SoundDB, so it comes only
        // after these loads.
        yield return StartCoroutine(this.ReadLanguage());
        yield return StartCoroutine(this.ReadGameDB(ENUM_GameDB_Lv.All));
        yield return StartCoroutine(this.InitResourceSystem());
        //啟動完成
        if (!this.m_GameDataManager.m_GameSystemData.IsFirstPatched)
        {
            //Talking Data
            Dictionary<String, object> tdmap = new Dictionary<String, object>();
            // The FirstPatchCompleted event is sent once per saved data set, because the flag is
            // saved right after and later launches skip this block.
            tdmap.Add("None", 0);
            instance.m_TalkingDataManager.OnEvent("FirstPatchCompleted", tdmap);

            this.m_GameDataManager.m_GameSystemData.IsFirstPatched = true;
            this.m_GameDataManager.SaveData();
        }

        // From here setup is synchronous and ordered. InitGameState must run before the
        // ChangeStateByLoading call below, which looks up LoadingState and LoginState by name.
        m_SoundResourcesManager.PreLoadAllSound();
        //MD五、訊息佇列初始化 
        this.InitMessageQueue();
        //DM三、Server事件列表初始化 就算服務器停了只要服務器工作就可以重新連線成功
        this.InitServerEventHandler();
        //始化遊戲系統
        this.InitGameSystem();
        //GE程式守門員、初始化遊戲狀態(模式)管理器
        this.InitGameState();
        //GE初始化用戶命令列
        this.InitClientCommand();
        // 先前BGM起始
        this.InitBackSound();

        //初始化完成
        this.InitializeOK = true;
        // The loading GUI is closed before the state change is requested.
        Singleton<GUILoading>.instance.Close();

        // Enters LoginState through LoadingState, taking the scene name from LoginState's own
        // SceneState.
        ChangeStateByLoading("LoginState");

        // WelriNia.ConvertTrapDBToUnitDB runs last, after the switch to LoginState has been
        // requested.
        WelriNia.ConvertTrapDBToUnitDB();
    }


    /// <summary>
    /// These three getters return whatever the config reader holds and are meaningful only after
    /// ReadConfig has finished.
    /// </summary>
    public PolicyServerSetting GetPolicyServerSetting()
    {
        return this.m_ConfigReader.GetPolicyServerSetting();
    }

    public ServerSetting GetServerSetting()
    {
        return this.m_ConfigReader.GetServerConfig();
    }
    public WebServerSetting GetWebServerSetting()
    {
        return this.m_ConfigReader.GetWebServerConfig();
    }

    /// <summary>
    /// 讀取遊戲中的靜態資料庫
    /// </summary>
    private IEnumerator ReadGameDB(ENUM_GameDB_Lv Lv)
    {
        // Clears any previously registered DB info so a reread starts from a fresh InitGameDB.
        if (GameDataDB.DBInfos != null)
        {
            GameDataDB.DBInfos.Clear();
        }
        GameDataDB.InitGameDB();

        ZalleNo.Log(MsgLv.ENUM_DBF, "載入所有DBF檔");
        // The loading screen moves from the download step to the init step around the two awaited
        // stages.
        Singleton<GUILoading>.instance.SetStep(ENUM_ResourceStep.DownLoadDBF, 0);
        yield return StartCoroutine(ResourceMgr.PreLoadResource(ENUM_GameResourceType.DBF));
        Singleton<GUILoading>.instance.SetStep(ENUM_ResourceStep.InitDBF, 0);
        yield return StartCoroutine(GameDataDB.LoadDBF(Lv));
    }

    private IEnumerator ReadLanguage()
    {
        ZalleNo.Log(MsgLv.ENUM_DBF, "載入所有Language檔");
       
        // Language files are preloaded through ResourceMgr, then parsed synchronously by
        // LoadLanguage.
        yield return StartCoroutine(ResourceMgr.PreLoadResource(ENUM_GameResourceType.Language));
        GameDataDB.LoadLanguage();

        yield return true;
    }

	#region WEB 相關
    /// <summary>
    /// 從WEB上載入所有DB
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReadGameDB_FromUrl(ENUM_GameDB_Lv Lv)
    {
        // Loads the DB at the given level from the web, then languages, waiting for each in turn.
        yield return StartCoroutine(GameDataDB.LoadDBF_FromUrl(Lv));
        yield return StartCoroutine(GameDataDB.LoadLanguage_FromUrl());
    }

    public void ReloadObjc_FromUrl()
    {
        // Returns at once while the web reload runs as a coroutine.
        StartCoroutine(this.ReloadObjc_Yield());
    }


    private IEnumerator ReloadObjc_Yield()
    {
        yield return StartCoroutine(GameDataDB.LoadDBF_FromUrl(ENUM_GameDB_Lv.All));
        yield return StartCoroutine(GameDataDB.LoadLanguage_FromUrl());
    }
	#endregion

    /// <summary>
    /// 重讀物件
    /// </summary>
    public void ReloadObjc()
    {
        ReloadObjc_FromResource();
    }

    private void ReloadObjc_FromResource()
    {
        // The DBF load is started as a coroutine without waiting, and LoadLanguage runs right
        // after it in the same frame.
        StartCoroutine(GameDataDB.LoadDBF(ENUM_GameDB_Lv.All));
        GameDataDB.LoadLanguage();
    }


    /// <summary>
    /// 初始遊戲系統
    /// </summary>
    private void InitGameSystem()
    {
        this.roleSystem = new RoleSystem();
        // RoleSystem receives the server service at creation; CombatManager needs its own
        // Initialize call.
        this.roleSystem.Initialize(this.serverSevice);

        this.combatManager = new CombatManager();
        this.combatManager.Initialize();

        m_VisitSystem = new VisitSystem();

        //戰鬥紀錄管理器
        m_CombatHistoryManager = new CombatHistoryManager();
        //商城管理
        m_ItemMallManager = new ItemMallManager();
        //將戰鬥紀錄從遊戲資料讀取出來
        m_CombatHistoryManager.LoadDataFromGameData();
        //Facebook管理器
        FacebookSys = new FacebookSystem();
        FacebookSys.Initialize();
        // The Facebook SDK is initialized here only for non-trial builds with no OpenID bound yet,
        // and auto login after init is turned off before FBInit.
        if (instance.GameVersion != ENUM_GameVersion.ENUM_GameVersion_Trial && (int)m_GameDataManager.m_GameSystemData.BindedOpenID == (int)ENUM_OpenIDType.ENUM_OpenIDType_None)
        {
            FacebookSys.SetNotAutoLoginAfterInit(true);
            FacebookLogin.FBInit();
        }
        //公會系統
        m_GuildSystem = new GuildSystem();
        //Rank系統
        m_RankSystem = new RankSystem();
        //Itemmall系統
        itemmallSystem = new ItemmallSystem();
        //聊天系統
        m_ChannelSystem = new ChannelSystem();
    }

    /// <summary>
    /// 初始化遊戲狀態, GameState的Name, GameMode的Name要一致
    /// </summary>
    /// <returns></returns>
    private bool InitGameState()
    {
        // States are added in order. The first argument is the name that GetGameStateByName and
        // ChangeStateByLoading use to find each state.
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "initGameState");

        //按照順序 新增
        this.AddGameState(new LoadingState("LoadingState", "Loading", this));
        this.AddGameState(new LoginState("LoginState", "Login", this));
        this.AddGameState(new LobbyState("LobbyState", "Lobby", this));
        this.AddGameState(new MainState("MainState", "Main", this));
        this.AddGameState(new DisconnectState("DisconnectState", "Disconnect", this));
        this.AddGameState(new FightState("FightState", "Fight", this));
        this.AddGameState(new SceneTransferState("SceneTransferState", "Transfer", this));
        return true;
    }

    /// <summary>
    /// 初始訊息佇列
    /// </summary>
    /// <returns></returns>
    private void InitMessageQueue()
    {
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "initMessageQueue");
        // The queue is bound to messageService first, then two message IDs are mapped to handlers
        // on this class.
        MessageQueueSystem.getInstance().initialize(this.messageService);
        //函式名稱對這訊息
        this.messageService.RegisterListener(ENUM_MessageID.MESSAGE_QUEUE_SHOW_MESSAGE, ShowMessageHandler);
        this.messageService.RegisterListener(ENUM_MessageID.MESSAGE_QUEUE_IS_EMPTY, MessageIsEmptyHandler);
    }

    /// <summary>
    /// 初始化伺服器事件處理
    /// </summary>
    private void InitServerEventHandler()
    {
        // Each JSON slot receives this application and is added to the inherited
        // serverReceiveHandlers list.
        ZalleNo.Log(MsgLv.ENUM_NetWork, "initServerEventHandler");

        serverReceiveHandlers.Add(new JsonSlot_AccountManager(this));
        serverReceiveHandlers.Add(new JsonSlot_Achievement(this));
        serverReceiveHandlers.Add(new JsonSlot_ClientLogin(this));
        serverReceiveHandlers.Add(new JsonSlot_Combat(this));
        serverReceiveHandlers.Add(new JsonSlot_Event(this));
        serverReceiveHandlers.Add(new JsonSlot_Farm(this));
        serverReceiveHandlers.Add(new JsonSlot_Friend(this));
        serverReceiveHandlers.Add(new JsonSlot_Guild(this));
        serverReceiveHandlers.Add(new JsonSlot_ItemMall(this));
        serverReceiveHandlers.Add(new JsonSlot_PingCheck(this));
        serverReceiveHandlers.Add(new JsonSlot_PK(this));
        serverReceiveHandlers.Add(new JsonSlot_Pve(this));
        serverReceiveHandlers.Add(new JsonSlot_PvpChart(this));
        serverReceiveHandlers.Add(new JsonSlot_Quest(this));
        serverReceiveHandlers.Add(new JsonSlot_LoginBonus(this));
        serverReceiveHandlers.Add(new JsonSlot_SlotBonus(this));
        serverReceiveHandlers.Add(new JsonSlot_Mail(this));
        serverReceiveHandlers.Add(new JsonSlot_RoleSync(this));
        serverReceiveHandlers.Add(new JsonSlot_SystemCmd(this));
        serverReceiveHandlers.Add(new JsonSlot_Common(this));
        serverReceiveHandlers.Add(new JsonSlot_Evil(this));
    }

    /// <summary>
    /// 遊戲中設定用戶輸入什麼東西要做什麼命令
    /// </summary>
    private void InitClientCommand()
    {
        //註冊ClientCommand
        ClientCommand.RegCommand();
    }

    private void InitQualitySetting()
    {
        // Switches to the quality level named Fantastic when the project defines one, logging the
        // level before and after; without that name the level stays as it was.
        string qualityName = QualitySettings.names[QualitySettings.GetQualityLevel()];
        Debug.Log("Init Quality Level:" + qualityName);
        for(int i = 0, length = QualitySettings.names.Length; i < length; i++)
        {
            if(QualitySettings.names[i] == "Fantastic")
            {
                QualitySettings.SetQualityLevel(i);
                break;
            }
        }
        qualityName = QualitySettings.names[QualitySettings.GetQualityLevel()];
        Debug.Log("Now Quality Level:" + qualityName);
    }
    
    public void SetQualitySetting(int Level)
    {
        // Level maps to a quality name through ENUM_QualityLevel, and values outside the four
        // cases keep the default Good. If the project has no level by the chosen name, the loop
        // finds no match and the current level stays.
        string QualityStr = "Good";
        switch (Level)
        {
            case (int)ENUM_QualityLevel.Fastest:
                QualityStr = "Fastest";
                break;
            case (int)ENUM_QualityLevel.Simple:
                QualityStr = "Simple";
                break;
            case (int)ENUM_QualityLevel.Good:
                QualityStr = "Good";
                break;
            case (int)ENUM_QualityLevel.Fantastic:
                QualityStr = "Fantastic";
                break;
            default:
                break;
        }

        for (int i = 0, length = QualitySettings.names.Length; i < length; i++)
        {
            if (QualitySettings.names[i] == QualityStr)
            {
                QualitySettings.SetQualityLevel(i);
                break;
            }
        }

        QualityStr = QualitySettings.names[QualitySettings.GetQualityLevel()];
        Debug.Log("Now Quality Level:" + QualityStr);
    }
    #region DepurInit
    private void InitDebugSetting()
    {
    }

    private bool isOpenDebug = false;
    #endregion
    /// <summary>
    /// 遊戲初始資源
    /// </summary>
    private IEnumerator InitResourceSystem()
    {
        // InitResourceDB must run before DownloadNewResource, which waits until every download
        // routine has completed.
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "ResourceSystem init");
        //初始化資源
        ResourceMgr.InitResourceDB();
        //下載新資源
        yield return StartCoroutine(this.DownloadNewResource());
    }

    #region 遊戲流程共用函式

    /// <summary>
    /// 退出遊戲
    /// </summary>
    public void ExitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// 從WebServer上取值(網址固定 網站方只有一個網站建置活動)
    /// CB為 str1-是否連線成功 str2-傳回的資料
    /// </summary>
    public void LoadDataFromWebServer(string URL, string PostField, string PostData, LoadUrlDone pCB)
    {
        // When no web server URL is configured, nothing is requested and pCB is not called.
        string WebServerUrl = Project2App.instance.GetWebServerSetting().ServerURL;
        if (WebServerUrl == null || WebServerUrl.Length == 0)
        {
            Debug.LogWarning("LoadDataFromWebServer:沒有WebServer的設定資訊");
            return;
        }
        WebServerUrl += URL;
        // Every double slash is collapsed and the http scheme is put in front when the string
        // lacks it. For example, a base of ABC/ plus a path of /X becomes ABC/X and then gains the
        // scheme prefix.
        WebServerUrl = WebServerUrl.Replace("//", "/");
        if (WebServerUrl.IndexOf("http://") < 0)
        {
            WebServerUrl = "http://" + WebServerUrl;
        }

        LoadURL(WebServerUrl, PostField, PostData, pCB);
    }

    /// <summary>
    /// 載入網址
    /// CB為 str1-是否連線成功 str2-傳回的資料
    /// </summary>
    public void LoadURL(string URL, string PostField, string PostData,LoadUrlDone pCB)
    {
        Debug.Log("LoadURL:" + URL);
        StartCoroutine(DoLoadURL(URL,PostField,PostData,pCB));
    }

    private IEnumerator DoLoadURL(string URL, string PostField, string PostData, LoadUrlDone pCB)
    {
        {
            WWW get;
            // A null or empty PostField means a plain GET; otherwise a form POST carrying that
            // single field with PostData as its value.
            if (PostField == null || PostField.Length == 0)
            {
                get = new WWW(URL);
            }
            else
            {
                WWWForm form = new WWWForm();
                form.AddField(PostField, PostData);
                get = new WWW(URL, form);
            }

            yield return get;

            // The callback gets the body text on success, or the WWW error text on failure, which
            // is also logged. It gets "www not done" if the request had not completed.
            if (get.isDone)
            {
                if (get.error == null)
                {
                    if (pCB != null)
                    {
                        pCB(true, get.text);
                    }
                }
                else
                {
                    if (pCB != null)
                    {
                        pCB(false, get.error);
                    }
                    Debug.LogError("LoadURL [" + URL + "] error =>" + get.error);
                }
            }
            else
            {
                if (pCB != null)
                {
                    pCB(false, "www not done");
                }
            }
        }
    }



    /// <summary>
    /// 載入網址
    /// CB為 str1-是否連線成功 str2-傳回的資料
    /// </summary>
    public void LoadTextureURL(string URL, LoadTextureUrlDone pCB)
    {
        Debug.Log("LoadTextureURL:" + URL);
        StartCoroutine(DoLoadTextureURL(URL, pCB));
    }

    private IEnumerator DoLoadTextureURL(string URL, LoadTextureUrlDone pCB)
    {
        // Always a GET; the texture is handed to the callback only when no error was reported.
        WWW get = new WWW(URL);

        yield return get;

        if (get.isDone)
        {
            if (get.error == null)
            {
                if (pCB != null)
                {
                    pCB(true, get.texture);
                }
            }
            else
            {
                if (pCB != null)
                {
                    pCB(false, null);
                }
                Debug.LogError("LoadURL error =>" + get.error);
            }
        }
        else
        {
            if (pCB != null)
            {
                pCB(false, null);
            }
        }
        // Unused assets are unloaded after every texture request, whatever the outcome.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 將http://......冠頭的網站剔除
    /// </summary>
    /// <returns></returns>
    public string GetJsonString(string Text)
    {
        // Returns the text from the first '{' onward, so any prefix before the JSON is dropped;
        // for ok{"a":1} the result is {"a":1}. Without a '{' it logs a warning and returns an
        // empty string.
        int Pos = Text.IndexOf("{");
        if (Pos == -1)
        {
            Debug.LogWarning("傳回的資料非json結構");
            return "";
        }
        return Text.Substring(Pos);
    }

    /// <summary>
    /// 下載AssetBundle
    /// </summary>
    /// <param name="Name"></param>
    /// <param name="URL"></param>
    /// <param name="Version"></param>
    public void DownloadAssertBundle(AssetBundleLoader pLoader, string Name, string URL, int Version,DownLoadData pLoadData)
    {
        // The loader's cache-aware download runs as a coroutine on this object, so it lives as
        // long as this application object.
        StartCoroutine(pLoader.DoDownLoad_UnityCache(Name, URL, Version,pLoadData));
    }
    #endregion

    /// <summary>
    /// 轉變狀態，場景不分開
    /// </summary>
    /// <param name="stateName"></param>
    public void ChangeStateByLoading(string stateName)
    {
        //直接取Loading帶下一個場景
        string nextSceneName = (this.GetGameStateByName(stateName) as GameFramework.SceneState).getSceneName();
        // The scene name was read from the target state's SceneState, so stateName must name a
        // registered SceneState; otherwise the line above dereferences null.
        ChangeStateByLoading(stateName, nextSceneName);
    }
    
    /// <summary>
    /// 轉變場景與變遊戲狀態一起做
    /// </summary>
    /// <param name="stateName"></param>
    public void ChangeStateByLoading(string stateName,string sceneName)
    {
        // Same as the full overload with no extra parameter.
        ChangeStateByLoading(stateName, sceneName, null);
    }
    
    public void ChangeStateByLoading(string stateName, string sceneName,object Param)
    {
        string loadingState = "LoadingState";
        //設定下一個state
        LoadingState state = this.GetGameStateByName(loadingState) as LoadingState;
        if (state != null)
        {
            // Before switching, all HOTween tweens are killed and the mask menu list is emptied;
            // the mask itself is not closed here. LoadingState is then given the real target and
            // entered.
            Holoville.HOTween.HOTween.Kill();
            ClearShowTranslucentMaskMenuList();
            state.SetNextSceneState(stateName, sceneName,Param);
            this.ChangeState(loadingState);
        }
        else
        {
            // Reached only when no LoadingState has been added, which means InitGameState has not
            // run yet.
            Debug.LogError("Can't find state name = " + loadingState);
        }
    }

    #region BGM
    public void InitBackSound()
    {
        // The three sources are created before the null check, so they exist even when
        // GameSystemData is missing. In that case mute, volume and the starting music are all
        // skipped.
        this.AudioSource_BackMusic   = this.transform.gameObject.AddComponent<AudioSource>();
        this.AudioSource_BackSound   = this.transform.gameObject.AddComponent<AudioSource>();
        this.AudioSource_SoundEffect = this.transform.gameObject.AddComponent<AudioSource>();
        GameSystemData pGameSystemData = instance.m_GameDataManager.m_GameSystemData;
        if (pGameSystemData == null)
        {
            return;
        }

        //BGM
        this.SetBGMusicMute(pGameSystemData.bMusicMute);
        this.SetBGMusicVolume(pGameSystemData.MusicVol);

        //Back Sound
        this.SetBGSoundMute(pGameSystemData.bSoundMute);
        this.SetBGSoundVolume(pGameSystemData.SoundVol);

        //Sound Effect
        SoundEffect.SetSoundEffectAudioSource(this.AudioSource_SoundEffect);
        // Sound effects reuse the saved background sound mute and volume rather than separate
        // settings.
        this.SetEffectSoundMute(pGameSystemData.bSoundMute);
        this.SetEffectSoundVolume(pGameSystemData.SoundVol);

        //tk2d UI Effect
        Inittk2dUIAudioManager();

        //SE 距離
        this.AudioSource_BackMusic.minDistance = 500;
        // Background music does not loop by default and SetBGMusic chooses looping per track.
        // Background sound is set to loop here, and SetBGSound leaves that setting alone.
        this.AudioSource_BackMusic.loop        = false;
        this.AudioSource_BackSound.minDistance = 500;
        this.AudioSource_BackSound.loop        = true;

        // Starts the opening track with a cool-down of -1, which turns on AudioSource looping in
        // SetBGMusic.
        instance.PlayBGMusicByGUID(10010, -1.0f);

    }

    /// <summary>
    /// 設定109之後的介面音效
    /// </summary>
    public static void Inittk2dUIAudioManager()
    {
        GameSystemData pGameSystemData = instance.m_GameDataManager.m_GameSystemData;
        if (pGameSystemData == null)
        {
            return;
        }
        // Applies the saved sound mute and volume to the AudioSource on the tk2d UI audio
        // manager's object.
        AudioSource pSource = tk2dUIAudioManager.Instance.GetComponent<AudioSource>();
        pSource.mute = pGameSystemData.bSoundMute;
        pSource.volume = pGameSystemData.SoundVol;
    }


    /// <summary>
    /// Update貫穿方式
    /// </summary>
    public void Update_BGMousic()
    {
        //Music不存在 或 slip不存在則傳回
        if (this.AudioSource_BackMusic == null || this.AudioSource_BackMusic.clip == null)
        {
            return;
        }
        //不冷卻 則傳回
        if(BackMusicCoolDown <= 0)
        {
            // A cool-down of zero or less, including -1 for looping tracks, leaves playback
            // entirely to the AudioSource.
            return;
        }

        //尚在冷卻中
        if(BackMusicCoolDownTimer > 0)
        {
            // While the pause timer runs nothing else is checked. When it reaches zero, the clip
            // starts again and a new round begins with a play count of 1.
            BackMusicCoolDownTimer -= Time.deltaTime;
            if(BackMusicCoolDownTimer <= 0)
            {
                BackMusicCoolDownTimer = 0;
                this.AudioSource_BackMusic.Play();
                BackMusicPlayerTimes = 1;
            }
            return;
        }
        //冷卻中 但播放過一次
        if (false == this.AudioSource_BackMusic.isPlaying)
        {
            // Worked cycle with CoolDown 5: SetBGMusic plays the clip with count 1, and when it
            // ends it is replayed at once with count 2. When that ends, the timer is set to 5
            // seconds and the clip plays again with count 1 after it runs out. So the track plays
            // twice back to back, then pauses.
            if(BackMusicPlayerTimes == 1)
            {
                this.AudioSource_BackMusic.Play();
                BackMusicPlayerTimes = 2;
            }
            else
            {
                BackMusicCoolDownTimer = BackMusicCoolDown;
            }
            
        }
    }

    public AudioSource GetAudioSource_BackMusic()
    {
        return this.AudioSource_BackMusic;
    }


    public void PlayBGMusicByGUID(int GUID, float CoolDown = 0f)
    {
        // Unknown GUIDs and entries without a sound name are ignored.
        S_Sound_Tmp pSoundData = GameDataDB.SoundDB.GetData(GUID);
        if(pSoundData == null)
        {
            return;
        }
        string Name = pSoundData.SoundName;
        if (Name == null)
        {
            return;
        }
        this.PlayBGMusic(Name, CoolDown);
    }
    
    
    public void PlayBGMusic(string SoundName, float CoolDown)
    {
        AudioClip Clip = SoundClipGenerator.GetClip(SoundName);
        // A name with no generated clip does nothing.
        if (Clip)
        {
            AudioSource aSource = this.GetAudioSource_BackMusic();
            // The music is left alone when the same clip is already playing, so repeated calls
            // neither restart it nor change its cool-down.
            if (aSource.clip != Clip
                || aSource.isPlaying == false)
            {
                this.SetBGMusic(Clip, CoolDown);
            }
        }
    }

    /// <summary>
    /// 音樂類
    /// CoolDown -1.0f為循環 >0則有秒數波動
    /// </summary>
    /// <param name="Clip"></param>
    /// <param name="CoolDown"></param>
    public void SetBGMusic(AudioClip Clip, float CoolDown)
    {
        ZalleNo.Log("SetBGMusic:" + Clip);
        // Stops the music and clears the cool-down first, so Update_BGMousic cannot act on the old
        // track. A null clip therefore just silences the music.
        this.AudioSource_BackMusic.Stop();

        //清除掉冷卻
        this.BackMusicCoolDown       = 0;

        if (Clip == null)
        {
            return;
        }
        //設定冷卻
        if(CoolDown == -1.0f)
        {
            // Only exactly -1 loops. Any other value, including 0, plays without looping, and only
            // values above zero get the replay cycle in Update_BGMousic.
            this.AudioSource_BackMusic.loop = true;
        }
        else
        {
            this.AudioSource_BackMusic.loop = false;
        }

        this.BackMusicCoolDown = CoolDown;
        this.AudioSource_BackMusic.clip = Clip;
        this.AudioSource_BackMusic.Play();

        // The new track starts its first round with a play count of 1.
        BackMusicPlayerTimes = 1;
    }
    #endregion


    #region Sound Effect
    public static void PlaySoundEffectOneShotByGUID(int GUID)
    {
        // Looks the name up in the sound DB; a missing entry or name plays nothing.
        S_Sound_Tmp pSoundData = GameDataDB.SoundDB.GetData(GUID);
        if (pSoundData == null)
        {
            return;
        }
        string Name = pSoundData.SoundName;
        if (Name == null)
        {
            return;
        }

        SoundEffect.PlayOneShot(Name);
    }

    public static void PlaySoundEffectDelayedByGUID(int GUID)
    {
        S_Sound_Tmp pSoundData = GameDataDB.SoundDB.GetData(GUID);
        if (pSoundData == null)
        {
            return;
        }
        string Name = pSoundData.SoundName;
        if (Name == null)
        {
            return;
        }

        // Loop values 0 and 1 set the loop flag on the source returned by
        // SoundEffect.GetAudioSource(); other values leave that flag as the last call set it.
        if(pSoundData.Loop == 0)
        {
            SoundEffect.GetAudioSource().loop = false;
        }
        else if(pSoundData.Loop == 1)
        {
            SoundEffect.GetAudioSource().loop = true;
        }

        // DelayTime is in milliseconds, so 250 becomes a 0.25-second delay.
        SoundEffect.PlayDelayed(Name, pSoundData.DelayTime * 0.001f);
    }

    public static void PlaySoundEffectLoopByGUID(int GUID)
    {
        S_Sound_Tmp pSoundData = GameDataDB.SoundDB.GetData(GUID);
        if (pSoundData == null)
        {
            return;
        }
        string Name = pSoundData.SoundName;
        if (Name == null)
        {
            return;
        }

        // Looping is switched on and not switched back here; a later Loop 0 entry passed to
        // PlaySoundEffectDelayedByGUID turns it off.
        SoundEffect.GetAudioSource().loop = true;
        SoundEffect.PlayDelayed(Name, 0.0f);      
    }

    public static void PlaySkillSoundEffectOneShotByGUID(int GUID, ENUM_SkillSoundType emType)
    {
        // Skill sounds come from the skill DB, and emType picks which of three sound columns to
        // play.
        S_Skill_Tmp pSoundData = GameDataDB.SkillDB.GetData(GUID);
        if (pSoundData == null)
        {
            return;
        }
        string Name = "";
        switch (emType)
        {
            case ENUM_SkillSoundType.MissileSound:
                Name = pSoundData.Missile_Sound;
                break;
            case ENUM_SkillSoundType.TouchSound:
                Name = pSoundData.Touch_Sound;
                break;
            case ENUM_SkillSoundType.EffectSound:
                Name = pSoundData.Effect_Sound;
                break;
        }

        // Only a null name is skipped here.
        if (Name == null)
        {
            return;
        }
        SoundEffect.PlayOneShot(Name);
    }

    public static void PlaySkillSoundEffectDelayedByGUID(int GUID, ENUM_SkillSoundType emType)
    {
        S_Skill_Tmp pSoundData = GameDataDB.SkillDB.GetData(GUID);
        if (pSoundData == null)
        {
            return;
        }
        // Each branch uses its own delay column, converted from milliseconds to seconds; an emType
        // outside the three cases plays nothing.
        string Name = "";
        switch (emType)
        {
            case ENUM_SkillSoundType.MissileSound:
                Name = pSoundData.Missile_Sound;
                if (Name == null)
                {
                    return;
                }
                SoundEffect.PlayDelayed(Name, pSoundData.Missile_Sound_Delay * 0.001f);
                break;
            case ENUM_SkillSoundType.TouchSound:
                Name = pSoundData.Touch_Sound;
                if (Name == null)
                {
                    return;
                }
                SoundEffect.PlayDelayed(Name, pSoundData.Touch_Sound_Delay * 0.001f);
                break;
            case ENUM_SkillSoundType.EffectSound:
                Name = pSoundData.Effect_Sound;
                if (Name == null)
                {
                    return;
                }
                SoundEffect.PlayDelayed(Name, pSoundData.Effect_Sound_Delay * 0.001f);
                break;
        }
    }
    #endregion

    /// <summary>
    /// 靜音
    /// </summary>
    /// <param name="mute"></param>
    public void SetBGMusicMute(bool mute)
    {
        // This and the other mute and volume setters need InitBackSound to have created their
        // sources.
        this.AudioSource_BackMusic.mute = mute;
    }

    /// <summary>
    /// 音量
    /// </summary>
    /// <param name="vol"></param>
    public void SetBGMusicVolume(float vol)
    {
        this.AudioSource_BackMusic.volume = vol;
    }

    public AudioSource GetAudioSource_BackSound()
    {
        return this.AudioSource_BackSound;
    }



    /// <summary>
    /// 背景音效
    /// </summary>
    /// <param name="Clip"></param>
    public void SetBGSound(AudioClip Clip)
    {
        Debug.Log("SetBGSound:" + Clip);
        // The current background sound is stopped first, so a null clip leaves it silent.
        this.AudioSource_BackSound.Stop();
        if (Clip == null)
        {
            return;
        }

        this.AudioSource_BackSound.clip = Clip;
        this.AudioSource_BackSound.Play();
    }

    /// <summary>
    /// 靜音
    /// </summary>
    /// <param name="mute"></param>
    public void SetBGSoundMute(bool mute)
    {
        this.AudioSource_BackSound.mute = mute;
    }

    /// <summary>
    /// 音量
    /// </summary>
    /// <param name="vol"></param>
    public void SetBGSoundVolume(float vol)
    {
        this.AudioSource_BackSound.volume = vol;
    }

    /// <summary>
    /// 靜音
    /// </summary>
    /// <param name="mute"></param>
    public void SetEffectSoundMute(bool mute)
    {
        this.AudioSource_SoundEffect.mute = mute;
    }

    /// <summary>
    /// 音量
    /// </summary>
    /// <param name="vol"></param>
    public void SetEffectSoundVolume(float vol)
    {
        this.AudioSource_SoundEffect.volume = vol;
    }

    #region 處理Message顯示

    /// <summary>
    /// 處理Message顯示
    /// </summary>
    /// <param name="message"></param>
    private void ShowMessageHandler(GameFramework.Message message)
    {
    }

    private void MessageIsEmptyHandler(GameFramework.Message message)
    {
        Debug.Log("messageIsEmptyHandler");
        // When the message queue reports it is empty, the current game state is popped.
        this.PopState();
    }
    #endregion

    #region 共用call back

    /// <summary>
    /// StartCoroutine
    /// </summary>
    /// <param name="Text"></param>
    public void StartCoroutineForCommon(CallBackForCommon pCB, List<object> parms, float waitTime = 0.0f)
    {
        StartCoroutine(DoForCommon(pCB,parms, waitTime));
    }

    private System.Collections.IEnumerator DoForCommon(CallBackForCommon pCB, List<object> parms, float waitTime = 0.0f)
    {
        // Waits only when waitTime is positive. With zero wait the callback runs immediately
        // inside StartCoroutineForCommon, because a coroutine runs synchronously up to its first
        // yield.
        if (waitTime > 0.0f)
        {
            yield return new WaitForSeconds(waitTime);
        }

        pCB(parms);
    }
    #endregion

    #region 除錯用

    /// <summary>
    /// Log text filled by ShowDebugLogCallback and shown by ShowClientDebug.
    /// </summary>
    private string debugStr = "";

    private void ShowClientDebug()
    {
        // Immediate-mode GUI: a 60 by 40 QUIT button in the top-right corner, a toggle whose label
        // reflects the debug state and, when on, a text area of the collected log.
        if(GUI.Button(new Rect(Screen.width-60,0,60,40),"QUIT"))
        {
            instance.ExitApplication();
        }

        // This local holds only the toggle label; the text area below reads the field
        // this.debugStr.
        string debugStr = "";
        if (this.isOpenDebug)
            debugStr = "-Debug";
        else
            debugStr = "+Debug";
        if (GUI.Button(new Rect(Screen.width-60,Screen.height-200-20,60,20), debugStr))
        {
            this.isOpenDebug = !this.isOpenDebug;
        }
        if (this.isOpenDebug)
        {
            GUI.TextArea(new Rect(Screen.width - 200, Screen.height - 200, 300, 200), this.debugStr);
        }
    }

    private void ShowDebugLogCallback(string condition, string stackTrace, LogType type)
    {
        // Each log entry is appended as its type in brackets followed by the message and a
        // newline; a warning "x" adds "[Warning]x".
        this.debugStr = this.debugStr + "[" + type.ToString() + "]" + condition + "\n";
    }
    #endregion

    /// <summary>
    /// 連線逾時
    /// </summary>
    public void OnTimeOut()
    {
    }

    #region ShowTranslucentMask

    /// <summary>
    /// Set to false by the idle logout in Update.
    /// </summary>
    private bool m_AutoReConnect = true;

    /// <summary>
    /// Menus that currently want the translucent mask. The mask opens on each successful add and
    /// closes when the last one is removed.
    /// </summary>
    private List<GameObject> ShowTranslucentMaskMenuList = new List<GameObject>();
    public void ClearShowTranslucentMaskMenuList()
    {
        this.ShowTranslucentMaskMenuList.Clear();
    }
    public void AddShowTranslucentMaskMenuList(GameObject aGameobject)
    {
        // Null and already-listed objects are ignored, so each menu is counted once.
        if (aGameobject == null)
        {
            return;
        }
        if (this.ShowTranslucentMaskMenuList.Contains(aGameobject))
        {
            return;
        }
        this.ShowTranslucentMaskMenuList.Add(aGameobject);
        // The list is non-empty right after the add, so the mask is opened on every successful
        // add.
        if (this.ShowTranslucentMaskMenuList.Count > 0)
        {
            this.ShowTranslucentMask();
        }
    }

    /// <summary>
    /// 設定TranslucentMask的Z值
    /// </summary>
    /// <param name="zValue"></param>
    public void SetTranslucentMaskZValue(float zValue)
    {
        Singleton<GUITranslucentMask>.instance.SetZValue(zValue);
    }


    public void RemoveShowTranslucentMaskMenuList(GameObject aGameobject)
    {
        // The mask collider colour is reset to opaque white on every call, even when the object is
        // null or not listed.
        Singleton<GUITranslucentMask>.instance.m_InputMaskCollider.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        if (aGameobject == null)
        {
            return;
        }
        if (!this.ShowTranslucentMaskMenuList.Contains(aGameobject))
        {
            return;
        }
        this.ShowTranslucentMaskMenuList.Remove(aGameobject);
        if (this.ShowTranslucentMaskMenuList.Count == 0)
        {
            // The mask closes only after the last listed menu has been removed.
            this.HideTranslucentMask();
        }
    }

    /// <summary>
    /// 回復TranslucentMask的Z值
    /// </summary>
    public void ResetTranslucentMaskZValue()
    {
        Singleton<GUITranslucentMask>.instance.ResetZValue();
    }


    public void ShowTranslucentMask()
    {
        Singleton<GUITranslucentMask>.instance.Open();
    }
    public void HideTranslucentMask()
    {
        Singleton<GUITranslucentMask>.instance.Close();
    }
    #endregion

    #region 網路連線狀態
    /// <summary>
    /// 檢查網路狀態
    /// true是有連線 false是沒連線
    /// </summary>
    public bool CheckInternetConnect()
    {
        // With no connection a localized message box is shown in English, Traditional Chinese or
        // Simplified Chinese, with English for any other language. Its OK handler restarts the
        // game.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string ErrorTitle = "";
            string ErrorMsg = "";
            string ErrorOk = "";
            switch (GetGameSystemData().languageType)
            {
                case ENUM_LanguageType.ENUM_LanguageType_EN:
                    ErrorTitle = "Connection Problem";
                    ErrorMsg = "You can not log in because your device does'nt connect with Internet or the signal is not good here!";
                    ErrorOk = "Confirm";
                    break;

                case ENUM_LanguageType.ENUM_LanguageType_ZHTW:
                    ErrorTitle = "連線問題";
                    ErrorMsg = "尚未連接網路或是訊號不良，無法登入。";
                    ErrorOk = "確認";
                    break;

                case ENUM_LanguageType.ENUM_LanguageType_ZHCN:
                    ErrorTitle = "连线问题";
                    ErrorMsg = "尚未连接网路或是讯号不良，无法登入。";
                    ErrorOk = "确认";
                    break;

                default:
                    ErrorTitle = "Connection Problem";
                    ErrorMsg = "You can not log in because your device does'nt connect with Internet or the signal is not good here!";
                    ErrorOk = "Confirm";
                    break;

            }

            Singleton<GUIMessageBox>.instance.Show(ErrorMsg, ErrorTitle, ENUM_MessageBoxType.OK, OnReconnectOKClick);
            Singleton<GUIMessageBox>.instance.SetOKButtonText(ErrorOk);
            return false;
        }
        else
        {
            return true;
        }
    }

    public void OnReconnectOKClick(tk2dUIItem uiItem)
    {
        // Restarting reloads the Start scene, which reruns initialize and its network check.
        GameReStart();
    }

    #endregion

    public void TransferToCombatScene()
    {
        //關閉掉建築播放
        if (instance.mapManager != null)
        {
            // Citizens and agent prefabs are cleared and the scene fades out, then character
            // bundles are released and memory collected before the delayed switch.
            if (instance.mapManager.AgentManager != null)
            {
                instance.mapManager.AgentManager.DeleteAllCitizens();
                instance.mapManager.AgentManager.ReleaseAllAgentPrefab();
            }
            instance.mapManager.SceneFadeOut();
        }

        ResourceMgr.ReleaseAssetBundle(ENUM_GameResourceType.Character);
        System.GC.Collect();

        NextLevel = ENUM_Level.ENUM_Level_Combat;
        // The state change follows 0.33 seconds later through Invoke, after the fade has started.
        Invoke("DoTransfer", 0.33f);
    }

    public void TransferToManageScene()
    {
        // Needs combatManager, which InitGameSystem creates.
        instance.combatManager.ReleaseAllCitizenPrefab();
        ResourceMgr.ReleaseAssetBundle(ENUM_GameResourceType.Character);

        if (instance.mapManager != null)
        {
            instance.mapManager.SceneFadeOut();
        }
        NextLevel = ENUM_Level.ENUM_Level_Manage;
        Invoke("DoTransfer", 0.33f);
    }

    public void TransferToVisitScene()
    {
        //關閉掉建築播放
        if (instance.mapManager != null)
        {
            if (instance.mapManager.AgentManager != null)
            {
                // Citizens are deleted, but agent prefabs and character bundles are kept, unlike
                // the combat transfer.
                instance.mapManager.AgentManager.DeleteAllCitizens();
            }
            instance.mapManager.SceneFadeOut();
        }

        System.GC.Collect();
        NextLevel = ENUM_Level.ENUM_Level_Manage;
        Invoke("DoTransfer", 0.33f);
    }

    public void VisitToManageScene()
    {
        //關閉掉建築播放
        if(instance.mapManager!=null)
        {
            if((instance.mapManager.AgentManager != null))
            {
                instance.mapManager.AgentManager.DeleteAllCitizens();
            }

            instance.mapManager.SceneFadeOut();
        }
        // Character bundles are released and memory collected before the delayed switch back.
        ResourceMgr.ReleaseAssetBundle(ENUM_GameResourceType.Character);
        System.GC.Collect();
        NextLevel = ENUM_Level.ENUM_Level_Manage;
        Invoke("DoTransfer", 0.33f);

    }

    private void DoTransfer()
    {
        // Called by name through Invoke from the transfer methods, so renaming it breaks those
        // calls.
        instance.ChangeStateByLoading("SceneTransferState");
    }

    public void PreLoadCharacter(string characterResourceName, CharacterResourceManager.CharacterLoaded callback)
    {
        // Starts the load and returns; WaitTimePreLoadCharacter is the variant a caller can yield
        // on to wait for the load.
        StartCoroutine(m_CharacterResourcesManager.PreLoadCharacter(characterResourceName, callback, 0, 0));
    }

    public IEnumerator WaitTimePreLoadCharacter(string characterResourceName, CharacterResourceManager.CharacterLoaded callback) {
        yield return StartCoroutine(m_CharacterResourcesManager.PreLoadCharacter(characterResourceName, callback, 0, 0));
    }

    /// <summary>
    /// 評價我們
    /// </summary>
    /// <param name="uiItem"></param>
    public void RateUs(tk2dUIItem uiItem)
    {
        //完成成就
        JsonSlot_Achievement.CompleteAchievement(ENUM_AchievementType.ENUM_Achievement_Platform5Score);
        //開啟Google商城
        PluginSystem.OpenGooglePlay(GameDataDB.StrID(MitApkConfig.GetHolder().GetOwnAreaID() + 1));
    }
    
    /// <summary>
    /// 下載新的資源
    /// </summary>
    /// <returns></returns>
    private IEnumerator DownloadNewResource()
    {
        // Preparation must run before the ten routines start. All ten are started in the same
        // frame and run side by side, and yielding on them in turn finishes only once every one
        // has completed.
        ResourceMgr.PrepareDownloadNewResource();
        Coroutine cor1 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine1());
        Coroutine cor2 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine2());
        Coroutine cor3 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine3());
        Coroutine cor4 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine4());
        Coroutine cor5 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine5());
        Coroutine cor6 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine6());
        Coroutine cor7 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine7());
        Coroutine cor8 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine8());
        Coroutine cor9 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine9());
        Coroutine cor10 =  StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine10());
        yield return cor1;
        yield return cor2;
        yield return cor3;
        yield return cor4;
        yield return cor5;        
        yield return cor6;
        yield return cor7;
        yield return cor8;
        yield return cor9;
        yield return cor10;
        yield return true;
    }
}
