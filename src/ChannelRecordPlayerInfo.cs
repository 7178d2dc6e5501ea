/// <summary>
/// One side of a shared combat record as the channel windows show it: name, head picture, level,
/// PVP score and guild flag. A struct, so the windows fill it field by field.
/// </summary>
public struct ChannelRecordPlayerInfo
{
    public string roleName;
    public string openID;
    public int gameLv;
    public int pvpExp;
    public int guildIcon1;
    public int guildIcon2;
    public int guildIcon3;
    public string guildName;
}
