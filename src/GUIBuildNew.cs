/// <summary>
/// 蓋新建築物主選單
/// </summary>
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using TMPro;
using Robot;

//===================================
//            Singleton
//===================================

[PrefabAttribute(
	"Prefabs/HUD/Menu/BuildNewMenu"
	)]
public class GUIBuildNew : Singleton<GUIBuildNew>
{
#region __cSingleton__
	///********************************************************************
	// Methods
	///********************************************************************
	protected virtual void Awake()
	{
		InitPos();
		// The close button goes through OnCloseButtonClick, which calls CloseEX rather than Close,
		// so the button stays disabled until Close turns it back on.
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;

		// InitTag sets the starting tab before this handler is attached, so that first
		// SelectedIndex assignment does not reach OnTagToggleButtonGroupChange through this
		// subscription.
		InitTag();
		m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;

		// CollectUnit fills the master template list only once. CreateListGraphics then wraps the
		// pooled list items into slots and wires each slot's clicks to this menu's handlers.
		CollectUnit();

		m_BuilingListDynamicListController.CreateListGraphics();
	}
#endregion // __cSingleton__

#region __MonoBehaviour
	void Start()
	{
		// Sizes the mask collider to the whole UI screen. Update raycasts against it, so a tap
		// anywhere hides an open tip.
		m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(
			SpriteHelper.GetScreenWidthForUI(),
			SpriteHelper.GetScreenHeightForUI(),
			1.0f);
	}

	/// <summary>
	/// 每禎更新
	/// </summary>
	void Update()
	{
		// Only runs while a tip is showing. A left click whose ray from the GUI camera hits the
		// full-screen mask collider hides the tip. This is also why OnBuildingNameClick ignores
		// clicks while a tip is up.
		if (m_tipScript.GetShow())
		{
			if (Input.GetKeyDown(KeyCode.Mouse0))
			{
				// The ray comes from the GUI camera because the mask collider lives in UI space,
				// not in the game camera's world.
				Ray ray = Singleton<Project2App>.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				RaycastHit rayCastHit;        
				if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out rayCastHit, float.PositiveInfinity))
				{
					m_tipScript.SetHide();
				}
			}
		}
	}
#endregion // __MonoBehaviour

#region iPhoneHUDLike
	void OnEnable()
	{
		// Subscribes and unsubscribes in OnEnable/OnDisable as a pair, so the controller gets
		// scroll events only while the menu is active and never twice.
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll += m_BuilingListDynamicListController.OnScroll;
	}

    void OnDisable()
	{
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll -= m_BuilingListDynamicListController.OnScroll;
	}
#endregion // iPhoneHUDLike

	/// <summary>
	/// Registers the menu with the translucent-mask and input-lock lists that Close later removes
	/// it from. It rebuilds the list for the current tab and updates the per-tab count badges
	/// before base.Open runs.
	/// </summary>
	public override void Open()
	{
		Singleton<Project2App>.instance.AddShowTranslucentMaskMenuList(this.gameObject);
		Singleton<Project2App>.instance.mapManager.AddLockInputMenuList(this.gameObject);

		RefreshSlotAll();

		Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);

		UpdateCountContent();

		base.Open();
	}

    /// <summary>
    /// Undoes each registration made in Open, and re-enables the close button that CloseEX
    /// disabled.
    /// </summary>
    public override void Close()
	{
		base.Close();

		m_CloseButton.enabled = true;
		Singleton<Project2App>.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
		Singleton<Project2App>.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
	
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}

	/// <summary>
	/// Leaves the close button disabled after base.CloseEX; only Close enables it again.
	/// </summary>
	public override void CloseEX()
	{
		base.CloseEX();

		m_CloseButton.enabled = false;
	}

