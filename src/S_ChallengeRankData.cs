/// <summary>
/// One entry of the challenge ranking list.
/// </summary>
public class S_ChallengeRankData
{
    public int iRank;                      //排名
    public int iRoleDBID;                  //玩家ID
    public int iGameLv;                    //玩家等級
    public string strOpenID;               //玩家Id
    public string strRoleName;             //玩家名稱
    /// <summary>
    /// iLastTime is in seconds.
    /// </summary>
    public int iLastTime;                  //挑戰耗時(秒)
    public int iLastTroopPoint;            //通關時部隊值
    public int iDamagePercent;             //通關時破壞度
    public int iLastGodPower;              //通關時神力值
    public string challengeStartTime;      //挑戰開始時間
    /// <summary>
    /// This links the entry to the battle record with the same combatDBID.
    /// </summary>
    public ulong uiCombatDBID;             //戰鬥 combatDBID
}
