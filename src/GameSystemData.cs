/*
 * Holds client-side settings such as login choices, audio volumes and mutes, and language, plus
 * many per-account collections. Each collection is a dictionary keyed by the account name of the
 * currently loaded role, and most map to lists of IDs that mark items as new, seen, shown or
 * suppressed. Most methods first read that name from Project2App.instance.roleSystem, so a role
 * with account data must be loaded before they are called. Add methods create the account's list
 * on first use and skip duplicates, Remove methods drop the first match, and Check methods return
 * a default without creating anything. Some methods persist through m_GameDataManager.SaveData()
 * and others leave saving to the caller, while the Update methods prune IDs that no longer exist
 * in the role's mail data or in the combat history manager.
 */
using System;
using System.Collections.Generic;
using MsgPack.Serialization;
using UnityEngine;
using MsgPack;

/// <summary>
/// Public fields mix device-wide settings with per-account dictionaries; every dictionary starts
/// empty and gains an account entry only when an add or set method runs for that account.
/// </summary>
public class GameSystemData   {

    public String AccountName = ""; // 搜舅腹ネ奚
    public String Password = ""; // 搜舅腹ネ空镑腹
    public bool bSaveAccountName = true; // 琌超铬惠把计

    public ENUM_LoginType emLoginType;       // 魁琌
    public bool           bAutoLogin;    // 琌超笆魁

    /// <summary>
    /// Both volumes start at 0.6; nothing in this class clamps them, so any range is up to the code
    /// that sets them.
    /// </summary>
    public float MusicVol = 0.6f;
    public float SoundVol = 0.6f;

    public bool bMusicMute = false;
    public bool bSoundMute = false;

    public int LastRoninSpawnTime = 0;   // 陪笵(浪硂跑计)
    public int LastRoninRandTime  = 0;   // 跑计

    public bool IsRoninIntroduced = false;  // 琌竚常竚狠ボ参IBmap扁⒣

    /// <summary>
    /// Starts at the Null member of the enum until a language is chosen and stored.
    /// </summary>
    public ENUM_LanguageType languageType = ENUM_LanguageType.ENUM_LanguageType_Null;

    /// <summary>
    /// DateTime.MinValue as the default makes every real timestamp compare later than the stored
    /// read time.
    /// </summary>
    public DateTime LastReadGuildMessageTime = DateTime.MinValue; // 参︽イ瞒頖け丁
    public DateTime LastReadZoneMessageTime = DateTime.MinValue; // 筁ユイ瞒頖け丁

    // ゆ秨Account单秨
    public ENUM_OpenIDType BindedOpenID = ENUM_OpenIDType.ENUM_OpenIDType_Null;
    /// <summary>
    /// The three OpenID slots each start at the Null member of ENUM_OpenIDType.
    /// </summary>
    public ENUM_OpenIDType BindedOpenID2 = ENUM_OpenIDType.ENUM_OpenIDType_Null;
    public ENUM_OpenIDType BindedOpenID3 = ENUM_OpenIDType.ENUM_OpenIDType_Null;

    public bool IsOpenningBattlePlayed = false; // 秖Τ岿计砆间盽羛

    public List<String> PlayerTouristOpenIDs = new List<String>();  // ユ产币钡だ羛憨
    public List<String> PlayerTouristNames = new List<String>(); // ユ产币钡だ羛嘿

    // Global扣
    public bool IsFirstPatched = false;

    // ( щ名 )
    public Dictionary<String, List<int>> SummonedCitizen = new Dictionary<string, List<int>>();  // щ猭げ
    // わ( щ名 )
    public Dictionary<String, List<int>> NewSummonCitizen = new Dictionary<string, List<int>>();  // わ家ㄢщ猭げ

    // わ雳(Item Mall)
    public Dictionary<String, List<int>> NewDiscountItemMallItem = new Dictionary<string, List<int>>();  // わ姚紡(秨BadgeNumber)

    // わた务
    public Dictionary<String, List<int>> NewQuestList = new Dictionary<string, List<int>>();  // わた务(DB ID)

    // ╋竟好(Camelot)わ家
    public Dictionary<string, List<UInt64>> NewDefenseHistoryList = new Dictionary<string, List<UInt64>>();  // わ好

    // 猭瘸穦絛
    public Dictionary<String, List<int>> AchievementShow = new Dictionary<string, List<int>>();  // 猭瘸穦絛GUIDだ羛
    /// <summary>
    /// QuestShow and AchievementShow hold per-account GUID lists; the methods in the QuestShow
    /// region add to them without saving and save only on a successful removal.
    /// </summary>
    public Dictionary<String, List<int>> QuestShow = new Dictionary<string, List<int>>();  // 猭兵务GUIDだ羛

    // 璶陪ボ耞Log秖Τ埃ボ
    public Dictionary<String, List<String>> MessageToShowList = new Dictionary<string, List<String>>();
    // ん谇逼tsㄏノ
    public int PVE_PlanType = 0;

    /// <summary>
    /// Has no initializer, so it holds default(DateTime), which is earlier than any real time,
    /// until ResetAD, ResetAdNextShowTime or SetNextAdShowTime assigns it.
    /// </summary>
    public DateTime NextAdShowTime; // 撼俱advertisement
    public int ADIndex = 0;  // ﹃AdMobADㄧ
    public Dictionary<String, List<int>> AdNotShowList = new Dictionary<string, List<int>>(); // ぃ亢秸advertisementㄏ
    public string ChooseGoogleEmail; // щ嘘笵Google Account单
    public string BindGoogleOpenID;  // ﹃BindingGoogle АゎU礚з
    public string BindAppleOpenID;  //  БMSS部A岿à媚gamecenter@nid (in iOS)
    public bool m_PassChooseNow;
    /// <summary>
    /// Read and written through GetLastOpenPVPPVE and SetLastOpenPVPPVE, which fall back to PVE
    /// when the account has no entry.
    /// </summary>
    public Dictionary<String, ENUM_PVPPVEType> emLastOpenPVPPVE = new Dictionary<string, ENUM_PVPPVEType>();   // (Guid, PVP|PVE)PVPPVENONEiO惠魁PVE Level n (硂Task Goal)砆

