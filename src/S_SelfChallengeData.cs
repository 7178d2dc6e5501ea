/// <summary>
/// The player's own challenge result: first-try flag, time, troop points, damage, god power and
/// start time as text.
/// </summary>
public class S_SelfChallengeData
{
    public bool bIsNew;                         //是否為初次挑戰
    public int iLastTime;                      //挑戰耗時(秒)
    public int iLastTroopPoint;                //通關時部隊值
    public int iDamagePercent;                 //通關時破壞度
    public int iLastGodPower;                  //通關時神力值
    public string challengeStartTime;          //挑戰開始時間
}
