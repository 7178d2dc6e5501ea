/*
 * Builds the friend ranking from the local friend table plus the player's own entry, sorted by
 * pvpExp from highest to lowest. Each row slot is bound to the rank menu's friend-slot click
 * handler. InitList reuses the existing list, so calling it again rebuilds the rows rather than
 * adding to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FriendRankListController : BaseRankListController
{
	public class TopPriorityComparer : IComparer<S_PVPChart>
	{
		/// <summary>
		/// Puts higher pvpExp first by returning -1 when x is higher. Equal values return 0, with
		/// no further tie-break.
		/// </summary>
		public int Compare(S_PVPChart x, S_PVPChart y)
		{
			int result = 0;
			if (x.pvpExp > y.pvpExp)
			{
				result = -1;
			}
			else if (x.pvpExp < y.pvpExp)
			{
				result = 1;
			}
			return result;
		}
	}

	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		cUI_ServerRankListSlot component = contentRoot.gameObject.GetComponent<cUI_ServerRankListSlot>();
		component.SetData(this.m_ListToShow[itemId]);
		component.SetClickSlotCallback(new Action<int, Vector3>(Singleton<GUIRankMenu>.instance.OnClickFriendRankSlot));
	}

	public override void InitList()
	{
		// On later calls the existing list is cleared, so the rebuilt rows replace the old ones
		// instead of being added to them.
		if (this.m_ListToShow == null)
		{
			this.m_ListToShow = new List<S_PVPChart>();
		}
		else
		{
			this.m_ListToShow.Clear();
		}
		S_PVPChart s_PVPChart = null;
		Dictionary<int, S_FriendData>.Enumerator enumerator = Project2App.instance.roleSystem.GetRoleData().friendData.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, S_FriendData> current = enumerator.Current;
			s_PVPChart = new S_PVPChart();
			s_PVPChart.pvpExp = current.Value.pvpExp;
			s_PVPChart.roleDBID = current.Value.roleDBID;
			s_PVPChart.roleName = current.Value.roleName;
			s_PVPChart.openID = current.Value.openID;
			s_PVPChart.guildName = current.Value.guildName;
			s_PVPChart.icon1 = current.Value.guildIcon1;
			s_PVPChart.icon2 = current.Value.guildIcon2;
			s_PVPChart.icon3 = current.Value.guildIcon3;
			s_PVPChart.gameLv = current.Value.gameLv;
			s_PVPChart.country = current.Value.country;
			this.m_ListToShow.Add(s_PVPChart);
		}
		// The player is added as a row too, so they are ranked among their friends. The guild
		// fields keep their defaults when the player has no guild.
		S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
		s_PVPChart = new S_PVPChart();
		s_PVPChart.pvpExp = roleData.baseRoleData.pvpExp;
		s_PVPChart.roleDBID = roleData.roleDBID;
		s_PVPChart.roleName = roleData.baseRoleData.roleName;
		s_PVPChart.openID = roleData.accountData.openID;
		S_GuildBaseData myGuildData = Project2App.instance.m_GuildSystem.m_MyGuildData;
		if (myGuildData != null)
		{
			s_PVPChart.guildName = myGuildData.guildName;
			s_PVPChart.icon1 = myGuildData.icon1;
			s_PVPChart.icon2 = myGuildData.icon2;
			s_PVPChart.icon3 = myGuildData.icon3;
		}
		s_PVPChart.gameLv = roleData.baseRoleData.gameLv;
		this.m_ListToShow.Add(s_PVPChart);
		WelriNia.InsertionSort<S_PVPChart>(this.m_ListToShow, new Comparison<S_PVPChart>(new FriendRankListController.TopPriorityComparer().Compare));
		// Ranks come from the sorted position, starting at 1. Tied pvpExp values still get
		// distinct consecutive ranks; for example, 500, 500, 300 gives 1, 2, 3.
		for (int i = 0; i < this.m_ListToShow.Count; i++)
		{
			this.m_ListToShow[i].rank = i + 1;
		}
	}
}
