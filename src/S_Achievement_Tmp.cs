/*
 * Holds one achievement template; ParseJson converts the Chinese name and note through
 * GameDataDB.TransStringByLanguageType using the English text, then reads five condition IDs and
 * five reward box IDs from the same record JSON.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB成就樣板暫存類別
/// </summary>
//====================================================================================
public class S_Achievement_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //樣板編號
    public string Name_EN;
    public string Name_CH;
    public string Note_EN;
    public string Note_CH;
    public int ProgressBar;                 //進度表是否顯示

    public List<int> Condition = new List<int>();  //每個隨機成就需達成的條件
    public List<int> RewardBoxID = new List<int>();//每個隨機成就需達成的條件達成後,會獲得的獎勵

    public int Sort;                        //排序,給WEBUI或資料庫資料時使用
    public string ResID;                  //ICON路徑

    //---Methods

    /// <summary>
    /// 取得GUID
    /// </summary>
    public int GetGUID()
    {
        return GUID;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record)
    {
        // Name_CH is passed in and then overwritten, so it must hold its loaded value before
        // ParseJson runs.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);    // 特別處理多語系欄位
        // 處理特別參數
        JsonData2 jsonUtil = new JsonData2(JsonString);
        // Keys run Condition_1 to Condition_5 and RewardBoxID_1 to RewardBoxID_5; a missing key
        // adds 0, and the lists are appended to rather than cleared, so each call adds five more
        // entries to each.
        for (int i = 0; i < 5; i++)
        {
            int id = ParseTools.ParseInt(jsonUtil, string.Format("Condition_{0}", i + 1));
            Condition.Add(id);
        }
        for (int i = 0; i < 5; i++)
        {
            int id = ParseTools.ParseInt(jsonUtil, string.Format("RewardBoxID_{0}", i + 1));
            RewardBoxID.Add(id);
        }
    }

}
