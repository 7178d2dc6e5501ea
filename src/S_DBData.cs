/*
 * Data records for a role and what it owns or has done: base profile, barracks, achievements,
 * events, login and slot bonuses, roads, buildings, citizens, combat history, mail, friends and
 * traps. Most classes are plain field holders; many allocate their arrays and nested objects at
 * construction, so array sizes are fixed from the start and nested parts are never null on a new
 * object. The three flag classes here share one reflection-based Init that sets each public field
 * to false, and several constructors and Reset use -1 as a start value.
 */
using System.Reflection;
using Robot;

[System.Serializable]
public class S_RoleOptionFlag
{
    public bool ChangeServer; //轉服限制,只能轉一次(永久)	
    public bool PvpEnable; //駭客封鎖
    public bool CanGachaNewbieFree; //是否可以抽新手免費
    public bool option_4;
    public bool option_5;
    public bool option_6;
    public bool option_7;
    public bool option_8;
    public bool option_9;
    public bool option_10;
    public bool option_11;
    public bool option_12;
    public bool option_13;
    public bool option_14;
    public bool option_15;
    public bool option_16;
    public bool option_17;
    public bool option_18;
    public bool option_19;
    public bool option_20;
    public bool option_21;
    public bool option_22;
    public bool option_23;
    public bool option_24;
    public bool option_25;
    public bool option_26;
    public bool option_27;
    public bool option_28;
    public bool option_29;
    public bool option_30;
    public bool option_31;
    public bool option_32;

    /// <summary>
    /// GetFields() returns the public fields, all bool here, and each is set to false by
    /// reflection; a public field of another type would make SetValue throw, and private fields are
    /// not touched.
    /// </summary>
    public void Init()
    {
        System.Reflection.FieldInfo[] fields = this.GetType().GetFields();
        foreach (var item in fields)
        {
            item.SetValue(this, false);
        }
    }
}

[System.Serializable]
public class S_BaseRoleData
{
    public string roleName;
    public System.DateTime createTime;
    public System.DateTime lastLoginTime;
    public System.DateTime lastLogoutTime;
    public System.DateTime lastDailyResetTime;
    public System.DateTime lastRefreshDailyRTime;
    public System.DateTime protectEndTime;
    public System.DateTime protectCD;
    public System.DateTime pvpRivalListCD;
    public int refreshRivalListCount;
    public int refreshRivalListCount_IM;
    public int zoneMsgFreeCount; //免費頻道發言次數
    public System.DateTime joinGuildCD;
    public int guildDBID;
    public int itemMallPointP;
    public int itemMallPointPSum;
    public int itemMallPointG;
    public int itemMallPointGSum;
    public int bonusPoint;
    public int starChip;
    public int gold;
    public int sp;
    /// <summary>
    /// Created here so the flags can be read without a null check; a new role starts with every
    /// flag false.
    /// </summary>
    public S_RoleOptionFlag optionFlag = new S_RoleOptionFlag();
    public int[] evolutionPoint = new int[4];
    public int mapExpandLv;
    public int gameLv;
    public int gameExp;
    public int pvpLv; //LV25前為進度紀錄作用
    public int pvpExp;
    public ENUM_LanguageType languageType;
    public ENUM_GamePlatform platform; //platform保險用非必要
    public int userGuideFlag1; //userGuideFlag 拆一半 確認玩家過這個新手教學
    public int userGuideFlag2; //   ""  ""
    public int orgFBFriendInGame; //原本所有玩過遊戲的FB好友數，記錄一次就好
    public string country; //ID for 國家(1:tw , 2:jp ...)	
    public int gachaLv_IM;
    public int gachaExp_IM;
    public int gachaLv_SP;
    public int ChooseSummonLV;
    /// <summary>
    /// Both gacha score arrays have five entries, fixed at construction.
    /// </summary>
    public int[] gachaScore_IM = new int[5];    //0:勇者/火/一鑽 1:勇者/火/二鑽 2:勇者/火/三鑽
    public int[] gachaScore_SP = new int[5];    //0:勇者/火/一鑽 1:勇者/火/二鑽 2:勇者/火/三鑽
    public int visitorGift_Total;
    public int visitorGift_IM;
    public int visitorEmployTmpID;
    public int resGoldMax;
    public int resSPMax;
    public int castleLv;

