using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveDataTests
{
	// Local save data: what GameDataManager saves (encrypted by DataSaver) comes back in a new manager.
	[Fact]
	public void SavedSettingsComeBackInANewManager()
	{
		GameDataManager saved = new GameDataManager();
		saved.m_GameSystemData.AccountName = "tester";
		saved.m_GameSystemData.MusicVol = 0.25f;
		saved.SaveData();

		string file = GameDataManager.GetDataPath() + "/" + GameDataManager.m_DataFileNameSystemSave;
		Assert.DoesNotContain("tester", File.ReadAllText(file));

		GameDataManager loaded = new GameDataManager();
		Assert.Equal("tester", loaded.m_GameSystemData.AccountName);
		Assert.Equal(0.25f, loaded.m_GameSystemData.MusicVol);
	}
}
