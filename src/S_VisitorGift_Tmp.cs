/*
 * Holds one visitor reward template: reward caps, reward weights and an internal table of eleven
 * reward entries. ParseJson fills that table from the record JSON, each entry holding a reward
 * type, count and rate.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 訪客獎勵亂數表資料
/// </summary>
//====================================================================================
public class S_VisitorGiftData
{
    /// <summary>
    /// Cast straight from the stored integer, with no range check.
    /// </summary>
    public ENUM_VisitorGiftType Type;
    public int Count;
    public int Rate;
}

//====================================================================================
/// <summary>
/// 編輯器GameDB訪客獎勵樣板暫存類別
/// </summary>
//====================================================================================
public class S_VisitorGift_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //樣板編號
    public int MaxCount_Total;              //總共獎勵上限
    public int MaxCount_IM;                 //市集獎勵上限
    public int MaxCount_Visitor;            //訪客獎勵上限
    public int VisitorRatio;                //訪客獎勵機率
    public int MaxCount_Player;             //玩家獎勵上限
    public int Rate_Building;               //有機率IM獎勵機率
    public int Rate_Talk;                   //給文字/言語獎勵權重 (當)/隔板機率
    public int Rate_Gift;                   //給禮物獎勵權重 (P0 敲門機率)
    public int Rate_Ads;                    //給廣告禮物權重
    public List<S_VisitorGiftData> Gifts = new List<S_VisitorGiftData>();//內部亂數表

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
        // Parsing proceeds only when Record is an S_VisitorGift_Tmp; a null Record also fails this
        // test. The check is on Record, while the entries are added to this object.
        if (!(Record is S_VisitorGift_Tmp))
            return;

        // 處理特別參數
        JsonData2 jsonUtil = new JsonData2(JsonString);
        for (int i = 0; i < 11; i++)
        {
            S_VisitorGiftData data = new S_VisitorGiftData();

            // Keys are zero-based, Type_0 to Type_10 with matching Count_ and Rate_ keys; missing
            // keys read as 0 and, unlike the gift box template, every slot is added, so Gifts
            // grows by eleven on each call.
            data.Type = (ENUM_VisitorGiftType)ParseTools.ParseInt(jsonUtil, string.Format("Type_{0}", i));
            data.Count = ParseTools.ParseInt(jsonUtil, string.Format("Count_{0}", i));
            data.Rate = ParseTools.ParseInt(jsonUtil, string.Format("Rate_{0}", i));

            Gifts.Add(data);
        }
    }
}
