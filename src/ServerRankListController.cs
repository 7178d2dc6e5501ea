/*
 * Shows the server-wide ranking by pointing m_ListToShow at the rank system's list, the same list
 * object rather than a copy. Each slot is wired to the server-slot click handler.
 */
using System;
using UnityEngine;

[Serializable]
public class ServerRankListController : BaseRankListController
{
	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		cUI_ServerRankListSlot component = contentRoot.gameObject.GetComponent<cUI_ServerRankListSlot>();
		component.SetData(this.m_ListToShow[itemId]);
		component.SetClickSlotCallback(new Action<int, Vector3>(Singleton<GUIRankMenu>.instance.OnClickServerRankSlot));
	}

	public override void InitList()
	{
		this.m_ListToShow = Project2App.instance.m_RankSystem.m_RankList;
	}
}
