/*
 * Holds one gift box template and the gifts it contains. ParseJson converts the Chinese name and
 * note, then reads up to ten gifts from zero-based keys GiftType_i, ID_i and Count_i, stopping at
 * the first slot typed ENUM_GiftType_Null.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 禮包物件資料
/// </summary>
//====================================================================================
public class S_GiftData
{
    /// <summary>
    /// One parsed gift slot; Type is cast straight from the stored integer.
    /// </summary>
    public ENUM_GiftType Type;
    public int ID;
    public int Count;
}

//====================================================================================
/// <summary>
/// 編輯器GameDB禮包樣板暫存類別
/// </summary>
//====================================================================================
public class S_GiftBox_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //樣板編號
    public string Name_EN;
    public string Name_CH;
    public string Note_EN;
    public string Note_CH;
    public int CitizenGUID;                 //官兵樣板編號
    public List<S_GiftData> Gifts = new List<S_GiftData>();  //禮包物件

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
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);    // 特別處理多語系欄位
        // 處理特別參數
        JsonData2 jsonUtil = new JsonData2(JsonString);

        for (int i = 0; i < 10; i++)
        {
            S_GiftData data = new S_GiftData();

            // The integer is cast without a range check, and a missing key reads as 0 before the
            // cast.
            data.Type = (ENUM_GiftType)ParseTools.ParseInt(jsonUtil, string.Format("GiftType_{0}", i));
            // Slots after the first Null type are never read, even if filled.
            if (data.Type == ENUM_GiftType.ENUM_GiftType_Null)
                break;

            data.ID = ParseTools.ParseInt(jsonUtil, string.Format("ID_{0}", i));
            data.Count = ParseTools.ParseInt(jsonUtil, string.Format("Count_{0}", i));

            if( data.Type == ENUM_GiftType.ENUM_GiftType_Item || data.Type == ENUM_GiftType.ENUM_GiftType_GachaTicket )
            {
                // Item and gacha ticket counts above 100 only log a warning naming GUID and the
                // slot index; the gift is still added.
                if( data.Count > 100 )
                {
                    Debug.LogWarning("禮包樣版[" + GUID + "]中,第[" + i + "]筆的道具數量設定過高[" + data.Count + "]");
                }
            }

            Gifts.Add(data);
        }
    }
}
