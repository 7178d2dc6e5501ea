/*
 * Runs a wandering hireable agent that walks between random road tiles, idles, and carries a
 * clickable hire icon. Clicking the icon shows an introductory dialogue once and saves that it was
 * shown; the guest mercenary panel then opens with the role's visitor data. SetHire sends the
 * agent to FindBuilding(0) and SetGiveUp sends it to the teleport point, and in both cases
 * ReachDestination hands it to the agent manager's DestroyRonin. No lifetime timer is scheduled
 * here, so the agent leaves only when Exit or HireToCastle runs.
 */
using System;
using UnityEngine;
using Robot;

public class Ronin : Agent
{
    private ENUM_RoninState m_State;
    public ENUM_RoninState State
    {
        get
        {
            return m_State;
        }
    }
    private float m_InitTime;

    private GameObject m_HireIcon;
    public GameObject HireIcon
    {
        get
        {
            return m_HireIcon;
        }
    }
    private BoxCollider m_HireIconCollider;
    public BoxCollider HireIconCollider
    {
        get
        {
            return m_HireIconCollider;
        }
    }

    public void Init(bool onMap)
    {
        // Always uses guid 0, and DestroyRonin takes no guid.
        base.Init(0);

        // Loaded directly through Resources.Load rather than PrefabManager, then parented under
        // AP_HireIcon at zero offset.
        GameObject hireIconAsset = Resources.Load("Prefabs/Agent/HireIcon") as GameObject;
        m_HireIcon = GameObject.Instantiate(hireIconAsset);
        m_HireIcon.transform.parent = transform.Find("AP_HireIcon");
        m_HireIcon.transform.localPosition = new Vector3(0, 0, 0);
        m_HireIcon.SetActive(true);
        m_HireIcon.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickHireIcon;
        m_HireIconCollider = m_HireIcon.GetComponent<BoxCollider>();

        m_State = ENUM_RoninState.ENUM_RoninState_None;
        if (onMap)
        {
            StartTakeWalk();
        }
        else
        {
            Enter();
        }

        m_InitTime = Time.time;
    }

    private void Enter()
    {
        m_MeshRenderer.enabled = true;
        Tile randomTile = FindRandomRoadTile();
        Goto(m_MapManager.Teleport, randomTile, 0, false);
    }

    public void Exit()
    {
        m_State = ENUM_RoninState.ENUM_RoninState_Exiting;

        // Cancels a pending StartTakeWalk and stops any iTween movement before routing the agent
        // to the teleport.
        CancelInvoke();
        iTween.Stop(gameObject);

        Goto(m_MapManager.Teleport, 0, false);
    }

    private void HireToCastle()
    {
        m_State = ENUM_RoninState.ENUM_RoninState_BeHired;
        
        CancelInvoke();
        iTween.Stop(gameObject);

        // Heads to FindBuilding(0) with the last argument true, unlike the false used for walks
        // and exits; arriving in the BeHired state destroys the agent.
        Goto(m_MapManager.FindBuilding(0), 0, true);
    }

    public override void ReachDestination()
    {
        switch (m_State)
        {
            case ENUM_RoninState.ENUM_RoninState_None:
                {
                    StartIdle();
                }
                break;
            case ENUM_RoninState.ENUM_RoninState_BeHired:
            // Hired and exiting share one ending: in both states the agent is destroyed once it
            // arrives.
            case ENUM_RoninState.ENUM_RoninState_Exiting:
                {
                    m_AgentManager.DestroyRonin();
                }
                break;
        }
    }

    public void StartTakeWalk()
    {
        m_MeshRenderer.enabled = true;

        Tile startTile = null;
        // Starts from the current tile if the agent has one, and otherwise from a random road
        // tile; if either end is missing, nothing is scheduled and the agent stands still.
        if (m_LocatedTile == null)
        {
            startTile = FindRandomRoadTile();
        }
        else
        {
            startTile = m_LocatedTile;
        }

        Tile endTile = FindRandomRoadTile();
        if (startTile == null || endTile == null)
        {
            return;
        }

        // If the start and end tiles are the same there is no walk, so the agent idles and tries
        // again later.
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

        // Faces the direction of the second-to-last path node, or south-west when the path has
        // fewer than two nodes.
        if (m_PathNodes.Count < 2)
        {
            PlayAnimation("nIdle", eDirection.DIR_SW);
        }
        else
        {
            PlayAnimation("nIdle", m_PathNodes[m_PathNodes.Count - 2].dir);
        }

        CancelInvoke();
        // The integer Range(5, 15) gives a pause of 5 to 14 seconds before the next walk.
        Invoke("StartTakeWalk", UnityEngine.Random.Range(5, 15));
    }

    public void OnClickHireIcon(tk2dUIItem clickedUIItem)
    {
        if (!Project2App.GetGameSystemData().IsRoninIntroduced)
        {
            // The flag is saved before the template lookup, so if no VisitorEmploy template is
            // found, the intro still counts as done and this click opens nothing.
            Project2App.GetGameSystemData().IsRoninIntroduced = true;
            Project2App.instance.m_GameDataManager.SaveData();

            S_VisitorEmploy_Tmp visitorEmployTmp = GameDataDB.VisitorEmployDB.GetData(Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID);
            if (visitorEmployTmp != null)
            {
                Singleton<GUIDialogue>.instance.ShowDialogue(visitorEmployTmp.DialogueID, -1);
                // Registers ShowGuestMercenary as the dialogue's callback, so the panel opens
                // through it instead of immediately.
                Singleton<GUIDialogue>.instance.SetCallBack(ShowGuestMercenary);
            }
        }
        else
        {
            ShowGuestMercenary();
        }
    }

    public void ShowGuestMercenary()
    {
        // Without visitor data on the role, nothing opens.
        if (Project2App.instance.roleSystem.GetRoleData().tempRoleData.visitorData != null)
        {
            Singleton<GUIGuestMercenary>.instance.SetData(Project2App.instance.roleSystem.GetRoleData().tempRoleData.visitorData);
            Singleton<GUIGuestMercenary>.instance.OpenEX();
        }
    }

    public void SetHire()
    {
        // The icon is hidden first so it cannot be clicked again while the agent walks away.
        m_HireIcon.SetActive(false);
        HireToCastle();
    }

    public void SetGiveUp()
    {
        m_HireIcon.SetActive(false);
        Exit();
    }
}
