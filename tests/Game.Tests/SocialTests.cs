using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// Guild, chat, mail, Facebook, rankings, events, quests, login reward and slot bonus, each from the lobby
// through the screen's own code, with the stand-in server answering (stubs/GameServer replies.json, role.json).
[Collection("Game")]
public class SocialTests
{
	readonly GameFixture m_Game;

	public SocialTests(GameFixture game)
	{
		m_Game = game;
	}

	static C_RoleDataEx Role { get { return Project2App.instance.roleSystem.GetRoleData(); } }

	bool Popped(string amount)
	{
		return m_Game.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(PopRewardMessage)).Cast<PopRewardMessage>().Any(p => p.m_Amount.text == amount), 600);
	}

	int Requests(string line)
	{
		return m_Game.ServerLog.ToString().Split(line).Length - 1;
	}

	static void Receive(string json)
	{
		SwdServerService.ReceiveServerDataHandler(Encoding.UTF8.GetBytes(json + "\n\0"));
	}

	// The guild menu as a player opens it: the HUD's shortcut button, then the shortcut panel's guild button, which
	// the role's guild center enables; the wait screen stays up until the guild list that it asks for has come.
	GUIGuildMenu OpenGuildMenu()
	{
		Assert.True(GUIHUD.instance.m_ShortcutButton.SimulateClick());
		m_Game.RunUntil(() => false, 2);
		Assert.True(Singleton<ShortcutPanel>.instance.m_GoGuildButton.SimulateClick());
		Assert.True(Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy, "the guild button did not open the guild menu");
		Assert.True(m_Game.RunUntil(() => !Singleton<GUIWaitServerResponse>.instance.gameObject.activeSelf, 200), "no guild list");
		// A menu made new in this scene (after a visit) wires its buttons in its first frame.
		m_Game.RunUntil(() => false, 1);
		return Singleton<GUIGuildMenu>.instance;
	}

	// The own-guild panel's resign button, confirmed in its box, leaves the guild (3024, answered by 3025).
	void LeaveGuild(GUIGuildMenu menu)
	{
		Assert.True(menu.m_MyGuildDetail.m_ResignGuildButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => Role.baseRoleData.guildDBID == 0, 200), "the guild was not left");
		Assert.True(menu.m_GuildList.activeInHierarchy);
		menu.CloseEX();
	}

	// The guild list that the game fetches in a guild leaves that guild out (the client does not list its own guild)
	// until the next login: after leaving a listed guild the game starts again.
	void LogInAgain()
	{
		m_Game.InFrame(() => Project2App.instance.GameLogOut(true));
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName != "MainState", 300));
		m_Game.LogIn();
	}

	// Guild create: the guild menu's own-guild tab holds the edit panel; its create button, with the 25000 gold
	// short of the 30000 bought in the mall's confirm box, asks the server (3020). The answer (the guild 3100, the
	// role's member row 3101 with the role's own values, the result 3021) shows the new guild with the role as its
	// chief. Guild chat: the channel window's guild tab, open to a guild member, sends a message (3032); the server
	// sends it back in the guild channel (3102) as the player's and the result (3033) clears the input.
	[Fact]
	public void GuildIsCreatedFromTheGuildMenu()
	{
		m_Game.LogIn();
		GUIGuildMenu menu = OpenGuildMenu();
		Assert.True(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem.SimulateClick());
		Assert.True(menu.m_EditGuild.gameObject.activeInHierarchy);
		m_Game.RunUntil(() => false, 2);
		menu.m_EditGuild.m_GuildNameInput.Text = "Lord Guild";
		Assert.True(menu.m_EditGuild.m_CreateGuildButton.SimulateClick());
		Assert.True(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => menu.m_MyGuildDetail.gameObject.activeInHierarchy, 200), "no guild made");
		Assert.Equal(9, Role.baseRoleData.guildDBID);
		Assert.Equal("Lord Guild", menu.m_MyGuildDetail.m_GuildName.text);
		S_GuildMemberData me = Project2App.instance.m_GuildSystem.m_MyMemberData;
		Assert.Equal(Enum_MemberTitle.Enum_MemberTitle_Chief, me.title);
		Assert.Equal(Role.baseRoleData.roleName, me.roleName);
		menu.CloseEX();

		GUIGuildChannel channel = Singleton<GUIGuildChannel>.instance;
		Assert.True(GUIHUD.instance.m_ChannelButton.SimulateClick());
		m_Game.RunUntil(() => false, 2);
		Assert.True(channel.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem.SimulateClick());
		Assert.True(channel.m_GuildChannel.activeInHierarchy, "the guild tab is not open to a guild member");
		channel.m_GuildTextInput.Text = "guild hi";
		Assert.True(channel.m_GuildEnterButton.SimulateClick());
		ChannelSystem system = Project2App.instance.m_ChannelSystem;
		Assert.True(m_Game.RunUntil(() => system.m_GuildMessageList.Any(m => m.content == "guild hi") && channel.m_GuildTextInput.Text == "", 2000), "no guild echo");
		Assert.Equal(Role.roleDBID, system.m_GuildMessageList.Last().roleDBID);
		Assert.True(channel.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => !channel.gameObject.activeSelf, 100), "the channel did not close");

		LeaveGuild(OpenGuildMenu());
	}

	// Guild create with the join limit field cleared: the create button tells the player to fill in a number from 0 to
	// 99999 and asks nothing of the server.
	[Fact]
	public void GuildCreateWithAnEmptyJoinLimitAsksForANumber()
	{
		m_Game.LogIn();
		GUIGuildMenu menu = OpenGuildMenu();
		Assert.True(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem.SimulateClick());
		m_Game.RunUntil(() => false, 2);
		int creates = Requests("\"PKID\":3020");
		menu.m_EditGuild.m_GuildNameInput.Text = "Lord Guild";
		menu.m_EditGuild.m_LimitationInput.Text = "";
		Assert.True(menu.m_EditGuild.m_CreateGuildButton.SimulateClick());
		Assert.True(Singleton<GUIMessageBox>.instance.m_OKButton.SimulateClick());
		m_Game.RunUntil(() => false, 5);
		Assert.Equal(creates, Requests("\"PKID\":3020"));
		Assert.Equal(0, Role.baseRoleData.guildDBID);
		menu.CloseEX();
	}

	// Guild: the menu fetches the guild list (rows 3100, then result 3003); a search by the listed guild's public ID
	// finds it; a search that is not 8 hex digits is refused without a request. The listed guild's detail fetches its
	// members (rows 3101, then result 3005); its join button asks the server (3022), and the answer's box tells of
	// the join. Its OK logs out, as the game does after a join, and the game logs in again with the same account,
	// now in the joined guild (kept by the server), whose panel the guild menu opens on; the role leaves it, and the
	// game starts again.
	[Fact]
	public void GuildFromTheListIsJoinedAndTheGameLogsInAgain()
	{
		m_Game.LogIn();
		string account = Project2App.GetGameSystemData().AccountName;
		GuildSystem guilds = Project2App.instance.m_GuildSystem;
		GUIGuildMenu menu = OpenGuildMenu();
		Assert.Equal("Stand-in Guild", guilds.m_DefaultGuildList[0].guildName);
		Assert.Equal(2, menu.m_SearchGuildList.m_GuildListController.GetDisplayDataCount());

		SearchGuildList search = menu.m_SearchGuildList;
		search.m_TextInput.Text = "DEAD BEEF";
		search.m_SearchButton.SimulateClick();
		Assert.Equal(7, guilds.m_SearchGuildResult.Single().guildDBID);

		search.m_TextInput.Text = "12345";
		search.m_SearchButton.SimulateClick();
		Assert.DoesNotContain("\"PKID\":3000", m_Game.ServerLog.ToString());
		Assert.True(Singleton<GUIMessageBox>.instance.m_OKButton.SimulateClick());

		m_Game.RunUntil(() => false, 2);
		Assert.True(search.GetComponentsInChildren<cUI_GuildListSlot>().Single().m_ItemButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => guilds.GetMemberList(7).Count == 1, 2000), "no guild members");
		Assert.Equal(Enum_MemberTitle.Enum_MemberTitle_Chief, guilds.GetMemberList(7)[0].title);
		Assert.True(menu.m_GuildDetail.m_JoinButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("send {\"PKID\":3023,\"emResult\":1,\"iGuildDBID\":7}"), 200), "join not answered");
		// The answer's box comes after those that are open; its OK logs out.
		Assert.True(m_Game.RunUntil(() =>
		{
			m_Game.InFrame(() => Singleton<GUIMessageBox>.instance.m_OKButton.SimulateClick());
			return GameFixture.StateName != "MainState";
		}, 20), "the join did not log out");
		m_Game.LogIn();
		Assert.Equal(account, Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
		Assert.Equal(7, Role.baseRoleData.guildDBID);
		menu = OpenGuildMenu();
		Assert.True(menu.m_MyGuildDetail.gameObject.activeInHierarchy);
		Assert.Equal("Stand-in Guild", menu.m_MyGuildDetail.m_GuildName.text);
		LeaveGuild(menu);
		LogInAgain();
	}

	// Guild mercenaries, in guild 7 joined with the join button of its row in the guild list (the game logs in again):
	// the guild menu's mercenary tab; its own mercenary slot opens the mini citizen list, where citizen 4 is chosen and the
	// list's assign button sets it out (3050); the server's member row (3101) before the result (3051) shows it in the
	// slot. The first hire slot opens the mercenary list, which lends the chief's mercenary; chosen there, the list's
	// add button hires it (3052) and the server's hired mercenary (168) before the result (3053) fills the slot. The
	// next PVP fight's HUD lists it in its mercenary row; the fight is ended and left, the role leaves the guild and the
	// game starts again.
	[Fact]
	public void GuildMercenaryIsSetOutAndTheChiefsIsHiredForTheNextFight()
	{
		m_Game.LogIn();
		SearchGuildList list = OpenGuildMenu().m_SearchGuildList;
		m_Game.RunUntil(() => false, 2);
		Assert.True(list.GetComponentsInChildren<cUI_GuildListSlot>().Single(s => s.m_GuildNameText.text == "Stand-in Guild").m_JoinButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() =>
		{
			m_Game.InFrame(() => Singleton<GUIMessageBox>.instance.m_OKButton.SimulateClick());
			return GameFixture.StateName != "MainState";
		}, 200), "the join did not log out");
		m_Game.LogIn();
		Assert.Equal(7, Role.baseRoleData.guildDBID);
		GUIGuildMenu menu = OpenGuildMenu();
		Assert.True(menu.m_ToggleButtonGroupTag.ToggleBtns[2].uiItem.SimulateClick());
		GuildMercenary mercenary = menu.m_GuildMercenary;
		Assert.True(mercenary.gameObject.activeInHierarchy);
		Assert.False(mercenary.m_MyMercenarySlot.m_MainContent.activeSelf);

		Assert.True(mercenary.m_MyMercenarySlot.m_ItemButton.SimulateClick());
		GUICitizenListNew_Mini citizens = Singleton<GUICitizenListNew_Mini>.instance;
		Assert.True(citizens.gameObject.activeInHierarchy, "the own slot opened no citizen list");
		m_Game.RunUntil(() => false, 2);
		Assert.True(citizens.m_CitizenListDynamicListController.m_SlotList.Single(s => s.m_GUID == 4).m_Base.SimulateClick());
		Assert.True(citizens.m_RemoveButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => mercenary.m_MyMercenarySlot.m_MainContent.activeSelf, 200), "the set-out citizen is not shown");
		Assert.Equal(4, Project2App.instance.m_GuildSystem.m_MyMemberData.citizenGUID);
		Assert.EndsWith("20", mercenary.m_MyMercenarySlot.m_LVText.text);

		Assert.True(mercenary.m_MercenarySlot[0].m_ItemButton.SimulateClick());
		GUIMercenaryListMenu lent = Singleton<GUIMercenaryListMenu>.instance;
		Assert.True(lent.gameObject.activeInHierarchy, "the hire slot opened no mercenary list");
		m_Game.RunUntil(() => false, 2);
		Assert.True(lent.m_MercenaryListDynamicListController.m_SlotList.Single(s => s.m_roleDBID == 90).m_ItemButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => lent.m_AddButton.SimulateClick(), 100), "the add button stays off");
		Assert.True(m_Game.RunUntil(() => mercenary.m_MercenarySlot[0].m_RoleDBID == 90, 200), "the hired mercenary is not shown");
		Assert.Equal(10102, Role.mercenaryIn[0].tmpID);
		Assert.True(menu.m_CloseButton.SimulateClick());

		m_Game.EnterPvpFight();
		UIItemBarrackSubMenu row = GUIHUDFight.instance.BarrackSubMenus.Last();
		Assert.Equal("MercenaryRow", row.itemObject.name);
		Assert.Equal(1000, row.citizenItems[0].guid);
		Assert.EndsWith("10", row.citizenItems[0].levelText.text);
		m_Game.QuitPvpFight();

		LeaveGuild(OpenGuildMenu());
		LogInAgain();
	}

	// Chat: a zone message typed in the channel window goes to the server (366); the server's echo (26)
	// lands in the zone channel and the result (367) clears the input. The close button gives the HUD back.
	// (The guild channel is a guild member's: GuildIsCreatedFromTheGuildMenu sends there.)
	[Fact]
	public void ZoneMessageIsSentAndItsEchoReachesTheChannel()
	{
		m_Game.LogIn();
		GUIGuildChannel channel = Singleton<GUIGuildChannel>.instance;
		GUIHUD.instance.m_ChannelButton.SimulateClick();
		Assert.True(m_Game.RunUntil(() => channel.m_CreatedSlot[0], 200), "zone channel not built");
		channel.m_ZoneTextInput.Text = "hello zone";
		channel.m_ZoneFreeEnterButton.SimulateClick();
		ChannelSystem system = Project2App.instance.m_ChannelSystem;
		Assert.True(m_Game.RunUntil(() => system.m_ZoneMessageList.Any(m => m.content == "hello zone"), 2000), "no zone echo");
		Assert.True(m_Game.RunUntil(() => channel.m_ZoneTextInput.Text == "", 200));
		Assert.True(channel.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => !channel.gameObject.activeSelf && GUIHUD.instance.m_ShortcutButton.enabled, 100), "the channel did not close");
	}

	// Mail: the role's mail (169) is listed in the message window's mail tab; its get button asks
	// for the attachment (800) and the answer (801) pops the 100 gold.
	[Fact]
	public void MailAttachmentIsClaimedFromTheMailList()
	{
		m_Game.LogIn();
		GUIMessage window = Singleton<GUIMessage>.instance;
		window.JumpToMessage();
		Assert.Single(window.m_MailDynamicListController.m_DisplayData);
		window.m_MailDynamicListController.m_SlotList[0].m_GetButton.SimulateClick();
		Assert.True(Popped("X100"), "no mail reward shown");
		Assert.Contains("recv {\"PKID\":800,\"iPos\":0}", m_Game.ServerLog.ToString());
		window.CloseEX();
	}

	// Facebook: the login runs init, login and profile over the SDK; the success callback gets the
	// stand-in user. Without a user the login is cancelled and the fail callback runs.
	[Fact]
	public void FacebookLoginGivesTheUserAndACancelledOneFails()
	{
		FacebookSystem fb = Project2App.instance.FacebookSys;
		string id = null;
		bool failed = false;
		Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", null);
		fb.FBLoginFacebook((i, n) => id = i, () => failed = true);
		Assert.True(m_Game.RunUntil(() => { fb.Update(); return failed; }, 100), "cancelled login did not fail");
		Assert.False(fb.IsLoggedIn());

		Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", "1000123");
		try
		{
			fb.FBLoginFacebook((i, n) => id = i, () => failed = true);
			Assert.True(m_Game.RunUntil(() => { fb.Update(); return id != null; }, 100), "no Facebook user");
			Assert.Equal("1000123", id);
			Assert.True(fb.IsLoggedIn());
			Assert.Equal("1000123", fb.GetPlayerProfile().Id);
		}
		finally
		{
			fb.FBLogoutFacebook();
			Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", null);
		}
	}

	// Rankings: the shortcut panel's ranking button (open once PVE stage 01-06 is cleared) downloads the ranks (700);
	// the rows (709) and the result (701) open the rank menu with the top list of two. A later batch without top rows
	// keeps that top list, puts its normal rows after a rank -1 divider and gives the player's rank; within the
	// cooldown the menu opens from the lists held, without a request.
	[Fact]
	public void RankDownloadOpensTheRankMenuWithTheRows()
	{
		m_Game.LogIn();
		RankSystem ranks = Project2App.instance.m_RankSystem;
		Assert.True(GUIHUD.instance.m_ShortcutButton.SimulateClick());
		m_Game.RunUntil(() => false, 2);
		Assert.True(Singleton<ShortcutPanel>.instance.m_RankingButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => Singleton<GUIRankMenu>.m_IsAwake && Singleton<GUIRankMenu>.instance.gameObject.activeInHierarchy, 2000), "rank menu not opened");
		Assert.Equal(new[] { "Rival", "Rival 2" }, ranks.m_RankList.Select(r => r.roleName));
		Assert.Equal(new[] { 1, 2 }, ranks.m_RankList.Select(r => r.rank));
		Assert.Equal(2, Singleton<GUIRankMenu>.instance.m_ServerRankListController.GetDisplayDataCount());
		Singleton<GUIRankMenu>.instance.CloseEX();

		Receive("{\"PKID\":709,\"iType\":0,\"iRank\":57,\"iPvpExp\":0,\"iRoleDBID\":" + Role.roleDBID + ",\"strRoleName\":\"\",\"strOpenID\":\"\",\"strGuildName\":\"\",\"iIcon1\":0,\"iIcon2\":0,\"iIcon3\":0,\"iGameLv\":1,\"strCountry\":\"\"}");
		Receive("{\"PKID\":701,\"emResult\":1}");
		Assert.Equal(new[] { 1, 2, -1, 57 }, ranks.m_RankList.Select(r => r.rank));
		Assert.Equal(57, ranks.m_MyRank);
		Singleton<GUIRankMenu>.instance.CloseEX();

		int requests = Requests("recv {\"PKID\":700}");
		Assert.True(requests > 0);
		ranks.DownLoadRankData();
		Assert.True(Singleton<GUIRankMenu>.instance.gameObject.activeInHierarchy);
		m_Game.RunUntil(() => false, 20);
		Assert.Equal(requests, Requests("recv {\"PKID\":700}"));
		Singleton<GUIRankMenu>.instance.CloseEX();
	}

	// The event menu as a player opens it: the HUD's attack button, then the PVP window's activity button.
	GUIEventMenu OpenEventMenu()
	{
		Assert.True(GUIHUD.instance.m_AttackButton.SimulateClick());
		m_Game.RunUntil(() => false, 1);
		Assert.True(Singleton<GUIPVP>.instance.m_ActivityButton.SimulateClick());
		Assert.True(Singleton<GUIEventMenu>.instance.gameObject.activeInHierarchy, "the activity button did not open the event menu");
		m_Game.RunUntil(() => false, 1);
		return Singleton<GUIEventMenu>.instance;
	}

	// The open event menu. After an event fight the PVP window opens it again as a window of the fight scene, which
	// wires its buttons in its Start, on its first frame.
	GUIEventMenu EventMenuBack()
	{
		GUIEventMenu menu = Singleton<GUIEventMenu>.instance;
		Assert.True(m_Game.RunUntil(() => menu.gameObject.activeInHierarchy, 600), "the event menu is not open");
		m_Game.RunUntil(() => false, 1);
		return menu;
	}

	// Closes the event menu and the PVP window under it with their close buttons, back to the city.
	void LeaveEventMenu()
	{
		GUIEventMenu menu = EventMenuBack();
		Assert.True(menu.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => !menu.gameObject.activeInHierarchy, 100), "the event menu did not close");
		Assert.True(Singleton<GUIPVP>.instance.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "MainState" && !Singleton<GUIPVP>.instance.gameObject.activeInHierarchy, 600), "not back in the city");
	}

	// Visit: another player's row in the rank menu and its command's visit button ask for the visit (364); the server
	// sends that role's row, roads and buildings under its number, then the result (365), and the visit scene builds
	// that player's city. The HUD's back button brings the player home, where the rank menu opens again.
	[Fact]
	public void RankedPlayerIsVisitedAndLeftFromTheRankMenu()
	{
		m_Game.LogIn();
		Assert.True(GUIHUD.instance.m_ShortcutButton.SimulateClick());
		m_Game.RunUntil(() => false, 2);
		Assert.True(Singleton<ShortcutPanel>.instance.m_RankingButton.SimulateClick());
		GUIRankMenu menu = Singleton<GUIRankMenu>.instance;
		Assert.True(m_Game.RunUntil(() => menu.gameObject.activeInHierarchy && !Singleton<GUIWaitServerResponse>.instance.gameObject.activeSelf, 2000), "rank menu not opened");
		m_Game.RunUntil(() => false, 2);
		cUI_ServerRankListSlot row = menu.m_ServerRankListController.m_ScrollableArea.GetComponentsInChildren<cUI_ServerRankListSlot>().First(s => s.m_RoleDBID == 90);
		Assert.True(row.m_ItemButton.SimulateClick());
		Assert.True(menu.m_CommandButton.m_VisitButton.gameObject.activeInHierarchy, "no visit button");
		Assert.True(menu.m_CommandButton.m_VisitButton.SimulateClick());
		VisitSystem visit = Project2App.instance.m_VisitSystem;
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "MainState" && Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit, 3000), "the visit scene did not open");
		Assert.Contains("recv {\"PKID\":364,\"iRoleDBID\":90,", m_Game.ServerLog.ToString());
		Assert.Contains("send {\"PKID\":151,\"iRoleDBID\":90,", m_Game.ServerLog.ToString());
		Assert.Equal("Rival", GUIHUD.instance.m_VisitHostNameText.text);
		Assert.Same(visit.HostRoleData.buildingData, Project2App.instance.mapManager.GetBuildingData());
		Assert.Equal(3, visit.HostRoleData.buildingData.Count);
		Assert.NotNull(Project2App.instance.mapManager.FindBuilding(0));

		Assert.True(GUIHUD.instance.m_VisitBackButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "MainState" && Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage, 3000), "not back home");
		Assert.False(visit.Visiting);
		Assert.Same(Role.buildingData, Project2App.instance.mapManager.GetBuildingData());
		Assert.True(m_Game.RunUntil(() => Singleton<GUIRankMenu>.instance.gameObject.activeInHierarchy, 100), "the rank menu did not open again");
		Singleton<GUIRankMenu>.instance.CloseEX();
	}

	// Practice: the account's practice ticket (item 13001) lets the shortcut panel's practice button ask for a practice
	// fight (2104) on the player's own city; the server's answer (the role's own city as the defender's) opens its
	// preview with the ticket shown, the portal's tile before the teleport on a road; the player's own data is left as
	// it was, and the preview's back button goes home to the city, the player's own.
	[Fact]
	public void PracticeButtonOpensThePracticeFightsPreview()
	{
		m_Game.LogIn();
		CombatManager combat = Project2App.instance.combatManager;
		// A city as its buildings (GUID, template, place).
		Func<C_RoleDataEx, string> buildings = role => string.Join(";", role.buildingData.Select(b => b.Key + ":" + b.Value.tmpID + "@" + b.Value.x + "," + b.Value.y));
		string city = buildings(Role);
		Assert.True(GUIHUD.instance.m_ShortcutButton.SimulateClick());
		m_Game.RunUntil(() => false, 2);
		Assert.True(Singleton<ShortcutPanel>.instance.m_GoPracticeButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattlePreview, 600), "no practice preview");
		Assert.Equal(Robot.ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice, combat.GetCombatData().mode);
		Assert.True(GUIHUDFight.instance.m_PractiseTicketPanel.activeInHierarchy);
		Assert.Equal(Role.roleDBID, combat.GetCombatData().defRoleDBID);
		Assert.Equal(city, buildings(combat.DefenseSideRoleData));
		Assert.Equal(city, buildings(Role));
		S_BuildingData teleport = combat.DefenseSideRoleData.GetBuildingData_Teleport();
		Assert.Equal(Robot.ENUM_UnitType.ENUM_UnitType_Road, Project2App.instance.mapManager.GetTile((uint)teleport.x, (uint)teleport.y - 2).GetTileType());
		Assert.True(GUIHUDFight.instance.m_BackToMapMenuButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "MainState", 600), "not back in the city");
		Assert.Null(combat.GetCombatData());
		Assert.Equal(city, buildings(Role));
		Assert.All(Role.buildingData.Keys, guid => Assert.NotNull(Project2App.instance.mapManager.FindBuilding(guid)));
	}

	// Events: the role's only event (141) is a challenge, so the event menu opens on the challenge tab
	// with it listed.
	[Fact]
	public void EventMenuShowsTheChallengeOfTheRole()
	{
		m_Game.LogIn();
		GUIEventMenu menu = OpenEventMenu();
		Assert.Equal((int)ENUM_EVENT_TAG_TYPE.CHALLENGE, menu.m_ToggleButtonGroupTag.SelectedIndex);
		Assert.Equal(1, menu.m_EventList[(int)ENUM_EVENT_TAG_TYPE.CHALLENGE].m_EventShowDataList.Single().m_SlotData.m_TmpID);
		LeaveEventMenu();
	}

	// Event challenge fights (2200, answered by 2201 with the challenge's city, ended by 2051, as the client holds
	// none). The challenge's attack button, with no preview before, opens the event fight on that city: the answer's
	// logout time differs from the none kept, so the city is loaded anew; ending it before any troop quits it and
	// goes back to the event menu. There the preview button shows the city, and the fight button attacks it: a
	// troop is sent with the barrack row's citizen button, the end-battle button finishes the fight (2202), and the
	// summary's back button goes back to the event menu, whose close buttons go back to the city.
	[Fact]
	public void EventChallengeIsFoughtWithAndWithoutPreview()
	{
		m_Game.LogIn();
		string log = m_Game.ServerLog.ToString();
		CombatManager combat = Project2App.instance.combatManager;
		EventList challenges = OpenEventMenu().m_EventList[(int)ENUM_EVENT_TAG_TYPE.CHALLENGE];
		Assert.True(challenges.m_AttackButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && combat.GetCombatData() != null && combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 600), "the event fight did not open");
		Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Event, combat.GetCombatData().combatMode);
		Assert.Equal(9004, combat.GetCombatData().defRoleDBID);
		Assert.Equal(3, combat.DefenseSideRoleData.buildingData.Count);
		Assert.True(GUIHUDFight.instance.m_EndBattleButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.Null(combat.GetCombatData());

		challenges = EventMenuBack().m_EventList[(int)ENUM_EVENT_TAG_TYPE.CHALLENGE];
		Assert.True(challenges.m_PreviewButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => combat.GetCombatData() != null && combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattlePreview, 600), "the challenge's city was not previewed");
		Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Event, combat.GetCombatData().combatMode);
		Assert.Equal(9004, combat.GetCombatData().defRoleDBID);
		Assert.Equal(3, combat.DefenseSideRoleData.buildingData.Count);
		Assert.True(GUIHUDFight.instance.m_FightButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 300), "the event fight did not open");
		Assert.False(combat.GetCombatData().isPreview);
		Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Event, combat.GetCombatData().combatMode);
		UIItemBarrackCitizen citizen = GUIHUDFight.instance.BarrackSubMenus[0].citizenItems.First(c => c.guid >= 0);
		Assert.True(citizen.citizenButton.SimulateClick());
		Assert.Equal(ENUM_CombatState.ENUM_CombatState_Battling, combat.GetCombatData().state);
		Assert.Equal(1, combat.SentTroopsCount);
		Assert.True(GUIHUDFight.instance.m_EndBattleButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GUIHUDFight.instance.m_CombatSummaryMenu.activeInHierarchy && GUIHUDFight.instance.m_CSMBackToMapMenuButton.SimulateClick(), 900), "the event fight did not end");
		Assert.Contains("\"PKID\":2202", m_Game.ServerLog.ToString().Substring(log.Length));
		LeaveEventMenu();
	}

	// Quests: the finished quest of the role (162) is listed in the mission menu; its button claims the
	// reward (550) and the answer (551) pops the reward box's gold.
	[Fact]
	public void FinishedQuestRewardIsClaimedFromTheMissionList()
	{
		m_Game.LogIn();
		GUIMissionListMenu menu = Singleton<GUIMissionListMenu>.instance;
		menu.OpenEX();
		m_Game.RunUntil(() => false, 5);
		var list = menu.m_MissionDynamicListController;
		Assert.Equal(1000, list.m_ShowData.Single().GUID);
		list.m_ScrollableArea.GetComponentsInChildren<cUI_MissionListMenuSlot>()[0].m_Button.SimulateClick();
		Assert.True(Popped("X500"), "no quest reward shown");
		Assert.Contains("recv {\"iPos\":0,\"PKID\":550}", m_Game.ServerLog.ToString());
		menu.CloseEX();
	}

	// Login reward: the first day's gift is claimed (600); the answer (601) marks it taken, and a
	// second claim of that day is refused without a request.
	[Fact]
	public void LoginRewardOfTheDayIsClaimedOnce()
	{
		m_Game.LogIn();
		GUILoginReward window = Singleton<GUILoginReward>.instance;
		window.OpenEX();
		m_Game.RunUntil(() => false, 5);
		window.m_itemContent.transform.Find(window.m_rewardItemRef.name + "0").GetComponent<tk2dUIItem>().SimulateClick();
		Assert.True(m_Game.RunUntil(() => Role.loginBonusData.state[0] == 1, 2000), "login reward not marked");
		Assert.False(JsonSlot_LoginBonus.GetLoginBonus(1));
		window.CloseEX();
	}

	// Slot bonus: a free spin asks the server (650); the answer (651) marks the won cell taken.
	[Fact]
	public void SlotBonusSpinMarksTheWonCell()
	{
		m_Game.LogIn();
		GUISlotReward window = Singleton<GUISlotReward>.instance;
		window.OpenEX();
		m_Game.RunUntil(() => false, 2);
		window.RefreshSlotDataAll();
		Assert.True(window.spinButton.GetComponent<BoxCollider>().enabled, "no cell to win");
		window.spinButton.SimulateClick();
		Assert.True(m_Game.RunUntil(() => Role.slotBonusData.state[2] == 1, 2000), "slot cell not marked");
		Assert.Equal(0, Role.slotBonusData.state[0]);
	}
}
