using MsgPack;

namespace Robot
{
    /// <summary>
    /// 排行榜 Tag
    /// </summary>
    public enum ENUM_RANK_TAG_TYPE
    {
        // 伺服器排行榜 Local
        SERVER = 0,
        // 好友排行榜 Local
        FRIENDS = 1,
        // 錦標賽排行榜 Local (未完成)
        NOT_READY = 2,
        // 全服排行榜
        GLOBAL = 2,
        // 公會排行榜 Local
        GUILD = 3,
        // 結束 
        END = 4,
    }
}
