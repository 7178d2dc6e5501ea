/*
 * Holds one citizen name template whose Chinese name is replaced, when ParseJson runs, by
 * GameDataDB.TransStringByLanguageType applied to the Chinese and English names.
 */
using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB村民名字樣板暫存類別
/// </summary>
//====================================================================================
public class S_CitizenName_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //村民名字樣板編號
    public string Name_EN;
    public string Name_CH;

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
        // Name_CH must already be loaded, since it is both input and output here.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
    }

}
