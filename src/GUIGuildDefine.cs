/// <summary>
/// Guild flag limits: three flag types, three icon kinds and three frame kinds.
/// </summary>
public class GUIGuildDefine
{
    public const int FLAG_MAX_TYPE = 3;
    public const int FLAG_ICON_MAX_TYPE = 3;     //標記種類

    public const int FLAG_FRAME_MAX_TYPE = 3;    //邊框種類
}