    public Dictionary<String, List<int>> NewMailList = new Dictionary<string, List<int>>();  // Mail(DB ID)

    public Dictionary<String, List<S_PKAtkCitizen>> PKAttackCitizens = new Dictionary<string, List<S_PKAtkCitizen>>();   // (Guid, Citizens)

    /// <summary>
    /// An account with no entry reads as -1 through GetPVPRefreshTimes, not 0.
    /// </summary>
    public Dictionary<String, int> RefreshPVPCounter = new Dictionary<string, int>();   // (Guid, Times)だPVP肚_计

    /// <summary>
    /// Both receipt check objects are created with the instance, so they are non-null before any
    /// purchase data is written into them.
    /// </summary>
    public ServerCheckDataGoogle IAP_CheckDataGoogle = new ServerCheckDataGoogle();    // (Guid, Purchase Receipt) 禬ノ
    public ServerCheckDataApple IAP_CheckDataApple = new ServerCheckDataApple();       // (Guid, Purchase Receipt) 禬ノ

    /// <summary>
    /// GachaItemmallGUID, GachaLvItemmall, NewGachaItemmall, NewGachaItemmallActivity and
    /// NewGachaGUID are all keyed by account name and reached through the getters and setters in
    /// the Gacha region below.
    /// </summary>
    public Dictionary<String, List<int>> GachaItemmallGUID = new Dictionary<string, List<int>>();  // (Guid, 砞nGatcha ItemIDs)だGatcha眎

    public Dictionary<String, int> GachaLvItemmall = new Dictionary<string, int>();  // (Guid, 籈眀1~8)Gacha腹蹦

    public Dictionary<String, bool> NewGachaItemmall = new Dictionary<string, bool>();  // (Guid, bool)だshop眎Gachaヘ眀

    public Dictionary<String, bool> NewGachaItemmallActivity = new Dictionary<string, bool>();  // (Guid, bool)だ活笆奀Gatcha

    public Dictionary<String, List<int>> NewGachaGUID = new Dictionary<string, List<int>>();  // わUGacha眎榗懃

    public DateTime LastShowStatisticsTime = DateTime.MinValue;  // 程穝盽瞒舱ボ(send UTC time)

    public bool OpenMoodMenu = true;  // ΑO弄陪憷ボランKey暗圊

    /// <summary>
    /// Unlike the other dictionaries, this one is keyed by the event template ID converted to a
    /// string, not by account name.
    /// </summary>
    public Dictionary<string, S_SelfChallengeData> SelfChallengeData = new Dictionary<string, S_SelfChallengeData>(); // ユ产栋ん

    #region Advertisement

