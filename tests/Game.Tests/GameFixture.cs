using System;
using System.IO;
using System.Threading;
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
		string settings = GameServer.StandInServer.FindSettings(AppContext.BaseDirectory);
		Server = new GameServer.StandInServer(settings, AppContext.BaseDirectory, TextWriter.Synchronized(ServerLog));
		Server.Start();
		EngineLoop.Reset();
		EngineLoop.SceneLoader = () => { if (Application.loadedLevelName == "Start") Program.BuildFirstScene(); };
		Program.BuildFirstScene();
		Assert.True(RunUntil(() => StateName == "LoginState", 3000), "the game did not reach LoginState");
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
