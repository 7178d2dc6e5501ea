/// <summary>
/// Holds the state of a visit to another player's base. StartReciveData raises the receiving flag
/// and resets the host role data and guild name and icons before the host's data arrives.
/// EndReciveData lowers the flag whatever its argument. StartVisit marks the visit as active and
/// moves to the visit scene. EndVisit clears both flags and the host data and sets
/// VisitToManageFlag to true before returning to the manage scene. Only VisitToManageFlag, the
/// guild fields, m_VisitFrom, m_TagIndex and m_GuildBaseData can be written from outside.
/// </summary>
public class VisitSystem
{
    bool m_BeginReciveDataFlag = false;
    bool m_VisitingFlag = false;
    bool m_VisitToManageFlag = false;

    C_RoleDataEx m_HostRoleData;              //拜訪的對象的角色資料
    string m_GuildName;                      //拜訪的對象的公會名稱
    int m_GuildIcon1;                        //拜訪的對象的公會Icon
    int m_GuildIcon2;                        //拜訪的對象的公會Icon
    int m_GuildIcon3;                        //拜訪的對象的公會Icon
    public ENUM_VISIT_FROM m_VisitFrom = new ENUM_VISIT_FROM();            //從哪裡進來的
    public int m_TagIndex;                   //拜訪目標選到的陣營
    public S_GuildBaseData m_GuildBaseData;           //拜訪的公會
    public bool BeginReciveDataFlag
    {
        get
        {
            return m_BeginReciveDataFlag;
        }
    }

    public bool Visiting
    {
        get
        {
            return m_VisitingFlag;
        }
    }

    public bool VisitToManageFlag
    {
        get
        {
            return m_VisitToManageFlag;
        }

        set
        {
            m_VisitToManageFlag = value;
        }
    }

    public C_RoleDataEx HostRoleData
    {
        get
        {
            return m_HostRoleData;
        }
    }

    public string GuildName
    {
        get
        {
            return m_GuildName;
        }

        set
        {
            m_GuildName = value;
        }
    }

    public int GuildIcon1
    {
        get
        {
            return m_GuildIcon1;
        }

        set
        {
            m_GuildIcon1 = value;
        }
    }

    public int GuildIcon2
    {
        get
        {
            return m_GuildIcon2;
        }

        set
        {
            m_GuildIcon2 = value;
        }
    }

    public int GuildIcon3
    {
        get
        {
            return m_GuildIcon3;
        }

        set
        {
            m_GuildIcon3 = value;
        }
    }

    public void StartReciveData()
    {
        m_BeginReciveDataFlag = true;

        m_HostRoleData = new C_RoleDataEx();
        m_GuildName = "";
        m_GuildIcon1 = 0;
        m_GuildIcon2 = 0;
        m_GuildIcon3 = 0;
    }

    public void EndReciveData(bool success)
    {
        m_BeginReciveDataFlag = false;
    }

    public void StartVisit()
    {
        m_VisitingFlag = true;
        Project2App.instance.TransferToVisitScene();
    }

    public void EndVisit()
    {
        m_VisitingFlag = false;
        m_BeginReciveDataFlag = false;
        m_HostRoleData = null;
        m_VisitToManageFlag = true;
        Project2App.instance.VisitToManageScene();
    }

}
