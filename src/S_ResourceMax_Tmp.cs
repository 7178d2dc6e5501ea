/*
 * Holds one resource cap template as two eight-entry lists, Castle and ItemMall, filled by
 * ParseJson from the record JSON.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB資源上限樣板暫存類別
/// </summary>
//====================================================================================
public class S_ResourceMax_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                                //樣板編號
    public List<int> Castle = new List<int>();
    public List<int> ItemMall = new List<int>();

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
        for (int i = 0; i < 8; i++)
        {
            // Keys are one-based, cType1 to cType8 and then iType1 to iType8, so cType3 lands at
            // Castle[2]; missing keys add 0 and the lists grow on each call.
            int cType = ParseTools.ParseInt(jsonUtil, string.Format("cType{0}", i + 1));
            Castle.Add(cType);
        }
        
        for (int i = 0; i < 8; i++)
        {
            int iType = ParseTools.ParseInt(jsonUtil, string.Format("iType{0}", i + 1));
            ItemMall.Add(iType);
        }
    }
}
