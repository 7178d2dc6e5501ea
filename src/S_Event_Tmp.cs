/*
 * Holds one event template with its display texts, challenge settings and reward amounts.
 * ParseJson converts the Chinese name and note, then rebuilds challengeGodPower from the record
 * JSON as exactly three god power entries with defaults filled in. GetChallengeGUID derives a
 * second ID from GUID and PvpLv.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB活動樣板暫存類別
/// </summary>
//====================================================================================
public class S_Event_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;
    public string Name_EN;
    public string Name_CH;
    public string Note_EN;
    public string Note_CH;
    public string Theme;                            //副本點選圖示

    public string ResID;                          //UI Icon

    public int CastleTmpID;                         //城堡樣板編號
    public int TimeLimit;                           //時間限制

    public int IsChallenge;                         //是否有挑戰
    public int PveTmpID;                            //副本樣板編號
    public int PvpLv;                               //解鎖等級
    public int Cycle;                               //只有在重置週期非永久的時候才有意義
    public int BeginHour;                           //活動開始時間
    public int DurationHour;                        //活動持續時間

    public int MaxHardLv;                           //難度等級
    public int HardRate;                            //增加難度比率(%)
    public int ParamBuilding;                       //建築調整參數
    public int ParamCitizen;                        //官兵調整參數

    public int ChallengeType;                       //獎勵判定方式
    public int FinishCond;                          //獎勵判定參數

    public int GoldBonus_All;                       //繳交金幣(100%)
    public int SPBonus_All;                         //繳交的資源(100%)

    public int ShowOnTip;            //挑戰內容判定,1. 在tips上, true=0, false=1

    /// <summary>
    /// Filled only by ParseJson, index 0 holding the values of the keys ending in _1.
    /// </summary>
    public List<S_GodPower> challengeGodPower = new List<S_GodPower>();

    //---Methods

    /// <summary>
    /// ENUM_EventGUID
    /// </summary>
    public int GetGUID()
    {
        return GUID;
    }

    /// <summary>
    /// 對應ENUM_ChanllengeGUID
    /// </summary>
    public int GetChallengeGUID()
    {
        // For example GUID 25 with PvpLv 3 gives 23; a PvpLv of 1 returns GUID unchanged.
        return GUID - PvpLv + 1;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record)
    {
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);    // 特別處理多語系欄位

        //處理天界
        challengeGodPower.Clear();
        // The list is cleared just before this, so calling ParseJson again still leaves three
        // entries.
        JsonData2 jsonUtil = new JsonData2(JsonString);
        for ( int i = 1 ; i <= 3 ; i++)
        {
            S_GodPower godpower = new S_GodPower();
            // Slot i reads GodPowerLV_i and MaxHeap_i; a missing key reads as 0.
            godpower.lv = ParseTools.ParseInt( jsonUtil , string.Format("GodPowerLV_{0}", i) );
            godpower.nowCount = ParseTools.ParseInt( jsonUtil , string.Format("MaxHeap_{0}", i) );

            //在event樣板中沒有指定天界就塞預設的天界給他
            if (godpower.lv <= 0)
            {
                // A missing or non-positive level becomes level 1 with count 0, discarding any
                // MaxHeap value: GodPowerLV_2 absent with MaxHeap_2 of 4 gives lv 1, nowCount 0.
                godpower.lv = 1;
                godpower.nowCount = 0;
            }

            if ( godpower.nowCount <= 0 )
            {
                // A negative count is clamped, so lv 2 with a MaxHeap of -1 gives lv 2, nowCount
                // 0.
                godpower.nowCount = 0;
            }

            challengeGodPower.Add(godpower);
        }
    }

}
