/// <summary>
/// Reply pairing a reward-claim result with the achievement type concerned.
/// </summary>
public class JSONPG_StoC_GetAchievementRewardResult
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_GetAchievementRewardResult;
    public ENUM_GetAchievementRewardResult emResult;
    public ENUM_AchievementType emType;
}
