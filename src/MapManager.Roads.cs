/*
 * Manages the road-edit session of the map and places bunker guards. EnterRoadEditMode snapshots
 * every road, trap and building into the copy dictionaries. RoadEditCancel rebuilds the map from
 * those snapshots. RoadEditConfirm compares live data against them, compacts new road guids and
 * sends the differences to the server. Both then call ExitRoadEditMode, which respawns agents,
 * restores the HUD and clears the snapshots so the next session can fill them again. Build and
 * clear sub-modes share m_TempRoads, m_NewRoads and m_RoadLocatingMarkerIndices, and
 * UpdateRoadInfo reads these to show the running road count.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MsgPack.Serialization;
using Robot;

public partial class MapManager : MonoBehaviour {

	/// <summary>
	/// Spawns the citizen stationed in bunker slot index as a visible guard under the tile's deploy
	/// marker and records it in deployCitizens; if the prefab lookup yields null it logs and spawns
	/// nothing.
	/// </summary>
	private void CreateGuard(S_BuildingData buildingData, int index, Tile deployTile)
	{
        // 檢查角色資料
        S_CitizenData citizenData = null;
        // In normal mode the citizen comes from the player's own role data; in any other mode it
        // comes from the visited host's data, so guards show on someone else's map too.
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Normal)
        {
            citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[buildingData.bunker.citizenGUID[index]];
        }
        else
        {
            citizenData = Project2App.instance.m_VisitSystem.HostRoleData.citizenData[buildingData.bunker.citizenGUID[index]];
        }
		S_Citizen_Tmp citizen_tmp_data = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

		// 載入角色資源, 角色擴充時, 就不需要再重新產生角色
		string resID = "B_"+citizen_tmp_data.ResID;
		// Bunker guard prefabs are looked up under the resource id prefixed with "B_", from the
		// agent manager's preloaded set.
		GameObject prefabObject = m_AgentManager.PreLoadedAgentPrefab[resID];
		if( prefabObject == null )
		{
			Debug.LogError("找不到角色資源: "+resID);
			return;
		}
		// 生成角色
		GameObject createObject = UnityEngine.Object.Instantiate<GameObject>(prefabObject);
		Citizen citizen = createObject.GetComponent<Citizen>();
        citizen.Init(citizenData.guid);
        citizen.Show();

		createObject.name = "Guard"+buildingData.bunker.citizenGUID[index];

        // 設定守衛定位點(DeployMarker)
        createObject.transform.parent = deployTile.GetDeployMarker().transform;

		// Offset is local to the deploy marker; the small negative z keeps the guard just in front
		// of the marker.
		createObject.transform.localPosition = new Vector3(0, - 54, -0.001f);

		createObject.transform.localScale = new Vector3(1, 1, 1);
		// World z is recomputed from the final world y through GetBuildingZ, so guards depth-sort
		// with buildings at the same height.
		createObject.transform.position = new Vector3(createObject.transform.position.x, createObject.transform.position.y, GetBuildingZ(createObject.transform.position.y, 1));

        createObject.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");
        // The attack range indicator is switched on and tinted opaque red so the guard's coverage
        // is visible.
        citizen.attackRangeCollider.SetActive(true);
        citizen.attackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255,0,0,255);
        deployCitizens.Add(createObject);
	}
	
	#region RoadEdit Functions

	/// <summary>
	/// The early return matters: the road and building snapshots are filled with Dictionary.Add and
	/// only emptied by ExitRoadEditMode, so a second entry without exiting would hit duplicate
	/// keys.
	/// </summary>
	public void EnterRoadEditMode()
	{
		if( m_RoadEditMode == true )
			return;

		m_RoadEditMode = true;

		// Tourists, ronin and the player's tourists are destroyed and citizens and workers
		// stopped, because roads are about to change under them; ExitRoadEditMode recreates them.
		m_AgentManager.DestroyAllTourist();
		m_AgentManager.DestroyAllPlayerTourist();
		m_AgentManager.DestroyRonin();
		m_AgentManager.StopAllCitizens();
        m_AgentManager.StopAllWorkers();

		GUIHUD.instance.CloseBuildingMenu();
		GUIHUD.instance.ToogleManageMenu( false );
		GUIHUD.instance.RefreshCombatProtectVisible();
		GUIHUD.instance.m_BuildButton.enabled = false;

		// Any selected unit is deselected so its editor UI doesn't stay attached while roads are
		// edited.
		Unit selectUnit = GetOnSelectUnit();
		if( selectUnit != null )
			selectUnit.LocatedTile.DeSelect();

		GUIHUD.instance.m_RoadConstructionBottomPanel.SetActive(true);
		GUIHUD.instance.m_RoadConstructionLeftPanel.SetActive(true);
		GUIHUD.instance.m_RoadConstructionRightPanel.SetActive(true);
		
		GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);
		GUIHUD.instance.m_RCMessage.text = "";
		
		GUIHUD.instance.m_RCCancelButton.gameObject.SetActive(true);
		GUIHUD.instance.m_RCRoadCountText.transform.parent.gameObject.SetActive(true);
		GUIHUD.instance.m_RoadConstructionCaption.gameObject.SetActive(true);
		
		Singleton<GUIBuildingStorage>.instance.OpenEX();

		// 儲存道路及陷阱擺放狀態
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			S_RoadData roadData = new S_RoadData();
			roadData.guid = pair.Value.guid;
			roadData.tmpID = pair.Value.tmpID;
			roadData.x = pair.Value.x;
			roadData.y = pair.Value.y;
			m_RoadDataCopy.Add(roadData.guid, roadData);
		}
		// The trap snapshot gets a fresh dictionary, while the road and building snapshots rely on
		// having been cleared by the previous ExitRoadEditMode.
		m_TrapDataCopy = new Dictionary<int, S_TrapData>();
		foreach (KeyValuePair<int, S_TrapData> pair in m_TrapData)
		{
			S_TrapData trapData = new S_TrapData();
			trapData.guid = pair.Value.guid;
			trapData.tmpID = pair.Value.tmpID;
			trapData.roadGUID = pair.Value.roadGUID;
			m_TrapDataCopy.Add(trapData.guid, trapData);
		}
		m_NoneDecoCountBefore = 0;
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
		{
			S_BuildingData buildingData = new S_BuildingData();
			buildingData.guid = pair.Value.guid;
			buildingData.tmpID = pair.Value.tmpID;
			buildingData.x = pair.Value.x;
			buildingData.y = pair.Value.y;
			buildingData.hp = pair.Value.hp;
			buildingData.createTime = pair.Value.createTime;
			buildingData.roadConnect = pair.Value.roadConnect;
			buildingData.state = pair.Value.state;
			buildingData.buffEndTime = pair.Value.buffEndTime;
			buildingData.castle.spaceExpand_Worker = pair.Value.castle.spaceExpand_Worker;
			buildingData.castle.spaceExpand_Citizen = pair.Value.castle.spaceExpand_Citizen;
			buildingData.castle.spaceExpand_Road = pair.Value.castle.spaceExpand_Road;
			buildingData.castle.spaceExpand_BarrackStarLv = pair.Value.castle.spaceExpand_BarrackStarLv;
			
			// Business and bunker slots are copied one element at a time into the snapshot's own
			// slots rather than assigning the arrays, for the three slots each building holds.
			for (int i = 0; i < 3; i++)
			{
				buildingData.business.citizenGUID[i] = pair.Value.business.citizenGUID[i];
			}
			buildingData.business.startTime = pair.Value.business.startTime;
			for (int i = 0; i < 3; i++)
			{
				buildingData.bunker.citizenGUID[i] = pair.Value.bunker.citizenGUID[i];
				buildingData.bunker.defPosIndex[i] = pair.Value.bunker.defPosIndex[i];
			}

			m_BuildingDataCopy.Add(buildingData.guid, buildingData);

			// Decorations are excluded from this count; for example two houses and one decoration
			// give a count of two.
			S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);
			if( unitTmp.Type != ENUM_UnitType.ENUM_UnitType_Deco )
				m_NoneDecoCountBefore++;		// 計算改造前非裝飾建築物個數
		}

		// Traps are put on show only for the session; ExitRoadEditMode calls ClearAllTrap.
		PlaceAllTrap();

		UpdateRoadInfo();

		// While user guide step 3 has not been played, the main camera is locked during editing.
		if( !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3) )
			Project2App.instance.mit2DSystem.LockMainCamera();
	}

	/// <summary>
	/// Shared ending of both cancel and confirm: resets every edit flag, recomputes connectivity,
	/// restores agents and HUD, and drops the snapshots.
	/// </summary>
	public void ExitRoadEditMode()
	{
		m_RoadEditMode = false;
		m_ClearRoadMode = false;
		m_BuildRoadMode = false;
		m_IsRoadEditModeDetermine = false;

        // Connectivity is recomputed before agents are recreated, so tourists and workers spawn
        // against the final road layout.
        CheckBuildingRoadConnect();
        CheckRoadTeleportConnect();
		GetCastleDoorAndEntry();

		m_AgentManager.InitAllTourists();			// 讓觀光客立刻出現,因為Road Edit時，會先把觀光客全滅
		m_AgentManager.InitAllPlayerTourist();
		m_AgentManager.InitRonin();
		m_AgentManager.UpdateAllWorkers();

		ClearAllTrap();
		
		GUIHUD.instance.m_BuildButton.enabled = true;
		
		GUIHUD.instance.m_RoadConstructionBottomPanel.SetActive(false);
		GUIHUD.instance.m_RoadConstructionLeftPanel.SetActive(false);
		GUIHUD.instance.m_RoadConstructionRightPanel.SetActive(false);
		
		GUIHUD.instance.m_RCCancelButton.gameObject.SetActive(false);
		GUIHUD.instance.m_RCRoadCountText.transform.parent.gameObject.SetActive(false);
		GUIHUD.instance.m_RoadConstructionCaption.gameObject.SetActive(false);
		
		GUIHUD.instance.OnPlayerDataPanelFadeOutComplete();
		
		Singleton<GUIBuildingStorage>.instance.CloseEX();
		Singleton<GUIBuildingStorage>.instance.ClearBuildingData();		

		GUIHUD.instance.ToogleManageMenu( true );
		GUIHUD.instance.RefreshCombatProtectVisible();
		
		// Clearing the snapshots here is what lets the next EnterRoadEditMode fill them again with
		// Add.
		m_RoadDataCopy.Clear();
		m_TrapDataCopy.Clear();
		m_BuildingDataCopy.Clear();
		
		GUIHUD.instance.m_RCBuildRoadButtonMask.gameObject.SetActive(false);
		GUIHUD.instance.m_RCClearRoadButtonMask.gameObject.SetActive(false);
		
		// 清除道路編修過程中施工完成的建築物
		for( int i=0; i<Project2App.instance.BuildingCompleteDuringCombat.Count; i++ )
		{
			Building building = Project2App.instance.mapManager.FindBuilding(Project2App.instance.BuildingCompleteDuringCombat[i]);
			if( building != null )
				building.StorageBuildingComplete();
		}
		Project2App.instance.BuildingCompleteDuringCombat.Clear();
	}

	/// <summary>
	/// Discards every change made in the session by wiping roads, traps and buildings from tiles
	/// and dictionaries and then rebuilding them from the snapshots taken on entry.
	/// </summary>
	public void RoadEditCancel()
	{
		// 取消編輯時，若有正在移動的建築物，則取消移動
		if( m_MovingBuilding != null )
		{
			// A building being dragged is put back first, so its tiles are settled before the map
			// is wiped.
			UnitEditorCancelButtonPressed(null);
		}
		
		// 清除陷阱
		foreach (KeyValuePair<int, S_TrapData> pair in m_TrapData)
		{
			// A roadGUID of -1 means the trap sits on no road; the others are cleared through
			// their road's tile, which is why traps must be cleared while m_RoadData still holds
			// the roads.
			if( pair.Value.roadGUID != -1 )
				GetTile(TileIndex((uint)m_RoadData[ pair.Value.roadGUID ].x, (uint)m_RoadData[ pair.Value.roadGUID ].y)).ClearTrap(true);
		}
		m_TrapData.Clear();
		
		// 清除道路
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			GetTile((uint)pair.Value.x, (uint)pair.Value.y).Clear(true);
		}
		m_RoadData.Clear();

		// 清除建築物
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
		{
			// Buildings with -1 coordinates occupy no tile and are skipped here and when
			// restoring.
			if( pair.Value.x != -1 && pair.Value.y != -1 )
				GetTile((uint)pair.Value.x, (uint)pair.Value.y).Clear(true);
		}
		m_BuildingData.Clear();

		// The path map is reset so that only the restored roads below become walkable.
		m_pAStar.ResetPathMap();

		// 還原道路資料
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadDataCopy)
		{
			// The snapshot objects themselves become the live entries; ExitRoadEditMode later
			// clears only the copy dictionaries, not the objects.
			m_RoadData.Add(pair.Value.guid, pair.Value);
		}
		
		// 還原陷阱資料
		foreach (KeyValuePair<int, S_TrapData> pair in m_TrapDataCopy)
		{
			m_TrapData.Add(pair.Value.guid, pair.Value);
		}

		// 還原建物資料
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingDataCopy)
		{
			m_BuildingData.Add(pair.Value.guid, pair.Value);
		}

		// 還原道路
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
            // Roads are placed before buildings. Each road opens a 2x2 block of path cells ending
            // at its own coordinate; a road at (10,6) opens (10,6), (9,6), (10,5) and (9,5).
            if (IsClear(pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y))
            {
				PlaceUnit(pair.Value.guid, pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y);
				m_pAStar.SetPathMap(pair.Value.x, pair.Value.y, 0);
				m_pAStar.SetPathMap(pair.Value.x - 1, pair.Value.y, 0);
				m_pAStar.SetPathMap(pair.Value.x, pair.Value.y - 1, 0);
				m_pAStar.SetPathMap(pair.Value.x - 1, pair.Value.y - 1, 0);
            }
            else
			{
				Debug.LogError("道路編號: " + pair.Value.guid.ToString() + "在座標(" + pair.Value.x.ToString() + ", " + pair.Value.y.ToString() + ")放置失敗, 可能指定位置已有建物或超出範圍!");
			}
		}

		// 還原建物
		foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
		{
			if( pair.Value.x != -1 && pair.Value.y != -1 )
			{
				S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData( pair.Value.tmpID );
				// Only building or decoration units are put back; anything else, or a blocked
				// spot, is logged and left off the map.
				if (IsClear(pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y)
					&& ( C_RoleDataEx.IsBuildingUnit( unitTmp.Type ) || unitTmp.Type == ENUM_UnitType.ENUM_UnitType_Deco ))
				{
					PlaceUnit(pair.Value.guid, pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y);
				}
				else
				{
					Debug.LogError("建築物編號: " + pair.Value.guid.ToString() + "在座標(" + pair.Value.x.ToString() + ", " + pair.Value.y.ToString() + ")放置失敗, 可能指定位置已有建物或超出範圍!");
				}
			}
		}
		
		// Business location levels and road connections are recomputed from the restored layout
		// before the session ends.
		SetupAllBizLocationLv();

		CheckBuildingRoadConnect();

		ExitRoadEditMode();
	}

	/// <summary>
	/// With query true it only reports whether any road, building or decoration position changed,
	/// sending nothing and renaming no guids; trap and open/closed state changes do not count. With
	/// query false it commits everything and always returns false.
	/// </summary>
	public bool RoadEditConfirm(bool query)
	{
		// query為true時,回傳值代表有變動,反之則否,不用實際送伺服器
		// query為false時,回傳值無任何意義
		List<S_RoadData> changeData = new List<S_RoadData>();
		List<int> addGUIDs = new List<int>();
		List<int> delCoordinateXs = new List<int>();
		List<int> delCoordinateYs = new List<int>();
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			ZalleNo.Log(MsgLv.ENUM_MainScene, "BeforeRoadGUID: " + pair.Value.guid + " x: " + pair.Value.x + " y: " + pair.Value.y);
		}
		// Roads are classified against the snapshot: same guid at new coordinates is a modify, a
		// guid absent from the snapshot is an add, and the loop below finds deletes. Modified and
		// deleted roads record their old coordinates for the bunker update after sending.
		foreach (KeyValuePair<int, S_RoadData> newPair in m_RoadData)
		{
			if( m_RoadDataCopy.ContainsKey(newPair.Value.guid) == true )
			{
				if( newPair.Value.x != m_RoadDataCopy[newPair.Value.guid].x || newPair.Value.y != m_RoadDataCopy[newPair.Value.guid].y )
				{
					S_RoadData modifyData = new S_RoadData(); 
					modifyData.guid = newPair.Value.guid;
					modifyData.tmpID = newPair.Value.tmpID;
					modifyData.x = newPair.Value.x;
					modifyData.y = newPair.Value.y;
					changeData.Add(modifyData);
					delCoordinateXs.Add(m_RoadDataCopy[newPair.Value.guid].x);
					delCoordinateYs.Add(m_RoadDataCopy[newPair.Value.guid].y);
					Debug.Log("ModifyRoadGUID: " + newPair.Value.guid + " x: " + newPair.Value.x + " y: " + newPair.Value.y);
				}
			}
			else
			{
				S_RoadData addData = new S_RoadData(); 
				addData.guid = newPair.Value.guid;
				addData.tmpID = newPair.Value.tmpID;
				addData.x = newPair.Value.x;
				addData.y = newPair.Value.y;
				changeData.Add(addData);
				addGUIDs.Add(newPair.Value.guid);
				ZalleNo.Log(MsgLv.ENUM_MainScene, "AddRoadGUID: " + newPair.Value.guid + " x: " + newPair.Value.x + " y: " + newPair.Value.y);
			}
		}
		
		foreach (KeyValuePair<int, S_RoadData> oldPair in m_RoadDataCopy)
		{
			if( m_RoadData.ContainsKey(oldPair.Value.guid) == false )
			{
				S_RoadData deleteData = new S_RoadData(); 
				deleteData.guid = oldPair.Value.guid;
				// A tmpID of -1 marks the record as a deletion for the server.
				deleteData.tmpID = -1;
				deleteData.x = oldPair.Value.x;
				deleteData.y = oldPair.Value.y;
				changeData.Add(deleteData);
				delCoordinateXs.Add(oldPair.Value.x);
				delCoordinateYs.Add(oldPair.Value.y);
				Debug.Log("DeleteRoadGUID: " + oldPair.Value.guid + " x: " + oldPair.Value.x + " y: " + oldPair.Value.y);
			}
		}
		
		if( changeData.Count > 0 )
		{
			// New guids are handled largest first and each is moved down to the lowest free guid.
			// The scan stops at the first gap in the sorted existing guids: for {0,2,3,4} it gives
			// j = 1, so road 4 becomes road 1.
			addGUIDs.Sort();
			for( int i=addGUIDs.Count-1; i>=0; i-- )
			{
				List<int> existGUIDs = new List<int>();
				foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
				{
					existGUIDs.Add(pair.Value.guid);
				}
				existGUIDs.Sort();
				
				int j = 0;
				for( int k=0; k<existGUIDs.Count; k++ )
				{
					if( j < existGUIDs[k] )
						break;
					j++;
				}
				// Renaming stops as soon as the free guid is not below the add being handled; in
				// query mode the loop always stops at once.
				if( !query && j < addGUIDs[i] )
				{
					// After the rename, the delete record for the reused guid is dropped and the
					// add record takes that guid, so the server sees guid j overwritten with the
					// new road.
					SetRoadGUID(addGUIDs[i], j);
					for( int k=0; k<changeData.Count; k++ )
					{
						if( changeData[k].guid == j )
						{
							changeData.Remove(changeData[k]);
						}
					}
					for( int k=0; k<changeData.Count; k++ )
					{
						if( changeData[k].guid == addGUIDs[i] )
						{
							changeData[k].guid = j;
							break;
						}
					}
					addGUIDs[i] = j;
				}
				else
				{
					break;
				}
			}
			
			// Records are ordered with S_RoadData's default comparison before being packed into
			// the parallel arrays sent to the server.
			changeData.Sort();
		}

		int[] guid = new int[changeData.Count];
		int[] tmpid = new int[changeData.Count];
		int[] x = new int[changeData.Count];
		int[] y = new int[changeData.Count];
		for( int i=0; i<changeData.Count; i++ )
		{
			guid[i] = changeData[i].guid;
			tmpid[i] = changeData[i].tmpID;
			x[i] = changeData[i].x;
			y[i] = changeData[i].y;
			ZalleNo.Log(MsgLv.ENUM_MainScene, "SendToSever RoadGUID: " + guid[i] + " TmpID: " + tmpid[i] + " x: " + x[i] + " y: " + y[i] );
		}

		List<int> changeBuildingGUIDs = new List<int>();
		List<int> changeBuildingX = new List<int>();
		List<int> changeBuildingY = new List<int>();
		List<int> changeDecoGUIDs = new List<int>();
		List<int> changeDecoX = new List<int>();
		List<int> changeDecoY = new List<int>();
		List<int> changeBunkerGUIDs = new List<int>();
        List<int> changeBunkerToNormalGuids = new List<int>();
		foreach (KeyValuePair<int, S_BuildingData> buildingPair in m_BuildingData)
		{
			S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(buildingPair.Value.tmpID);
			// Only buildings whose coordinates differ from the snapshot are sent; each is looked
			// up in the snapshot by guid.
			if( buildingPair.Value.x != m_BuildingDataCopy[buildingPair.Value.guid].x || buildingPair.Value.y != m_BuildingDataCopy[buildingPair.Value.guid].y )
			{
				if( unitTmp.Type == ENUM_UnitType.ENUM_UnitType_Deco )
				{
					// Decorations go in their own list with 1000 subtracted from the guid.
					changeDecoGUIDs.Add(buildingPair.Value.guid - 1000);
					changeDecoX.Add(buildingPair.Value.x);
					changeDecoY.Add(buildingPair.Value.y);
				}
				else
				{
					changeBuildingGUIDs.Add(buildingPair.Value.guid);
					changeBuildingX.Add(buildingPair.Value.x);
					changeBuildingY.Add(buildingPair.Value.y);
				}
				// Bunkers that moved are also noted so OnBunkerMove can run with their old tile
				// after sending.
				if( unitTmp.Type == ENUM_UnitType.ENUM_UnitType_Bunker )
				{
					changeBunkerGUIDs.Add(buildingPair.Value.guid);
				}
			}
			// Open/closed state changes are applied only on commit: a business building that
			// closed is harvested, one that reopened has its business data reset, and a bunker set
			// to normal is queued to pick new defense positions.
			if( !query )
			{
				// 是否狀態改變
				if( buildingPair.Value.state != m_BuildingDataCopy[buildingPair.Value.guid].state )
				{
					// 商業型建築
					if( C_RoleDataEx.IsBizBuildingUnit(unitTmp.Type) )
					{
						// 關門, 要領取物品 CONSUMABLE_OUTPUT 
						if( buildingPair.Value.state == ENUM_BuildingState.ENUM_BuildingState_Disable )
						{
							FindBuilding(buildingPair.Value.guid).BusinessHarvest();
						}
						//開門, 要清經營時間
						else if( buildingPair.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal )
						{
							Project2App.instance.roleSystem.GetRoleData().ResetBizData(buildingPair.Value.guid);
						}
					}
					else if( unitTmp.Type == ENUM_UnitType.ENUM_UnitType_Bunker && buildingPair.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal )
					{
						changeBunkerToNormalGuids.Add(buildingPair.Value.guid);
					}
				}
			}
		}
		
		int[] building_guid = new int[changeBuildingGUIDs.Count];
		int[] building_x = new int[changeBuildingX.Count];
		int[] building_y = new int[changeBuildingY.Count];
		for( int i=0; i<changeBuildingGUIDs.Count; i++ )
		{
			building_guid[i] = changeBuildingGUIDs[i];
			building_x[i] = changeBuildingX[i];
			building_y[i] = changeBuildingY[i];
		}

		int[] deco_guid = new int[changeDecoGUIDs.Count];
		int[] deco_x = new int[changeDecoX.Count];
		int[] deco_y = new int[changeDecoY.Count];
		for( int i=0; i<changeDecoGUIDs.Count; i++ )
		{
			deco_guid[i] = changeDecoGUIDs[i];
			deco_x[i] = changeDecoX[i];
			deco_y[i] = changeDecoY[i];
		}
		
		if( query )
		{
			if(changeData.Count > 0 || changeBuildingGUIDs.Count > 0 || changeDecoGUIDs.Count > 0)
			{
				return true;
			}
			return false;
		}
		
		// Roads, buildings and decorations go in one MultiEdit call, and that call is skipped when
		// none of the three changed.
		if( changeData.Count > 0 || changeBuildingGUIDs.Count > 0 || changeDecoGUIDs.Count > 0 )
		{
			// 送server
			JsonSlot_Farm.MultiEdit( guid, tmpid, x, y, building_guid, building_x, building_y, deco_guid, deco_x, deco_y );

			// Each tile a road left is reported to BunkerOnRoadDelete by tile index.
			for( int i=0; i<delCoordinateXs.Count; i++ )
			{
				BunkerOnRoadDelete( (int)TileIndex( (uint)delCoordinateXs[i], (uint)delCoordinateYs[i] ) );
			}
			
			for( int i=0; i<changeBunkerGUIDs.Count; i++ )
			{
				// The tile index comes from the snapshot, so OnBunkerMove receives the bunker's
				// position before the move.
				int tileindex = (int)TileIndex((uint)m_BuildingDataCopy[changeBunkerGUIDs[i]].x, (uint)m_BuildingDataCopy[changeBunkerGUIDs[i]].y);
				OnBunkerMove(changeBunkerGUIDs[i], tileindex);
			}
            
            // 碉堡設為營業狀態時, 要重設防守位置set defence pos
            for (int i = 0; i < changeBunkerToNormalGuids.Count; i++)
            {
                // For each occupied guard slot (citizen guid not -1) a free deploy point is
                // picked; it is written into the building data before the next slot searches, then
                // sent to the server.
                for (int index = 0; index < 3; index++)
                {
                    if (m_BuildingData[changeBunkerToNormalGuids[i]].bunker.citizenGUID[index] != -1)
                    {
                        int emptyDefensePoint = FindEmptyDeployPoint(changeBunkerToNormalGuids[i]);
                        m_BuildingData[changeBunkerToNormalGuids[i]].bunker.defPosIndex[index] = emptyDefensePoint;
                        JsonSlot_Farm.SetBunkerDefPos(changeBunkerToNormalGuids[i], index, emptyDefensePoint);
                    }
                }
            }
			foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
			{
				ZalleNo.Log(MsgLv.ENUM_MainScene, "AfterRoadGUID: " + pair.Value.guid + " x: " + pair.Value.x + " y: " + pair.Value.y);
			}
		} 
		
		// 偵查是否有陷阱疊加或解除行為
		List<int> changeTrap_guid = new List<int>();
		List<int> changeTrap_roadguid = new List<int>();
		foreach (KeyValuePair<int, S_TrapData> trap in m_TrapData)
		{
			// A trap changed if its road guid differs from the snapshot; SetRoadGUID has already
			// moved trap references to any renamed road, so the renamed guid is the one sent.
			if( trap.Value.roadGUID != m_TrapDataCopy[trap.Value.guid].roadGUID )
			{
				changeTrap_guid.Add(trap.Value.guid);
				changeTrap_roadguid.Add(trap.Value.roadGUID);
			}
		}

		int[] trap_guid = new int[changeTrap_guid.Count];
		int[] trap_roadguid = new int[changeTrap_roadguid.Count];
		for( int i=0; i<changeTrap_guid.Count; i++ )
		{
			trap_guid[i] = changeTrap_guid[i];
			trap_roadguid[i] = changeTrap_roadguid[i];
		}

		// Trap changes are sent on their own, whether or not any road changed.
		if(changeTrap_guid.Count>0)
		{
			// 送server
			JsonSlot_Farm.TrapSetup( trap_guid, trap_roadguid );
		}

		// 將被操控的物件歸回原位
		Unit onSelectUnit = GetOnSelectUnit();
		if( onSelectUnit != null )
			onSelectUnit.LocatedTile.DeSelect();
		
		ExitRoadEditMode(); 

		return false;
	}

	#endregion

    /// <summary>
    /// Reports whether an A* path links the teleport to the castle. It fails at once if the tile
    /// two rows below the teleport is not a road. x and y replace the castle's stored position only
    /// when both are given.
    /// </summary>
    public bool CheckCastleTeleportConnect(bool isRoadEdit, int x = -1, int y = -1)
    {
        if (GetTile(m_Teleport.LocatedTile.GetX(), m_Teleport.LocatedTile.GetY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
        {
            return false;
        }
        // During road editing the path map is rebuilt from m_TempRoads, which hold roads not yet
        // confirmed, with the same 2x2 block per road used elsewhere.
        if (isRoadEdit)
        {
			m_pAStar.ResetPathMap();
            for (int i = 0; i < m_TempRoads.Count; i++)
            {
                m_pAStar.SetPathMap(m_TempRoads[i].x, m_TempRoads[i].y, 0);
                m_pAStar.SetPathMap(m_TempRoads[i].x - 1, m_TempRoads[i].y, 0);
                m_pAStar.SetPathMap(m_TempRoads[i].x, m_TempRoads[i].y - 1, 0);
                m_pAStar.SetPathMap(m_TempRoads[i].x - 1, m_TempRoads[i].y - 1, 0);
            }
        }
        else
        {
            UpdateAStarPathMap();
        }

        S_BuildingData tempCastleData = null;
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Normal)
        {
            tempCastleData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
        }
        else
        {
            tempCastleData = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Castle();
        }

        int tempCastleX = 0;
        int tempCastleY = 0;
        if (x != -1 && y != -1)
        {
            tempCastleX = x;
            tempCastleY = y;
        }
        else
        {
            tempCastleX = tempCastleData.x;
            tempCastleY = tempCastleData.y;
        }

        // Castle and teleport footprints are marked walkable (0) just for the search, so the path
        // can start and end inside them, and are then set back to blocked (1).
        UpdateAStarMapData(tempCastleData.tmpID, tempCastleX, tempCastleY, 0);
        UpdateAStarMapData(m_Teleport.m_BuildingTemplete.GUID, (int)m_Teleport.LocatedTile.GetX(), (int)m_Teleport.LocatedTile.GetY(), 0);

        bool isConnect = AStarFindPath((int)m_Teleport.LocatedTile.GetX(), (int)m_Teleport.LocatedTile.GetY(), tempCastleX, tempCastleY, false);

        UpdateAStarMapData(tempCastleData.tmpID, tempCastleX, tempCastleY, 1);
        UpdateAStarMapData(m_Teleport.m_BuildingTemplete.GUID, (int)m_Teleport.LocatedTile.GetX(), (int)m_Teleport.LocatedTile.GetY(), 1);

        return isConnect;
    }

	#region 建物資訊表關於道路、道路圖片部份

	/// <summary>
	/// While a build or clear action is pending, the count shows the result before it is confirmed:
	/// with 20 roads, 3 marked for removal and a maximum of 30, clear mode shows "17 / 30".
	/// </summary>
	public void UpdateRoadInfo()
	{
		int maxRoad = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
		int currentRoad = 0;
		
		if( m_IsRoadEditModeDetermine == true )
		{
			if( m_ClearRoadMode == true )
				currentRoad = m_RoadData.Count - m_RoadLocatingMarkerIndices.Count;
			else
				currentRoad = m_TempRoads.Count;
		}
		else
		{
			currentRoad = m_RoadData.Count;
		}
		
		GUIHUD.instance.m_RCRoadCountText.text = currentRoad.ToString() + " / " + maxRoad.ToString();
	}
	
	/// <summary>
	/// Moves a road to a new guid on all four tiles of its 2x2 footprint and on every trap pointing
	/// to it. It does nothing if oldGuid is absent, and newGuid must not already be a key because
	/// Dictionary.Add throws on duplicates.
	/// </summary>
	public void SetRoadGUID(int oldGuid, int newGuid)
	{
		if( m_RoadData.ContainsKey(oldGuid) == true )
		{
			// A new object is created rather than changing the existing record's guid, so the
			// dictionary key and the record's guid field stay equal.
			S_RoadData copyInfo = new S_RoadData();
			copyInfo.guid = newGuid;
			copyInfo.tmpID = m_RoadData[oldGuid].tmpID;
			copyInfo.x = m_RoadData[oldGuid].x;
			copyInfo.y = m_RoadData[oldGuid].y;
			
			m_RoadData.Remove(oldGuid);
			m_RoadData.Add(newGuid, copyInfo);
			GetTile((uint)copyInfo.x, (uint)copyInfo.y).SetUnitGUID(newGuid);
			GetTile((uint)(copyInfo.x - 1), (uint)copyInfo.y).SetUnitGUID(newGuid);
			GetTile((uint)copyInfo.x, (uint)(copyInfo.y - 1)).SetUnitGUID(newGuid);
			GetTile((uint)(copyInfo.x - 1), (uint)(copyInfo.y - 1)).SetUnitGUID(newGuid);
			foreach (KeyValuePair<int, S_TrapData> trap in m_TrapData)
			{
				if( trap.Value.roadGUID == oldGuid )
					trap.Value.roadGUID = newGuid;
			}
		}
	}

	#endregion

	#region 道路建造或拆除

	/// <summary>
	/// Seeds m_TempRoads with the committed roads, so the temporary count starts at the current
	/// road count and IsTempRoadExist sees existing roads too.
	/// </summary>
	public void BeginBuildRoad()
	{
		m_BuildRoadMode = true;
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			m_TempRoads.Add(pair.Value);
		}

		m_MapGrid.SetActive(true);
	}
	
	/// <summary>
	/// Discards the pending fake roads from both lists and hides the grid; committed roads are not
	/// touched.
	/// </summary>
	public void EndBuildRoad()
	{
		m_BuildRoadMode = false;
		m_IsRoadEditModeDetermine = false;
		
		m_TempRoads.Clear();
		m_NewRoads.Clear();

		m_MapGrid.SetActive(false);
	}
	
	/// <summary>
	/// Attaches the OK/Cancel editor panel to the tile, placed above it by the collider height plus
	/// 20 and slightly in front in z.
	/// </summary>
	public void ConfirmBuildRoad(uint index)
	{
		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = GetTile(index).transform;
		m_UnitEditorPanel.transform.localPosition = new Vector3( 0.0f, m_UnitEditorPanel.GetComponent<BoxCollider>().size.y + 20.0f, -0.1f );
		
		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;
		
		GUIHUD.instance.m_BuildButton.enabled = false;
	}

	public bool IsBuildRoadMode()
	{
		return m_BuildRoadMode;
	}
	
	public int GetTempRoadCount()
	{
		return m_TempRoads.Count;
	}

	/// <summary>
	/// Linear scan by coordinates over committed and pending roads alike.
	/// </summary>
	public bool IsTempRoadExist(uint x, uint y)
	{
		bool isExist = false;
		for (int i = 0; i < m_TempRoads.Count; i++)
		{
			if (m_TempRoads[i].x == (int)x && m_TempRoads[i].y == (int)y)
			{
				isExist = true;
				break;
			}
		}
		
		return isExist;
	}

	/// <summary>
	/// Adds an unconfirmed road at (x, y) to both pending lists and shows it on the tile, whose
	/// return value replaces the record's tmpID. It returns true when this road reaches the
	/// player's road limit, in which case the build is confirmed automatically.
	/// </summary>
	public bool PlaceFakeRoad(uint x, uint y, bool ignoreToturial)
	{
		bool isRoadReachMax = false;
		
		uint tileIndex = TileIndex( x, y );

		// 建立一個假資料
		S_RoadData roadData = new S_RoadData();
		roadData.guid = GenerateRoadGUID();
		roadData.tmpID = 2001010;
		roadData.x = (int)x;
		roadData.y = (int)y;
		
		// 記錄此筆假資料
		m_TempRoads.Add(roadData);
		m_NewRoads.Add(roadData);

		// 為了讓玩家看到假道路, 要呼叫tile的function
		roadData.tmpID = m_Tiles[tileIndex].PlaceFakeRoad();

		// At the limit, the OK handler commits the pending roads, editing stops, and the
		// mouse-down position is reset to the cursor so the drag that was in progress does not
		// carry on.
		if( GetTempRoadCount() >= GetMaxRoadCount() )
		{
			GUIHUD.instance.m_RCMessage.text = GameDataDB.StrID(1038);
			UnitEditorOKButtonPressed(null);
			m_RoadEditingFlag = false;
			(Project2App.instance.GetGameStateByName("MainState") as MainState).SetMouseDown((int)Input.mousePosition.x, (int)Input.mousePosition.y);
			isRoadReachMax = true;
		}
		
		// 脇下購買及災變按鈕
		if( m_NewRoads.Count == 1 )
		{
			DisableRoadEditButton();
		}

		UpdateRoadInfo();
		
		// While user guide step 3 is unfinished, roads on tutorial tiles are collected; the fourth
		// one ends the road tutorial and empties the list.
		if( !ignoreToturial && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3) )
		{
			if( Tile.IsRoadTutorialTile(tileIndex) == true )
			{
				m_RoadToturialFlag = true;
				GUIHUD.instance.m_TutorialRoads.Add(tileIndex);
				if( GUIHUD.instance.m_TutorialRoads.Count == 4 )
				{
					GUIHUD.instance.EndRoadTutorial();
					GUIHUD.instance.m_TutorialRoads.Clear();
				}
			}
		}

        return isRoadReachMax;
	}

	/// <summary>
	/// Handler for the road-limit message box: commits the pending roads and stops editing, as when
	/// the limit is reached while placing.
	/// </summary>
	private void OnMessageBoxRoadReachMaxOKClick(tk2dUIItem uiItem)
	{
		UnitEditorOKButtonPressed(null);
		m_RoadEditingFlag = false;
	}
	
	/// <summary>
	/// Each tile holds at most one marker; a repeated tile returns before showing or recording it
	/// again.
	/// </summary>
	public void ShowRoadLocatingMarker(uint x, uint y, bool isValid)
	{
		for (int i = 0; i < m_RoadLocatingMarkerIndices.Count; i++)
		{
			if (m_RoadLocatingMarkerIndices[i] == TileIndex(x, y))
			{
				return;
			}
		}
		
		m_Tiles[TileIndex(x, y)].ShowRoadLocatingMarker(isValid);
		m_RoadLocatingMarkerIndices.Add(TileIndex(x, y));

		// 脇下購買及災變按鈕
		if( isValid == false && m_RoadLocatingMarkerIndices.Count == 1 )
		{
			DisableRoadEditButton();
		}
	}
	
	public void ClearRoadLocatingMarker()
	{
		for (int i = 0; i < m_RoadLocatingMarkerIndices.Count; i++)
		{
			m_Tiles[m_RoadLocatingMarkerIndices[i]].ClearRoadLocatingMarker();
		}
		
		m_RoadLocatingMarkerIndices.Clear();
	}
	
	public bool IsRoadLocatingMarkerExist(uint x, uint y)
	{
		for (int i = 0; i < m_RoadLocatingMarkerIndices.Count; i++)
		{
			if (m_RoadLocatingMarkerIndices[i] == TileIndex(x, y))
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the live dictionary itself, so any change a caller makes alters the map's road data
	/// directly.
	/// </summary>
	public Dictionary<int, S_RoadData> GetRoadData()
	{
		return m_RoadData;
	}
	
	public int GetRoadCount()
	{
		return m_RoadData.Count;
	}
	
	public int GetMaxRoadCount()
	{
		return Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
	}

	public void BeginClearRoad()
	{
		m_ClearRoadMode = true;
	}
	
	public void EndClearRoad()
	{
		m_ClearRoadMode = false;
		m_IsRoadEditModeDetermine = false;
	}
	
	public bool IsClearRoadMode()
	{
		return m_ClearRoadMode;
	}
	
	/// <summary>
	/// Matches on coordinates by scanning every road, since the dictionary is keyed by guid.
	/// </summary>
	public bool IsRoadExist(uint x, uint y)
	{
		bool isExist = false;
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			if (pair.Value.x == (int)x && pair.Value.y == (int)y)
			{
				isExist = true;
				break;
			}
		}
		
		return isExist;
	}
	
	/// <summary>
	/// Same panel placement as ConfirmBuildRoad, used for confirming a road removal.
	/// </summary>
	public void ConfirmClearRoad(uint index)
	{
		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = GetTile(index).transform;
		m_UnitEditorPanel.transform.localPosition = new Vector3( 0.0f, m_UnitEditorPanel.GetComponent<BoxCollider>().size.y + 20.0f, -0.1f );
		
		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;
		
		GUIHUD.instance.m_BuildButton.enabled = false;
	}

	#endregion

}
