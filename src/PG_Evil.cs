/*
 * Receives the server's evil state packet and stores it in the role's EvilStateData, turning the
 * remaining iTurnToEvilLastTime into an end time on the local realtime clock. The handler compares
 * the new state with the previous one and broadcasts a scrolling message only on a change into
 * ReadyToEvil or into Normal. It then asks the stored data to display itself.
 */
using LitJson;
using GameFramework;

/// <summary>
/// 邪神值狀態
/// </summary>
public class JSONPG_StoC_EvilState //server 送給 ui
{
    public int PKID = 1050;

    /// <summary>
    /// 目前的邪惡值
    /// </summary>
    public int iEvilValue;
    /// <summary>
    /// 目前的邪惡狀態
    /// 天使 正常 譁變中 邪惡
    /// </summary>
    public ENUM_EvilState emEvilState;
    /// <summary>
    /// 譁變剩餘時間
    /// </summary>
    public int iTurnToEvilLastTime;
    /// <summary>
    /// 掛機總累積時間
    /// </summary>
    public int iTotleOnlineTime;
}

public class JsonSlot_Evil : BaseHandler
{
    public JsonSlot_Evil(GameFramework.NetGameApplication gameApplication) : base(gameApplication)
    { }

    override protected void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SendEvilState, typeof(JSONPG_StoC_EvilState), _JSONPG_StoC_EvilState);
    }

    #region --- 接收 ---
    private void _JSONPG_StoC_EvilState(object data)
    {
        JSONPG_StoC_EvilState _data = data as JSONPG_StoC_EvilState;
        ZalleNo.Log(MsgLv.ENUM_EvilSys, "收到了邪惡值資料 邪惡值= {0}, 邪惡狀態 = {1}, 邪惡剩餘時間 = {2}, 掛網累計時間 = {3}",_data.iEvilValue, _data.emEvilState.ToString(), _data.iTurnToEvilLastTime, _data.iTotleOnlineTime);
        //更新資料
        EvilStateData tmpEvilData = Project2App.instance.roleSystem.GetRoleData().evilStateData;
        // The previous state is read before it is overwritten, so the two checks below fire only
        // on a transition and not on every repeated packet.
        ENUM_EvilState lastEmEvilState = tmpEvilData.emEvilState;

        tmpEvilData.iEvilValue = _data.iEvilValue;
        tmpEvilData.emEvilState = _data.emEvilState;
        tmpEvilData.iTurnToEvilLastTime = _data.iTurnToEvilLastTime;
        tmpEvilData.iTotleOnlineTime = _data.iTotleOnlineTime;
        float timer = UnityEngine.Time.realtimeSinceStartup;
        // Turns a countdown into an absolute time. For example, at realtime 500.0 with 300
        // remaining, fTurnToEvilEndTime becomes 800.0.
        tmpEvilData.fTurnToEvilEndTime = timer + tmpEvilData.iTurnToEvilLastTime;
        
        //譁變 發播放送跑馬燈訊息
        if (tmpEvilData.emEvilState == ENUM_EvilState.ENUM_EvilState_ReadyToEvil && lastEmEvilState != tmpEvilData.emEvilState)
        {
            // Integer division drops the remainder, so 300 gives 5 and 90 gives 1.
            string msg = string.Format(GameDataDB.StrID(1071), (tmpEvilData.iTurnToEvilLastTime / 60));
            Project2App.instance.m_BroadcastMessage.AddMessage(msg, ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown);
        }

        //世界重生 播放送跑馬燈訊息
        if (tmpEvilData.emEvilState == ENUM_EvilState.ENUM_EvilState_Normal && lastEmEvilState != tmpEvilData.emEvilState)
        {
            string msg = string.Format(GameDataDB.StrID(1072));
            Project2App.instance.m_BroadcastMessage.AddMessage(msg, ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown);
        }

        // Writing the object back keeps role data current even if EvilStateData is a value type,
        // where tmpEvilData would hold a copy.
        Project2App.instance.roleSystem.GetRoleData().evilStateData = tmpEvilData;

        //顯示目前狀態
        Project2App.instance.roleSystem.GetRoleData().evilStateData.ShowEvilState(); 
    }

    #endregion
}
