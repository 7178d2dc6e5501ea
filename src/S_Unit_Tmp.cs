/*
 * Holds one building template: texts, type and form, level limits, costs and times, footprint,
 * skills, an attribute table and per-level stack limits. ParseJson converts the Chinese name and
 * note, maps the whole record JSON into a new S_BuildAttr_Table, and then reads twenty per-level
 * stack limits into MaxCount.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;
using Robot;

//====================================================================================
/// <summary>
/// 編輯器GameDB建築樣板暫存類別
/// </summary>
//====================================================================================
public class S_Unit_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                                //建築樣板編號
    public string Name_EN;
    public string Name_CH;
    public string Note_EN;
    public string Note_CH;
    public int TipGUID;                             //圖鑑編號
    public ENUM_UnitType Type;                      //建築類型
    public int Order;                               //編輯器中的顯示順序
    public ENUM_FormType FormType;                  //類別
    public int Level;                               //基礎等級
    public int MaxLevel;                            //最高等級
    public int EnableLv;                            //城堡等級限制
    public int MaxCitizen;                          //配置村民數
    public int BuildExp;                            //建造所獲得經驗
    /// <summary>
    /// Index 0 holds level 1; filled only by ParseJson.
    /// </summary>
    public List<int> MaxCount = new List<int>();    //各等級堆疊上限
    public int BuildLimit;                          //英雄塔最高等級
    public int MainStorage;                         //資源量
    public int Cost;                                //建造/擴充成本
    public int BuildTime;                           //建造時間
    public int SellPrice;                           //出售價格
    public int SpaceX;                              //佔地面積-水平方向
    public int SpaceY;                              //佔地面積-垂直方向
    public int CantEdit;                            //是否可搬移
    public string UnitResID;                      //資源路徑
    public ENUM_AttackType AttackType;              //攻擊類型
    public int SkillID_N;                           //技能編號-普通攻擊
    public int SkillID_P;                           //技能編號-物理攻擊
    public int SkillTrigger_P;                      //技能發動率(%)-物理攻擊
    public int SkillID_H;                           //技能編號-法術攻擊
    public int SkillTrigger_H;                      //技能發動率(%)-法術攻擊

    /// <summary>
    /// Replaced by a new object on each ParseJson call.
    /// </summary>
    public S_BuildAttr_Table Attr;                  //建築數值資料
    public int ProductPrice;                            //城鎮商品一件售價
    public int ProductMax;                              //城鎮商品堆疊上限

    //---Methods
    public int GetGUID()
    {
        return GUID;
    }
    public void ParseJson(string JsonString, I_BaseDBF Record)
    {
        // Name_CH and Note_CH are inputs as well as outputs, so they must already hold their
        // loaded values.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);    // 特別處理多語系欄位
        // 處理特別參數
        Attr = JsonMapper.ToObject<S_BuildAttr_Table>(JsonString);

        // The same JSON text is parsed again, this time flattened, for the LV keys.
        JsonData2 jsonUtil = new JsonData2(JsonString);
        for (int i = 1; i <= 20; i++)
        {
            // Keys LV1 to LV20 fill MaxCount in order, so "LV5": 3 becomes MaxCount[4] = 3; a
            // missing key adds 0, and each call appends twenty more entries.
            int count = ParseTools.ParseInt(jsonUtil, string.Format("LV{0}", i));
            MaxCount.Add(count);
        }

    }
}
