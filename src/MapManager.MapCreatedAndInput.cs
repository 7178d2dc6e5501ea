/*
 * Finishes map setup once the map exists, then drives per-frame pointer input on the map.
 * OnMapCreated branches on the game mode. It initialises the unit and agent managers or the combat
 * manager, sets the app state, loads the map-expansion graphics, completes buildings whose work
 * ended during combat, and removes login-scene objects before fading in. In manage mode it
 * schedules CheckUIAnchorCreated, which starts a coroutine that opens at most one opening panel in
 * priority order. Update pulses the moving building, drags guard citizens in deploy mode,
 * hit-tests tiles when CheckMode allows it, and commits road edits on release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Robot;

public partial class MapManager : MonoBehaviour 
{
	void OnMapCreated ()
	{	
		// m_MapInitialed is set first because CheckMode requires it before manage-mode tile input
		// is accepted.
		m_MapInitialed = true;
		Project2App.instance.MapExpandTransferFlag = false;

		switch (m_GameMode)
		{
			case ENUM_GameMode.ENUM_GameMode_Manage :
			{
				m_MapGrid.SetActive(false);
				
				// 道路編輯
				m_RoadDataCopy = new Dictionary<int, S_RoadData>();
				m_BuildingDataCopy = new Dictionary<int, S_BuildingData>();
				int mRoadMaxNum = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
				// These capacities come from the role's current road maximum; a List capacity only
				// presizes storage and does not cap how many roads can be added.
				m_TempRoads = new List<S_RoadData>(mRoadMaxNum);
				m_RoadLocatingMarkerIndices = new List<uint>(mRoadMaxNum);
				m_NewRoads = new List<S_RoadData>(mRoadMaxNum);
				
				// 載入Unit & Agent
				m_UnitManager = gameObject.GetComponent<UnitManager>();
				m_UnitManager.Initialize();

				GetCastleDoorAndEntry();

				CheckRoadTeleportConnect();

				m_AgentManager.Initialize();
				m_AgentManager.UpdateAllCitizens();
				m_AgentManager.UpdateAllWorkers();
				m_AgentManager.InitAllTourists();
				m_AgentManager.InitAllPlayerTourist();
				m_AgentManager.InitRonin();
								

				// 設定狀態
				Project2App.instance.ChangeState ("MainState");
				
				// 廣播快訊，延遲一下等UI安裝
				Invoke ("CheckUIAnchorCreated", 0.5f);
				
				// User Guide
				InvokeRepeating ("CheckUserGuide", 0.01f, 1f);
				
				// 顯示浮迭訊息
				Singleton<GUIMessageUnderBar>.instance.isEnable = true;

				// 顯示KK兌換項目是否有新內容
				WelriNia.CheckNewGachaItemmallActivity();
				// When returning from a visit, this reopens the menu the visit started from. That
				// is the rank menu at the saved tab, or the guild menu, which for tab 0 builds the
				// member list graphics once and shows the saved guild's detail.
				if(Project2App.instance.m_VisitSystem.VisitToManageFlag)
				{
					Project2App.instance.m_VisitSystem.VisitToManageFlag = false;
					if(Project2App.instance.m_VisitSystem.m_VisitFrom == ENUM_VISIT_FROM.RANK)
					{
						Singleton<GUIRankMenu>.instance.m_ToggleButtonGroupTag.SelectedIndex = Project2App.instance.m_VisitSystem.m_TagIndex;
						Singleton<GUIRankMenu>.instance.OpenEX();
					}
					else if(Project2App.instance.m_VisitSystem.m_VisitFrom == ENUM_VISIT_FROM.GUILD)
					{
						if(Project2App.instance.m_VisitSystem.m_TagIndex == 0)
						{
							Singleton<GUIGuildMenu>.instance.m_ToggleButtonGroupTag.SelectedIndex = 0;
							if(!Singleton<GUIGuildMenu>.instance.m_GuildDetail.m_MemberListController.m_Created)
							{
								Singleton<GUIGuildMenu>.instance.m_GuildDetail.m_MemberListController.CreateListGraphics();
							}
							Singleton<GUIGuildMenu>.instance.ShowGuildDetail(Project2App.instance.m_VisitSystem.m_GuildBaseData);
						}
						Singleton<GUIGuildMenu>.instance.OpenEX();
					}
				}
			}
			break;
			
			case ENUM_GameMode.ENUM_GameMode_Combat :
			{
				m_CombatManager = Project2App.instance.combatManager;
				m_CombatManager.OnMapCreated();
				
				Project2App.instance.EnteredCombatScene = true;
				
				// 設定狀態
				Project2App.instance.ChangeState ("FightState");
				
				// 前往指定攻防地塊
				int myCombatExpandLv = Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.mapExpandLv;
				// The camera target moves 70 units right and 48 units down for each expansion
				// level above 1. Level 1 gives (140, 580) and level 3 gives (280, 484).
				Mit2DCamera.MoveTo (140L + 70L * (myCombatExpandLv - 1), 580L - 48L * (myCombatExpandLv - 1), 0f, null);
			}
			break;	
	
			case ENUM_GameMode.ENUM_GameMode_Visit:
			{
				m_MapGrid.SetActive(false);

				// 載入Unit & Agent
				m_UnitManager = gameObject.GetComponent<UnitManager>();
				m_UnitManager.Initialize();
				
				GetCastleDoorAndEntry();

				CheckRoadTeleportConnect();
		

				m_AgentManager.Initialize();
				m_AgentManager.UpdateAllCitizens();
				m_AgentManager.UpdateAllWorkers();
				// Unlike manage mode, visit mode does not set up player tourists or ronin,
				// allocate the road-edit buffers, or schedule the opening panels and user guide.
				m_AgentManager.InitAllTourists();

				// 設定狀態
				Project2App.instance.ChangeState ("MainState");

			}
			break;
		}
		
		// 取得地圖擴充圖片
		m_MapExpandGraphics = new GameObject[5];
		GameObject mapExpandGraphicRoot = GameObject.Find ("MapExpand");
		for (int i = 0; i < 5; i++) 
		{
			m_MapExpandGraphics[i] = (mapExpandGraphicRoot.transform.Find ("MapExpand_lv" + (i + 2).ToString ())).gameObject;
		}
		UpdateMapExpand ();
		
		// 工程完成時刻若是在戰鬥場景，場景跳回時首先要view一下相應的工程
		if ((m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage) && (Project2App.instance.BuildingCompleteDuringCombat.Count > 0))
		{
			// Each recorded building is completed according to its current state: pre-build
			// finishes the build and upgrade finishes the upgrade. Ids with no building, or
			// buildings in any other state, are skipped. The list is cleared afterwards so the
			// same entries are not replayed on the next map creation.
			for (int i = 0; i < Project2App.instance.BuildingCompleteDuringCombat.Count; i++)
			{
				Building building = Project2App.instance.mapManager.FindBuilding(Project2App.instance.BuildingCompleteDuringCombat[i]);	
				if (building != null)
				{
				  if (building.State == ENUM_BuildingState.ENUM_BuildingState_PreBuild)
				  	building.BuildingComplete();
				  else if (building.State == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
					building.UpgradeComplete ();
				}
			}
			
			Project2App.instance.BuildingCompleteDuringCombat.Clear ();
		}
		// Login建立後，不需要IdleToturial的場景
		GameObject idleToturialCamera = GameObject.Find("tk2dCamera");
		if (idleToturialCamera != null)
			DestroyObject (idleToturialCamera);
		if (GameObject.Find("GUI") != null)
			DestroyObject (GameObject.Find("GUI"));

		// 恢復正常的Camera
		Project2App.instance.mit2DSystem.GetMainCameraObject().SetActive(true);
		Project2App.instance.mit2DSystem.GetGUICameraObject().SetActive(true);
		
		// 清除物件
		GUILogin.instance = null;
		System.GC.Collect ();

		SceneFadeIn ();
	}

	/// <summary>
	/// Runs 0.5 s after manage-mode map creation. It asks the item mall to redo its server check,
	/// then starts the ordered panel display.
	/// </summary>
	private void CheckUIAnchorCreated ()
	{
		Project2App.instance.itemmallSystem.ServerCheckRedo ();
		LoginShowPanelByOrder ();
	}
	
	public void LoginShowPanelByOrder ()
	{
		StartCoroutine (IELoginShowPanelByOrder ());
	}
	
	// 開局有些畫面要看順序的
	private IEnumerator IELoginShowPanelByOrder ()
	{
		// Polls once per frame until GUIHUD's middle-centre anchor is set; there is no timeout.
		while (GUIHUD.instance.m_MiddleCenterAnchor == null)
		{
			yield return null;
		}
		
		// 有UserGuide或Dialog跳出時，會暫停其他顯示
		if (Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy)
			yield break;
		if (Singleton<GUIDialogue>.instance.gameObject.activeInHierarchy)
			yield break;
		
		// 廣告	
		if (WelriNia.CheckIfShowAd () && WelriNia.CheckIfShowAdTimeExpired() 
			&& (!Project2App.instance.EnteredCombatScene))
		{
			List<S_AD_Tmp> mAdDataToShow = WelriNia.GetAdDataToShow ();
			for (int i = 0; i < mAdDataToShow.Count; i++)
			{
				S_AD_Tmp data = mAdDataToShow[i];
				Singleton<GUIAdBox>.instance.AddShowData (data);
			}
			Singleton<GUIAdBox>.instance.OpenEX ();
			Project2App.instance.m_GameDataManager.m_GameSystemData.SetNextAdShowTime ();
			yield break;
		} 

		// 無論於何時登入APP
		if (Project2App.instance.m_firstLogin)
		{
			Singleton<GUILoginReward>.instance.OpenEX();
			yield break;
		}
		else if (Singleton<LoginStatisticsPaenl>.instance.CheckNeedShowPanel ())
		{	// 每日上線統計
			Singleton<LoginStatisticsPaenl>.instance.OpenEX();
			yield break;
		}
		else
		{
			EnterManageModeShow();

		}

	}

	
	/// <summary>
	/// Called every second through InvokeRepeating from manage-mode setup.
	/// </summary>
	private void CheckUserGuide ()
	{
		Singleton<GUIUserGuide>.instance.ShowNextTypeCheckFlagGuide ();
	}
	
	// Update 
	public void Update () 
	{	
		if (m_MovingBuilding != null)
		{
			// 調整顏色
			m_SelectingColor = (Mathf.Sin (Time.time * 4) * 0.5f ) + 1;
			m_MovingBuilding.GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color (m_SelectingColor, m_SelectingColor, m_SelectingColor, 1);
			
			// 調整大小
			if (m_SelectingStartTime > 0)
			{
				float elapseTime = Time.time - m_SelectingStartTime;
				// Scale pulses between 0.75 and 1.25. Once the sine first drops to zero or below,
				// about 0.21 s (pi/15) after the start, the start time becomes -1 and the pulse
				// stops. The last scale written is just above 1.
				m_SelectingSize = (Mathf.Sin (elapseTime * 15) * 0.25f) + 1;
				if (m_SelectingSize > 1)
				{
					m_MovingBuilding.GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3 (m_SelectingSize, m_SelectingSize, 1);
				}
				else
					m_SelectingStartTime = -1;
			}	

		}

		if (m_DeployMode)
		{
			// A press on a GUI citizen button becomes a drag only if the pointer is still over
			// that button more than 0.1 s later. Either way, the press is cleared afterwards.
			if ((mouseDownCitizenButton != null)  && (m_DragingBunkerCitizen == false))
			{
				if ((Time.time - mouseDownTime) > 0.1f)
				{
					Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					if (mouseDownCitizenButton.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
                    {
                        // The citizen GUID is read from the button's name after its first 13
                        // characters.
                        int _dragCitizenGUID = System.Convert.ToInt32(mouseDownCitizenButton.gameObject.name.Substring(13, mouseDownCitizenButton.gameObject.name.Length-13));
                        CreateDragedCitizen(_dragCitizenGUID);
                        m_DragingBunkerCitizen = true;

                        S_BuildingData mbunkerData = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
                        // Searches the bunker's three guard slots for this citizen. If it already
                        // stands on a tile, its guard marker is hidden for the drag. If the marker
                        // cannot be found, the slot's position is reset to -1 and the GUI rechecks
                        // guard positions.
                        for (int i = 0;i<3;i++)
                        {
                            if (mbunkerData.bunker.citizenGUID[i] == _dragCitizenGUID)
                            {
                                if (mbunkerData.bunker.defPosIndex[i] == -1)
                                    break;
                                var _findGuard = GetTile((uint)mbunkerData.bunker.defPosIndex[i]).transform.Find("DeployMarker(Clone)/Guard"+_dragCitizenGUID);
                                if (_findGuard == null)
                                {
                                    mbunkerData.bunker.defPosIndex[i] = -1;
                                    Singleton<GUIBuilding>.instance.CheckGuardPos();
                                    break;
                                }
                                tempGuardObject =  _findGuard.gameObject;
                                tempGuardObject.SetActive(false);
                                break;
                            }
                        }
						
					}
					
					mouseDownTime = 0;
					mouseDownCitizenButton = null;
				}
			}
			else
			{
				// In-world press: takes the first deploy citizen sprite whose 2D collider contains
				// the pointer, unless the HUD eats the input, and records which bunker slot holds
				// that citizen.
				if ((m_DragingBunkerCitizen == false) && (Input.GetKeyDown(KeyCode.Mouse0)) &&(! GUIHUD.instance.EatInput()))
				{
					Vector3 _pointerPos = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
					for (int i = 0; i < deployCitizens.Count; i++) 
					{
						if (deployCitizens[i].GetComponent<BoxCollider2D>().OverlapPoint(_pointerPos))
						{
							mouseDownCitizenSprite = deployCitizens[i];
							mouseDownTime = Time.time;
							
							// Here the GUID is the sprite name after its first 5 characters.
							int tempDragCitizenGUID = System.Convert.ToInt32(mouseDownCitizenSprite.name.Substring(5, mouseDownCitizenSprite.name.Length-5));
                            operateBunkerSlot = Singleton<GUIBuilding>.instance.FindGuardOnSlot(tempDragCitizenGUID);
                            break;
						}
					}
				}
				if ((mouseDownCitizenSprite != null)  && (m_DragingBunkerCitizen == false))
				{
					// The time is recorded on the press frame, so this strict 0 s comparison first
					// passes on the following frame.
					if ((Time.time - mouseDownTime) > 0.0f)
					{
						int tempDragCitizenGUID = System.Convert.ToInt32(mouseDownCitizenSprite.name.Substring(5, mouseDownCitizenSprite.name.Length-5));
						
						CreateDragedCitizen (tempDragCitizenGUID);
						m_DragingBunkerCitizen = true;
						
						S_BuildingData mbunkerData = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
						for (int i = 0;i<3;i++)
						{
							if (mbunkerData.bunker.citizenGUID[i] == tempDragCitizenGUID)
							{
								if (mbunkerData.bunker.defPosIndex[i] == -1)
									break;
								var _findGuard = GetTile((uint)mbunkerData.bunker.defPosIndex[i]).transform.Find("DeployMarker(Clone)/Guard"+tempDragCitizenGUID);
								if (_findGuard == null)
								{
									mbunkerData.bunker.defPosIndex[i] = -1;
									Singleton<GUIBuilding>.instance.CheckGuardPos();
									break;
								}
								tempGuardObject =  _findGuard.gameObject;
								tempGuardObject.SetActive(false);
								break;
							}
						}
						mouseDownTime = 0;
						mouseDownCitizenSprite = null;
					}
				}					
			}
			
			if (m_DragingBunkerCitizen)
			{
				Vector3 _pointerPos = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
				// The dragged figure is drawn 30 units below the pointer at z -300. Tiles are
				// tested with a point 66 units above the figure.
				_pointerPos.y -= 30;
				_pointerPos.z = -300;
				dragedCitizen.transform.position = _pointerPos;

				Vector2 _dragCitizenPos2d = new Vector2(dragedCitizen.transform.position.x,dragedCitizen.transform.position.y); 
				_dragCitizenPos2d.y +=  66;
				for (int i = 0; i < deployTiles.Count; i++) 
				{
					// The figure snaps to a deploy tile whose marker polygon contains that point
					// and that holds no guard of this bunker. It is offset 54 units down
					// (-66-12+24) and 0.1 nearer in z. The loop does not stop at a match, so a
					// later matching tile overrides an earlier snap. Releasing over a match places
					// the citizen.
					if (deployTiles[i].GetDeployMarker().GetComponent<PolygonCollider2D>().OverlapPoint(_dragCitizenPos2d)
					    && !IsGuardOnTile((int)deployTiles[i].GetIndex(),operateBunkerGUID))
					{
						dragedCitizen.transform.position = deployTiles[i].GetDeployMarker().transform.position;
						dragedCitizen.transform.position  = new Vector3(dragedCitizen.transform.position.x,dragedCitizen.transform.position.y - 66 - 12 + 24,dragedCitizen.transform.position.z - 0.1f);

						
						if (Input.GetKeyUp(KeyCode.Mouse0))
						{
							PutCitizenOnDeployPoint(i);
						}
					}
				}
				
				// On any release the HUD is told the drag ended, and a guard marker hidden for the
				// drag is shown again.
				if (Input.GetKeyUp(KeyCode.Mouse0))
				{
					GUIHUD.instance.InvokeEndDrag();
					if (tempGuardObject != null)
					{
						tempGuardObject.SetActive(true);
						tempGuardObject = null;
					}
				}
			}
		}

		bool strictMode = CheckMode ();
		
		// 考慮效能，以下指令搬到 IF 內，並建立免操作時段
		if (strictMode)
		{			
			// In manage mode, a press on an agent or resource icon returns from Update at once.
			// The road-edit and road-tutorial checks below are then skipped for that frame.
			if ((m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage) && (Input.GetMouseButtonDown(0)))
			{
				if ((m_AgentManager.IsOnAgentIcon ())
				||	(m_UnitManager.IsOnResourceIcon ()))
				return;
			}
		
			// 按下了滑鼠鍵
			if (Input.GetMouseButtonDown(0))
			{				
				// 找操作到哪一Tile
				Vector2 mousePos = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
				// Press: scans tiles in index order and remembers the first whose UpdateByManager
				// reports the pointer.
				for (uint i = 0; i < m_MapSize; i++)
				{				
					if (m_Tiles[i].UpdateByManager (mousePos))
					{
						SetLastOperateTileNo  ((int)i);
						break;
					}	
				}
			}
			
			else if (Input.GetMouseButtonUp(0))
			{				
				// 找操作到哪一Tile
				Vector2 mousePos = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
				// Release: the last operated tile is reset to -1 once any tile reports the
				// pointer.
				for (uint i = 0; i < m_MapSize; i++)
				{				
					if (m_Tiles[i].UpdateByManager (mousePos))
					{
						SetLastOperateTileNo (-1);
						break;
					}
				
				}
			}
			
			else if (Input.GetMouseButton(0))
			{
				Vector2 mousePos = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
				
				// Hold: only the 17 by 17 block around the last operated tile (offsets -8 to 8),
				// clipped to the map bounds, is tested. That is at most 289 checks instead of the
				// whole map, and the search stops at the first hit.
				for (int i = -8; i < 9; i++)
				{
					bool find = false;
					for (int j = -8; j < 9; j++)
					{
						int tempTileX = (int)TileX((uint)m_LastOperateTileNo) + i;
						int tempTileY = (int)TileY((uint)m_LastOperateTileNo) + j;
						if ((tempTileX >= 0) && (tempTileX <= MapMaxX()) && (tempTileY >= 0 ) && (tempTileY <= MapMaxY())) 
						{
							uint tempTileNo = TileIndex ((uint)tempTileX, (uint)tempTileY);
							if (m_Tiles[tempTileNo].UpdateByManager (mousePos))
							{
								find = true;
								SetLastOperateTileNo (((int)tempTileNo));
							}
						}					
					
						if (find)
							break;					
					}
					if (find)
						break;					
				}
			}		
		}

		if (m_RoadEditMode == true)
		{
			if (Input.GetMouseButtonUp(0))
			{
				if (m_BuildRoadMode)
				{
					// In build mode, a release commits the edit only if there are new roads, the
					// temp road count is below the maximum, and user guide 3 has been played.
					if ((m_NewRoads.Count > 0) && (GetTempRoadCount() < GetMaxRoadCount()))
					if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3))
					{
						UnitEditorOKButtonPressed (null);
						m_RoadEditingFlag = false;
					}	
				}
				else if (m_ClearRoadMode)
				{
					// In clear mode, a release commits as soon as at least one locating marker
					// exists.
					if (m_RoadLocatingMarkerIndices.Count > 0)
					{
						UnitEditorOKButtonPressed (null);
						m_RoadEditingFlag = false;
					}
				}
			}
		}
		
		if (m_RoadToturialFlag == true)
		{
			if (Input.GetMouseButtonUp(0))
			{
				// Once the tutorial has recorded two or more roads, any of the four fixed fake
				// roads that are missing are placed and the road tutorial ends.
				if (GUIHUD.instance.m_TutorialRoads.Count >= 2)
				{
					if (IsTempRoadExist(36, 15) == false)
						PlaceFakeRoad (36, 15, true);
					if (IsTempRoadExist(34, 15) == false)
						PlaceFakeRoad (34, 15, true);
					if (IsTempRoadExist(30, 15) == false)
						PlaceFakeRoad (30, 15, true);
					if (IsTempRoadExist(28, 15) == false)
						PlaceFakeRoad (28, 15, true);					
					
					m_RoadToturialFlag = false;
					GUIHUD.instance.EndRoadTutorial ();
					GUIHUD.instance.m_TutorialRoads.Clear ();					
				}
			}
		}		
	}
	
	/// <summary>
	/// Tile input is allowed in manage mode only with no lock-input menu and an initialised map, in
	/// combat only during the three fight states, and always in visit mode.
	/// </summary>
	private bool CheckMode ()
	{
		bool shortMode = false;
		// 一般管理畫面
		if (LockInputMenuList.Count == 0)
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		if (m_MapInitialed == true)
		{
			shortMode = true;	
		}
		
		// 戰鬥時
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Combat && m_CombatManager != null && (m_CombatManager.GetCombatData() != null))
		{
			ENUM_CombatState state = m_CombatManager.GetCombatData().state;
			if (state == ENUM_CombatState.ENUM_CombatState_Fight1 || state == ENUM_CombatState.ENUM_CombatState_Fight2 || state == ENUM_CombatState.ENUM_CombatState_Fight3)
				shortMode = true;
		}		
		
		// 拜訪城鎮模式
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
			shortMode = true;
		
		return shortMode;
	}    
    public void ClearLockInputMenuList ()
    {
            LockInputMenuList.Clear ();
    }

	/// <summary>
	/// Null and duplicate entries are ignored, so each menu appears at most once and a single
	/// Remove takes it out.
	/// </summary>
	public void AddLockInputMenuList (GameObject aGameobject)
	{
		if (aGameobject == null)
			return;
		if (LockInputMenuList.Contains(aGameobject))
			return;
		
		LockInputMenuList.Add (aGameobject);
	}
	
	public void RemoveLockInputMenuList (GameObject aGameobject)
	{
		if (aGameobject == null)
			return;
		if (!LockInputMenuList.Contains(aGameobject))
			return;
		
			LockInputMenuList.Remove (aGameobject);
	}
	/// <summary>
	/// A lone GUIWaitServerResponse entry does not count as an open lock menu here, although
	/// CheckMode checks only the raw count and so still blocks tile input.
	/// </summary>
	public bool IsLockInputMenuOpen ()
	{
		if (LockInputMenuList.Count == 1 && LockInputMenuList[0].GetComponent<GUIWaitServerResponse>() != null)
			return false;
		if (LockInputMenuList.Count == 0)
			return false;
		
		return true; 
	}

	/// <summary>
	/// Tests the unit's SpaceX by SpaceY footprint, reaching from (x, y) toward lower coordinates;
	/// any tile that is not landform gives false. For a 2 by 2 unit at (10, 10) it tests (10, 10),
	/// (10, 9), (9, 10) and (9, 9).
	/// </summary>
	public bool IsClear (int templeteID, uint x, uint y)
	{
		S_Unit_Tmp unitDB = GameDataDB.UnitDB.GetData(templeteID);
		
		for (uint i = 0; i < unitDB.SpaceX; i++)
			for (uint j = 0; j < unitDB.SpaceY; j++)
		{
			if (GetTile(x - i, y - j).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
				return false;
		}
		
		return true;
	}

}
