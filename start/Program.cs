// The start: does the engine's part of the first scene, then runs the engine stand-in's frame loop.
// Usage: dotnet run --project start [frames]   (without a count it runs until the game quits)
using UnityEngine;

public static class Program
{
	static void Main(string[] args)
	{
		// Frames last 1/30 s of real time, so that the game's timeouts leave the server time to answer.
		EngineLoop.Paced = true;
		// No one presses buttons here: the start runs the online build, whose login screen logs in by itself (with a
		// guest account made on the first run); the develop build's login window waits for its buttons (the tests press them).
		MitApkConfig.GetHolder().m_GameVersion = ENUM_GameVersion.ENUM_GameVersion_Online;
		EngineLoop.SceneLoader = () => LoadScene(Application.loadedLevelName);
		BuildFirstScene();
		EngineLoop.Run(args.Length > 0 ? int.Parse(args[0]) : int.MaxValue);
	}

	// "Start" is the first scene (Project2App.GameReStart loads it again). The screens' scenes hold their GUI
	// camera (looked up by name) and their windows under "GUI"; the map scenes hold the MapManager. Their prefabs
	// are not in the repo, so they are blank objects that the components' own code fills in.
	public static void LoadScene(string name)
	{
		switch (name)
		{
		case "Start":
			BuildFirstScene();
			break;
		case "Login":
			BuildScreen(typeof(GUILogin), typeof(GUIAccountLogin));
			break;
		case "Transfer":
			BuildScreen(typeof(GUISceneTransfer));
			break;
		case "Disconnect":
			BuildScreen(typeof(GUIDisconnect));
			break;
		case "Main":
			BuildCity(typeof(GUIHUD), ENUM_GameMode.ENUM_GameMode_Manage);
			break;
		case "Fight":
			BuildCity(typeof(GUIHUDFight), ENUM_GameMode.ENUM_GameMode_Combat);
			new GameObject("CombatTile"); // the root of CombatManager's combat cells
			break;
		}
	}

	// The city: the scene and HUD cameras that GUIHUD looks up, the roots that MapManager looks up ("MapExpand"
	// with a graphic a level, "SceneEffect"), the HUD, the ping check, and the map with its unit and agent managers and
	// its tourist pool.
	// "Fight" holds the same with the fight HUD and the map in combat mode.
	static void BuildCity(System.Type hudType, ENUM_GameMode mode)
	{
		GameObject scene = new GameObject("tk2dCamera_Scene"), hud = new GameObject("tk2dCamera_HUD");
		foreach (GameObject camera in new[] { scene, hud })
		{
			camera.AddComponent<Camera>();
			camera.AddComponent<tk2dCamera>();
		}
		new GameObject("SceneEffect");
		// The graphics that cover each expansion level, with the decorations that lift away when it opens (and from level 3
		// the teleport that the level below shows).
		GameObject expand = new GameObject("MapExpand");
		MapExpandDeco[] decos = new MapExpandDeco[5];
		for (int lv = 2; lv <= 6; lv++)
		{
			GameObject graphic = new GameObject("MapExpand_lv" + lv);
			graphic.transform.parent = expand.transform;
			if (lv > 2)
				new GameObject("Teleport_lv" + lv).transform.parent = graphic.transform;
			GameObject deco = new GameObject("Deco");
			deco.AddComponent<tk2dSprite>();
			deco.transform.parent = graphic.transform;
			decos[lv - 2] = new MapExpandDeco { element = new[] { deco } };
		}
		if (mode == ENUM_GameMode.ENUM_GameMode_Manage)
			Blank(hudType.Name, null).AddComponent(hudType);
		// The ping check that pings the game server every 20 s (not during the opening battle) and takes its answer.
		Blank("GUIPingCheck", null).AddComponent<GUIPingCheck>();
		GameObject map = Blank("Map", null);
		map.AddComponent<UnitManager>();
		map.AddComponent<AgentManager>();
		map.AddComponent<SceneEffect>();
		map.AddComponent<TouristPool>();
		MapManager manager = map.AddComponent<MapManager>();
		manager.m_MainCamera = scene;
		manager.m_GUICamera = hud;
		manager.m_MapExpandDeco = decos;
		manager.m_GameMode = mode;
		// The fight HUD sizes its masks by the GUI camera that the map's Start sets, so it starts after the map.
		if (mode == ENUM_GameMode.ENUM_GameMode_Combat)
		{
			GUIHUDFight fight = (GUIHUDFight)Blank(hudType.Name, null).AddComponent(hudType);
			// The premium currency icon sits in a panel of its own, which the HUD hides in a city without a temple.
			fight.m_PlayerItemMallIcon.transform.parent = Blank("ItemMallPanel", fight.transform).transform;
		}
	}

	static void BuildScreen(params System.Type[] windows)
	{
		GameObject camera = new GameObject("tk2dCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dCamera>();
		GameObject gui = new GameObject("GUI");
		foreach (System.Type window in windows)
			Blank(window.Name, gui.transform).AddComponent(window);
	}

	static GameObject Blank(string name, Transform parent)
	{
		GameObject obj = (GameObject)Object.Instantiate(Resources.Load<GameObject>(name), parent);
		obj.name = name;
		return obj;
	}

	// The objects that the first scene holds: the camera that Project2App.initialize finds by name, and
	// the Application object with Project2App and the components that Project2App.Start looks up or that
	// register themselves with it.
	public static void BuildFirstScene()
	{
		EngineLoop.PrefabParts = Prefabs.Fill;
		GameObject camera = new GameObject("tk2dCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dCamera>();
		// The patch screen that ResourceMgr shows its downloads on, when the settings load from the patch server.
		Blank("GUIPatch", camera.transform).AddComponent<GUIPatch>();
		GameObject app = new GameObject("Application");
		app.AddComponent<MitTextureManager>();
		app.AddComponent<CharacterResourceManager>();
		app.AddComponent<SoundResourceManager>();
		app.AddComponent<Project2App>();
		// Sets itself into Project2App.instance in its Awake, so it comes after Project2App.
		app.AddComponent<TalkingDataManager>();
		// The broadcast banner that Project2App.m_BroadcastMessage names: saved closed, it wakes when a message opens it.
		GameObject banner = Blank("BroadcastMessage", app.transform);
		banner.SetActive(false);
		app.GetComponent<Project2App>().m_BroadcastMessage = banner.AddComponent<BroadcastMessage>();
	}
}
