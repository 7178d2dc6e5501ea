/// <summary>
/// Request naming one achievement type, tagged by its own PKID.
/// </summary>
public class JSONPG_CtoS_GetAchievementReward
{
    public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_GetAchievementReward;
    public ENUM_AchievementType emType;
}
