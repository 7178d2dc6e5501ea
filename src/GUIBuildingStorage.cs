/*
 * Keeps the stored buildings, decorations and traps that are not placed, and shows them in a
 * tabbed menu that slides up and down. Entries come from role data when OpenEX runs and from the
 * Add, Upgrade and Remove calls, and each change recomputes the per-tab count badges.
 * RefreshSlotAll sorts the stored list by template Order, keeps only the current tab's type,
 * merges equal templates into counted rows and hands those rows to the list controller. Row clicks
 * are resolved against the filtered list from the last refresh.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Robot;


[PrefabAttribute("Prefabs/HUD/Menu/BuildingStorage")]
public class GUIBuildingStorage : Singleton<GUIBuildingStorage>
{
	public const int m_RoadUnit_TmpGUID = 2000001;

	public tk2dUIItem m_FrameButton;
	public tk2dUIItem m_UpButton;
	public GameObject m_InputMaskCollider;
	public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;

	public BuilingListDynamicListController m_BuilingListDynamicListController;
	public tk2dSlicedSprite[] m_countContent = new tk2dSlicedSprite[6];
	public TextMeshPro[] m_countText = new TextMeshPro[6];

	private S_BuildNewTypeFilter m_TypeFilter = new S_BuildNewTypeFilter();

	/// <summary>
	/// Holds every stored entry regardless of tab. The badge counts are taken from this list.
	/// </summary>
	private List<BuildingStorageData> m_BuildingStorageList = new List<BuildingStorageData>(); //建築存放物件的集合

	/// <summary>
	/// Holds the current tab's entries in sorted order. Each RefreshSlotAll rebuilds it.
	/// </summary>
	private List<BuildingStorageData> m_TempUBuindingStorageList = new List<BuildingStorageData>();

	/// <summary>
	/// Holds the counted rows built from the filtered list. This same list object becomes the
	/// controller's display data.
	/// </summary>
	private List<BuildingShowData> m_BuildingShowDataList = new List<BuildingShowData>();  //建築存放物件的集合

	/// <summary>
	/// True while the frame sits at its original height. Each up-button or tab move flips it.
	/// </summary>
	private bool m_IsDown = true;
	/// <summary>
	/// Set while a move tween runs and cleared in FrameMoveEnd, so a second move cannot start
	/// before the first ends.
	/// </summary>
	private bool m_FrameMoving = false;
	public float m_MoveGap;
	public float m_MoveTime;
	/// <summary>
	/// Recorded in Start. It is the lowered position, and CloseEX restores it.
	/// </summary>
	private float m_FrameOriginalY;
	/// <summary>
	/// Set at the end of Start, after the original height is recorded. Tab clicks before then are
	/// ignored.
	/// </summary>
	private bool m_AlreadyAwake;

	protected virtual void Awake()
	{
		InitPos();

		m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;

		m_UpButton.OnClickUIItem += OnUpButtonClick;

		// Slots are built once here, so each slot's click handler is registered a single time for
		// the menu's life.
		m_BuilingListDynamicListController.CreateListGraphics();

		GUIHUD.instance.m_EatInputUIItems.Add(m_FrameButton);
		GUIHUD.instance.m_EatInputUIItems.Add(m_UpButton);
		foreach (tk2dUIToggleButton toggleBtn in m_TagToggleButtonGroup.ToggleBtns)
		{
			toggleBtn.uiItem.OnClickUIItem += OnTabButtonClick;
		}
	}

	void Start()
	{
		m_TagToggleButtonGroup.SelectedIndex = 0;

		m_FrameOriginalY = this.transform.localPosition.y;

		m_AlreadyAwake = true;
	}

	void OnEnable()
	{
		// The scroll handler is attached on enable and detached on disable, so it is hooked only
		// once while the menu is active.
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll += m_BuilingListDynamicListController.OnScroll;
	}
	
	void OnDisable()
	{
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll -= m_BuilingListDynamicListController.OnScroll;
	}

	public override void OpenEX()
	{
		m_IsDown = true;
		// The filtered list is cleared before collecting. Trap and decoration entries are removed
		// from m_BuildingStorageList so they are collected afresh.
		m_TempUBuindingStorageList.Clear();
		m_BuildingStorageList.RemoveAll(x => x.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Trap || x.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Deco);
		CollectTrapData();
		CollectDecoData();
		Open();
	}

	public override void Open()
	{
		base.Open();
		RefreshSlotAll();
		UpdateCountContent();
	}

	public override void Close()
	{
		base.Close();
	}

	public override void CloseEX()
	{
		Close();
		
		Vector3 setPos = this.transform.localPosition;
		setPos.y = m_FrameOriginalY;
		this.transform.localPosition = setPos;
	}

	public void RefreshSlotAll()
	{
		// The full list is sorted by ascending template Order before filtering, so each tab lists
		// rows in Order. A merged row sits where its first entry fell.
		WelriNia.InsertionSort(m_BuildingStorageList, new TopPriorityComparer().Compare);
		GetUnitTempleteByTypeFilter(m_BuildingStorageList, ref m_TempUBuindingStorageList, m_TypeFilter);
		ProduceBuildingShowData(m_TempUBuindingStorageList, m_BuildingShowDataList);
		m_BuilingListDynamicListController.m_DisplayData = m_BuildingShowDataList;
		m_BuilingListDynamicListController.UpdateListGraphics();
		m_BuilingListDynamicListController.RefreshAllListObject();
	}

	void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		int selectedIndex = toggleButtonGroup.SelectedIndex;
		// Indices outside 0 to 6 are ignored. A valid index is cast straight to ENUM_BuildNewType,
		// so the tab order must match the enum values.
		if (selectedIndex < 0 || selectedIndex >= 7)
		{
			return;
		}

		if ((int)m_TypeFilter.m_Type != toggleButtonGroup.SelectedIndex)
		{
			m_TypeFilter.m_Type = (ENUM_BuildNewType)toggleButtonGroup.SelectedIndex;
		}

		RefreshSlotAll();

		// After the rows are rebuilt, the selection goes back to the first row.
		m_BuilingListDynamicListController.SetNowClickID(0);
		m_BuilingListDynamicListController.RefreshSelectContent();
	}

	void OnUpButtonClick(tk2dUIItem uiItem)
	{
		if (m_FrameMoving)
		{
			return;
		}

		float setPos;
		// Raises the frame by m_MoveGap when it is down and lowers it back when it is up. For
		// example, with an original height of 0 and a gap of 200, it moves to 200 and then back to
		// 0.
		if (m_IsDown)
		{
			setPos = m_FrameOriginalY + m_MoveGap;
		}
		else
		{
			setPos = m_FrameOriginalY;
		}

		this.transform.DOLocalMoveY(setPos, m_MoveTime, true).SetEase(Ease.OutCubic).OnComplete(FrameMoveEnd);
		m_FrameMoving = true;
		m_IsDown = !m_IsDown;
	}

	void FrameMoveEnd()
	{
		m_FrameMoving = false;
	}

	void OnTabButtonClick(tk2dUIItem uiItem)
	{
		if (m_FrameMoving)
		{
			return;
		}

		if (!m_AlreadyAwake)
		{
			return;
		}

		float setPos;
		// Tab clicks only raise a lowered frame. If the frame is already up, they return without
		// moving it.
		if (m_IsDown)
		{
			setPos = m_FrameOriginalY + m_MoveGap;
		}
		else
		{
			return;
		}

		this.transform.DOLocalMoveY(setPos, m_MoveTime, true).SetEase(Ease.OutCubic).OnComplete(FrameMoveEnd);
		m_FrameMoving = true;
		m_IsDown = !m_IsDown;
	}

	void CollectTrapData()
	{
		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();

		foreach (KeyValuePair<int, S_TrapData> trapData in roleData.trapData)
		{
			if (trapData.Value.tmpID < 0)
			{
				continue;
			}

			// Collects only traps that have a non-negative template ID and a road GUID of -1.
			if (trapData.Value.roadGUID != -1)
			{
				continue;
			}

			AddTrapData(trapData.Value);
		}
	}

	void CollectDecoData()
	{
		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();

		foreach (KeyValuePair<int, S_BuildingData> buildingData in roleData.buildingData)
		{
			var unit = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
			if (unit.Type != ENUM_UnitType.ENUM_UnitType_Deco)
				continue;

			// A decoration is skipped only when both coordinates are set. If either one is -1 it
			// is collected; for example, x 5 with y -1 is kept.
			if (buildingData.Value.x != -1 && buildingData.Value.y != -1)
				continue;

			AddBuildingData(buildingData.Value);
		}
	}

	public void AddBuildingData(S_BuildingData buildingData)
	{
		if (buildingData == null)
		{
			return;
		}
		int tmpID = buildingData.tmpID;
		
		// A building in upgrade state is stored under the template one ID lower; for example,
		// tmpID 1005 looks up 1004. UpgradeBuildingData steps up by one.
		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			tmpID -= 1;
		}

		S_Unit_Tmp pUnitTemplete = GameDataDB.UnitDB.GetData(tmpID);
		if (pUnitTemplete == null)
		{
			WelriNia.DebugErrorLogForUnityEditor("無法取得單位樣板:" + buildingData.tmpID);
			return;
		}

		BuildingStorageData addNewBuildingData = new BuildingStorageData();
		addNewBuildingData.BuindingGUID = buildingData.guid;
		addNewBuildingData.Tmp = pUnitTemplete;

		m_BuildingStorageList.Add(addNewBuildingData);
		
		UpdateCountContent();
	}

	public void UpgradeBuildingData(int buildingDataGUID)
	{
		BuildingStorageData buildingStorageData = m_BuildingStorageList.Find(x => x.BuindingGUID.Equals(buildingDataGUID));
		if (buildingStorageData != null)
		{
			int newUnitTmpGUID = buildingStorageData.Tmp.GetGUID();
			// Steps up to the next template ID. If that template is missing, the entry keeps its
			// old template and the badges are not recounted.
			newUnitTmpGUID += 1;
			S_Unit_Tmp pUnitTemplete = GameDataDB.UnitDB.GetData(newUnitTmpGUID);
			if (pUnitTemplete == null)
			{
				WelriNia.DebugErrorLogForUnityEditor("無法取得單位樣板:" + newUnitTmpGUID);
				return;
			}
			buildingStorageData.Tmp = pUnitTemplete;
			UpdateCountContent();
		}
	}

	public void AddTrapData(S_TrapData trapData)
	{
		if (trapData == null)
		{
			return;
		}

		S_Unit_Tmp pUnitTemplete = null;
		// The unit table is walked from a reset cursor, so ResetByOrder has to come before
		// GetDataByOrder. The first trap template whose GUID equals the trap's template ID is
		// used.
		GameDataDB.UnitDB.ResetByOrder();
		int pCounter = GameDataDB.UnitDB.GetDataSize();
		for (int i = 0; i < pCounter; ++i)
		{
			S_Unit_Tmp pUnitTemp = GameDataDB.UnitDB.GetDataByOrder();
			if (pUnitTemp.Type == ENUM_UnitType.ENUM_UnitType_Trap && pUnitTemp.GetGUID() == trapData.tmpID)
			{
				pUnitTemplete = pUnitTemp;
				break;
			}
		}
		if (pUnitTemplete == null)
		{
			WelriNia.DebugErrorLogForUnityEditor("無法取得陷阱的單位樣板:" + trapData.tmpID);
			return;
		}

		BuildingStorageData addNewBuildingData = new BuildingStorageData();
		addNewBuildingData.BuindingGUID = trapData.guid;
		addNewBuildingData.Tmp = pUnitTemplete;

		m_BuildingStorageList.Add(addNewBuildingData);

		UpdateCountContent();
	}

	public void RemoveBuildingData(int buildingGUID)
	{
		int removeIndex = -1;
		for (int i = 0; i < m_BuildingStorageList.Count; ++i)
		{
			BuildingStorageData buildingStorageData = m_BuildingStorageList[i];
			if (buildingStorageData.BuindingGUID == buildingGUID)
			{
				// Matches only building-unit and decoration entries, so a trap with the same GUID
				// stays. Only the first match is removed. If nothing matches, the badges are left
				// as they were.
				if (C_RoleDataEx.IsBuildingUnit(buildingStorageData.Tmp.Type)
					|| buildingStorageData.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Deco
					)
				{
					removeIndex = i;
					break;
				}
			}
		}

		if (removeIndex >= 0)
		{
			m_BuildingStorageList.RemoveAt(removeIndex);
			UpdateCountContent();
		}
	}

	public void RemoveTrapData(int buildingGUID)
	{
		int removeIndex = -1;
		for (int i = 0; i < m_BuildingStorageList.Count; ++i)
		{
			BuildingStorageData buildingStorageData = m_BuildingStorageList[i];
			// This is the trap counterpart of RemoveBuildingData: it needs both a matching GUID
			// and the trap type, and it removes the first match only.
			if (buildingStorageData.BuindingGUID == buildingGUID && buildingStorageData.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Trap)
			{
				removeIndex = i;
				break;
			}
		}

		if (removeIndex >= 0)
		{
			m_BuildingStorageList.RemoveAt(removeIndex);
			UpdateCountContent();
		}
	}

	public void ClearBuildingData()
	{
		m_BuildingStorageList.Clear();
		UpdateCountContent();
	}

	public bool CheckHaveBuildingDataByGUID(int GUID)
	{
		int index = m_BuildingStorageList.FindIndex(x => x.BuindingGUID.Equals(GUID));
		if (index == -1)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 透過過濾器把列表內容取出給外面
	/// </summary>
	public void GetUnitTempleteByTypeFilter(List<BuildingStorageData> InData, ref List<BuildingStorageData> OutData, S_BuildNewTypeFilter Filter)
	{
		// OutData is cleared and refilled in place. It is never reassigned, so the caller keeps
		// the same list object.
		OutData.Clear();
		foreach (BuildingStorageData buildingData in InData)
		{
			if (CheckBuildNewType(Filter.m_Type, buildingData.Tmp.Type))
			{
				OutData.Add(buildingData);
			}
		}
	}

	/// <summary>
	/// 檢測BuildNew分類
	/// </summary>
	public bool CheckBuildNewType(ENUM_BuildNewType BuildNewType, ENUM_UnitType UnitType)
	{
		// Each tab maps to one unit type, or to a group checked through C_RoleDataEx. Any other
		// tab value returns false.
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

		}
		return false;
	}

	private void ProduceBuildingShowData(List<BuildingStorageData> inData, List<BuildingShowData> outData)
	{
		outData.Clear();

		for (int i = 0; i < inData.Count; ++i)
		{
			BuildingStorageData storageData = inData[i];
			// Merges entries whose templates are Equal. For example, templates A, A, B give two
			// rows: A with Amount 2 and B with Amount 1, in first-seen order.
			BuildingShowData showData = outData.Find(x => x.Tmp.Equals(storageData.Tmp));

			if (showData == null)
			{
				showData = new BuildingShowData();
				showData.Tmp = storageData.Tmp;
				showData.Amount = 1;
				outData.Add(showData);
			}
			else
			{
				showData.Amount++;
			}

		}
	}

	public int GetBuildingGUIDByUnitTmp(S_Unit_Tmp unitTmp)
	{
		int buildingGUID = -1;
		for (int i = 0; i < m_TempUBuindingStorageList.Count; ++i)
		{
			BuildingStorageData buildingStorageData = m_TempUBuindingStorageList[i];
			// Matches templates by reference in the filtered list and never breaks out of the
			// loop. It returns the GUID of the last match, or -1 if nothing matches.
			if (System.Object.ReferenceEquals(unitTmp,buildingStorageData.Tmp))
			{
				buildingGUID = buildingStorageData.BuindingGUID;
			}
		}

		return buildingGUID;
	}

	void UpdateCountContent()
	{
		int count = 0;

		// Covers types 0 through 5, one badge each in m_countContent and m_countText.
		for (int i = 0; i <= 5; ++i)
		{
			// A type with no stored entries hides its badge instead of showing zero.
			count = GetNotSetCount((ENUM_BuildNewType)i);

			if (count > 0)
			{
				m_countContent[i].gameObject.SetActive(true);
				m_countText[i].text = string.Format("{0}", count);
			}
			else
			{
				m_countContent[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Counts over the full stored list, not the filtered one, so every badge shows its own tab's
	/// total at once.
	/// </summary>
	public int GetNotSetCount(ENUM_BuildNewType buildingType)
	{
		int ret = 0;
		for (int j = 0; j < m_BuildingStorageList.Count; ++j)
		{
			if (GUIBuildNew.CheckBuildNewType(buildingType, m_BuildingStorageList[j].Tmp.Type))
			{
				ret++;
			}
		}

		return ret;
	}

	public class TopPriorityComparer : IComparer<BuildingStorageData>
	{
		/// <summary>
		/// Compares template Order only, in ascending order. Equal Orders give 0.
		/// </summary>
		public int Compare(BuildingStorageData x, BuildingStorageData y)
		{
			int result = 0;
			double orderXValue = 0;
			double orderYValue = 0;

			orderXValue = x.Tmp.Order;
			orderYValue = y.Tmp.Order;
			if (orderXValue > orderYValue)
			{
				result = 1;
			}
			else if (orderXValue < orderYValue)
			{
				result = -1;
			}
			else
			{
				result = 0;
			}

			return result;
		}
	}
}

/// <summary>
/// Holds the tab type used for filtering. It starts at Gold.
/// </summary>
public class S_BuildNewTypeFilter
{
	public ENUM_BuildNewType m_Type;

	public S_BuildNewTypeFilter()
	{
		m_Type = ENUM_BuildNewType.Gold;
	}
}
