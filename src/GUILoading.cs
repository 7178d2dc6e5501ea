/*
 * Drives the loading screen singleton in two modes. During resource loading, SetStep picks a hint
 * string and a total for the current step and resets the per-step bar. Each AddResourceValue call
 * then advances that bar by one unit against the stored total. During login, ShowForLoginServer
 * hides both bars and hints and shows one label whose text follows the current login step. SetStep
 * must run before each step's AddResourceValue calls, because it zeroes the counter and sets the
 * divisor they use.
 */
using System;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/LoadingMenu")]
public class GUILoading : Singleton<GUILoading>
{
    public GameObject m_InputMaskCollider;
    public tk2dUIProgressBar m_ProgressBar1;
    public tk2dUIProgressBar m_ProgressBar2;
    public TextMesh m_ProgressHint1;
    public TextMesh m_ProgressHint2;
    public TextMesh m_UserNote;
    public TextMesh m_LoginStepLab;

    public tk2dSlicedSprite m_BigBG;
    public tk2dSlicedSprite m_SmallBG;

    private int m_NowResourceValue; //!< 已經完成的Resource數量
    private ENUM_ResourceStep m_NowStep;
    private int m_MaxValue; // 如果是 Web 檔,以byte為單位,本地檔以canclone或是檔案數量為單位

    protected virtual void Awake()
    {
        // Clears every text and zeroes both bars, so nothing from the prefab shows before SetStep
        // or ShowForLoginServer fills them.
        m_UserNote.text = "";
        m_LoginStepLab.gameObject.SetActive(false);
        m_ProgressBar1.Value = 0f;
        m_ProgressBar2.Value = 0f;
        m_ProgressHint1.text = "";
        m_ProgressHint2.text = "";
    }
    void Start()
    {
        InitPos();
    }

    // Update is called once per frame
    void Update()
    {
    }
    public override void Open()
    {
        gameObject.SetActive(true);
    }
    public override void Close()
    {
        base.Close();
    }
    public override void CloseEX()
    {
        base.CloseEX();
    }

