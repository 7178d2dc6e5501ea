/// <summary>
/// One replay key entry with a time, a type, a source ID, a text target ID and 2D spot and
/// direction values, and no PKID field.
/// </summary>
public class JSON_ReplayKeyData
{
    public float fTime;
    public int iType;
    public int iSourceID;
    public string strTargetID;
    public float fSpot_X;
    public float fSpot_Y;
    public float fDir_X;
    public float fDir_Y;
}
