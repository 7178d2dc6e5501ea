/// <summary>
/// The server's version of the combat outcome. iBCountValid marks whether the combat counts, and it
/// replaces the client's Can counts. The remaining fields mirror the client report, so they can be
/// compared with what was sent.
/// </summary>
public class JSONPG_StoC_FinishCombatResult
{
    public int PKID = 2107;
    public ENUM_FinishCombatResult emResult;

    public string uiCombatDBID;
    public int iAtkRoleDBID;
    public int iDefRoleDBID;
    public int iGotGold;    // 實際上獲得的金錢
    public int iGotSP;      // 實際上獲得的能源
    public int iScore;
    public int iDamagePercent;
    public int iBCountValid;        // 是否為有效的一場戰鬥
    public int iBCountGot_All;      // 實際上拆了總數
    public int iBCountGot_Biz;      // 實際上拆了商業
    public int iBCountGot_Def;      // 實際上拆了國防
    public int iTroopCost;      // 士兵部屬花的人口
    public int iGPCost;         // 神力使用次數 /eGodPower
    public int iGMCost;         // 傭兵使用次數 /eGodMercenaryVote
    public int iIMCost;         // 教官使用次數 /eInstructor
    public int iTacticalCostA;      // 戰術物資A使用次數 /eTacticalItemA
    public int iTacticalCostB;      // 戰術物資B使用次數 /eTacticalItemB
}
