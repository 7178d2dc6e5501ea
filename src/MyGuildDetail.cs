/*
 * Shows the player's own guild. SetUIData fills the labels from an S_GuildBaseData, shows the edit
 * and disband buttons according to the local member's title, and then loads the member list either
 * from the guild system's cache or by a server request. Button clicks open confirmation boxes
 * whose OK handlers send disband or leave requests. The public Success methods then clear or
 * refresh the shared guild state in Project2App and GUIGuildMenu. Awake is the only caller here of
 * CreateListGraphics; later redraws go through UpdateListGraphics and RefreshAllListObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyGuildDetail : MonoBehaviour
{
	public GuildFlag m_GuildFlag;
	public TextMesh m_GuildName;
	public TextMesh m_GuildID;
	public TextMesh m_LvExp;
	public TextMesh m_MemberAmountText;
	public TextMesh m_TypeText;
	public TextMesh m_LimitationText;
	public TextMesh m_Description;
	public SmartTextMesh m_DesTextMesh;
	public tk2dUIItem m_EditGuildButton;
	public tk2dUIItem m_DismissGuildButton;
	public tk2dUIItem m_ResignGuildButton;
	public GUIGuildMemberCommand m_GuildMemberCommand;
	public MemberDynamicListController m_MemberListController;

	private int m_guildDBID = -1;
	
	/// <summary>
	/// The member list controller is set up before the buttons are hooked, and these handlers are
	/// attached once for the object's lifetime.
	/// </summary>
	protected virtual void Awake()
	{
		// init list
		m_MemberListController.InitMemberList();
		m_MemberListController.CreateListGraphics();
		m_MemberListController.InitGuildCommandButton();

		// Buttons
		m_EditGuildButton.OnClickUIItem += OnEditGuildButtonClick;
		m_DismissGuildButton.OnClickUIItem += OnDismissGuildButtonClick;
		m_ResignGuildButton.OnClickUIItem += OnResignGuildButtonClick;
	}

	// Use this for initialization
	void Start () 
	{ 
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 點擊指令以外的地方，隱藏指令
		if (m_GuildMemberCommand.GetShow() && Input.GetKeyDown(KeyCode.Mouse0) && 
		    !m_GuildMemberCommand.IfClickOnButton(Input.mousePosition))
		{
			m_GuildMemberCommand.SetHide();
		}
	}

	/// <summary>
	/// The scroll handler is attached every time the object becomes active, not once like the
	/// button handlers in Awake.
	/// </summary>
	void OnEnable()
	{
		// add scroll event
		m_MemberListController.m_ScrollableArea.OnScroll += m_MemberListController.OnScroll;
	}
	
	/// <summary>
	/// Rebuilds the list data and redraws every row without sorting, unlike GetMemberListSuccess.
	/// </summary>
	public void InitMemberList()
	{
		m_MemberListController.InitMemberList();
		m_MemberListController.UpdateListGraphics();
		m_MemberListController.RefreshAllListObject();
	}
	
	public void SetUIData(S_GuildBaseData guildData)
	{
		m_GuildFlag.SetFlag(guildData.icon1, guildData.icon2, guildData.icon3);
		m_GuildName.text = guildData.guildName;
		// The public ID is appended in uppercase hexadecimal, so 255 appears as FF.
		m_GuildID.text = GameDataDB.StrID(3553) + guildData.guildPublicID.ToString("X");
		m_LvExp.text = string.Format(GameDataDB.StrID(3513), guildData.lv, guildData.exp);
		// memberSize and the constant 20 fill the two placeholders of the format string.
		m_MemberAmountText.text = string.Format(GameDataDB.StrID(3511), guildData.memberSize, 20);
		// JoinOpen only chooses which of two strings follows the shared prefix string.
		if (guildData.guildFlag.JoinOpen)
		{
			m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3508);
		}
		else
		{
			m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3509);
		}
		m_LimitationText.text = string.Format(GameDataDB.StrID(3507), guildData.joinLimit_PvpExp);
		// 宣言
		m_DesTextMesh.UnwrappedText = guildData.slogan;
		m_DesTextMesh.NeedsLayout = true;
		m_guildDBID = guildData.guildDBID;

		// hide all button first, show when permission
		m_EditGuildButton.gameObject.SetActive(false);
		// Both buttons start hidden so that a refresh after a title change removes buttons the
		// member may no longer use; the resign button is not touched here.
		m_DismissGuildButton.gameObject.SetActive(false);

		// DO NOT use OK button for special permission check
		switch (Project2App.instance.m_GuildSystem.m_MyMemberData.title)
		{
		// Elders get only the edit button, chiefs get edit and disband, and any other title leaves
		// both hidden.
		case Enum_MemberTitle.Enum_MemberTitle_Elder:
			m_EditGuildButton.gameObject.SetActive(true);
			break;
		case Enum_MemberTitle.Enum_MemberTitle_Chief:
			m_EditGuildButton.gameObject.SetActive(true);
			m_DismissGuildButton.gameObject.SetActive(true);
			break;
		}

		GetMemberList(guildData);
	}
	
	/// <summary>
	/// The cached list goes to the controller straight away, and its size is then compared with
	/// memberSize. For example, 18 cached members against memberSize 19 clears the cache and
	/// requests the list again, while 19 against 19 sorts and draws the cache at once.
	/// </summary>
	private void GetMemberList(S_GuildBaseData guildData)
	{
		List<S_GuildMemberData> tmpList = Project2App.instance.m_GuildSystem.GetMemberList(guildData.guildDBID);
		m_MemberListController.SetMemberList(tmpList);

		// get member list from server each time
		if (tmpList.Count != guildData.memberSize)
		{
			Project2App.instance.m_GuildSystem.ClearMemberList(guildData.guildDBID);
			// The wait box is shown only when the request call returns true.
			if (JsonSlot_Guild.GetGuildMemberData(guildData.guildDBID))
				Singleton<GUIWaitServerResponse>.instance.Show();
		}
		else
		{
			GetMemberListSuccess();
		}
	}
	
	// ==========================================================
	// Button Event
	// ==========================================================
	// Edit Button (Chief & Elder)
	private void OnEditGuildButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIGuildMenu>.instance.ShowEditGuild();
	}
	
	// Disband Button (Chief)
	private void OnDismissGuildButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3543));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3544));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(DismissGuildConfirmed);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	// Confirmed Disband Button 
	public void DismissGuildConfirmed(tk2dUIItem uiItem)
	{
		// The chief title is checked again at confirm time, not only when the button was shown,
		// and the wait box opens only if the disband request call returns true.
		if (Project2App.instance.m_GuildSystem.m_MyMemberData.title == Enum_MemberTitle.Enum_MemberTitle_Chief &&
		    JsonSlot_Guild.DismissGuild())
			Singleton<GUIWaitServerResponse>.instance.Show();
	}
	
	// Resign Button
	private void OnResignGuildButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3545));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3546));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(ResignGuildConfirmed);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	// ==========================================================
	// Json Callback
	// ==========================================================
	public void ResignGuildConfirmed(tk2dUIItem uiItem)
	{
		// A role guildDBID of 0 is the no-guild value the success handlers write, so leaving is
		// requested only while the role still records a guild.
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID != 0 &&
		    JsonSlot_Guild.LeaveGuild(Project2App.instance.roleSystem.GetRoleData().roleDBID))
			Singleton<GUIWaitServerResponse>.instance.Show();
	}
	
	// JsonSlot Get
	public void GetMemberListSuccess()
	{
		// Sorts before drawing; GetMemberList calls this directly when the cached size already
		// matches.
		m_MemberListController.SortData();
		m_MemberListController.UpdateListGraphics();
		m_MemberListController.RefreshAllListObject();
	}
	
	// JsonSlot Disband
	public void DismissGuildSuccess()
	{
		Project2App tmpApp = Project2App.instance;
		// The member is removed from the cached list first, because this call reads m_MyMemberData
		// and m_MyGuildData, which the following steps set to null.
		tmpApp.m_GuildSystem.RemoveMemberList(tmpApp.m_GuildSystem.m_MyMemberData.roleDBID, tmpApp.m_GuildSystem.m_MyGuildData.guildDBID);
		
		// clear guild info
		tmpApp.roleSystem.UpdateRoleGuildDBID(0);
		// With guildDBID at 0 and both guild records null, the player is in the no-guild state
		// that ResignGuildConfirmed checks for.
		tmpApp.m_GuildSystem.SetMyGuildData(null);
		tmpApp.m_GuildSystem.SetMyMemberData(null);
		
		// update list info
		Singleton<GUIGuildMenu>.instance.m_SearchGuildList.m_GuildListController.RefreshAllListObject();
		// Tag titles are rebuilt for the no-guild state before switching to the guild list tab.
		Singleton<GUIGuildMenu>.instance.InitToogleTagTitle();
		// switch tag
		Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_LIST);
	}
	
	// JsonSlot Leave
	public void ResignGuildSuccess()
	{
		// Same teardown as DismissGuildSuccess, in the same order for the same reason, followed by
		// GUIHUD.InitSelfGuildMsg.
		Project2App tmpApp = Project2App.instance;
		tmpApp.m_GuildSystem.RemoveMemberList(tmpApp.m_GuildSystem.m_MyMemberData.roleDBID, tmpApp.m_GuildSystem.m_MyGuildData.guildDBID);
		
		// clear guild info
		tmpApp.roleSystem.UpdateRoleGuildDBID(0);
		tmpApp.m_GuildSystem.SetMyGuildData(null);
		tmpApp.m_GuildSystem.SetMyMemberData(null);
		
		// update list info
		Singleton<GUIGuildMenu>.instance.m_SearchGuildList.m_GuildListController.RefreshAllListObject();
		Singleton<GUIGuildMenu>.instance.InitToogleTagTitle();
		// switch tag
		Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_LIST);
		// update HUD
		GUIHUD.instance.InitSelfGuildMsg();
	}
	
	// JsonSlot KickOut
	public void KickOutMemberSuccess()
	{
		// Re-running SetUIData with the stored guild data redraws the labels, re-evaluates the
		// buttons and refetches the member list if the cached size no longer matches memberSize.
		SetUIData(Project2App.instance.m_GuildSystem.m_MyGuildData);
		m_MemberListController.RefreshAllListObject();
	}
	
	// JsonSlot SetMemberTitle
	public void SetMemberTitleSuccess()
	{
		// Same refresh as KickOutMemberSuccess, so the edit and disband buttons follow the local
		// member's current title.
		SetUIData(Project2App.instance.m_GuildSystem.m_MyGuildData);
		m_MemberListController.RefreshAllListObject();
	}
}
