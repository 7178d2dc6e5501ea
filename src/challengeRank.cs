/*
 * Caches challenge leaderboards and throttles requests for them. UpdateRank takes one row per
 * server packet and stores it in a per-template table keyed by rank, overwriting any row with the
 * same rank. When a packet is flagged as the end, it raises m_UpdateChallengeRankAcion with the
 * template ID. AskChallengeRankData looks up the challenge GUID for a template and checks it
 * against a 10-second cooldown. Inside the cooldown it only raises the callback, so the cached
 * data is shown again. Otherwise it clears the table stored under the GUID and sends a request
 * packet.
 */
using MsgPack.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class challengeRank
{
    /// <summary>
    /// Receives the template ID whose leaderboard is ready to display.
    /// </summary>
    public delegate void UpdateChallengeRankdelegate(int tmpID);
    //key = 活動的 tmpID  value = 活動的排行榜資料 key = rank  value = RankData
    public Dictionary<int, Dictionary<int, S_ChallengeRankData>> m_ChallengeRankDataList = new Dictionary<int, Dictionary<int, S_ChallengeRankData>>();   
    /// <summary>
    /// Stores the realtime of the last accepted request for each GUID; a GUID is added on its first
    /// request and updated only when the cooldown has passed.
    /// </summary>
    Dictionary<int, float> m_AskUpdateStartTimeList = new Dictionary<int, float>();//判斷請求的cd時間是不是在最大時間內 , key 是 challengeGUID
    /// <summary>
    /// Cooldown in seconds. Example: a request at 100s is sent. Another at 105s gives cdTime 5,
    /// which is under 10, so it is display only. One at 112s gives 12, so the timestamp resets to
    /// 112 and a new request is sent.
    /// </summary>
    float m_CDTimeMax = 10f;
    //更新完成的排行會呼叫此立即
    public UpdateChallengeRankdelegate m_UpdateChallengeRankAcion = null;
    //收到server封包開始更新排行榜資料
    public void UpdateRank(JSONPG_StoC_ChallengeRankData pg)
    {
        //拆解封包
        int tmpID = pg.iTmpID;
        S_ChallengeRankData RankData = new S_ChallengeRankData();
        RankData.iRank = pg.iRank;
        RankData.iRoleDBID = pg.iRoleDBID;
        RankData.iGameLv = pg.iGameLv;
        RankData.strOpenID = pg.strOpenID;
        RankData.strRoleName = pg.strRoleName;
        RankData.iLastTime = pg.iLastTime;
        RankData.iLastTroopPoint = pg.iLastTroopPoint;
        RankData.iDamagePercent = pg.iDamagePercent;        
        RankData.iLastGodPower = pg.iLastGodPower;
        RankData.challengeStartTime = pg.challengeStartTime;
        // The string "-1" means there is no combat record and is stored as 0. Any other string
        // goes through ulong.Parse, which throws on text that is not a non-negative number.
        if (pg.uiCombatDBID != "-1")
        {
            RankData.uiCombatDBID = ulong.Parse(pg.uiCombatDBID);
        }
        else
        {
            RankData.uiCombatDBID = 0;
        }      

        //更新資料
        if (m_ChallengeRankDataList.ContainsKey(tmpID)) //已經有這個table
        {
            Dictionary<int, S_ChallengeRankData> NewRecord = m_ChallengeRankDataList[tmpID];
            // A rank the server sends again replaces the old row, where Add would throw on the
            // duplicate key.
            if (NewRecord.ContainsKey(RankData.iRank))
            {
                NewRecord[RankData.iRank] = RankData;
            }
            else
            {
                NewRecord.Add(RankData.iRank, RankData);
            }
            m_ChallengeRankDataList[tmpID] = NewRecord;
        }
        else //沒有這桌 新增一桌
        {
            //如果這桌沒人則新加
            Dictionary<int, S_ChallengeRankData> NewRecord = new Dictionary<int, S_ChallengeRankData>();
            if (NewRecord.ContainsKey(RankData.iRank))
            {
                NewRecord[RankData.iRank] = RankData;
            }
            else
            {
                NewRecord.Add(RankData.iRank, RankData);
            }
            m_ChallengeRankDataList.Add(tmpID, NewRecord);
        }

        // The callback fires only on the packet flagged iIsEnd == 1, so listeners refresh once per
        // finished table rather than once per row.
        if (pg.iIsEnd == 1)
        {            
            if (m_UpdateChallengeRankAcion != null)
            {
                m_UpdateChallengeRankAcion(tmpID); //立即通知此course 更新
            }
        }
        ZalleNo.Log(MsgLv.ENUM_Event, "收到挑戰排行榜資料 iRank = {0},strRoleName = {1} , iLastTime = {2}, iLastTroopPoint = {3},iDamagePercent = {4}, iLastGodPower = {5}, uiCombatDBID = {6} ",
            RankData.iRank, RankData.strRoleName, RankData.iLastTime, RankData.iLastTroopPoint, RankData.iDamagePercent, RankData.iLastGodPower, RankData.uiCombatDBID);
    }

    //發送索取此table的請求  會先判斷CD是否已經超過請求時間，沒超過 直接叫用戶介面 更新顯示
    public void AskChallengeRankData(int iTmpID)
    {
        //先取得活動的guid
        S_Event_Tmp eventGUIDTemp = GameDataDB.EventDB.GetData(iTmpID);
        // An unknown template logs an error and returns before any cooldown timestamp is recorded,
        // so no request is sent.
        if (eventGUIDTemp == null)
        {
            Debug.LogError("錯誤 此TmpID 取不到活動樣板 = " + iTmpID);
            return;
        }
        int challengeGUID = eventGUIDTemp.GetChallengeGUID();
        bool isDisPlayOnly = false;
        // realtimeSinceStartup keeps counting while Time.timeScale is 0, so pausing the game does
        // not stretch the cooldown.
        float now = Time.realtimeSinceStartup;
        if (m_AskUpdateStartTimeList.ContainsKey(challengeGUID))
        {
            float startTime = m_AskUpdateStartTimeList[challengeGUID];
            float cdTime = now - startTime;
            if (cdTime < m_CDTimeMax)
            {
                isDisPlayOnly = true;
                ZalleNo.Log(MsgLv.ENUM_Event, "CD中 距離上次請求資料 {0} 秒 ", cdTime);
            }
            else //超過cd時間了 可以再請求資料
            {
                m_AskUpdateStartTimeList[challengeGUID] = now;
            }
        }
        else //記錄請求時間
        {
            // The first request for a GUID is always sent.
            m_AskUpdateStartTimeList.Add(challengeGUID, now);
        }

        if (isDisPlayOnly) //如果還在cd中 就直接送之前的資料 顯示用戶介面
        {
            if (m_UpdateChallengeRankAcion != null)
            {
                m_UpdateChallengeRankAcion(iTmpID); //立即通知此course 更新
            }
        }
        else //否則清空資料 並 送請求
        {
            if (m_ChallengeRankDataList.ContainsKey(challengeGUID))
            {
                // Clear keeps the same dictionary object, so any code holding a reference to this
                // table sees it empty until new rows arrive.
                m_ChallengeRankDataList[challengeGUID].Clear();
            }
            ZalleNo.Log(MsgLv.ENUM_Event, "索取挑戰排行榜資料 challengeGUID = {0}", challengeGUID);
            // The request carries the challenge GUID and a fixed second argument of 0.
            JsonSlot_Common.SendSimplePacket(PacketID.ENUM_JSONPG_CtoS_GetChallengeRank, challengeGUID, 0);
        }
    }
}
