/// <summary>
/// Request carrying nothing but PKID; RemoveBindOpenID sends it.
/// </summary>
public class JSONPG_CtoS_RemoveBindOpenID
{
    public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_RemoveBindOpenID;
}
