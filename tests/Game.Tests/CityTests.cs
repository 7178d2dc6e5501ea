using System;
using System.Linq;
using Robot;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class CityTests
{
	readonly GameFixture m_Game;

	public CityTests(GameFixture game)
	{
		m_Game = game;
	}

	static MapManager Map { get { return Project2App.instance.mapManager; } }
	static C_RoleDataEx Role { get { return Project2App.instance.roleSystem.GetRoleData(); } }

	static bool InCity { get { return GameFixture.StateName == "MainState" && Map != null && Map.IsMapInitialed; } }

	void EnterCity()
	{
		m_Game.LogIn();
		Assert.True(m_Game.RunUntil(() => InCity, 3000), "the city map was not built");
		// A screen that an earlier test left may still lock the buttons for a moment (a timed guide lock).
		m_Game.RunUntil(() => GUIHUD.instance.m_BuildButton.IsTouchable, 600);
		// The first visit's guides lock the other buttons: a tap on each goes on.
		for (int i = 0; i < 10 && m_Game.RunUntil(() => Singleton<GUIUserGuide>.m_IsAwake && Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy, 60); i++)
			Singleton<GUIUserGuide>.instance.m_BaseGUI.SimulateClick();
	}

	bool ServerGot(string packet)
	{
		bool got = m_Game.RunUntil(() => ServerLog().Contains("recv " + packet), 300);
		// A few frames more, so that the server's answer has come back and been applied.
		Frames(10);
		return got;
	}

	// The server thread writes the log while it is read; a read that meets a write is taken again.
	string ServerLog()
	{
		for (;;)
		{
			try { return m_Game.ServerLog.ToString(); }
			catch (ArgumentOutOfRangeException) { }
		}
	}

	// The city map: the role's roads and buildings stand on their tiles, citizens, workers and a tourist walk about.
	[Fact]
	public void CityMapHoldsTheRoleUnitsAndAgents()
	{
		EnterCity();
		S_BuildingData castle = Role.GetBuildingData_Castle();
		S_RoadData road = Role.roadData.Values.First();
		Assert.Equal(ENUM_UnitType.ENUM_UnitType_Castle, Map.GetTile((uint)castle.x, (uint)castle.y).GetTileType());
		Assert.Equal(ENUM_UnitType.ENUM_UnitType_Road, Map.GetTile((uint)road.x, (uint)road.y).GetTileType());
		Assert.Equal(1000, Map.FindBuilding(2).m_BuildingTemplete.GUID);
		AgentManager agents = Map.AgentManager;
		Assert.True(m_Game.RunUntil(() => agents.m_CitizenContainer.GetComponentsInChildren<Citizen>().Length >= 3 && agents.Tourists.Count > 0, 300));
		Assert.True(agents.m_WorkerContainer.transform.childCount > 0);
	}

	// Places a new building of the template from the build window's slot and confirms it with the editor's OK button.
	S_BuildingData Build(int tmpID)
	{
		GUIHUD.instance.m_BuildButton.SimulateClick();
		Singleton<GUIBuildNew>.instance.m_BuilingListDynamicListController.SlotButtonClick(tmpID);
		Assert.True(GUIHUD.instance.m_UnitEditorOKButton.SimulateClick());
		return Role.buildingData.Values.Single(b => b.tmpID == tmpID);
	}

	// Frames for a window that has just opened to start, as a player's next tap comes frames later.
	void Frames(int count)
	{
		m_Game.RunUntil(() => false, count);
	}

	static int FreeWorkers { get { return Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount; } }

	// Building: the build window's slot starts placing a temple and the editor's OK button builds it: the server is told,
	// gold is paid and a worker goes to it; when the temple's build time has passed, the server's completion notice
	// finishes it and frees the worker.
	[Fact]
	public void BuildNewTempleAndComplete()
	{
		EnterCity();
		S_BuildingData temple = CompletedTemple();
		Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Normal, Map.FindBuilding(temple.guid).State);
	}

	// The role's one temple: built as above and completed by the server, unless the other temple test has built it.
	S_BuildingData CompletedTemple()
	{
		S_BuildingData temple = Role.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
		if (temple != null)
			return temple;
		int gold = Role.baseRoleData.gold, workers = FreeWorkers;
		temple = Build(1300);
		Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Build, temple.state);
		Assert.Equal(gold - 100, Role.baseRoleData.gold);
		Assert.Equal(workers - 1, FreeWorkers);
		Assert.True(ServerGot("{\"PKID\":302,\"emType\":19,\"iGUID\":" + temple.guid + ",\"iTmpID\":1300"));
		Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Build, Map.FindBuilding(temple.guid).State);
		// The server counts the build time by its clock; the game takes its notice in at the next frames.
		Assert.True(System.Threading.SpinWait.SpinUntil(() => ServerLog().Contains("send {\"PKID\":349,\"emType\":3,\"iGUID\":" + temple.guid + "}"), 20000), "no completion notice");
		Assert.True(m_Game.RunUntil(() => Map.FindBuilding(temple.guid).State == ENUM_BuildingState.ENUM_BuildingState_Normal, 100), "the temple was not completed");
		Assert.Equal(workers, FreeWorkers);
		return temple;
	}

	// God powers: the shortcut panel's create-power button opens the temple window, whose action button, pressed twice,
	// has two powers of the first slot wait (the server is asked, the souls paid); the game makes them one after the
	// other as their create time passes, and the next PVP fight's HUD gives the slot's button with the two made.
	[Fact]
	public void TempleMakesGodPowersForTheFight()
	{
		EnterCity();
		CompletedTemple();
		S_GodPower power = Role.GetGodPower_ByPos(0);
		int sp = Role.baseRoleData.sp, made = power.nowCount;
		string log = ServerLog();
		Assert.True(GUIHUD.instance.m_ShortcutButton.SimulateClick());
		Frames(2);
		Assert.True(Singleton<ShortcutPanel>.instance.m_GoCreatePowerButton.SimulateClick());
		Frames(2);
		GUITemple window = Singleton<GUITemple>.instance;
		Assert.True(window.m_ActionButton.SimulateClick());
		Assert.True(window.m_ActionButton.SimulateClick());
		string create = "recv {\"PKID\":320,\"iPos\":0,\"iCount\":1}";
		Assert.True(m_Game.RunUntil(() => ServerLog().Substring(log.Length).Split(create).Length == 3, 300), "the server was not asked twice");
		Assert.Equal(2, power.waitCount);
		Assert.Equal(made, power.nowCount);
		Assert.Equal(sp - 100, Role.baseRoleData.sp);
		Assert.True(window.m_CloseButton.SimulateClick());
		Assert.True(Made(power, made + 1), "the first power was not made");
		Assert.Equal(1, power.waitCount);
		Assert.True(Made(power, made + 2), "the second power was not made");
		Assert.Equal(made + 2, power.nowCount);
		Assert.Equal(0, power.waitCount);

		m_Game.EnterPvpFight();
		Transform button = GUIHUDFight.instance.m_GodPowerButtonRefObj.transform.parent.Find("GodPower1Button");
		Assert.True(button.gameObject.activeInHierarchy);
		Assert.Equal((made + 2) + "<sub>/</sub>3", button.Find("SkillButton/ButtonGraphic/TimesBackground/TimesText").GetComponent<TMPro.TextMeshPro>().text);

		m_Game.QuitPvpFight();
	}

	// The game counts the create time (GodPower.txt) of the power being made by the clock, from its start: the clock is
	// waited for, then the frames in which the game's timer counts the power in (frames stepped all the while would run
	// the game's own time, a frame step each, past its ten-minute idle logout).
	bool Made(S_GodPower power, int count)
	{
		DateTime done = power.createTime.AddSeconds(GUITemple.GetGodPowerTemplate(0).CreateTime);
		System.Threading.SpinWait.SpinUntil(() => DateTime.UtcNow + Project2App.instance.CorrectionTime > done, 60000);
		return m_Game.RunUntil(() => power.nowCount == count, 1500);
	}

	// Cancel: the building menu's cancel button, confirmed, takes back a building under construction.
	[Fact]
	public void CancelBuildingUnderConstruction()
	{
		EnterCity();
		S_BuildingData tower = Build(1400);
		GUIHUD.instance.OpenBuildingMenu(tower.guid);
		Assert.True(Singleton<GUIBuilding>.instance.m_BuildUpgradeCancelButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":304,\"emType\":10,\"iGUID\":" + tower.guid + "}"));
		Assert.False(Role.buildingData.ContainsKey(tower.guid));
		Assert.Null(Map.FindBuilding(tower.guid));
		GUIHUD.instance.CloseBuildingMenu();
	}

	// Upgrade: the building menu's upgrade button opens the upgrade window, whose button starts the upgrade; the menu's
	// cancel button, confirmed, stops it again.
	[Fact]
	public void UpgradeGoldMineAndCancel()
	{
		EnterCity();
		GUIHUD.instance.OpenBuildingMenu(2);
		Assert.True(Singleton<GUIBuilding>.instance.m_UpgradeButton.SimulateClick());
		Frames(2);
		Assert.True(Singleton<GUIInfoAndUpgrade>.instance.m_UpgradeButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":310,\"iGUID\":2}"));
		Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Upgrade, Role.buildingData[2].state);
		GUIHUD.instance.OpenBuildingMenu(2);
		Assert.True(Singleton<GUIBuilding>.instance.m_BuildUpgradeCancelButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":312,\"iGUID\":2}"));
		Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Normal, Role.buildingData[2].state);
		GUIHUD.instance.CloseBuildingMenu();
	}

	// Assign: the gold mine's worker dropped on the soul well's job slot leaves the mine and is sent to the well (the server
	// is asked to move it and to lock it as staff).
	[Fact]
	public void AssignCitizenToSoulWell()
	{
		EnterCity();
		GUIHUD.instance.OpenBuildingMenu(3);
		Frames(2);
		Singleton<GUIBuilding>.instance.assignCitizen(1, 0);
		Assert.True(ServerGot("{\"PKID\":350,\"iBuildingGUID\":2,\"iPos\":0,\"iCitizenGUID\":-1}"));
		Assert.True(ServerGot("{\"PKID\":350,\"iBuildingGUID\":3,\"iPos\":0,\"iCitizenGUID\":1}"));
		Assert.True(ServerGot("{\"PKID\":358,\"iGUID\":1,\"iLock\":1}"));
		GUIHUD.instance.CloseBuildingMenu();
	}

	// Intensify: with a citizen chosen as the offering, the intensify button and the cost box's OK send the request;
	// the server's success leaves the offering's walker off the map.
	[Fact]
	public void IntensifyCitizenWithAnOffering()
	{
		EnterCity();
		Singleton<GUICitizenIntensify>.instance.SetCitizneGUID(1);
		Singleton<GUICitizenIntensify>.instance.Open();
		Frames(2);
		// What the list's toggle for citizen 3 does when it is switched on.
		Singleton<GUICitizenList_Min>.instance.AddSelectCitizenData(3);
		Singleton<GUICitizenList_Min>.instance.m_CitizenListDynamicListController.RefreshSelectToggle();
		Assert.True(Singleton<GUICitizenIntensify>.instance.m_IntensifyButton.SimulateClick());
		Frames(2);
		Assert.True(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":354,\"iGUID\":1,\"SourceGUIDList\":[3]}"));
		Assert.True(m_Game.RunUntil(() => !Map.AgentManager.m_CitizenContainer.GetComponentsInChildren<Citizen>().Any(c => c.GUID == 3), 300));
		Singleton<GUICitizenIntensify>.instance.CloseEX();
	}

	// Barrack: the assign button puts a citizen in the chosen slot at once; closing the barrack sends the change (with the
	// citizen's staff lock) to the server.
	[Fact]
	public void DeployCitizenInBarrack()
	{
		EnterCity();
		Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
		Frames(2);
		Singleton<GUIBarrack>.instance.AssignByAssignButton(2);
		Assert.Equal(2, Role.barrackData.citizenGUID[0]);
		Assert.True(Role.citizenData[2].optionFlag.StuffLock);
		Assert.True(Singleton<GUIBarrack>.instance.m_CloseButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":360,\"emType\":1,\"iPos\":0,\"iCitizenGUID\":2}"));
		Assert.True(ServerGot("{\"PKID\":358,\"iGUID\":2,\"iLock\":1}"));
	}

	// Summon: the HUD's summon button opens the summon window; its soul summon buys the soul offer, and the server's new
	// citizen walks in the city and shows in the result window once the show is tapped past. The gem tab lists its offer,
	// whose summon gives a citizen too; after a new login both are still the role's.
	[Fact]
	public void SummonWithSouls()
	{
		EnterCity();
		Assert.True(GUIHUD.instance.m_GoSummonTowerButton.SimulateClick());
		Frames(2);
		GUISummon summon = Singleton<GUISummon>.instance;
		int soulCitizen = Summon(summon.m_SummonButton[0].m_SummonButton, 100);
		Assert.True(summon.m_ReturnButton.SimulateClick());
		Assert.True(summon.m_TagToggleButtonGroup.ToggleBtns[1].uiItem.SimulateClick());
		Frames(2);
		Assert.Equal(200, summon.m_NowItemMallTemplate.GUID);
		Assert.Equal("300", summon.m_SummonButton[1].m_PriceText.text);
		int gemCitizen = Summon(summon.m_SummonButton[1].m_SummonButton, 200);
		Assert.True(summon.m_ReturnButton.SimulateClick());
		Assert.True(summon.m_CloseButton.SimulateClick());
		m_Game.InFrame(() => Project2App.instance.GameLogOut(true));
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName != "MainState", 300));
		EnterCity();
		Assert.Equal(10001, Role.citizenData[soulCitizen].tmpID);
		Assert.Equal(10001, Role.citizenData[gemCitizen].tmpID);
	}

	// Presses a summon button of the summon window and taps the show past: the offer is bought, and the one new citizen of
	// the role walks on the map and is the result window's.
	int Summon(tk2dUIItem button, int offer)
	{
		int[] before = Role.citizenData.Keys.ToArray();
		Assert.True(button.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":420,\"iItemDBFID\":" + offer + ",\"iCount\":1"));
		int guid = Role.citizenData.Keys.Except(before).Single();
		Assert.True(Singleton<GUISummonAni>.instance.m_SkipButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy, 300), "no result window");
		Assert.Equal(guid, Singleton<GUISummonResult>.instance.m_DynamicListController.m_NowClickGUID);
		Assert.Equal(GUICitizenListNew_Full.GetCitizenName(Role.citizenData[guid].nameID), Singleton<GUISummonResult>.instance.m_NameText.text);
		Assert.True(m_Game.RunUntil(() => Map.AgentManager.m_CitizenContainer.GetComponentsInChildren<Citizen>().Any(c => c.GUID == guid), 300), "the citizen is not on the map");
		return guid;
	}

	// Evolve: a citizen at its star's top level takes the gold evolution after the cost box's OK (the server is asked).
	[Fact]
	public void EvolveCitizenAtTopLevel()
	{
		EnterCity();
		Singleton<GUICitizenEvolution>.instance.SetCitizneGUID(4);
		Singleton<GUICitizenEvolution>.instance.Open();
		Frames(2);
		Assert.True(Singleton<GUICitizenEvolution>.instance.m_EvolutionData[0].m_Button.SimulateClick());
		Frames(2);
		Assert.True(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":356,\"iType\":0,\"iGUID\":4}"));
		Singleton<GUICitizenEvolution>.instance.CloseEX();
	}

	// Citizen list and info: the full list shows every citizen of the role with the first one chosen; its info button opens
	// the info window on that citizen.
	[Fact]
	public void CitizenListAndInfo()
	{
		EnterCity();
		Singleton<GUICitizenListNew_Full>.instance.OpenEX();
		Frames(2);
		GUICitizenListNew_Full.CitizenListNewDynamicListController list = Singleton<GUICitizenListNew_Full>.instance.m_CitizenListDynamicListController;
		Assert.Equal(Role.citizenData.Keys.OrderBy(k => k), list.m_DisplayData.Select(c => c.guid).OrderBy(k => k));
		Assert.True(Singleton<GUICitizenListNew_Full>.instance.m_InfoButton.SimulateClick());
		Assert.True(Singleton<GUIInfoCitizen>.instance.gameObject.activeInHierarchy);
		Assert.Equal(GUICitizenListNew_Full.GetCitizenName(Role.citizenData[list.m_NowClickCitizenGUID].nameID), Singleton<GUIInfoCitizen>.instance.m_NameText.text);
		Singleton<GUIInfoCitizen>.instance.CloseEX();
		Singleton<GUICitizenListNew_Full>.instance.CloseEX();
	}

	// Building list: the list window shows the role's placed buildings.
	[Fact]
	public void BuildingListShowsTheCity()
	{
		EnterCity();
		Singleton<GUIBuildingList>.instance.OpenEX();
		Frames(2);
		Assert.Contains(Singleton<GUIBuildingList>.instance.m_BuilingListDynamicListController.m_DisplayData, b => b.guid == 2 && b.tmpID == 1000);
		Singleton<GUIBuildingList>.instance.CloseEX();
	}

	// Mercenary: a wandering visitor that came a minute ago (the save data says so) is on the map; its hire window (what a
	// tap on it opens after its words) hires it for its price in gems after the confirm box's OK (the server is asked).
	[Fact]
	public void HireVisitingMercenary()
	{
		EnterCity();
		DateTime now = DateTime.UtcNow;
		Project2App.GetGameSystemData().LastRoninSpawnTime = (now.Day * 24 + now.Hour) * 60 + now.Minute - 1;
		Map.AgentManager.InitRonin();
		Assert.True(m_Game.RunUntil(() => Map.AgentManager.m_Ronin != null, 300));
		Map.AgentManager.m_Ronin.ShowGuestMercenary();
		Frames(2);
		Assert.True(Singleton<GUIGuestMercenary>.instance.m_HireButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":362,\"iTmpID\":1,\"iPrice\":100}"));
		Singleton<GUIGuestMercenary>.instance.CloseEX();
	}

	// Mercenary: where the day starts at midnight UTC (a server in time zone 0 gives a daily reset hour of 0), a visitor
	// last rolled for over an hour ago is rolled for again when the city asks (the roll's time is saved), as at any
	// other reset hour; only the hour before the reset rolls for none.
	[Fact]
	public void VisitingMercenaryIsRolledForWhenTheDayStartsAtMidnight()
	{
		EnterCity();
		int resetHour = Project2App.instance.m_GameSysDailyResetHour;
		DateTime now = DateTime.UtcNow;
		int minute = (now.Day * 24 + now.Hour) * 60 + now.Minute;
		Project2App.GetGameSystemData().LastRoninSpawnTime = minute - 120;
		Project2App.GetGameSystemData().LastRoninRandTime = minute - 61;
		Project2App.instance.m_GameSysDailyResetHour = 0;
		Map.AgentManager.InitRonin();
		Project2App.instance.m_GameSysDailyResetHour = resetHour;
		if (now.Hour != 23 && DateTime.UtcNow.Hour != 23)
			Assert.NotEqual(minute - 61, Project2App.GetGameSystemData().LastRoninRandTime);
	}

	// Map expansion: the build window's road tab, chosen by its own tab, leaves the gold tab's buildings out and lists the
	// next map expansion, whose card and the confirm box's OK buy it; the server's new expansion level lifts the next
	// level's decorations, moves every building and road up two rows and rebuilds the city at its new size.
	[Fact]
	public void MapExpansionIsBoughtFromTheBuildWindowAndRebuildsTheCity()
	{
		EnterCity();
		int level = Role.baseRoleData.mapExpandLv, castleY = Role.GetBuildingData_Castle().y;
		MapManager before = Map;
		Assert.True(GUIHUD.instance.m_BuildButton.SimulateClick());
		GUIBuildNew build = Singleton<GUIBuildNew>.instance;
		tk2dUIToggleButton[] tabs = build.m_TagToggleButtonGroup.ToggleBtns;
		Assert.True(tabs[(int)ENUM_BuildNewType.Gold].uiItem.SimulateClick());
		Assert.Contains(build.m_BuilingListDynamicListController.m_DisplayData, u => u.GUID == 1000);
		Assert.True(tabs[(int)ENUM_BuildNewType.Road].uiItem.SimulateClick());
		Assert.DoesNotContain(build.m_BuilingListDynamicListController.m_DisplayData, u => u.GUID == 1000);
		cUI_BuildNewSlot card = build.m_BuilingListDynamicListController.m_SlotList.Find(s => s.m_Base.gameObject.activeInHierarchy && s.m_UnitTemplete != null && s.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_MapExpand);
		Assert.NotNull(card);
		// The card of level n is item 2348 + n; the next level is one above the role's.
		Assert.Equal(2349 + level, card.m_UnitTemplete.GUID);
		Assert.True(card.m_Base.SimulateClick());
		Assert.True(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => Map != before && InCity, 3000), "the city was not rebuilt");
		Assert.Contains("recv {\"PKID\":420,\"iItemDBFID\":" + (2349 + level) + ",\"iCount\":1", ServerLog());
		Assert.Equal(level + 1, Role.baseRoleData.mapExpandLv);
		Assert.Equal(castleY + 2, Role.GetBuildingData_Castle().y);
		Assert.Equal(ENUM_UnitType.ENUM_UnitType_Castle, Map.GetTile(30, (uint)castleY + 2).GetTileType());
	}

	// Move: a building picked up on the map (what a press on the selected building does) and dropped on a free tile (what
	// the release there does) stands on the new tile, and the server is told.
	[Fact]
	public void MoveBuildingToAFreeTile()
	{
		EnterCity();
		S_BuildingData well = Role.buildingData[3];
		Tile tile = Map.GetTile((uint)well.x, (uint)well.y);
		tile.OnSelect();
		Assert.True(tile.BeginMove());
		uint x = 0, y = (uint)well.y;
		for (x = (uint)well.x + 1; !Map.CanPlacement(Map.TileIndex(x, y), false); x++) { }
		JsonSlot_Farm.UnitMove(GameDataDB.UnitDB.GetData(well.tmpID).Type, 3, (int)x, (int)y);
		Map.PlaceUnit(3, well.tmpID, x, y);
		Assert.True(ServerGot("{\"PKID\":308,\"emType\":" + (int)GameDataDB.UnitDB.GetData(well.tmpID).Type + ",\"iGUID\":3,\"iNewX\":" + x));
		Assert.Equal((int)x, Role.buildingData[3].x);
		Assert.Equal(3, Map.GetTile(x, y).GetUnitGUID());
		Map.GetTile(x, y).DeSelect();
	}

	// Storage: in road edit mode the storage button puts the selected building away; the storage list's slot takes it out
	// again, the editor's OK places it and the edit's confirm (with the box's OK) sends its new place to the server.
	[Fact]
	public void StoreBuildingAndPlaceItBack()
	{
		EnterCity();
		S_BuildingData tower = Role.buildingData[5];
		int x = tower.x, y = tower.y;
		Assert.True(GUIHUD.instance.m_RoadEditModeButton.SimulateClick());
		Map.GetTile((uint)x, (uint)y).OnSelect();
		Assert.True(GUIHUD.instance.m_RCStorageButton.SimulateClick());
		Assert.False(Role.buildingData.ContainsKey(5));
		Map.PlaceStorageUnit(5);
		Assert.True(GUIHUD.instance.m_UnitEditorOKButton.SimulateClick());
		S_BuildingData placed = Role.buildingData[5];
		Assert.True(placed.x != x || placed.y != y);
		Assert.True(GUIHUD.instance.m_RCConfirmButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		Assert.True(ServerGot("{\"PKID\":300,\"GUIDs_R\":[],\"TmpIDs_R\":[],\"Xs_R\":[],\"Ys_R\":[],\"GUIDs_B\":[5],\"Xs_B\":[" + placed.x + "],\"Ys_B\":[" + placed.y + "]"));
		Assert.False(Map.RoadEditMode);
	}
}