    public int timeCard_TmpID;
    public int timeCard_Progress;
    public int timeCard_State;

    public int timeCard_Ninety_TmpID;
    public int timeCard_Ninety_Progress;
    public int timeCard_Ninety_State;

    /// <summary>
    /// Only roleName is set, to an empty string; country stays null and every other value stays
    /// zero or DateTime.MinValue.
    /// </summary>
    public S_BaseRoleData()
    {
        roleName = "";
    }

    public override string ToString()
    {
        System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder("test");
        return stringbuilder.ToString();
    }
}

[System.Serializable]
public class S_BarrackData
{
    public int[] citizenGUID = new int[16];
}

/// <summary>
/// Three arrays of twenty entries each, all 0 when created.
/// </summary>
public class S_Achievement
{
    public int[] rewardStage = new int[20];
    public int[] finishStage = new int[20];
    public int[] value = new int[20];
}

/// <summary>
/// Ten hard-level entries, all 0 when created.
/// </summary>
public class S_PveData
{
    public int[] hardLv = new int[10];
}

/// <summary>
/// Five entries in each of three arrays; endTime entries start at DateTime.MinValue.
/// </summary>
public class S_EventData
{
    public int[] tmpID = new int[5];
    public System.DateTime[] endTime = new System.DateTime[5];
    public int[] progress = new int[5];
}
public class S_LoginBonusData
{
    public int pvpLv;
    public int progress;

    public int[] giftBoxTmpID = new int[6];
    public int[] state = new int[6];

    /// <summary>
    /// The loop bound 6 matches the array size set above; the arrays are cleared in place, not
    /// replaced, so if the length changes the bound must change with it, or extra entries stay set
    /// or the loop throws.
    /// </summary>
    public void Init()
    {
        pvpLv = 0;
        progress = 0;
        for (int i = 0; i < 6; i++)
        {
            giftBoxTmpID[i] = 0;
            state[i] = 0;
        }
    }
}
public class S_SlotBonusData
{
    public int payCount;
    public int freeSpinCount;
    public System.DateTime refreshTime;
    public System.DateTime availableTime;

    public int[] slotBoxTmpID = new int[14];
    public int[] state = new int[14];

    /// <summary>
    /// Both times go to DateTime.MinValue and the 14 box and state entries go to 0 in place; the
    /// loop bound is tied to the array length of 14.
    /// </summary>
    public void Init()
    {
        payCount = 0;
        freeSpinCount = 0;
        refreshTime = System.DateTime.MinValue;
        availableTime = System.DateTime.MinValue;
        for (int i = 0; i < 14; i++)
        {
            slotBoxTmpID[i] = 0;
            state[i] = 0;
        }
    }
}

[System.Serializable]
public class S_RoadData : System.IComparable<S_RoadData>
{
    public int guid;
    public int tmpID;    // atlas index 從0開始
    public int x;        // 座標map x
    public int y;        // 座標map y
    public bool roadConnect;

    /// <summary>
    /// A new road has tmpID 0, so it is not empty until tmpID is set to -1.
    /// </summary>
    public bool IsEmpty() { return tmpID == -1; }

    /// <summary>
    /// Orders by guid alone: guid 3 comes before guid 7, and two roads with the same guid compare
    /// as 0, so List.Sort may leave them in either order. b must be non-null when this is called
    /// directly.
    /// </summary>
    public int CompareTo(S_RoadData b)
    {
        return guid.CompareTo(b.guid);
    }
}

public class S_RoadCombatData
{
    public int protectCount; //連掩流程度, 範圍1~3
    public bool isTraveled; //玩家是否有通過過
}

