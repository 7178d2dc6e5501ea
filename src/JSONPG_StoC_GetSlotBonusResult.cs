/// <summary>
/// Server reply to a slot bonus claim, carrying the result and reward index.
/// </summary>
public class JSONPG_StoC_GetSlotBonusResult
{
    public int PKID = 651;
    //emResult
    public ENUM_GetSlotBonusResult emResult;
    public int iIndex;
    
}
