/*
 * Holds one gacha template's 6 by 20 table of citizen IDs, filled by ParseJson from keys named
 * "star-level" in one-based form.
 */
using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB轉蛋樣板暫存類別
/// </summary>
//====================================================================================
public class S_GachaCitizenID_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                            //樣板編號
    public int[,] CitizenID = new int[6, 20];   //1~6星...1~20等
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
        // 處理特別參數
        for (int StarLv = 0; StarLv < 6; StarLv++)
        {
            for (int Lv = 0; Lv < 20; Lv++)
            {
                // Key "3-7" lands in CitizenID[2, 6]; a missing key stores 0, and every cell is
                // overwritten on each call.
                int iResult = ParseTools.ParseInt(jsonUtil, string.Format("{0}-{1}", StarLv + 1, Lv + 1));
                CitizenID[StarLv, Lv] = iResult;
            }
        }
    }
}
