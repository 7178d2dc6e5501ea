/*
 * Builds the rows of guild screens: a shared combat record in the guild channel, a guild in the
 * search list, and a member in the member list. Each row is filled by SetData from server data and
 * reads the local role and guild state through Project2App.instance. Button handlers are hooked in
 * Start and act on fields stored by SetData, so SetData must run before a row is clicked. The
 * record row opens the combat record window. The list row sends a join request or opens guild
 * details. The member row passes the viewer's title and the member to a callback set after
 * SetData.
 */
using UnityEngine;
using System;

/// <summary>
/// Channel row for a shared battle; m_NameText, m_TitleText, m_MessageText, m_CreateTime and
/// UpdateTime are not declared here and come from cUI_ChannelBaseSlot.
/// </summary>
public class cUI_GuildChannelRecordSlot : cUI_ChannelBaseSlot
{
	public tk2dUIItem m_ShowRecordButton;
	public TextMesh m_AttackerName;
	public UserHeadPicture m_AttackerHeadPicture;
	public cUI_PvpExpIcon m_AttackerPvpIcon;
	public TMPro.TextMeshPro m_AttackerPvpScore;
	public TMPro.TextMeshPro m_AttackerLv;
	public GuildFlag m_AttackerGuildFlag;
	public TextMesh m_AttackerGuildName;
	public TextMesh m_DefenderName;
	public UserHeadPicture m_DefenderHeadPicture;
	public cUI_PvpExpIcon m_DefenderPvpIcon;
	public TMPro.TextMeshPro m_DefenderPvpScore;
	public TMPro.TextMeshPro m_DefenderLv;
	public GuildFlag m_DefenderGuildFlag;
	public TextMesh m_DefenderGuildName;
	
	private S_ShareCombatHistory m_ShareCombatHistory;
	
	private void Start()
	{
		m_ShowRecordButton.OnClickUIItem += OnClickShowRecordButton;
	}
	
	public void SetData(S_ShareCombatHistory recordData, int index)
	{
		// The sharer is looked up among members of the viewer's own guild. If not found, the
		// record's stored name is shown with an empty title.
		S_GuildMemberData memberData = Project2App.instance.m_GuildSystem.GetMemberData(Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID, recordData.iRoleDBID);
		if(memberData == null)
		{
			m_NameText.text = recordData.strRoleName;
			m_TitleText.text = "";
		}else{
			switch(memberData.title)
			{
				case Enum_MemberTitle.Enum_MemberTitle_Elder:	m_TitleText.text = GameDataDB.StrID(3515); break;
				case Enum_MemberTitle.Enum_MemberTitle_Chief:	m_TitleText.text = GameDataDB.StrID(3516); break;
				default:
					m_TitleText.text = ""; break;
			}

			// The name starts at the title's position and moves right by the title's rendered
			// width plus 10. With no title text the width is 0, so the name sits where the title
			// would be.
			Vector3 namePos = m_TitleText.transform.localPosition;
			Vector2 titleSize = m_TitleText.GetComponent<Renderer>().bounds.size;
			if(titleSize.x > 0)
				namePos.x += titleSize.x + 10;	//距離10px
			m_NameText.text = string.Format("{0}", memberData.roleName);
			m_NameText.transform.localPosition = namePos;
		}
		
		// The row's age is measured from the record's ShareTime.
		m_CreateTime = recordData.ShareTime;
		UpdateTime();
		
		ChannelRecordPlayerInfo attackerInfo;
		ChannelRecordPlayerInfo defenderInfo;
		
		// The sharer's side takes the viewer's own guild flag and name, while the rival side takes
		// the guild data stored in the battle record.
		attackerInfo.roleName = recordData.strRoleName;
        attackerInfo.openID = recordData.strOpenID;
        attackerInfo.gameLv = recordData.ComBatData.iGameLv;
        attackerInfo.pvpExp = recordData.ComBatData.iPvpExp;
        
		S_GuildBaseData guildData = Project2App.instance.m_GuildSystem.m_MyGuildData;
		attackerInfo.guildIcon1 = guildData.icon1;
		attackerInfo.guildIcon2 = guildData.icon2;
		attackerInfo.guildIcon3 = guildData.icon3;
		attackerInfo.guildName = guildData.guildName;

		defenderInfo.roleName = recordData.ComBatData.rivalRoleName;
        defenderInfo.openID = recordData.ComBatData.rivalOpenID;
        defenderInfo.gameLv = recordData.ComBatData.rivalGameLv;
        defenderInfo.pvpExp = recordData.ComBatData.rivalPvpExp;
		defenderInfo.guildIcon1 = recordData.ComBatData.rivalGuildIcon1;
		defenderInfo.guildIcon2 = recordData.ComBatData.rivalGuildIcon2;
		defenderInfo.guildIcon3 = recordData.ComBatData.rivalGuildIcon3;
		defenderInfo.guildName = recordData.ComBatData.rivalGuildName;
		
		// iType 1 puts the sharer on the attacker side. Any other value swaps the two sides, and
		// the message uses a different string ID in each case.
		if(recordData.iType == 1)
		{
			SetAttackerInfo(attackerInfo);
			SetDefenderInfo(defenderInfo);
			m_MessageText.text = string.Format(GameDataDB.StrID(4602), GameDataDB.StrID(2102));
		}else{
			SetAttackerInfo(defenderInfo);
			SetDefenderInfo(attackerInfo);
			m_MessageText.text = string.Format(GameDataDB.StrID(4602), GameDataDB.StrID(2101));
		}
        
		SetBgSprite(index);
		m_ShareCombatHistory = recordData;
	}
	
