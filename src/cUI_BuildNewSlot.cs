/*
 * Binds one entry of a build menu to a unit template and draws it. Init finds the child widgets
 * once, by fixed hierarchy paths. SetData then fills those widgets from an S_Unit_Tmp and the
 * current role data. While it does so, SetData builds one canBuild flag from three checks: the
 * level requirement, the built-versus-cap count and, for roads only, whether the map is
 * rebuilding. That flag decides whether the disable overlay shows and whether the background and
 * icon are drawn at half alpha. Init must run before SetData, because SetData uses every cached
 * widget without checking it.
 */
using System;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using Robot;

public class cUI_BuildNewSlot
{
	public tk2dUIItem m_Base;

	public tk2dSlicedSprite m_DisableSprite;

	public tk2dSprite m_Background_Normal;

	public tk2dSprite m_IconSprite;

	public tk2dUIItem m_BuildingNameUIItem;

	public TextMesh m_BuildingName3DText;

	public tk2dSprite m_QuestionMark;

	public tk2dSlicedSprite m_NeedLvSprite;

	public TextMesh m_NeedLvText;

	public tk2dSlicedSprite m_BuildingNumSprite;

	public TextMesh m_BuildingNumText;

	public tk2dTextMesh m_DebugGUIDText;

	public TextMeshPro m_PriceText;

	public TextMesh m_BuildTimeText;

	public TextMesh m_BuildingSizeText;

	public S_Unit_Tmp m_UnitTemplete;

	public int m_GUID;

	public int m_SlotGUID;

	private Vector2 m_BaseSize;

	private Vector3 m_OriLocalPos;

	public void Init(GameObject GameObjectParent)
	{
		this.m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		// This value is replaced a few statements later by the renderer bounds of
		// Background_Normal, and those bounds are the box SetData fits the icon into.
		this.m_BaseSize = this.m_Base.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().dimensions;
		this.m_DisableSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
		this.m_DisableSprite.gameObject.SetActive(false);
		this.m_Background_Normal = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Background_Normal").GetComponent<tk2dSprite>();
		// Renderer bounds are in world space, so the fitting box depends on the slot's scale and
		// rotation at the moment Init runs.
		this.m_BaseSize.x = this.m_Background_Normal.GetComponent<Renderer>().bounds.size.x;
		this.m_BaseSize.y = this.m_Background_Normal.GetComponent<Renderer>().bounds.size.y;
		this.m_IconSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
		// This is kept so SetData can put the icon back in place before it fits each new template.
		this.m_OriLocalPos = this.m_IconSprite.transform.localPosition;
		this.m_BuildingNameUIItem = GameObjectParent.transform.Find("ButtonGraphic/BuildingNameUIItem").GetComponent<tk2dUIItem>();
		this.m_BuildingName3DText = GameObjectParent.transform.Find("ButtonGraphic/BuildingNameUIItem/BuildingName3DText").GetComponent<TextMesh>();
		this.m_NeedLvSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/NeedSprite").GetComponent<tk2dSlicedSprite>();
		this.m_NeedLvSprite.gameObject.SetActive(false);
		this.m_NeedLvText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/NeedLvText").GetComponent<TextMesh>();
		this.m_NeedLvText.gameObject.SetActive(false);
		this.m_BuildingNumSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/CountSprite").GetComponent<tk2dSlicedSprite>();
		this.m_BuildingNumSprite.gameObject.SetActive(false);
		this.m_BuildingNumText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/CountSprite/BuildingNumText").GetComponent<TextMesh>();
		this.m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/TextDebugGUID").GetComponent<tk2dTextMesh>();
		this.m_PriceText = GameObjectParent.transform.Find("ButtonGraphic/GoldSprite/PriceText").GetComponent<TextMeshPro>();
		this.m_BuildTimeText = GameObjectParent.transform.Find("ButtonGraphic/StatusContent/BuildTime3DText").GetComponent<TextMesh>();
		this.m_BuildingSizeText = GameObjectParent.transform.Find("ButtonGraphic/StatusContent/BuildingSizeText").GetComponent<TextMesh>();
	}

