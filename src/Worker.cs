using UnityEngine;
using TMPro;
using System;
using DG.Tweening;
using DG.Tweening.Core;

/// <summary>
/// Holds no members.
/// </summary>
public class Direction
{
    

}

/// <summary>
/// Serializable so the element array can be set in the Inspector.
/// </summary>
[System.Serializable]
public class MapExpandDeco
{
	public GameObject[] element;
}

/// <summary>
/// A builder who walks the roads while idle, goes to a building under construction or upgrade,
/// works around it until the job is finished, then leaves by its door and walks again.
/// </summary>
public class Worker : Agent
{
    private bool m_GoingToWork = false;

    public override void Init(int guid)
    {
        base.Init(guid);

        m_WorkingAnimationNames = new string[1] { "nWork" };
    }

    public override void Reset()
    {
        base.Reset();
        m_GoingToWork = false;
    }

    public override void ReachDestination()
    {
        if (m_GoingToWork)
        {
            m_GoingToWork = false;
            StartWorking(m_WorkingBuilding);
        }
        else
        {
            StartIdle();
        }
    }

    public void StartTakeWalk()
    {
        m_GoingToWork = false;

        Tile startTile = m_LocatedTile;
        if (startTile == null)
        {
            startTile = FindRandomRoadTile();
        }
        Tile endTile = FindRandomRoadTile();

        // With no road on the map the worker stays out of sight.
        if (startTile == null || endTile == null)
        {
            m_MeshRenderer.enabled = false;
            return;
        }

        m_MeshRenderer.enabled = true;
        if (startTile != endTile)
        {
            Goto(startTile, endTile, 0, false);
        }
        else
        {
            StartIdle();
        }
    }

    public void StartIdle()
    {
        m_MeshRenderer.enabled = true;

        if (m_PathNodes.Count < 2)
        {
            PlayAnimation("nIdle", eDirection.DIR_SW);
        }
        else
        {
            PlayAnimation("nIdle", m_PathNodes[m_PathNodes.Count - 2].dir);
        }

        // Idles for 5 to 14 seconds before walking again.
        CancelInvoke();
        Invoke("StartTakeWalk", UnityEngine.Random.Range(5, 15));
    }

    /// <summary>
    /// Runs to the building and starts working on arrival: from the road where the worker is, or,
    /// when it is not out on the map, out of the castle (building 0). Without a way there it starts
    /// working at once.
    /// </summary>
    public void StartGotoWorking(Building building)
    {
        if (building == null)
        {
            return;
        }
        Stop();
        m_WorkingBuilding = building;
        m_WorkingPaths = null;
        m_GoingToWork = true;

        if (building.GetDoorTile() != null && building.GetEntryTile() != null)
        {
            if (m_LocatedTile != null || m_Moving)
            {
                Goto(building, 0, true);
                return;
            }
            Building castle = m_MapManager.FindBuilding(0);
            if (castle != null && castle != building && castle.GetDoorTile() != null && castle.GetEntryTile() != null)
            {
                Goto(castle, building, 0, true);
                return;
            }
        }

        m_GoingToWork = false;
        StartWorking(building);
    }

    protected override void WorkingStep2()
    {
        base.WorkingStep2();

        // Moves on to another work spot after 3 or 4 seconds, until FinishWorking.
        CancelInvoke();
        Invoke("WorkingStep1", UnityEngine.Random.Range(3, 5));
    }

    /// <summary>
    /// The building is done: the worker leaves it by the door and goes for a walk.
    /// </summary>
    public void FinishWorking()
    {
        Building building = m_WorkingBuilding;
        Stop();
        m_GoingToWork = false;
        m_WorkingBuilding = null;
        m_WorkingPaths = null;

        Tile endTile = FindRandomRoadTile();
        if (building == null || building.GetDoorTile() == null || building.GetEntryTile() == null || endTile == null)
        {
            StartTakeWalk();
            return;
        }
        Goto(building, endTile, 0, false);
    }
}
