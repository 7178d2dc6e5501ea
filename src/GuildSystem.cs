/*
 * Caches guild state on the client: the player's own guild and member record, guild lists from
 * searches and default listings, member lists for each guild, a mercenary list built from those
 * members, and a fixed 50-slot hire history. Data comes in through Set and Update methods and
 * through sync handlers that change one field at a time. Member lists live in m_SavedMemberList,
 * keyed by the guild id as a decimal string. GetMemberList creates an empty entry on first access,
 * so most lookups also register the guild. Methods that read the own guild's members dereference
 * m_MyGuildData, so SetMyGuildData must run before them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildSystem
{
    public S_GuildBaseData m_MyGuildData { get; private set; }//帮派基本信息

    public S_GuildMemberData m_MyMemberData { get; private set; }

    /// <summary>
    /// Member lists for each guild, keyed by guildDBID.ToString(). GetGuildDBIDByRoleDBID turns a
    /// key back into an id with int.Parse, so keys must stay decimal integers.
    /// </summary>
    public Dictionary<string, List<S_GuildMemberData>> m_SavedMemberList;

    /// <summary>
    /// Rebuilt from scratch by RefreshMercenaryList, and only derived from the own guild's member
    /// list.
    /// </summary>
    public List<MercenaryData> m_MercenaryDataList { get; private set; }

    /// <summary>
    /// Holds only the current search results. ClearSearchGuildList empties it, but the same entries
    /// stay in m_SavedGuildList.
    /// </summary>
    public List<S_GuildBaseData> m_SearchGuildResult { get; private set; }

    /// <summary>
    /// Current default listing. ClearDefaultGuildList empties it, while the copies in
    /// m_SavedGuildList remain.
    /// </summary>
    public List<S_GuildBaseData> m_DefaultGuildList { get; private set; }

    /// <summary>
    /// Gathers every guild added through SetSearchGuildResult or SetDefaultGuildList. No method
    /// here removes entries, so one guild can appear several times, and SearchGuildData returns the
    /// earliest.
    /// </summary>
    public List<S_GuildBaseData> m_SavedGuildList;

    public ENUM_GET_GUILD_TYPE m_GetGuildType { get; set; }

    public string m_JoinGuildName { get; set; }

    /// <summary>
    /// Fifty slots of hired role ids. A slot holding 0 or less counts as empty for AddHireHistory.
    /// </summary>
    public int[] m_hireHistory { get; private set; }

    /// <summary>
    /// 資料建構子
    /// </summary>
    public GuildSystem()
    {
        m_MyGuildData = null;
        m_MyMemberData = null;
        m_MercenaryDataList = new List<MercenaryData>();
        m_SearchGuildResult = new List<S_GuildBaseData>();
        m_DefaultGuildList = new List<S_GuildBaseData>();
        m_SavedGuildList = new List<S_GuildBaseData>();
        m_GetGuildType = ENUM_GET_GUILD_TYPE.DEFAULT;

        m_SavedMemberList = new Dictionary<string, List<S_GuildMemberData>>();

        m_hireHistory = new int[50];
    }

    /// <summary>
    /// 搜尋帮派资料
    /// </summary>
    /// <param name="publicDBID"></param>
    /// <returns></returns>
    public S_GuildBaseData SearchGuildData(uint publicDBID)
    {
        // Scans m_SavedGuildList by public id and returns the first match, or null when none
        // matches.
        S_GuildBaseData data = null;

        foreach (S_GuildBaseData item in m_SavedGuildList)
        {
            if (item.guildPublicID == publicDBID)
            {
                data = item;
                break;
            }
        }

        return data;
    }

    /// <summary>
    /// 取得我的帮派的长老数量
    /// </summary>
    /// <returns></returns>
    public int GetMyGuildElderCount()
    {
        // Requires m_MyGuildData to be set. If the guild has no cached list, an empty one is
        // created and the count is 0.
        List<S_GuildMemberData> dataList = GetMemberList(m_MyGuildData.guildDBID);
        int elderCount = 0;

        foreach (S_GuildMemberData memberData in dataList)
        {
            if (memberData.title == Enum_MemberTitle.Enum_MemberTitle_Elder)
            {
                elderCount++;
            }
        }

        return elderCount;
    }

    /// <summary>
    /// 設定我的帮派資料
    /// </summary>
    /// <param name="baseData"></param>
    public void SetMyGuildData(S_GuildBaseData baseData)
    {
        m_MyGuildData = baseData;
    }

    /// <summary>
    /// 設定帮派搜尋結果
    /// </summary>
    /// <param name="baseData"></param>
    public void SetSearchGuildResult(S_GuildBaseData baseData)
    {
        // Each result is stored twice so that SearchGuildData can still find it after the result
        // list is cleared.
        m_SearchGuildResult.Add(baseData);
        m_SavedGuildList.Add(baseData);
    }

    /// <summary>
    /// 清除搜尋結果
    /// </summary>
    public void ClearSearchGuildList()
    {
        m_SearchGuildResult.Clear();
    }

    /// <summary>
    /// 設定默認帮派清單
    /// </summary>
    /// <param name="baseData"></param>
    public void SetDefaultGuildList(S_GuildBaseData baseData)
    {
        // Like search results, default entries are also saved so SearchGuildData can reach them.
        m_DefaultGuildList.Add(baseData);
        m_SavedGuildList.Add(baseData);
    }

    /// <summary>
    /// 清除默認帮派清單
    /// </summary>
    public void ClearDefaultGuildList()
    {
        m_DefaultGuildList.Clear();
    }

    /// <summary>
    /// 取得默认资料数量
    /// </summary>
    /// <returns></returns>
    public int GetDefaultGuildListCount()
    {
        return m_DefaultGuildList.Count;
    }

    /// <summary>
    /// 設定我的成员資料
    /// </summary>
    /// <param name="memberData"></param>
    public void SetMyMemberData(S_GuildMemberData memberData)
    {
        m_MyMemberData = memberData;
    }

    /// <summary>
    /// 更新當前帮派成员OpenID
    /// </summary>
    /// <param name="openID"></param>
    public void UpdateMyMemberOpenID(string openID)
    {
        // Updates are dropped silently until SetMyMemberData has supplied a record.
        if (m_MyMemberData != null)
        {
            m_MyMemberData.openID = openID;
        }
    }

    /// <summary>
    /// 更新當前帮派成员GameLv
    /// </summary>
    /// <param name="gameLv"></param>
    public void UpdateMyMemberGameLv(int gameLv)
    {
        if (m_MyMemberData != null)
        {
            m_MyMemberData.gameLv = gameLv;
        }
    }

    /// <summary>
    /// 更新當前帮派成员PvpExp
    /// </summary>
    /// <param name="pvpExp"></param>
    public void UpdateMyMemberPvpExp(int pvpExp)
    {
        if (m_MyMemberData != null)
        {
            m_MyMemberData.pvpExp = pvpExp;
        }
    }

    /// <summary>
    /// 設定成员資料
    /// </summary>
    /// <param name="memberData"></param>
    public void SetMemberList(S_GuildMemberData memberData, int guildDBID)
    {
        // Appends without checking for an existing roleDBID, so calling it twice for one role
        // gives two entries. UpdateMemberList replaces instead.
        List<S_GuildMemberData> dataList = GetMemberList(guildDBID);
        dataList.Add(memberData);
    }

    /// <summary>
    /// 移除成员資料
    /// </summary>
    public void RemoveMemberList(int roleDBID, int guildDBID)
    {
        List<S_GuildMemberData> dataList = null;
        // Uses TryGetValue rather than GetMemberList, so a removal for an unknown guild does not
        // create an empty entry. A null list gives index -1 and nothing is removed.
        m_SavedMemberList.TryGetValue(guildDBID.ToString(), out dataList);

        int guildIndex = dataList == null ? -1 : dataList.FindIndex(delegate(S_GuildMemberData x) { return x.roleDBID.Equals(roleDBID); });
        
        if (guildIndex != -1)
            dataList.RemoveAt(guildIndex);
    }

    /// <summary>
    /// 更新成员資料
    /// </summary>
    /// <param name="memberData"></param>
    public void UpdateMemberList(S_GuildMemberData memberData, int guildDBID)
    {
        List<S_GuildMemberData> dataList = GetMemberList(guildDBID);
        // Upsert: a new roleDBID is appended, and an existing one is replaced at the same index,
        // so list order is kept.
        int guildIndex = dataList.FindIndex(delegate(S_GuildMemberData x) { return x.roleDBID.Equals(memberData.roleDBID); });

        if (guildIndex == -1)
            dataList.Add(memberData);
        else
            dataList[guildIndex] = memberData;
    }

    /// <summary>
    /// 取得成员單已經存在清單
    /// </summary>
    public List<S_GuildMemberData> GetMemberList(int guildDBID)
    {
        List<S_GuildMemberData> dataList = null;
        m_SavedMemberList.TryGetValue(guildDBID.ToString(), out dataList);

        // Creates and stores the list on a miss, so every caller gets a non-null list. Whatever
        // the caller changes in it persists in m_SavedMemberList.
        if (dataList == null)
        {
            dataList = new List<S_GuildMemberData>();
            m_SavedMemberList.Add(guildDBID.ToString(), dataList);
        }

        return dataList;
    }

    /// <summary>
    /// 取得帮派成员資料
    /// </summary>
    /// <returns></returns>
    public S_GuildMemberData GetMemberData(int guildDBID, int roleDBID)
    {
        List<S_GuildMemberData> dataList =  GetMemberList(guildDBID);
        // Returns null, with an editor log, when the role is absent. The guild's list is still
        // created if it was missing.
        S_GuildMemberData data = dataList.Find(delegate(S_GuildMemberData x) { return x.roleDBID.Equals(roleDBID); });

        if (data == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("GetMemberData - member data not found");
        }

        return data;
    }

    /// <summary>
    /// Empties a guild's member list, or registers an empty one, so a full list can then be rebuilt
    /// through SetMemberList.
    /// </summary>
    public void ClearMemberList(int guildDBID)
    {
        List<S_GuildMemberData> dataList = null;

        m_SavedMemberList.TryGetValue(guildDBID.ToString(), out dataList);

        if (dataList == null) //member list doesn't exist, create one
        {
            dataList = new List<S_GuildMemberData>();
            m_SavedMemberList.Add(guildDBID.ToString(), dataList);
        }
        else //member list found, clear it
        {
            dataList.Clear();
        }
    }

    /// <summary>
    /// 取得GuildDBID by RoleDBID
    /// </summary>
    /// <returns></returns>
    public int GetGuildDBIDByRoleDBID(int roleDBID)
    {
        int guildDBID = -1;

        // Checks every cached guild; the first key whose list holds the role wins, and -1 means no
        // cached list has it. The inner break only leaves the member loop, so the check below is
        // what ends the outer loop.
        foreach (KeyValuePair<string, List<S_GuildMemberData>> kvp in m_SavedMemberList)
        {
            List<S_GuildMemberData> dataList = kvp.Value;

            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].roleDBID == roleDBID)
                {
                    guildDBID = int.Parse(kvp.Key);
                    break;
                }
            }

            if (guildDBID != -1)
            {
                break;
            }
        }

        return guildDBID;
    }

    /// <summary>
    /// Requires m_MyGuildData. The list is cleared first, so members removed since the last call
    /// disappear from it.
    /// </summary>
    public void RefreshMercenaryList()
    {
        m_MercenaryDataList.Clear();

        List<S_GuildMemberData> memberDataList = GetMemberList(m_MyGuildData.guildDBID);
        foreach (S_GuildMemberData data in memberDataList)
        {
            // Skips members whose tmpID is 0 or less, and skips the entry equal to m_MyMemberData.
            if (data.tmpID > 0 && data != m_MyMemberData)
            {
                S_Citizen_Tmp citizenTemplate = GameDataDB.CitizenDB.GetData(data.tmpID);
                // A member whose citizen template is missing is logged and left out, and the rest
                // of the rebuild continues.
                if (citizenTemplate == null)
                {
                    WelriNia.DebugErrorLogForUnityEditor("GetMercenaryList - citizen template is null");
                    continue;
                }

                MercenaryData mercenaryData = new MercenaryData();
                mercenaryData.roleName = data.roleName;
                mercenaryData.roleDBID = data.roleDBID;
                mercenaryData.tmpID = data.tmpID;
                mercenaryData.normalLV = data.normalLV;
                mercenaryData.maxHP = data.maxHP;
                mercenaryData.attack = data.attack;
                mercenaryData.defense = data.defense;
                mercenaryData.quility_MaxHP = data.quility_MaxHP;
                mercenaryData.quility_Attack = data.quility_Attack;
                mercenaryData.quility_Defense = data.quility_Defense;
                // The fee uses the template's star level, not a member field; see CalMercenaryFee
                // for the formula.
                mercenaryData.cost = CalMercenaryFee(citizenTemplate.StarLV, mercenaryData.normalLV);

                m_MercenaryDataList.Add(mercenaryData);
            }
        }
    }

    /// <summary>
    /// 取得雇佣幫手
    /// </summary>
    public MercenaryData GetMercenaryData(int roleDBID)
    {
        MercenaryData mercenaryData = null;

        // Returns the first entry with that role id, or null. GetMercenaryDataWithRoleDBID below
        // gives the same result with a foreach.
        int index = m_MercenaryDataList.FindIndex(delegate(MercenaryData x) { return x.roleDBID.Equals(roleDBID); });

        if (index != -1)
        {
            mercenaryData = m_MercenaryDataList[index];
        }

        return mercenaryData;
    }

    public MercenaryData GetMercenaryDataWithRoleDBID(int roleDBID)
    {
        MercenaryData data = null;

        foreach (MercenaryData mercenaryData in m_MercenaryDataList)
        {
            if (mercenaryData.roleDBID == roleDBID)
            {
                data = mercenaryData;
                break;
            }
        }

        return data;
    }

    public void SetHireHistory(JSONPG_StoC_GuildHireHistory pg)
    {
        // Overwrites all 50 slots from the packet's numbered fields in order, discarding anything
        // AddHireHistory stored.
        m_hireHistory[0] = pg.dbid_0;
        m_hireHistory[1] = pg.dbid_1;
        m_hireHistory[2] = pg.dbid_2;
        m_hireHistory[3] = pg.dbid_3;
        m_hireHistory[4] = pg.dbid_4;
        m_hireHistory[5] = pg.dbid_5;
        m_hireHistory[6] = pg.dbid_6;
        m_hireHistory[7] = pg.dbid_7;
        m_hireHistory[8] = pg.dbid_8;
        m_hireHistory[9] = pg.dbid_9;
        m_hireHistory[10] = pg.dbid_10;
        m_hireHistory[11] = pg.dbid_11;
        m_hireHistory[12] = pg.dbid_12;
        m_hireHistory[13] = pg.dbid_13;
        m_hireHistory[14] = pg.dbid_14;
        m_hireHistory[15] = pg.dbid_15;
        m_hireHistory[16] = pg.dbid_16;
        m_hireHistory[17] = pg.dbid_17;
        m_hireHistory[18] = pg.dbid_18;
        m_hireHistory[19] = pg.dbid_19;
        m_hireHistory[20] = pg.dbid_20;
        m_hireHistory[21] = pg.dbid_21;
        m_hireHistory[22] = pg.dbid_22;
        m_hireHistory[23] = pg.dbid_23;
        m_hireHistory[24] = pg.dbid_24;
        m_hireHistory[25] = pg.dbid_25;
        m_hireHistory[26] = pg.dbid_26;
        m_hireHistory[27] = pg.dbid_27;
        m_hireHistory[28] = pg.dbid_28;
        m_hireHistory[29] = pg.dbid_29;
        m_hireHistory[30] = pg.dbid_30;
        m_hireHistory[31] = pg.dbid_31;
        m_hireHistory[32] = pg.dbid_32;
        m_hireHistory[33] = pg.dbid_33;
        m_hireHistory[34] = pg.dbid_34;
        m_hireHistory[35] = pg.dbid_35;
        m_hireHistory[36] = pg.dbid_36;
        m_hireHistory[37] = pg.dbid_37;
        m_hireHistory[38] = pg.dbid_38;
        m_hireHistory[39] = pg.dbid_39;
        m_hireHistory[40] = pg.dbid_40;
        m_hireHistory[41] = pg.dbid_41;
        m_hireHistory[42] = pg.dbid_42;
        m_hireHistory[43] = pg.dbid_43;
        m_hireHistory[44] = pg.dbid_44;
        m_hireHistory[45] = pg.dbid_45;
        m_hireHistory[46] = pg.dbid_46;
        m_hireHistory[47] = pg.dbid_47;
        m_hireHistory[48] = pg.dbid_48;
        m_hireHistory[49] = pg.dbid_49;
    }

    public void ResetHireHistory()
    {
        // Zeroing marks every slot as free for AddHireHistory.
        for (int i = 0; i < 50; i++)
        {
            m_hireHistory[i] = 0;
        }
    }

    public void AddHireHistory(int roleDBID)
    {
        int i = 0;

        for (; i < 50; i++)
        {
            // Fills the first slot holding 0 or less. The loop only ends with i equal to 50 when
            // no slot was free; the id is then logged and not stored.
            if (m_hireHistory[i] <= 0)
            {
                m_hireHistory[i] = roleDBID;
                break;
            }
        }

        if (i == 50)
        {
            WelriNia.DebugErrorLogForUnityEditor("AddHireHistory - no empty slot");
        }
    }

    public bool CheckIfHiredFromRoleDBID(int roleDBID)
    {
        bool found = false;

        // Scans all 50 slots. Because empty slots hold 0, a roleDBID of 0 reports true whenever
        // any slot is empty.
        foreach (int hireHistory in m_hireHistory)
        {
            if (hireHistory == roleDBID)
            {
                found = true;
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// 同步数值型帮派资料
    /// </summary>
    public void SyncValueData(JSONPG_StoC_GuildSync_Value pg)
    {
        // Guild-level types apply only when iTargetDBID equals the own guild's id. Member-level
        // types instead treat iTargetDBID as a role id within the own guild.
        switch (pg.emType)
        {
            case ENUM_GuildSyncType.ENUM_GuildSyncType_ChiefRoleDBID:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_MemberSize:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_GuildFlag:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon1:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon2:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon3:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_JoinLimit_PvpExp:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_Lv:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_Score:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_Power:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_Exp:
            case ENUM_GuildSyncType.ENUM_GuildSyncType_ChipA:
                // The outer case group only decides the guild check, and the inner switch picks
                // the field. A sync for another guild, or one that arrives before SetMyGuildData,
                // is ignored.
                if (m_MyGuildData != null && m_MyGuildData.guildDBID == pg.iTargetDBID)
                {
                    switch (pg.emType)
                    {
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_ChiefRoleDBID: m_MyGuildData.chiefRoleDBID = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_MemberSize: m_MyGuildData.memberSize = pg.iValue; break;
                        // The flag value arrives as a packed int, and FlagConvertor writes its
                        // bits into guildFlag in place.
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_GuildFlag: FlagConvertor.IntToBit<S_GuildFlag>(pg.iValue, ref m_MyGuildData.guildFlag); break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon1: m_MyGuildData.icon1 = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon2: m_MyGuildData.icon2 = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon3: m_MyGuildData.icon3 = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_JoinLimit_PvpExp: m_MyGuildData.joinLimit_PvpExp = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_Lv: m_MyGuildData.lv = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_Score: m_MyGuildData.score = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_Power:  m_MyGuildData.power = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_Exp: m_MyGuildData.exp = pg.iValue; break;
                        case ENUM_GuildSyncType.ENUM_GuildSyncType_ChipA: m_MyGuildData.chipA = pg.iValue; break;
                        default: break;
                    }
                }
                break;

            case ENUM_GuildSyncType.ENUM_GuildSyncType_MemberTitle:
		        UpdateGuildMemberTitle(pg.iTargetDBID, pg.iValue);
		        break;
            case ENUM_GuildSyncType.ENUM_GuildSyncType_McBonus_Got:
                UpdateGuildMemberMcBonus_Got(pg.iTargetDBID, pg.iValue);
		        break;
            case ENUM_GuildSyncType.ENUM_GuildSyncType_McBonus_Can:
                UpdateGuildMemberMcBonus_Can(pg.iTargetDBID, pg.iValue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs m_MyGuildData, because it reads the own guild's list. An empty list or an unknown role
    /// leaves everything unchanged.
    /// </summary>
    private void UpdateGuildMemberTitle(int roleDBID, int title)
    {
        List<S_GuildMemberData> dataList = GetMemberList(m_MyGuildData.guildDBID);
        
        if (dataList.Count == 0)
        {
            return;
        }

        S_GuildMemberData data = dataList.Find(delegate(S_GuildMemberData x) { return x.roleDBID == roleDBID; });

        if (data == null)
        {
            return;
        }

        // The raw int is cast straight to Enum_MemberTitle.
        data.title = (Enum_MemberTitle)title;
    }

    public void UpdateGuildMemberMcBonus_Got(int roleDBID, int mcBonus_Got)
    {
        // Same lookup as UpdateGuildMemberTitle: own guild only, and a missing list or role is a
        // silent no-op.
        List<S_GuildMemberData> dataList = GetMemberList(m_MyGuildData.guildDBID);

        if (dataList.Count == 0)
        {
            return;
        }

        S_GuildMemberData data = dataList.Find(delegate(S_GuildMemberData x) { return x.roleDBID == roleDBID; });

        if (data == null)
        {
            return;
        }

        data.mcBonus_Got = mcBonus_Got;
    }

    public void UpdateGuildMemberMcBonus_Can(int roleDBID, int mcBonus_Can)
    {
        // Same own-guild lookup as above. Only mcBonus_Can changes on a match.
        List<S_GuildMemberData> dataList = GetMemberList(m_MyGuildData.guildDBID);

        if (dataList.Count == 0)
        {
            return;
        }

        S_GuildMemberData data = dataList.Find(delegate(S_GuildMemberData x) { return x.roleDBID == roleDBID; });

        if (data == null)
        {
            return;
        }

        data.mcBonus_Can = mcBonus_Can;
    }

    /// <summary>
    /// 同步字串資料
    /// </summary>
    public void SyncStringData(JSONPG_StoC_GuildSync_String pg)
    {
       switch (pg.emType)
       {
           case ENUM_GuildSyncType.ENUM_GuildSyncType_ChiefRoleName:
               // Stores a copy of the string on m_MyGuildData. Other string sync types fall
               // through to default and are ignored.
               m_MyGuildData.chiefRoleName = string.Copy(pg.strValue);
               break;

           case ENUM_GuildSyncType.ENUM_GuildSyncType_Slogan:
               m_MyGuildData.slogan = string.Copy(pg.strValue);
               break;

           default:
               break;
       }
    }

    /// <summary>
    /// The fee is 40% of 100 + 20·(0.6 + 0.4·starLV)·normalLV^1.6, truncated to int, rounded down
    /// to a multiple of 100, then raised to at least 100. A starLV or normalLV of 0 or less returns
    /// 0, skipping the floor.
    /// </summary>
    public int CalMercenaryFee(int starLV, int normalLV)
    {
        if (starLV <= 0 || normalLV <= 0)
        {
            return 0;
        }

        // Example with starLV 3 and normalLV 10: 10^1.6 ≈ 39.81 and 0.6 + 1.2 = 1.8, so
        // 20·1.8·39.81 ≈ 1433.2. Adding 100 gives 1533.2, and times 0.4 gives about 613.3. The
        // cast makes it 613, integer division by 100 gives 6, and ×100 gives 600.
        int cost = (int)((100 +
                    20 *
                    (0.6f + starLV * 0.4f) * (float)Math.Pow((float)normalLV, 1.6f)
                  ) * 0.4f) / 100 * 100;
        // Example with starLV 1 and normalLV 1: (100 + 20)·0.4 = 48. Integer division turns that
        // into 0, so this floor raises the fee to 100.
        cost = Math.Max(100, cost);

        return cost;
    }
}
