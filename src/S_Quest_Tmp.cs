/*
 * Holds one quest template: texts, type and ordering, unlock level and cycle, time window strings,
 * a completion condition with two parameters, a reward box and follow-up quest links. ParseJson
 * only converts the Chinese name and note; BeginTime and EndTime stay as raw strings with no
 * conversion here.
 */
using UnityEngine;
using LitJson;
using Robot;

//====================================================================================
/// <summary>
/// 編輯器GameDB任務樣板暫存類別
/// </summary>
//====================================================================================
public class S_Quest_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //樣板編號
    public string Name_EN;
    public string Name_CH;
    public string Note_EN;
    public string Note_CH;
    public ENUM_QuestType QuestType;        //任務類型
    public int TopPriority;                 //置頂優先順序，數字越大優先順序越高
    public int Order;                       //編輯器中的顯示順序
    public string ResID;                  //ICON路徑

    public int PvpLv;                       //解鎖等級
    public int Cycle;                       //只有在重置週期非永久的時候才有意義
    public string BeginTime;                //限時型任務開啟時間
    public string EndTime;                  //限時型任務結束時間

    public ENUM_QuestFinishType FinishType; //任務完成條件
    public int FinishCond1;                 //任務完成條件參數1
    public int FinishCond2;                 //任務完成條件參數2

    public int RewardBoxID;                 //完成目標獎勵
    public int Loop;                        //循環開始編號，EX：1，5代表完成5以後1,2,3,4在繼續無限循環
    public int NextQuestID;                 //觸發下一個任務編號
    public int ExtensionQuestID;            //每日任務100%出現的延伸任務編號(現在應該是依WebUI設定為多個樣板)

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
        // Name_CH and Note_CH are read and then overwritten, so they must hold their loaded values
        // before this runs.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);    // 特別處理多語系欄位
    }

}
