/*
 * Holds one intensify template: its GUID, top experience, gold cost and HP, attack and defense
 * growth values.
 */
using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB強化樣板暫存類別
/// </summary>
//====================================================================================
public class S_Intensify_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //樣板編號
    public int MaxLvExp;                    //最高經驗
    public int IntensifyCost;               //強化金幣
    public int AddHP;                       //回血/使用技能後回復的HP量成長
    public int AddAtk;                      //物攻成長
    public int AddDef;                      //物防成長

    //---Methods

    /// <summary>
    /// 取得GUID
    /// </summary>
    public int GetGUID()
    {
        return GUID;
    }

    /// <summary>
    /// Derives nothing from the JSON; every field keeps the value it had before the call.
    /// </summary>
    public void ParseJson(string JsonString, I_BaseDBF Record)
    {

    }
}
