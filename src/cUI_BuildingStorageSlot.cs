/*
 * Shows one stored building type with its icon, amount and level. Awake records the frame's size
 * and the icon's position. SetData fits the template's icon inside the frame by its longer side
 * and fills in the texts. SetEmpty clears only the identity.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class cUI_BuildingStorageSlot : MonoBehaviour
{
	public tk2dUIItem m_SlotButton;

	public tk2dSprite m_Frame;

	public tk2dSprite m_IconSprite;

	public TextMesh m_AmountText;

	public TMPro.TextMeshPro m_LvText;

	public S_Unit_Tmp m_UnitTemplete;

	public int m_GUID;

	private Vector2 m_BaseSize;

	private Vector3 m_OriLocalPos;

	protected virtual void Awake()
	{
		// These are world-space renderer bounds taken at Awake, and they serve as the box the icon
		// is fitted into.
		this.m_BaseSize = this.m_Frame.GetComponent<Renderer>().bounds.size;
		this.m_OriLocalPos = this.m_IconSprite.transform.localPosition;
	}

	public void SetData(BuildingShowData showData)
	{
		if (showData == null)
		{
			return;
		}
		if (Project2App.instance.roleSystem.GetRoleData() == null)
		{
			return;
		}
		this.m_GUID = showData.Tmp.GUID;
		this.m_UnitTemplete = showData.Tmp;
		if (this.m_UnitTemplete.UnitResID != null)
		{
			// The scale is reset before measuring, so the fit is computed from the sprite's
			// natural size.
			this.m_IconSprite.scale = new Vector3(1f, 1f, 1f);
			SpriteHelper.SetBuildingSprite(this.m_IconSprite, this.m_UnitTemplete);
			Vector3 size = this.m_IconSprite.GetUntrimmedBounds().size;
			if (size.x >= size.y)
			{
				if (size.x > this.m_BaseSize.x)
				{
					float widthScale = this.m_BaseSize.x / size.x;
					this.m_IconSprite.scale = new Vector3(widthScale, widthScale, 1f);
				}
			}
			else if (size.y > this.m_BaseSize.y)
			{
				float heightScale = this.m_BaseSize.y / size.y;
				this.m_IconSprite.scale = new Vector3(heightScale, heightScale, 1f);
			}
		}
		this.m_AmountText.text = showData.Amount.ToString();
		// The level is prefixed with a localized label inside TextMeshPro subscript tags.
		this.m_LvText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), this.m_UnitTemplete.Level);
	}

	public void SetEmpty()
	{
		this.m_GUID = -1;
		this.m_UnitTemplete = null;
	}
}
