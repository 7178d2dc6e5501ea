/// <summary>
/// Message with PKID 2007 carrying a combat system type and a position.
/// </summary>
public class JSONPG_CtoS_UseGuildMercenary
{
    public int PKID = 2007;
    public ENUM_CombatSysType emCombatSysType;
    public int iPos;
}
