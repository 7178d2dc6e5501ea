/*
 * Manages the buildings placed on the map and the mode for placing a bunker's guard citizens.
 * Building records live in m_BuildingData, keyed by GUID, and are turned into scene objects by
 * reading the tile at each record's x and y. Deploy mode runs in a fixed order. EnterDeployMode
 * saves the camera zoom and calls ShowDeployInfo. ShowDeployInfo places an invisible radius
 * collider, gathers the road tiles it covers into deployTiles, and shows a guard on each one.
 * ExitDeployMode reverses these steps. Guard positions are tile indices kept in each bunker's
 * defPosIndex slots and saved through JsonSlot_Farm. FindEmptyDeployPoint picks a new position by
 * the shortest A* path whenever a bunker moves, a road is deleted, or a saved position is no
 * longer in range.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Robot;

public partial class MapManager : MonoBehaviour {

    // 建築物 GUID
    public int GenerateBuildingGUID() {
        // Returns the smallest non-negative GUID that no building uses, by gathering every
        // building's guid first.
        List<int> guidList = new List<int>();
        foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingData) {
            guidList.Add(item.Value.guid);
        }

        // 這行是關鍵所在，我認為
        guidList.Sort();

        int newGUID = 0;
        // The counter advances for each used value it reaches and stops at the first value above
        // it. For sorted {0,1,3}: 0 becomes 1, 1 becomes 2, then 2 < 3 breaks and 2 is returned.
        // An empty map returns 0.
        foreach (int guid in guidList) {
            if (newGUID < guid) {
                break;
            }

            newGUID++;
        }

        return newGUID;
    }

    // 整修物 GUID
    public int GenerateDecoGUID() {
        // Same gap search as GenerateBuildingGUID, but it only considers guids of 1000 or more. It
        // starts counting at 1000, so the result is never below 1000. For sorted {1000,1001,1005}
        // it returns 1002.
        List<int> guidList = new List<int>();
        foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingData) {
            if (item.Value.guid >= 1000) {
                guidList.Add(item.Value.guid);
            }
        }

        // 這行是關鍵所在，我認為
        guidList.Sort();

        int newGUID = 1000;
        foreach (int guid in guidList) {
            if (newGUID < guid) {
                break;
            }

            newGUID++;
        }

        return newGUID;
    }

    /// <summary>
    /// 依據建築物GUID尋找建築物
    /// </summary>
    /// <param name="GUID">建築物GUID</param>
    public Building FindBuilding(int GUID) {
        // Returns null when the GUID is unknown, when the recorded tile does not exist, or when
        // that tile has no layer-1 object. GetComponent can also give null if that object carries
        // no Building.
        if (m_BuildingData.ContainsKey(GUID)) {
            if (GetTile((uint)m_BuildingData[GUID].x, (uint)m_BuildingData[GUID].y) == null) {
                return null;
            } else {
                GameObject gameObject = GetTile((uint)m_BuildingData[GUID].x, (uint)m_BuildingData[GUID].y).GetLayer1();
                if (gameObject != null) {
                    return gameObject.GetComponent<Building>();
                } else {
                    return null;
                }
            }
        } else {
            return null;
        }
    }

    /// <summary>
    /// 取得 建築物資料
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, S_BuildingData> GetBuildingData() {
        // Hands out the live dictionary itself, so any change a caller makes alters this manager's
        // own building records.
        return m_BuildingData;
    }

    /// <summary>
    /// 取得建築物資料 by GUID
    /// </summary>
    public S_BuildingData GetBuildingData(int GUID) {
        if (m_BuildingData.ContainsKey(GUID)) {
            return m_BuildingData[GUID];
        }

        return null;
    }

    /// <summary>
    /// 取得BuildingData的複製品
    /// </summary>
    public S_BuildingData GetBuildingDataCopy(int GUID) {
        // Reads m_BuildingDataCopy rather than m_BuildingData. A missing GUID gives null.
        if (m_BuildingDataCopy.ContainsKey(GUID)) {
            return m_BuildingDataCopy[GUID];
        }

        return null;
    }

    /// <summary>
    /// 檢查是否有已建立此建築物
    /// </summary>
    /// <returns>如果有的話，回傳true</returns>
    public bool CheckHaveBuildingType(S_Unit_Tmp unitTmp) {
        // Matches by the template's unit Type, not by template ID, so any building of the same
        // type counts. Returns true on the first match and false for an empty map.
        foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingData) {
            S_Unit_Tmp temp = GameDataDB.UnitDB.GetData(item.Value.tmpID);
            if (temp.Type == unitTmp.Type) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 取得目前有多少個炮塔
    /// </summary>
    /// <returns></returns>
    public int GetTowerCount() {
        int count = 0;
        // Counts buildings whose template type is Tower by looking up each record's template.
        foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingData) {
            if (GameDataDB.UnitDB.GetData(item.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Tower) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// 取得目前已經佈置的建築物
    /// </summary>
    /// <returns></returns>
    public int GetBuildingCount() {
        return m_BuildingData.Count;
    }

    /// <summary>
    /// 取得正在移動中的建築物ID
    /// </summary>
    public int GetMovingBuildingGUID() {
        return m_MovingBuildingGUID;
    }

    public void SetMovingBuildingGUID(int buildingGUID) {
        m_MovingBuildingGUID = buildingGUID;
    }

    public void SetMovingBuilding(GameObject gameObject) {
        m_MovingBuilding = gameObject;
    }

    /// <summary>
    /// 取得正在移動中的建築物的模板ID
    /// </summary>
    public int GetMovingBuildingTempleteID() {
        return m_MovingBuildingTempleteID;
    }

    /// <summary>
    /// 取得目前正在被選取的Unit
    /// </summary>
    /// <returns></returns>
    public Unit GetOnSelectUnit() {
        return m_OnSelectUnit;
    }

    /// <summary>
    /// 設定目前正在被選取的Unit
    /// </summary>
    /// <param name="unit"></param>
    public void SetOnSelectUnit(Unit unit) {
        m_OnSelectUnit = unit;
    }

    /// <summary>
    /// 取得上次操作瓦片的序號
    /// </summary>
    public int GetLastOperateTileNo() {
        return m_LastOperateTileNo;
    }

    /// <summary>
    /// 設定最後操作瓦片的序號
    /// </summary>
    public void SetLastOperateTileNo(int no) {
        m_LastOperateTileNo = no;
    }

    /// <summary>
    /// 建築物移動
    /// </summary>
    public void BuildingMove(Building building, uint x, uint y) {
        // The old tile is cleared first. The building's existing GUID and template GUID are then
        // passed to PlaceUnit, so the move keeps the same GUID instead of generating a new one.
        building.LocatedTile.Clear(true);
        PlaceUnit(building.m_GUID, building.m_BuildingTemplete.GUID, x, y);
    }

    /// <summary>
    /// 取消之前所選取的Unit
    /// </summary>
    public void DeSelectSelectingUnit() {
        // Only the located tile is deselected. m_OnSelectUnit itself keeps its value.
        Unit t = GetOnSelectUnit();
        if (t != null) {
            t.LocatedTile.DeSelect();
        }
    }

    /// <summary>
    /// 在設定區找到一個好擺放的地方
    /// </summary>
    /// <returns></returns>
    public S_coor FindDefaultLocation() {
        // Searches outward in square rings around the tile under the camera and returns the first
        // tile where CanPlacement succeeds. If no tile passes within eight rings, it returns the
        // start tile whether or not that tile is free.
        S_coor tempret = new S_coor();

        // 先以攝影機中心點所在的瓦片當作中心點開始向外尋找
        S_coor index=FindCameraCenterTile();
        uint startCol = (uint)index.x;
        uint startRow = (uint)index.y;

        uint currentCol;
        uint currentRow;

        bool findFree = false;
        currentCol = startCol;
        currentRow = startRow;

        // Ring l starts at (startCol+l, startRow+l) and walks 2l+1 steps up, left, down and right,
        // checking each tile it steps onto. With start (c,r), ring 0 checks (c,r-1), (c-1,r-1),
        // (c-1,r) and (c,r). Ring 1 covers the border of columns c-2..c+1 and rows r-2..r+1.
        for (int l = 0; l < 8; l++) {
            currentCol = startCol + (uint)l;
            currentRow = startRow + (uint)l;

            // 上
            for (int i = 1; i < l * 2 + 2; i++) {
                currentRow--;
                findFree = CanPlacement(TileIndex(currentCol, currentRow), false);
                if (findFree) {
                    break;
                }
            }

            if (findFree) {
                break;
            }

            // 左
            for (int i = 1; i < l * 2 + 2; i++) {
                currentCol--;
                findFree = CanPlacement(TileIndex(currentCol, currentRow), false);
                if (findFree) {
                    break;
                }
            }

            if (findFree) {
                break;
            }

            // 下
            for (int i = 1; i < l * 2 + 2; i++) {
                currentRow++;
                findFree = CanPlacement(TileIndex(currentCol, currentRow), false);
                if (findFree) {
                    break;
                }
            }

            if (findFree) {
                break;
            }

            // 右
            for (int i = 1; i < l * 2 + 2; i++) {
                currentCol++;
                findFree = CanPlacement(TileIndex(currentCol, currentRow), false);
                if (findFree) {
                    break;
                }
            }

            if (findFree) {
                break;
            }
        }

        // The loops leave currentCol and currentRow on the last tile they tried, so they are reset
        // to the start when nothing was found.
        if (!findFree) {
            currentCol = startCol;
            currentRow = startRow;
        }

        tempret.x = (int)currentCol;
        tempret.y = (int)currentRow;

        return tempret;
    }

    /// <summary>
    /// 尋找攝影機中心瓦片
    /// </summary>
    /// <returns></returns>
    private S_coor FindCameraCenterTile()
    {
        //固定座標值改為螢幕為主
        Vector3[] coordAry = new Vector3[5];
        // The screen centre is tried first, then four points set in from the corners. The first of
        // these that hits a BaseTile collider decides the tile.
        coordAry[0] = new Vector3((Screen.width / 2), (Screen.height / 2), 0);
        coordAry[1] = new Vector3(Screen.width - 102, Screen.height - 76, 0);
        coordAry[2] = new Vector3(102, Screen.height - 76, 0);
        coordAry[3] = new Vector3(102, 76, 0);
        coordAry[4] = new Vector3(Screen.width - 102, 76, 0);

        Collider2D hitCollider = null;
        for (int i=0;i<5;i++)
        {
            Vector3 world_o;
            world_o = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(coordAry[i]);

            // The world point is floored to whole units before the 2D overlap test, which only
            // looks at the BaseTile layer.
            hitCollider = Physics2D.OverlapPoint(new Vector2(Mathf.FloorToInt(world_o.x), Mathf.FloorToInt(world_o.y)), 1 << LayerMask.NameToLayer("BaseTile"));
            
            if (hitCollider!=null)
            {
                break;
            }
        }

        int index_x;
        int index_y;

        if(hitCollider==null)
        {
            // Fixed fallback tile used when none of the five screen points lands on a base tile.
            index_x = 31;
            index_y = 15;
        }
        else
        {
            // The tile index is read from the hit object's name with its first four characters
            // skipped. The rest must be all digits, or Convert.ToUInt32 throws. For example, a
            // name ending in "517" after those four characters gives index 517.
            uint tileIndex = Convert.ToUInt32(hitCollider.gameObject.transform.name.Substring(4, hitCollider.gameObject.transform.name.Length - 4));
            index_x = (int)TileX(tileIndex);
            index_y = (int)TileY(tileIndex);
        }

        S_coor t = new S_coor();
        t.x = index_x;
        t.y = index_y;

        return t;
    }

    /// <summary>
    /// 城堡升級結束
    /// </summary>
    public void OnCastleUpgradeComplete() {
        // Barrack and build-new slots are refreshed only if those panels are currently shown.
        if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy == true) {
            Singleton<GUIBarrack>.instance.RefreshSlot();
        }

        if (Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy == true) {
            Singleton<GUIBuildNew>.instance.RefreshSlotAll();
        }

        GUIHUD.instance.UpdateUnbuildBuildingCount();

        m_AgentManager.OnCastleUpgradeComplete();

        // The current castle level is taken as already raised. At level 3 this reports "Castle2"
        // as completed and "Castle3" as begun.
        Project2App.instance.m_TalkingDataManager.OnMissionCompleted("Castle" + (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1).ToString());
        Project2App.instance.m_TalkingDataManager.OnMissionBegin("Castle" + Project2App.instance.roleSystem.GetRoleData().GetCastleLv().ToString());
    }

    /// <summary>
    /// Rebuilds m_CastleDoor and m_CastleEntry as parallel lists, so entry k belongs to door k. The
    /// castle comes from the player's own data in SINGLE mode and from the visited host's data
    /// otherwise.
    /// </summary>
    public void GetCastleDoorAndEntry() {
        m_CastleDoor.Clear();
        m_CastleEntry.Clear();

        S_BuildingData castleData;

        // 主鏡
        if (m_GameMode == ENUM_GameMode.SINGLE) {
            castleData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
        // 訪問
        } else {
            castleData = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Castle();
        }

        int castleX = castleData.x;
        int castleY = castleData.y;

        // Each of the four blocks tries three door tiles two apart along one side of the castle,
        // with the entry two tiles further out. For a castle at (20,20), this first side has doors
        // (20,20), (18,20) and (16,20) with entries at y=22.
        for (int i = 0; i < 3; i++) {
            int doorX = castleX - (i * 2);
            int doorY = castleY;

            Tile door = Project2App.instance.mapManager.GetTile((uint)doorX, (uint)doorY);

            int entryX = doorX;
            int entryY = doorY + 2;

            Tile entry = Project2App.instance.mapManager.GetTile((uint)entryX, (uint)entryY);

            // A pair is kept only when its entry tile exists and is a road. The door tile is added
            // even if GetTile returned null for it.
            if (entry != null) {
                if (entry.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road) {
                    m_CastleDoor.Add(door);
                    m_CastleEntry.Add(entry);
                }
            }
        }

        // West side. For a castle at (20,20): doors at x=16, y=20, 18 and 16, with entries at
        // x=14.
        for (int i = 0; i < 3; i++) {
            int doorX = castleX - 4;
            int doorY = castleY - (i * 2);

            Tile door = Project2App.instance.mapManager.GetTile((uint)doorX, (uint)doorY);

            int entryX = doorX - 2;
            int entryY = doorY;

            Tile entry = Project2App.instance.mapManager.GetTile((uint)entryX, (uint)entryY);

            if (entry != null) {
                if (entry.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road) {
                    m_CastleDoor.Add(door);
                    m_CastleEntry.Add(entry);
                }
            }
        }

        // For a castle at (20,20): doors at y=16, x=20, 18 and 16, with entries at y=14.
        for (int i = 0; i < 3; i++) {
            int doorX = castleX - (i * 2);
            int doorY = castleY - 4;

            Tile door = Project2App.instance.mapManager.GetTile((uint)doorX, (uint)doorY);

            int entryX = doorX;
            int entryY = doorY - 2;

            Tile entry = Project2App.instance.mapManager.GetTile((uint)entryX, (uint)entryY);

            if (entry != null) {
                if (entry.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road) {
                    m_CastleDoor.Add(door);
                    m_CastleEntry.Add(entry);
                }
            }
        }

        // For a castle at (20,20): doors at x=20, y=20, 18 and 16, with entries at x=22.
        for (int i = 0; i < 3; i++) {
            int doorX = castleX;
            int doorY = castleY - (i * 2);

            Tile door = Project2App.instance.mapManager.GetTile((uint)doorX, (uint)doorY);

            int entryX = doorX + 2;
            int entryY = doorY;

            Tile entry = Project2App.instance.mapManager.GetTile((uint)entryX, (uint)entryY);

            if (entry != null) {
                if (entry.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road) {
                    m_CastleDoor.Add(door);
                    m_CastleEntry.Add(entry);
                }
            }
        }
    }

    /// <summary>
    /// Turns off tower range display, hides the HUD and switches agents into deploy mode before
    /// ShowDeployInfo builds the deploy view for unitGUID.
    /// </summary>
    public void EnterDeployMode(int unitGUID, bool alreadyInMode) {
        m_DeployMode = true;

        // 關閉炮塔攻擊範圍顯示
        m_UnitManager.ShowTowerAttackRange(false);

        m_UnitManager.ShowBunkerDeployInfo(unitGUID);

        Singleton<GUIBuilding>.instance.m_DeployButtonText.text = GameDataDB.StrID(1024);
        Singleton<GUIBuilding>.instance.m_DeployButtonText.GetComponent<MitShadowText>().UpdateFont();

        // 關閉HUD
        GUIHUD.instance.DisableHUDForDeploy();

        // 部署市民模式
        m_AgentManager.EnterDeployMode();

        // 如果已經在佈兵模式了，則不需要記錄鏡頭倍速
        if (alreadyInMode == false) {
            // ShowDeployInfo zooms the camera to 1.5. Saving the zoom again while already in
            // deploy mode would store that deploy zoom, and exit could then never restore the
            // earlier view.
            m_CameraZoomFactorBeforeDeploy = Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
        }

        ShowDeployInfo(unitGUID);

        Singleton<GUIBuilding>.instance.SwitchGuardButton(false);
    }

    public void ExitDeployMode() {
        // HideDeployInfo must run before ClearDeployInfo. It needs operateBunkerGUID and the
        // still-filled deployTiles to remove guards and switch off markers. Clearing first would
        // leave the markers active.
        HideDeployInfo();
        ClearDeployInfo();

        // 開啟HUD
        GUIHUD.instance.EnableHUDForDeploy();

        m_UnitManager.HideBunkerDeployInfo(operateBunkerGUID);

        // 隱藏炮塔攻擊範圍顯示
        m_UnitManager.HideTowerAttackRange();

        Singleton<GUIBuilding>.instance.m_DeployButtonText.text = GameDataDB.StrID(1014);
        Singleton<GUIBuilding>.instance.m_DeployButtonText.GetComponent<MitShadowText>().UpdateFont();

        m_AgentManager.ExitDeployMode();

        deployCitizens.Clear();

        // 回到進入佈兵前的鏡頭倍速
        Mit2DCamera.ZoomTo(m_CameraZoomFactorBeforeDeploy, 0.5f);

        m_DeployMode = false;

        Singleton<GUIBuilding>.instance.SwitchGuardButton(true);
    }

    public bool IsDeployMode() {
        return m_DeployMode;
    }

    public void ShowDeployInfo(int unitGUID) {
        // Resets any pending drag state from the previous deploy session.
        mouseDownCitizenButton = null;
        mouseDownTime = 0.0f;
        m_DragingBunkerCitizen = false;

        // 操作中
        operateBunkerGUID = unitGUID;

        m_TileSelector.SetActive(false);
        // The order matters here. GetDeployPoint tests tiles against the radius collider that
        // SetRadiusIndicator positions. ShowDeployPoint then relies on both deployTiles and
        // operateBunkerGUID.
        SetRadiusIndicator(unitGUID);
        GetDeployPoint();
        ShowDeployPoint();

        // 縮小鏡頭倍率
        Mit2DCamera.ZoomTo(1.5f, 0.5f);
        Mit2DCamera.MoveToBuilding(unitGUID, null);
    }

    public void HideDeployInfo() {
        // The tile selector comes back only when hold-deploy mode is off.
        if (m_HoldDeployMode == false) {
            m_TileSelector.SetActive(true);
        }

        // 尋求所有駐紮點的資料
        S_BuildingData data;

        // 主鏡
        if (m_GameMode == ENUM_GameMode.SINGLE) {
            data = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
        // 訪問
        } else {
            data = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[operateBunkerGUID];
        }

        // 把駐紮點的市民還原
        for (int i = 0; i < 3; i++) {
            // 建築物還有存在 且駐紮點上有駐守隊員
            if (data.bunker.citizenGUID[i] != -1 && data.bunker.defPosIndex[i] != -1) {
                Transform transform = (GetTile((uint)data.bunker.defPosIndex[i]).transform.Find("DeployMarker(Clone)/Guard" + data.bunker.citizenGUID[i]));

                // 可能會獲取失敗=
                if (transform == null) {
                    // 把駐兵點先改掉
                    data.bunker.defPosIndex[i] = -1;

                    // 檢查防衛兵座標
                    Singleton<GUIBuilding>.instance.CheckGuardPos();
                } else {
                    GameObject.Destroy(transform.gameObject);
                }
            }
        }

        // Operate GUID and slot are reset to -1 to mark that no bunker is being edited.
        operateBunkerGUID = -1;
        operateBunkerSlot = -1;

        // 關閉所有駐紮點標識
        for (int i = 0; i < deployTiles.Count; i++) {
            deployTiles[i].GetDeployMarker().SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing for an unknown GUID. Otherwise it centres the indicator above the building by
    /// half its SpaceY times 48; SpaceY 4 gives an offset of 4/2*48 = 96. The renderer is turned
    /// off, but the Collider2D stays usable for GetDeployPoint's overlap tests.
    /// </summary>
    public void SetRadiusIndicator(int unitGUID) {
        if (m_BuildingData.ContainsKey(unitGUID)) {
            // 取得建築物
            GameObject building = GetTile((uint)m_BuildingData[unitGUID].x, (uint)m_BuildingData[unitGUID].y).GetLayer1();
            int offsetY = (int)(GameDataDB.UnitDB.GetData(m_BuildingData[unitGUID].tmpID).SpaceY / 2.0f * 48.0f);

            // 開啟圈圈
            m_RadiusIndicator.SetActive(true);
            m_RadiusIndicator.transform.position = new Vector3(building.transform.position.x, building.transform.position.y + offsetY, m_RadiusIndicator.transform.position.z);
            m_RadiusIndicator.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);

            // 改變顏色
            m_RadiusIndicator.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);

            // 關閉表現
            m_RadiusIndicator.GetComponent<Renderer>().enabled = false;
        }
    }

    public void ClearDeployInfo() {
        m_RadiusIndicator.SetActive(false);
        deployTiles.Clear();
    }

    /// <summary>
    /// Refills deployTiles with every road tile whose test point falls inside the radius
    /// indicator's collider. SetRadiusIndicator must have placed the indicator first.
    /// </summary>
    public void GetDeployPoint() {
        deployTiles.Clear();
        foreach (KeyValuePair<int, S_RoadData> item in m_RoadData) {
            // 偵測圈圈所碰觸到的所有瓦片的右上方的中心點 每一個瓦片需要偵測4次
            for (int y = 0; y < 2; y++) {
                // Each road record is checked as a 2x2 block: (x,y), (x-1,y), (x,y-1) and
                // (x-1,y-1).
                for (int x = 0; x < 2; x++) {
                    // 瓦片
                    Tile tile = GetTile(TileIndex((uint)(item.Value.x - x), (uint)(item.Value.y - y)));

                    // 偵測點 右上方的中心點
                    Vector2 point = new Vector2(tile.gameObject.transform.position.x, tile.gameObject.transform.position.y);
                    // The test point is 24 units above the tile's position.
                    point.y += 24;
                    if (m_RadiusIndicator.GetComponent<Collider2D>().OverlapPoint(point)) {
                        deployTiles.Add(tile);
                    }
                }
            }
        }
    }

    public void ShowDeployPoint() {
        // Each marker is shown in plain white with its polygon collider enabled, so 2D physics
        // queries can hit it.
        foreach (Tile item in deployTiles) {
                GameObject marker = item.GetDeployMarker();

                marker.SetActive(true);

                marker.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                marker.GetComponent<PolygonCollider2D>().enabled = true;
        }

        // 顯示所有的駐紮點
        S_BuildingData data;

        // 主鏡
        if (m_GameMode == ENUM_GameMode.SINGLE) {
            data = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
        } else {
            data = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[operateBunkerGUID];
        }

        // Slots without a citizen are skipped. A citizen whose saved tile is still in range is
        // shown there.
        for (int i = 0; i < 3; i++) {
            if (data.bunker.citizenGUID[i] != -1) {
                bool find = false;

                for (int j = 0; j < deployTiles.Count; j++) {
                    // 找到之前防守的點
                    if (deployTiles[j].GetIndex() == data.bunker.defPosIndex[i]) {
                        CreateGuard(data, i, deployTiles[j]);
                        find = true;
                        break;
                    }
                }

                if (find == false) {
                    // A -1 result raises the message box, and since -1 matches no tile index,
                    // nothing is saved or created for that slot. A found index is written to
                    // m_BuildingData before the next slot is handled. IsGuardOnTile reads
                    // m_BuildingData, so a later slot will not pick the same tile.
                    int index = FindEmptyDeployPoint(operateBunkerGUID);
                    if(index == -1)
                    {
                        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1720), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
                    }
                    for (int j = 0; j < deployTiles.Count; j++) {
                        // 找到之前防守方位
                        if (deployTiles[j].GetIndex() == index) {
                            m_BuildingData[operateBunkerGUID].bunker.defPosIndex[i] = index;
                            JsonSlot_Farm.SetBunkerDefPos(operateBunkerGUID, i, index);
                            CreateGuard(data, i, deployTiles[j]);
                            break;
                        }
                    }
                }
            }
        }
    }

    // 拉起時顯示正在被拖曳的市民
    public void CreateDragedCitizen(int GUID) {
        // Builds the preview shown while a citizen is dragged. It stops quietly if the citizen
        // data, its template or its temp data is missing, and logs an error if the prefab is not
        // preloaded.
        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[GUID];

        if (citizenData == null) {
            return;
        }

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

        if (citizenTmp == null) {
            return;
        }

        // 内存数据不存在
        if (Project2App.instance.roleSystem.GetRoleData().tempCitizenData[GUID] == null) {
            return;
        }

        // Preloaded agent prefabs are looked up by "B_" plus the template's ResID.
        string resCitizenID = "B_" + citizenTmp.ResID;

        GameObject movingCitizen = m_AgentManager.PreLoadedAgentPrefab[resCitizenID];
        if (movingCitizen == null) {
            Debug.LogError("找不到角色資源: " + resCitizenID);
            return;
        }

        dragedCitizen = GameObject.Instantiate(movingCitizen);

        Citizen CitizenCC = dragedCitizen.GetComponent<Citizen>();
        CitizenCC.Init(GUID);
        CitizenCC.Show();

        // The preview is parented to the tk2d camera at local zero.
        dragedCitizen.transform.parent = m_tk2dCamera.transform;
        dragedCitizen.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        dragedCitizen.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        // PutCitizenOnDeployPoint later clones this object for each guard it places.
        dragedCitizen.name = "DragedMember" + GUID.ToString();

        // 播放idle動畫
        dragedCitizen.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");

        CitizenCC.attackRangeCollider.SetActive(true);

        // 因為不需要Fow效果
        GameObject.Destroy(CitizenCC);
    }

    // 把Citizen放在佈兵點上
    private void PutCitizenOnDeployPoint(int index) {
        S_BuildingData data = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];

        // 找看看這個定兵位之前是否有佈兵了，如果有則把佈兵點淨空
        for (int i = 0; i < 3; i++) {
            // 建築物還有存在 且駐紮點上有駐守隊員
            if (data.bunker.citizenGUID[i] != -1 && data.bunker.defPosIndex[i] == deployTiles[index].GetIndex()) {
                GameObject oldGuard = GetTile((uint)data.bunker.defPosIndex[i]).transform.Find("DeployMarker(Clone)/Guard" + data.bunker.citizenGUID[i]).gameObject;
                // 正在移動的雇傭兵為活著的隊友時，之前的雇傭兵移動到相同的駐守點
                if (m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot] != -1) {
                    // 將佈兵的物件拆掉
                    oldGuard.transform.parent = GetTile((uint)m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot]).GetDeployMarker().transform;
                    oldGuard.transform.localPosition = new Vector3(0.0f, -66.0f, -0.001f);
                    oldGuard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                } else {
                    // 否則直接刪掉
                    GameObject.Destroy(oldGuard);
                    deployCitizens.Remove(oldGuard);
                }

                // The other slot receives the dragged slot's old position, which may be -1. This
                // must happen before that position is overwritten below, or both slots would end
                // up on the target tile.
                m_BuildingData[operateBunkerGUID].bunker.defPosIndex[i] = m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot];
                JsonSlot_Farm.SetBunkerDefPos(operateBunkerGUID, i, m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot]);
            }
        }

        // 替換新的位置
        GameObject newGuard = GameObject.Instantiate(dragedCitizen);
        newGuard.name = "Guard" + data.bunker.citizenGUID[operateBunkerSlot];
        newGuard.transform.parent = deployTiles[index].GetDeployMarker().transform;
        newGuard.transform.localPosition = new Vector3(0.0f, 0.0f, -0.001f);
        newGuard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // The clone keeps the dragged preview's world x and y, and its z comes from GetBuildingZ
        // for that y.
        newGuard.transform.position = new Vector3(dragedCitizen.transform.position.x, dragedCitizen.transform.position.y, GetBuildingZ(dragedCitizen.transform.position.y, 1));
        newGuard.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");

        // 紀錄剛剛配置的市民
        newGuardObject = newGuard;

        deployCitizens.Add(newGuard);

        // 替換成圈圈
        S_TempCitizenData tempData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[data.bunker.citizenGUID[operateBunkerSlot]];

        GameObject attackRangeCollider = newGuard.transform.Find("AP_Feet/AttackRangeCollider").gameObject;
        attackRangeCollider.SetActive(true);    // 啟用攻擊範圍碰撞
        attackRangeCollider.transform.localPosition = new Vector3(attackRangeCollider.transform.localPosition.x, attackRangeCollider.transform.localPosition.y, 0.0001f);
        // The attack-range circle is scaled by attackRange / 8. An attackRange of 16 gives a scale
        // of 2.
        attackRangeCollider.transform.localScale = new Vector3((float)tempData.citizenAttr.final.attackRange / 8.0f, (float)tempData.citizenAttr.final.attackRange / 8.0f, 1.0f);

        // 存檔
        m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot] = (int)deployTiles[index].GetIndex();
        // The slot's new tile index is stored in memory and saved through JsonSlot_Farm.
        JsonSlot_Farm.SetBunkerDefPos(operateBunkerGUID, operateBunkerSlot, (int)deployTiles[index].GetIndex());

        // The temporary guard object is destroyed and dropped from deployCitizens now that the
        // real guard exists.
        GameObject.Destroy(tempGuardObject);

        deployCitizens.Remove(tempGuardObject);

        Singleton<GUIBuilding>.instance.CheckGuardPos();
    }

    /// <summary>
    /// 尋找空閒的佈兵點
    /// </summary>
    public int FindEmptyDeployPoint(int bunkerGUID) {
        // Returns the tile index of the free, reachable deploy tile with the shortest A* path to
        // the bunker, or -1 if there is none.
        int ret = -1;

        List<Tile> allDeployPoint = new List<Tile>();
        allDeployPoint = GetAllDeployPoint(bunkerGUID);

        // 取得建築物資料
        S_BuildingData data;

        // 主鏡
        if (m_GameMode == ENUM_GameMode.SINGLE) {
            data = Project2App.instance.roleSystem.GetRoleData().buildingData[bunkerGUID];
            // 訪問
        } else {
            data = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[bunkerGUID];
        }

        if (data == null) {
            Debug.LogError("buildingData is null!");
            return ret;
        }

        // UpdateAStarMapData is called with 0 before the path searches and with 1 after them, so
        // the bunker's map data is only changed for the duration of the search.
        UpdateAStarMapData(data.tmpID, data.x, data.y, 0);

        int minStep = 99999;

        for (int i = 0; i < allDeployPoint.Count; i++) {
            // 檢查是否已被使用
            if (IsGuardOnTile((int)allDeployPoint[i].GetIndex(), -1) == false) {
                // 檢查是否可達
                if (AStarFindPath((int)allDeployPoint[i].GetX(), (int)allDeployPoint[i].GetY(), data.x, data.y, true) == true) {
                    // Steps are path nodes minus one. Paths of 5 and 3 nodes give 4 and 2 steps,
                    // and the second wins. On a tie, the earlier tile in the list is kept.
                    int currentStep = m_AStarPath.Count - 1;

                    if (currentStep < minStep) {
                        minStep = currentStep;
                        ret = (int)allDeployPoint[i].GetIndex();
                    }
                }
            }
        }

        UpdateAStarMapData(data.tmpID, data.x, data.y, 1);

        // 清除
        radiusIndicatorForCD.SetActive(false);

        if (ret == -1) {
            Debug.LogWarning("找不到可用的佈兵點!");
        }

        // 回傳
        return ret;
    }

    /// <summary>
    /// Works like GetDeployPoint but uses its own lazily created clone of the radius indicator and
    /// returns a new list. This leaves m_RadiusIndicator and deployTiles, which the deploy view
    /// relies on, untouched. An unknown bunker GUID returns null.
    /// </summary>
    public List<Tile> GetAllDeployPoint(int bunkerGUID) {
        if (m_BuildingData.ContainsKey(bunkerGUID) == false) {
            return null;
        }

        List<Tile> allDeployPoint = new List<Tile>();

        if (radiusIndicatorForCD == null) {
            radiusIndicatorForCD = UnityEngine.Object.Instantiate(m_RadiusIndicator);
        }

        GameObject building = GetTile((uint)m_BuildingData[bunkerGUID].x, (uint)m_BuildingData[bunkerGUID].y).GetLayer1();
        int offsetY = (int)(GameDataDB.UnitDB.GetData(m_BuildingData[bunkerGUID].tmpID).SpaceY / 2.0f * 48.0f);

        // 開啟圈圈
        radiusIndicatorForCD.SetActive(true);
        // The clone takes its z from m_RadiusIndicator and uses the same SpaceY-based offset and
        // 0.75 scale, so both circles cover the same tiles.
        radiusIndicatorForCD.transform.position = new Vector3(building.transform.position.x, building.transform.position.y + offsetY, m_RadiusIndicator.transform.position.z);
        radiusIndicatorForCD.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);

        // 關閉表現
        radiusIndicatorForCD.GetComponent<Renderer>().enabled = false;

        foreach (KeyValuePair<int, S_RoadData> item in m_RoadData) {
            // 偵測圈圈所碰觸到的所有瓦片的右上方的中心點 每一個瓦片需要偵測4次
            for (int y = 0; y < 2; y++) {
                for (int x = 0; x < 2; x++) {
                    // 瓦片
                    Tile tile = GetTile(TileIndex((uint)(item.Value.x - x), (uint)(item.Value.y - y)));

                    // 偵測點 右上方的中心點
                    Vector2 point = tile.gameObject.transform.position;
                    point.y += 24;
                    if (radiusIndicatorForCD.GetComponent<Collider2D>().OverlapPoint(point)) {
                        allDeployPoint.Add(tile);
                    }
                }
            }
        }

        return allDeployPoint;
    }

    // 檢查該tile是否已被防禦者占據
    private bool IsGuardOnTile(int tileIndex, int excludeBunker) {
        bool find = false;
        foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingData) {
            // 略過自己
            if (item.Value.guid == excludeBunker) {
                continue;
            }

            if (GameDataDB.UnitDB.GetData(item.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Bunker) {
                for (int i = 0; i < 3; i++) {
                    if (item.Value.bunker.citizenGUID[i] != -1 && item.Value.bunker.defPosIndex[i] == tileIndex) {
                        find = true;
                        break;
                    }
                }

                if (find == true) {
                    break;
                }
            }
        }

        return find;
    }

    /// <summary>
    /// oldPos is the bunker's tile index before the move. Nothing happens if that index has not
    /// changed.
    /// </summary>
    public void OnBunkerMove(int bunkerGUID, int oldPos) {
        // 取得建築物資料
        S_BuildingData data;

        // 主鏡
        if (m_GameMode == ENUM_GameMode.SINGLE) {
            data = Project2App.instance.roleSystem.GetRoleData().buildingData[bunkerGUID];
            // 訪問
        } else {
            data = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[bunkerGUID];
        }

        if (data == null) {
            Debug.LogError("buildingData is null!");
            return;
        }

        Tile tile = GetTile((uint)data.x, (uint)data.y);

        if (tile == null) {
            Debug.LogError("buildingTile is null!");
            return;
        }

        // 位置沒變
        if (tile.GetIndex() == oldPos) {
            return;
        }

        // 尋找新的佈兵位置
        List<Tile> allDeployPoint = new List<Tile>();
        allDeployPoint = GetAllDeployPoint(bunkerGUID);

        for (int i = 0; i < 3; i++) {
            // 建築物還有存在 且駐紮點上有駐守隊員
            if (data.bunker.citizenGUID[i] != -1) {
                // 之前的佈兵點存在時，依原本的相對位置尋找
                if (data.bunker.defPosIndex[i] != -1) {
                    bool find = false;

                    // 差距的量
                    int index = oldPos - data.bunker.defPosIndex[i];

                    // 正常狀況下的尋找
                    foreach (Tile item in allDeployPoint) {
                        // 新位置在差距的點上
                        if ((int)(tile.GetIndex() - item.GetIndex()) == index) {
                            // 此tile沒有其他定兵
                            if (IsGuardOnTile((int)item.GetIndex(), -1) == false) {
                                m_BuildingData[bunkerGUID].bunker.defPosIndex[i] = (int)item.GetIndex();
                                JsonSlot_Farm.SetBunkerDefPos(bunkerGUID, i, (int)item.GetIndex());

                                find = true;
                                break;
                            }
                        }
                    }

                    // 尋找空閒的佈兵點
                    if (find == false) {
                        int index2 = FindEmptyDeployPoint(bunkerGUID);
                        m_BuildingData[bunkerGUID].bunker.defPosIndex[i] = index2;
                        JsonSlot_Farm.SetBunkerDefPos(bunkerGUID, i, index2);
                    }
                } else {    // 尋找空閒的佈兵點
                    // A guard with no previous position gets the nearest free deploy point.
                    int index = FindEmptyDeployPoint(bunkerGUID);
                    m_BuildingData[bunkerGUID].bunker.defPosIndex[i] = index;
                    JsonSlot_Farm.SetBunkerDefPos(bunkerGUID, i, index);
                }
            }
        }

        // 檢查防衛兵座標
        Singleton<GUIBuilding>.instance.CheckGuardPos();
    }

    /// <summary>
    /// Moves every guard standing on the 2x2 tiles of the deleted road to a new point chosen by
    /// FindEmptyDeployPoint.
    /// </summary>
    public void BunkerOnRoadDelete(int roadTileIndex) {
        // 取得道路2x2
        int roadTileX = (int)TileX((uint)roadTileIndex);
        int roadTileY = (int)TileY((uint)roadTileIndex);

        // 偵測道路2x2上的所有市民
        for (int y = 0; y < 2; y++) {
            for (int x = 0; x < 2; x++) {
                int tileIndex = (int)TileIndex((uint)(roadTileX - x), (uint)(roadTileY - y));

                // Only the position array inside an entry is written, never the dictionary itself,
                // so this foreach over m_BuildingData stays valid.
                foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingData) {
                    bool find = false;

                    if (GameDataDB.UnitDB.GetData(item.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Bunker) {
                        for (int i = 0; i < 3; i++) {
                            if (item.Value.bunker.citizenGUID[i] != -1 && item.Value.bunker.defPosIndex[i] == tileIndex) {
                                // 尋找新的定兵點
                                int index2 = FindEmptyDeployPoint(item.Value.guid);
                                m_BuildingData[item.Value.guid].bunker.defPosIndex[i] = index2;
                                JsonSlot_Farm.SetBunkerDefPos(item.Value.guid, i, index2);
                                find = true;

                                break;
                            }
                        }

                        // 已經尋找完這棟建築物了
                        if (find == true) {
                            break;
                        }
                    }
                }
            }
        }
    }
}
