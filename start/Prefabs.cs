// The parts that the game's prefabs hold and that their blank placeholders lack (a part's name, the parts of a list):
// the engine stand-in fills a placeholder component's empty fields with blank objects, then hands the component here,
// before its Awake. Only what the windows' own code counts on is put in.
using System.Collections.Generic;
using UnityEngine;

public static class Prefabs
{
	public static void Fill(Component c)
	{
		switch (c)
		{
		// The slot bonus ring: its template cell is the first cell, named by its index as every cell is (GUISlotItem.init).
		case GUISlotReward slot:
			slot.itemRef.name = "0";
			break;
		// The chat window: a new-message badge on each of its two channel tabs (zone, guild), as Awake counts them.
		case GUIGuildChannel channel:
			channel.m_TagNewIcon.AddRange(Parts<tk2dSprite>(channel, "TagNew", 2));
			break;
		// The guild menu's mercenary tab and the barrack's mercenary row: a slot for a hired mercenary for each of the guild
		// center's three levels (level n opens slot n - 1, GuildMercenary.InitSlots, GUIBarrack.RefreshMercenarySlots).
		case GuildMercenary mercenary:
			mercenary.m_MercenarySlot.AddRange(Parts<cUI_BarrackMercenarySlot>(mercenary, "MercenarySlot", 3));
			break;
		case GUIBarrack barrack:
			barrack.m_MercenarySlot.AddRange(Parts<cUI_BarrackMercenarySlot>(barrack, "MercenarySlot", 3));
			break;
		// The event menu: a new-count badge (frame and number) on each of its event lists' tabs.
		case GUIEventMenu events:
			events.m_EventCountFrame.AddRange(Parts<tk2dSlicedSprite>(events, "CountFrame", events.m_EventList.Length));
			events.m_EventCountText.AddRange(Parts<TMPro.TextMeshPro>(events, "CountText", events.m_EventList.Length));
			break;
		// The build window: a tab for each building type, the road tab (with the expansion cards) last.
		case GUIBuildNew build:
			build.m_TagToggleButtonGroup.ToggleBtns = Parts<tk2dUIToggleButton>(build.m_TagToggleButtonGroup, "Tab", (int)ENUM_BuildNewType.Max).ToArray();
			break;
		// The options window: its language drop-down shows a row for each of the two languages that Awake lists, and the
		// player's country menu sits beside it.
		case GUIOption option:
			option.m_LanguageScrollDownMenu.m_MaxListAmount = 2;
			option.transform.Find("CountryChooseMenu").gameObject.AddComponent<CountryChooseMenu>();
			break;
		// A drop-down row is its own button: a tap on it is traced to the row that lies under the button
		// (ScrollListDynamicListController.OnClickSlot).
		case cUI_ScrollDownMenuSlot row:
			row.m_BG_Button = row.GetComponent<tk2dUIItem>();
			break;
		// Stage and rival lists: the windows place their slots (a stage of the chapter, a rival) at the positions of a
		// layout, GUIPVE's up to m_PVE_MAPLEVEL_SHOWMAX stages and GUIPVP's up to ROLE_MAX_PVPRIVALDATA rivals.
		case GUIPVE pve:
			pve.m_RefTypeList.Add(new GUIPVE.S_RefPosContent { m_RefPosList = Layout(c.transform, GUIPVE.m_PVE_MAPLEVEL_SHOWMAX) });
			break;
		case GUIPVP pvp:
			pvp.m_RefTypeList.Add(new GUIPVP.S_RefPosContent { m_RefPosList = Layout(c.transform, GameDefine.ROLE_MAX_PVPRIVALDATA) });
			break;
		}
	}

	// Blank parts of type T on the owner's child objects name0 .. name(count-1).
	static List<T> Parts<T>(Component owner, string name, int count) where T : Component
	{
		List<T> parts = new List<T>();
		for (int i = 0; i < count; i++)
			parts.Add(owner.transform.Find(name + i).GetComponent<T>());
		return parts;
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
