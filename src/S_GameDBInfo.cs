/// <summary>
/// One table registered with GameDataDB: the table, the name of its file, and whether a load
/// clears it first.
/// </summary>
public class S_GameDBInfo
{
	public I_GameDB pDB;
	public string FileName;
	public bool ClearData;
}
