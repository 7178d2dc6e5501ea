/// <summary>
/// One zone chat message: sender ID and name, time and text.
/// </summary>
public class S_ZoneMessageData
{
    public int roleDBID;
    public string roleName;
    public System.DateTime CreateTime;
    public string content;
}
