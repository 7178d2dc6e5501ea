/*
 * Declares the quest packet payloads: claiming a quest reward, refreshing a daily random quest and
 * updating a quest's progress and state. Each request is paired with a reply that carries a result
 * code, and the pairs take consecutive PKID values from 550 to 555.
 */
using System;
using Robot;

[Serializable]
public class JSONPG_CtoS_GetQuestReward
{
    public int iPos;
    public int PKID = 550;
}

[Serializable]
public class JSONPG_StoC_GetQuestRewardResult
{
    public ENUM_GetQuestRewardResult emResult;
    public int iPos;
    public int PKID = 551;
}

[Serializable]
public class JSONPG_CtoS_RefreshDailyRandomQuest
{
    public int iPos;
    public int PKID = 552;
}

[Serializable]
public class JSONPG_StoC_RefreshDailyRandomQuestResult
{
    public ENUM_RefreshDailyRandomQuestResult emResult;
    public int iPos;
    public int PKID = 553;
}

[Serializable]
public class JSONPG_CtoS_UpdateQuestData
{
    public int iPos;
    public int iProgress;
    public ENUM_QuestState emState;
    public int PKID = 554;
}

[Serializable]
public class JSONPG_StoC_UpdateQuestDataResult
{
    public ENUM_UpdateQuestDataResult emResult;
    public int iPos;
    public int PKID = 555;
}