#region BuildNewConfirm
	/// <summary>
	/// Decides whether a template may be bought; when bMessage is true, each refusal also shows a
	/// message box. A null template, or one whose GUID has no item mall entry, fails before any
	/// type check, so even Road needs a mall entry. Map expansion is limited by castle level and a
	/// cap of 6 purchased levels. Road expansion is limited by the map expansion level and a cap of
	/// 20. Any other type passes.
	/// </summary>
	public static bool CheckCanBuyExpand(S_Unit_Tmp unitTemplete, bool bMessage)
	{
		if (unitTemplete == null)
		{
			return false;
		}
		
		int guid = unitTemplete.GUID;
		S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(guid);
		if (itemMallData == null)
		{
			return false;
		}
		
		int maxBuyCount = 0;

		// Road templates pass unconditionally once their item mall entry exists.
		if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Road)
		{
			return true;
		}

		if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_MapExpand)
		{
			// EnableLv is compared against the castle level here, but against the map expansion
			// level in the road expansion branch.
			if (unitTemplete.EnableLv > Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv())
			{
				if (bMessage)
				{
					Singleton<GUIMessageBox>.instance.Show(
						GameDataDB.StrID(147),
						GameDataDB.StrID(137),
						ENUM_MessageBoxType.OK);
				}
				return false;
			}

			maxBuyCount = 6;
			// Refused once mapExpandLv reaches 6, the same cap GetUnitTempleteByTypeFilter uses
			// for the map expansion entry.
			if (Singleton<Project2App>.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv >= maxBuyCount)
			{
				if (bMessage)
				{
					Singleton<GUIMessageBox>.instance.Show(
						GameDataDB.StrID(152),
						GameDataDB.StrID(137),
						ENUM_MessageBoxType.OK);
				}
				return false;
			}

			return true;
		}
		else if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand)
		{
			// For road expansion, EnableLv holds the item mall RequireLV copied in
			// GetUnitTempleteByTypeFilter. It is checked against the map expansion level, so the
			// map must be expanded far enough first.
			int addRoadLv = Singleton<Project2App>.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv;
			if (unitTemplete.EnableLv > addRoadLv)
			{
				if (bMessage)
				{
					Singleton<GUIMessageBox>.instance.Show(
						GameDataDB.StrID(153),
						GameDataDB.StrID(137),
						ENUM_MessageBoxType.OK);
				}
				return false;
			}

			maxBuyCount = 20;
			// GetCanBuySpaceExpandLv reports tiers as position plus 2. Reaching tier 20 means
			// every tier up to the one GetUnitTempleteByTypeFilter keeps listed as the cap entry
			// has been bought.
			if (GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Road) >= maxBuyCount)
			{
				if (bMessage)
				{
					Singleton<GUIMessageBox>.instance.Show(
						GameDataDB.StrID(152),
						GameDataDB.StrID(137),
						ENUM_MessageBoxType.OK);
				}
				return false;
			}
			
			return true;
		}
		
		return true;
	}

	/// <summary>
	/// Converts the castle's purchased amount for one resource into a tier. Item mall entries in
	/// that resource's GUID range are walked in order, and each entry's Count is subtracted. Every
	/// entry fully covered raises the tier to its position plus 2. Example with counts 5,5,5 and 7
	/// purchased: the first entry leaves 2, giving tier 2; the second would go to -3, so the result
	/// is 2. With 0 purchased the result is 1. If there is no castle, 1 is returned.
	/// </summary>
	public static int GetCanBuySpaceExpandLv(ENUM_ResourceMaxType emType)
	{
		int returnLv = 1;
		S_BuildingData castleData = Singleton<Project2App>.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
		if (castleData == null)
		{
			return returnLv;
		}

		int expandTotolCount = 0;
		int expandGUIDStart = 0;
		int expandGUIDEnd = 0;
		// An emType not listed leaves start and end at 0, so the loop looks up GUID 0 once.
		switch (emType)
		{
		case (ENUM_ResourceMaxType.ENUM_ResourceMax_Worker):
			{
				expandTotolCount = castleData.castle.spaceExpand_Worker;
				expandGUIDStart = GameDefine.ITEMMALL_CASTLE_EXPAND_WORKER_STARTID;
				expandGUIDEnd = GameDefine.ITEMMALL_CASTLE_EXPAND_WORKER_ENDID;
			}
			break;

		case (ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen):
			{
				expandTotolCount = castleData.castle.spaceExpand_Citizen;
				expandGUIDStart = GameDefine.ITEMMALL_CASTLE_EXPAND_CITIZEN_STARTID;
				expandGUIDEnd = GameDefine.ITEMMALL_CASTLE_EXPAND_CITIZEN_ENDID;
			}
			break;

		case (ENUM_ResourceMaxType.ENUM_ResourceMax_Road):
			{
				expandTotolCount = castleData.castle.spaceExpand_Road;
				expandGUIDStart = GameDefine.ITEMMALL_ROAD_EXPAND_STARTID;
				expandGUIDEnd = GameDefine.ITEMMALL_ROAD_EXPAND_ENDID;
			}
			break;

		case (ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv):
			{
				expandTotolCount = castleData.castle.spaceExpand_BarrackStarLv;
				expandGUIDStart = GameDefine.ITEMMALL_CASTLE_EXPAND_BARRACKSTARLV_STARTID;
				expandGUIDEnd = GameDefine.ITEMMALL_CASTLE_EXPAND_BARRACKSTARLV_ENDID;
			}
			break;

		}

		// GUIDs with no mall entry are skipped without changing the tier. Because the tier comes
		// from the position and not a counter, a gap makes it jump.
		for (int expandGUID = expandGUIDStart; expandGUID <= expandGUIDEnd; expandGUID++)
		{
			S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
			if (itemMallData != null)
			{
				expandTotolCount-=itemMallData.Count;
				if (expandTotolCount < 0)
				{
					break;
				}

				// 1 + (expandGUID - start) + 1: the first entry in the range, once covered, yields
				// tier 2.
				returnLv = 1 + expandGUID - expandGUIDStart + 1;
			}
		}

		return returnLv;
	}

	/// <summary>
	/// Same walk as GetCanBuySpaceExpandLv with ENUM_ResourceMax_Road, written out for the road
	/// range only.
	/// </summary>
	public static int GetCanBuySpaceExpand_RoadLv()
	{
		int returnLv = 1;
		S_BuildingData castleData = Singleton<Project2App>.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
		if (castleData == null)
		{
			return returnLv;
		}

		int expandTotolCount = castleData.castle.spaceExpand_Road;
		int expandGUIDStart = GameDefine.ITEMMALL_ROAD_EXPAND_STARTID;
		int expandGUIDEnd = GameDefine.ITEMMALL_ROAD_EXPAND_ENDID;

		for (int expandGUID = expandGUIDStart; expandGUID <= expandGUIDEnd; expandGUID++)
		{
			S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
			if (itemMallData != null)
			{
				expandTotolCount-=itemMallData.Count;
				if (expandTotolCount < 0)
				{
					break;
				}

				returnLv = 1 + expandGUID - expandGUIDStart + 1;
			}
		}

		return returnLv;
	}

	/// <summary>
	/// Returns the GUID of the building under construction or upgrade with the least remaining
	/// time, or -1 if there is none. Remaining time comes from WelriNia.CacluLeftTime, given the
	/// creation time and the template's BuildTime in seconds. Buildings whose template is not found
	/// are ignored.
	/// </summary>
	public static int GetUpgradeingLessTimeBuilding()
	{
		int buildingGUID = -1;
		System.TimeSpan buildingLeftTime = new TimeSpan(0);
		foreach(KeyValuePair<int, S_BuildingData> buildingPair in Singleton<Project2App>.instance.roleSystem.GetRoleData().buildingData)
		{
			S_BuildingData buildingData = buildingPair.Value;
			if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Create ||
				buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
			{
				S_Unit_Tmp addUnitData = GameDataDB.UnitDB.GetData(buildingData.tmpID);
				if (addUnitData != null)
				{
					System.TimeSpan addLeftTime = WelriNia.CacluLeftTime(
						buildingData.createTime,
						new TimeSpan(0, 0, addUnitData.BuildTime));

					// The -1 check accepts the first candidate whatever its time. On equal times
					// the earlier one in dictionary enumeration order is kept, because the
					// comparison is strict.
					if (buildingGUID == -1 ||
						(addLeftTime.TotalSeconds < buildingLeftTime.TotalSeconds))
					{
						buildingLeftTime = addLeftTime;
						buildingGUID = buildingData.guid;
					}
				}
			}
		}
		
		return buildingGUID;
	}

	/// <summary>
	/// Gives a zero TimeSpan when the GUID is unknown or its template is not found. The building's
	/// state is not checked, so a finished building still gets a computed value.
	/// </summary>
	public static System.TimeSpan GetBuildingUpgradeingLeftTimeByGUID(int buildingGUID)
	{
		System.TimeSpan buildingLeftTime = new TimeSpan(0);
		
		S_BuildingData buildingData = null;
		Singleton<Project2App>.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if (buildingData == null)
		{
			return buildingLeftTime;
		}

		S_Unit_Tmp addUnitData = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (addUnitData == null)
		{
			return buildingLeftTime;
		}

		buildingLeftTime = WelriNia.CacluLeftTime(
						buildingData.createTime,
						new TimeSpan(0, 0, addUnitData.BuildTime));
		
		return buildingLeftTime;
	}
#endregion // BuildNewConfirm

