/*
 * Clears a list of sound names and logs its count; CheckPreLoadSuccess returns false.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ResourcePreLoad
{
	public static void PreloadDungeonResource()
	{
		m_PreLoadSoundNames.Clear();

		Debug.Log("預載音效:" + m_PreLoadSoundNames.Count);
	}

	public static bool CheckPreLoadSuccess()
	{
		return false;
	}

	static List<string> m_PreLoadSoundNames = new List<string>();
}
