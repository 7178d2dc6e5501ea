/*
 * Drives the unit editor on the map: placing a new building, moving an existing one, building or
 * clearing roads, and the OK and cancel actions for each. BulidNewBuilding creates a floating
 * object and calls BeginMoveBuilding. UpdateMovingBuilding follows the cursor tile. OK goes
 * through CheckLeftWorkerAndBulidNewBuildingConfirm to either BulidNewBuildingConfirm or an
 * item-mall purchase, and cancel goes to CancelMovingBuilding. These paths share m_MovingBuilding,
 * m_NewUnitGUID, m_MovingBuildingGUID, m_MovingTileIndex and m_BeginMoveTileIndex, where -1 means
 * no unit. Removal goes through DestroyBuilding, which refunds or releases citizens depending on
 * the building's state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Robot;

public partial class MapManager : MonoBehaviour 
{
	/// <summary>
	/// Registered for the Backspace key in BulidNewBuilding. While user guide 35 has disabled the
	/// cancel button, Backspace does nothing, so it cannot skip that guide step.
	/// </summary>
	private void OnBackSpaceClose()
    {
        if (m_btnUnitEditorCancel.enabled == false)
        {
            return;
        }
        UnitEditorCancelButtonPressed(null);
    }

    private void UnitEditorCancelButtonPressed(tk2dUIItem clickedUIItem)
    {
        // Undoes the AddOpenUI registration made in BulidNewBuilding.
        GUIRoot.instance.RemoveOpenUI(this.gameObject);

        if (m_BuildRoadMode)
        {
            ClearRoadLocatingMarker();
            for (int i = 0; i < m_TempRoads.Count; i++)
            {
                // Removes the preview roads that were drawn but not committed.
                GetTile(TileIndex((uint)m_TempRoads[i].x, (uint)m_TempRoads[i].y)).ClearFakeRoad();
            } 
            
            // Revert Road Connect
            Dictionary<int, S_RoadData>.Enumerator enumerator = m_RoadData.GetEnumerator();
            // Recomputes connections for every committed road so that links drawn toward the
            // removed preview roads disappear.
            while (enumerator.MoveNext())
            {
                GetTile(TileIndex((uint)enumerator.Current.Value.x, (uint)enumerator.Current.Value.y)).UpdateRoadConnect();
            }
            
            // The confirm button is enabled only when the castle-to-teleport link holds for the
            // current road layout.
            if (CheckCastleTeleportConnect(true))
            {
                GUIHUD.instance.SwitchRCConfirmButton(true);                
            }
            else
            {
                GUIHUD.instance.SwitchRCConfirmButton(false);
            }
            
            // CancelButton
            GUIHUD.instance.m_RCCancelButton.enabled = true;
            GUIHUD.instance.m_RCCancelButtonGraphics.color = new Color(1f, 1f, 1f, 1f);

            EndBuildRoad();
            UpdateRoadInfo();
            GUIHUD.instance.m_RCBuildRoadButtonMask.gameObject.SetActive(false);
            GUIHUD.instance.m_RCClearRoadButtonMask.gameObject.SetActive(false);
        }
        else if (m_ClearRoadMode)
        {
            ClearRoadLocatingMarker();
            
            if (CheckCastleTeleportConnect(false))
            {
                GUIHUD.instance.SwitchRCConfirmButton(true);
            }
            else
            {
                GUIHUD.instance.SwitchRCConfirmButton(false);
            }
            
            // CancelButton
            GUIHUD.instance.m_RCCancelButton.enabled = true;
            GUIHUD.instance.m_RCCancelButtonGraphics.color = new Color(1f, 1f, 1f, 1f);

            EndClearRoad();
            // Clear mode also ends build mode, so both road modes are left off.
            EndBuildRoad();
            UpdateRoadInfo();
            GUIHUD.instance.m_RCBuildRoadButtonMask.gameObject.SetActive(false);
            GUIHUD.instance.m_RCClearRoadButtonMask.gameObject.SetActive(false);
        }
        else
        {            
            // Puts a moved unit back or drops a new one. Unity's Destroy is deferred to the end of
            // the frame, so the editor panel, still parented to the destroyed object, can be
            // reparented on the next line and kept.
            CancelMovingBuilding();
            m_UnitEditorPanel.transform.parent = Project2App.instance.transform;
            GUIHUD.instance.m_BuildButton.enabled = true;
        }
        
        m_UnitEditorPanel.SetActive(false);
    }

	public void UnitEditorOKButtonPressed(tk2dUIItem clickedUIItem)
    {
        GUIRoot.instance.RemoveOpenUI(this.gameObject);

        if (m_BuildRoadMode)
        {
            ClearRoadLocatingMarker();
            for (int i = 0; i < m_TempRoads.Count; i++)
            {
                GetTile(TileIndex((uint)m_TempRoads[i].x, (uint)m_TempRoads[i].y)).ClearFakeRoad();
            }

            // Commits each preview road as a real unit, then rechecks building road links against
            // the new layout.
            for (int i = 0; i < m_NewRoads.Count; i++)
            {
                PlaceUnit(m_NewRoads[i].guid, m_NewRoads[i].tmpID, (uint)m_NewRoads[i].x, (uint)m_NewRoads[i].y);
            }            
            CheckBuildingRoadConnect();
            
            if (CheckCastleTeleportConnect(true))
            {
                GUIHUD.instance.SwitchRCConfirmButton(true);
            }
            else
            {
                GUIHUD.instance.SwitchRCConfirmButton(false);
            }
            
            // CancelButton
            GUIHUD.instance.m_RCCancelButton.enabled = true;
            GUIHUD.instance.m_RCCancelButtonGraphics.color = new Color(1f, 1f, 1f, 1f);

            EndBuildRoad();
            GUIHUD.instance.m_RCBuildRoadButtonMask.gameObject.SetActive(false);
            GUIHUD.instance.m_RCClearRoadButtonMask.gameObject.SetActive(false);
            m_UnitEditorPanel.SetActive(false);
            return;
        }
        if (m_ClearRoadMode)
        {
            // Each locating marker is a tile selected for clearing.
            foreach(uint locatingTileIndex in m_RoadLocatingMarkerIndices)
            {
                var building = GetTile(locatingTileIndex);
                if (building.GetTrapGUID() != -1)
                {
                    // Puts any trap on the tile into storage before the tile is cleared.
                    StorageTrap(building);
                }
                // The GUID is read before Clear so it can still be removed from m_RoadData
                // afterward. The road data is dropped only when Clear reports success.
                int dataGUID = building.GetUnitGUID();

                if (building.Clear(true))
                {
                    m_RoadData.Remove(dataGUID);
                }
            }
            ClearRoadLocatingMarker();
            CheckBuildingRoadConnect();
            if (CheckCastleTeleportConnect(false))
            {
                GUIHUD.instance.SwitchRCConfirmButton(true);
            }
            else
            {
                GUIHUD.instance.SwitchRCConfirmButton(false);
            }
            // CancelButton
            GUIHUD.instance.m_RCCancelButton.enabled = true;
            GUIHUD.instance.m_RCCancelButtonGraphics.color = new Color(1f, 1f, 1f, 1f);

            EndClearRoad();
            EndBuildRoad();
            GUIHUD.instance.m_RCBuildRoadButtonMask.gameObject.SetActive(false);
            GUIHUD.instance.m_RCClearRoadButtonMask.gameObject.SetActive(false);
            m_UnitEditorPanel.SetActive(false);
            return;
        }
        // In road edit mode, OK confirms placing a unit or trap taken from storage instead of
        // building something new.
        if (m_RoadEditMode)
        {
            if (!IsMovingTrap)
            {
                PlaceSotrageUnitConfirm();
            }
            else
            {
                PlaceSotrageTrapConfirm();
            }
            return;
        }

        // Reached only when no road mode and no road edit mode is active, that is, when a new
        // building's placement is being confirmed.
        CheckLeftWorkerAndBulidNewBuildingConfirm();
	}

	public void CheckLeftWorkerAndBulidNewBuildingConfirm()
    {
        // With no free worker, the player is offered to finish the building whose GUID GUIBuildNew
        // returns, paying with item-mall points, instead of building directly.
        if (Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount <= 0)
        {
            // Stored in a field so OnCompleteAndBulidNewConfirmConfirmBoxOK can use the same
            // building after the dialog closes.
            m_UpgradeingBuildingGUID = GUIBuildNew.GetUpgradeingLessTimeBuilding();
            S_BuildingData tempBuildingData = null;
            Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UpgradeingBuildingGUID, out tempBuildingData);
            if (tempBuildingData == null)
            {
                return;
            }
            // Only a building still under construction or upgrade can be finished early.
            if ((tempBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Build) && (tempBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade))
            {
                return;
            }
            S_Unit_Tmp configBuilding = GameDataDB.UnitDB.GetData(tempBuildingData.tmpID);
            if (configBuilding == null)
            {
                return;
            }

            TimeSpan upgradeingTime = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);

            S_FunctionSwitch_Tmp switchTemp = GameDataDB.FunctionSwitchDB.GetData(7);
            // A price dialog is shown only when the remaining time is above the threshold in
            // function switch 7. For example, with a threshold of 60, 300 s left opens the dialog,
            // while 30 s left goes straight to the OK handler.
            if ((int)upgradeingTime.TotalSeconds > switchTemp.Value1)
            {
                int priceINT = 0;
                C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, (int)upgradeingTime.TotalSeconds, ref priceINT);
                int price = priceINT;
                GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(107));
                GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1514), price, GameDataDB.StrID(903), configBuilding.Name_CH));
                GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnCompleteAndBulidNewConfirmConfirmBoxOK);
                GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, price);
            }
            else
            {
                OnCompleteAndBulidNewConfirmConfirmBoxOK(null);
            }
        }
        else
        {
            BulidNewBuildingConfirm();
            m_UnitEditorPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Runs either from the confirm dialog or directly. Because time may have passed, it re-reads
    /// the building and recomputes the price from the time left now.
    /// </summary>
    void OnCompleteAndBulidNewConfirmConfirmBoxOK(tk2dUIItem uiItem)
    {
        S_BuildingData tempBuildingData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UpgradeingBuildingGUID, out tempBuildingData);

        if (tempBuildingData == null)
        {
            return;
        }
        if ((tempBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Build) && (tempBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade))
        {
            // The building finished while the dialog was open, so the player is told and nothing
            // is bought.
            GUIMessageBox.instance.Show(GameDataDB.StrID(178), GameDataDB.StrID(3215), ENUM_MessageBoxType.OK);
            return;
        }
        S_Unit_Tmp configBuilding = GameDataDB.UnitDB.GetData(tempBuildingData.tmpID);
        if (configBuilding == null)
        {
            return;
        }

        TimeSpan upgradeingTime = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);
        int priceINT = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, (int)upgradeingTime.TotalSeconds, ref priceINT);
        int price = priceINT;
        // Only a positive price leads to a purchase.
        if (price > 0)
        {
            // With too few item-mall points, this offers the in-app purchase screen instead.
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < price)
            {
                GUIOKCancelBox.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                GUIOKCancelBox.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                GUIOKCancelBox.instance.SetOKButtonOnClick(GUIItemMall.instance.OnGoToIAPOKClick);
                GUIOKCancelBox.instance.SetCancelButtonOnClick(GUIItemMall.instance.OnGoToIAPCancelClick);
                GUIOKCancelBox.instance.OpenEX();
                return;
            }
            else
            {
                // Requests the instant-complete purchase for this building. The use type passed
                // tells the item-mall manager which follow-up to run after the purchase.
                Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_BUILDING_COMPLETE, 1, m_UpgradeingBuildingGUID, (int)upgradeingTime.TotalSeconds, ENUM_ItemMallUseType.BuildingCompleteThenBulidNewConfirm);
            }
        }
    }

    public void BulidNewBuilding(int templeteID)
    {
        // Only one floating unit can exist at a time.
        if (m_MovingBuilding != null)
        {
            return;
        }
        Unit unit = GetOnSelectUnit();
        if (unit != null)
        {
            unit.LocatedTile.DeSelect();
        }
        
        // Decorations and other units take GUIDs from separate generators.
        S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(templeteID);
        if (templete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            m_NewUnitGUID = GenerateDecoGUID();
        }
        else
        {
            m_NewUnitGUID = GenerateBuildingGUID();
        }
        
        m_NewUnitTempleteID = templeteID;        

        // Creates a fresh tile object that follows the cursor until OK or cancel.
        m_MovingBuilding = GameObject.Instantiate(m_BuildingTileResObj);
        m_MovingBuilding.AddComponent<Building>();        

        tk2dSpriteAnimator spriteAni = m_MovingBuilding.GetComponent<tk2dSpriteAnimator>();
        if (spriteAni != null && templete.UnitResID != null)
        {
            if (templete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
            {
                SpriteHelper.SetDecorationSpriteAnimator(spriteAni, templete.UnitResID);
            }
            else
            {
                SpriteHelper.SetBuildingSpriteAnimator(spriteAni, templete.UnitResID);
            }
            // Stops the animation so the placement preview shows a still sprite.
            spriteAni.Stop();
        }

        this.m_MovingBuilding.GetComponent<Building>().InitForNew(m_NewUnitTempleteID);
        this.m_MovingBuilding.GetComponent<Building>().IsMoving = true;

        m_UnitEditorPanel.SetActive(true);
        m_UnitEditorPanel.transform.parent = m_MovingBuilding.transform;
        // Places the OK/cancel panel 20 units above the sprite's untrimmed height, and makes it a
        // child so it moves with the building.
        m_UnitEditorPanel.transform.localPosition = new Vector3(0, spriteAni.Sprite.GetUntrimmedBounds().size.y + 20, -0.1f);
        m_btnUnitEditorCancel.enabled = true;
        m_btnUnitEditorOK.enabled = true;

        GUIRoot.instance.AddOpenUI(this.gameObject, OnBackSpaceClose, UICloseCondition.Backspace);

        // During user guide 35, cancel is locked and the HUD menu is disabled, so the player must
        // place the building.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(35) == false)
        {            
            m_btnUnitEditorCancel.enabled = false;
            m_btnUnitEditorCancel.transform.Find("DisableGraphic").gameObject.SetActive(true);
            GUIHUD.instance.EnableHUDMenu(false);
        }

        GUIHUD.instance.m_BuildButton.enabled = false;

        m_TileSelector.SetActive(true);
        S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(m_NewUnitTempleteID);
        // The selector is sized by the template's SpaceX only.
        m_TileSelector.GetComponent<TileSelector>().SetSelector(tmp.SpaceX);

        S_coor coor = FindDefaultLocation();
        // isNew is true, so m_MovingBuildingGUID stays -1 and IsBuildingMoving reports false while
        // a new unit is being placed.
        BeginMoveBuilding(TileIndex((uint)coor.x, (uint)coor.y), m_NewUnitGUID, m_NewUnitTempleteID, true);
    }

    void BulidNewBuildingConfirm()
    {
        S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(m_NewUnitTempleteID);

        if (tmp == null)
        {
            Debug.LogError("buildingTemplete == null!");
            return;
        }

        // Builds the saved record at the tile the floating unit currently sits on, in Build state.
        S_BuildingData tmpBuildingData = new S_BuildingData();
        tmpBuildingData.guid = m_NewUnitGUID;
        tmpBuildingData.tmpID = m_NewUnitTempleteID;
        tmpBuildingData.x = (int)TileX(m_MovingTileIndex);
        tmpBuildingData.y = (int)TileY(m_MovingTileIndex);
        tmpBuildingData.hp = tmp.Attr.MaxHP;
        // The creation time is UTC now plus the app's CorrectionTime offset.
        tmpBuildingData.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        tmpBuildingData.state = ENUM_BuildingState.ENUM_BuildingState_Build;
        tmpBuildingData.buffEndTime = new DateTime(1970,1,1);
        // Citizen slots and defence positions start at -1, the empty value that DestroyBuilding
        // checks for.
        tmpBuildingData.business.citizenGUID[0] = -1;
        tmpBuildingData.business.citizenGUID[1] = -1;
        tmpBuildingData.business.citizenGUID[2] = -1;
        tmpBuildingData.business.startTime = new DateTime(1970, 1, 1);

        tmpBuildingData.bunker.citizenGUID[0] = -1;
        tmpBuildingData.bunker.citizenGUID[1] = -1;
        tmpBuildingData.bunker.citizenGUID[2] = -1;
        tmpBuildingData.bunker.defPosIndex[0] = -1;
        tmpBuildingData.bunker.defPosIndex[1] = -1;
        tmpBuildingData.bunker.defPosIndex[2] = -1;

        // The role data is stored before the scene object is initialised and the unit is placed on
        // the map.
        Project2App.instance.roleSystem.UpdateRoleBuildingData(
            Project2App.instance.roleSystem.GetRoleData().roleDBID,
            m_NewUnitGUID,
            tmpBuildingData);

        Project2App.instance.roleSystem.m_PlayerRoleData.SetBuildAttr(tmpBuildingData.guid);

        Building building = m_MovingBuilding.GetComponent<Building>();		
        building.Init(m_NewUnitGUID,  GetTile(m_MovingTileIndex), true);
        building.IsMoving = false;

        m_UnitEditorPanel.transform.parent = Project2App.instance.transform;

        JsonSlot_Farm.UnitCreate(tmp.Type, m_NewUnitGUID, m_NewUnitTempleteID, (int)TileX(m_MovingTileIndex), (int)TileY(m_MovingTileIndex));
        var tempGuid = m_NewUnitGUID;
        
        PlaceUnit(m_NewUnitGUID, m_NewUnitTempleteID, TileX(m_MovingTileIndex), TileY(m_MovingTileIndex));

        // Decorations finish at once. Other units use up one free worker and get a worker sent to
        // them.
        if (tmp.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            building.BuildingComplete();
        }
        else
        {
            Project2App.instance.roleSystem.SetTemp_leftWorkerCount(false);
            Project2App.instance.mapManager.AgentManager.SendWorkerToWorking(FindBuilding(tempGuid), true);
        }
        // Charges the template's Cost in gold.
        Project2App.instance.roleSystem.AddGold(-GameDataDB.UnitDB.GetData(tmpBuildingData.tmpID).Cost, false);
        m_UnitEditorPanel.SetActive(false);
        GUIHUD.instance.UpdateUnbuildBuildingCount();
        GUIHUD.instance.m_BuildButton.enabled = true;

        GetTile(m_MovingTileIndex).OnSelect();

        // Finishes user guide 35, which BulidNewBuilding started, and restores the HUD menu and
        // camera.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(35) == false)
        {            
            this.m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
            Singleton<GUIUserGuide>.instance.ShowUserGuide(355);
            Singleton<GUIUserGuide>.instance.ResumeCheckFlagUserGuide();
            GUIHUD.instance.EnableHUDMenu(true);
            Project2App.instance.mit2DSystem.UnLockMainCamera();
        }
        // Guides 34 and 37 are marked as played here, so each runs only for the first Temple or
        // Guild.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(34) == false && tmp.Type == ENUM_UnitType.ENUM_UnitType_Temple)
        {
            this.m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
            Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(34);
            Singleton<GUIUserGuide>.instance.ShowUserGuide(1014);
            Singleton<GUIUserGuide>.instance.ResumeCheckFlagUserGuide();
        }
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(37) == false && tmp.Type == ENUM_UnitType.ENUM_UnitType_Guild)
        {
            this.m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
            Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(37);
            Singleton<GUIUserGuide>.instance.ShowUserGuide(1024);
            Singleton<GUIUserGuide>.instance.ResumeCheckFlagUserGuide();
        }
    }

    /// <summary>
    /// Lifts a unit off the map for dragging. For an existing unit, the start tile is saved so
    /// CancelMovingBuilding can return it there.
    /// </summary>
    public void BeginMoveBuilding(uint mainPartTile, int buildingGUID, int templeteID, bool isNew)
    {
        S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(templeteID);

        if (!isNew)
        {
            m_MovingBuildingGUID = buildingGUID;
        }

        m_MovingBuildingTempleteID = templeteID;
        m_BeginMoveTileIndex = mainPartTile;

        m_IsMovingTrap = false;
        
        if (!isNew)
        {
            var mainPartTileObj = GetTile(mainPartTile);
            // An existing unit's object is taken from the tile's layer 1 and detached so it can
            // move freely.
            m_MovingBuilding = mainPartTileObj.GetLayer1();
            m_MovingBuilding.transform.parent = Project2App.instance.transform;
        }
        
        m_LocatingMark.SetActive(true);
        if (C_RoleDataEx.IsBizBuildingUnit(templete.Type))
        {
            m_Teleport.ShowLocationLV();
        }

        m_MapGrid.SetActive(true);

        string strSpace = templete.SpaceX.ToString() + "x" + templete.SpaceY.ToString();
        // Builds the marker sprite name from the footprint. For example, SpaceX 2 and SpaceY 3
        // give "LocatingMark2x3".
        m_MarkSpriteName = "LocatingMark" + strSpace;

        UpdateMovingBuilding(mainPartTile);

        // Checks placement at the start tile right away so the marker reflects it before any
        // movement.
        CanPlacement(mainPartTile, true);

        if (C_RoleDataEx.IsBizBuildingUnit(templete.Type) && !isNew)
        {
            Building building = FindBuilding(buildingGUID);
            // Citizens using a business building that is being moved are stopped, and shoppers are
            // told their target changed.
            m_AgentManager.StopCitizen(building);
            m_AgentManager.NotifyShoppingTargetUpdate(buildingGUID);
        }
        if (!isNew)
        {
            Building building = FindBuilding(buildingGUID);
            if ((building.State == ENUM_BuildingState.ENUM_BuildingState_Build) || (building.State == ENUM_BuildingState.ENUM_BuildingState_Upgrade))
            {
                // A worker on a building under construction or upgrade is stopped while it moves.
                m_AgentManager.StopWorker(building);
            }
        }
    }

    public void CancelMovingBuilding()
    {
        // Does nothing when no unit is floating.
        if (m_MovingBuildingGUID == -1 && m_NewUnitGUID == -1)
        {
            return;
        }
        if (m_NewUnitGUID == -1) {
            // Only an existing unit is put back at the tile where the move began. A new unit is
            // just discarded.
            PlaceUnit(m_MovingBuildingGUID, m_MovingBuildingTempleteID, TileX(m_BeginMoveTileIndex), TileY(m_BeginMoveTileIndex));
        }

        Destroy(m_MovingBuilding);        
        m_MovingBuilding = null;

        m_LocatingMark.SetActive(false);

        m_TileSelector.SetActive(false);

        m_Teleport.HideLocationLV();

        if (m_NewUnitGUID == -1)
        {
            m_OnSelectUnit = null;
            // Reselects the original tile so the moved unit is selected again.
            GetTile(m_BeginMoveTileIndex).OnSelect();
        }

        m_MapGrid.SetActive(false);

        // Resets all move state to its idle values, -1 for GUIDs and 0 for templates.
        m_NewUnitGUID = -1;
        m_NewUnitTempleteID = 0;
        m_MovingBuildingGUID = -1;
        m_MovingBuildingTempleteID = 0;
        m_IsMovingTrap = false;
        (Project2App.instance.GetGameStateByName("MainState") as MainState).SetIsCameraMovingFlag(false);

        if (m_RoadEditMode)
        {
            GUIHUD.instance.SwitchRCButton(true);
        }
    }   

    public void UpdateMovingBuilding(uint index)
    {
        m_MovingTileIndex = index;
        // The index is used directly as an index into m_Tiles. A missing tile leaves the object
        // where it is, although the index is still recorded.
        Tile tile = m_Tiles[(int)index];
        if (tile)
        {
            // Keeps the tile's x and y, with a fixed z of -101.
            m_MovingBuilding.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y, -101f);

            // Small z offsets keep the mark and the selector at depths distinct from the building.
            m_LocatingMark.transform.position = new Vector3(m_MovingBuilding.transform.position.x, m_MovingBuilding.transform.position.y, m_MovingBuilding.transform.position.z + 0.0002f);
            if (!m_IsMovingTrap)
            {
                S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(m_MovingBuildingTempleteID);
                // The selector is raised by half the footprint height in 48-unit tiles. For
                // example, SpaceY 3 raises it 72 units. Traps always use 48.
                m_TileSelector.transform.position = new Vector3(m_MovingBuilding.transform.position.x, m_MovingBuilding.transform.position.y + (tmp.SpaceY / 2f * 48f), m_MovingBuilding.transform.position.z + 0.0001f);
            }
            else
            {
                m_TileSelector.transform.position = new Vector3(m_MovingBuilding.transform.position.x, m_MovingBuilding.transform.position.y + 48f, m_MovingBuilding.transform.position.z + 0.0001f);
            }            
        }        
    }

	/// <summary>
	/// The dictionary indexer throws if the GUID is absent. Every unit type is reported to
	/// JsonSlot_Farm, but roads are not removed from the map here.
	/// </summary>
	public void DestroyBuildingForUtility(int iGUID)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[iGUID];
        S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);

        JsonSlot_Farm.UnitDestroy(tmp.Type, iGUID);

        if (tmp.Type != ENUM_UnitType.ENUM_UnitType_Road)
        {
            if (GUIBuilding.instance.m_UnitGUID == iGUID)
            {
                GUIBuilding.instance.Close();
            }
            DestroyBuilding(iGUID);
        }
    }

    /// <summary>
    /// Reports a cancelled construction, then removes the building through DestroyBuilding.
    /// </summary>
    public void BuildingCancel(int iGUID)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[iGUID];
        S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);

        if (GUIBuilding.instance.m_UnitGUID == iGUID)
        {
            GUIBuilding.instance.Close();
        }
        JsonSlot_Farm.UnitCreateCancel(tmp.Type, iGUID);

        DestroyBuilding(iGUID);
    }

    public void DestroyBuilding(int GUID)
    {
        // The indexer throws for a missing GUID, so the null check below catches only a stored
        // null.
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[GUID];

        if (buildingData == null)
        {
            Debug.LogError("buildingData == null!!");
            return;
        }        
    
        S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);

        if (tmp == null)
        {
            Debug.LogError("buildingTemplete == null!!");
            return;
        }
        // Only building units and decorations can be removed, and templates with CantEdit 1 are
        // refused.
        if (!C_RoleDataEx.IsBuildingUnit(tmp.Type) && (tmp.Type != ENUM_UnitType.ENUM_UnitType_Deco))
        {
            Debug.LogWarning("IsBuildingUnit() == false!!");
            return;
        }
        if (tmp.CantEdit == 1)
        {
            Debug.LogWarning("This building cant edit!!");
            return;
        }

        if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Build)
        {
            // A finished or upgrading building is marked Disable, and every citizen assigned to it
            // is released by resetting that citizen's link to -1.
            buildingData.state = ENUM_BuildingState.ENUM_BuildingState_Disable;

            if (tmp.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (buildingData.bunker.citizenGUID[i] != -1)
                    {
                        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[buildingData.bunker.citizenGUID[i]];
                        if (citizenData == null)
                        {
                            Debug.LogError("citizenData == null!!");
                            return;
                        }
                        citizenData.bunkerGUID = -1;
                    }
                }
            }
            else if (C_RoleDataEx.IsBizBuildingUnit(tmp.Type))
            {
                for (int i = 0; i < 3; i++)
                {
                    if (buildingData.business.citizenGUID[i] != -1)
                    {
                        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[buildingData.business.citizenGUID[i]];
                        if (citizenData == null)
                        {
                            Debug.LogError("citizenData == null!!");
                            return;
                        }
                        citizenData.bizGUID = -1;
                    }
                }
            }
        }
        // 剷除建築物且沒有蓋完房子, 回復市民計數
        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build)
        {
            Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);

            // Refunds half the cost with integer division. For example, Cost 125 refunds 62.
            int destroyAddGold = tmp.Cost / 2;
            if (Project2App.instance.roleSystem.AddGold(destroyAddGold, false) == false)
            {
                GUIMessageBox.instance.Show(GameDataDB.StrID(151), GameDataDB.StrID(1516), ENUM_MessageBoxType.OK);
            }
        }

        Building building = FindBuilding(GUID);
        if (building == null)
        {
            Debug.LogError("building == null!!");
            return;
        }

        if (building.LocatedTile.IsOnSelect)
        {
            m_TileSelector.SetActive(false);
        }

        for (int i = 0; i < tmp.SpaceX; i++)
        {
            for (int j = 0; j < tmp.SpaceY; j++)
            {
                // Clears the footprint backward from the located tile. For example, a 2x2 building
                // at (10,5) clears (10,5), (10,4), (9,5) and (9,4).
                GetTile(building.LocatedTile.GetX() - (uint)i, building.LocatedTile.GetY() - (uint)j).ClearUnit();
            }
        }

        // Removes the building from both the live and the temporary building tables.
        m_BuildingData.Remove(GUID);
        m_TempBuildingData.Remove(GUID);
    }

    public bool IsBuildingMoving()
    {
        // Only m_MovingBuildingGUID is checked, and it is set only for existing units, so placing
        // a new unit does not count as moving.
        if (m_MovingBuildingGUID == -1)
        {
            return false;
        }
        return true;
    }

    public void CheckBuildingRoadConnect()
    {
        // Rebuilds the path map before each building rechecks its road link.
        UpdateAStarPathMap();

        Dictionary<int, S_BuildingData>.Enumerator enumerator = m_BuildingData.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Buildings with x or y at -1 are not on the map and are skipped.
            if (enumerator.Current.Value.x == -1 || enumerator.Current.Value.y == -1)
            {
                continue;
            }

            Tile tile = GetTile((uint)enumerator.Current.Value.x, (uint)enumerator.Current.Value.y);
            if (tile == null)
            {
                Debug.LogError("tile == null!! " + enumerator.Current.Value.x + " " + enumerator.Current.Value.y);
                // A missing tile, layer or Building component logs an error and stops the loop, so
                // the remaining buildings are not rechecked.
                return;
            }

            GameObject layer = tile.GetLayer1();
            if (layer == null)
            {
                Debug.LogError("layer == null!! " + enumerator.Current.Value.x + " " + enumerator.Current.Value.y);
                return;
            }

            Building building = layer.GetComponent<Building>();
            if (building == null)
            {
                Debug.LogError("building == null!! " + enumerator.Current.Value.x + " " + enumerator.Current.Value.y);
                return;
            }

            building.CheckRoadConnect();
        }
    }
}
