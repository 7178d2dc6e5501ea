/// <summary>
/// Account reply; the handler forwards every field to UpdateAccountData, and PVE accounts also
/// trigger two temporary setters.
/// </summary>
public class JSONPG_StoC_AccountData
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_AccountData;
    public int iAccountDBID;
    public ENUM_AccountType emAccountType;
    public string strAccountName;
    public uint uiSupportCode;
    public int iMaxRoleCount;
    public int iRoleSize;
    public int iMainPlayer; //0=非，1=是
}
