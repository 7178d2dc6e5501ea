using System.Collections.Generic;
using System.Text;
using Robot;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class CombatTests
{
	readonly GameFixture m_Game;

	public CombatTests(GameFixture game)
	{
		m_Game = game;
	}

	static CombatManager Combat
	{
		get { return Project2App.instance.combatManager; }
	}

	// PVE: the HUD's academy button opens the PVE window, which lists chapter 1's stages; the attack button of stage
	// 01-02 loads the stage's city and barrack from the server into the fight scene; the fight HUD's citizen button
	// sends the troop of that barrack once, and the end-battle button, the summary's back button and the PVE window's
	// close button bring the player back to the city.
	[Fact]
	public void PveStageIsEnteredAndATroopOfItsBarrackDispatched()
	{
		m_Game.LogIn();
		Assert.True(GUIHUD.instance.m_AcademyButton.SimulateClick());
		// A window wires its buttons in its Start, on its first frame.
		m_Game.RunUntil(() => false, 1);
		GUIPVE pve = Singleton<GUIPVE>.instance;
		Dictionary<string, tk2dUIItem> stages = Slots(pve.m_SlotRefObj);
		Assert.Equal(new[] { "0", "1", "2", "3", "4", "5", "6", "7" }, stages.Keys);
		Assert.True(stages["1"].SimulateClick());
		Assert.True(pve.m_BoxOKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 600));
		Assert.Equal(1, Combat.m_PVETemplete.GUID);
		Assert.False(Combat.GetCombatData().isPreview);
		Assert.Equal(4, Combat.DefenseSideRoleData.buildingData.Count);
		Assert.Equal(3, Combat.GetCombatData().buildingCounter);
		Assert.True(Combat.UsePveBarrackFlag);
		int energy = Combat.EnergyPoint;
		Assert.True(CitizenButton.SimulateClick());
		Assert.Equal(ENUM_CombatState.ENUM_CombatState_Battling, Combat.GetCombatData().state);
		Assert.Equal(energy - 3, Combat.EnergyPoint);
		Assert.Equal(1, Combat.SentTroopsCount);
		Assert.False(CitizenButton.SimulateClick());
		EndCombat();
		Assert.True(m_Game.RunUntil(() => GUIHUDFight.instance.m_CombatSummaryMenu.activeInHierarchy, 600));
		BackToCity();
	}

	// A dispatched troop gets its AI from the combat (the character prefab holds none) and walks from the portal over the
	// roads towards the nearest building, the castle.
	[Fact]
	public void DispatchedTroopWalksTowardsTheNearestBuilding()
	{
		m_Game.LogIn();
		JsonSlot_Pve.StartPveGame(1, 1, 0);
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 600));
		Assert.True(CitizenButton.SimulateClick());
		TroopWalksFromThePortalToTheCastle();
		BackToCity();
	}

	// Troop AI's targeting: on the map CombatManager builds, the nearest building is searched over the roads only, and
	// a type filter skips the buildings of other types that stand in the way.
	[Fact]
	public void TheNearestBuildingOfATypeIsFoundOverTheRoads()
	{
		m_Game.LogIn();
		JsonSlot_Pve.StartPveGame(1, 1, 0);
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 600));
		int x = Combat.GetCombatTileX(29), y = Combat.GetCombatTileY(32), distance = 0;
		Assert.Equal(2, Combat.FindNearestBuilding_BFS(x, y, ENUM_UnitType.ENUM_UnitType_NULL, ENUM_UnitType.ENUM_UnitType_NULL, ref distance));
		Assert.Equal(2, distance);
		Assert.Equal(0, Combat.FindNearestBuilding_BFS(x, y, ENUM_UnitType.ENUM_UnitType_Castle, ENUM_UnitType.ENUM_UnitType_NULL, ref distance));
		Assert.Equal(3, distance);
		Assert.Equal(-1, Combat.FindNearestBuilding_BFS(x, y, ENUM_UnitType.ENUM_UnitType_Gold, ENUM_UnitType.ENUM_UnitType_NULL, ref distance));
		BackToCity();
	}

	// PVP: previewing the first rival of the list shows that rival's city with the loot the server gives its buildings;
	// the fight button enters the combat, the citizen button sends a troop, which comes in at the portal and walks over
	// the rival's roads, and ending the combat reports the troops and the result to the server, whose combat number the
	// recorded replay is then sent under.
	[Fact]
	public void PvpRivalIsPreviewedFoughtAndFinished()
	{
		string log = EnterPvpCombat();
		Assert.True(CitizenButton.SimulateClick());
		Assert.Equal(1, Combat.SentTroopsCount);
		TroopWalksFromThePortalToTheCastle();
		EndCombat();
		Assert.True(m_Game.RunUntil(() => NewServerLog(log).Contains("\"PKID\":2030,\"uiCombatDBID\":\"601\""), 600));
		Assert.Contains("\"PKID\":2002,\"emCombatSysType\":0,\"CitizenGUIDs\":[2]", NewServerLog(log));
		Assert.Contains("\"iTroopCost\":1", NewServerLog(log));
		Assert.Equal(ENUM_CombatState.ENUM_CombatState_End, Combat.GetCombatData().state);
		Assert.Equal(601UL, Combat.GetCombatData().combatDBID);
		Assert.True(GUIHUDFight.instance.m_CombatSummaryMenu.activeInHierarchy);
		BackToCity();
	}

	// Protection: while the player's own protection runs, the fight button of a PVP preview asks first whether to give it
	// up; cancelling the question leaves the fight button to be pressed again, and giving the protection up starts the
	// fight.
	[Fact]
	public void CancelledProtectionQuestionLeavesTheFightButtonOn()
	{
		m_Game.LogIn();
		Assert.True(GUIHUD.instance.m_AttackButton.SimulateClick());
		m_Game.RunUntil(() => false, 1);
		GUIPVP pvp = Singleton<GUIPVP>.instance;
		Assert.True(Slots(pvp.m_SlotRefObj)[Project2App.instance.roleSystem.GetRoleData().GetPvpRivalData_ByPos(0).rivalRoleDBID.ToString()].SimulateClick());
		Assert.True(pvp.m_BoxPreviewButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattlePreview, 600));
		S_BaseRoleData role = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData;
		System.DateTime protectEnd = role.protectEndTime;
		role.protectEndTime = System.DateTime.UtcNow + Project2App.instance.CorrectionTime + System.TimeSpan.FromHours(1);
		try
		{
			GUIOKCancelBox box = Singleton<GUIOKCancelBox>.instance;
			Assert.True(GUIHUDFight.instance.m_FightButton.SimulateClick());
			Assert.True(box.m_CancelButton.SimulateClick());
			Assert.True(GUIHUDFight.instance.m_FightButton.SimulateClick(), "the fight button stays off");
			Assert.True(box.m_OKButton.SimulateClick());
		}
		finally
		{
			role.protectEndTime = protectEnd;
		}
		Assert.True(m_Game.RunUntil(() => Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 300), "the fight did not start");
		BackToCity();
	}

	// Replay: a finished fight comes into the attack history with its replay (the server's 161); the history's replay
	// button asks for it (2040), and the server sends back the keys that the client sent during the fight (2030) with
	// the rival's city, which the fight scene plays to its end: the dispatched troop goes out again.
	[Fact]
	public void FinishedFightIsReplayedFromTheHistory()
	{
		string log = EnterPvpCombat();
		Assert.True(CitizenButton.SimulateClick());
		int troop = Combat.OffenseSideRoleData.barrackData.citizenGUID[0];
		Assert.True(m_Game.RunUntil(() => Combat.GetOffenseTroops().Count == 1, 300));
		EndCombat();
		Assert.True(m_Game.RunUntil(() => NewServerLog(log).Contains("\"PKID\":2030,"), 600));
		BackToCity();
		Assert.True(GUIHUD.instance.m_MessageButton.SimulateClick());
		GUIMessage window = Singleton<GUIMessage>.instance;
		m_Game.RunUntil(() => false, 2);
		Assert.True(window.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_MessageType.Attack].uiItem.SimulateClick());
		cUI_MessageBattleSlot slot = window.m_AttackDynamicListController.m_SlotList.Find(s => s.m_CombatHistory != null && s.m_CombatHistory.combatDBID == 601);
		Assert.True(slot.m_ReplayButton.SimulateClick(), "the fight has no replay button");
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && Combat.IsReplayMode, 600), "the replay did not start");
		Assert.Contains(Combat.ReplayData.replayKeyData, k => k.type == ENUM_ReplayKeyType.ENUM_ReplayKeyType_SendTroops && k.guid == troop);
		Assert.True(m_Game.RunUntil(() => Combat.GetOffenseTroops().Count == 1, 600), "the replay sent no troop");
		Assert.True(m_Game.RunUntil(() => GUIHUDFight.instance.m_ReplaySummaryMenu.activeInHierarchy, 900), "the replay did not end");
		Assert.True(GUIHUDFight.instance.m_RSMBackToMapMenuButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "MainState", 600));
	}

	// Ending a PVP combat before any troop is sent quits it on the server instead of finishing it.
	[Fact]
	public void EndingAPvpCombatWithoutTroopsQuitsIt()
	{
		string log = EnterPvpCombat();
		EndCombat();
		Assert.True(m_Game.RunUntil(() => NewServerLog(log).Contains("\"PKID\":2011"), 300));
		Assert.Null(Combat.GetCombatData());
		Assert.DoesNotContain("\"PKID\":2106", NewServerLog(log));
		BackToCity();
	}

	// Logs in, opens the PVP window with the HUD's attack button, previews the rival that it lists and presses the
	// fight button; gives the server log so far.
	string EnterPvpCombat()
	{
		m_Game.LogIn();
		string log = m_Game.ServerLog.ToString();
		S_PvpRivalData rival = Project2App.instance.roleSystem.GetRoleData().GetPvpRivalData_ByPos(0);
		Assert.True(GUIHUD.instance.m_AttackButton.SimulateClick());
		m_Game.RunUntil(() => false, 1);
		GUIPVP pvp = Singleton<GUIPVP>.instance;
		Dictionary<string, tk2dUIItem> rivals = Slots(pvp.m_SlotRefObj);
		Assert.Equal(new[] { rival.rivalRoleDBID.ToString(), Project2App.instance.roleSystem.GetRoleData().GetPvpRivalData_ByPos(1).rivalRoleDBID.ToString() }, rivals.Keys);
		Assert.True(rivals[rival.rivalRoleDBID.ToString()].SimulateClick());
		Assert.True(pvp.m_BoxPreviewButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "FightState" && Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattlePreview, 600));
		Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Pvp, Combat.GetCombatData().combatMode);
		Assert.Equal(rival.rivalRoleDBID, Combat.GetCombatData().defRoleDBID);
		Assert.Equal(300, Combat.GetCombatData().resGold);
		Assert.Equal(3, Combat.DefenseSideRoleData.buildingData.Count);
		Assert.True(GUIHUDFight.instance.m_FightButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 300));
		Assert.False(Combat.GetCombatData().isPreview);
		Assert.Equal(100, Combat.GetBuildingCombatData(2).resGold);
		Assert.Equal(GameDataDB.UnitDB.GetData(1400).Attr.MaxHP, Combat.GetBuildingCombatData(2).hp);
		return log;
	}

	// The first citizen button of the fight HUD's barrack menu.
	static tk2dUIItem CitizenButton
	{
		get { return GUIHUDFight.instance.m_BarrackSubMenuRefObj.transform.parent.Find("BarrackRow0/Slot0/CitizenButton").GetComponent<tk2dUIItem>(); }
	}

	// The troop sent comes in at the portal's combat cell, two tiles before the teleport (31, 32) with a road under it,
	// takes the nearest building, the castle, as its target and walks towards it.
	void TroopWalksFromThePortalToTheCastle()
	{
		Assert.True(m_Game.RunUntil(() => Combat.GetOffenseTroops().Count == 1, 300));
		AIOffenseTroops ai = Combat.GetOffenseTroops()[0].ai;
		Vector3 start = ai.transform.position, portal = Combat.GetCombatTile(Combat.GetCombatTileX(31) - 1, Combat.GetCombatTileY(29)).transform.position;
		// A troop stands 55 below the middle of its cell.
		Assert.Equal(new Vector2(portal.x, portal.y - 55), new Vector2(start.x, start.y));
		Assert.True(m_Game.RunUntil(() => ai.m_TargetBuilding == 0 && ai.transform.position != start, 300));
	}

	// The end-battle button and the OK of its confirmation box.
	void EndCombat()
	{
		Assert.True(GUIHUDFight.instance.m_EndBattleButton.SimulateClick());
		Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
	}

	// Leaves as a player does: a fight still on is ended with the end-battle button; a fought one shows its summary,
	// whose back button (as the quit of an unfought one) opens the PVE or PVP window, whose close button goes back to
	// the city.
	void BackToCity()
	{
		if (Combat.GetCombatData() != null && !GUIHUDFight.instance.m_CombatSummaryMenu.activeInHierarchy)
			EndCombat();
		Assert.True(m_Game.RunUntil(() => Combat.GetCombatData() == null || GUIHUDFight.instance.m_CSMBackToMapMenuButton.SimulateClick(), 600));
		m_Game.RunUntil(() => false, 1);
		GUIPVE pve = Singleton<GUIPVE>.instance;
		Assert.True((pve.gameObject.activeInHierarchy ? pve.m_CloseButton : Singleton<GUIPVP>.instance.m_CloseButton).SimulateClick());
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName == "MainState", 600));
	}

	// The slots that a window made from its template slot, by the name that follows the template's (a stage's GUID, a
	// rival's role number).
	static Dictionary<string, tk2dUIItem> Slots(tk2dUIItem template)
	{
		Dictionary<string, tk2dUIItem> slots = new Dictionary<string, tk2dUIItem>();
		foreach (Transform slot in template.transform.parent)
			if (slot != template.transform && slot.name.StartsWith(template.name))
				slots.Add(slot.name.Substring(template.name.Length), slot.GetComponent<tk2dUIItem>());
		return slots;
	}

	string NewServerLog(string before)
	{
		return m_Game.ServerLog.ToString().Substring(before.Length);
	}

	// Combat history: a defence record sent by the server is listed for the account and counted as unread; when the
	// server answers a revenge with "revenge failed", the record is marked revenged and another revenge is refused.
	[Fact]
	public void DefenceHistoryIsListedAndAFailedRevengeCannotBeRepeated()
	{
		m_Game.LogIn();
		C_RoleDataEx role = Project2App.instance.roleSystem.GetRoleData();
		Feed("{\"PKID\":161,\"iRoleDBID\":" + role.roleDBID + ",\"iType\":2,\"iIndex\":0,\"uiCombatDBID\":\"501\",\"CreateTime\":\"2026/01/02 00:00:00\",\"iRivalRoleDBID\":9002,\"strRivalRoleName\":\"Rival\",\"strCountry\":\"\",\"strRivalOpenID\":\"\",\"strRivalGuildName\":\"\",\"strRivalCountry\":\"\"}");
		S_CombatHistory history = Project2App.instance.m_CombatHistoryManager.GetDefHistoryByDBID(501);
		Assert.Equal("Rival", history.rivalRoleName);
		Assert.Same(history, role.GetCombatHistoryDef_ByCombatDBID(501));
		Assert.Contains(501UL, Project2App.GetGameSystemData().NewDefenseHistoryList[role.accountData.accountName]);
		Feed("{\"PKID\":2105,\"emResult\":110,\"iType\":0,\"uiCombatDBID\":\"501\",\"emMode\":3,\"CreateTime\":\"\",\"strDefGName\":\"\"}");
		Assert.True(history.flag.Revenge);
		GUIMessageBox box = Singleton<GUIMessageBox>.instance;
		Assert.True(box.gameObject.activeInHierarchy);
		// Each message waiting behind the shown one comes up when it is closed.
		Assert.True(m_Game.RunUntil(() => !box.gameObject.activeInHierarchy || (box.m_OKButton.SimulateClick() && false), 20));
		Assert.False(JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge, 0, 9002, 501, 0));
		Assert.DoesNotContain("\"emMode\":3", m_Game.ServerLog.ToString());
	}

	// Defence history: a defence that the server reports while the player is in (161, with the replay flag) is listed
	// in the message window opened from the HUD; the row's replay button asks for that combat's replay once (2040).
	[Fact]
	public void DefenceHistoryReplayButtonAsksForTheRowsReplay()
	{
		m_Game.LogIn();
		m_Game.Server.SendToGameClients(new System.Text.Json.Nodes.JsonObject { ["PKID"] = 161, ["iRoleDBID"] = Project2App.instance.roleSystem.GetRoleData().roleDBID, ["iType"] = 2, ["iIndex"] = 1, ["uiCombatDBID"] = "701", ["CreateTime"] = System.DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss"), ["iScore"] = 1, ["iValue"] = 2, ["iBonusTmpID"] = -1, ["iRivalRoleDBID"] = 9002, ["strRivalRoleName"] = "Rival", ["strCountry"] = "", ["strRivalOpenID"] = "", ["strRivalGuildName"] = "", ["strRivalCountry"] = "" });
		Assert.True(m_Game.RunUntil(() => Project2App.instance.m_CombatHistoryManager.GetDefHistoryByDBID(701) != null, 300));
		string log = m_Game.ServerLog.ToString();
		GUIMessage window = Singleton<GUIMessage>.instance;
		Assert.True(GUIHUD.instance.m_MessageButton.SimulateClick());
		m_Game.RunUntil(() => false, 5);
		cUI_MessageBattleSlot row = window.m_DefenseDynamicListController.m_SlotList.Find(s => s.m_Base.gameObject.activeInHierarchy && s.m_CombatHistory.combatDBID == 701);
		Assert.True(row.m_ReplayButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => NewServerLog(log).Contains("send {\"PKID\":2041"), 300));
		Assert.Equal(2, NewServerLog(log).Split("recv {\"PKID\":2040,\"uiCombatDBID\":\"701\"").Length);
		// The game now waits for the replay's data, which the stand-in does not send: start it again.
		m_Game.InFrame(() => Project2App.instance.GameLogOut(true));
		Assert.True(m_Game.RunUntil(() => GameFixture.StateName != "MainState", 300));
		m_Game.LogIn();
	}

	// Replays: the recorded keys travel as JSON cut in pieces, the last piece first; the client joins them in order
	// when piece 0 comes and parses the target lists back.
	[Fact]
	public void ReplayKeysSentInPiecesAreJoinedBack()
	{
		List<ReplayKeyData> keys = new List<ReplayKeyData>();
		for (int i = 0; i < 400; i++)
		{
			ReplayKeyData key = new ReplayKeyData();
			key.time = i * 0.5f;
			key.type = (ENUM_ReplayKeyType)(i % 3);
			key.guid = i;
			key.spot = new Vector2(i, -i);
			key.direction = new Vector2(0, 1);
			key.targets = i % 2 == 0 ? new List<int> { i, i + 17, 42 } : null;
			keys.Add(key);
		}
		string text = new SwdJsonCovertor().serializeObject(JsonSlot_Combat.keyDataToJSON(keys));
		Assert.True(text.Length > 21800);
		Feed("{\"PKID\":2042,\"uiCombatDBID\":\"77\",\"CreateTime\":\"\",\"iGotGold\":120,\"iScore\":2,\"strRoleName_Atk\":\"A\",\"strRoleName_Def\":\"D\"}");
		Assert.Equal(77UL, Combat.m_ReplayCombatDBID);
		FeedKeys(1, text.Substring(21800));
		Assert.Empty(Combat.ReplayData.replayKeyData);
		FeedKeys(0, text.Substring(0, 21800));
		List<ReplayKeyData> got = Combat.ReplayData.replayKeyData;
		Assert.Equal(400, got.Count);
		Assert.Equal(120, Combat.ReplayData.completeGold);
		Assert.Equal(new List<int> { 398, 415, 42 }, got[398].targets);
		Assert.Null(got[399].targets);
		Assert.Equal(new Vector2(399, -399), got[399].spot);
		Assert.Equal(199.5f, got[399].time);
	}

	static void FeedKeys(int pos, string piece)
	{
		Feed(new SwdJsonCovertor().serializeObject(new JSONPG_StoC_ReplayKeyData { iPos = pos, dataStr = piece }));
	}

	static void Feed(string json)
	{
		SwdServerService.ReceiveServerDataHandler(Encoding.UTF8.GetBytes(json));
	}
}