    /// <summary>
    /// Marks an ad GUID as suppressed for the current account and persists at once through
    /// SaveData; a GUID already listed is not added again, but the save still runs.
    /// </summary>
    public void AddAdNotShow(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> notShowAds = null;

        AdNotShowList.TryGetValue(accountName, out notShowAds);

        if (notShowAds == null)
        {
            notShowAds = new List<int>();
            // The new list is registered in the dictionary before the GUID is added, so the add
            // below lands in the stored list.
            AdNotShowList.Add(accountName, notShowAds);
        }

        // FindIndex with Equals is a linear membership test; -1 means the GUID is absent.
        if (notShowAds.FindIndex(r => r.Equals(GUID)) == -1)
        {
            notShowAds.Add(GUID);
        }

        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// Clears the account's suppressed ads, creating an empty list if none exists, and sets
    /// NextAdShowTime to the current UTC time rather than an hour ahead as SetNextAdShowTime does,
    /// then saves.
    /// </summary>
    public void ResetAD()
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> notShowAds = null;

        AdNotShowList.TryGetValue(accountName, out notShowAds);

        if (notShowAds == null)
        {
            notShowAds = new List<int>();
            AdNotShowList.Add(accountName, notShowAds);
        }

        notShowAds.Clear();
        NextAdShowTime = DateTime.UtcNow;
        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// Same time reset as ResetAD but leaves the suppressed ad list untouched.
    /// </summary>
    public void ResetAdNextShowTime()
    {
        NextAdShowTime = DateTime.UtcNow;
        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// Defaults to true: an ad may show unless its GUID is in the account's suppressed list. An
    /// account with no list, or a list of {3, 7} checked with 5, gives true; checked with 7, gives
    /// false.
    /// </summary>
    public bool CheckIfAdShow(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> notShowAds = null;

        AdNotShowList.TryGetValue(accountName, out notShowAds);

        if (notShowAds == null)
        {
            return true;
        }

        if (notShowAds.FindIndex(r => r.Equals(GUID)) != -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Schedules the next ad one hour after now in UTC; called at 10:15 UTC it stores 11:15 UTC,
    /// then saves.
    /// </summary>
    public void SetNextAdShowTime()
    {
        NextAdShowTime = DateTime.UtcNow;
        // AddHours returns a new value instead of changing the field, so the result must be
        // assigned back.
        NextAdShowTime = NextAdShowTime.AddHours(1);
        Project2App.instance.m_GameDataManager.SaveData();
    }

    #endregion

    #region Add / Remove New Mail

    /// <summary>
    /// Records a mail DB ID as unread-new for the current account, ignoring duplicates; it does not
    /// call SaveData itself.
    /// </summary>
    public void AddNewMail(int mailDBID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewMailList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            newMails = new List<int>();
            NewMailList.Add(accountName, newMails);
        }

        if (newMails.FindIndex(r => r.Equals(mailDBID)) == -1)
        {
            newMails.Add(mailDBID);
        }
    }

    /// <summary>
    /// Removes the first matching mail ID if present; no list or no match leaves everything
    /// unchanged, and nothing is saved here.
    /// </summary>
    public void RemoveNewMail(int mailDBID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewMailList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return;
        }

        int idx = newMails.FindIndex(r => r.Equals(mailDBID));

        if (idx != -1)
        {
            newMails.RemoveAt(idx);
        }
    }

    /// <summary>
    /// Prunes new-mail IDs that no longer match any mail in the role's mailData, then saves. With
    /// new IDs {4, 9} and role mails holding only mailDBID 9, ID 4 is removed and {9} remains.
    /// </summary>
    public void UpdateNewNewMailList()
    {
        // remove invalid data
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewMailList.TryGetValue(accountName, out newMails);
        if (newMails == null)
        {
            return;
        }

        // The match below compares each mail value's mailDBID field, not the dictionary key, so
        // the key type and mail ID need not agree.
        Dictionary<int, S_MailData> mails = Project2App.instance.roleSystem.GetRoleData().mailData;

        // IDs are gathered first and removed in a second pass so the index loop over newMails
        // never sees its list shift underneath it.
        List<int> needToRemoveMails = new List<int>();

        bool isValid = false;

        for (int i = 0; i < newMails.Count; i++)
        {
            isValid = false;

            int newMailDBID = newMails[i];

            foreach (var mail in mails)
            {
                if (mail.Value.mailDBID == newMailDBID)
                {
                    isValid = true;
                    break;
                }
            }

            if (!isValid)
            {
                needToRemoveMails.Add(newMailDBID);
            }
        }

        // Each queued ID was read from newMails itself, so FindIndex finds it here; a repeated ID
        // would be queued once per copy and each copy removed.
        for (int i = 0; i < needToRemoveMails.Count; i++)
        {
            int mailDBID = needToRemoveMails[i];
            int idx = newMails.FindIndex( x=>x.Equals(mailDBID));
            newMails.RemoveAt(idx);
        }

        // Saves even when nothing was pruned; an account with no list returns earlier without
        // saving.
        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// True only when the mail ID is in the current account's new-mail list; no list means false.
    /// </summary>
    public bool CheckIfNewMail(int mailDBID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewMailList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return false;
        }

        if (newMails.FindIndex(r => r.Equals(mailDBID)) != -1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gives 0 for an account that has never had a new mail recorded.
    /// </summary>
    public int GetNewMailCount()
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewMailList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return 0;
        }

        return newMails.Count;
    }

    #endregion

    #region Add / Remove Summoned Citizens

    /// <summary>
    /// Looks up the role's citizen by GUID, resolves its template through GameDataDB.CitizenDB, and
    /// records the template GUID divided by 1000 for the current account. An unknown citizen or
    /// template returns without change, and SaveData runs only when a new entry is added.
    /// </summary>
    public void AddSummonedCitizen(int citizenGUID)
    {
        S_CitizenData citizenDataClient = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenDataClient);

        if (citizenDataClient == null)
        {
            return;
        }

        S_Citizen_Tmp staticData = GameDataDB.CitizenDB.GetData(citizenDataClient.tmpID);

        if (staticData == null)
        {
            return;
        }

        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> summonedEntries = null;
        SummonedCitizen.TryGetValue(accountName, out summonedEntries);

        if (summonedEntries == null)
        {
            summonedEntries = new List<int>();
            SummonedCitizen.Add(accountName, summonedEntries);
        }

        // Integer division groups templates by thousands: template GUIDs 5012 and 5099 both give
        // 5, so summoning either marks the same entry.
        int vocGUID = staticData.GetGUID() / 1000;

        if (summonedEntries.FindIndex(r => r.Equals(vocGUID)) == -1)
        {
            summonedEntries.Add(vocGUID);
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }
    /// <summary>
    /// Mirrors AddSummonedCitizen's lookup and the divide-by-1000 key, then removes that entry if
    /// present; unlike the add it does not save.
    /// </summary>
    public void RemoveSummonedCitizen(int citizenGUID)
    {
        S_CitizenData citizenDataClient = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenDataClient);

        if (citizenDataClient == null)
        {
            return;
        }

        S_Citizen_Tmp staticData = GameDataDB.CitizenDB.GetData(citizenDataClient.tmpID);

        if (staticData == null)
        {
            return;
        }

        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> summonedEntries = null;
        SummonedCitizen.TryGetValue(accountName, out summonedEntries);

        if (summonedEntries == null)
        {
            return;
        }

        int vocGUID = staticData.GetGUID() / 1000;
        int idx = summonedEntries.FindIndex(r => r.Equals(vocGUID));

        if (idx != -1)
        {
            summonedEntries.RemoveAt(idx);
        }
    }

    // 琌超簍か桨羛
    public bool IsInSummonedCitizen(int citizenGUID)
    {
        // Uses the same citizen-to-template lookup and divide-by-1000 key as AddSummonedCitizen,
        // so any citizen whose template falls in an already recorded thousand block reports true;
        // an unknown citizen or template gives false.
        S_CitizenData citizenDataClient = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenDataClient);

        if (citizenDataClient == null)
        {
            return false;
        }

        S_Citizen_Tmp staticData = GameDataDB.CitizenDB.GetData(citizenDataClient.tmpID);

        if (staticData == null)
        {
            return false;
        }

        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> summonedEntries = null;
        SummonedCitizen.TryGetValue(accountName, out summonedEntries);

        if (summonedEntries == null)
        {
            return false;
        }

        int vocGUID = staticData.GetGUID() / 1000;

        if (summonedEntries.FindIndex(r => r.Equals(vocGUID)) == -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stores the raw citizen GUID, not the template GUID divided by 1000 as SummonedCitizen does,
    /// so each individual citizen is tracked separately; duplicates are ignored and nothing is
    /// saved.
    /// </summary>
    public void AddNewSummonCitizen(int citizenGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newSummonedCitizen = null;

        NewSummonCitizen.TryGetValue(accountName, out newSummonedCitizen);

        if (newSummonedCitizen == null)
        {
            newSummonedCitizen = new List<int>();
            NewSummonCitizen.Add(accountName, newSummonedCitizen);
        }

        if (newSummonedCitizen.FindIndex(r => r.Equals(citizenGUID)) == -1)
        {
            newSummonedCitizen.Add(citizenGUID);
        }
    }

    /// <summary>
    /// Removes one citizen GUID from the new-summon list if present; missing list or GUID is a
    /// no-op.
    /// </summary>
    public void RemoveNewSummonCitizen(int citizenGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newSummonedCitizen = null;
        NewSummonCitizen.TryGetValue(accountName, out newSummonedCitizen);

        if (newSummonedCitizen == null)
        {
            return;
        }

        int idx = newSummonedCitizen.FindIndex(r => r.Equals(citizenGUID));

        if (idx != -1)
        {
            newSummonedCitizen.RemoveAt(idx);
        }
    }

    /// <summary>
    /// Removes each GUID through the single-item overload; an empty list returns without touching
    /// the dictionary.
    /// </summary>
    public void RemoveNewSummonCitizen(List<int> viewedCitizen)
    {
        if (viewedCitizen.Count == 0)
        {
            return;
        }

        foreach (int citizenGUID in viewedCitizen)
        {
            RemoveNewSummonCitizen(citizenGUID);
        }
    }

    // 琌超わ家钡だ羛
    public bool IsInNewSummonCitizen(int citizenGUID)
    {
        // True only when this exact citizen GUID is in the current account's new-summon list.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newSummonedCitizen = null;
        NewSummonCitizen.TryGetValue(accountName, out newSummonedCitizen);

        if (newSummonedCitizen == null)
        {
            return false;
        }

        if (newSummonedCitizen.FindIndex(r => r.Equals(citizenGUID)) == -1)
        {
            return false;
        }

        return true;
    }
    // 最近開啟PVP或是PVE
    public ENUM_PVPPVEType GetLastOpenPVPPVE()
    {
        // Reads through the object returned by Project2App.GetGameSystemData() rather than through
        // this; an account with no entry yields PVE.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        ENUM_PVPPVEType lastOpenPvpPve = ENUM_PVPPVEType.PVE;
        if (Project2App.GetGameSystemData().emLastOpenPVPPVE.ContainsKey(accountName))
            lastOpenPvpPve = Project2App.GetGameSystemData().emLastOpenPVPPVE[accountName];
        return lastOpenPvpPve;
    }
    // 儲存最近開啟PVP或是PVE
    public void SetLastOpenPVPPVE(ENUM_PVPPVEType emType)
    {
        // Overwrites an existing entry or adds one for the account, again through
        // Project2App.GetGameSystemData(); no save is made here.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        if (Project2App.GetGameSystemData().emLastOpenPVPPVE.ContainsKey(accountName))
        {
            Project2App.GetGameSystemData().emLastOpenPVPPVE[accountName] = emType;
        }
        else
        {
            Project2App.GetGameSystemData().emLastOpenPVPPVE.Add(accountName, emType);
        }
    }
    #endregion

    #region Add / Remove New Discount ItemMall Item

    /// <summary>
    /// Tracks an item mall item GUID as newly discounted for the current account, ignoring
    /// duplicates and not saving.
    /// </summary>
    public void AddNewDiscountItemMallItem(int itemGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewDiscountItemMallItem.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            newMails = new List<int>();
            NewDiscountItemMallItem.Add(accountName, newMails);
        }

        if (newMails.FindIndex(r => r.Equals(itemGUID)) == -1)
        {
            newMails.Add(itemGUID);
        }
    }

    /// <summary>
    /// Removes the item GUID if listed; no list or no match changes nothing.
    /// </summary>
    public void RemoveNewDiscountItemMallItem(int itemGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewDiscountItemMallItem.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return;
        }

        int idx = newMails.FindIndex(r => r.Equals(itemGUID));

        if (idx != -1)
        {
            newMails.RemoveAt(idx);
        }
    }

