/// <summary>
/// Request naming one achievement type, tagged by its PKID.
/// </summary>
public class JSONPG_CtoS_CompleteAchievement
{
    public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_CompleteAchievement;
    public ENUM_AchievementType emType;
}
