/*
 * Reply with PKID 2101 whose only other field is a result enum.
 */
using Robot;

public class JSONPG_StoC_RefreshPvpRivalListResult
{
	public int PKID = 2101;
	public ENUM_RefreshPvpRivalListResult emResult;
}
