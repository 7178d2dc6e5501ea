/// <summary>
/// What this build of the app is: its version, its log level, and the language-table IDs that
/// hold its area version (ID) and its store link (ID + 1).
/// </summary>
public class MitApkConfig
{
	private static MitApkConfig m_Holder;

	public ENUM_GameVersion m_GameVersion = ENUM_GameVersion.ENUM_GameVersion_Develop;
	public MsgLv m_DebugMsgLv = MsgLv.ENUM_Normal;
	public bool m_IsOnlyShowThisDebugLv = false;

	private int m_AreaID = 9000;
	private string m_AreaVerson = "1.0.0";
	private string m_DistributionChannelVerson = "Develop";

	public static MitApkConfig GetHolder()
	{
		if (m_Holder == null)
		{
			m_Holder = new MitApkConfig();
		}
		return m_Holder;
	}

	public int GetOwnAreaID()
	{
		return m_AreaID;
	}

	public string GetOwnAreaVerson()
	{
		return m_AreaVerson;
	}

	public string GetOwnDistributionChannelVerson()
	{
		return m_DistributionChannelVerson;
	}
}