/// <summary>
/// Castle-only values: worker, citizen and road space expansion and barrack star level.
/// </summary>
public class S_BuildingData_Castle
{
    public int spaceExpand_Worker;
    public int spaceExpand_Citizen;
    public int spaceExpand_Road;
    public int spaceExpand_BarrackStarLv;
}

/// <summary>
/// Three citizen GUID slots and a start time for a business building.
/// </summary>
public class S_BuildingData_Business
{
    public int[] citizenGUID = new int[3];
    public System.DateTime startTime;
}

public class S_BuildingData_Bunker
{
    /// <summary>
    /// Counts slots whose GUID is 0 or more, so negative values mark empty slots: {5, -1, 0} gives
    /// 2. A new bunker has all three at 0 and counts 3. The bound 3 must match the array length.
    /// </summary>
    public int GetDeployCount()
    {
        int count = 0;
        for (int i = 0; i < 3; ++i)
        {
            if (citizenGUID[i] >= 0) ++count;
        }
        return count;
    }

    public int[] citizenGUID = new int[3];
    public int[] defPosIndex = new int[3];
}

[System.Serializable]
public class S_BuildingData
{
    public int guid;
    public int tmpID;
    public int x;
    public int y;
    public int hp;
    public System.DateTime createTime;
    public bool roadConnect;
    public ENUM_BuildingState state;
    public System.DateTime buffEndTime;

    public S_BuildingData_Castle castle = new S_BuildingData_Castle();
    public S_BuildingData_Business business = new S_BuildingData_Business();
    public S_BuildingData_Bunker bunker = new S_BuildingData_Bunker();
}

/// <summary>
/// Calculated attributes and location level for a building; buildAttr starts null.
/// </summary>
public class S_TempBuildingData
{
    public S_BuildAttr buildAttr;
    public int locationLv;
}
[System.Serializable]
public class S_BuildingCombatData
{
    public int guid;
    public int hp;
    public int resGold;
    public int resSP;
    public int atkBonus;
}

[System.Serializable]
public class S_DecoData
{
    public int tmpID;
    public int x;
    public int y;
}

[System.Serializable]
public class S_CitizenData
{
    public int guid;
    public int nameID;
    public int tmpID;
    public int normalLV;
    public int exp;
    public int bunkerGUID;
    public int bizGUID;
    public int maxHP;
    public int attack;
    public int defense;
    public int gold;
    public int sp;

    public int quility_MaxHP;
    public int quility_Attack;
    public int quility_Defense;
    public int quility_Gold;
    public int quility_SP;

    public S_CitizenOptionFlag optionFlag = new S_CitizenOptionFlag();

    /// <summary>
    /// tmpID starts at -1 while the other ints start at 0; optionFlag is created with every flag
    /// false.
    /// </summary>
    public S_CitizenData()
    {
        tmpID = -1;
    }
}

/// <summary>
/// citizenAttr starts null until assigned.
/// </summary>
public class S_TempCitizenData
{
    public S_CharAttr citizenAttr;
    public int hp;
}

/// <summary>
/// A shared combat record with the sharer's identity and share time; ComBatData starts null.
/// </summary>
public class S_ShareCombatHistory
{
    public ulong uiDataID;                    //分享者 戰鬥 combatDBID
    public int iRoleDBID;                     //分享者 ID
    public string strRoleName;                //分享者 名稱
    public string strOpenID;                  //分享者 openID
    public int iType;                         //看戰鬥記錄之比出方式 | 0 為防守 | 1 為挑戰者
    public System.DateTime ShareTime;         //分享時間
    public S_CombatHistory ComBatData;         //挑戰方戰鬥記錄
}

/// <summary>
/// One combat's result, the attacker's troop templates and level, and the defender's profile; flag
/// is created here, so it is never null on a new object.
/// </summary>
public class S_CombatHistory
{
    public ulong combatDBID;
    public System.DateTime createTime;
    public int score;
    public int damagePercent;
    public int gotGold;
    public int gotSP;
    public int gotPvpExp;
    public int bonusTmpID;
    // 挑戰(目前用出征指令部隊代表)
    public int[] atkTroopTmpID = new int[10];

