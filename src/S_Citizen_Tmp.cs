/*
 * Holds one citizen template: vocation texts, type and form, skill IDs with trigger rates, and an
 * attribute table. ParseJson first converts the Chinese vocation name and note from their current
 * and English values, then maps the whole record JSON a second time into a new S_CharAttr_Table,
 * so the attribute columns are read from the same flat object as the other fields.
 */
using UnityEngine;
using LitJson;
using Robot;

//====================================================================================
/// <summary>
/// 編輯器GameDB村民樣板暫存類別
/// </summary>
//====================================================================================
public class S_Citizen_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //村民樣板編號
    public string VocName_EN;
    public string VocName_CH;
    public string VocNote_EN;
    public string VocNote_CH;
    public ENUM_CitizenType Type;           //職業類型
    public int VocSort;                     //職業排序
    public ENUM_FormType FormType;          //類別
    public int FlyTarget;                   //飛行爆炸點
    public ENUM_SexType SexType;            //性別
    public int StarLV;                      //顯示星數
    public int GachaNotice;                 //轉蛋龍捲風通知
    public int EnableLv;                    //等級限制
    public int BaseExp;                     //進化經驗值
    public int StarChip;                    //進化星之碎片需求
    public int LevelUpArgu;                 //提升等級所需基本經驗值補正
    public int BodySize;                    //系統體型
    public string ResID;                  //資源路徑...由Vocation搬到Attr
    public ENUM_AttackType AttackType;      //攻擊類型
    public ENUM_AIType AIType;              //進攻AI類型
    public int SkillID_N;                   //技能編號-普通攻擊
    public int SkillID_P;                   //技能編號-物理攻擊
    public int SkillTrigger_P;              //技能發動率(%)-物理攻擊
    public int SkillID_H;                   //技能編號-法術攻擊
    public int SkillTrigger_H;              //技能發動率(%)-法術攻擊
    public S_CharAttr_Table Attr;           //數值型


    //---Methods

    /// <summary>
    /// 取得GUID
    /// </summary>
    public int GetGUID()
    {
        return GUID;
    }

    /// <summary>
    /// Each call replaces Attr with a freshly mapped table rather than updating the old one.
    /// </summary>
    public void ParseJson(string JsonString, I_BaseDBF Record)
    {
        // VocName_CH and VocNote_CH are both inputs and outputs, so they must already hold their
        // loaded values.
        VocName_CH = GameDataDB.TransStringByLanguageType(VocName_CH, VocName_EN);
        VocNote_CH = GameDataDB.TransStringByLanguageType(VocNote_CH, VocNote_EN);    // 特別處理多語系欄位
        // 處理特別參數
        Attr = JsonMapper.ToObject<S_CharAttr_Table>(JsonString);
    }

}
