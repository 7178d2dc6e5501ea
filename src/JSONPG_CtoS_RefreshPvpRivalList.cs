/// <summary>
/// Message with PKID 2100 and no other fields, so the packet number alone is the content.
/// </summary>
public class JSONPG_CtoS_RefreshPvpRivalList
{
    public int PKID = 2100;
}
