/*
 * Reply to RemoveBindOpenID; a non-success result is shown with its numeric code.
 */
using Robot;

public class JSONPG_StoC_RemoveBindOpenIDResult
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_RemoveBindOpenIDResult;
    public ENUM_RemoveBindOpenIDResult emResult;
}
