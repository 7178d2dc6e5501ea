using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// The game as the start builds it, with the stand-in game server in the same process, shared by the tests
// of the "Game" collection: the first scene is built once and the frame loop is stepped by the tests.
public class GameFixture : IDisposable
{
	public readonly StringWriter ServerLog = new LockedWriter();
	public readonly GameServer.StandInServer Server;

	public GameFixture()
	{
		// A fresh run folder (saves, PlayerPrefs) a test run, so that every run starts as a first-time player.
		string run = Path.Combine(Path.GetTempPath(), "game-tests-run-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(run);
		Directory.SetCurrentDirectory(run);
		EngineLoop.ResourcesRoot = CopyResourcesWithFreePorts();
		string settings = Path.Combine(EngineLoop.ResourcesRoot, "ConnectSetting.xml");
		Server = new GameServer.StandInServer(settings, AppContext.BaseDirectory, ServerLog);
		Server.Start();
		EngineLoop.Reset();
		EngineLoop.SceneLoader = () => Program.LoadScene(Application.loadedLevelName);
		Program.BuildFirstScene();
		Assert.True(RunUntil(() => StateName == "LoginState", 3000), "the game did not reach LoginState");
	}

	// A copy of assets/Resources whose settings name free loopback ports, so that tests never meet a running server.
	static string CopyResourcesWithFreePorts()
	{
		string from = Path.Combine(AppContext.BaseDirectory, "assets", "Resources");
		string to = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		string settings = Path.Combine(to, "ConnectSetting.xml");
		XDocument xml = XDocument.Load(settings);
		xml.Root.Element("PolicyServer").Element("Port").Value = FreePort().ToString();
		xml.Root.Element("ServerSetting").Element("ServerPort").Value = FreePort().ToString();
		xml.Root.Element("ChatServer").Element("Port").Value = FreePort().ToString();
		xml.Root.Element("PatchServer").Element("URL").Value = "127.0.0.1:" + FreePort() + "/";
		xml.Save(settings);
		return to;
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static string StateName
	{
		get
		{
			GameFramework.GameState state = Project2App.instance == null ? null : Project2App.instance.GetCurrentGameState();
			return state == null ? null : state.name;
		}
	}

	// Steps frames until done() holds; a short sleep a frame leaves the server's answers time to come in.
	public bool RunUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (done())
				return true;
			EngineLoop.Step();
			Thread.Sleep(1);
		}
		return done();
	}

	// Brings the game in as a first-time player gets there: the opening battle that the first run plays is skipped
	// with its own skip button (the story, then the battle), which logs out to the login screen; there the login
	// window's instant-login button makes a guest account, logs in with it and loads the role, and the game goes
	// on to the city (MainState). A no-op when already in (in the city or a battle, with the game server connected).
	public void LogIn()
	{
		if ((StateName == "MainState" || StateName == "FightState") && Project2App.instance.serverSevice.IsConnectToGameServer())
			return;
		Assert.True(RunUntil(() => StateName != null, 300), "the game did not start");
		if (!Project2App.GetGameSystemData().IsOpenningBattlePlayed)
		{
			for (int step = 0; step < 2; step++)
			{
				Assert.True(RunUntil(() => GUIHUDFight.instance != null && GUIHUDFight.instance.m_SkipOpenningBattleButton.gameObject.activeInHierarchy, 3000), "the opening battle shows no skip button");
				Assert.True(GUIHUDFight.instance.m_SkipOpenningBattleButton.SimulateClick(), "the skip button takes no touch");
			}
		}
		Assert.True(RunUntil(() => StateName == "LoginState" && GUIAccountLogin.instance != null && GUIAccountLogin.instance.gameObject.activeInHierarchy, 3000), "the login window did not open");
		Assert.True(GUIAccountLogin.instance.m_InstantLoginButton.SimulateClick(), "the instant-login button takes no touch");
		Assert.True(RunUntil(() => StateName == "MainState", 3000), "the game did not reach MainState; the server saw:\n" + ServerLog);
	}

	// From the city as a player goes into a PVP fight: the HUD's attack button, the first rival's slot of the PVP window,
	// its preview button, then the fight button; the fight is ready for its first troop.
	public void EnterPvpFight()
	{
		Assert.True(GUIHUD.instance.m_AttackButton.SimulateClick());
		RunUntil(() => false, 1);
		GUIPVP pvp = Singleton<GUIPVP>.instance;
		Transform rival = pvp.m_SlotRefObj.transform.parent.Find(pvp.m_SlotRefObj.name + Project2App.instance.roleSystem.GetRoleData().GetPvpRivalData_ByPos(0).rivalRoleDBID);
		Assert.True(rival.GetComponent<tk2dUIItem>().SimulateClick());
		Assert.True(pvp.m_BoxPreviewButton.SimulateClick());
		CombatManager combat = Project2App.instance.combatManager;
		Assert.True(RunUntil(() => StateName == "FightState" && combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattlePreview, 600), "no fight preview");
		Assert.True(GUIHUDFight.instance.m_FightButton.SimulateClick());
		Assert.True(RunUntil(() => combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 300), "the fight did not start");
	}

	// Leaves a PVP fight with no troop sent: the end-battle button and its OK, then the PVP window's close button.
	public void QuitPvpFight()
	{
		Assert.True(GUIHUDFight.instance.m_EndBattleButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(RunUntil(() => Project2App.instance.combatManager.GetCombatData() == null && Singleton<GUIPVP>.instance.gameObject.activeInHierarchy, 600), "the fight did not end");
		RunUntil(() => false, 1);
		Assert.True(Singleton<GUIPVP>.instance.m_CloseButton.SimulateClick());
		Assert.True(RunUntil(() => StateName == "MainState", 600), "no way back to the city");
	}

	// Runs an action within the next frame, after the game's own Updates, as the engine's input handlers run: a
	// logout from there restarts the game before the old one handles the connection that it dropped.
	public void InFrame(Action action)
	{
		new GameObject("InFrame").AddComponent<FrameAction>().m_Action = action;
		RunUntil(() => false, 1);
	}

	sealed class FrameAction : MonoBehaviour
	{
		public Action m_Action;

		void Update()
		{
			Action action = m_Action;
			m_Action = null;
			Destroy(gameObject);
			if (action != null)
				action();
		}
	}

	// The server writes its log under a lock on the writer; reading it takes the same lock.
	sealed class LockedWriter : StringWriter
	{
		public override string ToString()
		{
			lock (this)
				return base.ToString();
		}
	}

	public void Dispose()
	{
		Server.Dispose();
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
