/*
 * Scrolling guild-member list built on DynamicListController, plus the actions of the member
 * command popup. SetMemberList keeps a reference to the source list. SortData copies it into
 * m_DisplayData and sorts it by PvP experience, and the list overrides read rows and their count
 * from that copy. Clicking a slot picks a command set from both players' titles, shows the popup
 * and remembers the member in m_SelectedMemberData, which each popup action then targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Robot;

[Serializable]
public class MemberDynamicListController : DynamicListController
{
	public tk2dSprite			m_ArrowTop;
	public tk2dSprite			m_ArrowBottom;
	public GUIGuildMemberCommand m_GuildMemberCommand;


	List<S_GuildMemberData> m_MemberListToShow;
	/// <summary>
	/// Sorted copy that the rows index into; sorting it leaves the source list's order untouched.
	/// </summary>
	List<S_GuildMemberData> m_DisplayData = new List<S_GuildMemberData>();

	S_GuildMemberData m_SelectedMemberData;

	public int m_NowClickID { get; private set; }

	/// <summary>
	/// Earliest UTC time at which a new promote or demote may be sent. Starting at construction
	/// time means there is no initial wait.
	/// </summary>
	System.DateTime m_CDTime;

	// Constructor
	public MemberDynamicListController()
	{
		m_NowClickID = 0;
		m_CDTime = System.DateTime.UtcNow;
	}

	public void InitGuildCommandButton()
	{
		m_GuildMemberCommand.m_VisitButton.OnClickUIItem += OnClickVisitButton;
		m_GuildMemberCommand.m_KickOutButton.OnClickUIItem += OnKickOutButtonClick;
		m_GuildMemberCommand.m_PromoteButton.OnClickUIItem += OnPromoteButtonClick;
		m_GuildMemberCommand.m_DemoteButton.OnClickUIItem += OnDemoteButtonClick;
		m_GuildMemberCommand.m_PracticeButton.OnClickUIItem += OnPracticeButtonClick;
	}
	#region IList virtual function

	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		cUI_GuildMemberListSlot slot = contentRoot.gameObject.GetComponent<cUI_GuildMemberListSlot>();
		// itemId indexes m_DisplayData, so it must be below GetDisplayDataCount.
		slot.SetData(m_DisplayData[itemId], itemId);
		slot.SetCallback(ClickSlotCallback);
	}

	protected override void ClearListObject(Transform contentRoot)
	{
		base.ClearListObject(contentRoot);
	}

	public override void UpdateListGraphics()
	{
		base.UpdateListGraphics();

		m_ArrowTop		.gameObject.SetActive(true);
		m_ArrowBottom	.gameObject.SetActive(true);

		// Both arrows start visible and both hide if the content fits. Otherwise the top arrow
		// hides at a scroll value of 0 or less and the bottom arrow at 1 or more; a value of 0.5
		// keeps both.
		if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
		{
			m_ArrowTop		.gameObject.SetActive(false);
			m_ArrowBottom	.gameObject.SetActive(false);
			return;
		}

		if (m_ScrollableArea.Value <= 0.0f)
		{
			m_ArrowTop.gameObject.SetActive(false);
			return;
		}

		if (m_ScrollableArea.Value >= 1.0f)
		{
			m_ArrowBottom.gameObject.SetActive(false);
		}
	}

	public override int GetDisplayDataCount()
	{
		return m_DisplayData.Count;
	}

	#endregion

	public void InitMemberList()
	{
		// Clears only the displayed rows; the source list reference stays until SetMemberList
		// replaces it.
		m_DisplayData.Clear();
	}

	public void SetMemberList(List<S_GuildMemberData> memberList)
	{
		m_MemberListToShow = memberList;
	}

	public void SortData()
	{
		m_DisplayData.Clear();

		// SetMemberList must have been called first, because the source list is enumerated here.
		foreach (S_GuildMemberData memberData in m_MemberListToShow)
		{
			m_DisplayData.Add(memberData);
		}

		WelriNia.InsertionSort(m_DisplayData, Compare);
	}

	public void ClickSlotCallback(Enum_MemberTitle myTitle, S_GuildMemberData memberData, Vector3 pos)
	{
		// Clicking one's own row does nothing.
		if (Project2App.instance.roleSystem.GetRoleData().roleDBID == memberData.roleDBID)
		{
			return;
		}

		// NOT_MEMBER is kept when the player has no guild or the target's guild differs. Titles
		// then compare by enum order: an elder clicking an elder gets SAME_TITLE, while a chief
		// clicking an elder gets CHIEF_TO_ELDER.
		ENU_GUILD_MEMBER_COMMAND commandType = ENU_GUILD_MEMBER_COMMAND.NOT_MEMBER;
		m_SelectedMemberData = memberData;

		if (Project2App.instance.m_GuildSystem.m_MyGuildData == null)
		{
			commandType = ENU_GUILD_MEMBER_COMMAND.NOT_MEMBER;
		}
		else if (Project2App.instance.m_GuildSystem.GetGuildDBIDByRoleDBID(memberData.roleDBID) != Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID)
		{
			commandType = ENU_GUILD_MEMBER_COMMAND.NOT_MEMBER;
		}
		else if (myTitle <= 0 || myTitle <= memberData.title)
		{
			commandType = ENU_GUILD_MEMBER_COMMAND.SAME_TITLE;
		}
		else if (myTitle == Enum_MemberTitle.Enum_MemberTitle_Elder)
		{
			commandType = ENU_GUILD_MEMBER_COMMAND.ELDER_TO_MEMBER;
		}
		else if (myTitle == Enum_MemberTitle.Enum_MemberTitle_Chief)
		{
			if (memberData.title == 0)
			{
				commandType = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_MEMBER;
			}
			else
			{
				commandType = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_ELDER;
			}
		}

		if (m_GuildMemberCommand != null && memberData != null)
		{
			m_GuildMemberCommand.ShowByType(commandType, pos);
		}
	}

	public void OnClickVisitButton(tk2dUIItem uiItem)
	{
		// Once the visit request is sent, the guild origin and the guild menu's current tab index
		// are stored in the visit system, and the guild menu is removed from GUIRoot's open list.
		if (JsonSlot_Farm.VisitSomeone(m_SelectedMemberData.roleDBID, ""))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
			Project2App.instance.m_VisitSystem.m_VisitFrom = ENUM_VISIT_FROM.GUILD;
			Project2App.instance.m_VisitSystem.m_TagIndex = Singleton<GUIGuildMenu>.instance.m_ToggleButtonGroupTag.SelectedIndex;

			Singleton<GUIRoot>.instance.RemoveOpenUI(Singleton<GUIGuildMenu>.instance);
		}
	}

	public void OnKickOutButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3547));
		Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3548), m_SelectedMemberData.roleName));
		// Kicking goes through a confirmation box; only OK sends the leave request for the
		// selected member.
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(KickOutConfirmed);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	public void KickOutConfirmed(tk2dUIItem uiItem)
	{
		if (JsonSlot_Guild.LeaveGuild(m_SelectedMemberData.roleDBID))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}

	public void OnPromoteButtonClick(tk2dUIItem uiItem)
	{
		Enum_MemberTitle title = m_SelectedMemberData.title;

		if (m_CDTime > System.DateTime.UtcNow)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
			return;
		}

		// This check runs before the title switch, so while the elder count is 5 or more no
		// promotion is sent, Elder to Chief included.
		if (Project2App.instance.m_GuildSystem.GetMyGuildElderCount() >= 5)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3567), GameDataDB.StrID(3566), ENUM_MessageBoxType.OK);
			return;
		}

		switch (title)
		{
		case Enum_MemberTitle.Enum_MemberTitle_Member:
			title = Enum_MemberTitle.Enum_MemberTitle_Elder;
			break;
		case Enum_MemberTitle.Enum_MemberTitle_Elder:
			title = Enum_MemberTitle.Enum_MemberTitle_Chief;
			break;
		default:
			WelriNia.DebugErrorLogForUnityEditor("OnPromoteButtonClick - title is wrong!!");
			break;
		}

		// Titles other than Member and Elder stay unchanged, so no request is sent for them.
		if (title != m_SelectedMemberData.title)
		{
			if (JsonSlot_Guild.SetMemberTitle(m_SelectedMemberData.roleDBID, title))
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
				// A sent request starts the two-second cooldown. If the request is sent at time T,
				// promote or demote clicks before T plus 2000 ms show a message box instead.
				m_CDTime = System.DateTime.UtcNow;
				m_CDTime = m_CDTime.AddMilliseconds(2000);
			}
		}
	}

	public void OnDemoteButtonClick(tk2dUIItem uiItem)
	{
		Enum_MemberTitle title = m_SelectedMemberData.title;
		System.DateTime dtNow = System.DateTime.UtcNow;

		if (m_CDTime > dtNow)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
			return;
		}

		switch (title)
		{
		// Only Elder maps to a lower title; any other title is logged.
		case Enum_MemberTitle.Enum_MemberTitle_Elder:
			title = Enum_MemberTitle.Enum_MemberTitle_Member;
			break;
		default:
			WelriNia.DebugErrorLogForUnityEditor("OnDemoteButtonClick - title is wrong!!");
			break;
		}

		if (JsonSlot_Guild.SetMemberTitle(m_SelectedMemberData.roleDBID, title))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
			m_CDTime = System.DateTime.UtcNow;
			m_CDTime = m_CDTime.AddMilliseconds(2000);
		}
	}

	public void OnPracticeButtonClick(tk2dUIItem uiItem)
	{
		// At least one practice item is needed; otherwise a message box is shown and no combat is
		// prepared.
		if (!Project2App.instance.roleSystem.GetRoleData().CheckItemEnough(GameDefine.TMP_IM_PVPPRACTICE_ID, 1))
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1901), GameDataDB.StrID(1902), ENUM_MessageBoxType.OK);
			return;
		}

		JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice, -1, m_SelectedMemberData.roleDBID, 0, 0, false);
	}

	public int Compare(S_GuildMemberData x, S_GuildMemberData y)
	{
		int iResult = 0;

		int xValue = 0;
		int yValue = 0;

		// If either side is null, both values stay 0 and the result is 0.
		if (x != null && x != null && y != null && y != null)
		{
			xValue = x.pvpExp;
			yValue = y.pvpExp;
		}
		// Sorts in descending order of pvpExp: x = 300 and y = 100 give -1, so x sorts first.
		if (xValue > yValue) { iResult = -1; }
		else if (xValue < yValue) { iResult = 1; }
		else { iResult = 0; }

		return iResult;
	}
}
