// The start: does the engine's part of the first scene, then runs the engine stand-in's frame loop.
// Usage: dotnet run --project start [frames]   (without a count it runs until the game quits)
using UnityEngine;

public static class Program
{
	static void Main(string[] args)
	{
		// Frames last 1/30 s of real time, so that the game's timeouts leave the server time to answer.
		EngineLoop.Paced = true;
		// "Start" is the first scene (Project2App.GameReStart loads it again); the other scenes hold no objects here.
		EngineLoop.SceneLoader = () => { if (Application.loadedLevelName == "Start") BuildFirstScene(); };
		BuildFirstScene();
		EngineLoop.Run(args.Length > 0 ? int.Parse(args[0]) : int.MaxValue);
	}

	// The objects that the first scene holds: the camera that Project2App.initialize finds by name, and
	// the Application object with Project2App and the components that Project2App.Start looks up or that
	// register themselves with it.
	public static void BuildFirstScene()
	{
		GameObject camera = new GameObject("tk2dCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dCamera>();
		GameObject app = new GameObject("Application");
		app.AddComponent<MitTextureManager>();
		app.AddComponent<CharacterResourceManager>();
		app.AddComponent<SoundResourceManager>();
		app.AddComponent<Project2App>();
		// Sets itself into Project2App.instance in its Awake, so it comes after Project2App.
		app.AddComponent<TalkingDataManager>();
	}
}
