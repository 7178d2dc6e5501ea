/// <summary>
/// Reply pairing a completion result with the achievement type concerned.
/// </summary>
public class JSONPG_StoC_CompleteAchievementResult
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_CompleteAchievementResult;
    public ENUM_CompleteAchievementResult emResult;
    public ENUM_AchievementType emType;
}
