/// <summary>
/// Results of a finished combat: resources gained, score, damage, building counts, entry costs and
/// troop points left.
/// </summary>
public class S_FinishCombatData
{
    public int gotGold;
    public int gotSP;
    public int score;
    public int damagePercent;

    //戰後增加的建築數量  
    public int bCountCan_All;
    public int bCountCan_Biz;
    public int bCountCan_Def;

    //可以治療的建築數量
    public int bCountGot_All;
    public int bCountGot_Biz;
    public int bCountGot_Def;

    //花費(入場券)
    public int troopCost;
    public int gmCost;
    public int gpCost;
    public int imCost;
    public int tacticalCostA;
    public int tacticalCostB;

    //戰後部隊值
    public int lastTroopPoint;
}
