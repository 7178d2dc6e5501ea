/*
 * Supplies the rank-list colour gradients and a base scrolling list controller for rank rows.
 * RankGradient returns a fixed four-corner gradient for rank one, rank two, rank three and every
 * other rank. BaseRankListController holds the rows to show in m_ListToShow and reports their
 * count to the list. It also shows or hides the two scroll arrows from the scroll position.
 * Subclasses fill the list in InitList.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RankGradient
{
	public static VertexGradient GetFirstGradient()
	{
		return new VertexGradient
		{
			topLeft = new Color32(254, 197, 0, 255),
			topRight = new Color32(254, 197, 0, 255),
			bottomLeft = new Color32(223, 131, 0, 255),
			bottomRight = new Color32(223, 131, 0, 255)
		};
	}

	public static VertexGradient GetSecondGradient()
	{
		return new VertexGradient
		{
			topLeft = new Color32(254, 254, 254, 255),
			topRight = new Color32(254, 254, 254, 255),
			bottomLeft = new Color32(183, 183, 183, 255),
			bottomRight = new Color32(183, 183, 183, 255)
		};
	}

	public static VertexGradient GetThirdGradient()
	{
		return new VertexGradient
		{
			topLeft = new Color32(254, 163, 57, 255),
			topRight = new Color32(254, 163, 57, 255),
			bottomLeft = new Color32(201, 104, 25, 255),
			bottomRight = new Color32(201, 104, 25, 255)
		};
	}

	/// <summary>
	/// Unlike the podium gradients, the corners here differ slightly from left to right as well as
	/// from top to bottom.
	/// </summary>
	public static VertexGradient GetNormalGradient()
	{
		return new VertexGradient
		{
			topLeft = new Color32(234, 234, 234, 255),
			topRight = new Color32(255, 255, 255, 255),
			bottomLeft = new Color32(157, 157, 157, 255),
			bottomRight = new Color32(158, 158, 158, 255)
		};
	}
}

[Serializable]
public class BaseRankListController : DynamicListController
{
	public tk2dSprite m_ArrowTop;

	public tk2dSprite m_ArrowBottom;

	public int m_NowClickID
	{
		get;
		private set;
	}

	protected List<S_PVPChart> m_ListToShow;

	public BaseRankListController()
	{
		this.m_NowClickID = 0;
	}

	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
	}

	protected override void ClearListObject(Transform contentRoot)
	{
		base.ClearListObject(contentRoot);
	}

	/// <summary>
	/// Both arrows are shown first, then hidden by scroll state. Content that fits the visible area
	/// hides both, Value at or below 0 hides only the top arrow, and Value at or above 1 hides only
	/// the bottom arrow. For example, Value 0.5 on long content keeps both arrows.
	/// </summary>
	public override void UpdateListGraphics()
	{
		base.UpdateListGraphics();
		this.m_ArrowTop.gameObject.SetActive(true);
		this.m_ArrowBottom.gameObject.SetActive(true);
		if (this.m_ScrollableArea.ContentLength <= this.m_ScrollableArea.VisibleAreaLength)
		{
			this.m_ArrowTop.gameObject.SetActive(false);
			this.m_ArrowBottom.gameObject.SetActive(false);
		}
		else if (this.m_ScrollableArea.Value <= 0f)
		{
			this.m_ArrowTop.gameObject.SetActive(false);
		}
		else if (this.m_ScrollableArea.Value >= 1f)
		{
			this.m_ArrowBottom.gameObject.SetActive(false);
		}
	}

	public override int GetDisplayDataCount()
	{
		// A null list, as before InitList has run, counts as zero rows.
		if (this.m_ListToShow == null)
		{
			return 0;
		}
		return this.m_ListToShow.Count;
	}

	public virtual void InitList()
	{
	}
}
