/// <summary>
/// Plain record of one guide entry: played flag, name, condition type and value, and IDs.
/// </summary>
public class UserGuideRecord
{
    public bool bPlayed;
    public string name;
    public ENUM_UserGuideType condType;
    public int cond;
    public int unitCheck;
    public int userGuideID;
    public int relativeGUID;
}