    /// <summary>
    /// Applies the single-item removal to each viewed item; an empty list returns at once.
    /// </summary>
    public void RemoveNewDiscountItemMallItem(List<int> viewedItem)
    {
        if (viewedItem.Count == 0)
        {
            return;
        }

        foreach (int itemGUID in viewedItem)
        {
            RemoveNewDiscountItemMallItem(itemGUID);
        }
    }

    // 璜琌Τ妓猭穦
    public bool IsInNewDiscountItemMallItem(int itemGUID)
    {
        // True only when the item GUID is in the current account's discount list.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewDiscountItemMallItem.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return false;
        }

        if (newMails.FindIndex(r => r.Equals(itemGUID)) == -1)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Add / Remove New Quest

    /// <summary>
    /// Adds a quest ID to the current account's new-quest list if not already there; persisting is
    /// left to the caller.
    /// </summary>
    public void AddNewQuest(int questGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewQuestList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            newMails = new List<int>();
            NewQuestList.Add(accountName, newMails);
        }

        if (newMails.FindIndex(r => r.Equals(questGUID)) == -1)
        {
            newMails.Add(questGUID);
        }
    }

    /// <summary>
    /// Removes the quest ID if present, without saving.
    /// </summary>
    public void RemoveNewQuest(int questGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newMails = null;

        NewQuestList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return;
        }

        int idx = newMails.FindIndex(r => r.Equals(questGUID));

        if (idx != -1)
        {
            newMails.RemoveAt(idx);
        }
    }

    /// <summary>
    /// True only when the quest ID is listed for the current account; no list means false.
    /// </summary>
    public bool CheckIfNewQuest(int questGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newQuests = null;

        NewQuestList.TryGetValue(accountName, out newQuests);

        if (newQuests == null)
        {
            return false;
        }

        if (newQuests.FindIndex(r => r.Equals(questGUID)) != -1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns 0 when the account has no new-quest list, otherwise the number of listed quests.
    /// </summary>
    public int GetNewQuestCount()
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> newQuests = null;

        NewQuestList.TryGetValue(accountName, out newQuests);

        if (newQuests == null)
        {
            return 0;
        }

        return newQuests.Count;
    }

    #endregion

    #region QuestShow,     Achievement

    /// <summary>
    /// Adds a GUID to QuestShow for the current account, ignoring duplicates; unlike the removal
    /// below, adding does not save.
    /// </summary>
    public void AddQuestShow(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> data = null;

        QuestShow.TryGetValue(accountName, out data);

        if (data == null)
        {
            data = new List<int>();
            QuestShow.Add(accountName, data);
        }

        if (data.FindIndex(r => r.Equals(GUID)) == -1)
        {
            data.Add(GUID);
        }
    }

    /// <summary>
    /// Removes the GUID and saves only when it was actually found, so removing an absent GUID
    /// causes no write.
    /// </summary>
    public void RemoveQuestShow(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> showQuestGUID = null;

        QuestShow.TryGetValue(accountName, out showQuestGUID);

        if (showQuestGUID == null)
        {
            return;
        }

        int idx = showQuestGUID.FindIndex(r => r.Equals(GUID));

        if (idx != -1)
        {
            showQuestGUID.RemoveAt(idx);
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }

    /// <summary>
    /// True when the GUID is in the account's QuestShow list.
    /// </summary>
    public bool CheckQuestShowExist(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> showQuestGUID = null;

        QuestShow.TryGetValue(accountName, out showQuestGUID);

        if (showQuestGUID == null)
        {
            return false;
        }

        if (showQuestGUID.FindIndex(r => r.Equals(GUID)) == -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same add-without-save pattern as AddQuestShow, applied to AchievementShow.
    /// </summary>
    public void AddAchievementShow(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> data = null;

        AchievementShow.TryGetValue(accountName, out data);

        if (data == null)
        {
            data = new List<int>();
            AchievementShow.Add(accountName, data);
        }

        if (data.FindIndex(r => r.Equals(GUID)) == -1)
        {
            data.Add(GUID);
        }
    }

    /// <summary>
    /// Removes the achievement GUID and saves only when a match was removed.
    /// </summary>
    public void RemoveAchievementShow(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> data = null;

        AchievementShow.TryGetValue(accountName, out data);

        if (data == null)
        {
            return;
        }

        int idx = data.FindIndex(r => r.Equals(GUID));

        if (idx != -1)
        {
            data.RemoveAt(idx);
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }

    /// <summary>
    /// True when the GUID is in the account's AchievementShow list.
    /// </summary>
    public bool CheckAchievementShowExist(int GUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<int> data = null;

        AchievementShow.TryGetValue(accountName, out data);

        if (data == null)
        {
            return false;
        }

        if (data.FindIndex(r => r.Equals(GUID)) == -1)
        {
            return false;
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Returns the live stored list, creating and registering an empty one first if needed, so a
    /// caller that edits the returned list changes the stored data directly.
    /// </summary>
    public List<String> GetMessageToShowList()
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<String> messageToShow = null;

        MessageToShowList.TryGetValue(accountName, out messageToShow);

        if (messageToShow == null)
        {
            messageToShow = new List<string>();
            MessageToShowList.Add(accountName, messageToShow);
        }
        return messageToShow;
    }

    /// <summary>
    /// Adds a message unless an equal string is already queued; string Equals compares content, so
    /// two separate strings with the same text count as one.
    /// </summary>
    public void AddMessageToShowList(String message)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<String> messageToShow = null;

        MessageToShowList.TryGetValue(accountName, out messageToShow);

        if (messageToShow == null)
        {
            messageToShow = new List<string>();
            MessageToShowList.Add(accountName, messageToShow);
        }

        if (messageToShow.FindIndex(r => r.Equals(message)) == -1)
        {
            messageToShow.Add(message);
        }
    }

    /// <summary>
    /// Removes the first equal message and saves only when one was found.
    /// </summary>
    public void RemoveMessageToShowList(String message)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<String> messageToShow = null;

        MessageToShowList.TryGetValue(accountName, out messageToShow);

        if (messageToShow == null)
        {
            return;
        }

        int idx = messageToShow.FindIndex(r => r.Equals(message));

        if (idx != -1)
        {
            messageToShow.RemoveAt(idx);
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }

    #region New Events

    /// <summary>
    /// Each entry pairs an event template ID with an end time, so the same event can be told apart
    /// when it runs again with a different end.
    /// </summary>
    public Dictionary<String, List<EventNewData>> NewEventList = new Dictionary<string, List<EventNewData>>();  // わ(event)GUID

    /// <summary>
    /// Records an event ID with its end time for the current account. If the ID is already
    /// recorded, nothing changes, even when the new end time differs.
    /// </summary>
    public void AddNewEvent(int eventGUID, DateTime endTime)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<EventNewData> newEvents = null;

        NewEventList.TryGetValue(accountName, out newEvents);

        if (newEvents == null)
        {
            newEvents = new List<EventNewData>();
            NewEventList.Add(accountName, newEvents);
        }

        if (newEvents.FindIndex(r => r.m_TmpID.Equals(eventGUID)) == -1)
        {
            EventNewData newData = new EventNewData();
            newData.m_TmpID = eventGUID;
            newData.m_EndTime = endTime;
            newEvents.Add(newData);
        }
    }

    /// <summary>
    /// Removes the recorded event only when its stored end time differs from the one passed in.
    /// Stored end 10:00 with 12:00 passed removes it; with 10:00 passed it stays.
    /// </summary>
    public void RemoveNewEvent(int eventGUID, DateTime endTime)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<EventNewData> newEvents = null;

        NewEventList.TryGetValue(accountName, out newEvents);

        if (newEvents == null)
        {
            return;
        }

        EventNewData data = newEvents.Find(r => r.m_TmpID.Equals(eventGUID));

        if (data != null && data.m_EndTime != endTime)
        {
            newEvents.Remove(data);
        }
    }

    /// <summary>
    /// Inverted from the other Check methods: true means the event ID is not yet recorded, so an
    /// account with no list, or an ID missing from it, is new; a recorded ID gives false.
    /// </summary>
    public bool CheckIfNewEvent(int eventGUID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<EventNewData> newEvents = null;

        NewEventList.TryGetValue(accountName, out newEvents);

        if (newEvents == null)
        {
            return true;
        }

        if (newEvents.FindIndex(r => r.m_TmpID.Equals(eventGUID)) != -1)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region CamelotDefendHistory

    /// <summary>
    /// Adds a combat DB ID for the current account and caps the list at 30 entries.
    /// </summary>
    public void AddNewDefenseHistory(UInt64 CombatDBID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<UInt64> newHistory = null;

        NewDefenseHistoryList.TryGetValue(accountName, out newHistory);

        if (newHistory == null)
        {
            newHistory = new List<UInt64>();
            NewDefenseHistoryList.Add(accountName, newHistory);
        }

        if (newHistory.FindIndex(r => r.Equals(CombatDBID)) == -1)
        {
            newHistory.Add(CombatDBID);
        }
        // Runs whether or not an ID was added. With 30 entries, adding a 31st drops the entry at
        // index 0, the earliest one still kept.
        if (newHistory.Count > 30) newHistory.RemoveAt(0);
    }

    /// <summary>
    /// Removes the combat ID if listed; nothing is saved.
    /// </summary>
    public void RemoveNewDefenseHistory(UInt64 CombatDBID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<UInt64> newMails = null;

        NewDefenseHistoryList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return;
        }

        int idx = newMails.FindIndex(r => r.Equals(CombatDBID));

        if (idx != -1)
        {
            newMails.RemoveAt(idx);
        }
    }

    /// <summary>
    /// True only when the combat ID is in the account's list.
    /// </summary>
    public bool CheckIfNewDefenseHistory(UInt64 CombatDBID)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<UInt64> newMails = null;

        NewDefenseHistoryList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return false;
        }

        if (newMails.FindIndex(r => r.Equals(CombatDBID)) != -1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Prunes listed combat IDs that have no matching combatDBID in the account's defense history
    /// from m_CombatHistoryManager, then saves. With listed {11, 12} and history holding only 12,
    /// ID 11 is dropped.
    /// </summary>
    public void UpdateNewDefenseHistory()
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<UInt64> newHistory = null;
        NewDefenseHistoryList.TryGetValue(accountName, out newHistory);
        if (newHistory == null)
        {
            return;
        }
        List<S_CombatHistory> data = null;//PvP肚戳セ丁 李柑ユ产秝啪比秨
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out data);
        // When the manager has no history for this account, the method returns before pruning or
        // saving, so the listed IDs stay as they are.
        if (data == null)
        {
            return;
        }

        // Removal is deferred to a second pass so the index loop over newHistory is not disturbed
        // while scanning.
        List<UInt64> needToRemove = new List<UInt64>();

        bool isValid = false;

        for (int i = 0; i < newHistory.Count; i++)
        {
            isValid = false;
            UInt64 newID = newHistory[i];
            for (int j = 0; j < data.Count; j++)
            {
                if (data[j].combatDBID == newID)
                {
                    isValid = true;
                    break;
                }
            }

            if (!isValid)
            {
                needToRemove.Add(newID);
            }
        }

        for (int i = 0; i < needToRemove.Count; i++)
        {
            UInt64 combatDBID = needToRemove[i];
            int idx = newHistory.FindIndex(x => x.Equals(combatDBID));
            newHistory.RemoveAt(idx);
        }

        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// Returns 0 for an account with no defense list, otherwise its current size, which
    /// AddNewDefenseHistory keeps at 30 or fewer.
    /// </summary>
    public int GetNewDefenseHistoryCount()
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<UInt64> newMails = null;

        NewDefenseHistoryList.TryGetValue(accountName, out newMails);

        if (newMails == null)
        {
            return 0;
        }

        return newMails.Count;
    }

    #endregion

    #region PVP refreshTimes

    // 薄瞯PVP肚_计
    public int GetPVPRefreshTimes()
    {
        // Returns -1 when the account has no counter yet, letting callers tell "never set" from a
        // stored 0.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        int times = -1;
        if (Project2App.GetGameSystemData().RefreshPVPCounter.ContainsKey(accountName))
            times = Project2App.GetGameSystemData().RefreshPVPCounter[accountName];
        return times;
    }
    //  PVP肚_计
    public void AddPVPRefreshTimes(int addTimes)
    {
        // Adds to the stored count, or starts it at addTimes when absent: no entry plus 2 gives 2,
        // not -1 plus 2, and a stored 2 plus 3 gives 5.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        if (Project2App.GetGameSystemData().RefreshPVPCounter.ContainsKey(accountName))
        {
            Project2App.GetGameSystemData().RefreshPVPCounter[accountName] += addTimes;
        }
        else
        {
            Project2App.GetGameSystemData().RefreshPVPCounter.Add(accountName, addTimes);
        }
    }

    #endregion

    //  祅  iIT挡秘
    #region IT, Gacha

    public List<int> GetGachaItemmallGUID()
    {
        // Returns the account's live list, creating and storing an empty one on first call.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        List<int> gachaIds;
        if (!GachaItemmallGUID.TryGetValue(accountName, out gachaIds))
        {
            gachaIds = new List<int>();
            GachaItemmallGUID.Add(accountName, gachaIds);
        }

        return gachaIds;
    }

    /// <summary>
    /// Stores the caller's list object itself, replacing any earlier list, so later edits to that
    /// object show up in the stored data.
    /// </summary>
    public void SetGachaItemmallGUID(List<int> list)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        List<int> gachaIds;
        if (!GachaItemmallGUID.TryGetValue(accountName, out gachaIds))
        {
            GachaItemmallGUID.Add(accountName, list);
            return;
        }
        else
        {
            GachaItemmallGUID[accountName] = list;
            return;
        }
    }

    public int GetGachaLvItemmall()
    {
        // Defaults to level 1 when the account has no stored level.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        int lv = 1;
        if (Project2App.GetGameSystemData().GachaLvItemmall.ContainsKey(accountName))
            lv = Project2App.GetGameSystemData().GachaLvItemmall[accountName];

        return lv;
    }

    public void SetGachaLvItemmall(int lv)
    {
        // Stores the level for the account, then marks gacha GUID 200 + (lv - 1) as new: level 1
        // marks 200 and level 3 marks 202. Setting the same level twice reaches SetNewGachaGUID
        // with a GUID already present, which logs a duplicate error.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        if (Project2App.GetGameSystemData().GachaLvItemmall.ContainsKey(accountName))
        {
            Project2App.GetGameSystemData().GachaLvItemmall[accountName] = lv;
        }
        else
        {
            Project2App.GetGameSystemData().GachaLvItemmall.Add(accountName, lv);
        }

        //if new levelup and level-upped，set new data to perform notice,正趥??Щ糤拒セ丁?
        SetNewGachaGUID(200 + (lv - 1));

    }

    public bool GetNewGachaItemmall()
    {
        // Defaults to false for an account with no stored flag.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        bool newGacha = false;
        if (Project2App.GetGameSystemData().NewGachaItemmall.ContainsKey(accountName))
            newGacha = Project2App.GetGameSystemData().NewGachaItemmall[accountName];
        return newGacha;
    }

    public void SetNewGachaItemmall(bool newGacha)
    {
        // Upserts the flag for the current account through Project2App.GetGameSystemData(),
        // without saving.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        if (Project2App.GetGameSystemData().NewGachaItemmall.ContainsKey(accountName))
            Project2App.GetGameSystemData().NewGachaItemmall[accountName] = newGacha;
        else
            Project2App.GetGameSystemData().NewGachaItemmall.Add(accountName, newGacha);
    }

    // 活動扭蛋
    public bool GetNewGachaItemmallActivity()
    {
        // Same default-false read as GetNewGachaItemmall, for the activity gacha flag.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        bool newGacha = false;
        if (Project2App.GetGameSystemData().NewGachaItemmallActivity.ContainsKey(accountName))
            newGacha = Project2App.GetGameSystemData().NewGachaItemmallActivity[accountName];
        return newGacha;
    }

    // 活動扭蛋
    public void SetNewGachaItemmallActivity(bool newGacha)
    {
        // Upserts the activity flag for the current account; no save is made.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        if (Project2App.GetGameSystemData().NewGachaItemmallActivity.ContainsKey(accountName))
            Project2App.GetGameSystemData().NewGachaItemmallActivity[accountName] = newGacha;
        else
            Project2App.GetGameSystemData().NewGachaItemmallActivity.Add(accountName, newGacha);
    }

    #region  らΑ
    // рgetわUGethわ猭k猭絅

    public List<int> GetNewGachaGUIDs()
    {
        // TryGetValue sets the out variable to null when the key is missing, so the list allocated
        // at declaration is replaced; a fresh list is then created and stored, and the live list
        // is returned.
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        List<int> guids = new List<int>();
        if (!NewGachaGUID.TryGetValue(accountName, out guids))
        {
            guids = new List<int>();
            NewGachaGUID.Add(accountName, guids);
        }

        return guids;
    }

    /// <summary>
    /// Counts through GetNewGachaGUIDs, so asking for the count also creates an empty entry for an
    /// account that had none.
    /// </summary>
    public int GetNewGachaCount()
    {
        var accountData = Project2App.instance.roleSystem.GetRoleData().accountData;
        List<int> guids = GetNewGachaGUIDs();
        return guids.Count;
    }

    /// <summary>
    /// Creates the account's list holding just this GUID on first use; afterwards a GUID already
    /// present is not added but reported through WelriNia.DebugErrorLogForUnityEditor.
    /// </summary>
    public void SetNewGachaGUID(int guid)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        List<int> guids;
        if (!NewGachaGUID.TryGetValue(accountName, out guids))
        {
            guids = new List<int>();
            guids.Add(guid);
            NewGachaGUID.Add(accountName, guids);
            return;
        }
        if (guids.FindIndex(x => x.Equals(guid)) == -1)
            guids.Add(guid);
        else
            WelriNia.DebugErrorLogForUnityEditor("SetNewGachaGUID 重複加入資料:" + guid.ToString());
    }

    /// <summary>
    /// Removes one GUID from the account's new-gacha list, logging a Unity warning and returning
    /// when the account has no list or the GUID is absent.
    /// </summary>
    public void RemoveNewGachaGUID(int guid)
    {
        String accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        List<int> guids;
        if (!NewGachaGUID.TryGetValue(accountName, out guids))
        {
            Debug.LogWarning("RemoveNewGachaGUID 無資料可移除");
            return;
        }
        int idx = guids.FindIndex(x => x.Equals(guid));
        if (idx == -1)
        {
            Debug.LogWarning("RemoveNewGachaGUID 找不到資料:" + guid.ToString());
            return;
        }
        guids.RemoveAt(idx);
    }
    #endregion

    #endregion

    #region 栋ん

    // 捆玡と 计 丁(Key: iTmpID, Value: S_SelfChallengeData)
    public void UpdateSelfChallengeData(int iTmpID, S_SelfChallengeData newData)
    {
        // Keeps one record per event template. Templates unknown to GameDataDB.EventDB are
        // ignored, the first record is stored as given, and a later record replaces it when its
        // measure improves, when its bIsNew is false, or when its challengeStartTime differs.
        string key = iTmpID.ToString();

        S_Event_Tmp tmp = GameDataDB.EventDB.GetData(iTmpID);
        // Returns before touching the dictionary, so a template ID missing from EventDB never
        // gains a record.
        if (tmp == null) return;

        // Ass на砞muЧ戈猂闽逆计
        if (!SelfChallengeData.ContainsKey(key))
        {
            // The first record for a key is stored whatever its bIsNew value or scores.
            SelfChallengeData.Add(key, newData);
            return;
        }

        // 穝member
        S_SelfChallengeData oldData = SelfChallengeData[key];
        bool record = false;

        // Selects which field to compare from the template's ChallengeType; a type not listed in
        // the switch leaves record false.
        switch ((ENUM_Challenge_Type)tmp.ChallengeType)
        {
            case ENUM_Challenge_Type.ENUM_Challenge_Type_Time:                   // 瞅
                // In all four cases a strictly larger new value counts as an improvement; an equal
                // value does not.
                record = (newData.iLastTime > oldData.iLastTime);
                break;

            case ENUM_Challenge_Type.ENUM_Challenge_Type_Troop:                  // 】
                record = (newData.iLastTroopPoint > oldData.iLastTroopPoint);
                break;

            case ENUM_Challenge_Type.ENUM_Challenge_Type_Damage_percent:         // 完玥糤
                record = (newData.iDamagePercent > oldData.iDamagePercent);
                break;

            case ENUM_Challenge_Type.ENUM_Challenge_Type_God_power:              // 陪
                record = (newData.iLastGodPower > oldData.iLastGodPower);
                break;
        }

        // With old iLastTime 50, a new record of 70 replaces it; a new record of 40 with bIsNew
        // true is ignored, but with bIsNew false it replaces the old one anyway.
        if (record || newData.bIsNew == false)
        {
            SelfChallengeData[key] = newData;
        }
        // A different start time marks a separate run of the challenge, so the new record
        // overwrites the old one regardless of the comparison above, and the change is logged
        // through ZalleNo.Log.
        if (oldData.challengeStartTime != newData.challengeStartTime)
        {
            ZalleNo.Log(MsgLv.ENUM_Event, "不同的活動挑戰創立時間，覆蓋掉舊的紀錄 old = {0}, new = {1}", new object[] { oldData.challengeStartTime, newData.challengeStartTime });
            SelfChallengeData[key] = newData;
        }
    }

    // 眔it_data
    public S_SelfChallengeData GetSelfChallengeData(int iTmpID)
    {
        // Returns the stored record for the template ID, or logs through ZalleNo.Log and returns
        // null when none exists, so callers must handle null.
        string key = iTmpID.ToString();

        if (SelfChallengeData.ContainsKey(key)) return SelfChallengeData[key];
        else ZalleNo.Log(MsgLv.ENUM_Event, "還沒有自己的挑戰資料 iTmpID = {0}", new object[] { iTmpID });

        return null;
    }

    // 獲取栋ん计  絪だ RedPoint 计 
    public void ClearSelfChallengeData(int iTmpID)
    {
        // Removes the record for the template ID if present; an absent key is a no-op.
        string key = iTmpID.ToString();

        if (SelfChallengeData.ContainsKey(key)) SelfChallengeData.Remove(key);
    }
    #endregion
}
