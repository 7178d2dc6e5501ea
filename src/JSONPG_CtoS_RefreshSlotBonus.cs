/// <summary>
/// Client request to refresh the slot bonus, packet ID 652.
/// </summary>
public class JSONPG_CtoS_RefreshSlotBonus
{
    public int PKID = 652;
}
