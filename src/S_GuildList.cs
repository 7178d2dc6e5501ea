/// <summary>
/// Guild records: base info, members, messages, and a container that holds one base record with
/// lists of members and messages. The base record carries identity, chief, size, slogan, three
/// icons, a flag set created with all flags false, a join limit and progress values.
/// </summary>
public class S_GuildBaseData
{
    public int worldID;
    public int guildDBID;
    public uint guildPublicID;
    public string guildName;
    public int chiefRoleDBID;
    public string chiefRoleName;
    public System.DateTime createTime;
    public int memberSize;
    public string slogan;
    public int icon1;
    public int icon2;
    public int icon3;
    public S_GuildFlag guildFlag = new S_GuildFlag();
    public int joinLimit_PvpExp;
    public int lv;
    public int score;
    public int power;
    public int exp;
    public int chipA;
}

/// <summary>
/// One member: role identity, join and login times, title, score, bonus counts and one citizen's
/// stats.
/// </summary>
public class S_GuildMemberData
{
    public int roleDBID;
    public string roleName;
    public string openID;
    public System.DateTime joinTime;
    public System.DateTime lastLoginTime;
    public int gameLv;
    public int pvpExp;
    public Enum_MemberTitle title;
    public string country;
    public int score;
    public int mcBonus_Got;
    public int mcBonus_Can;
    public int citizenGUID;
    public int tmpID;
    public int normalLV;
    public int maxHP;
    public int attack;
    public int defense;
    public int quility_MaxHP;
    public int quility_Attack;
    public int quility_Defense;
}

/// <summary>
/// A guild message; shareCombatHistory starts null.
/// </summary>
public class S_GuildMessageData
{
    public int roleDBID;
    public System.DateTime CreateTime;
    public string content;
    public S_ShareCombatHistory shareCombatHistory;
}

public class S_GuildData
{
    private S_GuildBaseData baseData = new S_GuildBaseData();
    /// <summary>
    /// Both lists start empty, so they are never null on a new object.
    /// </summary>
    public System.Collections.Generic.List<S_GuildMemberData> memberData = new System.Collections.Generic.List<S_GuildMemberData>();
    public System.Collections.Generic.List<S_GuildMessageData> messageData = new System.Collections.Generic.List<S_GuildMessageData>();
}
