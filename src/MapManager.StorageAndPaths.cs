/*
 * Moves map units and traps between the map and the storage list, keeps the A* passability grid in
 * step with roads and buildings, and provides path, direction and depth helpers. Placed buildings
 * live in m_BuildingData, and m_BuildingDataCopy still holds units that have been put into
 * storage; traps use m_TrapData and m_TrapDataCopy and are tied to a road through roadGUID, with
 * -1 meaning stored. On the m_pAStar grid a cell value of 0 lets the search through and 1 blocks
 * it. A stored unit is placed by calling PlaceStorageUnit or PlaceStorageTrap, which set
 * m_NewUnitGUID and create m_MovingBuilding. The matching PlaceSotrage...Confirm, or
 * CancelMovingTrap for traps, then ends the move, with -1 and 0 as the idle values of the move
 * fields.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Robot;

public partial class MapManager : MonoBehaviour
{
	#region Road Edit Method

	/// <summary>
	/// Re-creates each road whose tiles are free and opens its 2x2 block on the A* grid (x-1..x by
	/// y-1..y), the same block UpdateAStarMapData opens for a two-by-two footprint. A road whose
	/// tiles are taken is neither placed nor opened.
	/// </summary>
	public void RenderRoad()
	{
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			if (IsClear(pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y) == true)
			{
				PlaceUnit(pair.Value.guid, pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y);

				m_pAStar.SetPathMap(pair.Value.x, pair.Value.y, 0);
				m_pAStar.SetPathMap(pair.Value.x - 1, pair.Value.y, 0);
				m_pAStar.SetPathMap(pair.Value.x, pair.Value.y - 1, 0);
				m_pAStar.SetPathMap(pair.Value.x - 1, pair.Value.y - 1, 0);
			}
		}
	}

	/// <summary>
	/// Turns off both road-edit HUD buttons; the cancel button is greyed by tinting it to 0.25 on
	/// each colour channel.
	/// </summary>
	public void DisableRoadEditButton()
	{
		GUIHUD.instance.SwitchRCConfirmButton(false);

		GUIHUD.instance.m_RCCancelButton.enabled = false;
		GUIHUD.instance.m_RCCancelButtonGraphics.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
	}

	/// <summary>
	/// Recomputes roadConnect for every road, running one full A* search per road, so the cost
	/// grows with the number of roads.
	/// </summary>
	public void CheckRoadTeleportConnect()
	{
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			pair.Value.roadConnect = IsRoadConnectToTeleport(GetTile((uint)pair.Value.x, (uint)pair.Value.y));
		}
	}

	/// <summary>
	/// Returns true when an A* path links this road tile to the teleport building; a null tile or a
	/// non-road tile gives false without a search. The teleport comes from the role shown in the
	/// current mode: the player's own role when managing, the defender in combat, or the host when
	/// visiting.
	/// </summary>
	public bool IsRoadConnectToTeleport(Tile roadTile)
	{
		bool _isConnect = false;
		if (roadTile != null &&
			roadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
		{
			SetAStarStart((int)roadTile.GetX(), (int)roadTile.GetY());

			S_BuildingData teleportData = null;
			switch (Project2App.instance.mapManager.GameMode)
			{
				case ENUM_GameMode.ENUM_GameMode_Manage:
					teleportData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
					break;
				case ENUM_GameMode.ENUM_GameMode_Combat:
					teleportData = Project2App.instance.combatManager.DefenseSideRoleData.GetBuildingData_Teleport();
					break;
				case ENUM_GameMode.ENUM_GameMode_Visit:
					teleportData = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Teleport();
					break;
			}
			
			// The teleport footprint is normally blocked (1), so it is opened here to make the
			// target cell reachable and blocked again after the search, which leaves the grid as
			// it was found.
			UpdateAStarMapData(teleportData.tmpID, teleportData.x, teleportData.y, 0);
			SetAStarTarget(teleportData.x, teleportData.y);
			if (m_pAStar.FindPath() == 1)
			{
				_isConnect = true;
			}

			UpdateAStarMapData(teleportData.tmpID, teleportData.x, teleportData.y, 1);
		}
		return _isConnect;
	}

	/// <summary>
	/// Hides every road marker, then ends road editing and hides the road-edit message panel.
	/// </summary>
	public void ClearAllRoad()
	{
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			ShowRoadLocatingMarker((uint)pair.Value.x, (uint)pair.Value.y, false);
		}

		UnitEditorOKButtonPressed(null);
		m_RoadEditingFlag = false;
		GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);
		Project2App.instance.mapManager.UpdateRoadInfo();
	}

	/// <summary>
	/// Sends the unit on this tile to the storage list and clears the tile. A decoration keeps its
	/// m_BuildingData entry with x and y set to -1 to mark it as stored, while any other unit type
	/// is removed from m_BuildingData. Stored units are still held in m_BuildingDataCopy, which
	/// PlaceStorageUnit reads.
	/// </summary>
	public void StorageUnit(Tile tile)
	{
		int unitGUID = tile.GetUnitGUID();
		Singleton<GUIBuildingStorage>.instance.AddBuildingData(m_BuildingData[unitGUID]);
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
		tile.DeSelect();
		tile.Clear(true);

		// The template lookup has to read m_BuildingData before the Remove below, because the
		// entry is gone after that call.
		if (GameDataDB.UnitDB.GetData(m_BuildingData[unitGUID].tmpID).Type == ENUM_UnitType.ENUM_UnitType_Deco)
		{
			m_BuildingData[unitGUID].x = -1;
			m_BuildingData[unitGUID].y = -1;
		}
		else
		{
			m_BuildingData.Remove(unitGUID);
		}
	}

	/// <summary>
	/// Stores every placed unit except the castle, the teleport and the unit with guid 0. Units
	/// already at -1,-1 are skipped, so calling this twice does not add duplicates to the storage
	/// list.
	/// </summary>
	public void StorageAllUnit()
	{
		// The GUIDs are gathered first and removed in a second pass, because removing from a
		// Dictionary while enumerating it throws InvalidOperationException.
		List<int> removeDataList = new List<int>();
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
		{
			if(pair.Value.x != -1 && pair.Value.y != -1)
			{
				S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);
				if (unitTmp.Type != ENUM_UnitType.ENUM_UnitType_Castle &&
					unitTmp.Type != ENUM_UnitType.ENUM_UnitType_Teleport &&
	                pair.Value.guid != 0)
				{
					Singleton<GUIBuildingStorage>.instance.AddBuildingData(pair.Value);
					GetTile((uint)pair.Value.x, (uint)pair.Value.y).Clear(true);
					removeDataList.Add(pair.Value.guid);
				}
			}
		}

		for (int i = 0; i < removeDataList.Count; i++)
		{
			if (GameDataDB.UnitDB.GetData(m_BuildingData[removeDataList[i]].tmpID).Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				m_BuildingData[removeDataList[i]].x = -1;
				m_BuildingData[removeDataList[i]].y = -1;
			}
			else
			{
				m_BuildingData.Remove(removeDataList[i]);
			}
		}
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
	}

	/// <summary>
	/// Counts the non-decoration entries in m_BuildingData and returns true only when the count
	/// equals m_NoneDecoCountBefore. Storing a non-decoration removes its entry, so the counts
	/// match again only after each such unit is placed back.
	/// </summary>
	public bool CheckRCBuildingCount()
	{
		int currentNoneDecoCount = 0;
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
		{
			if (GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type != ENUM_UnitType.ENUM_UnitType_Deco)
			{
				++currentNoneDecoCount;
			}
		}

		if (m_NoneDecoCountBefore == currentNoneDecoCount)
		{
			return true;
		}
		return false;
	}

	#endregion Road Edit Method

	#region Move Storage Building Method

	/// <summary>
	/// Starts dragging a stored building or decoration onto the map. It first leaves road building
	/// or road clearing mode through the same handlers the HUD buttons use. It does nothing if
	/// another unit is already being moved.
	/// </summary>
	public void PlaceStorageUnit(int guid)
	{
		if(m_BuildRoadMode == true)
		{
			GUIHUD.instance.OnBuildRoadButtonClick(null);
		}
		
		if(m_ClearRoadMode == true)
		{
			GUIHUD.instance.OnClearRoadButtonClick(null);
		}
		
		if (m_MovingBuilding != null)
		{
			return;
		}
		
		Unit unit = GetOnSelectUnit();
		if (unit != null)
		{
			unit.LocatedTile.DeSelect();
		}
		
		S_Unit_Tmp unitTemplate = null;

		// Reads from m_BuildingDataCopy because a stored non-decoration no longer has an entry in
		// m_BuildingData.
		S_BuildingData data = m_BuildingDataCopy[guid];
		if (data.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			// A unit stored while upgrading is shown with the template one below its tmpID, for
			// example tmpID 1205 shows template 1204. UnitInStorageMenuUpgradeComplete sets the
			// state back to normal so the unit's own tmpID is used instead.
			unitTemplate = GameDataDB.UnitDB.GetData(m_BuildingDataCopy[guid].tmpID - 1);
		}
		else
		{
			unitTemplate = GameDataDB.UnitDB.GetData(m_BuildingDataCopy[guid].tmpID);
		}
		
		m_NewUnitGUID = guid;
		m_NewUnitTempleteID = unitTemplate.GUID;

		m_MovingBuilding = Instantiate(m_BuildingTileResObj);
		m_MovingBuilding.AddComponent<Building>();
		m_MovingBuilding.GetComponent<Building>().InitForNew(unitTemplate.GUID);
		m_MovingBuilding.GetComponent<Building>().IsMoving = true;

		tk2dSpriteAnimator tk2dAnim = m_MovingBuilding.GetComponent<tk2dSpriteAnimator>();
		if (tk2dAnim != null && unitTemplate.UnitResID != null)
		{
			if (unitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				SpriteHelper.SetDecorationSpriteAnimator(tk2dAnim, unitTemplate.UnitResID);
			}
			else
			{
				SpriteHelper.SetBuildingSpriteAnimator(tk2dAnim, unitTemplate.UnitResID);
			}

			tk2dAnim.Stop();
		}

		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = m_MovingBuilding.transform;
		// Puts the editor panel 20 units above the top of the untrimmed sprite, so a taller
		// building raises the panel.
		m_UnitEditorPanel.transform.localPosition = new Vector3(0.0f, tk2dAnim.Sprite.GetUntrimmedBounds().size.y + 20.0f, -0.1f);
		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;

		Singleton<GUIRoot>.instance.AddOpenUI(m_UnitEditorPanel, OnBackSpaceClose, UICloseCondition.Backspace);

		m_TileSelector.SetActive(true);
		m_TileSelector.GetComponent<TileSelector>().SetSelector(unitTemplate.SpaceX);

		// The preview starts at FindDefaultLocation, and isNew=true tells BeginMoveBuilding that
		// the unit is not being lifted from an existing tile.
		S_coor newBuildingDefaultLocation = FindDefaultLocation();
		BeginMoveBuilding(TileIndex((uint)newBuildingDefaultLocation.x, (uint)newBuildingDefaultLocation.y), guid, unitTemplate.GUID, true);

		GUIHUD.instance.SwitchRCButton(false);
	}

	/// <summary>
	/// Finishes placing the unit dragged by PlaceStorageUnit at m_MovingTileIndex. A non-decoration
	/// gets a new m_BuildingData entry built field by field from its stored copy. A decoration
	/// needs no new entry because StorageUnit kept it with -1 coordinates.
	/// </summary>
	public void PlaceSotrageUnitConfirm()
	{
		if (GameDataDB.UnitDB.GetData(m_NewUnitTempleteID).Type != ENUM_UnitType.ENUM_UnitType_Deco)
		{
			S_BuildingData newUnitData = new S_BuildingData();
			newUnitData.guid = m_BuildingDataCopy[m_NewUnitGUID].guid;
			newUnitData.tmpID = m_BuildingDataCopy[m_NewUnitGUID].tmpID;
			newUnitData.x = m_BuildingDataCopy[m_NewUnitGUID].x;
			newUnitData.y = m_BuildingDataCopy[m_NewUnitGUID].y;
			newUnitData.hp = m_BuildingDataCopy[m_NewUnitGUID].hp;
			newUnitData.createTime = m_BuildingDataCopy[m_NewUnitGUID].createTime;

			newUnitData.roadConnect = m_BuildingDataCopy[m_NewUnitGUID].roadConnect;
			newUnitData.state = m_BuildingDataCopy[m_NewUnitGUID].state;
			newUnitData.buffEndTime = m_BuildingDataCopy[m_NewUnitGUID].buffEndTime;

			newUnitData.castle.spaceExpand_Worker = m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_Worker;
            newUnitData.castle.spaceExpand_Citizen = m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_Citizen;
            newUnitData.castle.spaceExpand_Road = m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_Road;
            newUnitData.castle.spaceExpand_BarrackStarLv = m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_BarrackStarLv;

			// The business and bunker citizen arrays are copied element by element into arrays
			// owned by the new object, for three slots each, so the new entry does not share those
			// arrays with the copy.
			for (int i = 0; i < 3; ++i)
			{
				newUnitData.business.citizenGUID[i] = m_BuildingDataCopy[m_NewUnitGUID].business.citizenGUID[i];
			}
			newUnitData.business.startTime = m_BuildingDataCopy[m_NewUnitGUID].business.startTime;	

			for (int i = 0; i < 3; ++i)
			{
				newUnitData.bunker.citizenGUID[i] = m_BuildingDataCopy[m_NewUnitGUID].bunker.citizenGUID[i];
				newUnitData.bunker.defPosIndex[i] = m_BuildingDataCopy[m_NewUnitGUID].bunker.defPosIndex[i];
			}

			m_BuildingData.Add(m_NewUnitGUID, newUnitData);
		}

		Building building = m_MovingBuilding.GetComponent<Building>();
		building.Init(m_NewUnitGUID, GetTile(m_MovingTileIndex), false);
		building.IsMoving = false;

		// The panel is moved back under the app root before the preview object changes owner, so
		// it is not lost when the preview is handled by PlaceUnit.
		m_UnitEditorPanel.transform.parent = Project2App.instance.transform;

		PlaceUnit(m_NewUnitGUID, m_NewUnitTempleteID, TileX(m_MovingTileIndex), TileY(m_MovingTileIndex));
		m_UnitEditorPanel.SetActive(false);

		Singleton<GUIBuildingStorage>.instance.RemoveBuildingData(building.m_GUID);
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
		
		GUIHUD.instance.SwitchRCButton(true);
	}

	/// <summary>
	/// Clears the upgrade state on the stored copy, so the next PlaceStorageUnit shows the unit
	/// with its own template instead of tmpID - 1.
	/// </summary>
	public void UnitInStorageMenuUpgradeComplete(int guid)
	{
		m_BuildingDataCopy[guid].state = ENUM_BuildingState.ENUM_BuildingState_Normal;
	}
	
	#endregion Move Storage Building Method

	#region Move Storage Trap Method

	/// <summary>
	/// Starts dragging a stored trap. It does nothing when there is no road, because a trap can
	/// only sit on a road. Otherwise it follows the same steps as PlaceStorageUnit, with a fixed
	/// 2x2 selector and a taller 66-unit panel offset.
	/// </summary>
	public void PlaceStorageTrap(int guid)
	{
		if (m_BuildRoadMode == true)
		{
			GUIHUD.instance.OnBuildRoadButtonClick(null);
		}

		if (m_ClearRoadMode == true)
		{
			GUIHUD.instance.OnClearRoadButtonClick(null);
		}

		if (m_MovingBuilding != null)
		{
			return;
		}

		S_coor defaultTrapLocation = FindDefaultRoad();
		if (defaultTrapLocation.x == -1 && defaultTrapLocation.y == -1)
		{
			return;
		}
		
		Unit unit = GetOnSelectUnit();
		if (unit != null)
		{
			unit.LocatedTile.DeSelect();
		}

		S_Trap_Tmp unitTemplate = null;
		unitTemplate = GameDataDB.TrapDB.GetData(m_TrapDataCopy[guid].tmpID);
		
		m_NewUnitGUID = guid;
		m_NewUnitTempleteID = unitTemplate.GUID;
		
		m_MovingBuilding = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/TrapSprite");
		m_MovingBuilding.AddComponent<Trap>();
		// Init gets a null tile because the trap has no home tile while it is being dragged.
		m_MovingBuilding.GetComponent<Trap>().Init(guid, null);
		
		tk2dSpriteAnimator tk2dAnim = m_MovingBuilding.GetComponent<tk2dSpriteAnimator>();
		if (tk2dAnim != null && unitTemplate.UnitResID != null)
		{
			SpriteHelper.SetTrapSpriteAnimator(tk2dAnim, unitTemplate.UnitResID, "Idle");
			tk2dAnim.Stop();
		}
		
		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = m_MovingBuilding.transform;
		m_UnitEditorPanel.transform.localPosition = new Vector3(0.0f, tk2dAnim.Sprite.GetUntrimmedBounds().size.y + 66.0f, -0.1f);
		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;
		
		Singleton<GUIRoot>.instance.AddOpenUI(m_UnitEditorPanel, OnBackSpaceClose, UICloseCondition.Backspace);
		
		m_TileSelector.SetActive(true);
		m_TileSelector.GetComponent<TileSelector>().SetSelector(2);

		BeginMoveTrap(TileIndex((uint)defaultTrapLocation.x, (uint)defaultTrapLocation.y), guid, unitTemplate.GUID, true);
		
		GUIHUD.instance.SwitchRCButton(false);
	}
	
	/// <summary>
	/// Returns the road closest to the camera-centre tile by straight-line distance, or -1,-1 when
	/// m_RoadData is empty. The best distance is kept as a truncated int, so a road replaces the
	/// current best only when its distance is below that whole number. For example, a best of 3.6
	/// is stored as 3, and a later road needs a distance under 3 to replace it. On a tie the first
	/// road found is kept.
	/// </summary>
	private S_coor FindDefaultRoad()
	{
		S_coor defaultLocation = new S_coor();
		defaultLocation = FindCameraCenterTile();

		Vector2 nearestRoad = new Vector2(-1, -1);
		Vector2 center = new Vector2(defaultLocation.x, defaultLocation.y);
		
		int shortestDis = 999999;
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			Vector2 roadPos = new Vector2(pair.Value.x, pair.Value.y);
			float dis = Vector2.Distance(center, roadPos);
			if (dis < shortestDis)
			{
				nearestRoad = roadPos;
				shortestDis = (int)dis;
			}
		}

		return new S_coor { x = (int)nearestRoad.x, y = (int)nearestRoad.y };
	}

	/// <summary>
	/// Enters trap-move mode for the trap whose main tile is mainPartTile. When isNew is false, the
	/// trap object already on the tile is taken over as the preview and moved under the app root.
	/// When isNew is true, PlaceStorageTrap has already created the preview.
	/// </summary>
	public void BeginMoveTrap(uint mainPartTile, int trapGUID, int templeteID, bool isNew)
	{
		if (isNew == false)
		{
			m_MovingBuildingGUID = trapGUID;
		}

		m_MovingBuildingTempleteID = templeteID;
		m_BeginMoveTileIndex = mainPartTile;
		m_IsMovingTrap = true;

		if (isNew == false)
		{
			m_MovingBuilding = GetTile(mainPartTile).GetLayer2();
			m_MovingBuilding.transform.parent = Project2App.instance.transform;
		}
		
		m_LocatingMark.SetActive(true);
		m_MapGrid.SetActive(true);
		
		m_MarkSpriteName = "LocatingMark2x2";
		UpdateMovingBuilding(mainPartTile);
		CanPlacementTrap(mainPartTile, true);
	}
	
	/// <summary>
	/// A trap may go only on an in-range tile that is a road, is its own main part and has no trap
	/// yet (GUID -1). The result also sets the marker to the green or red tint when showMarker is
	/// true, and always enables or disables the OK button along with its DisableGraphic overlay.
	/// </summary>
	public bool CanPlacementTrap(uint index, bool showMarker)
	{
		bool _ok = false;
		
		if (index >= m_Tiles.Length)
		{
			return false;
		}
		
		Tile tile = m_Tiles[index];
		if (tile != null &&
		    tile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road &&
		    tile.GetMainPartTile().GetIndex() == index &&
		    tile.GetTrapGUID() == -1) //no trap on the road
		{
			_ok = true;
		}

		if (showMarker == true)
		{
			m_LocatingMark.GetComponent<tk2dSprite>().SetSprite(m_MarkSpriteName);
			
			if (_ok)
			{
				m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(0x91, 0xFF, 0x00, 0xFF);
			}
			else
			{
				m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(0xFF, 0x00, 0x00, 0xFF);
			}
		}
		
		if (_ok)
		{
			m_btnUnitEditorOK.enabled = true;
			m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
		}
		else
		{
			m_btnUnitEditorOK.enabled = false;
			m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(true);
		}
		
		return _ok;
	}

	/// <summary>
	/// Drops the dragged stored trap onto m_MovingTileIndex, then enables the road-edit confirm
	/// button only if CheckCastleTeleportConnect passes.
	/// </summary>
	public void PlaceSotrageTrapConfirm()
	{
		m_MovingBuilding.GetComponent<Trap>().Init(m_NewUnitGUID, GetTile(m_MovingTileIndex));
		m_UnitEditorPanel.transform.parent = Project2App.instance.transform;

		// The GUID is saved first because PlaceTrap resets m_NewUnitGUID to -1, and that value is
		// still needed for the storage removal.
		int trapGUID = m_NewUnitGUID;
		PlaceTrap(m_NewUnitGUID, m_MovingTileIndex);

		if (CheckCastleTeleportConnect(false, -1, -1) == true)
		{
			GUIHUD.instance.SwitchRCConfirmButton(true);
		}
		else
		{
			GUIHUD.instance.SwitchRCConfirmButton(false);
		}

		m_UnitEditorPanel.SetActive(false);

		Singleton<GUIBuildingStorage>.instance.RemoveTrapData(trapGUID);
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();

		GUIHUD.instance.SwitchRCButton(true);
		m_IsMovingTrap = false;
	}

	/// <summary>
	/// Links the trap to the road's unit GUID and puts it on the tile, then resets every move field
	/// to its idle value and releases the camera. The tile is rejected only when it is neither a
	/// road nor a main part, and the rejection is logged.
	/// </summary>
	public void PlaceTrap(int trapGUID, uint tileIndex)
	{
		Tile roadTile = GetTile(tileIndex);
		if (roadTile == null)
		{
			Debug.LogError("roadTile is null!!");
			return;
		}
		if (roadTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Road &&
            roadTile.IsMainPart() == false)
		{
			Debug.LogError("不可將陷阱放置此地塊!!");
			return;
		}

		m_TrapData[trapGUID].roadGUID = roadTile.GetUnitGUID();

		GetTile(tileIndex).PlaceTrap(trapGUID);

		// The preview object is destroyed only for a trap coming from storage; when an existing
		// trap is moved, the preview is the trap object itself.
		if (m_NewUnitGUID != -1)
		{
			GameObject.Destroy(m_MovingBuilding);
		}

		m_MovingBuilding = null;

		if (m_LocatingMark)
		{
			m_LocatingMark.SetActive(false);
		}

		if (m_MapGrid != null)
		{
			m_MapGrid.SetActive(false);
		}

		m_NewUnitGUID = -1;
		m_NewUnitTempleteID = 0;
		m_MovingBuildingGUID = -1;
		m_MovingBuildingTempleteID = 0;

		m_IsMovingTrap = false;
		SetMoveLock(true);
		(Project2App.instance.GetGameStateByName("MainState") as MainState).SetIsCameraMovingFlag(false); //camera can move now

		m_IsRoadEditModeDetermine = false;
		roadTile.DeSelect();
	}

	/// <summary>
	/// Aborts a trap move and does nothing unless a move is in progress. When an existing trap is
	/// being moved (m_NewUnitGUID is -1), it is put back on its starting tile and that tile is
	/// reselected. When the trap came from storage, only the preview is dropped and the trap stays
	/// in storage.
	/// </summary>
	public void CancelMovingTrap()
	{
		if (m_MovingBuildingGUID != -1 || m_NewUnitGUID != -1)
		{
			if (m_NewUnitGUID == -1)
			{
				PlaceTrap(m_MovingBuildingGUID, m_BeginMoveTileIndex);
			}
			GameObject.Destroy(m_MovingBuilding);
			m_MovingBuilding = null;

			m_LocatingMark.SetActive(false);
			m_TileSelector.SetActive(false);

			if (m_NewUnitGUID == -1)
			{
				m_OnSelectUnit = null;
				GetTile(m_BeginMoveTileIndex).OnSelect();
			}
			
			m_MapGrid.SetActive(false);
			
			m_NewUnitGUID = -1;
			m_NewUnitTempleteID = 0;
			m_MovingBuildingGUID = -1;
			m_MovingBuildingTempleteID = 0;

			m_IsMovingTrap = false;
			(Project2App.instance.GetGameStateByName("MainState") as MainState).SetIsCameraMovingFlag(false); //camera can move now
			GUIHUD.instance.SwitchRCButton(true);
		}
	}

	/// <summary>
	/// Sends the trap on this tile to the storage list. Its m_TrapData entry is kept, with roadGUID
	/// -1 marking it as stored.
	/// </summary>
	public void StorageTrap(Tile tile)
	{
		int trapGUID = tile.GetTrapGUID();
		Singleton<GUIBuildingStorage>.instance.AddTrapData(m_TrapData[trapGUID]);
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
		tile.DeSelect();
		tile.ClearTrap(true);
		m_TrapData[trapGUID].roadGUID = -1;
	}

	/// <summary>
	/// Places every trap linked to a road. If the linked road no longer exists, manage mode tells
	/// the server the trap is unlinked and sets roadGUID to -1 in both trap tables. In any other
	/// mode the link is left untouched.
	/// </summary>
	private void PlaceAllTrap()
	{
		foreach (KeyValuePair<int, S_TrapData> pair in m_TrapData)
		{
            if (pair.Value.roadGUID != -1)
			{
				if (m_RoadData.ContainsKey(pair.Value.roadGUID))
				{
					uint tileIndex = TileIndex((uint)m_RoadData[pair.Value.roadGUID].x, (uint)m_RoadData[pair.Value.roadGUID].y);

					PlaceTrap(pair.Value.guid, tileIndex);
				}
				else
				{
					if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
					{
						//Check the road is vaild
						int[] trapGUIDs = new int[1];
						int[] roadGUIDs = new int[1];
						trapGUIDs[0] = pair.Value.guid;
						roadGUIDs[0] = -1;

						JsonSlot_Farm.TrapSetup(trapGUIDs, roadGUIDs);

						// update data to road none
						pair.Value.roadGUID = -1;
                        m_TrapDataCopy[pair.Value.guid].roadGUID = -1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes every road-linked trap from its tile. Each linked roadGUID must exist in m_RoadData,
	/// or the indexer throws KeyNotFoundException.
	/// </summary>
	private void ClearAllTrap()
	{
		foreach (KeyValuePair<int, S_TrapData> pair in m_TrapData)
		{
            if (pair.Value.roadGUID != -1)
			{
				uint tileIndex = TileIndex((uint)m_RoadData[pair.Value.roadGUID].x, (uint)m_RoadData[pair.Value.roadGUID].y);
				
				GetTile(tileIndex).ClearTrap(true);
			}
		}
	}
	#endregion Move Storage Trap Method
	
	public Dictionary<int, S_TrapData> GetTrapData()
	{
		return m_TrapData;
	}

	/// <summary>
	/// Returns the Trap component on the layer-2 object of the trap's road tile, or null when the
	/// GUID is unknown or the tile has no such object. A known GUID must have a roadGUID present in
	/// m_RoadData, which rules out stored traps with -1.
	/// </summary>
	public Trap FindTrap(int GUID)
	{
		if (m_TrapData.ContainsKey(GUID))
		{
			uint tileIndex = TileIndex((uint)m_RoadData[m_TrapData[GUID].roadGUID].x, (uint)m_RoadData[m_TrapData[GUID].roadGUID].y);
			GameObject trap = GetTile(tileIndex).GetLayer2();
			
			if (trap != null)
			{
				return trap.GetComponent<Trap>();
			}
			return null;
		}
		return null;
	}

	#region Business Location
	/// <summary>
	/// Sets the location level of each business building on the player's role data in manage mode.
	/// In any other mode, combat included, the visit host's role data is used.
	/// </summary>
	public void SetupAllBizLocationLv()
	{
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
		{
			if (C_RoleDataEx.IsBizBuildingUnit(GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type))
			{
				if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
				{
					Project2App.instance.roleSystem.GetRoleData().SetupBizLocationLv(pair.Value);
				}
				else
				{
					Project2App.instance.m_VisitSystem.HostRoleData.SetupBizLocationLv(pair.Value);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the state panel of each business building; FindBuilding must find a building for
	/// each of them.
	/// </summary>
	public void UpdateBizBuildingStateInfoPanel()
	{
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
		{
			if (C_RoleDataEx.IsBizBuildingUnit(GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type))
			{
				FindBuilding(pair.Value.guid).UpdateStateInfoPanel();
			}
		}
	}
	#endregion
	
	#region Z Value Calculation
	/// <summary>
	/// Maps a row y to a z depth that rises by 0.00001 per row. For example, y=100 gives
	/// (124-10000)*0.00001 = -0.09876.
	/// </summary>
	public static float GetBaseZ(float y)
	{
		return ((y + 24) - 10000) * 0.00001f;
	}
	
	/// <summary>
	/// Uses a 48-unit row offset and a further -0.1 shift. For example, y=100 gives -0.09852-0.1 =
	/// -0.19852.
	/// </summary>
	public static float GetRoadZ(float y)
	{
        return ((y + 48) - 10000) * 0.00001f - 0.1f;
	}

	public static float GetBuildingZ(float y, int space)
	{
		// Offsets by 24 per footprint tile and shifts by -0.2. For space=2 and y=100 this gives
		// (148-10000)*0.00001-0.2 = -0.29852, which is 0.1 below a road on the same row.
		return ((y + 48L * space / 2L) - 10000) * 0.00001f - 0.2f;
	}
	#endregion
	
	#region AStar Helper
	public void SetAStarStart(int x, int y)
	{
		m_pAStar.SetStart(x, y);
	}

	public void SetAStarTarget(int x, int y)
	{
		m_pAStar.SetTarget(x, y);
	}
	
	/// <summary>
	/// Only logs whether the search succeeded. The count it logs is whatever m_AStarPath last held,
	/// because this overload does not read the new path.
	/// </summary>
	public void AStarFindPath()
	{
		if (m_pAStar.FindPath() == 1)
		{
			Debug.Log("AStar路徑搜尋成功,路徑數=" + m_AStarPath.Count);
		}
		else
		{
			Debug.Log("AStar路徑搜尋失敗");
		}
	}

	/// <summary>
	/// Runs a search between the two cells. m_AStarPath is replaced only on success, so after a
	/// false result it still holds the previous path.
	/// </summary>
	public bool AStarFindPath(int StartX, int StartY, int TargetX, int TargetY, bool showWarning)
	{
		m_pAStar.SetStart(StartX, StartY);
		m_pAStar.SetTarget(TargetX, TargetY);
		if (m_pAStar.FindPath() == 1)
		{
			m_AStarPath = m_pAStar.GetPath();
			return true;
		}
		
		if (showWarning == true)
		{
			Debug.LogWarning("沒有找到路徑!!! StartX:" + StartX + " StartY:" + StartY + " TargetX:" + TargetX + " TargetY:" + TargetY);
		}
		return false;
	}
	
	/// <summary>
	/// Reloads the path from the solver and marks each step. Path coordinates use x and z, where z
	/// stands for the map's y.
	/// </summary>
	public void ShowAStarPath()
	{
		m_AStarPath = m_pAStar.GetPath();
		for (int i = 0; i < m_AStarPath.Count; i++)
		{
			ShowDebugMarker((uint)m_AStarPath[i].x, (uint)m_AStarPath[i].z, "DebugMarkGreen");
		}
	}

	/// <summary>
	/// Removes the path markers and clears the list in place, then resets the input state and the
	/// start and target ready flags.
	/// </summary>
	public void ClearAStarPath()
	{
		for (int i = 0; i < m_AStarPath.Count; i++)
		{
			ClearDebugMarker((uint)m_AStarPath[i].x, (uint)m_AStarPath[i].z);
		}
		m_iAStarInputState = 0;
		m_IsAStarStartReady = false;
		m_IsAStarTargetReady = false;
		
		m_AStarPath.Clear();
	}
	
	/// <summary>
	/// Rebuilds the whole grid: every tile is blocked first, then each road main-part tile opens
	/// its 2x2 block. Non-road buildings are left blocked.
	/// </summary>
	public void UpdateAStarPathMap()
	{
		for (int i = 0; i < m_Tiles.Length; i++)
		{
			int X = (int)m_Tiles[i].GetX();
			int Z = (int)m_Tiles[i].GetY();
			
			m_pAStar.SetPathMap(X, Z, 1);

			if (m_Tiles[i].IsMainPart() && m_Tiles[i].GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
			{
				m_pAStar.SetPathMap(X, Z, 0);
				m_pAStar.SetPathMap(X - 1, Z, 0);
				m_pAStar.SetPathMap(X, Z - 1, 0);
				m_pAStar.SetPathMap(X - 1, Z - 1, 0);
			}
		}
	}

	/// <summary>
	/// Writes Val over a unit's footprint, which ends at the anchor cell and reaches back SpaceX-1
	/// and SpaceY-1 cells. For example, a 3x2 unit at (10,7) covers x 8..10 and y 6..7, six cells
	/// in all. The call does nothing if the template is missing.
	/// </summary>
	public void UpdateAStarMapData(int iTmpID, int iX, int iY, short Val)
	{
		S_Unit_Tmp stUnitTmp = GameDataDB.UnitDB.GetData(iTmpID);
		if (stUnitTmp == null)
		{
			return;
		}

		int StartX = iX - (stUnitTmp.SpaceX - 1);
		int StartY = iY - (stUnitTmp.SpaceY - 1);
		int EndX = iX;
		int EndY = iY;

		for (int nX = StartX; nX <= EndX; nX++)
		{
			for (int nZ = StartY; nZ <= EndY; nZ++)
			{
				m_pAStar.SetPathMap(nX, nZ, Val);
			}
		}
	}
	
	public AStar GetAStar()
	{
		return m_pAStar;
	}
	
	public List<S_Coor<int>> GetAStarPath()
	{
		return m_AStarPath;
	}
	
	public List<S_PathNode> GetPathNodes()
	{
		return m_PathNodes;
	}
	
	/// <summary>
	/// Turns m_AStarPath into path nodes, each holding the direction to the next step, and gives
	/// the last node INVALID_DIR. The path must be non-empty: with zero steps the final read at
	/// index -1 throws.
	/// </summary>
	public void CalcuDirection()
	{
		if (null == m_AStarPath)
		{
			return;
		}
		
		m_PathNodes = new List<S_PathNode>(m_AStarPath.Count + 1);
		
		Vector2 v2Value;
		S_PathNode stPathNode = new S_PathNode();
		
		for (int i = 0; i < m_AStarPath.Count - 1; ++i)
		{
			v2Value.x = m_AStarPath[i + 1].x - m_AStarPath[i].x;
			v2Value.y = m_AStarPath[i + 1].z - m_AStarPath[i].z;
			
			stPathNode.x = m_AStarPath[i].x;
			stPathNode.y = m_AStarPath[i].z;
			
			stPathNode.dir = Project2App.instance.mapManager.Vector2toDirection(v2Value);
			
			m_PathNodes.Add(stPathNode);
		}
		
		stPathNode.x = m_AStarPath[m_AStarPath.Count - 1].x;
		stPathNode.y = m_AStarPath[m_AStarPath.Count - 1].z;
		stPathNode.dir = eDirection.INVALID_DIR;
		
		m_PathNodes.Add(stPathNode);
	}
	
	/// <summary>
	/// The x delta is checked before the y delta, so a diagonal step such as (1,1) maps to DIR_SW,
	/// and a zero delta gives INVALID_DIR.
	/// </summary>
	public eDirection Vector2toDirection(Vector2 v2Value)
	{
		if (v2Value.x == -1)
		{
			return eDirection.DIR_NE;
		}
		
		if (v2Value.x == 1)
		{
			return eDirection.DIR_SW;
		}
		
		if (v2Value.y == -1)
		{
			return eDirection.DIR_NW;
		}
		
		if (v2Value.y == 1)
		{
			return eDirection.DIR_SE;
		}
		
		return eDirection.INVALID_DIR;
	}
	
	/// <summary>
	/// Returns the GUID of the defender building with the shortest path from (posX,posY), or -1 if
	/// none is reachable. Each building's footprint is opened, every footprint cell is tried as a
	/// target, and the footprint is blocked again. Ties keep the first building found. A missing
	/// template returns -1 at once, after the buildings before it have already been restored.
	/// Afterwards m_AStarPath holds the last successful search, not necessarily the shortest one.
	/// </summary>
	public int FindShortestBuilding(int posX, int posY)
	{
		Dictionary<int, S_BuildingData> buildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData;
		
		int min_value = 99999;
		int min_guid = -1;
		
		foreach (KeyValuePair<int, S_BuildingData> pair in buildingData)
		{
			S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);
			if (unitTmp == null)
			{
				Debug.Log("unitTmp == null!!");
				return -1;
			}
			
			UpdateAStarMapData(pair.Value.tmpID, pair.Value.x, pair.Value.y, 0);
			
			int StartX = pair.Value.x - (unitTmp.SpaceX - 1);
			int StartY = pair.Value.y - (unitTmp.SpaceY - 1);
			int EndX = pair.Value.x;
			int EndY = pair.Value.y;
			
			for (int nX = StartX; nX <= EndX; nX++)
			{
				for (int nZ = StartY; nZ <= EndY; nZ++)
				{
					// A failed search leaves an old path in m_AStarPath, so it is skipped rather
					// than measured.
					if (AStarFindPath(posX, posY, nX, nZ, true) == false)
					{
						continue;
					}
					
					int shortestPath = m_AStarPath.Count - 1;
					if (shortestPath < min_value)
					{
						min_value = shortestPath;
						min_guid = pair.Value.guid;
					}
				}
			}
			
			
			UpdateAStarMapData(pair.Value.tmpID, pair.Value.x, pair.Value.y, 1);
		}
		
		return min_guid;
	}
	
	public void SetAStarInputState(int State)
	{
		m_iAStarInputState = State;
	}
	
	public int GetAStarInputState()
	{
		return m_iAStarInputState;
	}
	
	/// <summary>
	/// Clears debug markers by kind: 0 clears all, 1 clears the start point, 2 the end point and 3
	/// the green path marks, matched by the layer-9 object's name.
	/// </summary>
	public void ClearDebugMarker(int Type)
	{
		for (uint nX = 0; nX < MapSizeX(); nX++)
		{
			for (uint nZ = 0; nZ < MapSizeY(); nZ++)
			{
				Tile pTile = GetTile(nX, nZ);
				if (pTile == null)
				{
					continue;
				}

				GameObject objLayer9 = pTile.GetLayer9();
				if (objLayer9 == null)
				{
					continue;
				}

				if (Type == 0 || (		(Type == 1 && objLayer9.name == "DebugMarker_StartPoint")
				                      	|| (Type == 2 && objLayer9.name == "DebugMarker_EndPoint")
				                      	|| (Type == 3 && objLayer9.name == "DebugMarkGreen")))
				{
					ClearDebugMarker(nX, nZ);
				}
			}
		}
	}
	#endregion AStar Helper

	/// <summary>
	/// Schedules CameraFadeIn one second later. In a combat scene it also covers the view with an
	/// opaque white overlay and schedules BackgroundFadeIn. Invoke finds these methods by name, so
	/// renaming them stops the fades without a compile error.
	/// </summary>
	public void SceneFadeIn()
	{
		if (Project2App.instance.EnteredCombatScene)
		{
			m_SceneFade.gameObject.SetActive(true);
			m_SceneFade.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			Invoke("BackgroundFadeIn", 1.0f);
		}
		
		Invoke("CameraFadeIn", 1.0f);
	}
}
