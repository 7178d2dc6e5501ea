/*
 * Defines record types for game data tables and a class of game-wide constants. Each record
 * implements I_BaseDBF: GetGUID returns its GUID field, and ParseJson, given the raw JSON row and
 * a record, post-processes the object it is called on. Depending on the type, ParseJson replaces
 * Chinese text fields with what GameDataDB.TransStringByLanguageType returns, reads numbered keys
 * from the JSON into lists, turns "[L]" markers into newlines, or does nothing. The name and
 * message filter types add static helpers that walk GameDataDB.NameRuleDB or MsgRuleDB in order
 * and mask matched words with full-width asterisks. GameDefine's constants set the key counts that
 * the visitor and trap records read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Robot;

/// <summary>
/// Row of the visitor employment table; only RandMin and RandMax are filled by ParseJson here, and
/// all other fields keep the values they hold when it runs.
/// </summary>
public class S_VisitorEmploy_Tmp : I_BaseDBF {

    public int GUID;                            //流水號
    public int CastleLv;                        //城堡等級需求
    public int CitizenTmpID;                    //市民模板編號
    public int Rate;                            //擲骰機率
    /// <summary>
    /// RandMin and RandMax start empty and ParseJson appends to them, so entry i of each list comes
    /// from the JSON key with suffix i.
    /// </summary>
    public List<int> RandMin = new List<int>(); //出現最少 0天
    public List<int> RandMax = new List<int>(); //出現最多 0天
	public int BasePrice;                        //底價
    public int originalPrice = 0;               //原價
    public int saleDiscount = 0;                //折扣
    public int DialogueID = 0;                  //對話
    public S_VisitorEmploy_Tmp() {

    }

    public int GetGUID()
    {
        return GUID;
    }

    /// <summary>
    /// Returns at once, reading nothing, when Record is not an S_VisitorEmploy_Tmp (a null Record
    /// fails the `is` test too); the lists filled are this object's, not Record's.
    /// </summary>
    public void ParseJson( string JsonString, I_BaseDBF Record) {

        if (!(Record is S_VisitorEmploy_Tmp)) {
            return;
        }

        // The whole row string is wrapped once and both loops below read keys from this same
        // JsonData2.
        JsonData2 jJsonData = new JsonData2(JsonString);
        // Keys are zero-based: with TMP_VISITOREMPLOY_RANDCOUNT at 6 this reads RandMin_0 to
        // RandMin_5, and the next loop reads RandMax_0 to RandMax_5, giving six entries per list.
        for (int i = 0; i < GameDefine.TMP_VISITOREMPLOY_RANDCOUNT; ++i) {
            int value = ParseTools.ParseInt(jJsonData, string.Format("RandMin_{0}",i));
            RandMin.Add(value);
        }
        for (int i = 0; i < GameDefine.TMP_VISITOREMPLOY_RANDCOUNT; ++i) {
            int value = ParseTools.ParseInt(jJsonData, string.Format("RandMax_{0}", i));
            RandMax.Add(value);
        }
    }
}//EOF ...

/// <summary>
/// Row holding per-cell rate values in Y; the field comment gives 1 as 100%.
/// </summary>
public class S_MapLocationLv_Tmp : I_BaseDBF {
    public int GUID;        //流水號
    public List<int> Y = new List<int>();   //地區產出速度倍率(1=100%)

    public S_MapLocationLv_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    /// <summary>
    /// Unlike the visitor and trap records, this ParseJson does not check the type of Record before
    /// reading.
    /// </summary>
    public void ParseJson(string JsonString, I_BaseDBF Record) {

        JsonData2 jJsonData = new JsonData2(JsonString);

        // The count is the literal 64, so Y gets the values of keys y0 through y63 in that order,
        // and Y[i] is the value of key "y" followed by i.
        for (int i = 0; i < 64; ++i) {
            int y = ParseTools.ParseInt(jJsonData, string.Format("y{0}", i));
            Y.Add(y);

        }
    }
}//EOF ...

/// <summary>
/// Level table row; its ParseJson does nothing, so GUID and MaxLvExp keep whatever values they
/// already hold.
/// </summary>
public class S_BuildLv_Tmp : I_BaseDBF {
    public int GUID;        //流水號
    public int MaxLvExp;    //累積升級經驗

    public S_BuildLv_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {

    }
}//EOF ...

/// <summary>
/// PVP level row whose only post-processing is localizing its name.
/// </summary>
public class S_PvpLv_Tmp : I_BaseDBF {
    public int GUID;        //流水號
    public string Name_EN;        //名稱
    public string Name_CH;        //名稱
    public int Score;       //積分
    public int ScoreDiff;   //積分差異

    public S_PvpLv_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {
        // Name_CH is overwritten with the result for the Chinese and English pair, so code reading
        // Name_CH afterwards sees that result; Name_EN is left as it was.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
    }
}//EOF ...

/// <summary>
/// Switch row with two integer values; ParseJson does nothing for it.
/// </summary>
public class S_FunctionSwitch_Tmp : I_BaseDBF {
    public int GUID;    //流水號

    public int Value1;  //開關價值1
    public int Value2;  //開關價值2

    public S_FunctionSwitch_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {
        
    }
}//EOF ...

/// <summary>
/// Being first, Relation_Enemy has the value 0 and is what an unset field of this enum type holds.
/// </summary>
public enum ENUM_RelationType {
    Relation_Enemy,     // Enemy
    Relation_Friend,    // Friend
}



/// <summary>
/// Trap definition row; ParseJson localizes the name and note and builds the per-level EnableLv and
/// Cost lists from the JSON.
/// </summary>
public class S_Trap_Tmp : I_BaseDBF {

    public int GUID;        //GUID
    public string Name_EN;
    public string Name_CH;        //陷阱名稱
    public string Note_EN;
    public string Note_CH;        //陷阱說明
    public int Order;       //顯示的順序
    public int Level;       //可存取的等級
    public int MaxLevel;    //最大等級

    // 模型名稱
    public string UnitResID;

    public ENUM_TrapType TrapType;  // 陷阱類型
                    
    public ENUM_TrapTriggerType TriggerType;    // 陷阱觸發類型
    public ENUM_TrapTriggerableUnit TriggerableUnit;    // 陷阱可被觸發的目標類型
    public ENUM_TrapEffectType EffectType;  // 陷阱效果

    public int TriggerInterval; //陷阱觸發間隔
    public ENUM_AttackType AttackType;  // 攻擊類型

    public int SkillID; //技能ID

    public int Attack;
    public int PhysicalAtk_Per;
    public int MagicAtk_Per;
    public int AirAtk_Per;
    public int GroundAtk_Per;

    public int TipGUID;     //< 陷阱TipGUID

    /// <summary>
    /// Both lists start empty and ParseJson appends one entry per level, TMP_TRAP_HEAP_MAX entries
    /// each, so a level index i reads EnableLv[i] and Cost[i].
    /// </summary>
    public List<int> EnableLv = new List<int>();   // 各等級可啟用的是否，-1代表這個等級不能部署這個陷阱
    public List<int> Cost = new List<int>();       // 部署這個陷阱所需消耗成本  

    public S_Trap_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    /// <summary>
    /// Returns without changes when Record is not an S_Trap_Tmp, so then neither the text fields
    /// nor the lists are touched.
    /// </summary>
    public void ParseJson( string JsonString, I_BaseDBF Record) {
        if (!(Record is S_Trap_Tmp)) {
            return;
        }


        // Name_CH and Note_CH are replaced with TransStringByLanguageType's result for each
        // Chinese and English pair; the English fields stay as they were.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);
        JsonData2 jJsonData = new JsonData2(JsonString);
        // Keys here are one-based, unlike the visitor record's zero-based RandMin_0: index 0 reads
        // EnableLv_1 and Cost_1.
        for (int i = 0; i < GameDefine.TMP_TRAP_HEAP_MAX; ++i) {
            string EnableLvAttr = string.Format("EnableLv_{0}", (i + 1));
            string CostAttr = string.Format("Cost_{0}", (i + 1));

            // From the sixth entry on, every index reads the shared _N keys: with
            // TMP_TRAP_HEAP_MAX at 30, indexes 0 to 4 read EnableLv_1 to EnableLv_5, and indexes 5
            // to 29 all get the same EnableLv_N and Cost_N values. The threshold is the literal 5,
            // not a constant.
            if (i >= 5) {
                EnableLvAttr = "EnableLv_N";
                CostAttr = "Cost_N";
            }

            // The same value variable is reused for the cost read below; each read is appended
            // before the next overwrites it.
            int value = ParseTools.ParseInt(jJsonData, EnableLvAttr);
            EnableLv.Add(value);

            value = ParseTools.ParseInt(jJsonData, CostAttr);
            Cost.Add(value);
        }
    }
}//EOF ...

/// <summary>
/// Tip text row; ParseJson replaces TipText with the localized result of TipText and TipText_EN.
/// </summary>
public class S_Tip_Tmp : I_BaseDBF {

    public int GUID;        //流水號
    public string TipText;    //提示內容
    public string TipText_EN;    //提示內容

    public S_Tip_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson( string JsonString, I_BaseDBF Record) {

        TipText = GameDataDB.TransStringByLanguageType(TipText, TipText_EN);
    }
}//EOF ...

/// <summary>
/// Sound entry keyed by GUID; ParseJson does nothing, so all fields keep the values they hold when
/// it runs.
/// </summary>
public class S_Sound_Tmp : I_BaseDBF {

    public int GUID;        //音效代碼
    public int DelayTime;   //延遲播放
    public int Loop;        //迴圈模式
    public string SoundName;  //音效檔名

    public S_Sound_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {

    }
}//EOF ...

/// <summary>
/// User guide step row; NextID holds the GUID of the step that follows, so steps can be chained by
/// GUID.
/// </summary>
public class S_UserGuide_Tmp : I_BaseDBF {

    public int GUID;        //流水號
    public string Name;           //名稱

    public string BaseUIName;       // UI父物件
    public string UIElementName;    // UI父物件
    public string GUIName;          // GUI物件

    public string Desc1; // 內容
    public string Desc1_EN; // 內容
    public string Desc2; // 內容
    public string Desc3; // 內容
    public string Desc4; // 內容
    public string Desc5; // 內容
    public string Desc6; // 內容
    public string Desc7; // 內容
    public string Desc8; // 內容
    public string Desc9; // 內容
    public string Desc10; // 內容


    public int NextID; // 下一個名稱的GUID值

    public int UseBG; // 是否使用對話匡的背景框 0:啟用 1:取消

    public string EndAction;
    public int LinkDelayTime;

    public int DialogueID;

	public int UserGuideFlag;

    public S_UserGuide_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {

        // Only Desc1 has an English counterpart; Desc2 to Desc10 are used as they stand.
        Desc1 = GameDataDB.TransStringByLanguageType(Desc1, Desc1_EN);

        // Localization runs first so that "[L]" markers in whichever text
        // TransStringByLanguageType returns for Desc1 are also turned into newlines.
        TransString(ref Desc1);
        TransString(ref Desc2);
        TransString(ref Desc3);
        TransString(ref Desc4);
        TransString(ref Desc5);
        TransString(ref Desc6);
        TransString(ref Desc7);
        TransString(ref Desc8);
        TransString(ref Desc9);
        TransString(ref Desc10);
    }

    /// <summary>
    /// 讓字串支援替換為換行，以防止excel內字串順插還是試算表分行
    /// </summary>
    private void TransString(ref string TargetStr) {

        // Null or empty strings are returned unchanged; otherwise every "[L]" becomes a newline,
        // so "A[L]B[L]C" becomes "A", "B" and "C" on three lines. The ref parameter lets one
        // helper update each of the ten Desc fields in place.
        if (TargetStr == null || TargetStr.Length == 0) {
            return;
        }

        if (TargetStr != null) {
            TargetStr = TargetStr.Replace("[L]", "\n");
        }
    }

}//EOF ...

/// <summary>
/// Row of the user guide unlock table; ParseJson does nothing, so its fields keep their existing
/// values.
/// </summary>
public class S_UserGuideFS_Tmp : I_BaseDBF {

    public int GUID;        //流水號
    public string Name;           //名稱
    public string FuncName;       //功能名稱
    public int CondType;          //條件類型
    public int Cond; // 解鎖條件
    public int UnitCheck;       //是否要檢查UnitID
    public string PVEMap;       //PVE地圖名稱
    public int UserGuideID;
    public int RelativeGUID;

    public S_UserGuideFS_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {
    }
}//EOF ...

/// <summary>
/// One dialogue line: portrait, fade settings, wait time, the next line's code, speech text and an
/// optional effect whose text parameter ParseJson converts into fEffectParam_Time or
/// fEffectParam_Color.
/// </summary>
public class S_Dialogue_Tmp : I_BaseDBF {

    public int GUID;        //流水號
    public string Name;     // 劇情代號    
    public string Note;     //備註

    public int Position; // 大頭貼頭像的位置
    public string ShowName;
    public string ShowName_EN;

    public string HeadImage;    // 大頭貼資源名稱

    public ENUM_FadeInType emHeadImageFadeInType;
    public float FadeInParam;

    public ENUM_FadeInType emHeadImageFadeOutType;
    public float FadeOutParam;
        
    public string BGImage;  // 左右任何一邊的背景資源名稱

    public float WaitTime;  // 這段劇情要等待的時間

	public int NextID;	// 下個劇情代號

    public string SpeechContent;    
    public string SpeechContent_EN;

    public string SoundEffect;

    public ENUM_DialogueEffect emEffectType;
    public string EffectParam;

    /// <summary>
    /// Set only for the two shake effect types; otherwise it keeps its default of 0.
    /// </summary>
    public float fEffectParam_Time; //EffectParam是填入秒時用時(震動時間)
    /// <summary>
    /// Set only for the two color effect types; other effect types leave it as default(Color).
    /// </summary>
    public Color fEffectParam_Color; //EffectParam是填入顏色時會用 (目前只會有Yellow)

    public int UserGuideID;
    public int Flip; // 翻轉

    public S_Dialogue_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {
        // ShowName and SpeechContent are each replaced with the localized result of their Chinese
        // and English pair before any further processing.
        ShowName = GameDataDB.TransStringByLanguageType(ShowName, ShowName_EN);
        SpeechContent = GameDataDB.TransStringByLanguageType(SpeechContent, SpeechContent_EN);

        // The null check keeps Replace from being called on a missing speech; every "[L]" in a
        // present speech becomes a newline, as in S_UserGuide_Tmp.TransString.
        if (SpeechContent != null) {
            SpeechContent = SpeechContent.Replace("[L]", "\n");
        }

        // Only four effect types convert EffectParam; any other type leaves both converted fields
        // untouched.
        switch (emEffectType) {
            case ENUM_DialogueEffect.ImageIcon_Shark:
            case ENUM_DialogueEffect.Screen_Shark:
                float Value;
                // float.TryParse sets Value to 0 when the text cannot be parsed, so a parameter of
                // "0.5" gives a 0.5 shake time and an unreadable one gives 0.
                float.TryParse(EffectParam, out Value);
                fEffectParam_Time = Value;
                break;
            case ENUM_DialogueEffect.ImageIcon_Color:
            case ENUM_DialogueEffect.Screen_Color:
                // Matching is case-insensitive through ToLower: "Red" and "RED" both give
                // Color.red. White is set first as the fallback, so any name not listed below,
                // such as "orange", yields white. Both spellings "gray" and "grey" are accepted.
                string ColorString = EffectParam.ToLower();
                fEffectParam_Color = Color.white;
                if (ColorString == "black") {
                    fEffectParam_Color = Color.black;
                }
                if (ColorString == "blue") {
                    fEffectParam_Color = Color.blue;
                }
                if (ColorString == "cyan") {
                    fEffectParam_Color = Color.cyan;
                }
                if (ColorString == "gray") {
                    fEffectParam_Color = Color.gray;
                }
                if (ColorString == "green") {
                    fEffectParam_Color = Color.green;
                }
                if (ColorString == "grey") {
                    fEffectParam_Color = Color.grey;
                }
                if (ColorString == "red") {
                    fEffectParam_Color = Color.red;
                }
                if (ColorString == "yellow") {
                    fEffectParam_Color = Color.yellow;
                }
                break;
        }
    }
}//EOF ...

/// <summary>
/// Row linking a GUID to a DialogueID; ParseJson does nothing.
/// </summary>
public class S_CitizenDialogueNo_Tmp : I_BaseDBF {
    
    public int GUID;          //建築編號
    public int DialogueID;          //建築編號

    public S_CitizenDialogueNo_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {

    }
}//EOF ...

/// <summary>
/// Loading tip row; the EnableLv and DisableLv fields bound the levels at which it can show, and
/// TmpID points into another table, such as the trap table.
/// </summary>
public class S_LoadingTip_Tmp : I_BaseDBF {

    public int GUID;        //流水號
    public int EnableLv;        //流水號
    public int DisableLv;        //流水號
    public string Text_EN;        //提示內容
    public string Text_CH;        //提示內容
    public int TmpID;       // 例如 Trap 在DBF上的ID (主要給陷阱介紹使用=GUID)

    public S_LoadingTip_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {

        // Text_CH is replaced with the localized result of Text_CH and Text_EN; Text_EN is
        // unchanged.
        Text_CH = GameDataDB.TransStringByLanguageType(Text_CH, Text_EN);
    }
}//EOF ...

/// <summary>
/// Texture name looked up by GUID; ParseJson does nothing.
/// </summary>
public class S_Texture_Tmp : I_BaseDBF {

    public int GUID;        //流水號
    public string TextureName;        //流水號

    public S_Texture_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {

    }
}//EOF ...

/// <summary>
/// Advertisement row with per-region image names, a start and end time as text, and a button type
/// that selects what the button opens.
/// </summary>
public class S_AD_Tmp : I_BaseDBF {

    public int GUID;                    //流水號
    public string TextureID_TW;             //台灣圖片名稱
    public string TextureID_CN;             //中國圖片名稱
    public string TextureID_EN;             //英文圖片名稱
    public string BeginTime;                  //開始時間
    public string EndTime;                    //結束時間
    public int DontBother;                    //不要打擾( 0=不勾 1=勾)
    public int ButtonType;                    //跳轉類型( 0=道具商城  1=連結  2=開啟郵件)
    public int ItemmallID;                    //道具商城上架ITEM的ID
    public string Link;                           //連結
    public string OpenMailTitle_CH;                //郵件題目
    public string OpenMailTitle_EN;                //郵件題目

    public S_AD_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {

    }

    /// <summary>
    /// The text is parsed by Convert.ToDateTime on each call, then shifted back by the server time
    /// zone offset in hours; with m_ServerTimeZone at 8, a stored 12:00 comes out as 04:00.
    /// </summary>
    public DateTime GetBeginTime()
    {
        return Convert.ToDateTime(BeginTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }
    /// <summary>
    /// Same conversion as GetBeginTime, applied to EndTime; both use the same offset, so the length
    /// of the window is unchanged.
    /// </summary>
    public DateTime GetEndTime()
    {
        return Convert.ToDateTime(EndTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }
    /// <summary>
    /// Computed on each call and not stored, unlike the ParseJson methods that overwrite their
    /// Chinese fields.
    /// </summary>
    public string GetOpenMailTitleText()
    {
        return GameDataDB.TransStringByLanguageType(OpenMailTitle_CH, OpenMailTitle_EN);
    }
}//EOF ...

/// <summary>
/// One word of the name filter list; ReplaceStr masks every listed word found in a name.
/// </summary>
public class S_NameRule_Tmp : I_BaseDBF {

    public int GUID; //名稱判別流水號
    public string Name; //名稱

    public S_NameRule_Tmp() {
    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {
    }

    public override string ToString() {
        // Produces "GUID:" and the GUID, then a newline and " Name:" and the name; for GUID 3 and
        // Name "abc" the result is "GUID:3", a newline, then " Name:abc".
        var sb = new System.Text.StringBuilder("GUID:" + GUID);
        sb.Append("\n Name:" + Name);


        return  sb.ToString();
    }

    /// <summary>
    /// 把出現在filter內的字替換成＊
    /// </summary>
    public static bool ReplaceStr(ref string nameStr) {
        // Returns true when at least one listed word was found. nameStr is changed in place: each
        // character covered by a match becomes a full-width asterisk, and all other characters
        // keep their original case.
        bool ret = false;
        // ResetByOrder moves the table's read position back to the start, and each GetDataByOrder
        // below returns the next entry, so the reset must come first and the loop runs once per
        // entry.
        GameDataDB.NameRuleDB.ResetByOrder();
        int totalData = GameDataDB.NameRuleDB.GetDataSize();
        // Matching works on a lowercase copy so filter words match in any case; the original
        // string is only edited by position at the end.
        string targetStr = nameStr.ToLower();
        for (int i = 0; i < totalData; ++i) {
            string filterName = "";
            var dbDefData = GameDataDB.NameRuleDB.GetDataByOrder();
            // A null entry is skipped and the loop still moves on to the next index.
            if(dbDefData != null) {
                filterName = dbDefData.Name;
                filterName = filterName.ToLower();
                // The length test skips filter words longer than the name. Replace swaps every
                // occurrence at once with the same number of asterisks, so positions still line up
                // with nameStr; "BadWord" with filter "bad" becomes "＊＊＊word".
                if ((targetStr.Length >= filterName.Length) && (targetStr.Contains(filterName))) {
                    string replaceStr = "";
                    for (int j = 0; j < filterName.Length; ++j) {
                        replaceStr += "＊";
                    }
                    // Later filter words are checked against the text already masked by earlier
                    // ones, so a word overlapping an earlier mask may no longer match.
                    targetStr = targetStr.Replace(filterName, replaceStr);
                    ret = true;
                }
            }            
        }
        // Every asterisk position in the masked copy is written into nameStr by removing one
        // character and inserting an asterisk, so "BadWord" ends as "＊＊＊Word" and its length stays
        // the same.
        for (int i = 0; i < targetStr.Length; ++i) {
            if (targetStr[i] == '＊') {
                nameStr = nameStr.Remove(i, 1);
                nameStr = nameStr.Insert(i, "＊");
            }
        }
        return ret;
    }
}//EOF ...

/// <summary>
/// One word of the chat message filter list; it behaves like S_NameRule_Tmp but uses
/// GameDataDB.MsgRuleDB.
/// </summary>
public class S_MsgRule_Tmp : I_BaseDBF {

    public int GUID; //名稱判別流水號
    public string Name; //名稱

    public S_MsgRule_Tmp() {
    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {
    }

    public override string ToString() {
        // Same "GUID:" and " Name:" layout as S_NameRule_Tmp.ToString.
        var sb = new System.Text.StringBuilder("GUID:" + GUID);
        sb.Append("\n Name:" + Name);


        return sb.ToString();
    }

    /// <summary>
    /// 把出現在filter內的字替換成＊
    /// </summary>
    public static bool ReplaceStr(ref string msgStr) {
        // Same masking as S_NameRule_Tmp.ReplaceStr, with msgStr edited in place and true returned
        // when any MsgRuleDB word matched.
        bool ret = false;
        // The reset must come before the ordered reads; each GetDataByOrder advances the shared
        // read position of MsgRuleDB.
        GameDataDB.MsgRuleDB.ResetByOrder();
        int totalData = GameDataDB.MsgRuleDB.GetDataSize();
        // Lowercase copy for case-insensitive matching; msgStr itself is changed only by position
        // in the last loop.
        string targetStr = msgStr.ToLower();
        for (int i = 0; i < totalData; ++i) {
            string filterName = "";
            var dbDefData = GameDataDB.MsgRuleDB.GetDataByOrder();
            if (dbDefData != null) {
                filterName = dbDefData.Name;
                filterName = filterName.ToLower();
                // Every occurrence of the filter word is masked with as many asterisks as it has
                // characters, which keeps indexes aligned with msgStr.
                if ((targetStr.Length >= filterName.Length) && (targetStr.Contains(filterName))) {
                    string replaceStr = "";
                    for (int j = 0; j < filterName.Length; ++j) {
                        replaceStr += "＊";
                    }
                    targetStr = targetStr.Replace(filterName, replaceStr);
                    ret = true;
                }
            }
        }
        // Asterisk positions from the masked copy are written back one character at a time, so
        // unmatched characters keep their original case.
        for (int i = 0; i < targetStr.Length; ++i) {
            if (targetStr[i] == '＊') {
                msgStr = msgStr.Remove(i, 1);
                msgStr = msgStr.Insert(i, "＊");
            }
        }
        return ret;
    }
}//EOF ...

/// <summary>
/// Country row with a region code and names in three scripts; ParseJson does nothing.
/// </summary>
public class S_Country_Tmp : I_BaseDBF {

    public int GUID;                   //國家編號
    public string Name_Code;           //國家區碼  (MapTile圖檔也是設這個,請勿修改。例如:台灣區碼是TW,如果要改MapTile圖檔名稱一起改,否則地圖會沒圖示)
    public string Name_EN;             //國家英文名
    public string Name_TW;             //國家繁體中文名
    public string Name_CH;             //國家簡體中文名

    public S_Country_Tmp() {

    }

    public int GetGUID() {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record) {


    }
}//EOF ...

/// <summary>
/// Game-wide constants. C# const values are compiled into the code that uses them, so a change
/// needs a rebuild of every user. TMP_VISITOREMPLOY_RANDCOUNT and TMP_TRAP_HEAP_MAX set how many
/// keys S_VisitorEmploy_Tmp and S_Trap_Tmp read.
/// </summary>
public class GameDefine {     
    public const string GAME_VERSION_NUMBER = "0.9.0.AU";

    /// <summary>
    /// INVALID_DBID is 0, while the other INVALID_ values below are -1, so the check for a missing
    /// value depends on which kind of ID it is.
    /// </summary>
    public const int INVALID_DBID = 0;      // 角色在DB上的索引ID
    public const int INVALID_ID = -1;      // 無效的ID
    public const int INVALID_GUID = -1;    // 無效的GUID
    public const int INVALID_TEMPLATEID = -1;    // 無效的樣版ID
                
    public const int MAX_ROLE_NAME = 64;    // 角色名稱字串的最大長度

    /// <summary>
    /// 600 seconds is the 10 minutes in the comment.
    /// </summary>
    public const int IDLE_DISCONNECT_TIME = 600;    // 玩家閒置自動登出的時間(10分鐘)
    
    // 特殊單位編號定義
    public const int TMP_UNIT_CASTLE_ID = 3000000;  // 城堡模型ID
    public const int TMP_UNIT_TELEPORT_ID = 3000100;  // 傳送點模型ID
    public const int TMP_UNIT_MAX_LEVEL = 20;       // 單位最大等級

    // 特殊市民編號定義
    public const int TMP_UNIT_CASTLELV_MAX = 20;  // PK時城堡最大等級
    
    // 道具商城相關(大於0小於該數值就一律為免費道具，如果是新手轉蛋就要得設在這個範圍內就好，為到時未來的彈性)
    public const int TMP_IM_GACHANEWBIEFREE_STARTID = 220;
    public const int TMP_IM_PVPPRACTICE_ID = 13001;

    public const int TMP_RESOURCEMAX_TYPE = 8;

    // 轉蛋相關
    public const int TMP_GACHA_TYPE = 2;
    public const int TMP_GACHA_MAX_STARTLV = 6;   //起始最大VOC數 
    public const int TMP_GACHA_MAX_VOC = 20;        //最高VOC等級
    public const int TMP_GACHA_MAX_GIFTBOX = 10;    //單張轉蛋卡禮盒最大數量
    public const int TMP_GACHA_MAX_PROBABILITY = 10000;  //單張轉蛋卡禮盒 機率總加數
    public const int TMP_RESOURCEBUY_INTERVAL_MAX = 10;  

    //成就相關
    public const int TMP_ACHIEVEMENT_STAGE_MAX = 5; //單一成就階段數
    
    //禮物盒相關
    public const int TMP_GIFTBOX_GIFT_MAX = 10;     //單一禮物盒禮物品項數
    public const int TMP_GIFTBOX_ITEMCOUNT_MAX = 100; //禮物道具數量最大值
    public const int TMP_GIFTBOX_PVPTYPE1_STARTID = 50000; //PVP1禮物盒起始編號
    public const int TMP_GIFTBOX_PVPTYPE2_STARTID = 50100; //PVP2禮物盒起始編號
    public const int TMP_GIFTBOX_PVPTYPE3_STARTID = 50200; //PVP3禮物盒起始編號
    public const int TMP_GIFTBOX_PVETYPE1_STARTID = 50300; //PVE1禮物盒起始編號
    public const int TMP_GIFTBOX_PVETYPE2_STARTID = 50400; //PVE2禮物盒起始編號
    public const int TMP_GIFTBOX_PVETYPE3_STARTID = 50500; //PVE3禮物盒起始編號
    public const int TMP_GIFTBOX_EVENT_STARTID = 200000;   //活動禮物盒起始編號
    public const int TMP_GIFTBOX_LOGINBONUS_STARTID = 70000;//登入禮物盒起始編號
    public const int TMP_GIFTBOX_PVPDEFBONUS_STARTID = 110000;//防守獎勵禮物盒起始編號

    //遊客禮包
    public const int TMP_VISITORGIFT_GIFT_MAX = 11;     //遊客禮包品項數
    public const int TMP_VISITORGIFT_MAXPR = 1000;      //遊客禮包最大機率
    //雇傭遊客
    public const int TMP_VISITOREMPLOY_RANDCOUNT = 6;      //隨機復活值儲存數
    public const int TMP_VISITOREMPLOY_MAXPR = 1000;      //雇傭遊客最大機率

    //任務相關
    public const int TMP_QUEST_FIRST_ID = 1000;    //首次階段任務的流水號
    public const int TMP_QUEST_DAILY_STARTID = 4000;    //每日任務的起始ID
    public const int TMP_QUEST_DAILY_ENDID = 4999;    //每日任務的結束ID
    public const int TMP_QUEST_EVENT_STARTID = 6000;    //活動任務的起始ID
    public const int TMP_QUEST_EVENT_ENDID = 6999;    //活動任務的結束ID

    //活動相關
    public const int TMP_EVENT_DURATIONHOUR_MAX = 72; //活動持續時間(小時為單位)

    //陷阱
    public const int TMP_TRAP_HEAP_MAX = 30;    //陷阱等級上限
    /// <summary>
    /// Equal to the literal 5 that S_Trap_Tmp.ParseJson uses as its cutoff for the _N keys, but
    /// that code does not read this constant.
    /// </summary>
    public const int TMP_TRAP_HEAP_N_MAX = 5;   //陷阱可強化數量    

    //轉星強化
    public const int TMP_STAR_CONVERT_INTENSIFY_GUID = 100; //轉星強化的GUID


    // 角色相關
    public const int ROLE_MAX_REFRESHRLCOUNT = 3;   // 角色允許的最大刷新資源上限(WEB)
    public const int ROLE_MAX_REFRESHRLCOUNTIM = 10;   // 角色允許的最大刷新資源上限(WEB)
    public const int ROLE_MAX_ITEMMALLPOINT = 10000000;  // 角色允許的最大的道具商城點數 
    public const int ROLE_MAX_BONUSPOINT = 1000000000;  // 角色允許的最大的紅利點數
    public const int ROLE_MAX_STARCHIP = 9999;  // 角色允許的最大星穹代幣
    public const int ROLE_MAX_GOLD = 1000000000;  // 角色允許的最大金幣
    public const int ROLE_MAX_SP = 1000000000;    // 角色允許的最大戰魂
    public const int ROLE_MAX_EVOLUTIONPOINT = 100000;  // 角色允許的最大進化點數

    public const int ROLE_MAX_WORKER = 5;   // 角色允許的最大市民

    public const int ROLE_MAX_EXPANDLV = 6;   // 最大擴充等級
    public const int ROLE_MAX_GAMELV = 100;  // 角色明面等級
    public const int ROLE_MAX_GAMEEXP = 1000000000;  // 角色明面經驗

    public const int ROLE_MAX_PVPLV = 7;    // PVP等級
    public const int ROLE_MAX_PVPEXP = 2000;   // PVP分數

    public const int ROLE_MAX_GACHALV_IM = 5;    // 轉蛋等級 IM
    public const int ROLE_MAX_GACHALV_SP = 5;    // 轉蛋等級 SP
    public const int ROLE_MAX_GACHASCORE = 1000;   // 轉蛋積分

    public const int ROLE_MAX_FREESLOTCOUNT = 2;    // FreeSlot最大數量
    public const int ROLE_MAX_ACHIEVEMENT= 20;   // 成就的類別上限
    public const int ROLE_MAX_BARRACK_CITIZEN = 16;   // 存放軍營市民的容器數目
    public const int ROLE_MAX_BARRACK_CITIZEN_ONEROW = 8;   // 一排最多的市民數目
    public const int ROLE_MAX_PVEMAP = 10;   // pve地圖關卡數
    public const int ROLE_MAX_EVENT = 5; //活動IGIF數
    public const int ROLE_MAX_LOGINBONUS = 6; //登入禮物盒數
    public const int ROLE_MAX_GLOBALMAILFLAG = 640; //全域郵件旗標
    public const int ROLE_MAX_SLOTBONUS= 14;   //解除開格獎勵數

    public const int ROLE_MAX_ROAD = 100;
    public const int ROLE_MAX_BUILDING = 100;
    public const int ROLE_MAX_DECO = 200;
    public const int ROLE_MAX_CITIZEN = 100;
    public const int ROLE_MAX_HISTROY = 30;   // 角色保存歷史記錄上限
    public const int ROLE_MAX_QUEST = 20;
    public const int ROLE_MAX_ITEM = 100;   // 角色保存道具上限
    public const int ROLE_MAX_PVELEVEL = 100;   // 角色一般模式pve等級
    public const int ROLE_MAX_GODPOWER = 5;   // 角色允許的神力數量
    public const int ROLE_MAX_PVPRIVALDATA = 7;   // 玩家保存pvp競爭對象上限
    public const int ROLE_MAX_PKDEFCITIZEN = 5;  // 玩家保存pvp的最大市民數目
    public const int ROLE_MAX_MERCENARYIN = 8;   // 傭兵的最大上陣位置數
    public const int ROLE_MAX_MAIL = 10;  // 玩家保存郵件的最大數量
    public const int ROLE_MAX_FRIEND = 100;  // 玩家保存好友的最大數量
    public const int ROLE_MAX_TRAP = 50; // 玩家陷阱的最大數量

    public const int ROLE_MAX_CITIZEN_NORMALLV = 99;   // 角色允許的最大平常等級市民
    public const int ROLE_MAX_CITIZEN_EXP = 1000000000;  // 市民擁有的最大經驗

    public const int ROLE_MAX_BUILDING_ASSIGNCITIZEN = 3;   // 建築物可配置的最大市民數
    public const int ROLE_UI_PROMPT_PVPEXP_MIN = 2;   // PVP觸發的避讓積分下限
    public const int ROLE_UI_PROMPT_PVPEXP_MAX = 99;   // PVP觸發的避讓積分上限
    
    public const float ROLE_PVPRESOURCES_WEIGHTS = 2.0f;    // PVP資源互搶倍數

    
    // 地圖相關
    public const int MAP_SPACE_X_MAX = 64;   // 最大容許的地圖大小
    public const int MAP_SPACE_Y_MAX = 64;   // 最大容許的地圖大小

    public const int MAP_STARTX_DEFAULT = 21; // 玩家地圖默認的起始座標X
    public const int MAP_STARTY_DEFAULT = 0; // 玩家地圖默認的起始座標Y
    public const int MAP_ENDX_DEFAULT = 42; // 玩家地圖默認的結束座標X
    public const int MAP_ENDY_DEFAULT = 31; // 玩家地圖默認的結束座標Y

    public const int MAP_ROAD_SPACE = 2;  // 道路是2個彼此才能通行

    public const int MAP_LOCATIONLV_MAX = 5;  // 區域等級的最大值

    public const int MAP_BUILDING_CASTLE_GUID = 0;   // 城堡建築的GUID
    public const int MAP_BUILDING_TELEPORT_GUID = 1; // 傳送建築的GUID

    // 農場相關
    public const float FARM_BIZUNIT_PRODUCE_CYCLE = 1.0f * 60; // 商業市民產出的週期時間是60秒
    public const int FARM_BARRACK_STARLV_MAX = 150;  // 軍營的最高星星數
    public const int FARM_CITIZEN_SLV_TO_NLV = 20;  // 一般市民晉級到明星市民需要多少人
    public const int FARM_SENDZONEMSG_MAXSIZE	= 128; // 發送區域聊天訊息的字串最大長度

    // 戰鬥相關
    public const int COMBAT_REFRESHPVPRIVALLIST_CD = 6 * 60 * 60;   // 6小時刷新一次
    public const int COMBAT_CONFIRMTIME_MAX = 60;   // 戰報存檔可以由首次戰鬥到的時間
    public const int COMBAT_ACTIVETIME_MAX = 300;   // 最大戰鬥時間
    public const int COMBAT_DAMAGELISTSIZE_MAX = 50; // 最大造成傷害的gameobject記錄清單數量
    public const int COMBAT_ENERGY_MAX = 99; // Slider最大能量
    public const int COMBAT_ENERGY_INITIAL = 24; // Slider預設能量
    public const int COMBAT_ENERGY_COST = 3;// 出兵一次消耗多少能量
    public const int COMBAT_ENERGY_DESTROYTOWER = 4; // 摧毀觀測塔給予多少的能量回復量
    public const int COMBAT_ENERGY_DESTROYBUILDING = 1; // 摧毀建築給予多少的能量回復量
    public const int COMBAT_ENERGY_DESTROYCITIZEN = 1; // 摧毀市民給予多少的能量回復量
    public const int COMBAT_TACTICAL_TARGETING_CD = 10; // 戰術指揮的CD時間
    public const int COMBAT_TACTICAL_ADVANCE_CD = 10; // 戰術指揮的CD時間
    public const int COMBAT_MERCENARY_CD = 10; // 戰術指揮的CD時間
    public const float COMBAT_SEND_INTERVAL = 0.3750f; // 每隔0.375s出一次軍
    public const int COMBAT_TACTICAL_TARGETING_RADIUS = 18; // 戰術指揮集合半徑
    public const int COMBAT_SUMMARY_STAR_MAX = 3; // 戰報最大星等
    /// <summary>
    /// The three star thresholds rise from 50 to 75 to 100 percent, so each higher star needs a
    /// larger share of destroyed buildings.
    /// </summary>
    public const int COMBAT_SUMMARY_1STARPercent = 50; // 戰報一星要摧毀多少比例的建築
    public const int COMBAT_SUMMARY_2STARPercent = 75; // 戰報二星要摧毀多少比例的建築
    public const int COMBAT_SUMMARY_3STARPercent = 100; // 戰報三星要摧毀多少比例的建築
    public const int COMBAT_CASTLE_PERCENT = 25; // 摧毀城堡等於摧毀多少%建築
    public const int COMBAT_HISTROY_TROOP_MAX = 10; // 戰敗戰報的隊伍報酬
    public const int COMBAT_HISTROY_TROOP_SHOW_MAX = 6; // 戰敗戰報的隊伍報酬
    public const int COMBAT_HISTROY_SAVETIME_MAX = 1; // 戰敗戰報存在1小時候刪掉
    public const int COMBAT_REPLAY_SIZE_MAX = 5; // 保存的重播數
    public const int COMBAT_REPLAY_SAVETIME_MAX = 3; // 重播檔要在3小時後刪除    
    public const int COMBAT_EXTRABONUS_PR_NONE = 69;	//打一般建築物額外獎勵機率(%) 
    public const int COMBAT_EXTRABONUS_PR_TYPE1 = 20;	//打雜兵額外獎勵機率(%) 
    public const int COMBAT_EXTRABONUS_PR_TYPE2 = 10; // 打哨兵與堡壘額外獎勵機率(%) 
    public const int COMBAT_EXTRABONUS_PR_TYPE3 = 1; // 打隊長級歐額外獎勵機率 (%) 

    // PVE相關    
    public const int PVE_MAPLEVEL_MAX = 10;	//pve地圖等級
    public const int PVE_MAPLEVEL_OPEN = 8;	//pve地圖等級中開放關卡數
    public const int PVE_LEVELKIND_COUNT = 3;	//pve等級中關卡難度數量
    public const int PVE_MAPHARDLV_MAX = 10;	//pve地圖難度地圖
    public const int PVE_UPDATEHARDLV_STARCOND = 15;	//pve積累星數多少增加難度

    //神力相關
    public const int GODPOWER_LEVEL_MAX = 10;	//神力等級上限
    public const int GODPOWER_HEAP_MAX = 20;	//神力上限
    public const int GODPOWER_CD = 1;	//神力使用後的CD時間 (秒)

    // 道具商城
    public const int IM_ITEMHEAP_MAX = 9999;   // 道具堆疊上限
    public const int IM_BUYSINGLEGP_BUY_MAX = 100;		//購買單位力量持有上限
    public const int IM_BUYSINGLEGP_COST_MAX = 999;	// 購買力量花費星骸上限
	public const int IM_UPGRADEGACHALV = 4; //升級轉蛋等級需求GM(道具堆疊)數量

    //轉蛋相關
    public const int IM_GACHALVGROUP_SOUL = 3;          //戰魂轉蛋等級群組（一組為一等，共7組）
    public const int IM_GACHALVGROUP_ITEMMALL = 1;      //道具商城轉蛋等級群組（一組為一等，共7組）

    
    // 公會相關
    public const int GUILD_MIN_MEMBER = 20;	//公會創建日開放公會成員上限
    public const int GUILD_MAX_MEMBER = 50;	//公會存在數開放成員上限
    public const int GUILD_MAX_MESSAGE = 10;	//有留下的公會內部留言上限
    public const int GUILD_MAX_JOINLIMIT_PVPEXP = 99999;		//有設定加入條件且分數為99999的有限制加入（等同手動限制）
    public const int GUILD_MAX_ELDERCOUNT = 5;		//最高幹部數量
    public const int GUILD_MAX_MCBONUS = 20;		//榮耀或貢獻額外獎勵公會競標個數加權比例
    /// <summary>
    /// 12 * 60 * 60 gives 43200 seconds, twelve hours.
    /// </summary>
    public const int GUILD_JOINCD = 12 * 60 * 60;//被踢出加入公會獅冷卻時間（秒）
	public const int GUILD_CREATEFEE = 30000;	//創建公會的金幣花費
	public const int GUILD_PROPOSELISTSIZE = 10;	//公會招標清單數量

    public const int GUILD_CREATE_BUILDING_LV = 1; //建造大廳所需的城堡等級
    
	public const int GUILD_SEARCH_ID_INPUT_LENGTH = 8; //搜尋公會ID長度
	public const int GUILD_SEARCH_GUILD_CD_TIME = 10000; //搜尋公會的CD時間
	public const int GUILD_SET_GUILD_TITLE_CD_TIME = 2000; //設定公會旗幟標題CD時間
	public const int GUILD_EDIT_GUILD_CD_TIME = 10000; //編輯公會CD時間
	public const int GUILD_SET_MY_MERCENARY_CD_TIME = 2000; //設定公會CD時間
	public const int GUILD_SET_MESSAGE_CD_TIME = 2000; //貼留言板CD時間
    public const int GUILD_CHANNEL_MAX_MESSAGE = 100; //透過公會囈喊的最大訊息
	public const int GUILD_REDEEM_CD_TIME = 10000; //相關贖回動作的CD戱喊

    public const int ADD_FREE_SLOT_BONUS_TIME = 18000; // 額外給玩家的魔法卡時間(秒)
    
    // 競技場地圖
    public const int ARENA_MAP_SPACE_X_MAX = 16;   // 競技場地圖最大容許的地圖大小
    public const int ARENA_MAP_SPACE_Y_MAX = 16;   // 競技場地圖最大容許的地圖大小

    /// <summary>
    /// Derived from the two sizes above, 16 * 16 = 256, so it follows them if either changes.
    /// </summary>
    public const int ARENA_MAP_SIZE_MAX = ARENA_MAP_SPACE_X_MAX *  ARENA_MAP_SPACE_Y_MAX;   // 競技場地圖最大容許的地圖大小
    
    //讀取速度限制
    public const int MESSAGE_REPLAY_CD_TIME = 10000; //重播訊息的CD時間


    
    /// <summary>
    /// IAP items take IDs 0 to 99, and gacha IDs start at 100 right after.
    /// </summary>
    public const int ITEMMALL_IAP_STARTID = 0;       // 真金白銀IAP商品編號
    public const int ITEMMALL_IAP_ENDID = 99;       // 真金白銀IAP商品編號
    /// <summary>
    /// ITEMMALL_GACHA_SOUL_STARTID and ITEMMALL_GACHA_STARTID are both 100, and the item mall gacha
    /// start of 200 lies inside the 100 to 999 gacha range, so these ranges nest rather than split
    /// the IDs.
    /// </summary>
    public const int ITEMMALL_GACHA_SOUL_STARTID = 100;      // 戰魂轉蛋會用到的編號
    public const int ITEMMALL_GACHA_ITEMMALL_STARTID = 200;   // 道具商城轉蛋會用到的編號
    public const int ITEMMALL_GACHA_STARTID = 100;      // 轉蛋會用到的編號
    public const int ITEMMALL_GACHA_ENDID = 999;       // 轉蛋會用到的編號

    // 擴充道具
    public const int ITEMMALL_CASTLE_EXPAND_WORKER_STARTID = 1000;    // 購買皇冠與便當
    public const int ITEMMALL_CASTLE_EXPAND_WORKER_ENDID = 1002;    // 購買皇冠與便當

    public const int ITEMMALL_CASTLE_EXPAND_CITIZEN_STARTID = 1100;        // 房租
    public const int ITEMMALL_CASTLE_EXPAND_CITIZEN_ENDID = 1109;        // 房租

    public const int ITEMMALL_CASTLE_EXPAND_BARRACKSTARLV_STARTID = 1200;        // 軍營升星
    public const int ITEMMALL_CASTLE_EXPAND_BARRACKSTARLV_ENDID = 1217;        // 軍營升星
    
    // 道具編號
    public const int ITEMMALL_STUFF_SUMMON_TICKET_STARTID = 10000;   // 道具編號:招募券
    public const int ITEMMALL_STUFF_SUMMON_TICKET_ENDID = 10099;   // 道具編號:招募券
    
    // 道具編號
    public const int ITEMMALL_COMBATPROTECT_TIMEEXPAND_STARTID = 2000;   // 購買戰鬥保護時間上限
    public const int ITEMMALL_COMBATPROTECT_TIMEEXPAND_ENDID = 2003;   // 購買戰鬥保護時間上限

    public const int ITEMMALL_INSTANTLY_BUILDING_COMPLETE = 2100; // 道具編號:立刻完工
    public const int ITEMMALL_INSTANTLY_GODPOWER_UPGRADE = 2102; // 道具編號:廝殺之神立刻升級
    public const int ITEMMALL_INSTANTLY_GODPOWER_CREATE = 2103; // 道具編號:廝殺之神立刻創造
    public const int ITEMMALL_INSTANTLY_GODPOWER_FILL = 2104; // 道具編號:廝殺之神補充數量
    public const int ITEMMALL_INSTANTLY_GODPOWER_BUYONBATTLE = 2105; // 道具編號:市場立刻購買廝殺之神
    public const int ITEMMALL_INSTANTLY_PVP_REFRESHLIST = 2106; // 道具編號:立刻刷新玩家清單
    public const int ITEMMALL_INSTANTLY_BUILDING_LIGHTNINGUPGRADE = 2107; // 道具編號:一日雷電建築升級
    public const int ITEMMALL_INSTANTLY_SUMMON_UPGRADE_SOUL = 2108; // 道具編號:一日雷電戰場鑑定靈魂
    public const int ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL = 2109; // 道具編號:一日雷電道具商城鑑定
    public const int ITEMMALL_INSTANTLY_GODPOWER_LIGHTNINGUPGRADE = 2110; // 道具編號:一日雷電神力升級
        

    // 擴充道具
    public const int ITEMMALL_ROAD_EXPAND_STARTID = 2300;    // 城堡擴建
    public const int ITEMMALL_ROAD_EXPAND_ENDID = 2318;    // 城堡擴建

    public const int ITEMMALL_MAP_UNLOCK_STARTID = 2350;    // 解鎖PVE地區道具開始編號
    public const int ITEMMALL_MAP_UNLOCK_ENDID = 2354;    // 解鎖PVE地區道具結束編號
    
    public const int ITEMMALL_INSTANTLY_BUYGOLD = 2400;   // 道具編號:立刻購買金幣
    public const int ITEMMALL_INSTANTLY_BUYSOUL = 2401;     // 道具編號:立刻購買星骸

    //商品助率上架
    public const int ITEMMALL_Goods_STARTID = 13000;     //商品助率的開始編號
    public const int ITEMMALL_Goods_ENDID = 13989;       //商品助率的結束編號  (建議在道具上架的時候，靠前設商品助率，方便運營後台下架)
    
    //戰魂與市民招募券編號
    public const int ITEMMALL_SOUL_STONE_STARTID = 13990; //戰魂招募券的開始編號
    public const int ITEMMALL_SOUL_STONE_ENDID = 13999; //戰魂招募券的結束編號
    public const int ITEMMALL_CITIZEN_CHIP_STARTID = 14000; //市民招募券的開始編號
    public const int ITEMMALL_CITIZEN_CHIP_ENDID = 14999; //市民招募券的結束編號
    
    public const float RANGE_BUNKER_DEPLOY = 6; // 堡壘部署範圍(需要資料化的話再給lua)
    public const int TRAP_SIZE = 2; // 陷阱大小(需要資料化的話再給lua)


    public const float SKILL_CHAINLIGHTING_JUMP_DISTANCE = 180f; // 連鎖閃電的連跳距離


    public const int PK_ACTIVETIME_MAX = 60;   // 最大PK時間(客戶端使用)
    public const float PK_SEND_INTERVAL = 1.0f; // 每隔1s PK出一次軍

    public const int MERCENARY_TO_CITIZEN_STARTGUID = 1000;   // 市民GUID開始編號值


    public const int TOURIST_MAX_SHOPPING_TIME = 3; // 遊客最大的走動購物範圍
    public const float TOURIST_IN_SHOOP_TIME = 5; // 市民從外面走進店面裡所需的時間
    public const int TOURIST_REMAIN_TIME = 30; // 遊客停留的預設時間(秒)



    /// <summary>
    /// A const bool, so code that tests it is fixed to the CD-enabled path at compile time.
    /// </summary>
    public const bool GuildCDEnable = true; // 公會CD時間開關
}//EOF ...



/// <summary>
/// Plain integer x, y coordinate pair; both values start at 0.
/// </summary>
public class S_coor {
    public int x;
    public int y;

    public S_coor() {

    }
}//EOF ...
