/*
 * Holds one slot-machine bonus row: its GUID, the group it is drawn from and the gift box template
 * it awards. ParseJson assigns none of these fields.
 */
using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB老虎機樣板暫存類別
/// </summary>
//====================================================================================
public class S_SlotBonusBox_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;
    public int Group;                               //把類似的Row定義到同一個Group, 實際執行是選到Group後才選裡面的Row, 相當於下拉箱選值...亂數表2次亂數來得出最終結果
    public int GiftBoxID;                           //獎金標記,禮包,這邊是禮包樣板編號,不是市集禮包編號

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
        JsonData2 jsonUtil = new JsonData2(JsonString);
    }
}