	/// <summary>
	/// Guild flag and name are shown only when the guild name is non-empty. Otherwise both are
	/// hidden, so a reused row shows no old guild.
	/// </summary>
	private void SetAttackerInfo(ChannelRecordPlayerInfo attackerInfo)
	{
		m_AttackerName.text = attackerInfo.roleName;
		m_AttackerHeadPicture.SetFacebookID(WelriNia.GetRealOpenID(attackerInfo.openID));
		m_AttackerPvpIcon.SetSpriteByExp(attackerInfo.pvpExp);
		m_AttackerPvpScore.text = attackerInfo.pvpExp.ToString();
		m_AttackerLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), attackerInfo.gameLv);
		if(!string.IsNullOrEmpty(attackerInfo.guildName))
		{
			m_AttackerGuildFlag.SetFlag(attackerInfo.guildIcon1, attackerInfo.guildIcon2, attackerInfo.guildIcon3);
			m_AttackerGuildName.text = attackerInfo.guildName;
			m_AttackerGuildFlag.gameObject.SetActive(true);
			m_AttackerGuildName.gameObject.SetActive(true);
		}else{
			m_AttackerGuildFlag.gameObject.SetActive(false);
			m_AttackerGuildName.gameObject.SetActive(false);			
		}
	}

	/// <summary>
	/// Same steps as SetAttackerInfo, applied to the defender widgets.
	/// </summary>
	private void SetDefenderInfo(ChannelRecordPlayerInfo defenderInfo)
	{
		m_DefenderName.text = defenderInfo.roleName;
		m_DefenderHeadPicture.SetFacebookID(WelriNia.GetRealOpenID(defenderInfo.openID));
		m_DefenderPvpIcon.SetSpriteByExp(defenderInfo.pvpExp);
		m_DefenderPvpScore.text = defenderInfo.pvpExp.ToString();
		m_DefenderLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), defenderInfo.gameLv);
		if(!string.IsNullOrEmpty(defenderInfo.guildName))
		{
			m_DefenderGuildFlag.SetFlag(defenderInfo.guildIcon1, defenderInfo.guildIcon2, defenderInfo.guildIcon3);
			m_DefenderGuildName.text = defenderInfo.guildName;
			m_DefenderGuildFlag.gameObject.SetActive(true);
			m_DefenderGuildName.gameObject.SetActive(true);
		}else{
			m_DefenderGuildFlag.gameObject.SetActive(false);
			m_DefenderGuildName.gameObject.SetActive(false);			
		}
	}
	
    /// <summary>
    /// Passes the record stored by the last SetData to the shared combat record window, setting its
    /// z to -220 before opening it.
    /// </summary>
    private void OnClickShowRecordButton(tk2dUIItem uiItem)
    {
    	Singleton<ChannelCombatRecordWindow>.instance.SetPositionZ(-220);
		Singleton<ChannelCombatRecordWindow>.instance.SetUI(m_ShareCombatHistory);
        Singleton<ChannelCombatRecordWindow>.instance.OpenEX();
    }
}

