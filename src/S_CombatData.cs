/*
 * Per-combat state for one attack: attacker and defender, resources at stake, timers, counts of
 * destroyed business and defense buildings, star checks and PVE markers. Init resets only the two
 * role IDs, gained resources, timers, the building counters, star and percent flags, dispatch
 * time, mall spend and pveGuid. mode, rivalPos, resGold, resSP, the totals, defender guild data,
 * state, isPve and both resource ratios keep their old values, so a reused instance needs those
 * set by the caller.
 */
using Robot;

public class S_CombatData
{
    public ulong combatDBID;
    public ENUM_PrepareCombatMode mode;
    public int rivalPos;
    public int atkRoleDBID;
    public int resGold;
    public int resSP;
    public System.DateTime createTime;
    public int totalBuildingHP;

    public int checkLV;

    //custom fill
    public int defRoleDBID; // -1-誳地玩家, DBID-玩家DBID
    public string defGName;
    public int defGIcon1;
    public int defGIcon2;
    public int defGIcon3;
    public ENUM_CombatSysType combatMode;
    public bool isPreview;//是否為假戰鬥(補助戰報) PK才需要設定

    public string accountName;

    // 紀錄 玩家 被攻擊 獲得的資源
    public int gotedGold;   // HP 、 可榨 減少時 -> 增加 
    public int gotedSP;
    public int gotedPercent;    // 計算百分比 以這個為主 減少時判斷這個有無減少
 
	// 戰鬥時間
    public float combatStartTime;
    public float battleConfirmStartTime;
    public float combatTimer;
    public float battleConfirmTimer;

    public int buildingCounter;     // 總配置可佔領數量

    // 財務
    public int bizCounter;          // 已毀滅的 factory Count
    public int bizTotal;            // factory 總數

    // 防禦
    public int defCounter;          // 已毀滅的 defense Count
    public int defTotal;            // defense 總數

    // 星星
    public int starCounter;         // 計算得星星 數量
    public bool starChecker;        // 勝利星星 boolean

    // 百分比星星獎勵
    public bool percentChecker50;
    public bool percentChecker75;

    public System.DateTime lastDispatchTime;
    public int spentItemMallPointSum;

    public ENUM_CombatState state;

	//PVE
	public bool isPve;
    public int pveGuid;

    public float defAtkGoldResRatio; // 防禦方佔領 決定要怎樣檢查被偷
    public float defAtkSPResRatio;

    /// <summary>
    /// lastDispatchTime becomes 1970-01-01, the Unix epoch, and pveGuid becomes -1, while the other
    /// reset fields become 0 or false.
    /// </summary>
    public void Init()
    {
        atkRoleDBID = 0;
        defRoleDBID = 0;
        gotedGold = 0;
        gotedSP = 0;
        gotedPercent = 0;
        combatStartTime = 0;
        combatTimer = 0.0f;
        battleConfirmStartTime = 0;
        battleConfirmTimer = 0.0f;
        buildingCounter = 0;
        bizCounter = 0;
        defCounter = 0;
        starCounter = 0;
        starChecker = false;
        percentChecker50 = false;
        percentChecker75 = false;
        lastDispatchTime = new System.DateTime(1970, 1, 1);
        spentItemMallPointSum = 0;
        pveGuid = -1;
    }
}
