/// <summary>
/// Plain record of a gacha type, GUID and gacha level.
/// </summary>
internal class SummonResultData
{
	public ENUM_GachaType gachaType;

	public int GUID;

	public int gachaLv;
}
