/*
 * Builds a new Color that keeps the red, green and blue channels of a given color and replaces
 * only its alpha.
 */
using UnityEngine;

namespace Robot
{
    //--------------------------
    // 全局默認顏色定義的，可以預定義一些固定使用的顏色在這讀取
    public class ColorDefine
    {
        public static Color SetColorAlpha( Color rColor, float fAlpha )
        {
            return new Color( rColor.r, rColor.g, rColor.b, fAlpha );    
        }

    }
}
