using UnityEngine;

namespace Robot
{
    // Resource 資料型態。開發版本、產品版本
    public enum ENUM_ResourceType
    {
        /// <summary>
        /// Zero is the default, so an unset field reads as Developer.
        /// </summary>
        Developer = 0,
        RunTime = 1,
        // The developer build loads everything from Resources.
        InResource = Developer
    }
}