#region __GUIBuildNew__
	public const int m_RoadUnit_TmpGUID = 2000001;

	//===================================
	//            Property
	//===================================
	private bool m_SwitchType = false;

	//===================================
	//            Inspector
	//===================================
	public tk2dUIItem m_CloseButton = null;

	/// <summary>
	/// Full-screen collider sized in Start and hit-tested in Update to dismiss the tip.
	/// </summary>
	public GameObject m_InputMaskCollider = null;

	public tk2dUIToggleButtonGroup m_TagToggleButtonGroup = null;
	/// <summary>
	/// One label per tab below ENUM_BuildNewType.Max. InitTag fills them by index from consecutive
	/// string IDs starting at 1501.
	/// </summary>
	public TextMesh[] m_TagTextMeshGroup = new TextMesh[(int)ENUM_BuildNewType.Max];

	public GUITipSprite m_tipScript;
	
	/// <summary>
	/// Owns the scrolling slot list. Its m_DisplayData is set to m_TempUnitTemplete in
	/// RefreshSlotAll.
	/// </summary>
	public BuilingListDynamicListController m_BuilingListDynamicListController = null;
	
	/// <summary>
	/// Builds the master list once; later calls return as soon as it is non-empty, so the account
	/// type is read only on the first call. Only level-1, non-castle templates that are building,
	/// trap or decoration types are kept. Templates with GUID 13000000 or higher are kept only for
	/// event accounts. Traps are further limited to GUIDs below 6000000 for the same accounts.
	/// </summary>
	public void CollectUnit()
	{
		if (m_CollectUnitTemplete.Count > 0)
		{
			return;
		}
		
		S_Unit_Tmp addUnitData = null;
		int tmpSize = GameDataDB.UnitDB.GetDataSize();
		// Resets the UnitDB order cursor so that the following GetDataByOrder calls start from the
		// first entry and return each of the GetDataSize entries once.
		GameDataDB.UnitDB.ResetByOrder();
		for (int i = 0; i < tmpSize; i++)
		{
			addUnitData = GameDataDB.UnitDB.GetDataByOrder();

			if (addUnitData.Level == 1 &&
				addUnitData.Type != ENUM_UnitType.ENUM_UnitType_Castle)
			{
				if (C_RoleDataEx.IsBuildingUnit(addUnitData.Type) ||
					addUnitData.Type == ENUM_UnitType.ENUM_UnitType_Trap ||
					addUnitData.Type == ENUM_UnitType.ENUM_UnitType_Deco)
				{
					if (addUnitData.GUID < 13000000 ||
						Singleton<Project2App>.instance.roleSystem.GetRoleData().accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
					{
						if (addUnitData.Type != ENUM_UnitType.ENUM_UnitType_Trap ||
							addUnitData.GUID < 6000000 ||
							Singleton<Project2App>.instance.roleSystem.GetRoleData().accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
						{
							m_CollectUnitTemplete.Add(addUnitData);
						}
					}
				}
			}
		}
	}

	private void InitTag()
	{

		// The starting tab is index 6. OnTagToggleButtonGroupChange casts this index straight to
		// ENUM_BuildNewType.
		m_TagToggleButtonGroup.SelectedIndex = 6;

		for (int i = 0; i < (int)ENUM_BuildNewType.Max; i++)
		{
			m_TagTextMeshGroup[i].text = GameDataDB.StrID(1501 + i);
		}
	}

	/// <summary>
	/// Sorts the master list, copies the current tab's entries into m_TempUnitTemplete, and hands
	/// that list to the controller. The scroll position and slots are reset only when m_SwitchType
	/// is set by a real tab change, so a plain refresh keeps the player's scroll position.
	/// </summary>
	public void RefreshSlotAll()
	{
		// TopPriorityComparer puts lower Order first. Entries whose GUID is not in UnitDB compare
		// equal to everything.
		WelriNia.InsertionSort(
			m_CollectUnitTemplete,
			new GUIBuildNew.TopPriorityComparer().Compare);

		GetUnitTempleteByTypeFilter(
			m_CollectUnitTemplete,
			ref m_TempUnitTemplete,
			m_TypeFilter);

		// Assigns the same list object, not a copy. The next GetUnitTempleteByTypeFilter call
		// clears and refills what the controller displays.
		m_BuilingListDynamicListController.m_DisplayData = m_TempUnitTemplete;
		if (m_SwitchType)
		{
			m_BuilingListDynamicListController.m_ScrollableArea.Value = 0;
			m_BuilingListDynamicListController.ResetSlotByNameOrder();
		}
		m_BuilingListDynamicListController.UpdateListGraphics();
		m_BuilingListDynamicListController.RefreshAllListObject();
	}

	/// <summary>
	/// Clears OutData and copies every input template accepted by CheckBuildNewType for the
	/// filter's tab. On the Road tab it then appends at most one synthetic road expansion entry and
	/// one map expansion entry, built from item mall data. These synthetic entries come after the
	/// sorted templates.
	/// </summary>
	public static void GetUnitTempleteByTypeFilter(
		List<S_Unit_Tmp> InData, ref List<S_Unit_Tmp> OutData, S_BuildNewTypeFilter Filter)
	{
		OutData.Clear();
		foreach (S_Unit_Tmp data in InData)
		{
			// CheckBuildNewType does the tab-to-unit-type matching.
			if (CheckBuildNewType(Filter.m_Type, data.Type))
			{
				OutData.Add(data);
			}
		}

		// Road tab only: the purchased road tier and the map expansion level decide which tier of
		// each expansion is offered next.
		if (Filter.m_Type == ENUM_BuildNewType.Road)
		{
			int mapExpLv = Singleton<Project2App>.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv;
			int canBuyExpandLv = GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);

			#region __RoadExpand__

			int expandGUIDStart = GameDefine.ITEMMALL_ROAD_EXPAND_STARTID;
			int expandGUIDEnd = GameDefine.ITEMMALL_ROAD_EXPAND_ENDID;
			for (int expandGUID = expandGUIDStart; expandGUID <= expandGUIDEnd; expandGUID++)
			{
				S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
				
				if (itemMallData != null)
				{
					int itemMallGUID = itemMallData.GUID;

					if (itemMallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Road)
					{
						int maxBuyLv = 20;
						// Tier of this entry: the first entry in the range is tier 2, matching
						// GetCanBuySpaceExpandLv.
						int tolaBuyLv =  1 + expandGUID - expandGUIDStart + 1;
						// Picks the first tier above the purchased one. For example, with
						// canBuyExpandLv 3, tiers 2 and 3 are skipped and the third entry (tier 4)
						// is added. Once everything is bought, the tier-20 entry still matches, so
						// a cap entry stays listed and CheckCanBuyExpand refuses it.
						if ((tolaBuyLv > canBuyExpandLv) ||
							tolaBuyLv == maxBuyLv)
						{
							S_Unit_Tmp addUnitTempData = new S_Unit_Tmp();
							addUnitTempData.GUID = expandGUID;
							addUnitTempData.Name_CH = itemMallData.Name_CH;
							addUnitTempData.Name_EN = itemMallData.Name_EN;
							addUnitTempData.Type = ENUM_UnitType.ENUM_UnitType_RoadExpand;
							// Order, like GUID, is set to the item mall GUID. OnMapExpandOKClick
							// later reads Order to find the mall entry, and the road handlers read
							// GUID.
							addUnitTempData.Order = expandGUID;
							// A TipGUID of -1 makes CustomizeListObject disable the name button,
							// so these entries have no tip.
							addUnitTempData.TipGUID = -1;
							addUnitTempData.EnableLv = itemMallData.RequireLV;
							addUnitTempData.Cost = itemMallData.Price;
							addUnitTempData.BuildTime = 0;
							addUnitTempData.SpaceX = 0;
							addUnitTempData.SpaceY = 0;
							addUnitTempData.UnitResID = "RoadExpansion_lv01";
							OutData.Add(addUnitTempData);
							break;
						}
					}
				}
			}

			#endregion // __RoadExpand__

			#region __MapExpand__

			expandGUIDStart = GameDefine.ITEMMALL_MAP_UNLOCK_STARTID;
			expandGUIDEnd = GameDefine.ITEMMALL_MAP_UNLOCK_ENDID;
			for (int expandGUID = expandGUIDStart; expandGUID <= expandGUIDEnd; expandGUID++)
			{
				S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
				if (itemMallData != null)
				{
					if (itemMallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_MapExpand)
					{
						int maxBuyLv = 6;
						int tolaBuyLv =  1 + expandGUID - expandGUIDStart + 1;
						// Same choice as for roads but against mapExpandLv with a cap of 6. For
						// example, with mapExpLv 2 the second entry (tier 3) is offered.
						if ((tolaBuyLv > mapExpLv) ||
							tolaBuyLv == maxBuyLv)
						{
							S_Unit_Tmp addUnitTempData = new S_Unit_Tmp();
							addUnitTempData.GUID = expandGUID;
							addUnitTempData.Name_CH = itemMallData.Name_CH;
							addUnitTempData.Name_EN = itemMallData.Name_EN;
							addUnitTempData.Type = ENUM_UnitType.ENUM_UnitType_MapExpand;
							addUnitTempData.Order = expandGUID;
							addUnitTempData.TipGUID = -1;
							addUnitTempData.EnableLv = itemMallData.RequireLV;
							addUnitTempData.Cost = itemMallData.Price;
							addUnitTempData.BuildTime = 0;
							addUnitTempData.SpaceX = 0;
							addUnitTempData.SpaceY = 0;
							addUnitTempData.UnitResID = "MapExpansion_lv01";
							OutData.Add(addUnitTempData);
							break;
						}
					}
				}
			}

			#endregion //__MapExpand__

		}
	}

	/// <summary>
	/// Maps a tab to the unit types it lists. Defense and Function go through C_RoleDataEx helpers.
	/// The Road tab matches the RodeEditor type. Max, and any value not listed, match nothing.
	/// </summary>
	public static bool CheckBuildNewType(ENUM_BuildNewType BuildNewType, ENUM_UnitType UnitType)
	{
		switch (BuildNewType)
		{
		case ENUM_BuildNewType.Gold:
			if (UnitType == ENUM_UnitType.ENUM_UnitType_Gold)
			{
				return true;
			}
			break;

		case ENUM_BuildNewType.Soul:
			if (UnitType == ENUM_UnitType.ENUM_UnitType_SP)
			{
				return true;
			}
			break;

		case ENUM_BuildNewType.Defense:
			if (C_RoleDataEx.IsDefBuildingUnit(UnitType))
			{
				return true;
			}
			break;

		case ENUM_BuildNewType.Function:
			if (C_RoleDataEx.IsFunctionBuildingUnit(UnitType))
			{
				return true;
			}
			break;

		case ENUM_BuildNewType.Trap:
			if (UnitType == ENUM_UnitType.ENUM_UnitType_Trap)
			{
				return true;
			}
			break;

		case ENUM_BuildNewType.Decoration:
			if (UnitType == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				return true;
			}
			break;

		case ENUM_BuildNewType.Road:
			if (UnitType == ENUM_UnitType.ENUM_UnitType_RodeEditor)
			{
				return true;
			}
			break;
		}

		return false;
	}

    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
		CloseEX();
    }

	/// <summary>
	/// Indexes outside the tab range, such as -1, are ignored. m_SwitchType is raised only when the
	/// tab really changes, so RefreshSlotAll resets the scroll to the start. It is cleared right
	/// after so later refreshes keep the position.
	/// </summary>
	private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		int index = toggleButtonGroup.SelectedIndex;
		if (index < 0 || index >= (int)ENUM_BuildNewType.Max)
		{
			return;
		}

		if (m_TypeFilter.m_Type != (ENUM_BuildNewType)toggleButtonGroup.SelectedIndex)
		{
			m_TypeFilter.m_Type = (ENUM_BuildNewType)toggleButtonGroup.SelectedIndex;
			m_SwitchType = true;
		}

		RefreshSlotAll();

		m_SwitchType = false;

		//Feature self select 
		m_BuilingListDynamicListController.SetNowClickID(0);
		m_BuilingListDynamicListController.RefreshSelectContent();

		//屬性欄
		S_Unit_Tmp addUnitTemplete = m_BuilingListDynamicListController.m_DisplayData.Count > m_BuilingListDynamicListController.m_NowClickID ?
			m_BuilingListDynamicListController.m_DisplayData[m_BuilingListDynamicListController.m_NowClickID] : null;
		// The ternary above yields null for an empty list, so the info panel is left unchanged.
		if (addUnitTemplete != null)
		{
			Singleton<GUIInfoAndUpgrade>.instance.SetDataByUnitTempleteID(addUnitTemplete.GUID);
		}
	}

	/// <summary>
	/// Shows the clicked slot's tip text, word-wrapped by TextMeshHelper.WarpWord with width 999,
	/// at the name item's position. Clicks while a tip is already up are skipped, because Update's
	/// mask click hides it.
	/// </summary>
	public void OnBuildingNameClick(tk2dUIItem uiItem)
	{	
		if (!m_tipScript.GetShow())
		{
			// The slot is matched by its name UI item. The TipGUID comes from the template
			// currently bound to that slot.
			cUI_BuildNewSlot cUI_BuildNewSlot = m_BuilingListDynamicListController.m_SlotList.Find(r => r.m_BuildingNameUIItem.Equals(uiItem));
			string desc = GameDataDB.TipDB.GetData(cUI_BuildNewSlot.m_UnitTemplete.TipGUID).TipText;
			string Description = TextMeshHelper.WarpWord(desc, 999);
        	m_tipScript.ShowTip(Description, uiItem.transform.position);
		}
	}

	
	/// <summary>
	/// Five badge slots, indexed by ENUM_BuildNewType values 0 to 4 in UpdateCountContent.
	/// </summary>
	[SerializeField] public TextMeshPro[] m_countText = new TextMeshPro[5];
	[SerializeField] public tk2dSlicedSprite[] m_countContent = new tk2dSlicedSprite[5];

	/// <summary>
	/// For tabs 0 to 4, shows a badge with the remaining buildable count when it is positive and
	/// hides it otherwise. Tabs from 5 up get no badge.
	/// </summary>
	private void UpdateCountContent()
	{
		int notBuiltCount = 0;
		for (int i = 0; i <= 4; i++)
		{
			notBuiltCount = GetNotBuiltCount((ENUM_BuildNewType)i);
			if (notBuiltCount > 0)
			{
				m_countContent[i].gameObject.SetActive(true);
				m_countText[i].text = string.Format(
					"{0}",
					notBuiltCount);
			}
			else
			{
				m_countContent[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Sums the remaining allowance over the master list for one tab. Passing Max counts every
	/// non-decoration template instead. Traps use the owned-trap count; all other templates,
	/// including decorations on the Decoration tab, use GetBuildingNotBuiltCount. For example, two
	/// trap templates with 3 and 1 left give 4.
	/// </summary>
	public int GetNotBuiltCount(ENUM_BuildNewType buildingType)
	{
		int notBuiltCount = 0;
		foreach (S_Unit_Tmp unitTemplete in m_CollectUnitTemplete)
		{
			if (buildingType == ENUM_BuildNewType.Max)
			{
				if (!CheckBuildNewType(ENUM_BuildNewType.Decoration, unitTemplete.Type))
				{
					if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
					{
						notBuiltCount += GetTrapNotBoughtCount(unitTemplete);
					}
					else
					{
						notBuiltCount += GetBuildingNotBuiltCount(unitTemplete);
					}
				}
			}
			else
			{
				if (CheckBuildNewType(buildingType, unitTemplete.Type))
				{
					if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
					{
						notBuiltCount += GetTrapNotBoughtCount(unitTemplete);
					}
					else
					{
						notBuiltCount += GetBuildingNotBuiltCount(unitTemplete);
					}
				}
			}
		}

		return notBuiltCount;
	}

	/// <summary>
	/// MaxCount is indexed by castle level minus 1, clamped at 0, so castle levels 0 and 1 both
	/// read index 0. A negative result is logged in the editor but still returned, so it lowers the
	/// sum in GetNotBuiltCount.
	/// </summary>
	private int GetTrapNotBoughtCount(S_Unit_Tmp unitTemplete)
	{
		int castleLv = System.Math.Max(Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
		int maxCount = unitTemplete.MaxCount[castleLv];

		maxCount -= Singleton<Project2App>.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(unitTemplete.GetGUID());
		if (maxCount < 0)
		{
			WelriNia.DebugErrorLogForUnityEditor("GetTrapNotBoughtCount 回傳值錯誤:" + maxCount);
		}
		return maxCount;
	}

	/// <summary>
	/// Same calculation as GetTrapNotBoughtCount, using the placed decoration count for the
	/// template.
	/// </summary>
	private int GetDecoNotBoughtCount(S_Unit_Tmp unitTemplete)
	{
		int castleLv = System.Math.Max(Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
		int maxCount = unitTemplete.MaxCount[castleLv];

		maxCount -= Singleton<Project2App>.instance.roleSystem.GetRoleData().GetDecoCount_ByTmpID(unitTemplete.GetGUID());
		if (maxCount < 0)
		{
			WelriNia.DebugErrorLogForUnityEditor("GetDecoNotBoughtCount 回傳值錯誤:" + maxCount);
		}
		return maxCount;
	}

	/// <summary>
	/// Allowance at the current castle level minus the number of buildings of this template. The
	/// result is not clamped, so it can be negative.
	/// </summary>
	private int GetBuildingNotBuiltCount(S_Unit_Tmp unitTemplete)
	{
		int buildingCount = 0;
		int castleLv = System.Math.Max(Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
		int maxCount = unitTemplete.MaxCount[castleLv];

		buildingCount = Singleton<Project2App>.instance.roleSystem.GetRoleData().GetSpecBuildingCount(unitTemplete);

		return maxCount - buildingCount;
	}

	/// <summary>
	/// Runs after BuyTrap has recorded a trap the server accepted. It refreshes the list, the tab
	/// badges and the HUD's unbuilt count, then shows a fade message.
	/// </summary>
	public void BuyTrapSuccess()
	{
		RefreshSlotAll();
		UpdateCountContent();
		Singleton<GUIHUD>.instance.UpdateUnbuildBuildingCount();
		Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(1517));
	}
#endregion // __GUIBuildNew__

	///********************************************************************
	// Variables
	///********************************************************************
	private List<S_Unit_Tmp> m_CollectUnitTemplete = new List<S_Unit_Tmp>();
	/// <summary>
	/// Filtered list for the current tab. The controller's m_DisplayData refers to this same
	/// object.
	/// </summary>
	private List<S_Unit_Tmp> m_TempUnitTemplete = new List<S_Unit_Tmp>();

	/// <summary>
	/// Current tab; only OnTagToggleButtonGroupChange changes its m_Type.
	/// </summary>
	private S_BuildNewTypeFilter m_TypeFilter = new S_BuildNewTypeFilter();

	///===========================
	///	BulidingListDynamicList
	///===========================
	[Serializable]
	public class BuilingListDynamicListController: DynamicListController
	{
		///********************************************************************
		// Property
		///********************************************************************
		private float m_LastSlotButtonClickTime = 0;
		
		/// <summary>
		/// Index into m_DisplayData, not into m_SlotList. The confirm callbacks read it when OK is
		/// pressed, so it must still point at the item the dialog was opened for.
		/// </summary>
		public int m_NowClickID { get; private set; }

		public void SetNowClickID(int ClickID)
		{
			// Negative values are ignored. The upper bound is not checked here, so callers must
			// keep it below m_DisplayData.Count.
			if (ClickID < 0)
			{
				return;
			}

			m_NowClickID = ClickID;
		}

		/// <summary>
		/// One wrapper per pooled content item, created once in CreateListGraphics. Each slot's
		/// m_SlotGUID is its creation position.
		/// </summary>
		public List<cUI_BuildNewSlot> m_SlotList = new List<cUI_BuildNewSlot>();
		public List<S_Unit_Tmp> m_DisplayData = new List<S_Unit_Tmp>();

		public tk2dSprite m_Arrow_L;
		public tk2dSprite m_Arrow_R;
		
		///********************************************************************
		// Ctors
		///********************************************************************
		public BuilingListDynamicListController()
		{
			m_NowClickID = 0;
		}
		
		///********************************************************************
		// DynamicListController
		///********************************************************************
		public override int GetDisplayDataCount()
		{
			// Reports the size of the list set by RefreshSlotAll to the base
			// DynamicListController.
			return m_DisplayData.Count;
		}
		
		/// <summary>
		/// After the base builds its pool, each unused content item is wrapped and its buttons
		/// wired. Called once from Awake; calling it again would add more slots and a second set of
		/// handlers.
		/// </summary>
		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
			
			int GUID = 0;
			foreach (Transform tf in m_UnusedContentItems)
			{
				cUI_BuildNewSlot itemSlot = new cUI_BuildNewSlot();
				itemSlot.Init(tf.gameObject);
				itemSlot.m_SlotGUID = GUID;
				itemSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
				itemSlot.m_BuildingNameUIItem.OnClickUIItem += Singleton<GUIBuildNew>.instance.OnBuildingNameClick;
				m_SlotList.Add(itemSlot);
				GUID++;
			}
		}
		
		/// <summary>
		/// Finds the slot whose root is contentRoot and binds data entry itemId to it. The name
		/// button is enabled only for entries with a tip, which rules out the synthetic expansion
		/// entries (TipGUID -1).
		/// </summary>
		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);

			int index = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
			if (index < 0)
			{
				return;
			}

			m_SlotList[index].SetData(m_DisplayData[itemId]);				
			if (m_DisplayData[itemId].TipGUID == -1)
			{
				m_SlotList[index].m_BuildingNameUIItem.enabled = false;
			}
			else
			{
				m_SlotList[index].m_BuildingNameUIItem.enabled = true;
			}
		}
		
		/// <summary>
		/// Empties the slot that owned contentRoot. A root not in m_SlotList is left alone.
		/// </summary>
		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);

            int index = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
			if (index < 0)
			{
				return;
			}

			m_SlotList[index].SetEmpty();
		}

		/// <summary>
		/// Both arrows are shown by default and both hidden when the content fits. Otherwise the
		/// left arrow is hidden at the start (Value 0) and the right one at the end (Value 1).
		/// </summary>
		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();

			m_Arrow_L.gameObject.SetActive(true);
			m_Arrow_R.gameObject.SetActive(true);
			
			if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
			{
				m_Arrow_L.gameObject.SetActive(false);
				m_Arrow_R.gameObject.SetActive(false);
			}
			else
			{
				if (m_ScrollableArea.Value <= 0f)
				{
					m_Arrow_L.gameObject.SetActive(false);
				}
				else if (m_ScrollableArea.Value >= 1f)
				{
					m_Arrow_R.gameObject.SetActive(false);
				}
			}
		}

        /// <summary>
        /// Returns on a null or empty list. Otherwise it indexes m_DisplayData with m_NowClickID
        /// directly, so callers range-check first.
        /// </summary>
        public void RefreshSelectContent()
        {
			if (m_DisplayData == null ||
				m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];

			if (pUnitTemplete == null)
			{
				return;
			}

			int index = m_SlotList.FindIndex(r => r.m_GUID.Equals(pUnitTemplete.GUID));
        }

        private void OnSlotButtonClick(tk2dUIItem uiItem)
        {
			// Clicks closer together than cSingleton.m_BlockDoubleClickTime are dropped, using
			// real time so time scaling has no effect. The first click always passes because the
			// stored time starts at 0.
			float currentClickTime = Time.realtimeSinceStartup;
			if (m_LastSlotButtonClickTime != 0 &&
				(currentClickTime - m_LastSlotButtonClickTime) < cSingleton.m_BlockDoubleClickTime)
			{
				return;
			}
			m_LastSlotButtonClickTime = currentClickTime;

			ZalleNo.Log("GUIBuildNew::OnSlotButtonClick()", new object[]{});

            int i = 0;
            int nSlotGUID = -1;
            // Finds which cached content item contains the clicked control. Adding
            // m_FirstCachedItem turns that position into a data index: with first cached item 4
            // and the third cached item clicked, m_NowClickID is 6.
            foreach (Transform tf in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(tf))
                {
                    nSlotGUID = i;
                    break;
                }
                i++;
            }

            m_NowClickID = m_FirstCachedItem + nSlotGUID;

            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
				return;
            }

            RefreshSelectContent();

            S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];

            if (pUnitTemplete == null)
            {
                return;
            }

            // Chooses the purchase path by entry type: map and road expansion, road editing,
            // traps, and everything else as an ordinary building.
            if (pUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_MapExpand)
            {
				int guid = pUnitTemplete.GUID;
				S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(guid);
				if (itemMallData == null)
				{
					return;
				}

				// With bMessage true, a refusal has already shown its message box.
				if (!GUIBuildNew.CheckCanBuyExpand(pUnitTemplete, true))
				{
					return;
				}
				int buyPrice = itemMallData.Price;
				// With enough gold, a gold confirmation opens and OK goes to OnMapExpandOKClick.
				// Otherwise the shortfall is converted by C_RoleDataEx.GetResourceBuyPrice into a
				// point price, and OK goes to OnMapExpandByGemOKClick. For example, a price of
				// 1000 with 300 gold gives a shortfall of 700.
				if (Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= buyPrice)
				{
					Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1511));
					Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
						string.Format(
							GameDataDB.StrID(1509),
							buyPrice,
							GameDataDB.StrID(901),
							itemMallData.Name_CH));
					Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnMapExpandOKClick);
					Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, buyPrice);
				}
				else
				{
					int lackPrice = buyPrice - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
					Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1511));

					int buyGemPrice = 0;
					C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);

					Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
						string.Format(
							GameDataDB.StrID(1510),
							lackPrice,
							GameDataDB.StrID(901),
							buyGemPrice,
							GameDataDB.StrID(903),
							itemMallData.Name_CH));
					Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnMapExpandByGemOKClick);
					Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, buyGemPrice);
				}
            }
            else if (pUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand)
            {
				int guid = pUnitTemplete.GUID;
				S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(guid);
				if (itemMallData == null)
				{
					return;
				}

				if (!GUIBuildNew.CheckCanBuyExpand(pUnitTemplete, true))
				{
					return;
				}
				int buyPrice = itemMallData.Price;
				// Same split as map expansion; OK goes to the road expansion callbacks.
				if (Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= buyPrice)
				{
					Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1512));
					Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
						string.Format(
							GameDataDB.StrID(1509),
							buyPrice,
							GameDataDB.StrID(901),
							itemMallData.Name_CH));
					Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnRoadExpandOKClick);
					Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, buyPrice);
				}
				else
				{
					int lackPrice = buyPrice - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
					Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1512));

					int buyGemPrice = 0;
					C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);

					Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
						string.Format(
							GameDataDB.StrID(1510),
							lackPrice,
							GameDataDB.StrID(901),
							buyGemPrice,
							GameDataDB.StrID(903),
							itemMallData.Name_CH));
					Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnRoadExpandByGemOKClick);
					Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, buyGemPrice);
				}
            }
            else if (pUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_RodeEditor)
            {
				// Enters road edit mode, sends an analytics event carrying the player's level, and
				// closes via CloseEX.
				Singleton<Project2App>.instance.mapManager.EnterRoadEditMode();

				// TalkingData
				{
					Dictionary<string, object> kv = new Dictionary<string, object>();
					kv.Add("Level", Singleton<Project2App>.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
					Singleton<Project2App>.instance.m_TalkingDataManager.OnEvent("AccessRoadEditing", kv);
				}

				Singleton<GUIBuildNew>.instance.CloseEX();

            }
			else if (pUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
			{
				TrapSlotButtonClick();
			}
            else
            {
				SlotButtonClick(pUnitTemplete.GetGUID());
            }
        }

		/// <summary>
		/// Works from a fresh UnitDB template looked up by ID, not from the display entry. It
		/// checks in order the castle level, the per-template count cap at the current castle level
		/// and gold, and each refusal shows its own box. Decoration counts come from
		/// WelriNia.GetDecoBuiltCount; others come from GetSpecBuildingCount.
		/// </summary>
		public void SlotButtonClick(int BuildingTemplateID)
		{
			S_Unit_Tmp addUnitData = GameDataDB.UnitDB.GetData(BuildingTemplateID);
			if (addUnitData == null)
			{
				return;
			}

			if (addUnitData.EnableLv > Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv())
			{
				Singleton<GUIMessageBox>.instance.Show(
					GameDataDB.StrID(147),
					GameDataDB.StrID(137),
					ENUM_MessageBoxType.OK);

				return;
			}

			int castleLv = System.Math.Max(Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
			int maxCount = addUnitData.MaxCount[castleLv];
			int builtCount = 0;

            if (addUnitData.Type == ENUM_UnitType.ENUM_UnitType_Deco)
            {
                builtCount = WelriNia.GetDecoBuiltCount(addUnitData);
            }
            else
            {
                builtCount = Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.GetSpecBuildingCount(addUnitData);
            }

			if (builtCount >= maxCount)
			{
				Singleton<GUIMessageBox>.instance.Show(
					GameDataDB.StrID(152),
					GameDataDB.StrID(137),
					ENUM_MessageBoxType.OK);

				return;
			}

			// Strict comparison: gold equal to the cost is enough to build directly.
			if (addUnitData.Cost > Singleton<Project2App>.instance.roleSystem.GetRoleData().baseRoleData.gold)
			{
				int lackPrice = addUnitData.Cost - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
				Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1001));

				int buyGemPrice = 0;
				C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);

				Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
						string.Format(
							GameDataDB.StrID(1508),
							lackPrice,
							GameDataDB.StrID(901),
							buyGemPrice,
							GameDataDB.StrID(903),
							addUnitData.Name_CH));
				Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBulidNewBuildingByGemOKClick);
				Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, buyGemPrice);
			}
			else
			{
				// With enough gold, placement of the new building starts through the map manager
				// and the menu closes.
				Singleton<Project2App>.instance.mapManager.BulidNewBuilding(addUnitData.GUID);
	            Singleton<GUIBuildNew>.instance.CloseEX();
			}
		}

		/// <summary>
		/// Reads the selected display entry directly, so m_NowClickID must already be valid;
		/// OnSlotButtonClick checks it before dispatching here.
		/// </summary>
		public void TrapSlotButtonClick()
		{
			S_Unit_Tmp addUnitData = m_DisplayData[m_NowClickID];

			if (addUnitData.EnableLv > Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv())
			{
				Singleton<GUIMessageBox>.instance.Show(
					GameDataDB.StrID(147),
					GameDataDB.StrID(137),
					ENUM_MessageBoxType.OK);

				return;
			}

			int castleLv = System.Math.Max(Singleton<Project2App>.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
			int maxCount = addUnitData.MaxCount[castleLv];

			// Refused once the owned count reaches the cap for the current castle level. After
			// this check the owned count is below maxCount, which keeps the Cost index below it.
			if (Singleton<Project2App>.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(addUnitData.GetGUID()) >= maxCount)
			{
				Singleton<GUIMessageBox>.instance.Show(
					GameDataDB.StrID(152),
					GameDataDB.StrID(137),
					ENUM_MessageBoxType.OK);

				return;
			}

			S_Trap_Tmp trapData = GameDataDB.TrapDB.GetData(addUnitData.GetGUID());

			if (trapData == null)
			{
				WelriNia.DebugErrorLogForUnityEditor("取得陷阱樣板失敗");
				return;
			}

			int buyCount = Singleton<Project2App>.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(addUnitData.GetGUID());
			// The price rises with ownership: with 2 traps owned, the next one costs Cost[2].
			int buyPrice = trapData.Cost[buyCount];

			if (Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= buyPrice)
			{
				Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1518));
				Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
					string.Format(
						GameDataDB.StrID(1509),
						buyPrice,
						GameDataDB.StrID(901),
						trapData.Name_CH));
				Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyTrapOKClick);
				Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, buyPrice);
			}
			else
			{
				int lackPrice = buyPrice - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
				Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1518));

				int buyGemPrice = 0;
				C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);

				Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
					string.Format(
						GameDataDB.StrID(1510),
						lackPrice,
						GameDataDB.StrID(901),
						buyGemPrice,
						GameDataDB.StrID(903),
						trapData.Name_CH));
				Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyTrapByGemOKClick);
				Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, buyGemPrice);
			}
		}

		///********************************************************************
		// Functions
		///********************************************************************
		private void OnSlotInfoButtonClick(tk2dUIItem uiItem)
		{
			int i = 0;
			int nSlotGUID = -1;
			foreach (Transform tf in m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(tf))
				{
					nSlotGUID = i;
					break;
				}
				i++;
			}

			m_NowClickID = m_FirstCachedItem + nSlotGUID;

			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
          	{
              	return;
          	}

			S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];
			if (pUnitTemplete == null)
			{
				return;
			}

            RefreshSelectContent();

			if (!Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Normal);
			}

			Singleton<GUIInfoAndUpgrade>.instance.SetDataByUnitTempleteID(pUnitTemplete.GUID);
		}

		/// <summary>
		/// Runs when OK is pressed: it re-reads the current selection and re-checks gold at that
		/// moment. If the player is now short, nothing is bought.
		/// </summary>
		private void OnMapExpandOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
				m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];
			if (pUnitTemplete == null)
			{
				return;
			}

            // Order holds the item mall GUID for synthetic map expansion entries.
            int expandGUID = pUnitTemplete.Order;
	        S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
			if (itemMallData == null)
			{
				return;
			}

			int buyPrice = itemMallData.Price;
			if (Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= buyPrice)
			{
				JsonSlot_ItemMall.ItemMallBuy(expandGUID, 1, 0, 0, 0, 0);
			}
		}

		private void OnMapExpandByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
				m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];
			if (pUnitTemplete == null)
			{
				return;
			}
		
			int expandGUID = pUnitTemplete.Order;
	        S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
			if (itemMallData == null)
			{
				return;
			}

			// The shortfall is recomputed at confirmation time, so gold changes since the dialog
			// opened are taken into account.
			int lackPrice =  itemMallData.Price - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
	
			int buyGemPrice = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);
			int needGemPrice = buyGemPrice;

			// If points cannot cover the shortfall, this menu is queued in GUIItemMall's close
			// list and an OK/Cancel box routes to its in-app purchase handlers. Nothing is bought.
			if (Singleton<Project2App>.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemPrice)
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIBuildNew>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(
					string.Format(
						GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(
					string.Format(
						GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();

				return;
			}
		
			JsonSlot_ItemMall.ItemMallBuy(expandGUID, 1, 0, 0, 0, 0);
		}

		/// <summary>
		/// Same as OnMapExpandOKClick, but the mall GUID is read from the entry's GUID.
		/// </summary>
		private void OnRoadExpandOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
				m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];
			if (pUnitTemplete == null)
			{
				return;
			}

            int expandGUID = pUnitTemplete.GUID;
	        S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
			if (itemMallData == null)
			{
				return;
			}

			int buyPrice = itemMallData.Price;
			if (Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= buyPrice)
			{
				JsonSlot_ItemMall.ItemMallBuy(expandGUID, 1, 0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Same point check as the map expansion variant before buying the road expansion entry.
		/// </summary>
		private void OnRoadExpandByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
				m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];
			if (pUnitTemplete == null)
			{
				return;
			}
		
			int expandGUID = pUnitTemplete.GUID;
	        S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(expandGUID);
			if (itemMallData == null)
			{
				return;
			}

			int lackPrice =  itemMallData.Price - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
	
			int buyGemPrice = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);
			int needGemPrice = buyGemPrice;

			if (Singleton<Project2App>.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemPrice)
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIBuildNew>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(
					string.Format(
						GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(
					string.Format(
						GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();

				return;
			}
		
			JsonSlot_ItemMall.ItemMallBuy(expandGUID, 1, 0, 0, 0, 0);
		}

		/// <summary>
		/// After the point check, this goes to the same BulidNewBuilding placement and CloseEX as
		/// the gold path in SlotButtonClick.
		/// </summary>
		private void OnBulidNewBuildingByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
				m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp addUnitData = m_DisplayData[m_NowClickID];
			if (addUnitData == null)
			{
				return;
			}
		
			int lackPrice =  addUnitData.Cost - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
	
			int buyGemPrice = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);
			int needGemPrice = buyGemPrice;

			if (Singleton<Project2App>.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemPrice)
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIBuildNew>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(
					string.Format(
						GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(
					string.Format(
						GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();

				return;
			}
		
			Singleton<Project2App>.instance.mapManager.BulidNewBuilding(addUnitData.GUID);
        	Singleton<GUIBuildNew>.instance.CloseEX();
		}

		/// <summary>
		/// Resolves the trap template for the selection and buys it.
		/// </summary>
		private void OnBuyTrapOKClick(tk2dUIItem uiItem)
		{
			S_Unit_Tmp addUnitData = m_DisplayData[m_NowClickID];
			if (addUnitData == null)
			{
				return;
			}

			S_Trap_Tmp trapData = GameDataDB.TrapDB.GetData(addUnitData.GetGUID());
			if (trapData == null)
			{
				WelriNia.DebugErrorLogForUnityEditor("取得陷阱樣板失敗");
				return;
			}

			BuyTrap(trapData.GetGUID());
		}

		private void OnBuyTrapByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
				m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp addUnitData = m_DisplayData[m_NowClickID];
			if (addUnitData == null)
			{
				return;
			}

			S_Trap_Tmp trapData = GameDataDB.TrapDB.GetData(addUnitData.GetGUID());
			if (trapData == null)
			{
				WelriNia.DebugErrorLogForUnityEditor("取得陷阱樣板失敗");
				return;
			}

			int buyCount = Singleton<Project2App>.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(addUnitData.GetGUID());
			// Shortfall for the next trap, priced by the number already owned, as in
			// TrapSlotButtonClick.
			int lackPrice = trapData.Cost[buyCount] - Singleton<Project2App>.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

			int buyGemPrice = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackPrice, ref buyGemPrice);
			int needGemPrice = buyGemPrice;
			if (Singleton<Project2App>.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemPrice)
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIBuildNew>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(
					string.Format(
						GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(
					string.Format(
						GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();

				return;
			}
		
			BuyTrap(trapData.GetGUID());
		}

		/// <summary>
		/// A new trap GUID is generated and sent with the template ID to JsonSlot_Farm.TrapCreate.
		/// The local trap dictionary changes only when that returns true. The trap is stored with
		/// road GUID -1, replacing any entry with the same key, and then GUIBuildNew refreshes its
		/// list and counts.
		/// </summary>
		private void BuyTrap(int tmpGUID)
		{
			int trapGUID = WelriNia.GenerateTrapGUID();
			if (JsonSlot_Farm.TrapCreate(trapGUID, tmpGUID))
			{
				S_TrapData addTrapData = new S_TrapData();
				addTrapData.guid = trapGUID;
				addTrapData.tmpID = tmpGUID;
				addTrapData.roadGUID = -1;

				if (Singleton<Project2App>.instance.roleSystem.GetRoleData().trapData.ContainsKey(trapGUID))
				{
					Singleton<Project2App>.instance.roleSystem.GetRoleData().trapData[trapGUID] = addTrapData;
				}
				else
				{
					Singleton<Project2App>.instance.roleSystem.GetRoleData().trapData.Add(trapGUID, addTrapData);
				}

				Singleton<GUIBuildNew>.instance.BuyTrapSuccess();
			}
		}
	}

	///===========================
	///	TopPriorityComparer
	///===========================
	public class TopPriorityComparer : IComparer<S_Unit_Tmp>
	{
		/// <summary>
		/// Orders by Order ascending: x with Order 3 against y with 5 first gives 1, which the
		/// final negation turns into -1, so x sorts first. Null arguments, or a GUID not in UnitDB,
		/// give 0.
		/// </summary>
		public int Compare(S_Unit_Tmp x, S_Unit_Tmp y)
		{
			int ret = 0;

			double X = 0;
			double Y = 0;
			if (x != null && x != null &&
				y != null && y != null)
			{
				#region Temp
				if (GameDataDB.UnitDB.GetData(x.GUID) == null ||
					GameDataDB.UnitDB.GetData(y.GUID) == null)
				{
					return 0;
				}
				#endregion

				X = x.Order;
				Y = y.Order;
			}
			else
			{
				return 0;
			}

			if (X > Y)
			{
				ret = -1;
			}
			else if (X < Y)
			{
				ret = 1;
			}
			else
			{
				ret = 0;
			}

			// Flips the descending result computed above into ascending order.
			ret = -ret;

			return ret;
		}
	}
}
