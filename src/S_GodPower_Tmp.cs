/*
 * Holds one god power template: display texts, unlock level, upgrade and create costs and times,
 * stack limit and skill references. ParseJson only converts the Chinese name and note through
 * GameDataDB.TransStringByLanguageType with the English texts; every other field is left as
 * assigned before the call.
 */
using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB天界樣板暫存類別
/// </summary>
//====================================================================================
public class S_GodPower_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                            //天界樣板編號
    public string Name_EN;
    public string Note_EN;
    public string Name_CH;
    public string Note_CH;
    public int EnableLv;                        //天界啟用等級
    public int UpgradeCost;                     //天界升級成本：金幣
    public int UpgradeTime;                     //天界升級時間：秒
    public int CreateCost;                      //天界創造成本：金幣
    public int CreateTime;                      //天界創造CD時間：秒
    public int DiamondsVar;                     //1鑽石→秒：僅限創造
    public int MaxHeap;                         //天界堆疊上限
    public int SkillTmpID;                      //技能編號
    public string SkillIconResID;             //UI用，走仿生術/超Q的圖用，超Q也客戶端計算該走哪跨圖(因天界只有謎題解出可用,所以只顯示啟用出來的天界技能必定只有一個天界技能可用)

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
        // Name_CH and Note_CH serve as both input and output, so they must already hold their
        // loaded values.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);    // 特別處理多語系欄位
    }
}
