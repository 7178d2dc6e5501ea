/*
 * Keeps a heartbeat with the game server. Every 20 seconds it sends a ping, slides a warning
 * message in if no reply has come within 5 seconds, and disconnects after 20. ServerBack cancels
 * both pending steps and slides the message out, and Stop cancels every scheduled call.
 */
using DG.Tweening;
using UnityEngine;

public class GUIPingCheck : MonoBehaviour
{
    protected static GUIPingCheck _instance;

    private const float m_PingServerTime = 20;
    private const float m_WaitServerBackTime1 = 5;
    private const float m_WaitServerBackTime2 = 20;
    public GameObject messageObject;
    public TextMesh messageText;

    public static GUIPingCheck instance
    {
        get
        {
            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        if ((Project2App.instance.combatManager != null) && (Project2App.instance.combatManager.GetCombatData() != null))
        {
            if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                //戰鬥中等待市逐漸消人不用Ping Pong
                return;
            }
        }
        messageText.text = GameDataDB.StrID(66);
        // The first ping comes 20 seconds after Start.
        InvokeRepeating("PingServer", m_PingServerTime, m_PingServerTime);
    }

    void PingServer()
    {
        JsonSlot_PingCheck.PingServer(Time.realtimeSinceStartup);
        Invoke("ShowMessage", m_WaitServerBackTime1);
        // The disconnect delay equals the ping interval, so an unanswered ping disconnects at
        // about the moment the next ping is sent.
        Invoke("DisConnect", m_WaitServerBackTime2);
    }

    public void ServerBack()
    {
        // Moves the message back to local x -180 over 3 seconds; ShowMessage moves it to 80.
        DG.Tweening.ShortcutExtensions.DOLocalMoveX(messageObject.transform, -180, 3);
        CancelInvoke("ShowMessage");
        CancelInvoke("DisConnect");
    }

    void ShowMessage()
    {
        DG.Tweening.ShortcutExtensions.DOLocalMoveX(messageObject.transform, 80, 3);
    }

    void DisConnect()
    {
        Project2App.instance.serverSevice.DisconnectGameServer();
    }

    public void Stop()
    {
        CancelInvoke();
    }
}
