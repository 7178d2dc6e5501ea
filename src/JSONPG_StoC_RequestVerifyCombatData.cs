/// <summary>
/// Message with PKID 2020 naming a unit by GUID, with a combat system type, a verify type and a
/// random check ID.
/// </summary>
public class JSONPG_StoC_RequestVerifyCombatData
{
    public int PKID = 2020;
    public ENUM_CombatSysType emCombatSysType;
    public ENUM_CombatVerifyType emType;
    public int iGUID;
    public int iRndCheckID;
}
