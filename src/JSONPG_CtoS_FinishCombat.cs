/// <summary>
/// The client reports the combat outcome. Each building count is split into a total, business and
/// defence; the Can fields give how many could be destroyed, the Got fields how many actually were.
/// The cost fields count how many times each resource was used.
/// </summary>
public class JSONPG_CtoS_FinishCombat
{
    public int PKID = 2106;

    public int iGotGold;            // 實際上獲得的金錢
    public int iGotSP;              // 實際上獲得的能源
    public int iScore;
    public int iDamagePercent;
    public int iBCountCan_All;      // 可拆總數
    public int iBCountCan_Biz;      // 可拆商業
    public int iBCountCan_Def;      // 可拆國防
    public int iBCountGot_All;      // 實際上拆了總數
    public int iBCountGot_Biz;      // 實際上拆了商業
    public int iBCountGot_Def;      // 實際上拆了國防
    public int iTroopCost;          // 士兵部屬花的人口
    public int iGPCost;             // 神力使用次數 /eGodPower
    public int iGMCost;             // 傭兵使用次數 /eGodMercenaryVote
    public int iIMCost;             // 教官使用次數 /eInstructor
    public int iTacticalCostA;      // 戰術物資A使用次數 /eTacticalItemA
    public int iTacticalCostB;      // 戰術物資B使用次數 /eTacticalItemB
}
