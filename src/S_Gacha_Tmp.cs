/*
 * Holds one gacha template: two type rates, a 6 by 20 star-and-level rate table and ten gift box
 * IDs with their rates. ParseJson fills all three arrays from the record JSON, overwriting every
 * cell. GetMinLvPos and GetMaxLvPos scan the rate table, so they give meaningful results only
 * after ParseJson has run.
 */
using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB轉蛋樣板暫存類別
/// </summary>
//====================================================================================
public class S_Gacha_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                            //轉蛋樣板編號
    public int EnableLv;                        //天鍊開放等級
    public int RandMin;                         //取值下限
    public int RandMax;                         //取值上限
    public int UnluckLv;                        //龍卷風的機率在官兵達到5星時，逐漸下降直至歸零；(EX:1到4為100，5為50，6為0)；
    public int Guarantee;                       //保證4星以上的龍卷風抽次數預設為100，除了1%(即每100次會有一次金幣;如為50次,則有2次金幣(50/2=25))的機會可能掉金幣外(客戶端顯示道具)
    public int[] TypeRate = new int[2];
    public int[,] CitizenRate = new int[6, 20]; //1~6星...1~20等
    public int[] GiftBoxID = new int[10];       //道具中獎對應的禮包樣板
    public int[] GiftBoxRate = new int[10];     //道具中獎機率

    //---Methods

    /// <summary>
    /// 取得GUID
    /// </summary>
    public int GetGUID()
    {
        return GUID;
    }

    /// <summary>
    /// Scans star rows from 0 upward and returns the first row holding any positive rate, as a
    /// zero-based star index: if only CitizenRate[2, 15] is positive the result is 2.
    /// </summary>
    public int GetMinLvPos()
    {
        int StarLevelPos = -1;
        for (int StarLv = 0; StarLv < 6; StarLv++)
        {
            for (int Lv = 0; Lv < 20; Lv++)
            {
                if (CitizenRate[StarLv, Lv] > 0)
                {
                    StarLevelPos = StarLv;
                    return StarLevelPos;
                }
            }
        }

        // Reached only when no cell is positive; the error is logged and -1 returned.
        if (StarLevelPos == -1)
            Debug.LogError("StarRate isn't setting!");

        return StarLevelPos;
    }

    /// <summary>
    /// Scans from row 5 downward instead, so with positive rates in rows 1 and 4 it returns 4 while
    /// GetMinLvPos returns 1.
    /// </summary>
    public int GetMaxLvPos()
    {
        int StarLevelPos = -1;
        for (int StarLv = 5; StarLv >= 0; StarLv--)
        {
            for (int Lv = 19; Lv >= 0; Lv--)
            {
                if (CitizenRate[StarLv, Lv] > 0)
                {
                    StarLevelPos = StarLv;
                    return StarLevelPos;
                }
            }
        }
        if (StarLevelPos == -1 )
            Debug.LogError("StarRate isn't setting!");

        return StarLevelPos;
    }

    public void ParseJson(string JsonString, I_BaseDBF Record)
    {
        JsonData2 jsonUtil = new JsonData2( JsonString );
        // 處理特別參數
        for (int i = 0; i < 2; i++)
        {
            // Keys use hyphens: TypeRate-1 and TypeRate-2 fill TypeRate[0] and TypeRate[1].
            int iRate = ParseTools.ParseInt(jsonUtil, string.Format("TypeRate-{0}", i + 1)); 
            TypeRate[i] = iRate;
        }
        for (int StarLv = 0; StarLv < 6; StarLv++)
        {
            for (int Lv = 0; Lv < 20; Lv++)
            {
                // Same "star-level" keys as the citizen ID table, e.g. "6-20" goes into
                // CitizenRate[5, 19].
                int iRate = ParseTools.ParseInt(jsonUtil, string.Format("{0}-{1}", StarLv + 1, Lv + 1));
                CitizenRate[StarLv, Lv] = iRate;
            }
        }

        for (int i = 0; i < 10; i++)
        {
            // GiftBoxID-n and GiftBoxRate-n go to index n-1 of their arrays, missing keys giving
            // 0.
            int iGift = ParseTools.ParseInt(jsonUtil, string.Format("GiftBoxID-{0}", i + 1));
            GiftBoxID[i] = iGift;
            iGift = ParseTools.ParseInt(jsonUtil, string.Format("GiftBoxRate-{0}", i + 1));
            GiftBoxRate[i] = iGift;
        }
    }
}
