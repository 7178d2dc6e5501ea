/*
 * Drives a worker agent that claims a building by setting its CitizenWorkingFlag, and claims only
 * a building whose flag is false. StartWorking either claims a free building through the base
 * Agent or, if the building is taken, remembers it and polls it with CheckReWork until the flag
 * clears. While working, WorkingStep2 randomly either repeats WorkingStep1 or sends the citizen
 * back inside through WorkingToBuilding. That tween's completion releases the flag, hides the mesh
 * and starts polling again. All timing runs through Unity Invoke calls, so each step cancels
 * pending invokes before it schedules the next one.
 */
using UnityEngine;
using DG.Tweening;

public class Citizen : Agent
{
    private int workTime;
    private int offWorkTime;

    /// <summary>
    /// Looks up this citizen's data by guid in the player's own role data in manage mode, and
    /// otherwise in the visited host's role data, then sizes the attack range collider from it.
    /// </summary>
    public override void Init(int guid)
    {
        base.Init(guid);

        m_WorkingAnimationNames = new string[1] { "nWork" };

        S_TempCitizenData tempCitizenData = null;
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            tempCitizenData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[guid];
        }
        else
        {
            tempCitizenData = Project2App.instance.m_VisitSystem.HostRoleData.tempCitizenData[guid];
        }

        // If AP_Feet is missing, only a log line is written, and the collider below is parented to
        // null, which in Unity places it at the scene root.
        Transform attackRangeTransform = gameObject.transform.Find("AP_Feet");
        if (attackRangeTransform == null)
        {
            Debug.Log("找不到腳下連結點: " + gameObject.name);
        }

        GameObject attackRangeAsset = Singleton<PrefabManager>.instance.Load("Prefabs/Agent/AttackRangeCollider");
        attackRangeCollider = GameObject.Instantiate(attackRangeAsset);
        attackRangeCollider.name = "AttackRangeCollider";
        attackRangeCollider.transform.parent = attackRangeTransform;
        attackRangeCollider.transform.localPosition = new Vector3(0, 0, 0);
        // The scale is attackRange/8 on x and y, so an attackRange of 16 gives a 2 by 2 footprint;
        // z stays 1, and the collider starts inactive.
        attackRangeCollider.transform.localScale = new Vector3((float)tempCitizenData.citizenAttr.final.attackRange / 8, (float)tempCitizenData.citizenAttr.final.attackRange / 8, 1);
        attackRangeCollider.SetActive(false);
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override void Stop()
    {
        base.Stop();
        CancelInvoke();
    }

    public override void ReachDestination()
    {

    }

    public override void StartWorking(Building building)
    {
        // Claims when the passed building is free, or, when null is passed as CheckReWork does,
        // when the remembered building is free; the flag is then set on whatever m_WorkingBuilding
        // holds after base.StartWorking.
        if ((building != null && !building.CitizenWorkingFlag) ||
            (m_WorkingBuilding != null && !m_WorkingBuilding.CitizenWorkingFlag))
        {
            base.StartWorking(building);
            m_WorkingBuilding.CitizenWorkingFlag = true;
        }
        else
        {
            // For a busy building, remembers it once and polls every 2 seconds after a 5 second
            // wait; repeat calls for the same building do not restart the poll.
            if (m_WorkingBuilding != building)
            {
                m_WorkingBuilding = building;

                CancelInvoke();
                InvokeRepeating("CheckReWork", 5.0f, 2.0f);
            }
        }
    }

    protected override void WorkingStep1()
    {
        base.WorkingStep1();
    }

    protected override void WorkingStep2()
    {
        base.WorkingStep2();

        // Range(0, 3) on ints yields 0, 1 or 2, so one time in three the citizen heads back
        // inside; the delay Range(3, 5) is 3 or 4 seconds.
        if (Random.Range(0, 3) == 0)
        {
            CancelInvoke();
            Invoke("WorkingToBuilding", Random.Range(3, 5));
        }
        else
        {
            CancelInvoke();
            Invoke("WorkingStep1", Random.Range(3, 5));
        }
    }

    public Building workingBuilding
    {
        get;
        private set;
    }

    private void WorkingToBuilding()
    {
        // The tween is speed based, so WALK_SPEED acts as units per second and the travel time
        // grows with the distance to the first working path point, which is offset 55 units down
        // on y.
        transform.DOMove(new Vector3(m_WorkingPaths[0].x, m_WorkingPaths[0].y - 55, m_WorkingPaths[0].z), WALK_SPEED, false).SetSpeedBased().SetEase(Ease.Linear).OnComplete(OnWorkingToBuildingDone);

        if (m_WorkingPathNodeIdex < m_WorkingPathsNodeList.Count)
        {
            PlayAnimation("nWalk", CalcuDirection(m_WorkingPathsNodeList[m_WorkingPathNodeIdex], 0));
        }
        m_WorkingPathNodeIdex = 0;
        
        // Hide runs 0.1 seconds later, while the tween is still moving the object.
        Invoke("Hide", 0.1f);
    }

    private void OnWorkingToBuildingDone()
    {
        // Releasing the flag here lets CheckReWork, started below, find the building free and call
        // StartWorking(null) again about 5 seconds later.
        m_WorkingBuilding.CitizenWorkingFlag = false;

        m_WorkingPaths = null;
        m_WorkingPathNodeIdex = 0;

        m_MeshRenderer.enabled = false;


        InvokeRepeating("CheckReWork", 5.0f, 2.0f);
    }

    private void CheckReWork()
    {
        if (!m_WorkingBuilding.CitizenWorkingFlag)
        {
            CancelInvoke();
            StartWorking(null);
        }
    }

    public GameObject attackRangeCollider
    {
        get;
        private set;
    }

    public void BeDismiss()
    {
        Stop();
        // The flag is released only while m_WorkingPaths is set; OnWorkingToBuildingDone clears
        // both together, so a building that was already released is not touched again.
        if (m_WorkingPaths != null)
        {
            m_WorkingBuilding.CitizenWorkingFlag = false;
        }
        m_WorkingBuilding = null;
        m_WorkingPaths = null;

        m_MeshRenderer.enabled = false;
    }
}
