/*
 * Fills one row of the building list for a building the player has placed. Init caches the child
 * widgets by hierarchy path and puts in placeholder text. SetData combines the building record,
 * its unit template and its S_TempBuildingData stats to show level, citizen slots, HP, attack,
 * defense, production, name and a state icon. A switch on unit type decides which stat fields show
 * "--". A second switch, on the list's current sort type, enlarges the matching stat and turns it
 * red. SetData returns early if the template or temp data is missing, and skips the state icon and
 * sort highlight when the map manager cannot find the building.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Robot;

public class cUI_BuildingListSlot
{
	public tk2dUIItem m_Base;

	public tk2dSlicedSprite m_DisableSprite;

	public GameObject m_MainContent;

	public tk2dSprite m_IconSprite;

	public tk2dTextMesh m_LVTitleText;

	public tk2dTextMesh m_LVText;

	public tk2dTextMesh m_DebugGUIDText;

	public GameObject m_SelectContent;

	public GameObject m_StatusContent;

	public tk2dTextMesh m_HPText;

	public tk2dTextMesh m_AttackText;

	public tk2dTextMesh m_DefenseText;

	public tk2dSprite m_ProduceTypeSprite;

	public tk2dTextMesh m_ProduceSpeedText;

	public tk2dTextMesh m_OutputText;

	/// <summary>
	/// SetData indexes this array by citizen slot up to the template's MaxCitizen, so it relies on
	/// MaxCitizen being at most 3.
	/// </summary>
	public tk2dSlicedSprite[] m_StatusIcon = new tk2dSlicedSprite[3];

	public tk2dSprite m_BuildingStatusIcon;

	public TextMesh m_NameText;

	public S_BuildingData m_BuildingData;

	public int m_GUID;

	public void Init(GameObject GameObjectParent)
	{
		this.m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		this.m_DisableSprite = GameObjectParent.transform.Find("ButtonGraphic/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
		this.m_DisableSprite.gameObject.SetActive(false);
		this.m_IconSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
		this.m_LVTitleText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LVTitleText").GetComponent<tk2dTextMesh>();
		this.m_LVTitleText.text = "LV:";
		this.m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LVTitleText/LVValueText").GetComponent<tk2dTextMesh>();
		this.m_LVText.text = "0";
		for (int i = 0; i < 3; i++)
		{
			// The children are expected to be named StatusIcon0 to StatusIcon2 under
			// StatusContent.
			this.m_StatusIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StatusContent/StatusIcon" + i).GetComponent<tk2dSlicedSprite>();
		}
		this.m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
		this.m_DebugGUIDText.text = "GUID 0";
		this.m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		this.m_SelectContent.SetActive(false);
		this.m_StatusContent = GameObjectParent.transform.Find("ButtonGraphic/StatusContent").gameObject;
		this.m_HPText = this.m_StatusContent.transform.Find("HPBGSprite/HPText").GetComponent<tk2dTextMesh>();
		this.m_HPText.text = "0";
		this.m_AttackText = this.m_StatusContent.transform.Find("AttackBGSprite/AttackText").GetComponent<tk2dTextMesh>();
		this.m_AttackText.text = "0";
		this.m_DefenseText = this.m_StatusContent.transform.Find("DefenseBGSprite/DefenseText").GetComponent<tk2dTextMesh>();
		this.m_DefenseText.text = "0";
		this.m_ProduceTypeSprite = this.m_StatusContent.transform.Find("ProduceSpeedBGSprite/ProduceTypeSprite").GetComponent<tk2dSprite>();
		this.m_ProduceTypeSprite.gameObject.SetActive(false);
		this.m_ProduceSpeedText = this.m_StatusContent.transform.Find("ProduceSpeedBGSprite/ProduceSpeedText").GetComponent<tk2dTextMesh>();
		this.m_ProduceSpeedText.text = "0";
		this.m_OutputText = this.m_StatusContent.transform.Find("OutputBGSprite/OutputText").GetComponent<tk2dTextMesh>();
		this.m_OutputText.text = "0";
		this.m_BuildingStatusIcon = GameObjectParent.transform.Find("ButtonGraphic/NameContent/StatusSprite").GetComponent<tk2dSprite>();
		this.m_BuildingStatusIcon.gameObject.SetActive(false);
		this.m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
		// This placeholder name stays visible until SetData assigns the template name.
		this.m_NameText.text = "一二三四五\n六七八九十";
	}

	public void SetData(S_BuildingData sData)
	{
		if (sData == null)
		{
			return;
		}
		// The GUID and record are stored before any lookup, so on an early return the slot already
		// refers to the new building while its widgets still show the old values.
		this.m_GUID = sData.guid;
		this.m_BuildingData = sData;
		S_Unit_Tmp unitTemplateByBuildingGUID = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(sData.guid);
		if (unitTemplateByBuildingGUID == null)
		{
			return;
		}
		S_TempBuildingData tempBuildingData = null;
		// A building with no entry in tempBuildingData is logged by GUID and the rest of the row
		// is left unchanged.
		Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(this.m_GUID, out tempBuildingData);
		if (tempBuildingData == null)
		{
			Debug.Log(string.Format("S_TempBuildingData not Find!, GUID: {0}", this.m_GUID));
			return;
		}
		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		if (roleData == null)
		{
			return;
		}
		if (unitTemplateByBuildingGUID.UnitResID != null)
		{
			this.m_IconSprite.SetSprite(unitTemplateByBuildingGUID.UnitResID);
		}
		this.m_LVText.text = unitTemplateByBuildingGUID.Level.ToString();
		bool isBunker = unitTemplateByBuildingGUID.Type == ENUM_UnitType.ENUM_UnitType_Bunker;
		bool isBizBuilding = C_RoleDataEx.IsBizBuildingUnit(unitTemplateByBuildingGUID.Type);
		bool isTower = unitTemplateByBuildingGUID.Type == ENUM_UnitType.ENUM_UnitType_Tower;
		// All three indicators are hidden first. Bunkers and business buildings then show one
		// indicator per citizen slot, and every other type shows none.
		for (int i = 0; i < 3; i++)
		{
			this.m_StatusIcon[i].gameObject.SetActive(false);
		}
		if (isBunker)
		{
			for (int j = 0; j < unitTemplateByBuildingGUID.MaxCitizen; j++)
			{
				// ExistY means the citizen GUID stored in this slot matches a known citizen.
				// Anything else, such as an unassigned slot, shows ExistN.
				if (roleData.citizenData.ContainsKey(this.m_BuildingData.bunker.citizenGUID[j]))
				{
					this.m_StatusIcon[j].SetSprite("Icon_Citizen_ExistY");
				}
				else
				{
					this.m_StatusIcon[j].SetSprite("Icon_Citizen_ExistN");
				}
				this.m_StatusIcon[j].gameObject.SetActive(true);
			}
		}
		else if (isBizBuilding)
		{
			for (int k = 0; k < unitTemplateByBuildingGUID.MaxCitizen; k++)
			{
				if (roleData.citizenData.ContainsKey(this.m_BuildingData.business.citizenGUID[k]))
				{
					this.m_StatusIcon[k].SetSprite("Icon_Citizen_ExistY");
				}
				else
				{
					this.m_StatusIcon[k].SetSprite("Icon_Citizen_ExistN");
				}
				this.m_StatusIcon[k].gameObject.SetActive(true);
			}
		}
		this.m_DebugGUIDText.text = "";
		this.m_DebugGUIDText.gameObject.SetActive(false);
		// Every stat starts in the normal colour at scale 0.9. The sort switch at the end raises
		// only the sorted stat to scale 1 in the highlight colour.
		Color normalColor = WelriNia.ConvertRGBToColor(102, 52, 28);
		Color highlightColor = WelriNia.ConvertRGBToColor(255, 33, 33);
		// These defaults are set for every type, and the type switch below only overrides the
		// fields that do not apply.
		this.m_HPText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.maxHP);
		this.m_HPText.color = normalColor;
		this.m_HPText.scale = new Vector3(0.9f, 0.9f, 1f);
		this.m_AttackText.text = "--";
		this.m_AttackText.color = normalColor;
		this.m_AttackText.scale = new Vector3(0.9f, 0.9f, 1f);
		this.m_DefenseText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.defense);
		this.m_DefenseText.color = normalColor;
		this.m_DefenseText.scale = new Vector3(0.9f, 0.9f, 1f);
		this.m_ProduceTypeSprite.gameObject.SetActive(false);
		this.m_ProduceSpeedText.text = string.Format("{0:N0}", GUIBuildingList.GetProduceOutputValuePerHour(sData.guid));
		this.m_ProduceSpeedText.color = normalColor;
		this.m_OutputText.text = string.Format("{0:N0}\nMax:{1:N0}", GUIBuildingList.GetProduceOutputValue(sData.guid), GUIBuildingList.GetProduceMaxOutputValue(sData.guid));
		this.m_OutputText.color = normalColor;
		this.m_OutputText.scale = new Vector3(0.9f, 0.9f, 1f);
		// Towers show attack DPS and blank out production. Bunkers blank out production. The
		// listed passive types keep the defaults. In the default branch, business buildings show a
		// gold or SP resource icon, and function buildings blank out production.
		switch (unitTemplateByBuildingGUID.Type)
		{
		case ENUM_UnitType.ENUM_UnitType_Tower:
			this.m_AttackText.text = string.Format("{0:N0}/s", GUIBuildingList.GetBuildingAttackDPSByGUID(this.m_GUID));
			this.m_ProduceSpeedText.text = "--";
			this.m_OutputText.text = "--";
			break;
		case ENUM_UnitType.ENUM_UnitType_Bunker:
			this.m_ProduceSpeedText.text = "--";
			this.m_OutputText.text = "--";
			break;
		case ENUM_UnitType.ENUM_UnitType_NULL:
		case ENUM_UnitType.ENUM_UnitType_MapExpand:
		case ENUM_UnitType.ENUM_UnitType_Road:
		case ENUM_UnitType.ENUM_UnitType_Deco:
		case ENUM_UnitType.ENUM_UnitType_Castle:
		case ENUM_UnitType.ENUM_UnitType_Landform:
			break;
		default:
			if (C_RoleDataEx.IsBizBuildingUnit(unitTemplateByBuildingGUID.Type))
			{
				if (unitTemplateByBuildingGUID.Type == ENUM_UnitType.ENUM_UnitType_Gold)
				{
					this.m_ProduceTypeSprite.SetSprite("Icon_Gold_new");
				}
				else if (unitTemplateByBuildingGUID.Type == ENUM_UnitType.ENUM_UnitType_SP)
				{
					this.m_ProduceTypeSprite.SetSprite("Icon_SP_new");
				}
				this.m_ProduceTypeSprite.gameObject.SetActive(true);
			}
			else if (C_RoleDataEx.IsFunctionBuildingUnit(unitTemplateByBuildingGUID.Type))
			{
				this.m_ProduceSpeedText.text = "--";
				this.m_OutputText.text = "--";
			}
			break;
		}
		this.m_BuildingStatusIcon.gameObject.SetActive(false);
		this.m_NameText.text = unitTemplateByBuildingGUID.Name_CH;
		this.m_DisableSprite.gameObject.SetActive(false);
		// A building the map manager cannot find gets no state icon or sort highlight, so every
		// stat stays in the normal colour.
		if (Project2App.instance.mapManager.FindBuilding(this.m_BuildingData.guid) == null)
		{
			return;
		}
		// Build and Upgrade share the upgrading icon, and Disable also shows the grey overlay. For
		// Normal, only a Temple gets an icon: god-power upgrading takes precedence over god-power
		// creating, and with neither the icon stays hidden.
		switch (this.m_BuildingData.state)
		{
		case ENUM_BuildingState.ENUM_BuildingState_Build:
			this.m_BuildingStatusIcon.SetSprite("Icon_BuildingLvUpgrading");
			this.m_BuildingStatusIcon.gameObject.SetActive(true);
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Upgrade:
			this.m_BuildingStatusIcon.SetSprite("Icon_BuildingLvUpgrading");
			this.m_BuildingStatusIcon.gameObject.SetActive(true);
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Disable:
			this.m_BuildingStatusIcon.SetSprite("Icon_BuildingDisable");
			this.m_BuildingStatusIcon.gameObject.SetActive(true);
			this.m_DisableSprite.gameObject.SetActive(true);
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Normal:
			if (!isBizBuilding && !isBunker && !isTower && unitTemplateByBuildingGUID.Type == ENUM_UnitType.ENUM_UnitType_Temple)
			{
				if (roleData.IsAnyGodPowerUpgrading())
				{
					this.m_BuildingStatusIcon.SetSprite("Icon_BuildingFunctionUpgrading");
					this.m_BuildingStatusIcon.gameObject.SetActive(true);
				}
				else if (roleData.IsAnyGodPowerCreating())
				{
					this.m_BuildingStatusIcon.SetSprite("Icon_BuildingFunctionProduce");
					this.m_BuildingStatusIcon.gameObject.SetActive(true);
				}
			}
			break;
		}
		// Any sort type not listed here leaves all stats in the normal style.
		switch (Singleton<GUIBuildingList>.instance.m_BuildingAttributeSort.sortType)
		{
		case ENUM_BuildingListAttributeSortType.HP:
			this.m_HPText.color = highlightColor;
			this.m_HPText.scale = new Vector3(1f, 1f, 1f);
			break;
		case ENUM_BuildingListAttributeSortType.Attack:
			this.m_AttackText.color = highlightColor;
			this.m_AttackText.scale = new Vector3(1f, 1f, 1f);
			break;
		case ENUM_BuildingListAttributeSortType.Defense:
			this.m_DefenseText.color = highlightColor;
			this.m_DefenseText.scale = new Vector3(1f, 1f, 1f);
			break;
		case ENUM_BuildingListAttributeSortType.ProduceSpeed:
			this.m_ProduceSpeedText.color = highlightColor;
			this.m_ProduceSpeedText.scale = new Vector3(1f, 1f, 1f);
			break;
		case ENUM_BuildingListAttributeSortType.Output:
			this.m_OutputText.color = highlightColor;
			this.m_OutputText.scale = new Vector3(1f, 1f, 1f);
			break;
		}
	}

	/// <summary>
	/// The stat texts and icons are not reset, and only the disable and selection overlays are
	/// hidden.
	/// </summary>
	public void SetEmpty()
	{
		this.m_BuildingData = null;
		this.m_GUID = -1;
		this.m_DisableSprite.gameObject.SetActive(false);
		this.m_SelectContent.SetActive(false);
	}
}