	public void SetData(S_Unit_Tmp sData)
	{
		if (sData == null)
		{
			return;
		}
		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		if (roleData == null)
		{
			return;
		}
		// canBuild starts true and each failed check below clears it. Nothing sets it back to true
		// within the call.
		bool canBuild = true;
		this.m_GUID = sData.GUID;
		this.m_UnitTemplete = sData;
		this.m_Background_Normal.gameObject.SetActive(false);
		this.m_Background_Normal.gameObject.SetActive(true);
		if (sData.UnitResID != null)
		{
			// Scale and position are reset first, so the bounds measured below are the sprite's
			// natural size and not the fit left by the previous template.
			this.m_IconSprite.scale = new Vector3(1f, 1f, 1f);
			this.m_IconSprite.transform.localPosition = this.m_OriLocalPos;
			SpriteHelper.SetBuildingSprite(this.m_IconSprite, sData);
			Vector3 size = this.m_IconSprite.GetUntrimmedBounds().size;
			// The icon is scaled uniformly by its longer side, and only when that side overflows
			// the box. For example, a 200x100 icon in a box 100 wide gets scale 0.5 and becomes
			// 100x50. An icon smaller than the box stays at scale 1. A square icon takes the width
			// branch.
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
		this.m_BuildingName3DText.text = sData.Name_CH;
		this.m_NeedLvText.gameObject.SetActive(false);
		int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
		// Road-expansion entries are gated on mapExpandLv and every other type on castle level.
		// For example, with EnableLv 5 and castle level 3, the requirement text is formatted with
		// 5 and the slot is disabled.
		if (sData.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand)
		{
			if (roleData.baseRoleData.mapExpandLv >= sData.EnableLv)
			{
				this.m_NeedLvText.text = "";
			}
			else
			{
				this.m_NeedLvText.gameObject.SetActive(true);
				this.m_NeedLvText.text = string.Format(GameDataDB.StrID(1515), sData.EnableLv);
				canBuild = false;
			}
		}
		else if (castleLv >= sData.EnableLv)
		{
			this.m_NeedLvText.text = "";
		}
		else
		{
			this.m_NeedLvText.gameObject.SetActive(true);
			this.m_NeedLvText.text = string.Format(GameDataDB.StrID(106), sData.EnableLv);
			canBuild = false;
		}
		// Castle level 1 maps to index 0. Max keeps a level of 0 or below from giving a negative
		// index. At castle level 4 the cap is read from MaxCount[3].
		int levelIndex = Math.Max(Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
		int maxCount = 0;
		int builtCount = 0;
		if (sData.Type == ENUM_UnitType.ENUM_UnitType_Road)
		{
			maxCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
			builtCount = roleData.roadData.Count;
			// A locked entry gets a cap of 0, which hides the count badge further down.
			if (!canBuild)
			{
				maxCount = 0;
			}
			// A map rebuild disables road entries but still leaves their counter visible.
			if (Project2App.instance.mapManager.IsMapRebuilding)
			{
				canBuild = false;
			}
		}
		else if (sData.Type == ENUM_UnitType.ENUM_UnitType_MapExpand)
		{
			// Map expansion and road expansion use fixed caps instead of template data, with the
			// current expansion level as the built count.
			maxCount = 6;
			builtCount = roleData.baseRoleData.mapExpandLv;
			if (!canBuild)
			{
				maxCount = 0;
			}
		}
		else if (sData.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand)
		{
			maxCount = 20;
			builtCount = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
			if (!canBuild)
			{
				maxCount = 0;
			}
		}
		else
		{
			// Here the cap comes from the template's per-castle-level array, which must have at
			// least levelIndex + 1 entries.
			maxCount = sData.MaxCount[levelIndex];
			if (sData.Type == ENUM_UnitType.ENUM_UnitType_Trap)
			{
				builtCount = Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(sData.GetGUID());
			}
			else if (sData.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				builtCount = WelriNia.GetDecoBuiltCount(sData);
			}
			else
			{
				builtCount = Project2App.instance.roleSystem.GetRoleData().GetSpecBuildingCount(sData);
			}
		}
		this.m_BuildingNumSprite.gameObject.SetActive(false);
		// A cap of 0 or less hides the badge and does not touch canBuild. Otherwise the badge
		// shows "built / cap", and reaching the cap turns the text red and disables the slot. For
		// example, 3 / 3 is red and blocked, while 2 / 3 is white.
		if (maxCount <= 0)
		{
			this.m_BuildingNumText.text = "";
		}
		else
		{
			this.m_BuildingNumSprite.gameObject.SetActive(true);
			this.m_BuildingNumText.text = string.Format("{0} / {1}", builtCount, maxCount);
			if (builtCount >= maxCount)
			{
				canBuild = false;
				this.m_BuildingNumText.color = WelriNia.ConvertRGBToColor(254, 0, 0);
			}
			else
			{
				this.m_BuildingNumText.color = Color.white;
			}
		}
		this.m_DebugGUIDText.gameObject.SetActive(false);
		this.m_DebugGUIDText.text = "";
		// A trap's price is read from its Cost array at the index of how many traps of that
		// template are already owned, so each further trap can cost a different amount. For
		// example, owning 2 gives Cost[2]. Once the owned count reaches the total allowed, the
		// price shows "--".
		if (sData.Type == ENUM_UnitType.ENUM_UnitType_Trap)
		{
			S_Trap_Tmp trapTemplate = GameDataDB.TrapDB.GetData(sData.GetGUID());
			int trapCount = Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(sData.GetGUID());
			if (trapCount >= WelriNia.GetTrapTotalEnableCount(trapTemplate.GetGUID()))
			{
				this.m_PriceText.text = "--";
			}
			else
			{
				this.m_PriceText.text = string.Format("{0:N0}", trapTemplate.Cost[trapCount]);
				int gold = roleData.baseRoleData.gold;
				if (trapTemplate.Cost[trapCount] > gold)
				{
					this.m_PriceText.faceColor = new Color32(byte.MaxValue, 0, 0, byte.MaxValue);
				}
				else
				{
					this.m_PriceText.faceColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
				}
			}
		}
		else if (sData.Type == ENUM_UnitType.ENUM_UnitType_RodeEditor)
		{
			this.m_PriceText.text = "--";
		}
		else if (sData.Cost == 0)
		{
			// A cost of zero shows a localized string instead of "0".
			this.m_PriceText.text = GameDataDB.StrID(183);
		}
		else
		{
			this.m_PriceText.text = string.Format("{0:N0}", sData.Cost);
		}
		// Non-trap prices are coloured here, after the text is set, and turn red when Cost exceeds
		// current gold. Traps colour their price inside their own branch.
		if (sData.Type != ENUM_UnitType.ENUM_UnitType_Trap)
		{
			int gold2 = roleData.baseRoleData.gold;
			if (sData.Cost > gold2)
			{
				this.m_PriceText.faceColor = new Color32(byte.MaxValue, 0, 0, byte.MaxValue);
			}
			else
			{
				this.m_PriceText.faceColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
			}
		}
		if (sData.BuildTime == 0)
		{
			this.m_BuildTimeText.text = "--";
		}
		else
		{
			// BuildTime is in seconds. For example, 90 becomes a TimeSpan of 1 minute 30 seconds
			// before it is formatted.
			TimeSpan p_TimeSpan = new TimeSpan(0, 0, sData.BuildTime);
			this.m_BuildTimeText.text = WelriNia.TimeSpanToString(p_TimeSpan);
		}
		// "--" is shown only when both dimensions are zero. Otherwise the text reads, for example,
		// "2 x 3".
		if (sData.SpaceX == 0 && sData.SpaceY == 0)
		{
			this.m_BuildingSizeText.text = "--";
		}
		else
		{
			this.m_BuildingSizeText.text = sData.SpaceX + " x " + sData.SpaceY;
		}
		this.m_DisableSprite.gameObject.SetActive(false);
		// The slot object is reused, so the enabled path has to restore full alpha after an
		// earlier disabled draw.
		if (!canBuild)
		{
			this.m_DisableSprite.gameObject.SetActive(true);
			SpriteHelper.SetAlpha(this.m_Background_Normal, 0.5f);
			SpriteHelper.SetAlpha(this.m_IconSprite, 0.5f);
			return;
		}
		SpriteHelper.SetAlpha(this.m_Background_Normal, 1f);
		SpriteHelper.SetAlpha(this.m_IconSprite, 1f);
	}

	/// <summary>
	/// Only the slot's identity is cleared. The widgets keep whatever the last SetData drew.
	/// </summary>
	public void SetEmpty()
	{
		this.m_GUID = -1;
		this.m_UnitTemplete = null;
	}
}
