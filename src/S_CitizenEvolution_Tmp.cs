/*
 * Holds one citizen evolution blueprint: its GUID and three cost amounts.
 */
using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB村民進化樣板暫存類別
/// </summary>
//====================================================================================
public class S_CitizenEvolution_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //進化藍圖編號
    public int ResourceCost;                //資源消耗量
    public int GoldCost;                    //金幣消耗量
    public int ItemmallPointCost;           //商城幣消耗量

    //---Methods

    /// <summary>
    /// 取得GUID
    /// </summary>
    public int GetGUID()
    {
        return GUID;
    }
    /// <summary>
    /// Nothing is derived from the JSON here; every field keeps whatever value was assigned to it
    /// before this call.
    /// </summary>
    public void ParseJson(string JsonString, I_BaseDBF Record)
    {

    }

}
