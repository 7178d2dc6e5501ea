using Xunit;

[Collection("Game")]
public class BootTests
{
	readonly GameFixture m_Game;

	public BootTests(GameFixture game)
	{
		m_Game = game;
	}

	// Start and boot: settings, language and tables are loaded (the fixture itself waits for the login state).
	[Fact]
	public void BootLoadsSettingsTablesAndTexts()
	{
		Assert.True(Project2App.instance.InitializeOK);
		Assert.Equal(m_Game.Server.GamePort, Project2App.instance.GetServerSetting().ServerPort);
		Assert.NotNull(GameDataDB.UnitDB.GetData(GameDefine.TMP_UNIT_CASTLE_ID));
		Assert.False(string.IsNullOrEmpty(GameDataDB.StrID(101)));
	}
}