    // Attacker Troop Data
    public int iGameLv;            //挑戰方玩家等級
    public int iPvpExp;            //挑戰方過關數
    public string country;         //挑戰方國家

    // Defender Data
    public int rivalRoleDBID;       // 對手DBID
    public string rivalRoleName;    // 對手角色名稱
    public string rivalOpenID;      // 對手 臉書ID
    public string rivalGuildName;   // 對手 公會名稱
    public int rivalGuildIcon1;     // 對手 公會圖徽1
    public int rivalGuildIcon2;     // 對手 公會圖徽2
    public int rivalGuildIcon3;     // 對手 公會圖徽3
    public int rivalGameLv;       //被挑戰者玩家等級
    public int rivalPvpExp;       //被挑戰者過關數
    public string RivalCountry;         //被挑戰者國家


    public S_CombatHistoryFlag flag = new S_CombatHistoryFlag();

    public int RivalMood;
}

/// <summary>
/// Five named flags, then option_6 to option_32, for 32 in all.
/// </summary>
public class S_CombatHistoryFlag
{
    // 復仇指令
    public bool Revenge;
    // 回放指令
    public bool Replay;
    // 以復仇福仔出征
    public bool FromRevenge;

    //分享
    public bool SharedReplay;

    //練習場
    public bool Practice;
    
    public bool option_6;
    public bool option_7;
    public bool option_8;
    public bool option_9;
    public bool option_10;
    public bool option_11;
    public bool option_12;
    public bool option_13;
    public bool option_14;
    public bool option_15;
    public bool option_16;
    public bool option_17;
    public bool option_18;
    public bool option_19;
    public bool option_20;
    public bool option_21;
    public bool option_22;
    public bool option_23;
    public bool option_24;
    public bool option_25;
    public bool option_26;
    public bool option_27;
    public bool option_28;
    public bool option_29;
    public bool option_30;
    public bool option_31;
    public bool option_32;

    /// <summary>
    /// Same reflection reset as the role flags: every public field must stay bool for
    /// SetValue(false) to succeed.
    /// </summary>
    public void Init()
    {
        System.Reflection.FieldInfo[] fields = this.GetType().GetFields();
        foreach (var item in fields)
        {
            item.SetValue(this, false);
        }
    }
}

public class S_QuestData
{
    public int tmpID;
    public int progress;
    public ENUM_QuestState state;
}

public class S_ItemData
{
    public uint itemDBFID;
    public System.DateTime createTime;
    public int count;
    public int coolDown;
}


public class S_PveLevelData
{
    public int score;
    public int gotGold;
    public int gotSP;
    /// <summary>
    /// score becomes -1 rather than 0, so a reset level is told apart from one that scored 0; gold
    /// and SP go to 0.
    /// </summary>
    public void Reset()
    {
        score = -1;
        gotGold = 0;
        gotSP = 0;
    }
}

[System.Serializable]
public class S_GodPower
{
    public int lv;        //等級
    public int nowCount;  //現有數量
    public int waitCount; //等待中
    public int createOrder; //下次可以創造的order
    public System.DateTime createTime; //建立時間
    public System.DateTime upgradeTime;//升級時間
}

/// <summary>
/// A PVP rival: identity, guild name and icons, resource amounts, level, pvpExp, country and attack
/// count.
/// </summary>
public class S_PvpRivalData
{
    public int rivalRoleDBID;
    public string roleName;
    public string openID;
    public string guildName;
    public int guildIcon1;
    public int guildIcon2;
    public int guildIcon3;
    public int resGold;
    public int resSP;
    public int gameLv;
    public int pvpExp;
    public string country;
    public int attackTimes;
}

/// <summary>
/// A defending citizen with its position index, level and stats.
/// </summary>
public class S_PKDefCitizen
{
    public int citizenGUID;
    public int tmpID;
    public int defPos;
    public int normalLV;
    public int maxHP;
    public int attack;
    public int defense;
}

