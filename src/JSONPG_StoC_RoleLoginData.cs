/// <summary>
/// Role identity reply passed unchanged to roleSystem.UpdateRoleSimpleData.
/// </summary>
public class JSONPG_StoC_RoleLoginData
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_RoleLoginData;
    public int iAccountDBID;
    public int iRoleDBID;
    public string strRoleName;
    public int iWorldID;
}
