/*
 * Runs map-wide operations over the building data held by MapManager. These show or hide the
 * deploy points of other bunkers, shift bunker defense slots after a map expansion, show or hide
 * tower attack ranges, and test whether the mouse is over a resource icon. Each method looks up a
 * unit's type in UnitDB and reaches its Building through the tile at its stored x and y.
 * Initialize must run before any of them, because it sets the map manager they read.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

public class UnitManager : MonoBehaviour
{
    private MapManager m_MapManager;

    public void Start()
    {
    }

    public void Initialize()
    {
        m_MapManager = Project2App.instance.mapManager;
    }

    // 顯示其他碉堡的部署點
    public void ShowBunkerDeployInfo(int unitGUID)
    {
        // Skips the unit given by unitGUID and any disabled building; each other bunker computes
        // its deploy points before showing them.
        foreach (KeyValuePair<int, S_BuildingData> pair in m_MapManager.GetBuildingData())
        {
            if (GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Bunker
                && pair.Value.guid != unitGUID
                && pair.Value.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
            {
                Building building = m_MapManager.GetTile((uint)pair.Value.x, (uint)pair.Value.y).GetLayer1().GetComponent<Building>();
                building.GetDeployPoint();
                building.ShowDeployPoint();
            }
        }
    }

    // 隱藏其他碉堡的部署點
    public void HideBunkerDeployInfo(int unitGUID)
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_MapManager.GetBuildingData())
        {
            if (GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Bunker
                && pair.Value.guid != unitGUID
                && pair.Value.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
            {
                Building building = m_MapManager.GetTile((uint)pair.Value.x, (uint)pair.Value.y).GetLayer1().GetComponent<Building>();
                // Hiding comes before clearing, the reverse of the order used when showing.
                building.HideDeployPoint();
                building.ClearDeployPoint();
            }
        }
    }

    // 地圖擴張後修正碉堡的部署位置
    public void UpdateBunkerDeployIndexForMapExpand()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_MapManager.GetBuildingData())
        {
            if (GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                // Each bunker has three citizen slots, and only slots holding a citizen (GUID not
                // -1) are shifted, so index 10 becomes 138.
                for (int i = 0; i < 3; i++)
                {
                    if (pair.Value.bunker.citizenGUID[i] != -1)
                    {
                        pair.Value.bunker.defPosIndex[i] += 128;
                    }
                }
            }
        }
    }

    // 顯示箭塔的攻擊範圍
    public void ShowTowerAttackRange(bool highLight)
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_MapManager.GetBuildingData())
        {
            if (GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Tower)
            {
                // highLight is passed unchanged to every tower.
                m_MapManager.GetTile((uint)pair.Value.x, (uint)pair.Value.y).GetLayer1().GetComponent<Building>().ShowAttackRangeCollider(highLight);
            }
        }
    }

    // 隱藏箭塔的攻擊範圍
    public void HideTowerAttackRange()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_MapManager.GetBuildingData())
        {
            if (GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type == ENUM_UnitType.ENUM_UnitType_Tower)
            {
                m_MapManager.GetTile((uint)pair.Value.x, (uint)pair.Value.y).GetLayer1().GetComponent<Building>().HideAttackRangeCollider();
            }
        }
    }

    // 滑鼠是否點在資源圖示上
    public bool IsOnResourceIcon()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_MapManager.GetBuildingData())
        {
            if (C_RoleDataEx.IsBizBuildingUnit(GameDataDB.UnitDB.GetData(pair.Value.tmpID).Type))
            {
                Building building = m_MapManager.GetTile((uint)pair.Value.x, (uint)pair.Value.y).GetLayer1().GetComponent<Building>();
                // Only buildings whose resource icon is active in the hierarchy are tested, and
                // the null check skips tiles whose layer holds no Building.
                if (building != null && building.ResourceIconCollider.gameObject.activeInHierarchy)
                {
                    // A ray from the main camera through the mouse position is cast against the
                    // icon's collider with no distance limit. The first hit returns true; false
                    // comes only when no icon is hit or there are no buildings.
                    Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (building.ResourceIconCollider.Raycast(ray, out hit, Mathf.Infinity))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
