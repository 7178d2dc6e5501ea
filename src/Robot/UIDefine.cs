/*
 * Defines UI enums for resource icon animations, scene themes, where an info panel appears, skill
 * sound kinds, displayed stat kinds, summon cost kinds and temple display modes. Each starts at
 * zero and ends in a Max one past its last value, which equals the count of members before it.
 */
using UnityEngine;

namespace Robot
{
    // 資源圖示動畫類型
    public enum ENUM_ResourceIconAnimateType
    {
        ENUM_ResourceIconAnimateType_1 = 0,
        ENUM_ResourceIconAnimateType_2 = 1,
        ENUM_ResourceIconAnimateType_3 = 2,
        ENUM_ResourceIconAnimateType_Max = 3
    }

    // 場景主題
    public enum ENUM_SceneTheme
    {
        /// <summary>
        /// None is zero, the default, so an unset theme reads as None rather than Default (1).
        /// </summary>
        ENUM_SceneTheme_None = 0,
        ENUM_SceneTheme_Default = 1,
        ENUM_SceneTheme_Combat = 2,
        ENUM_SceneTheme_Volcano = 3,
        ENUM_SceneTheme_Crystal = 4,
        ENUM_SceneTheme_Christmas = 5,
        ENUM_SceneTheme_Max = 6
    }

    // 資訊顯示方位
    public enum ENUM_ShowInfoPlaceOrientation
    {
        UP = 0,
        Right = 1,
        Down = 2,
        Left = 3,
        Original = 4,
        Max = 5
    }

    // 技能音效類型
    public enum ENUM_SkillSoundType
    {
        MissileSound = 0,
        TouchSound = 1,
        EffectSound = 2,
        Max = 3
    }

    // 能力值類型
    public enum ENUM_StatusType
    {
        HP = 0,
        Attack = 1,
        Defense = 2,
        Gold = 3,
        Soul = 4,
        Max = 5
    }

    // 召喚消耗類型
    public enum ENUM_SummonType
    {
        Soul = 0,
        Gem = 1,
        Ticket = 2,
        Max = 3
    }

    // 神殿顯示類型
    public enum ENUM_TempleShowType
    {
        Create = 0,
        Upgrade = 1,
        Max = 2
    }
}
