using System.Linq;
using DG.Tweening;
using Robot;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class SystemTests
{
	readonly GameFixture m_Game;

	public SystemTests(GameFixture game)
	{
		m_Game = game;
	}

	// Effect scripts on the frame loop: the slide effect's DOTween move, SpriteHelper's HOTween fade and a
	// CFX auto-destruct reach their ends and run their callbacks.
	[Fact]
	public void EffectScriptsReachTheirEndsOnTheFrameLoop()
	{
		m_Game.LogIn();
		GameObject root = new GameObject("SlideRoot");
		Object.DontDestroyOnLoad(root);
		GameObject panel = new GameObject("Panel");
		panel.transform.parent = root.transform;
		panel.transform.localPosition = new Vector3(10f, 20f, 0f);
		int finished = -1;
		GUISlideEffect slide = new GUISlideEffect();
		Assert.True(slide.AddMoveIn(1, root, "Panel", ENUM_MoveType.UtoD, 100f, 0.3f, 0f, false, Ease.Linear, "", id => finished = id));
		slide.RunSlideEffect(1, false);
		m_Game.RunUntil(() => false, 2);
		Assert.InRange(panel.transform.localPosition.y, 20.5f, 119.5f);
		Assert.True(m_Game.RunUntil(() => finished == 1, 100), "slide did not finish");
		Assert.Equal(new Vector3(10f, 20f, 0f), panel.transform.localPosition);

		GameObject faded = new GameObject("Faded");
		Object.DontDestroyOnLoad(faded);
		tk2dSprite sprite = new GameObject("Sprite").AddComponent<tk2dSprite>();
		sprite.transform.parent = faded.transform;
		SpriteHelper.Init(faded).FadeOutAll(0.3f);
		Assert.True(m_Game.RunUntil(() => !faded.activeSelf, 100), "fade did not close its object");
		Assert.Equal(0f, sprite.color.a);

		GameObject fx = new GameObject("Fx");
		Object.DontDestroyOnLoad(fx);
		ParticleSystem particles = fx.AddComponent<ParticleSystem>();
		fx.AddComponent<CFX_AutoDestructShuriken>();
		particles.Stop(true);
		Assert.True(m_Game.RunUntil(() => fx == null, 250), "finished effect was not destroyed");
		Object.Destroy(root);
		Object.Destroy(faded);
	}

	// Language: switching to Simplified Chinese reloads the texts converted; switching back restores them.
	[Fact]
	public void LanguageSwitchReloadsTheTexts()
	{
		ENUM_LanguageType was = Project2App.GetGameSystemData().languageType;
		Assert.Equal("連線中斷", GameDataDB.StrID(52));
		try
		{
			Project2App.GetGameSystemData().languageType = ENUM_LanguageType.ENUM_LanguageType_ZHCN;
			GameDataDB.LoadLanguage();
			Assert.Equal("连线中断", GameDataDB.StrID(52));
		}
		finally
		{
			Project2App.GetGameSystemData().languageType = was;
			GameDataDB.LoadLanguage();
		}
		Assert.Equal("連線中斷", GameDataDB.StrID(52));
	}

	// Local save data: the project's MessagePack converter round-trips its packed objects.
	[Fact]
	public void MessagePackConverterRoundTripsAProjectObject()
	{
		MessagePackCovertor covertor = new MessagePackCovertor();
		string packed = covertor.serializeObjectToString<TouristTemplete>(new TouristTemplete { TempleteID = 7, ResourceID = "Npc_07" });
		TouristTemplete back = covertor.deserializeObject<TouristTemplete>(packed);
		Assert.Equal(7, back.TempleteID);
		Assert.Equal("Npc_07", back.ResourceID);
	}

	// Sound: the background music of the lobby is looked up in the sound table and set on the music source.
	[Fact]
	public void BackgroundMusicIsPlayedByTableID()
	{
		m_Game.LogIn();
		Project2App.instance.PlayBGMusicByGUID(SoundClipGenerator.MUSIC_MAIN_ID);
		AudioSource music = Project2App.instance.GetAudioSource_BackMusic();
		Assert.NotNull(music.clip);
		Assert.Equal("BGMusic_Main01", music.clip.name);
		Assert.True(music.isPlaying);
	}

	// In-app purchase: the HUD's gem button opens the item mall's in-app tab, which lists the store's product with
	// its price; its buy button starts the purchase. The store stand-in answers unpaid, so the order is dropped, the
	// wait screen closes and analytics saw the charge request but no charge.
	[Fact]
	public void InAppPurchaseComesBackUnpaid()
	{
		m_Game.LogIn();
		TalkingDataGA.Recorded.Clear();
		ItemmallSystem mall = Project2App.instance.itemmallSystem;
		Assert.True(mall.IsIAPInit());
		GUIItemMall window = Singleton<GUIItemMall>.instance;
		Assert.True(GUIHUD.instance.m_PropertyContent.GetComponent<GUIPropertyContent>().m_DiamondAddBtn.SimulateClick());
		m_Game.RunUntil(() => false, 5);
		Transform row = window.m_IAPListItemRefObj_Big.transform.parent.Find(window.m_IAPListItemRefObj_Big.name + "0");
		Assert.True(row.gameObject.activeInHierarchy);
		Assert.Equal("0", row.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/PriceTextMesh").GetComponent<TextMesh>().text);
		Assert.True(row.GetComponent<tk2dUIItem>().SimulateClick());
		Assert.True(window.m_IAPBuyButton.SimulateClick());
		Assert.True(mall.CheckIfMakingOrder());
		Assert.True(m_Game.RunUntil(() => !mall.CheckIfMakingOrder(), 100), "the purchase never came back");
		Assert.False(Singleton<GUIWaitServerResponse>.instance.gameObject.activeSelf);
		Assert.Contains(TalkingDataGA.Recorded, e => e.StartsWith("OnChargeRequest") && e.Contains("gems_500"));
		Assert.DoesNotContain(TalkingDataGA.Recorded, e => e.StartsWith("OnChargeSuccess"));
		window.CloseEX();
	}

	// Item mall: the goods picked in the mall window are bought through the confirm box, which names them; the
	// request reaches the server and its answer closes the wait screen.
	[Fact]
	public void ItemMallBuysGoodsThroughTheConfirmBox()
	{
		m_Game.LogIn();
		TalkingDataGA.Recorded.Clear();
		GUIItemMall mall = Singleton<GUIItemMall>.instance;
		Assert.True(GUIHUD.instance.m_ItemMallButton.SimulateClick());
		Assert.Contains(TalkingDataGA.Recorded, e => e.StartsWith("OnEvent EnterStore"));
		mall.GoToItem(GameDataDB.ItemMallDB.GetData(13001));
		m_Game.RunUntil(() => false, 5);
		Assert.True(mall.m_GoodsBuyButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.gameObject.activeSelf, "no confirm box");
		Assert.Contains("PVP練習", Singleton<GUIOKCancelBox>.instance.m_MessageText.UnwrappedText);
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("\"PKID\":421,\"emResult\":1,\"iItemDBFID\":13001"), 200), "no purchase answered");
		Assert.True(m_Game.RunUntil(() => !Singleton<GUIWaitServerResponse>.instance.gameObject.activeSelf, 50));
		mall.CloseEX();
	}

	// GM console: a client command runs locally and is not sent; another slash command goes to the server.
	[Fact]
	public void GMConsoleRunsClientCommandsAndSendsTheRest()
	{
		m_Game.LogIn();
		GUIGMCommand console = Singleton<GUIGMCommand>.instance;
		console.Open();
		console.m_TextInput.Text = "/getstr 52";
		Assert.True(console.m_ButtonSend.SimulateClick());
		console.m_TextInput.Text = "/addgold 100";
		Assert.True(console.m_ButtonSend.SimulateClick());
		Assert.Equal("", console.m_TextInput.Text);
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("\"CMCommand\":\"/addgold 100\""), 200), "GM command not sent");
		Assert.DoesNotContain("/getstr", m_Game.ServerLog.ToString());
		console.m_ButtonClose.SimulateClick();
	}

	// Panels: a tap outside any item closes the newest open panel, also after an older one has been closed: the
	// console and the options window are opened, the console closed, then the item mall opened from the HUD; the tap
	// closes the mall and leaves the options window open.
	[Fact]
	public void TapOutsideClosesTheNewestPanel()
	{
		m_Game.LogIn();
		GUIGMCommand console = Singleton<GUIGMCommand>.instance;
		GUIOption option = Singleton<GUIOption>.instance;
		GUIItemMall mall = Singleton<GUIItemMall>.instance;
		// A mall that an earlier test left open is closed first.
		if (mall.gameObject.activeSelf)
			mall.CloseEX();
		Assert.True(m_Game.RunUntil(() => !mall.gameObject.activeSelf, 100));
		console.Open();
		option.OpenEX();
		m_Game.RunUntil(() => false, 5);
		Assert.True(console.m_ButtonClose.SimulateClick());
		Assert.True(GUIHUD.instance.m_ItemMallButton.SimulateClick());
		m_Game.RunUntil(() => false, 5);
		Singleton<GUIRoot>.instance.CloseUpperUI(UICloseCondition.MouseUp);
		Assert.True(m_Game.RunUntil(() => !mall.gameObject.activeSelf, 100), "the item mall stayed open");
		Assert.True(option.gameObject.activeSelf);
		Assert.True(option.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => !option.gameObject.activeSelf, 100));
	}

	// Tutorials and dialogue: a guide shows, a tap on it marks it played (role flag, server, analytics) and
	// opens its dialogue, whose head image fades in; the next button closes the dialogue.
	[Fact]
	public void UserGuideLeadsIntoItsDialogue()
	{
		m_Game.LogIn();
		TalkingDataGA.Recorded.Clear();
		GUIUserGuide guide = Singleton<GUIUserGuide>.instance;
		guide.PlayByName("Intro");
		Assert.Equal(2, guide.GetNowGuideID());
		Assert.True(guide.m_BaseGUI.SimulateClick());
		Assert.True(Project2App.instance.roleSystem.GetRoleData().GetUserGuideFlag(2));
		Assert.Contains("UserGuide2", string.Join(";", TalkingDataGA.Recorded));
		GUIDialogue dialogue = Singleton<GUIDialogue>.instance;
		bool closed = false;
		dialogue.SetCallBack(() => closed = true);
		Assert.True(dialogue.gameObject.activeSelf, "the guide did not open its dialogue");
		Assert.True(m_Game.RunUntil(() => dialogue.m_ImageIconLeft.GetComponent<tk2dBaseSprite>().color.a == 1f && dialogue.m_dialogText.text.Length > 0, 200), "dialogue did not fade in");
		Assert.True(dialogue.m_NextBtn.SimulateClick());
		Assert.True(closed);
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("\"iFlagID\":2,\"iValue\":1"), 200), "guide flag not sent");
	}

	// First login: on a new device the program starts analytics itself; the new player's first guide (FirstLogin)
	// is marked played and chains to the name step, whose end action opens the name window. The name guide (0)
	// stays unplayed until a name is given.
	[Fact]
	public void FirstLoginGuideLeadsANewPlayerToTheNameWindow()
	{
		m_Game.LogIn();
		m_Game.InFrame(() =>
		{
			Project2App.instance.m_GameDataManager.m_GameSystemData = new GameSystemData();
			if (Project2App.instance.FacebookSys.IsLoggedIn())
				Project2App.instance.FacebookSys.FBLogoutFacebook();
			TalkingDataGA.Recorded.Clear();
			Project2App.instance.GameLogOut(true);
		});
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName != "MainState", 300));
		m_Game.LogIn();
		NameInput input = Singleton<NameInput>.instance;
		Assert.True(m_Game.RunUntil(() => input.gameObject.activeInHierarchy, 100), "the guide did not open the name window");
		Assert.True(Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(1));
		Assert.False(Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0));
		Assert.Contains(TalkingDataGA.Recorded, e => e.StartsWith("OnStart YOUR_TALKINGDATA_APP_ID"));
		Assert.Contains("OnCompleted UserGuide1", TalkingDataGA.Recorded);
	}

	// Options: the options window shows its labels; its music toggle mutes the music and the setting is saved on close.
	[Fact]
	public void OptionsWindowMutesAndSavesTheMusic()
	{
		m_Game.LogIn();
		GameSystemData saved = Project2App.instance.m_GameDataManager.m_GameSystemData;
		saved.bMusicMute = false;
		GUIOption option = Singleton<GUIOption>.instance;
		option.OpenEX();
		m_Game.RunUntil(() => false, 5);
		Assert.Equal("音樂", option.m_MusicText.text);
		Assert.True(option.m_MusicToggleControl.IsOn);
		Assert.True(option.m_MusicToggleControl.uiItem.SimulateClick());
		Assert.True(Project2App.instance.GetAudioSource_BackMusic().mute);
		Assert.True(option.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => saved.bMusicMute && !option.gameObject.activeSelf, 100), "mute not saved");
		option.m_MusicToggleControl.IsOn = true;
		saved.bMusicMute = false;
		Project2App.instance.m_GameDataManager.SaveData();
	}

	// Language: the options window's language list holds a row a language; a tap on the second row picks Simplified
	// Chinese for the window to save, a tap on the first picks the saved language again.
	[Fact]
	public void LanguageRowOfTheOptionsWindowPicksTheLanguage()
	{
		m_Game.LogIn();
		GUIOption option = Singleton<GUIOption>.instance;
		Assert.True(GUIHUD.instance.m_OptionButton.SimulateClick());
		m_Game.RunUntil(() => false, 3);
		ScrollDownMenu list = option.m_LanguageScrollDownMenu;
		for (int row = 1; row >= 0; row--)
		{
			Assert.True(list.m_ShowListButton.SimulateClick());
			cUI_ScrollDownMenuSlot[] rows = list.m_ScrollListDynamicListController.m_ScrollableArea.contentContainer.GetComponentsInChildren<cUI_ScrollDownMenuSlot>();
			Assert.Equal(2, rows.Length);
			Assert.True(rows[row].m_BG_Button.SimulateClick());
			Assert.Equal((ENUM_LanguageType)row, option.LanguageType);
		}
		Assert.True(option.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => !option.gameObject.activeSelf, 100), "options window stayed open");
	}

	// Name and country: the name window sends the typed name and the server's answer renames the role; a
	// country picked from the list of the options window's country menu is sent when the window closes and
	// stored from the answer.
	[Fact]
	public void NameAndCountryAreSetThroughTheServer()
	{
		m_Game.LogIn();
		S_BaseRoleData role = Project2App.instance.roleSystem.GetRoleData().baseRoleData;
		string name = role.roleName, country = role.country;
		NameInput input = Singleton<NameInput>.instance;
		input.OpenEX();
		m_Game.RunUntil(() => false, 3);
		Assert.True(input.m_RandomButton.SimulateClick());
		Assert.Equal("林小美", input.m_textInput.Text);
		Assert.True(input.m_OKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => role.roleName == "林小美", 200), "name not set");

		GUIOption option = Singleton<GUIOption>.instance;
		Assert.True(GUIHUD.instance.m_OptionButton.SimulateClick());
		m_Game.RunUntil(() => false, 3);
		CountryChooseMenu menu = option.GetComponentsInChildren<CountryChooseMenu>()[0];
		Assert.True(menu.m_ShowListButton.SimulateClick());
		CountryInfoSlot row = menu.m_CountryListController.m_ScrollableArea.contentContainer.GetComponentsInChildren<CountryInfoSlot>().Single(r => r.m_CountryText.text == "美國");
		Assert.True(row.m_ChooseCountryButton.SimulateClick());
		Assert.Equal("美國", menu.m_CountryText.text);
		Assert.True(option.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => role.country == "US", 200), "country not set");
		menu.ChooseTheCountry(country);
		JsonSlot_RoleSync.RoleSetString(ENUM_RoleSyncType.ENUM_RoleSyncType_RoleName, name);
		JsonSlot_RoleSync.RoleSetString(ENUM_RoleSyncType.ENUM_RoleSyncType_Country, country);
		Assert.True(m_Game.RunUntil(() => role.roleName == name && role.country == country, 200));
	}

	// Ping: the server's ping is answered with its code, and the city's ping check goes out on its own; answered in
	// time, it cancels the pending disconnect.
	[Fact]
	public void PingIsAnsweredAndAPingCheckKeepsTheConnection()
	{
		m_Game.LogIn();
		SwdServerService.ReceiveServerDataHandler(System.Text.Encoding.UTF8.GetBytes("{\"PKID\":30,\"AuthCode\":\"abc123\"}\n\0"));
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("\"PKID\":31,\"AuthCode\":\"abc123\""), 200), "ping not answered");
		string log = m_Game.ServerLog.ToString();
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Substring(log.Length).Contains("\"PKID\":33,"), 700), "ping check not answered");
		Assert.True(m_Game.RunUntil(() => !GUIPingCheck.instance.IsInvoking("DisConnect"), 100));
		m_Game.RunUntil(() => false, 700);
		Assert.True(Project2App.instance.serverSevice.IsConnectToGameServer());
	}

	// Patch: the resource list is read from the patch server that the settings name (the stand-in's, which lists the files
	// of assets/Resources/Assetbundles), and a table is downloaded from it as a run set to load from it loads its tables.
	[Fact]
	public void PatchListIsReadFromThePatchServer()
	{
		m_Game.LogIn();
		Project2ConfigReader reader = new Project2ConfigReader();
		reader.ReadSetting(System.IO.File.ReadAllText(System.IO.Path.Combine(EngineLoop.ResourcesRoot, "ConnectSetting.xml")));
		Project2App.instance.StartCoroutine(ResourceWebPathMgr.LoadAllResourcePath(reader));
		Assert.True(m_Game.RunUntil(() => ResourceWebPathMgr.GetResourcePath("dbf") != null, 500), "no resource list");
		string tables = System.IO.Path.Combine(EngineLoop.ResourcesRoot, "Assetbundles", "DBF");
		Assert.Equal(System.IO.Directory.GetFiles(tables).Length, ResourceWebPathMgr.GetResourceSize("dbf"));
		Assert.StartsWith("http://" + reader.GetPatchServerConfig().ServerURL + "android/dbf/", ResourceWebPathMgr.GetPath("dbf", "itemmall.assetbundle"));
		DBFTextAsset_AssetBundle table = new DBFTextAsset_AssetBundle();
		table.SetName("ItemMall");
		Assert.True(m_Game.RunUntil(() => table.IsLoaded(), 500), "the table was not downloaded");
		Assert.Equal(System.IO.File.ReadAllText(System.IO.Path.Combine(tables, "ItemMall.txt")), table.GetGameObjectAsset().text);
	}

	// Ads: the ad box shows the ads given to it page by page; closing the last page closes the box.
	[Fact]
	public void AdBoxShowsItsPagesAndCloses()
	{
		m_Game.LogIn();
		GUIAdBox box = Singleton<GUIAdBox>.instance;
		box.AddShowData(GameDataDB.AdDB.GetData(1));
		box.AddShowData(GameDataDB.AdDB.GetData(1));
		box.OpenEX();
		m_Game.RunUntil(() => false, 5);
		Assert.True(box.gameObject.activeSelf);
		Assert.Equal("1 / 2", box.m_PageText.text);
		Assert.True(box.m_CloseButton.SimulateClick());
		Assert.Equal("2 / 2", box.m_PageText.text);
		Assert.True(box.m_CloseButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => !box.gameObject.activeSelf, 100), "ad box stayed open");
	}

	// Message box: a box's callback runs once, on its own OK; the close button of a later box does not run it again.
	[Fact]
	public void MessageBoxCallbackRunsOnlyForItsOwnBox()
	{
		m_Game.LogIn();
		GUIMessageBox box = Singleton<GUIMessageBox>.instance;
		Assert.True(m_Game.RunUntil(() => !box.gameObject.activeInHierarchy || (box.m_OKButton.SimulateClick() && false), 20));
		int calls = 0;
		box.Show("First", "", ENUM_MessageBoxType.OK, item => calls++);
		m_Game.RunUntil(() => false, 5);
		Assert.True(box.m_OKButton.SimulateClick());
		Assert.Equal(1, calls);
		box.Show("Second", "", ENUM_MessageBoxType.OK);
		m_Game.RunUntil(() => false, 5);
		Assert.True(box.m_CloseButton.SimulateClick());
		Assert.Equal(1, calls);
		Assert.False(box.gameObject.activeInHierarchy);
	}

	// Local notifications: going to the background hands the reminders to the Android plugin, coming back
	// cancels them.
	[Fact]
	public void PauseSchedulesRemindersAndResumeCancelsThem()
	{
		m_Game.LogIn();
		AndroidJavaObject.Calls.Clear();
		EngineLoop.Pause(true);
		Assert.Contains(AndroidJavaObject.Calls, call => call.EndsWith(".sendNotification"));
		AndroidJavaObject.Calls.Clear();
		EngineLoop.Pause(false);
		Assert.Contains(AndroidJavaObject.Calls, call => call.EndsWith(".cancelNotification"));
	}
}
