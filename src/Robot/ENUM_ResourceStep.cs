using UnityEngine;

namespace Robot
{
    // Resource更新的過程
    public enum ENUM_ResourceStep
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero value matches no step; Max is one past the last
        /// step.
        /// </summary>
        DownLoadDBF = 1,	// 下載最新DBF
        InitDBF = 2,	// 初始化DBF數據
        LoadUpdateResource = 3,	// 下載更新資料
        Max = 4			// 最多
    }
}
