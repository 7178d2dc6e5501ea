/*
 * Keeps each account's attack and defence combat histories as lists keyed by account name, and
 * answers lookups against them: the highest combat ID, the newest defence time, and an entry by ID
 * for the signed-in account. UpdateRoleCombatHistory is the write path. It appends attack entries,
 * caps them at 30, and writes defence entries by position, raising a new-defence marker when an
 * entry is new. DelExpireCombatHistory trims both lists to a size limit, and UpdateHistoryFlag
 * turns off replay on entries older than three days. Most writers finish by passing the
 * dictionaries to the game data store and saving, and LoadDataFromGameData replaces them from that
 * store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatHistoryManager
{
    //防守方歷程
    public Dictionary<string, List<S_CombatHistory>> m_ClientAccountDataCombatHistoryAtk = new Dictionary<string, List<S_CombatHistory>>();
    //攻擊方歷程
    public Dictionary<string, List<S_CombatHistory>> m_ClientAccountDataCombatHistoryDef = new Dictionary<string, List<S_CombatHistory>>();

    /// <summary>
    /// 取得最大 combatDBID
    /// </summary>
    public ulong GetLatestAtkDBID(string accountName)
    {
        // Starting at 0 means a missing or empty list gives 0, and any real ID wins. For IDs 5, 12
        // and 9 the result is 12.
        ulong latestID = 0;
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out List<S_CombatHistory> combatHistoryList);
        if (combatHistoryList != null)
        {
            foreach (S_CombatHistory combatHistory in combatHistoryList)
            {
                if (combatHistory.combatDBID > latestID)
                {
                    latestID = combatHistory.combatDBID;
                }
            }
        }
        return latestID;
    }
    public ulong GetLatestDefDBID(string accountName)
    {
        ulong latestID = 0;
        // This reads the dictionary held by the app-wide manager instance, not this object's field
        // directly.
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out List<S_CombatHistory> combatHistoryList);
        if (combatHistoryList != null)
        {
            foreach (S_CombatHistory combatHistory in combatHistoryList)
            {
                if (combatHistory.combatDBID > latestID)
                {
                    latestID = combatHistory.combatDBID;
                }
            }
        }
        return latestID;
    }
    public System.DateTime GetLatestDefTime(string accountName)
    {
        // A missing or empty list returns the default DateTime, which is earlier than any real
        // creation time.
        System.DateTime latestTime = new System.DateTime();
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out List<S_CombatHistory> combatHistoryList);
        if (combatHistoryList != null)
        {
            foreach (S_CombatHistory combatHistory in combatHistoryList)
            {
                if(combatHistory.createTime > latestTime)
                {
                    latestTime = combatHistory.createTime;
                }
            }
        }
        return latestTime;
    }
    public S_CombatHistory GetDefHistoryByDBID(ulong DBID)
    {
        S_CombatHistory combatHistory = null;

        // The account comes from the current role's data, not from a parameter, so this only
        // searches the signed-in player's defence history.
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(Project2App.instance.roleSystem.GetRoleData().accountData.accountName, out List<S_CombatHistory> combatHistoryList);

        if (combatHistoryList != null)
        {
            // FindIndex returns the first match, so with duplicate IDs only the earliest entry is
            // returned.
            int index = combatHistoryList.FindIndex(x => x.combatDBID.Equals(DBID));
            if (index >= 0)
            {
                combatHistory = combatHistoryList[index];
            }
        }
        else
        {
            // The error is logged only when the account has no list at all. An unknown ID returns
            // null silently.
            Debug.LogError(string.Format("沒有防守歷程資料"));
        }

        return combatHistory;
    }
    //歷程中的資訊可能會改變 ， 但id不會 ， 不用清除舊list 只要對它修改 ， Dictionary 中即會按 accountName 更新紀錄
    public void SetDefHistoryRevenged(ulong DBID)
    {
        // A null result, meaning no list or no matching ID, leaves everything unchanged.
        S_CombatHistory combatHistory = GetDefHistoryByDBID(DBID);
        if (combatHistory != null)
        {
            combatHistory.flag.Revenge = true;
        }
    }

    public S_CombatHistory GetAtkHistoryByDBID(ulong DBID)
    {
        S_CombatHistory combatHistory = null;

        // This matches the defence lookup above, but over the attack dictionary.
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryAtk.TryGetValue(Project2App.instance.roleSystem.GetRoleData().accountData.accountName, out List<S_CombatHistory> combatHistoryList);

        if (combatHistoryList != null)
        {
            int index = combatHistoryList.FindIndex(x => x.combatDBID.Equals(DBID));
            if (index >= 0)
            {
                combatHistory = combatHistoryList[index];
            }
        }
        else
        {
            Debug.LogError(string.Format("沒有進攻歷程資料"));
        }

        return combatHistory;
    }

    public void SaveDataToGameData()
    {
        DeletableGameData deletableGameData = Project2App.instance.m_GameDataManager.m_DeletableGameData;

        // The game data store receives references to the live dictionaries, not copies, so later
        // edits here are visible there before the next save.
        deletableGameData.ClientCombatHistoryAtk = m_ClientAccountDataCombatHistoryAtk;
        deletableGameData.ClientCombatHistoryDef = m_ClientAccountDataCombatHistoryDef;
        Project2App.instance.m_GameDataManager.SaveData();
    }
    public void LoadDataFromGameData()
    {
        DeletableGameData deletableGameData = Project2App.instance.m_GameDataManager.m_DeletableGameData;

        // Whatever the store holds replaces the live dictionaries outright, and any unsaved
        // in-memory entries are dropped.
        m_ClientAccountDataCombatHistoryAtk = deletableGameData.ClientCombatHistoryAtk;
        m_ClientAccountDataCombatHistoryDef = deletableGameData.ClientCombatHistoryDef;
    }

    public void SaveToPlayerRoleData()
    {
        // Without a role system or role data there is no account name or account ID to write
        // under, so nothing is pushed.
        if (Project2App.instance.roleSystem == null || Project2App.instance.roleSystem.GetRoleData() == null)
        {
            return;
        }
        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        int roleDBID = Project2App.instance.roleSystem.GetRoleData().accountData.accountDBID;
        //戰鬥歷程
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out List<S_CombatHistory> combatHistoryAtkList);
        if (combatHistoryAtkList != null)
        {
            int index = 0;
            foreach (S_CombatHistory combatHistory in combatHistoryAtkList)
            {
                // Each entry is sent with its position in the list, so the receiver can keep the
                // same order.
                Project2App.instance.roleSystem.UpdateRoleCombatHistory(roleDBID, (int)CombatHistoryType.Atk, index, combatHistory);
                index++;
            }
        }
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out List<S_CombatHistory> combatHistoryDefList);
        if (combatHistoryDefList != null)
        {
            int index = 0;
            foreach (S_CombatHistory combatHistory in combatHistoryDefList)
            {
                Project2App.instance.roleSystem.UpdateRoleCombatHistory(roleDBID, (int)CombatHistoryType.Def, index, combatHistory);
                index++;
            }
        }
    }
    public void UpdateRoleCombatHistory(int roleDBID, int type, int index, S_CombatHistory combatHistory)
    {
        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        if (roleData == null)
        {
            return;
        }

        // Updates for a role other than the signed-in one are ignored, but the save at the end
        // still runs.
        if(roleData.roleDBID == roleDBID)
        {
            if(type == (int)CombatHistoryType.Atk)
            {
                List<S_CombatHistory> tempHistoryList = null;
                m_ClientAccountDataCombatHistoryAtk.TryGetValue(roleData.accountData.accountName, out tempHistoryList);
                //如果沒有紀錄則建立一個新的
                if (tempHistoryList == null)
                {
                    tempHistoryList = new List<S_CombatHistory>();
                    m_ClientAccountDataCombatHistoryAtk.Add(roleData.accountData.accountName, tempHistoryList);
                }
                // 補償還原TmpID
                combatHistory.bonusTmpID = (int)CombatBonusMethod_Type.Uninitialized;
                // Attack entries are always appended; the index argument is not used on this path.
                tempHistoryList.Add(combatHistory);

                //如果超過 30筆 則刪除掉最早之前的紀錄
                if (tempHistoryList.Count > 30)
                {
                    // Index 0 is the oldest entry, so the cap keeps the newest 30. With 30 stored,
                    // one more makes 31 and the first is dropped.
                    tempHistoryList.RemoveAt(0);
                }
            }
            else if(type == (int)CombatHistoryType.Def)
            {
                List<S_CombatHistory> tempHistoryList = null;
                m_ClientAccountDataCombatHistoryDef.TryGetValue(roleData.accountData.accountName, out tempHistoryList);
                //如果沒有紀錄則建立一個新的
                if (tempHistoryList == null)
                {
                    // The 30 is only the starting capacity. This path does not cap the defence
                    // list.
                    tempHistoryList = new List<S_CombatHistory>(30);
                    m_ClientAccountDataCombatHistoryDef.Add(roleData.accountData.accountName, tempHistoryList);
                }

                bool isNewHistory = false;
                // 如果有，就代表玩家想看別人的歷程 ，或 handling 更新 , 會有兩次 ，　才會確定
                if (tempHistoryList.Count > index)
                {
                    // Writing the same entry again keeps the same ID and counts as an update. A
                    // different ID at that slot counts as a new history.
                    if(tempHistoryList[index].combatDBID != combatHistory.combatDBID)
                    {
                        isNewHistory = true;
                    }
                    tempHistoryList[index] = combatHistory;
                }
                // 如果沒有，則一定是新增歷程
                else
                {
                    // Any index at or past the end appends. Index 5 with 2 entries stores the
                    // entry at position 2.
                    tempHistoryList.Add(combatHistory);
                    isNewHistory = true;
                }
                // 是新歷程則 設定 有 新紅點
                if (isNewHistory)
                {
                    // Registering the ID lets the unread marker track it, and the HUD count is
                    // refreshed only when the HUD exists.
                    Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewDefenseHistory(combatHistory.combatDBID);
                    if (GUIHUD.instance != null)
                    {
                        GUIHUD.instance.UpdateUnreadMessageCount();
                    }
                }
            }
        }

        SaveDataToGameData();
    }

    //更新攻擊方的戰鬥歷程表情
    public void UpdateAtkCombatMood(ulong combatDBID, int moodID)
    {
        ZalleNo.Log(MsgLv.ENUM_Mood, "更新攻擊方的戰鬥歷程表情 combatDBID = {0}, moodID = {1} ", combatDBID, moodID);

        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        List<S_CombatHistory> tempHistoryList = null;
        m_ClientAccountDataCombatHistoryAtk.TryGetValue(roleData.accountData.accountName, out tempHistoryList);
        if(tempHistoryList == null)
        {
            ZalleNo.Log(MsgLv.ENUM_Mood, "錯誤，找不到戰鬥歷程紀錄");
            return;
        }

        // The loop does not stop at the first match, so every entry with this ID gets the mood.
        // The change is not saved here.
        foreach (S_CombatHistory combatHistory in tempHistoryList)
        {
            if (combatHistory.combatDBID == combatDBID)
            {
                combatHistory.RivalMood = moodID;
                ZalleNo.Log(MsgLv.ENUM_Mood, "成功設定攻擊方的戰鬥歷程表情!!");
            }
        }
    }

    //刪除過期的戰鬥歷程
    public void DelExpireCombatHistory()
    {
        int count = 0;
        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        // 1. 清除防守方歷程
        m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out List<S_CombatHistory> atkHistoryList);
        if (atkHistoryList != null)
        {
            count = atkHistoryList.Count;
            // Entries are removed from the front, so the oldest go first until the count is no
            // larger than MaxCombatHistories.
            while (count > (int)ENUM_Define_Size.MaxCombatHistories)
            {
                atkHistoryList.RemoveAt(0);
                count = atkHistoryList.Count;
            }
        }
        // 2. 清除進攻方歷程
        m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out List<S_CombatHistory> defHistoryList);
        if (defHistoryList != null)
        {
            count = defHistoryList.Count;
            while (count > (int)ENUM_Define_Size.MaxCombatHistories)
            {
                // 清除紅點
                S_CombatHistory historyData = defHistoryList[0];
                // A defence entry may still carry a new-history marker, and that marker is cleared
                // before removal so the unread count does not keep a deleted entry.
                if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewDefenseHistory(historyData.combatDBID) )
                {
                    Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewDefenseHistory( historyData.combatDBID);
                }
                defHistoryList.RemoveAt(0);
                count = defHistoryList.Count;
            }
        }
        SaveDataToGameData();
    }

    public void UpdateHistoryFlag()
    {
        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out List<S_CombatHistory> atkHistoryList);
        if (atkHistoryList != null)
        {
            // The boolean is passed through to the helper, where it does not affect the result.
            UpdateHistoryReplayFlag(atkHistoryList, true);
        }
        m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out List<S_CombatHistory> defHistoryList);
        if (defHistoryList != null)
        {
            UpdateHistoryReplayFlag(defHistoryList, false);
        }

        SaveDataToGameData();
    }

    private void UpdateHistoryReplayFlag(List<S_CombatHistory> combatHistoryList, bool checkRPFile)
    {
        int index = 0;
        // 產生時間
        DateTime nowTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        // 將要處理的Index
        List<HistorySortData> haveResourceHistoryList = new List<HistorySortData>();

        index = 0;
        foreach (S_CombatHistory data in combatHistoryList)
        {
            // 時間過3天則不可以Replay
            if (data.createTime.AddDays(3) <= nowTime)
            {
                // Replay is only ever switched off here; entries inside the window keep whatever
                // flag they already had.
                data.flag.Replay = false;
            }
            else
            {
                // Entries still inside the window are recorded with their list position and
                // creation time.
                HistorySortData sortData;
                sortData.dataIndex = index;
                sortData.createTime = data.createTime;
                haveResourceHistoryList.Add(sortData);
            }
            index++;
        }
    }

    /// <summary>
    /// Pairs an entry's position in its history list with its creation time.
    /// </summary>
    public struct HistorySortData
    {
        public int dataIndex;
        public System.DateTime createTime;
    }
}
