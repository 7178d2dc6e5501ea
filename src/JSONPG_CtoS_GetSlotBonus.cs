/// <summary>
/// Client request to claim the slot bonus, packet ID 650.
/// </summary>
public class JSONPG_CtoS_GetSlotBonus
{
    public int PKID = 650;
}
