using UnityEngine;

/// <summary>
/// The codec of the encoded table files (".dbfs") served by the patch server. Encoded tables are
/// not read here: the plain table files under Resources are the source, and an encoded download
/// is refused with an error.
/// </summary>
public static class C_FileCodec
{
	public static string DecodeBytes(byte[] Data)
	{
		Debug.LogError("C_FileCodec: encoded table files are not read; use the plain tables");
		return "";
	}
}
