/*
 * Shows one guild's profile (flag, name, hex public ID, level, member count, join rule and slogan)
 * together with its member list and a join request. SetUIData fills the texts and stores the guild
 * in the visit system. GetMemberList then reuses the guild system's cached members when their
 * count matches memberSize; otherwise it clears the cache and asks the server.
 * GetMemberListSuccess sorts and redraws the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildDetail : MonoBehaviour 
{
	public tk2dSprite m_Flag;
	public tk2dSprite m_FlagIcon;
	public tk2dSprite m_FlagFrame;
	public TextMesh m_GuildName;
	public TextMesh m_GuildID;
	public TextMesh m_LvExp;
	public TextMesh m_MemberAmountText;

	public TextMesh m_TypeText;
	public TextMesh m_LimitationText;

	public TextMesh m_Description;
	public SmartTextMesh m_DesTextMesh;

	public tk2dUIItem m_BackButton;
	public tk2dUIItem m_JoinButton;
	public tk2dSprite m_JoinButtonDisable;

	public GUIGuildMemberCommand m_GuildMemberCommand;

	S_GuildBaseData m_GuildBaseData;

	int m_guildDBID = -1;

	public MemberDynamicListController m_MemberListController;

	/// <summary>
	/// The list and the command-popup buttons are wired once here; InitMemberList only resets the
	/// data.
	/// </summary>
	protected virtual void Awake()
	{
		m_MemberListController.InitMemberList();
		m_MemberListController.CreateListGraphics();

		m_MemberListController.InitGuildCommandButton();

		m_BackButton.OnClickUIItem += OnBackButtonClick;
		m_JoinButton.OnClickUIItem += OnJoinButtonClick;
	}

	void Start()
	{
	}

	/// <summary>
	/// Subscribing on enable and unsubscribing on disable keeps exactly one scroll handler while
	/// the panel is active.
	/// </summary>
	void OnEnable()
	{
		// scroll the list when dragging
		m_MemberListController.m_ScrollableArea.OnScroll += m_MemberListController.OnScroll;
	}

	void OnDisable()
	{
		// scroll the list when dragging
		m_MemberListController.m_ScrollableArea.OnScroll -= m_MemberListController.OnScroll;
	}

	void Update()
	{
		// A left click anywhere outside the open command popup's buttons hides the popup.
		if (	m_GuildMemberCommand.GetShow()
			&&	Input.GetKeyDown(KeyCode.Mouse0)
			&&	!m_GuildMemberCommand.IfClickOnButton(Input.mousePosition)
			)
		{
			m_GuildMemberCommand.SetHide();
		}
	}

	public void InitMemberList()
	{
		m_MemberListController.InitMemberList();
		m_MemberListController.UpdateListGraphics();
		m_MemberListController.RefreshAllListObject();
	}

	public void SetUIData(S_GuildBaseData guildData)
	{
		m_Flag.SetSprite(string.Format("Flag_T{0}_BG", guildData.icon1));
		m_FlagFrame.SetSprite(string.Format("Flag_T{0}_Frame", guildData.icon2));
		m_FlagIcon.SetSprite(string.Format("Flag_T{0}_Icon", guildData.icon3));

		m_GuildName.text = guildData.guildName;
		// The public ID is shown in uppercase hex after a label; for example, 255 becomes FF.
		m_GuildID.text = GameDataDB.StrID(3553) + guildData.guildPublicID.ToString("X");
		m_LvExp.text = string.Format(GameDataDB.StrID(3513), guildData.lv, guildData.exp);
		m_MemberAmountText.text = string.Format(GameDataDB.StrID(3511), guildData.memberSize, 20);

		if (guildData.guildFlag.JoinOpen)
		{
			m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3508);
		}
		else
		{
			m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3509);
		}

		m_LimitationText.text = string.Format(GameDataDB.StrID(3507), guildData.joinLimit_PvpExp);
		m_DesTextMesh.UnwrappedText = guildData.slogan;
		m_DesTextMesh.NeedsLayout = true;

		m_guildDBID = guildData.guildDBID;

		// A player whose own guildDBID is above 0 gets a disabled join button, with its overlay
		// shown.
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
		{
			m_JoinButton.enabled = false;
			m_JoinButtonDisable.gameObject.SetActive(true);
		}
		else
		{
			m_JoinButton.enabled = true;
			m_JoinButtonDisable.gameObject.SetActive(false);
		}

		Project2App.instance.m_VisitSystem.m_GuildBaseData = guildData;

		GetMemberList(guildData);
	}

	void GetMemberList(S_GuildBaseData guildData)
	{
		List<S_GuildMemberData> memberList;

		memberList = Project2App.instance.m_GuildSystem.GetMemberList(guildData.guildDBID);
		m_MemberListController.SetMemberList(memberList);

		// When the cached count differs from memberSize, the cache is cleared and a fetch is
		// requested. The wait screen appears only if the request call returns true, and the list
		// is not sorted or redrawn here.
		if (memberList.Count != guildData.memberSize)
		{
			Project2App.instance.m_GuildSystem.ClearMemberList(guildData.guildDBID);

			if (JsonSlot_Guild.GetGuildMemberData(guildData.guildDBID))
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
			}
		}
		else
		{
			GetMemberListSuccess();
		}
	}

	void OnBackButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIGuildMenu>.instance.ShowGuildList();
	}

	void OnJoinButtonClick(tk2dUIItem uiItem)
	{
		System.DateTime dtTargetTime = System.DateTime.UtcNow;

		dtTargetTime = WelriNia.DateTimeAddCorrectionTime(dtTargetTime);

		// If the join cooldown is still in the future, the time left until it, measured from the
		// corrected current time, is shown and no request is sent.
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > System.DateTime.UtcNow)
		{
			System.TimeSpan cdTimeSpan = Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD - dtTargetTime; 
			string strText = string.Format(GameDataDB.StrID(3531), WelriNia.TimeSpanToString(cdTimeSpan));
			Singleton<GUIMessageBox>.instance.Show(strText, GameDataDB.StrID(3530), ENUM_MessageBoxType.OK);
			return;
		}

		// Once the request is sent, the wait screen is shown and the guild's displayed name is
		// handed to the guild system.
		if (JsonSlot_Guild.JoinGuild(m_guildDBID))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
			Project2App.instance.m_GuildSystem.m_JoinGuildName = this.m_GuildName.text;
		}
	}

	public void GetMemberListSuccess() 
	{
		// Sorts by PvP experience, highest first, before the visible rows are rebuilt.
		m_MemberListController.SortData();
		m_MemberListController.UpdateListGraphics();
		m_MemberListController.RefreshAllListObject();
	}
}
