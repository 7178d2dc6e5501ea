/*
 * Holds the game's static data tables and localized strings in static fields and fills them from
 * text files. InitGameDB first creates one empty typed table per data file. One of two coroutines
 * then clears and refills the tables one file per step: LoadDBF reads bundled text assets, and
 * LoadDBF_FromUrl downloads each file. Each file's text is split into non-empty lines and handed
 * to the table's AddDataFromString. Language loading parses an XML document of ID_ elements into
 * LanguageDB, which StrID and TransStringByLanguageType read from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using UnityEngine;
using LitJson;
using Robot;

/// <summary>
/// Every member is static, so all loaders write into the same shared table instances and
/// dictionaries; a reload replaces data for every caller at once.
/// </summary>
public class GameDataDB
{
    /// <summary>
    /// Each table stays null until InitGameDB runs. The loaders call Clear and GetDataSize on these
    /// fields, so InitGameDB must come first or the first load throws a NullReferenceException.
    /// </summary>
    static public T_GameDB<S_Unit_Tmp> UnitDB = null;
    static public T_GameDB<S_Citizen_Tmp> CitizenDB = null;
    static public T_GameDB<S_CitizenEvolution_Tmp> CitizenEvolutionDB = null;
    static public T_GameDB<S_CitizenName_Tmp> CitizenNameDB = null;
    static public T_GameDB<S_Skill_Tmp> SkillDB = null;
    static public T_GameDB<S_ItemMall_Tmp> ItemMallDB = null;
    static public T_GameDB<S_ResourceMax_Tmp> ResourceMaxDB = null;
	static public T_GameDB<S_Gacha_Tmp> GachaDB = null;
	static public T_GameDB<S_GachaCitizenID_Tmp> GachaCitizenIDDB = null;
    static public T_GameDB<S_Intensify_Tmp> IntensifyDB = null;
    static public T_GameDB<S_Pve_Tmp> PveDB = null;
    static public T_GameDB<S_GodPower_Tmp> GodPowerDB = null;
    static public T_GameDB<S_ResourceBuy_Tmp> ResourceBuyDB = null;
    static public T_GameDB<S_Achievement_Tmp> AchievementDB = null;
    static public T_GameDB<S_Quest_Tmp> QuestDB = null;
    static public T_GameDB<S_Event_Tmp> EventDB = null;
    static public T_GameDB<S_GiftBox_Tmp> GiftBoxDB = null;
    static public T_GameDB<S_SlotBonusBox_Tmp> SlotBonusBoxDB = null;
    static public T_GameDB<S_VisitorGift_Tmp> VisitorGiftDB = null;
    static public T_GameDB<S_VisitorEmploy_Tmp> VisitorEmployDB = null;
    static public T_GameDB<S_MapLocationLv_Tmp> MapLocationLvDB = null;
    static public T_GameDB<S_BuildLv_Tmp> BuildLvDB = null;
    static public T_GameDB<S_PvpLv_Tmp> PvpLvDB = null;
    static public T_GameDB<S_FunctionSwitch_Tmp> FunctionSwitchDB = null;
    static public T_GameDB<S_Trap_Tmp> TrapDB = null;
    static public T_GameDB<S_Tip_Tmp> TipDB = null;
    static public T_GameDB<S_Sound_Tmp> SoundDB = null;
    static public T_GameDB<S_UserGuide_Tmp> UserGuideDB = null;
    static public T_GameDB<S_UserGuideFS_Tmp> UserGuideFSDB = null;
    static public T_GameDB<S_Dialogue_Tmp> DialogueDB = null;
    static public T_GameDB<S_CitizenDialogueNo_Tmp> CitizenDialogueNoDB = null;
    /// <summary>
    /// Unlike its neighbours this field has no DB suffix; the loaders refer to it under this exact
    /// name.
    /// </summary>
    static public T_GameDB<S_LoadingTip_Tmp> LoadingTip = null;
    static public T_GameDB<S_Texture_Tmp> TextureDB = null;
    static public T_GameDB<S_AD_Tmp> AdDB = null;
    static public T_GameDB<S_NameRule_Tmp> NameRuleDB = null;
    static public T_GameDB<S_MsgRule_Tmp> MsgRuleDB = null;
    static public T_GameDB<S_Country_Tmp> CountryDB = null;

    /// <summary>
    /// Maps a resource file name to the lowercase hex MD5 of its text. Only LoadFrom_ResourceFile
    /// fills it, and LoadDBF clears it at the start of each pass.
    /// </summary>
    static public Dictionary<string, string> MD5Info = new Dictionary<string, string>();
    /// <summary>
    /// Maps a numeric string ID to its display text. It is filled by LoadLanguageFile and read by
    /// StrID.
    /// </summary>
    static public Dictionary<int, string> LanguageDB = new Dictionary<int, string>();

    #region 資源表存放路徑
    static private string m_DBF_Path;
    static private string m_LanguagePath;
    /// <summary>
    /// Used only for the RunTime resource type: GetPath maps a file name to its remote location,
    /// and GetTime gives the time value that is folded into the final URL.
    /// </summary>
    static private C_ResourceWebPath m_WebDBFPath = null;
    static private C_ResourceWebPath m_WebLanguagePath = null;
    #endregion


    /// <summary>
    /// Convenience overload that registers the table without asking for its data to be cleared.
    /// </summary>
    static public void AddGameDB(I_GameDB pDB, string FileName)
    {
        AddGameDB(pDB, FileName, false);
    }

    /// <summary>
    /// Creates the list on first use and then appends. The same table or file name can be
    /// registered more than once, because no duplicate check is made.
    /// </summary>
    static public void AddGameDB(I_GameDB pDB, string FileName, bool ClearData)
    {
        if (DBInfos == null)
        {
            DBInfos = new List<S_GameDBInfo>();
        }
        S_GameDBInfo DBInfo = new S_GameDBInfo();
        DBInfo.pDB = pDB;
        DBInfo.FileName = FileName;
        DBInfo.ClearData = ClearData;
        DBInfos.Add(DBInfo);
    }

    /// <summary>
    /// Registers only a file name; pDB and ClearData keep the default values of a new S_GameDBInfo.
    /// </summary>
    static public void AddGameDB(string FileName)
    {
        if (DBInfos == null)
        {
            DBInfos = new List<S_GameDBInfo>();
        }
        S_GameDBInfo DBInfo = new S_GameDBInfo();
        DBInfo.FileName = FileName;
        DBInfos.Add(DBInfo);
    }

    /// <summary>
    /// Stays null until the first AddGameDB call creates it.
    /// </summary>
    static public List<S_GameDBInfo> DBInfos = null;


    /// <summary>
    /// Replaces every table with a new empty instance, so calling it again after a load discards
    /// the loaded data. Each name passed here matches the file name used by the loaders;
    /// SlotBonusBoxDB is the exception, being named "SlotBonus".
    /// </summary>
    static public void InitGameDB()
    {
        UnitDB = new T_GameDB<S_Unit_Tmp>("Unit");
        CitizenDB = new T_GameDB<S_Citizen_Tmp>("Citizen");
        CitizenEvolutionDB = new T_GameDB<S_CitizenEvolution_Tmp>("CitizenEvolution");
        CitizenNameDB = new T_GameDB<S_CitizenName_Tmp>("CitizenName");
        SkillDB = new T_GameDB<S_Skill_Tmp>("Skill");
        ItemMallDB = new T_GameDB<S_ItemMall_Tmp>("ItemMall");
        ResourceMaxDB = new T_GameDB<S_ResourceMax_Tmp>("ResourceMax");
        GachaDB = new T_GameDB<S_Gacha_Tmp>("Gacha");
		GachaCitizenIDDB = new T_GameDB<S_GachaCitizenID_Tmp>("GachaCitizenID");
        IntensifyDB = new T_GameDB<S_Intensify_Tmp>("Intensify");
        PveDB = new T_GameDB<S_Pve_Tmp>("Pve");
        GodPowerDB = new T_GameDB<S_GodPower_Tmp>("GodPower");
        ResourceBuyDB = new T_GameDB<S_ResourceBuy_Tmp>("ResourceBuy");
        AchievementDB = new T_GameDB<S_Achievement_Tmp>("Achievement");
        QuestDB = new T_GameDB<S_Quest_Tmp>("Quest");
        EventDB = new T_GameDB<S_Event_Tmp>("Event");
        GiftBoxDB = new T_GameDB<S_GiftBox_Tmp>("GiftBox");
        SlotBonusBoxDB = new T_GameDB<S_SlotBonusBox_Tmp>("SlotBonus");
        VisitorGiftDB = new T_GameDB<S_VisitorGift_Tmp>("VisitorGift");
        VisitorEmployDB = new T_GameDB<S_VisitorEmploy_Tmp>("VisitorEmploy");
        MapLocationLvDB = new T_GameDB<S_MapLocationLv_Tmp>("MapLocationLv");
        BuildLvDB = new T_GameDB<S_BuildLv_Tmp>("BuildLv");
        SoundDB = new T_GameDB<S_Sound_Tmp>("Sound");
        PvpLvDB = new T_GameDB<S_PvpLv_Tmp>("PvpLv");
        FunctionSwitchDB = new T_GameDB<S_FunctionSwitch_Tmp>("FunctionSwitch");
        TrapDB = new T_GameDB<S_Trap_Tmp>("Trap");
        TipDB = new T_GameDB<S_Tip_Tmp>("Tip");
        UserGuideDB = new T_GameDB<S_UserGuide_Tmp>("UserGuide");
        UserGuideFSDB = new T_GameDB<S_UserGuideFS_Tmp>("UserGuideFS");
        DialogueDB = new T_GameDB<S_Dialogue_Tmp>("Dialogue");
        CitizenDialogueNoDB = new T_GameDB<S_CitizenDialogueNo_Tmp>("CitizenDialogueNo");
        LoadingTip = new T_GameDB<S_LoadingTip_Tmp>("LoadingTip");
        TextureDB = new T_GameDB<S_Texture_Tmp>("Texture");
        AdDB = new T_GameDB<S_AD_Tmp>("AD");
        NameRuleDB = new T_GameDB<S_NameRule_Tmp>("NameRule");
        MsgRuleDB = new T_GameDB<S_MsgRule_Tmp>("MsgRule");
        CountryDB = new T_GameDB<S_Country_Tmp>("Country");
    }

    #region 從外部網路讀取DBF資料庫
    /// <summary>
    /// Builds the location of one data file for the current resource type. When DBF_Encode is set,
    /// "s" is appended, so "Unit.dbf" becomes "Unit.dbfs". For any resource type other than the two
    /// handled, the empty string is returned.
    /// </summary>
    static private string GetUrlPath_DBF(string FileName)
    {
        if (C_ResourceControl.DBF_Encode)
        {
            FileName += "s";
        }
        string Dir = "";
        switch (C_ResourceControl.NowResourceType)
        {
            case ENUM_ResourceType.Developer:               //開發人員版[從上層資料夾中某個資料夾讀取]
                // Developer mode simply concatenates the configured directory and the file name;
                // no separator is inserted.
                Dir = m_DBF_Path + FileName;  //m_DBF_Path 在 App 啟動時詢問後決定 (包含最後一個反斜線)
                break;
            //
            case ENUM_ResourceType.RunTime:                //發行版[從網路上讀取]
                Dir = m_WebDBFPath.GetPath(FileName);
                if (Dir == null || FileName.Length == 0)
                {
                    UnityEngine.Debug.LogWarning("無法在Language網路資源檔中找到[" + FileName + "]的對映目錄");
                }
                else
                {
                    string Time = m_WebDBFPath.GetTime(FileName);
                    // The remote path is combined with the file's time value through
                    // TransferURL_ForVerion before being returned.
                    Dir = C_ResourceControl.TransferURL_ForVerion(Dir, Time);
                }
                break;
        }
        return Dir;
    }
    #endregion


    /// <summary>
    /// Returns the name unchanged. LoadFrom_ResourceFile uses the result both as the asset key and,
    /// after the first slash, as the MD5Info key.
    /// </summary>
    static private string GetResourcePath_DBF(string FileName)
    {
        return FileName;
    }




    #region 無論從哪裡取得遊戲資料庫[先在平台啟動時，得到必須會使用到的資料庫]
    /// <summary>
    /// Coroutine that reloads every table from bundled text assets in a fixed order, clearing each
    /// table first. The Lv argument is not read here. A failed file is logged inside
    /// LoadFrom_ResourceFile, and loading continues with the next one.
    /// </summary>
    static public IEnumerator LoadDBF(ENUM_GameDB_Lv Lv)
    {
        float fStartTime = Time.realtimeSinceStartup;
        // Must run before the loads, because LoadFrom_ResourceFile uses Dictionary.Add, which
        // throws if a file's key is already present from an earlier pass.
        MD5Info.Clear();
        //
        LoadFrom_ResourceFile(UnitDB, GetResourcePath_DBF("Unit"), true);
        // Yielding 0 resumes the coroutine on the next frame, so each table is parsed in its own
        // frame instead of stalling a single frame with every file.
        yield return 0;
        //
        LoadFrom_ResourceFile(CitizenDB, GetResourcePath_DBF("Citizen"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(CitizenEvolutionDB, GetResourcePath_DBF("CitizenEvolution"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(CitizenNameDB, GetResourcePath_DBF("CitizenName"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(SkillDB, GetResourcePath_DBF("Skill"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(ItemMallDB, GetResourcePath_DBF("ItemMall"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(ResourceMaxDB, GetResourcePath_DBF("ResourceMax"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(GachaDB, GetResourcePath_DBF("Gacha"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(GachaCitizenIDDB, GetResourcePath_DBF("GachaCitizenID"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(IntensifyDB, GetResourcePath_DBF("Intensify"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(PveDB, GetResourcePath_DBF("Pve"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(GodPowerDB, GetResourcePath_DBF("GodPower"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(ResourceBuyDB, GetResourcePath_DBF("ResourceBuy"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(AchievementDB, GetResourcePath_DBF("Achievement"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(QuestDB, GetResourcePath_DBF("Quest"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(EventDB, GetResourcePath_DBF("Event"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(GiftBoxDB, GetResourcePath_DBF("GiftBox"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(SlotBonusBoxDB, GetResourcePath_DBF("SlotBonus"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(VisitorGiftDB, GetResourcePath_DBF("VisitorGift"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(VisitorEmployDB, GetResourcePath_DBF("VisitorEmploy"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(MapLocationLvDB, GetResourcePath_DBF("MapLocationLv"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(BuildLvDB, GetResourcePath_DBF("BuildLv"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(SoundDB, GetResourcePath_DBF("Sound"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(PvpLvDB, GetResourcePath_DBF("PvpLv"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(FunctionSwitchDB, GetResourcePath_DBF("FunctionSwitch"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(TrapDB, GetResourcePath_DBF("Trap"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(TipDB, GetResourcePath_DBF("Tip"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(UserGuideDB, GetResourcePath_DBF("UserGuide"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(UserGuideFSDB, GetResourcePath_DBF("UserGuideFS"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(DialogueDB, GetResourcePath_DBF("Dialogue"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(CitizenDialogueNoDB, GetResourcePath_DBF("CitizenDialogueNo"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(LoadingTip, GetResourcePath_DBF("LoadingTip"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(TextureDB, GetResourcePath_DBF("Texture"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(AdDB, GetResourcePath_DBF("AD"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(NameRuleDB, GetResourcePath_DBF("NameRule"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(MsgRuleDB, GetResourcePath_DBF("MsgRule"), true);
        yield return 0;
        //
        LoadFrom_ResourceFile(CountryDB, GetResourcePath_DBF("Country"), true);
        yield return 0;

        // Measured in real time since the start of the coroutine, so the logged total includes the
        // frames spent waiting between tables, not just parsing time.
        float endTime = Time.realtimeSinceStartup - fStartTime;
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "LoadDBF_FromResource Finish [" + (int)(endTime * 1000.0f) + "ms]");

        // The final yielded value true is the last thing a caller iterating this enumerator sees.
        yield return true;
    }
    #endregion




    #region 從外部網路讀取遊戲資料庫[可以選擇全部下載，與平台啟動時使用。或者在切換場景時，下載新場景中會使用到的資料庫]
    /// <summary>
    /// Coroutine that downloads each data file in turn and parses it into its table. Each request
    /// is awaited before the next one starts. A failed download is logged and skipped, and the
    /// remaining files are still fetched. The Lv argument is not read here.
    /// </summary>
    static public IEnumerator LoadDBF_FromUrl(ENUM_GameDB_Lv Lv)
    {
        // Each "name.dbf" goes through GetUrlPath_DBF, which may add the encoded suffix and the
        // time value before the request is made.
        WWW www = new WWW(GetUrlPath_DBF("Unit.dbf"));
        yield return www;
        // LoadFrom_UrlFile clears the table before checking the response, so a failed download
        // leaves that table empty.
        LoadFrom_UrlFile(UnitDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Citizen.dbf"));
        yield return www;
        LoadFrom_UrlFile(CitizenDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("CitizenEvolution.dbf"));
        yield return www;
        LoadFrom_UrlFile(CitizenEvolutionDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("CitizenName.dbf"));
        yield return www;
        LoadFrom_UrlFile(CitizenNameDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Skill.dbf"));
        yield return www;
        LoadFrom_UrlFile(SkillDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("ItemMall.dbf"));
        yield return www;
        LoadFrom_UrlFile(ItemMallDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("ResourceMax.dbf"));
        yield return www;
        LoadFrom_UrlFile(ResourceMaxDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Gacha.dbf"));
        yield return www;
        LoadFrom_UrlFile(GachaDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("GachaCitizenID.dbf"));
        yield return www;
        LoadFrom_UrlFile(GachaCitizenIDDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Intensify.dbf"));
        yield return www;
        LoadFrom_UrlFile(IntensifyDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Pve.dbf"));
        yield return www;
        LoadFrom_UrlFile(PveDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("GodPower.dbf"));
        yield return www;
        LoadFrom_UrlFile(GodPowerDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("ResourceBuy.dbf"));
        yield return www;
        LoadFrom_UrlFile(ResourceBuyDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Achievement.dbf"));
        yield return www;
        LoadFrom_UrlFile(AchievementDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Quest.dbf"));
        yield return www;
        LoadFrom_UrlFile(QuestDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Event.dbf"));
        yield return www;
        LoadFrom_UrlFile(EventDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("GiftBox.dbf"));
        yield return www;
        LoadFrom_UrlFile(GiftBoxDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("SlotBonus.dbf"));
        yield return www;
        LoadFrom_UrlFile(SlotBonusBoxDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("VisitorGift.dbf"));
        yield return www;
        LoadFrom_UrlFile(VisitorGiftDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("VisitorEmploy.dbf"));
        yield return www;
        LoadFrom_UrlFile(VisitorEmployDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("MapLocationLv.dbf"));
        yield return www;
        LoadFrom_UrlFile(MapLocationLvDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("BuildLv.dbf"));
        yield return www;
        LoadFrom_UrlFile(BuildLvDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Sound.dbf"));
        yield return www;
        LoadFrom_UrlFile(SoundDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("UserGuide.dbf"));
        yield return www;
        LoadFrom_UrlFile(UserGuideDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("UserGuideFS.dbf"));
        yield return www;
        LoadFrom_UrlFile(UserGuideFSDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Tip.dbf"));
        yield return www;
        LoadFrom_UrlFile(TipDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("PvpLv.dbf"));
        yield return www;
        LoadFrom_UrlFile(PvpLvDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("FunctionSwitch.dbf"));
        yield return www;
        LoadFrom_UrlFile(FunctionSwitchDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Trap.dbf"));
        yield return www;
        LoadFrom_UrlFile(TrapDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Dialogue.dbf"));
        yield return www;
        LoadFrom_UrlFile(DialogueDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("CitizenDialogueNo.dbf"));
        yield return www;
        LoadFrom_UrlFile(CitizenDialogueNoDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("LoadingTip.dbf"));
        yield return www;
        LoadFrom_UrlFile(LoadingTip, www, true);
        //
        www = new WWW(GetUrlPath_DBF("Texture.dbf"));
        yield return www;
        LoadFrom_UrlFile(TextureDB, www, true);
        //
        www = new WWW(GetUrlPath_DBF("AD.dbf"));
        yield return www;
        LoadFrom_UrlFile(AdDB, www, true);
    }
    #endregion



    #region 讀/解析/Covert 語系檔案
    /// <summary>
    /// Picks the language text asset for the current language, rebuilds LanguageDB from it, and
    /// then destroys the asset. An unrecognized language logs a warning and falls back to the
    /// "Client_TC" asset.
    /// </summary>
    static public void LoadLanguage()
    {
        string FilePath;
        switch (C_ResourceControl.NowLanguageType)
        {
            case ENUM_LanguageType.ENUM_LanguageType_ZHTW:    FilePath = "Client_TC";    break;
            // Simplified Chinese shares the traditional file; LoadLanguageFile converts each
            // string with TCtoSC when it is stored.
            case ENUM_LanguageType.ENUM_LanguageType_ZHCN:    FilePath = "Client_TC";    break;
            case ENUM_LanguageType.ENUM_LanguageType_EN:      FilePath = "Client_EN";    break;
            default:
                FilePath = "Client_TC";
                UnityEngine.Debug.LogWarning("沒有針對[" + C_ResourceControl.NowLanguageType + "]設定要載入的語言檔");
                break;
        }

        string Msg = "Load Language From [" + FilePath + "] Loading ";
        ZalleNo.Log(MsgLv.ENUM_DBF, Msg);

        if (LanguageDB == null)
            LanguageDB = new Dictionary<int, string>();

        // Clearing happens before the asset is fetched, so a missing or empty asset leaves
        // LanguageDB empty and StrID returns "" for every ID.
        LanguageDB.Clear();

        TextAsset pAsset = LanguageTextGenerator.GetText(FilePath);
        if (pAsset == null || pAsset.text.Length == 0)
        {
            UnityEngine.Debug.LogError("無法載入[" + FilePath + "]");
            return;
        }

        // Destroying the asset only after parsing is safe because the strings were copied into
        // LanguageDB first.
        LoadLanguageFile(Msg, pAsset.text);

        UnityEngine.Object.Destroy(pAsset);
    }

    /// <summary>
    /// Coroutine variant that fetches the language XML either from m_LanguagePath in Developer mode
    /// or from the web path table in RunTime mode. RunTime always requests "Client_TC.xml",
    /// whatever the current language.
    /// </summary>
    static public IEnumerator LoadLanguage_FromUrl()
    {
        string Path = "";
        switch (C_ResourceControl.NowResourceType)
        {
            //
            case ENUM_ResourceType.Developer:               //開發人員版[從上層資料夾中某個資料夾讀取]
                Path = m_LanguagePath;
                break;
            //
            case ENUM_ResourceType.RunTime:                //發行版[從網路上讀取]
                Path = m_WebLanguagePath.GetPath("Client_TC.xml");
                // On a failed lookup the null or empty path is logged and still used for the
                // request below.
                if (Path == null || Path.Length == 0)
                {
                    UnityEngine.Debug.LogWarning("無法在DBF網路資源檔中找到[Client_TC.xml]的對映目錄");
                }
                else
                {
                    string Time = m_WebLanguagePath.GetTime("Client_TC.xml");
                    Path = C_ResourceControl.TransferURL_ForVerion(Path, Time);
                }
				break;
        }

        string Msg = "Load Language From [" + Path + "] Loading ";
        UnityEngine.Debug.Log(Msg);

        // Cleared before the download starts, so if the request fails the dictionary remains empty
        // rather than keeping the previous strings.
        LanguageDB.Clear();

        WWW www = new WWW(Path);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null)
            {
                // The byte size is added to the shared download counter only when the response had
                // no error.
                C_ResourceControl.DownLoadSize += www.size;
                LoadLanguageFile(Msg, www.text);
            }
            else
                UnityEngine.Debug.LogError(Msg + "Error:" + www.error);
        }
        else
            UnityEngine.Debug.LogError(Msg + " 無法載入");
    }

    /// <summary>
    /// Parses the XML text and adds one entry per direct child of the root element whose name
    /// contains "ID_" and whose inner text is non-empty. Entries are appended to LanguageDB without
    /// clearing it, so callers clear it first. Malformed XML throws from LoadXml, and that
    /// exception is not caught here.
    /// </summary>
    public static void LoadLanguageFile(string PreMsg, string LanguageData)
    {
        if (LanguageData == null || LanguageData.Length == 0)
        {
            UnityEngine.Debug.LogError(PreMsg + "Error: Language Node Not Exist");
            return;
        }

        float startTime = Time.realtimeSinceStartup;

        XmlDocument xmldoc = new XmlDocument();
        // A null XmlResolver stops XmlDocument from resolving external entities or DTDs referenced
        // by the document.
        xmldoc.XmlResolver = null;
        xmldoc.LoadXml(LanguageData);
        foreach (XmlNode M in xmldoc.DocumentElement.ChildNodes)
        {
            string key = M.Name;
            string text = M.InnerText;
            if (key != null && key.Length != 0 && text != null && text.Length != 0 && key.IndexOf("ID_") != -1)
            {
                // The number is read from the fourth character onward, so an element named
                // "ID_1024" yields "1024" and then the key 1024.
                string IDStr = key.Substring("ID_".Length);
                if (IDStr != null && IDStr.Length != 0)
                {
                    int ID = 0;
                    if (!int.TryParse(IDStr, out ID))
                        UnityEngine.Debug.LogWarning(string.Format("語言檔有不正確使用ID: {0}", key));
                    else
                    {
                        // When an ID repeats, the first occurrence is kept and every later one
                        // only produces a warning.
                        if (LanguageDB.ContainsKey(ID))
                            UnityEngine.Debug.LogWarning(string.Format("語言檔有重複使用的ID: {0}", key));
                        else
                        {
                            // The conversion to simplified characters happens at load time, so
                            // StrID returns already-converted text without any per-call cost.
                            if (C_ResourceControl.NowLanguageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
                                LanguageDB.Add(ID, ChineseConvertor.TCtoSC(text));
                            else
                                LanguageDB.Add(ID, text);
                        }
                    }
                }
            }
        }

        float endTime = Time.realtimeSinceStartup - startTime;

        // The size printed is the total entry count in LanguageDB after parsing.
        ZalleNo.Log(MsgLv.ENUM_LoadTime, PreMsg + "OK [" + (int)(endTime * 1000.0f) + "ms] size[" + LanguageDB.Count + "]");
    }
    #endregion



    #region T_Language 語系平台對外用 : 直接使用ID 查詢字串
    /// <summary>
    /// Returns the text for an ID, or the empty string when the ID is absent, including when no
    /// language file loaded.
    /// </summary>
    static public string StrID(int id)
    {
        if (LanguageDB.ContainsKey(id))
        {
            return LanguageDB[id];
        }
        else
        {
            return "";
        }
    }
    #endregion



    #region 轉換語系
    /// <summary>
    /// Returns the string to show for the current language. Traditional Chinese returns OrgString
    /// as it is, and simplified Chinese returns its converted form. English picks an entry from
    /// OtherString. Whenever no usable entry exists, the method logs a warning where applicable and
    /// falls back to OrgString.
    /// </summary>
    static public string TransStringByLanguageType(string OrgString, params System.Object[] OtherString)
    {
        // Null or empty input is returned unchanged, without any conversion or lookup.
        if (OrgString == null || OrgString.Length == 0)
            return OrgString;
        switch (C_ResourceControl.NowLanguageType)
        {
            case ENUM_LanguageType.ENUM_LanguageType_ZHTW:
                break;
            //
            case ENUM_LanguageType.ENUM_LanguageType_ZHCN:
                return ChineseConvertor.TCtoSC(OrgString);
            //
            case ENUM_LanguageType.ENUM_LanguageType_EN:
                // The language enum's integer value, reduced by 2 when it is at least 2, selects
                // the argument. For example, a value of 3 reads OtherString[1].
                int Index = (int)C_ResourceControl.NowLanguageType;
                if (Index >= 2)
                    Index -= 2;
                // The entry is used only if OtherString has at least Index + 1 elements; fewer
                // arguments fall through to OrgString without a warning.
                if (OtherString != null && OtherString.Length >= Index + 1)
                {
                    if (OtherString[Index] == null)
                    {
                        UnityEngine.Debug.LogWarning("字串[" + OrgString + "]提供語系[" + C_ResourceControl.NowLanguageType + "]對應的子串是空的");
                        break;
                    }
                    //以String型態回傳結果 (不是Int)
                    string SubString = OtherString[Index] as string;
                    if (SubString.Length == 0)
                    {
                        UnityEngine.Debug.LogWarning("字串[" + OrgString + "]提供語系[" + C_ResourceControl.NowLanguageType + "]對應的子串是空的");
                        break;
                    }
                    return SubString;
                }
                break;
            //
            default:
                UnityEngine.Debug.LogWarning("未針對[" + C_ResourceControl.NowLanguageType + "]類型設計要轉換的方式");
                break;
        }
        // Reached for traditional Chinese, unknown languages, and English with a missing or empty
        // entry.
        return OrgString;
    }
    #endregion

    #region 產生用 Developer 時的路徑
    /// <summary>
    /// Turns a path without a drive colon that does not start with a UNC prefix into one relative
    /// to the folder above Application.dataPath. For example, "DBF" with NeedEnd becomes dataPath +
    /// @"\..\DBF\". Absolute and network paths are returned unchanged, and no trailing separator is
    /// added to them.
    /// </summary>
    static private string MakePath(string Source, bool NeedEnd)
    {
        int index = Source.IndexOf(":");
        bool UseNetwork = Source.StartsWith(@"\\");
        string Path = Source;
        if (index == -1 && !UseNetwork)
        {
            Path = Application.dataPath + @"\..\" + Source;
            if (NeedEnd)
                Path += @"\";
        }
        return Path;
    }
    #endregion

    #region 針對DBF的之一些方法
    /// <summary>
    /// Parses one finished download into a table and returns true only on success. When DBF_Encode
    /// is set, the raw bytes are run through C_FileCodec.DecodeBytes first; otherwise the response
    /// text is used directly.
    /// </summary>
    static private bool LoadFrom_UrlFile<T>(T_GameDB<T> GameDB, WWW www, bool ClearData)
    {
        // Clearing comes before any checks, so every failure path below leaves the table empty
        // when ClearData is true.
        if (ClearData)
            GameDB.Clear();

        string ClassName = typeof(T).Name;
        string Msg = "Load DBF[" + ClassName + "] From [" + www.url + "] ";
        UnityEngine.Debug.Log(Msg + " Loading");
        if (www.isDone)
        {
            if (www.error == null)
            {
                //
                List<string> Content = null;
                if (C_ResourceControl.DBF_Encode)
                {
                    string TrueData = C_FileCodec.DecodeBytes(www.bytes);
                    Content = CovertDataToStringList(TrueData);
                }
                else
                {
                    Content = CovertDataToStringList(www.text);
                }
                // After this line the response size is added to the shared download counter, but
                // only on this success path.
                GameDB.AddDataFromString(Content);
                //
                UnityEngine.Debug.Log(Msg + "OK");
                //
                C_ResourceControl.DownLoadSize += www.size;
            }
            else
            {
                UnityEngine.Debug.LogError(Msg + "Error:" + www.error);
                return false;
            }
            //
            return true;
        }
        else
        {
            UnityEngine.Debug.LogError(Msg + " 無法載入");
            return false;
        }
    }
    #endregion

    #region 針對Developer Client的方法    
    /// <summary>
    /// Loads one text asset into a table, records the MD5 of its text, and logs timings and the
    /// number of rows added. It returns false, with the table already cleared when clearData is
    /// true, if the asset is missing or empty.
    /// </summary>
    static private bool LoadFrom_ResourceFile<T>(T_GameDB<T> GameDB, String FileName, bool clearData)
    {
        if (clearData)
            GameDB.Clear();
        //
        string ClassName = typeof(T).Name;
        string Msg = "Load DBF[" + ClassName + "] From [" + FileName + "] ";
        float fStartTime = Time.realtimeSinceStartup;
        // The row count before parsing is kept so that the log reports only the rows this file
        // added.
        int OrgCount = GameDB.GetDataSize();
        //
        TextAsset ped = DBFGenerator.GetTextAsset(FileName);
        if (ped == null || ped.text.Length == 0)
        {
            Debug.LogError("無法遊戲資料庫[" + FileName + "]的TextAsset");
            return false;
        }
        float fLoadTime = Time.realtimeSinceStartup - fStartTime;
        //
        List<String> Content = CovertDataToStringList(ped.text);
        GameDB.AddDataFromString(Content);
        // Measured from the same start time as the load, so the logged "Covert" figure includes
        // the load time as well.
        float fCovertTime = Time.realtimeSinceStartup - fStartTime;
        //
        float fMD5StartTime = Time.realtimeSinceStartup;
        String Result = "";
        // The hash is computed over the text encoded with the platform default encoding, not over
        // the asset's raw bytes. The 16 hash bytes become a 32-character lowercase hex string.
        byte[] Src = System.Text.Encoding.Default.GetBytes(ped.text);
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        var Nums = md5.ComputeHash(Src);
        foreach (Byte b in Nums)
        {
            Result += b.ToString("x2");
        }
        //
        //[Developer/Update/BuildOutput/DBF/DBF/Citizen.dbf]
        int startIndex = FileName.IndexOf("/") + 1;
        // Everything after the first '/' is kept. For "DBF/Citizen.dbf" that is "Citizen.dbf", and
        // a name without a slash is kept whole because IndexOf returns -1 and the start index
        // becomes 0.
        string FileNameWithoutPath = FileName.Substring(startIndex);
        // Dictionary.Add throws if this name is already present, which is why LoadDBF clears
        // MD5Info before each pass.
        MD5Info.Add(FileNameWithoutPath, Result);
        float fMD5Time = Time.realtimeSinceStartup - fMD5StartTime;
        //
        ZalleNo.Log(MsgLv.ENUM_DBF, Msg + "OK [Load: " + (int)(fLoadTime * 1000.0f) + "ms + Covert: " + (int)(fCovertTime * 1000.0f) + "ms + MD5: " + (int)(fMD5Time * 1000.0f) + "ms] size[" + (GameDB.GetDataSize() - OrgCount) + "]");
        return true;
    }
    #endregion

    #region 將字串反序列化為物件的方法
    /// <summary>
    /// Deserializes every non-empty line of txt into a T and collects only the lines that parsed.
    /// Failures are logged by CovertDataToObject and dropped, so the result can be shorter than the
    /// line count.
    /// </summary>
    static public List<object> CovertData<T>(string FileName, string txt)
    {
        List<object> Result = new List<object>();

        String DeterminantStr = "\r\n";
        // Splitting on the characters '\r' and '\n' separately turns each CRLF into an empty
        // piece, which the check below skips.
        foreach (string str in txt.Split(DeterminantStr.ToCharArray()))
        {
            if (str != "")
            {
                object temp = CovertDataToObject<T>(FileName, str);
                if (temp != null)
                    Result.Add(temp);
            }
        }

        return Result;
    }

    /// <summary>
    /// Maps one JSON line onto a new T with LitJson and returns it as object, or returns null after
    /// logging when deserialization throws.
    /// </summary>
    static public object CovertDataToObject<T>(string FileName, string str)
    {
        //0. 直接先用LitJson反序列化這個工具
        try
        {
            T foodJSON = JsonMapper.ToObject<T>(str);
            // Types implementing I_BaseDBF get a second pass over the same JSON line through
            // ParseJson, applied to the instance just created.
            if (foodJSON is I_BaseDBF)
            {
                I_BaseDBF BaseDBF = foodJSON as I_BaseDBF;
                BaseDBF.ParseJson(str, BaseDBF);
            }
            return foodJSON;
        }
        //1.失敗發出錯誤訊息
        catch (Exception e)
        {
            // Any exception from either parsing step is logged together with the file name and the
            // offending line, and null is returned instead of rethrowing.
            Debug.LogError(e);
            Debug.LogError("[" + FileName + "]資料反序列化錯誤:" + str);
        }
        return null;
    }

    /// <summary>
    /// Splits text into lines on both '\r' and '\n' and drops empty pieces. For example, "a\r\nb\n"
    /// gives "a", "b". This also means blank lines in the file never reach AddDataFromString.
    /// </summary>
    static public List<string> CovertDataToStringList(string txt)
    {
        List<string> Result = new List<string>();

        String DeterminantStr = "\r\n";
        foreach (string str in txt.Split(DeterminantStr.ToCharArray()))
        {
            if (!string.IsNullOrEmpty(str))
            {
                Result.Add(str);
            }
        }

        return Result;
    }
    #endregion
}
