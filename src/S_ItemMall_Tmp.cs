/*
 * Holds one shop entry for an item or service: texts, type, currency and prices, stock and
 * purchase limits, sale window and store product IDs. ParseJson converts the Chinese name and
 * note. The other methods derive values from the loaded fields: the sale window as DateTime
 * shifted by the server time zone, whether the service is a time card and its length, and the
 * price of a ten-draw.
 */
using System;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB商店樣板暫存類別
/// </summary>
//====================================================================================
public class S_ItemMall_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                                //道具/服務樣板編號

    public string Name_EN;
    public string Name_CH;
    public string Note_EN;
    public string Note_CH;

    public ENUM_ItemMallType Type;                  //道具/服務類型
    public string IconResID;                        //API路徑讀取

    public ENUM_MoneyType MoneyType;                //幣別
    public int Price;                               //售價

    public int Discount;                            //原本折扣%=現在的價格/原價*100
    public int DiscountPrice;                       //道具=道具打X折的折扣價格,服務下面本來是道具變數如果是服務的話,就使用這個欄位

    public int TenSummonDiscount;                   //10抽總價折扣%=現在的價格/原價*100
    public int TenSummonDiscountPrice;              //十抽道具打X折的折扣價格

    public int SpecialCharge;
    public int Count;                               //道具數量
    public int MaxHeap;                             //單件道具/服務的最大限購售價
    public int MaxBuyCount;                         //個人購買上限
    public string BeginTime;                        //商品的開賣時間，為格林治時間
    public string EndTime;                          //商品的下架時間，為格林治時間

    public ENUM_ItemMallServiceType ServiceType;    //服務類型
    public int TopPriority;                         //置頂優先順序
    public int Show;                                //前端道具/服務是否顯示
    public int RequireLV;                           //限制等級

    public int PeriodResetCD;                       //每日/週重置時間
    public int RelationGUID;                        //關連功能附-私人訂製對應到的樣板編號

    public string GooglePlayID;
    public string IOSID;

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
    }

    public DateTime GetBeginTime()
    {
        // Convert.ToDateTime parses with the current culture and throws FormatException on text it
        // cannot read; the result is then moved back by m_ServerTimeZone hours, so with 8 a stored
        // 10:00 becomes 02:00.
        return Convert.ToDateTime(BeginTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }

    public DateTime GetEndTime()
    {
        // Same conversion as GetBeginTime, applied to EndTime with the same offset.
        return Convert.ToDateTime(EndTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }

    public bool IsTimeCard()
    {
        // Only the _30 and _15 service types count as time cards here.
        if (ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30 ||
            ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15)
            return true;
        else
            return false;
    }

    public int GetTimeCardMaxProgress()
    {
        // Maps each time card service type to 30, 15 or 90; any other type gives 0.
        switch (ServiceType)
        {
            case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30:
                return 30;

            case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15:
                return 15;

            case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_90:
                return 90;
        }
        return 0;
    }

    public int GetTenSummonPrice()
    {
        int price;
        // The first positive of TenSummonDiscountPrice, DiscountPrice and Price is used as the
        // unit price, then multiplied by 10: with 0, 45 and 50 the result is 450.
        if (TenSummonDiscountPrice > 0)
        {
            price = TenSummonDiscountPrice;
        }else if(DiscountPrice > 0)
        {
            price = DiscountPrice;
        }else
        {
            price = Price;
        }

        return price * 10;
    }
}