    /// <summary>
    /// 設定Loading時的狀態
    /// </summary>
    /// <param name="Step">目前步驟</param>
    /// <param name="MaxValue">最大量(非canclone過的,只要用表格的數量即可)</param>
    public void SetStep(ENUM_ResourceStep Step, int MaxValue = 0)
    {
        // HintID stays 0 for a step not listed below, so the hint then shows GameDataDB.StrID(0).
        int HintID = 0;
        switch (Step)
        {
            case ENUM_ResourceStep.DownLoadDBF: HintID = 2; break;
            case ENUM_ResourceStep.InitDBF: HintID = 3; break;
            case ENUM_ResourceStep.LoadUpdateResource: HintID = 4; break;
            default:
                Debug.LogWarning("GUILoading.SetStep:有未知的Step[" + Step + "]");
                break;
        }
        // For RunTime resources, the DBF steps measure against the size ResourceWebPathMgr reports
        // for "dbf". For every other resource type they count the entries in GameDataDB.DBInfos.
        // LoadUpdateResource keeps the caller's MaxValue in both cases, and unknown steps keep it
        // too after logging a warning.
        switch (C_ResourceControl.NowResourceType)
        {
            case ENUM_ResourceType.RunTime:
                switch (Step)
                {
                    case ENUM_ResourceStep.LoadUpdateResource:
                        // MaxValue已經被計算好了,故不用另外處理
                        break;
                    case ENUM_ResourceStep.DownLoadDBF: MaxValue = ResourceWebPathMgr.GetResourceSize("dbf"); break;
                    case ENUM_ResourceStep.InitDBF: MaxValue = ResourceWebPathMgr.GetResourceSize("dbf"); break;
                    default:
                        Debug.LogWarning("GUILoading.SetStep:有未知的Step[" + Step + "]");
                        break;
                }
                break;
            default:
                switch (Step)
                {
                    case ENUM_ResourceStep.LoadUpdateResource:
                        // MaxValue已經被計算好了,故不用另外處理
                        break;
                    case ENUM_ResourceStep.DownLoadDBF:
                        MaxValue = GameDataDB.DBInfos.Count; break;
                    case ENUM_ResourceStep.InitDBF:
                        MaxValue = GameDataDB.DBInfos.Count; break;
                    default:
                        Debug.LogWarning("GUILoading.SetStep:有未知的Step[" + Step + "]");
                        break;
                }
                break;
        }

        m_NowStep = Step;
        m_MaxValue = MaxValue;

        m_ProgressBar1.gameObject.SetActive(true);
        m_ProgressBar2.gameObject.SetActive(true);
        m_ProgressHint1.gameObject.SetActive(true);
        m_ProgressHint2.gameObject.SetActive(true);
        m_LoginStepLab.gameObject.SetActive(false);



        // The overall bar is the step's enum value divided by 4, so a step whose value is 2 fills
        // it to 0.5. It is set once per step, and AddResourceValue does not move it.
        m_ProgressBar1.Value = (int)Step / 4f;
        m_ProgressHint1.text = GameDataDB.StrID(HintID);

        m_ProgressBar2.Value = 0f;

        m_ProgressHint2.text = "";
        m_NowResourceValue = 0;
    }
    /// <summary>
    /// 目前進度增加一個值
    /// </summary>
    /// <param name="Name">目前處理中的檔名</param>
    public void AddResourceValue(string Name)
    {
        // Runs once per processed item; only SetStep resets this counter.
        m_NowResourceValue++;

        // With no total there is no percentage to compute, so the bar is shown full and the hint
        // shows the raw count instead.
        if(m_MaxValue>0)
        {
            // Example: with m_MaxValue at 200, the 50th call gives 0.25, shown as "25%"; the "0"
            // format rounds to a whole percent.
            float ratio = (float)m_NowResourceValue / (float)m_MaxValue;
            m_ProgressBar2.Value = ratio;
            m_ProgressHint2.text = string.Format("{0:0}%", ratio * 100f);
        }
        else
        {
            m_ProgressBar2.Value = 1;
            m_ProgressHint2.text = string.Format("{0}", m_NowResourceValue);
        }

        // The tip label gets its text only during InitDBF, and only when the processed name
        // contains "UserNote".
        if (m_NowStep == ENUM_ResourceStep.InitDBF && Name.IndexOf("UserNote") >= 0)
            m_UserNote.text = "小貼士(尚未有表格)";
    }
    /// <summary>
    /// 顯示連Server的流程
    /// </summary>
    public void ShowForLoginServer(ENUM_ShowLoginStep emStep, System.Object Param)
    {
        // Outside the state named "LoginState" the call does nothing, so login progress never
        // appears over other states.
        if (Project2App.instance.GetCurrentGameState().name != "LoginState")
        {
            return;
        }
        // Opens the screen itself when it is not already active, so callers need not open it
        // first.
        if (this.gameObject.activeInHierarchy == false)
        {
            this.Open();
        }
        // Switches to login mode, with bars and hints hidden and the step label shown; SetStep
        // switches them back.
        m_ProgressBar1.gameObject.SetActive(false);
        m_ProgressBar2.gameObject.SetActive(false);
        m_ProgressHint1.gameObject.SetActive(false);
        m_ProgressHint2.gameObject.SetActive(false);
        m_LoginStepLab.gameObject.SetActive(true);

        // Any step not listed keeps 78, the same text as BeginLogin.
        int HintID = 78;
        switch (emStep)
        {
            case ENUM_ShowLoginStep.BeginLogin: HintID = 78; break;
            case ENUM_ShowLoginStep.Policy_Connect: HintID = 79; break;
            case ENUM_ShowLoginStep.Policy_Success: HintID = 80; break;
            case ENUM_ShowLoginStep.Policy_Version: HintID = 81; break;
            case ENUM_ShowLoginStep.Policy_WorldInfo: HintID = 82; break;
            case ENUM_ShowLoginStep.GameServer_Connect: HintID = 83; break;
            case ENUM_ShowLoginStep.GameServer_Success: HintID = 84; break;
            case ENUM_ShowLoginStep.GameServer_AccountInfo: HintID = 85; break;
            case ENUM_ShowLoginStep.GameServer_GameObjID: HintID = 86; break;
            case ENUM_ShowLoginStep.GameServer_RoleBaseData: HintID = 87; break;
            case ENUM_ShowLoginStep.GameServer_RoleDataFinish: HintID = 88; break;
        }
        m_LoginStepLab.text = GameDataDB.StrID(HintID);

    }
}
