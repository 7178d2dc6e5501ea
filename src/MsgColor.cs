using UnityEngine;

/// <summary>
/// Hex codes for ZalleNo.LogColor's color tag.
/// </summary>
public class MsgColor
{
	public const string Yellow = "#FFD700";
	public const string Red = "#FF0000";
	public const string Green = "#28FF28";
	public const string Blue = "#0080FF";
}
