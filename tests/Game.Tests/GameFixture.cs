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
	public readonly StringWriter ServerLog = new StringWriter();
	public readonly GameServer.StandInServer Server;

	public GameFixture()
	{
		EngineLoop.ResourcesRoot = CopyResourcesWithFreePorts();
		string settings = Path.Combine(EngineLoop.ResourcesRoot, "ConnectSetting.xml");
		Server = new GameServer.StandInServer(settings, AppContext.BaseDirectory, TextWriter.Synchronized(ServerLog));
		Server.Start();
		EngineLoop.Reset();
		EngineLoop.SceneLoader = () => { if (Application.loadedLevelName == "Start") Program.BuildFirstScene(); };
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

	public void Dispose()
	{
		Server.Dispose();
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
