/*
 * Enumerates the four arrow directions of a tip sprite, numbered from zero.
 */
using UnityEngine;

namespace Robot
{
    /// <summary>
    /// 枚舉箭頭方向
    /// </summary>
    public enum ENUM_TipSpriteArrow
    {
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3,
    }
}
