/// <summary>
/// Value-type account record; init puts all eight fields back to the NULL account type, zero or an
/// empty string.
/// </summary>
public struct S_AccountData
{
    public ENUM_AccountType accountType;
    public int accountDBID;
    public string accountName;
    public uint supportCode;
    public string password;
    public string openID;
    public int maxRoleCount;
    public int roleSize;

    /// <summary>
    /// Because this is a struct, init resets only the copy it is called on, so call it on the
    /// variable or array element itself.
    /// </summary>
    public void init()
    {
        accountType = ENUM_AccountType.ENUM_AccountType_NULL;
        accountDBID = 0;
        accountName = "";
        supportCode = 0;
        password = "";
        openID = "";
        maxRoleCount = 0;
        roleSize = 0;
    }
};