public class cUI_GuildListSlot : MonoBehaviour
{
	public GuildFlag m_GuildFlag;
	public TextMesh m_GuildNameText;
	public TextMesh m_MemberAmountText;
	public TextMesh m_TypeText;
	public TextMesh m_LimitationText;
	public TMPro.TextMeshPro m_ScoreText;
	public tk2dUIItem m_JoinButton;
	public tk2dSprite m_JoinButtonDisable;
	public tk2dUIItem m_ItemButton;

	/// <summary>
	/// Stays -1 until SetData. It is used for the join request, while m_publicDBID is used for the
	/// detail lookup.
	/// </summary>
	private int m_guildDBID = -1;
	private uint m_publicDBID;

	private void Start()
	{
		m_JoinButton.OnClickUIItem += OnClickJoinButton;
        m_ItemButton.OnClickUIItem += OnClickItemButton;
	}

	public void SetData(S_GuildBaseData guildData)
	{
		m_GuildNameText.text = guildData.guildName;
		// The member cap in the text is fixed at 20 and is not read from guildData.
		int mexMember = 20;
		m_MemberAmountText.text = string.Format(GameDataDB.StrID(3505), guildData.memberSize, mexMember);

		if(guildData.guildFlag.JoinOpen)
			m_TypeText.text = GameDataDB.StrID(3506) + GameDataDB.StrID(3508);
		else
			m_TypeText.text = GameDataDB.StrID(3506) + GameDataDB.StrID(3509);

		m_LimitationText.text = string.Format(GameDataDB.StrID(3507), guildData.joinLimit_PvpExp);
		m_GuildFlag.SetFlag(guildData.icon1, guildData.icon2, guildData.icon3);
        m_ScoreText.text = guildData.score.ToString();
		m_guildDBID = guildData.guildDBID;
        m_publicDBID = guildData.guildPublicID;

        // A positive guildDBID on the local role means it already belongs to a guild, so the join
        // button is disabled and its disabled sprite shown.
        if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
        	m_JoinButton.enabled = false;
        	m_JoinButtonDisable.gameObject.SetActive(true);
        }else{
        	m_JoinButton.enabled = true;
        	m_JoinButtonDisable.gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// Compares the role's join cooldown with UTC now plus the server correction. While the
	/// cooldown is still ahead, a message box shows the remaining time and no request is sent. For
	/// example, a cooldown ending at 10:30 with corrected now 10:00 shows 30 minutes.
	/// </summary>
	private void OnClickJoinButton(tk2dUIItem uiItem)
    {
        DateTime now = DateTime.UtcNow;
        now = WelriNia.DateTimeAddCorrectionTime(now);
        if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > now)
        {
            TimeSpan elapsedTimeSpan = Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD - now;
			string content = string.Format(GameDataDB.StrID(3531), WelriNia.TimeSpanToString(elapsedTimeSpan));
            Singleton<GUIMessageBox>.instance.Show(content, GameDataDB.StrID(3530), ENUM_MessageBoxType.OK);
            return;
        }

        // The wait overlay is shown and the guild name kept only when JoinGuild returns true. The
        // name is read from the label SetData filled.
        if(JsonSlot_Guild.JoinGuild(m_guildDBID))
        {
        	Singleton<GUIWaitServerResponse>.instance.Show();
        	Project2App.instance.m_GuildSystem.m_JoinGuildName = m_GuildNameText.text;
        }
    }
    
    /// <summary>
    /// Looks the guild up by public ID in the guild system's data and opens its detail view.
    /// </summary>
    private void OnClickItemButton(tk2dUIItem uiItem)
    {
        S_GuildBaseData guildData = Project2App.instance.m_GuildSystem.SearchGuildData(m_publicDBID);
		Singleton<GUIGuildMenu>.instance.ShowGuildDetail(guildData);
    }
}

