  /*
   * Shows achievement and quest completion notices one at a time in a bar that slides up from the
   * bottom edge of the screen. Notices wait in a first-in first-out list loaded from game system
   * data in Awake, and the data is saved after each add and each removal. A notice starts only
   * while isEnable is true and the bar is hidden, and each Close pulls the next one. The static
   * Add methods announce each GUID once. When the bar has not woken yet, they store the text in
   * system data instead.
   */
  using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[PrefabAttribute("Prefabs/HUD/Menu/MessageUnderBar")] //場景中的固定位置
public class GUIMessageUnderBar : Singleton<GUIMessageUnderBar>
{
    private List<string> m_MessageList;

    public tk2dSlicedSprite m_MsgBG;
    public TextMesh m_MessageText;

    private bool m_Enable;
    /// <summary>
    /// Setting this to true starts the next queued notice at once. Setting it to false does not
    /// stop a notice already showing; it only keeps later ones from starting.
    /// </summary>
    public bool isEnable
    {
        get
        {
            return m_Enable;
        }
        set
        {
            m_Enable = value;
            if (m_Enable)
            {
                ShowMessage();
            }
        }
    }

    protected virtual void Awake()
    {
        this.InitPos();
        m_MessageList = Project2App.instance.m_GameDataManager.m_GameSystemData.GetMessageToShowList(); //紀錄退出遊戲前要顯示的消息，主要是為了成絶就跟任務的INTDA事件等特殊狀況

        //特別例外，因為自己本身沒有互動所以不會打開遮蔽視窗，所以需要自己操弄自己放在這裡
        Vector3 newPos = base.gameObject.transform.localPosition;        
        // Places the bar at the bottom edge of the screen; for example, a native height of 960
        // gives y = -480.
        newPos.y = -(Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionHeight / 2);
        base.gameObject.transform.localPosition = newPos;
    }

    // Use this for initialization
    void Start()
    {

    }

    public override void Close()
    {
        base.Close();
        ShowMessage();
    }

    void CloseDlg()
    {
        Close();
    }

    public override void Open()
    {
        base.Open();
        Vector3 transitionPos = base.gameObject.transform.localPosition;
        
        // Rises by the background height over 0.5 s, holds for 2 s, returns over 0.5 s and then
        // closes, so each notice takes about 3 s.
        DOTween.Sequence()
            .Append(base.gameObject.transform.DOLocalMoveY(transitionPos.y + m_MsgBG.dimensions.y, 0.5f, true))
            .AppendInterval(2.0f)
            .Append(base.gameObject.transform.DOLocalMoveY(transitionPos.y, 0.5f, true))
            .AppendCallback(CloseDlg);
    }

    //目前供外部呼叫的主要方法
    //開始跑文字，如果在跑的時候插入文字，會有問題
    //採用先入先出模式，如果需要插訊息，直接更改m_MessageList不須採用m_Enbale；做一個特殊判斷式
    public static void AddAchievementMessage(int index)
    {
        S_Achievement_Tmp achievementTmp = GameDataDB.AchievementDB.GetData(index);
        // Marks the achievement as announced before building the text, so repeated calls for the
        // same GUID show nothing.
        if (!Project2App.instance.m_GameDataManager.m_GameSystemData.CheckAchievementShowExist(achievementTmp.GetGUID()))
        {
            Project2App.instance.m_GameDataManager.m_GameSystemData.AddAchievementShow(achievementTmp.GetGUID());
            string message = string.Format(@"{0} {1} {2}", GameDataDB.StrID(1714), achievementTmp.Name_CH, GameDataDB.StrID(1716));
            // Before the bar wakes, the text goes to system data, which Awake later loads as the
            // queue.
            if (Singleton<GUIMessageUnderBar>.m_IsAwake)
            {
                Singleton<GUIMessageUnderBar>.instance.AddMessage(message);
            }
            else
            {
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddMessageToShowList(message);
                Project2App.instance.m_GameDataManager.SaveData();
            }
        }
    }

    public static void AddMissionMessage(int GUID)
    {
        //add if not exist
        if (!Project2App.instance.m_GameDataManager.m_GameSystemData.CheckQuestShowExist(GUID))
        {
            Project2App.instance.m_GameDataManager.m_GameSystemData.AddQuestShow(GUID);
            S_Quest_Tmp questDB = GameDataDB.QuestDB.GetData(GUID);
            string message = string.Format(@"{0} {1} {2}", GameDataDB.StrID(1713), questDB.Name_CH, GameDataDB.StrID(1715));
            if (Singleton<GUIMessageUnderBar>.m_IsAwake)
            {
                Singleton<GUIMessageUnderBar>.instance.AddMessage(message);
            }
            else
            {
                //GUIMessageUnderBar不是ACTIVE 但shift訊息進GDM
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddMessageToShowList(message);
                Project2App.instance.m_GameDataManager.SaveData();
            }

        }
    }

    public void AddMessage(string message)
    {
        m_MessageList.Add(message);
        Project2App.instance.m_GameDataManager.SaveData(); //防止中斷沒打到字 也要紀錄下來
        ShowMessage();
    }

    private void ShowMessage()
    {
        // Starts only when the bar is hidden, enabled and has something queued; otherwise the
        // notice waits for Close or isEnable.
        if (!this.gameObject.activeInHierarchy && m_Enable && m_MessageList.Count > 0)
        {
            OpenDlg();
        }
    }

    private void OpenDlg()
    {
        if (m_MessageList.Count > 0)
        {
            m_MessageText.text = TextMeshHelper.WarpWord(m_MessageList[0],50) ;
            m_MessageList.RemoveAt(0); //針對被中斷的工作，一直補全
            Project2App.instance.m_GameDataManager.SaveData();
            Open();
        }
    }
}
