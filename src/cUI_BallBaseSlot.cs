/*
 * Drives a tk2d UI button's arrow hints. Init finds the button's children by fixed path names
 * under the given item, caches the main sprite's untrimmed size and each arrow's starting local
 * position, and hides the arrow group. SetArrowContentVisible then toggles that group: showing it
 * tweens each arrow 20 units along its own axis from the cached positions, and hiding it puts the
 * arrows back and stops their tweens. Init must run before SetArrowContentVisible, which reads the
 * references and positions Init stores; both methods are virtual so subclasses can extend them.
 */
using Holoville.HOTween;
using System.Runtime.CompilerServices;
using UnityEngine;

public class cUI_BallBaseSlot
{
	public tk2dUIItem m_Base;

	public Vector3 m_CurrectPos;

	public GameObject m_ButtonGraphic;

	public GameObject m_AnimContent;

	public tk2dBaseSprite m_MainSprite;

	public GameObject m_ArrowContent;

	public tk2dBaseSprite m_UpArrowSprite;

	public tk2dBaseSprite m_DownArrowSprite;

	public tk2dBaseSprite m_LeftArrowSprite;

	public tk2dBaseSprite m_RightArrowSprite;

	public cUI_PveGiftIcon m_PVEGiftIcon;

	/// <summary>
	/// Untrimmed bounds size of the main sprite, taken once in Init and not refreshed here.
	/// </summary>
	public Vector3 m_MainSprtieSize;

	/// <summary>
	/// Layout positions recorded in Init; they are the baseline for the show tweens and the reset
	/// targets on hide.
	/// </summary>
	public Vector3 m_UpArrowOriLocalPos;

	public Vector3 m_DownArrowOriLocalPos;

	public Vector3 m_LeftArrowOriLocalPos;

	public Vector3 m_RightArrowOriLocalPos;

	public bool m_RightToLeft = true;

	public virtual void Init(tk2dUIItem GameObjectParent)
	{
		this.m_Base = GameObjectParent;
		this.m_ButtonGraphic = GameObjectParent.transform.Find("ButtonGraphic").gameObject;
		this.m_AnimContent = this.m_Base.transform.Find("ButtonGraphic/AnimContent").gameObject;
		this.m_MainSprite = this.m_AnimContent.transform.Find("MainSprite").GetComponent<tk2dBaseSprite>();
		this.m_MainSprtieSize = this.m_MainSprite.GetUntrimmedBounds().size;
		this.m_ArrowContent = this.m_Base.transform.Find("ArrowContent").gameObject;
		// The group starts inactive so that the first SetArrowContentVisible(true) gets past its
		// activeSelf guard and starts the tweens.
		this.m_ArrowContent.SetActive(false);
		this.m_UpArrowSprite = this.m_ArrowContent.transform.Find("UpArrowSprite").GetComponent<tk2dBaseSprite>();
		this.m_DownArrowSprite = this.m_ArrowContent.transform.Find("DownArrowSprite").GetComponent<tk2dBaseSprite>();
		this.m_LeftArrowSprite = this.m_ArrowContent.transform.Find("LeftArrowSprite").GetComponent<tk2dBaseSprite>();
		this.m_RightArrowSprite = this.m_ArrowContent.transform.Find("RightArrowSprite").GetComponent<tk2dBaseSprite>();
		// The gift icon child is optional; when it is absent m_PVEGiftIcon stays null, so any use
		// of it needs a null check.
		if (this.m_Base.transform.Find("PVEGiftIcon") != null)
		{
			this.m_PVEGiftIcon = this.m_Base.transform.Find("PVEGiftIcon").GetComponent<cUI_PveGiftIcon>();
		}
		this.m_UpArrowOriLocalPos = this.m_UpArrowSprite.transform.localPosition;
		this.m_DownArrowOriLocalPos = this.m_DownArrowSprite.transform.localPosition;
		this.m_LeftArrowOriLocalPos = this.m_LeftArrowSprite.transform.localPosition;
		this.m_RightArrowOriLocalPos = this.m_RightArrowSprite.transform.localPosition;
	}

	public virtual void SetArrowContentVisible(bool bShow)
	{
		// Asking for the state the group already has is a no-op, so repeated calls do not restart
		// the tweens.
		if (this.m_ArrowContent.activeSelf == bShow)
		{
			return;
		}
		this.m_ArrowContent.SetActive(bShow);
		if (bShow)
		{
			// Up and down arrows move along y, left and right along x, each toward the opposite
			// side; an up arrow at (0, 50, 0) gets the target (0, 30, 0) over 0.6 seconds.
			Vector3 localPosition = new Vector3(this.m_UpArrowOriLocalPos.x, this.m_UpArrowOriLocalPos.y - 20f, this.m_UpArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(this.m_UpArrowSprite.transform, localPosition, 0.6f, 0f);
			localPosition = new Vector3(this.m_DownArrowOriLocalPos.x, this.m_DownArrowOriLocalPos.y + 20f, this.m_DownArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(this.m_DownArrowSprite.transform, localPosition, 0.6f, 0f);
			localPosition = new Vector3(this.m_LeftArrowOriLocalPos.x + 20f, this.m_LeftArrowOriLocalPos.y, this.m_LeftArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(this.m_LeftArrowSprite.transform, localPosition, 0.6f, 0f);
			localPosition = new Vector3(this.m_RightArrowOriLocalPos.x - 20f, this.m_RightArrowOriLocalPos.y, this.m_RightArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(this.m_RightArrowSprite.transform, localPosition, 0.6f, 0f);
		}
		else
		{
			// Snapping back to the cached positions and killing the tweens means the next show
			// starts from the layout positions, not from wherever a tween stopped.
			this.m_UpArrowSprite.transform.localPosition = this.m_UpArrowOriLocalPos;
			this.m_DownArrowSprite.transform.localPosition = this.m_DownArrowOriLocalPos;
			this.m_LeftArrowSprite.transform.localPosition = this.m_LeftArrowOriLocalPos;
			this.m_RightArrowSprite.transform.localPosition = this.m_RightArrowOriLocalPos;
			HOTween.Kill(this.m_UpArrowSprite.transform);
			HOTween.Kill(this.m_DownArrowSprite.transform);
			HOTween.Kill(this.m_LeftArrowSprite.transform);
			HOTween.Kill(this.m_RightArrowSprite.transform);
		}
	}
}
