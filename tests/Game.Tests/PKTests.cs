using Robot;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class PKTests
{
	readonly GameFixture m_Game;

	public PKTests(GameFixture game)
	{
		m_Game = game;
	}

	static PKManager PK { get { return Project2App.instance.pkManager; } }

	// The colosseum's menu button of that reference (defense or fight), as GUIBuilding makes it for building 6.
	static bool ClickColosseumButton(tk2dUIItem refObj)
	{
		GUIHUD.instance.OpenBuildingMenu(6);
		return refObj.transform.parent.Find(refObj.name + "6").GetComponent<tk2dUIItem>().SimulateClick();
	}

	// The colosseum: its defense button opens the bunker with the role's defender, a new defender goes to the server;
	// its fight button opens the squad, the refresh button asks the server for a rival, and the PK button fights it.
	[Fact]
	public void ColosseumDefenseAndFight()
	{
		m_Game.LogIn();
		Assert.True(m_Game.RunUntil(() => Project2App.instance.mapManager != null && Project2App.instance.mapManager.IsMapInitialed, 3000));
		GUIBuilding menu = Singleton<GUIBuilding>.instance;

		Assert.True(ClickColosseumButton(menu.m_PKDefenseButtonRefObj));
		Assert.Equal("AssignButton04", Singleton<GUIPKBunker>.instance.m_AssignButtons[0].name);
		Assert.True(JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Add, 61, 1));
		Assert.True(m_Game.RunUntil(() => m_Game.ServerLog.ToString().Contains("\"iPos\":61,\"iCitizenGUID\":1"), 300));
		Assert.True(GUIHUD.instance.m_PKDefenseExitButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => PK == null, 10));

		Assert.True(ClickColosseumButton(menu.m_PKFightButtonRefObj));
		PK.PKAtkCitizenDeploy(60, 4);
		Assert.True(GUIHUD.instance.m_PKAttackSideRefreshButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => GUIHUD.instance.m_PKDefenseSidePlayerNameText.text == "Rival", 300), "no rival");
		Assert.Single(PK.DefenseSideCitizenData);
		Assert.True(GUIHUD.instance.m_PKAttackSidePKButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => PK.OffenseTroops.Count == 1 && PK.DefenseTroops.Count == 1, 300), "no troops");
		Assert.True(m_Game.RunUntil(() => PK.m_PKState == ENUM_PKState.ENUM_PKState_End, 5000), "the fight did not end");
		Assert.True(GUIHUD.instance.m_PKSummaryExitButton.SimulateClick());
		Assert.True(m_Game.RunUntil(() => PK == null, 10));
		Assert.True(GUIHUD.instance.m_BuildButton.gameObject.activeInHierarchy);
	}
}
