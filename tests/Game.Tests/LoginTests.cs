using System;
using System.Linq;
using System.Text.Json.Nodes;
using Robot;
using Xunit;

[Collection("Game")]
public class LoginTests
{
	readonly GameFixture m_Game;

	public LoginTests(GameFixture game)
	{
		m_Game = game;
	}

	// A first-time player: after the opening battle the instant-login button makes a guest account on the policy
	// server, logs in to the game server with it, loads the role and enters the city; the account is saved.
	[Fact]
	public void InstantLoginCreatesAGuestAccountAndLoadsTheRole()
	{
		m_Game.LogIn();
		GameSystemData saved = Project2App.GetGameSystemData();
		string log = m_Game.ServerLog.ToString();
		Assert.Contains("[policy] recv {\"PKID\":1,\"AccontName\":\"AUTO_CREATE\"", log);
		Assert.Contains("[game] recv {\"PKID\":5,\"Account\":\"" + saved.AccountName + "\"", log);
		Assert.StartsWith("guest", saved.AccountName);
		Assert.True(saved.IsOpenningBattlePlayed);
		Assert.Equal(saved.AccountName, Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
		Assert.Equal("Lord", Project2App.instance.roleSystem.GetRoleData().baseRoleData.roleName);
		Assert.Equal("MainState", GameFixture.StateName);
	}

	// Binding Facebook from the options window: the Facebook stand-in signs in with its user id, the game server
	// binds it, and the bind is saved so that later logins go through Facebook.
	[Fact]
	public void OptionsWindowBindsTheFacebookAccount()
	{
		m_Game.LogIn();
		BindFacebook("1_4242");
		Assert.True(m_Game.RunUntil(() => Project2App.GetGameSystemData().BindedOpenID == ENUM_OpenIDType.ENUM_OpenID_Facebook, 300));
		Assert.Contains("[game] recv {\"PKID\":110,\"emOpenIDType\":1,\"strOpenID\":\"1_4242\"", m_Game.ServerLog.ToString());
	}

	// On a new device (no saved data) the new guest account binds the Facebook id that the first account holds:
	// the server answers that it is used, the game retrieves the account that holds it and, when the player agrees,
	// logs in with that account.
	[Fact]
	public void BindingAUsedFacebookIdRetrievesItsAccount()
	{
		NewDevice();
		string first = Project2App.GetGameSystemData().AccountName;
		BindFacebook("1_5151");
		Assert.True(m_Game.RunUntil(() => Project2App.GetGameSystemData().BindedOpenID == ENUM_OpenIDType.ENUM_OpenID_Facebook, 300));
		NewDevice();
		Assert.NotEqual(first, Project2App.GetGameSystemData().AccountName);
		BindFacebook("1_5151");
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("[game] send {\"PKID\":4,\"emResult\":1"), 300));
		m_Game.RunUntil(() => false, 2);
		bool pressed = false;
		m_Game.InFrame(() => pressed = Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(pressed);
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName != "MainState", 300));
		m_Game.LogIn();
		Assert.Equal(first, Project2App.GetGameSystemData().AccountName);
		Assert.Equal(first, Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
	}

	// The login reward window's invite button, on an account that is not bound: its box's OK asks to bind Facebook
	// first, and the bind box's OK signs in with the stand-in user and binds it (110). The sign-in lists the user's
	// friends (FB_STANDIN_FRIENDS), whom the game asks the server to add (900); once bound, the invite goes to them.
	[Fact]
	public void LoginRewardInviteBindsFacebookAndInvitesTheFriends()
	{
		NewDevice();
		Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", "1_6161");
		Environment.SetEnvironmentVariable("FB_STANDIN_FRIENDS", "7001:Ann,7002:Bob");
		try
		{
			GUILoginReward window = Singleton<GUILoginReward>.instance;
			window.OpenEX();
			m_Game.RunUntil(() => false, 2);
			Assert.True(window.m_InviteButton.SimulateClick());
			m_Game.RunUntil(() => false, 2);
			Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
			m_Game.RunUntil(() => false, 2);
			Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
			Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("[game] recv {\"PKID\":110,\"emOpenIDType\":1,\"strOpenID\":\"1_6161\""), 300), "no bind");
			Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("[game] recv {\"OpenIDs\":[\"7001\",\"7002\"],\"PKID\":900}"), 300), "no friends added");
			Assert.Equal(new[] { "Ann", "Bob" }, Project2App.instance.FacebookSys.GetFriendProfile().Values.Select(f => f.Name));
			// The bound account's invite box comes up again; its OK sends the invitation to the friends.
			TalkingDataGA.Recorded.Clear();
			m_Game.RunUntil(() => false, 2);
			Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
			Assert.Contains(TalkingDataGA.Recorded, e => e.StartsWith("OnEvent SendInvitation"));
			window.CloseEX();
		}
		finally
		{
			Project2App.instance.FacebookSys.FBLogoutFacebook();
			Environment.SetEnvironmentVariable("FB_STANDIN_FRIENDS", null);
		}
	}

	// The game on another device (no saved data, not signed in to Facebook), logged in as a first-time player.
	void NewDevice()
	{
		m_Game.LogIn();
		m_Game.InFrame(() =>
		{
			Project2App.instance.m_GameDataManager.m_GameSystemData = new GameSystemData();
			if (Project2App.instance.FacebookSys.IsLoggedIn())
				Project2App.instance.FacebookSys.FBLogoutFacebook();
			Project2App.instance.GameLogOut(true);
		});
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName != "MainState", 300));
		m_Game.LogIn();
	}

	// The options window's Facebook button, confirmed in its box, signs in to Facebook and binds the id.
	void BindFacebook(string facebookID)
	{
		Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", facebookID);
		Singleton<GUIOption>.instance.OpenEX();
		m_Game.RunUntil(() => false, 2);
		Assert.True(Singleton<GUIOption>.instance.m_FbButton.SimulateClick());
		m_Game.RunUntil(() => false, 2);
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
	}

	// The server drops the game connection: the game shows the disconnect box, and its OK restarts the game, which
	// logs in again with the saved account (no new account is made).
	[Fact]
	public void DroppedConnectionShowsTheDisconnectBoxAndReconnects()
	{
		m_Game.LogIn();
		string account = Project2App.GetGameSystemData().AccountName;
		m_Game.Server.DropGameClients();
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "DisconnectState", 300));
		Assert.Equal(ENUM_DisconnectType.ENUM_DisconnectType_Normal, Project2App.instance.m_DisconnectType);
		// Boxes that other tests left open come first; the disconnect box's OK restarts the game.
		for (int i = 0; i < 5 && !m_Game.RunUntil(() => GameFixture.StateName != "DisconnectState", 2); i++)
			Assert.True(Singleton<GUIMessageBox>.instance.m_OKButton.SimulateClick());
		m_Game.LogIn();
		Assert.Equal(account, Project2App.GetGameSystemData().AccountName);
		Assert.Equal(account, Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
	}

	// A bulletin that the server sends on its own is shown on the broadcast banner, and so is its notice that it
	// shuts down in so many minutes.
	[Fact]
	public void ServerBulletinIsShownOnTheBanner()
	{
		m_Game.LogIn();
		m_Game.Server.SendToGameClients(new JsonObject { ["PKID"] = 24, ["SystemMsg"] = "Maintenance at noon", ["emType"] = (int)ENUM_SystemMsgType.ENUM_SystemMsg_Bulletin });
		BroadcastMessage banner = Project2App.instance.m_BroadcastMessage;
		Assert.True(m_Game.RunUntil(() => banner.gameObject.activeInHierarchy && banner.m_MessageText1.text == "Maintenance at noon", 100));
		m_Game.Server.SendToGameClients(new JsonObject { ["PKID"] = 25, ["emType"] = (int)ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown, ["iArgu1"] = 5 });
		string notice = string.Format(GameDataDB.StrID(182), 5);
		Assert.Contains("5", notice);
		Assert.True(m_Game.RunUntil(() => banner.m_MessageText1.text == notice || banner.m_MessageText2.text == notice, 400));
	}
}
