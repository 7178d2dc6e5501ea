/*
 * Holds one skill template covering casting, missile, hit, summon, instant effect, buff and
 * damage-over-time settings. ParseJson only converts the Chinese name and note.
 * GetSoundResourceName collects the skill's up to three sound names into a caller-supplied list,
 * using GetEffectSoundString to drop blank entries.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// 編輯器GameDB技能樣板暫存類別
/// </summary>
//====================================================================================
public class S_Skill_Tmp : I_BaseDBF
{
    //---Fields
    public int GUID;                        //技能樣板編號
    public string Name_EN;
    /// <summary>
    /// Overwritten by ParseJson with the result of TransStringByLanguageType over itself and
    /// Name_EN.
    /// </summary>
    public string Name_CH;
    public string Note_EN;
    /// <summary>
    /// Replaced by ParseJson through TransStringByLanguageType with Note_EN, so it must be loaded
    /// before that call.
    /// </summary>
    public string Note_CH;
    public ENUM_AttackType AttackType;      //發動類型
    public int EffectBuilding;              //作用目標：建築
    public int EffectCitizen;               //作用目標：官兵
    public ENUM_FormType EffectFormType;    //作用目標：類別
    public int Spell_DelayTime;             //施法前置時間(毫秒)
    public string Spell_ResID;              //施法效果資源(資料表中應該留API的路徑即可，讀取時該傳入後兩項參數：父節點和語系)
    public ENUM_MissileType Missile_Type;   //飛彈類型
    public float Missile_Speed;             //飛彈每秒移動量
    public int Missile_Path;                //追蹤路徑曲率
    public int Missile_Track;               //追蹤目標機率(%)
    public int TowerRotateSpeed;            //砲塔旋轉時間(毫秒)
    public int FaceTarget;                  //面向攻擊目標
    public string FirePointEffect;          //發出飛彈效果
    public string Missile_ResID;            //飛彈資源
    public string Missile_Sound;            //飛彈擊發音效(API)
    public int Missile_Sound_Delay;         //飛彈發射音效延遲播放時間(毫秒)
    public int Touch_Shake;                 //畫面震動
    public int Touch_Target;                //單點攻擊
    public int Touch_SubTarget;             //連鎖攻擊
    public int Touch_Angle;                 //扇型角度
    public float Touch_Range;               //攻擊範圍半徑
    public int Touch_AttackCount;           //攻擊次數
    public int Touch_AttackDelay;           //攻擊動畫間隔
    public string Touch_ResID;              //攻擊效果(API)
    public string Touch_Sound;              //攻擊音效(API)
    public int Touch_Sound_Delay;           //攻擊音效延遲播放時間(毫秒)
    public int Summon_Count;                //出現數量
    public int Summon_RefHP;                //角色佔最大HP的比例(%客戶端計算)
    public string Summon_ResID;             //出現角色
    public int Effect_Power;                //立即HP恢復量(-代表扣HP)
    public int Effect_Taunt;                //挑釁機率
    public string Effect_ResID;             //立即效果(API)
    public int Effect_Attack;               //攻擊力變化(%)
    public int Effect_Defense;              //防禦力變化(%)
    public int Effect_AttackSpeed;          //攻速變化(%)
    public int Effect_MoveSpeed;            //移速變化(%)
    public string Effect_Sound;             //立即效果音效(API)
    public int Effect_Sound_Delay;          //立即效果音效延遲播放時間(毫秒)
    public int Buff_Weight;                 //Buff權重
    public int Buff_EffectTime;             //持續效果時間(毫秒)
    public string Buff_RoleColor;           //角色著色
    public string Buff_IconResID;           //讀取Icon資源路徑
    public int DOT_Type;                    //每次結算效果類型
    public int DOT_Interval;                //每次結算效果間隔時間(毫秒)
    public int DOT_Damage;                  //每次HP扣除量(-代表加HP)
    public string DOT_ResID;                //每次結算效果(API)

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

    /// <summary>
    /// Adds at most three names, in the order Missile_Sound, Touch_Sound, Effect_Sound; the list is
    /// not cleared and not checked for duplicates, so two fields naming the same sound add it
    /// twice, and a null list throws on Add.
    /// </summary>
    public void GetSoundResourceName(List<string> SoundResourceNames)
    {
        // Each field is filtered separately, so a blank Missile_Sound does not stop Touch_Sound or
        // Effect_Sound from being added.
        string sound = GetEffectSoundString(Missile_Sound);
        if (sound != null)
            SoundResourceNames.Add(sound);

        sound = GetEffectSoundString(Touch_Sound);
        if (sound != null)
            SoundResourceNames.Add(sound);

        sound = GetEffectSoundString(Effect_Sound);
        if (sound != null)
            SoundResourceNames.Add(sound);
    }

    /// <summary>
    /// Treats null, an empty string and the literal text "null" as no sound and returns null; the
    /// comparison is exact, so "NULL" or " null" pass through unchanged.
    /// </summary>
    private string GetEffectSoundString(string SoundString)
    {
        if (SoundString == null || SoundString.Length == 0 || SoundString == "null" )
            return null;

        return SoundString;
    }
}