/// <summary>
/// A mercenary received from another role, with its stats and quality values.
/// </summary>
public class S_MercenaryIn
{
    public int guid;
    public int fromRoleDBID;
    public int tmpID;
    public int normalLV;
    public int maxHP;
    public int attack;
    public int defense;
    public int quility_MaxHP;
    public int quility_Attack;
    public int quility_Defense;
}

/// <summary>
/// One mail with text, link, a gift box ID, a money type and amount, and an attach state.
/// </summary>
public class S_MailData
{
    public int mailDBID;
    public ENUM_MailType mailType;
    public System.DateTime sendTime;
    public System.DateTime validTime;
    public string senderName;
    public string title;
    public string content;
    public string link;
    public int giftBoxID;
    public ENUM_MoneyType moneyType;
    public int moneyCount;
    public int attachState;
}

public class S_FriendData
{
    public int worldID;
    public int accountDBID;
    public int roleDBID;
    public string openID;
    public string roleName;
    public int gameLv;
    public int pvpExp;
    public string guildName;
    public int guildIcon1;
    public int guildIcon2;
    public int guildIcon3;
    public string country;
}

/// <summary>
/// A trap placed on the road whose guid is roadGUID.
/// </summary>
public class S_TrapData
{
    public int guid;
    public int tmpID;
    public int roadGUID;
}

/// <summary>
/// Role values held outside the stored profile; visitorData is created with tmpID -1.
/// </summary>
public class S_TempRoleData
{
    public S_CitizenData visitorData = new S_CitizenData();
    public ENUM_RoleGameState gameState;
    public int leftWorkerCount;
    public int pveTmpID;
    public int pveHardLv;

    public int eventPos;
    public int eventHardLv;

    public string retrievedAccountName;

    public string bindID;

    public int gachaNewbieFreeProgress;

    /// <summary>
    /// pveTmpID and pveHardLv start at -1, while eventPos and eventHardLv start at 0.
    /// </summary>
    public S_TempRoleData()
    {
        pveTmpID = -1;
        pveHardLv = -1;
    }
}
/// <summary>
/// One named flag and option_2 to option_32, for 32 bool fields.
/// </summary>
public class S_CitizenOptionFlag
{
    public bool StuffLock; //角色救援123星級     
    public bool option_2;
    public bool option_3;
    public bool option_4;
    public bool option_5;
    public bool option_6;
    public bool option_7;
    public bool option_8;
    public bool option_9;
    public bool option_10;
    public bool option_11;
    public bool option_12;
    public bool option_13;
    public bool option_14;
    public bool option_15;
    public bool option_16;
    public bool option_17;
    public bool option_18;
    public bool option_19;
    public bool option_20;
    public bool option_21;
    public bool option_22;
    public bool option_23;
    public bool option_24;
    public bool option_25;
    public bool option_26;
    public bool option_27;
    public bool option_28;
    public bool option_29;
    public bool option_30;
    public bool option_31;
    public bool option_32;

    /// <summary>
    /// Same reflection reset; all 32 fields are bool, so each SetValue(false) succeeds.
    /// </summary>
    public void Init()
    {
        System.Reflection.FieldInfo[] fields = this.GetType().GetFields();
        foreach (var item in fields)
        {
            item.SetValue(this, false);
        }
    }
}

/// <summary>
/// Evil state values plus a callback that ShowEvilState invokes.
/// </summary>
public class EvilStateData
{
    public int iEvilValue;                   //惡意值
    public ENUM_EvilState emEvilState;       //惡意狀態
    public int iTurnToEvilLastTime;          //轉換成惡意剩餘時間
    public int iTotleOnlineTime;             //玩家存活於伊甸線上的時間
    public float fTurnToEvilEndTime;         //轉換成惡意結束時間
    public System.Action m_ShowEvilStateAction;

    /// <summary>
    /// Does nothing while no callback is set; otherwise calls it on the caller's thread. Assigning
    /// the field replaces any earlier callback.
    /// </summary>
    public void ShowEvilState()
    {
        if (m_ShowEvilStateAction == null) return;
        m_ShowEvilStateAction();
    }
}