public class cUI_GuildMemberListSlot : MonoBehaviour
{
	public tk2dSlicedSprite m_SlotBG;
	public TMPro.TextMeshPro m_IndexText;
	public TextMesh m_MemberNameText;
	public TextMesh m_PositionText;
	public TextMesh m_LendMercenaryText;
	public TextMesh m_BorrowMercenaryText;
    public TextMesh m_LastLoginTitle;
	public TextMesh m_LastLoginTimeText;
	public cUI_PvpExpIcon m_PvpExpIcon;
	public TMPro.TextMeshPro m_ScoreText;
	public tk2dUIItem m_ItemButton;
    public PlayerSimpleInfo m_playerSimpleInfo;

    private S_GuildMemberData m_MemberData;
    private System.Action<Enum_MemberTitle, S_GuildMemberData, Vector3> m_Callback;

    private int m_guildDBID = -1;
    private uint m_publicDBID;

    protected virtual void Awake()
    {
        m_LastLoginTitle.text = GameDataDB.StrID(3578);
    }

    private void Start()
	{
        m_ItemButton.OnClickUIItem += OnClickItemButton;
	}

	public void SetData(S_GuildMemberData memberData, int index)
	{
        m_MemberData = memberData;

        // The local player's own row gets a different background sprite.
        if(memberData.roleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
            m_SlotBG.SetSprite("SortListBG_2");
        else
            m_SlotBG.SetSprite("SortListBG");
        
        // The index arrives zero-based and is shown from 1.
        index ++;
		m_IndexText.text = index.ToString();
		m_MemberNameText.text = memberData.roleName;
        m_playerSimpleInfo.SetData(memberData.gameLv, memberData.openID, memberData.country);
        switch(memberData.title)
        {
            case Enum_MemberTitle.Enum_MemberTitle_Member: m_PositionText.text = GameDataDB.StrID(3514); break;
            case Enum_MemberTitle.Enum_MemberTitle_Elder:  m_PositionText.text = GameDataDB.StrID(3515); break;
            case Enum_MemberTitle.Enum_MemberTitle_Chief:  m_PositionText.text = GameDataDB.StrID(3516); break;
        }
        
		// Lend and borrow counts are always shown as 0 after their labels.
		m_LendMercenaryText.text = GameDataDB.StrID(3517) + "0";
		m_BorrowMercenaryText.text = GameDataDB.StrID(3518) + "0";
        // Last login is shown as the time elapsed since then, followed by a suffix string.
        TimeSpan lastLoginTimeSpan = WelriNia.ElapsedTime(memberData.lastLoginTime);
		m_LastLoginTimeText.text = WelriNia.TimeSpanToString(lastLoginTimeSpan) + " " + GameDataDB.StrID(2106);
		m_PvpExpIcon.SetSpriteByExp(memberData.pvpExp);
        m_ScoreText.text = memberData.pvpExp.ToString();

        // SetData clears any callback, so SetCallback must be called after each SetData for clicks
        // to do anything.
        m_Callback = null;
	}

    public void SetCallback(Action<Enum_MemberTitle, S_GuildMemberData, Vector3> callback)
    {
        m_Callback = callback;
    }
    
    /// <summary>
    /// The tip position is 325 units left of the row. The callback gets the viewer's own title (or
    /// NonMember when the guild system has no member data for the viewer), the clicked member, and
    /// that position.
    /// </summary>
    private void OnClickItemButton(tk2dUIItem uiItem)
    {
        if(m_Callback != null)
        {
            Vector3 tipPos = this.transform.position;
            tipPos.x -= 325f;

            if(Project2App.instance.m_GuildSystem.m_MyMemberData != null)
            {
                m_Callback(Project2App.instance.m_GuildSystem.m_MyMemberData.title, m_MemberData, tipPos);
            }else{
                m_Callback(Enum_MemberTitle.Enum_MemberTitle_NonMember, m_MemberData, tipPos);
            }
        }
    }
}
