// The parts that the game's prefabs hold and that their blank placeholders lack (a part's name, the parts of a list):
// the engine stand-in fills a placeholder component's empty fields with blank objects, then hands the component here,
// before its Awake. Only what the windows' own code counts on is put in.
using System.Collections.Generic;
using UnityEngine;

public static class Prefabs
{
	public static void Fill(Component c)
	{
		FillStageAndRivalLists(c);
	}

	// Stage and rival lists: the windows place their slots (a stage of the chapter, a rival) at the positions of a layout,
	// GUIPVE's up to m_PVE_MAPLEVEL_SHOWMAX stages and GUIPVP's up to ROLE_MAX_PVPRIVALDATA rivals.
	static void FillStageAndRivalLists(Component c)
	{
		if (c is GUIPVE)
			((GUIPVE)c).m_RefTypeList.Add(new GUIPVE.S_RefPosContent { m_RefPosList = Layout(c.transform, GUIPVE.m_PVE_MAPLEVEL_SHOWMAX) });
		if (c is GUIPVP)
			((GUIPVP)c).m_RefTypeList.Add(new GUIPVP.S_RefPosContent { m_RefPosList = Layout(c.transform, GameDefine.ROLE_MAX_PVPRIVALDATA) });
	}

	// A layout: hidden reference sprites in a zigzag across the window, left to right.
	static List<tk2dSprite> Layout(Transform window, int count)
	{
		GameObject layout = new GameObject("RefPos");
		layout.transform.SetParent(window, false);
		layout.SetActive(false);
		List<tk2dSprite> positions = new List<tk2dSprite>();
		for (int i = 0; i < count; i++)
		{
			GameObject position = new GameObject("RefPos" + i);
			position.transform.SetParent(layout.transform, false);
			position.transform.localPosition = new Vector3(-120f * (count - 1) / 2 + 120f * i, i % 2 == 0 ? -60f : 60f, 0f);
			positions.Add(position.AddComponent<tk2dSprite>());
		}
		return positions;
	}
}
