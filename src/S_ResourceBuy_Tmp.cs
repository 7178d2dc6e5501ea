/*
 * Holds one resource purchase template as two ten-entry lists, Resource and Price, read by
 * ParseJson from the record JSON.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB商店樣板暫存類別
/// </summary>
//====================================================================================
public class S_ResourceBuy_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                                //道具/服務樣板編號
    public List<int> Resource = new List<int>();
    public List<int> Price = new List<int>();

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
        // 處理特別參數
        JsonData2 jsonUtil = new JsonData2(JsonString);
        for (int i = 0; i < 10; i++)
        {
            // Keys are zero-based with parentheses, Resource(0) to Resource(9) and Price(0) to
            // Price(9); a missing key adds 0, and each call appends ten more entries to each list.
            int typeValue = ParseTools.ParseInt(jsonUtil, string.Format("Resource({0})", i));
            Resource.Add(typeValue);
        }

        for (int i = 0; i < 10; i++)
        {
            int typeValue = ParseTools.ParseInt(jsonUtil, string.Format("Price({0})", i));
            Price.Add(typeValue);
        }
    }

}
