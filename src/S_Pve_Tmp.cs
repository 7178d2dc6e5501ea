/*
 * Holds one dungeon template: three name variants, opening conditions and times, bonus amounts and
 * difficulty settings. ParseJson converts each Chinese name variant from itself and its matching
 * English variant, and the two time getters turn the stored open window into DateTime values
 * shifted by the server time zone.
 */
using UnityEngine;
using LitJson;
using System;

//====================================================================================
/// <summary>
/// 編輯器GameDB副本樣板暫存類別
/// </summary>
//====================================================================================
public class S_Pve_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                            //副本樣板編號

    public string Name_EN;                      //模式語系差異處理
    public string Name_EN2;
    public string Name_EN3;
    public string Name_CH;
    public string Name_CH2;
    public string Name_CH3;

    public int CondType;                        //時間開放條件
    public int Cond1;                           //副本順序
    public int Cond2;                           //關卡順序
    public int ReBonus;                         //完成重複獎勵
    public int TimeLimit;                       //關卡時間限制
    public string BeginTime;                    //開放時間_開始時間，為格林治標準時間
    public string EndTime;                      //開放時間_結束時間，為格林治標準時間
    public int GiftBonus;                       //取得國王的禮物
    public int GoldBonus_All;                   //繳交金幣(100%)
    public int GoldBonus_Biz;                   //營業額(最大50%)
    public int SPBonus_All;                         //繳交的資源(100%)
    public int SPBonus_Biz;                         //營業額(最大50%)
    public int MaxExtraBonusA;
    public int MaxExtraBonusB;
    public int MaxExtraBonusC;
    public int MaxHardLv;                       //難度等級
    public int HardRate;                        //增加難度比率(%)
    public int ParamBuilding;                   //建築調整參數
    public int ParamCitizen;                    //官兵調整參數
    public int DefaultWarriors;                 //預設出戰人數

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
        // Each pair is converted independently: Name_CH with Name_EN, Name_CH2 with Name_EN2,
        // Name_CH3 with Name_EN3.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Name_CH2 = GameDataDB.TransStringByLanguageType(Name_CH2, Name_EN2);
        Name_CH3 = GameDataDB.TransStringByLanguageType(Name_CH3, Name_EN3);
    }

    public DateTime GetBeginTime()
    {
        // Unparseable BeginTime text makes Convert.ToDateTime throw FormatException; otherwise the
        // time moves back m_ServerTimeZone hours, so with 8, 20:00 becomes 12:00.
        return Convert.ToDateTime(BeginTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }

    public DateTime GetEndTime()
    {
        // Same conversion for EndTime, using the same offset so the window keeps its length.
        return Convert.ToDateTime(EndTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }


}
