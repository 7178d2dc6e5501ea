/*
 * Lets the player pick a building to focus offense troops on. Init creates a hidden radius
 * indicator under this object. In live play, Update highlights the building under the held cursor,
 * moves the indicator to that building's center and calls CastTactical on release. CastTactical
 * gathers troops whose range points fall inside the indicator, or in replay mode uses the recorded
 * troop GUIDs, and makes them target the building. It records a replay key when live and schedules
 * OnTacticalEnd, which detaches the indicator and destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;
using Robot;

public class TacticalTargeting : MonoBehaviour {

    /// <summary>
    /// Set once a cast goes through; Update then ignores input during the second before
    /// OnTacticalEnd runs.
    /// </summary>
    private bool m_IsCasted;
    private GameObject m_RadiusIndicator;
    /// <summary>
    /// Tracks the highlighted building during a hold, so the highlight and the indicator are only
    /// touched when the building under the cursor changes.
    /// </summary>
    private Building m_LastSelectedBuilding;

	// Use this for initialization
	void Start () {
		
	}

    public void Init()
    {
        m_IsCasted = false;
        // Init must run before Update or either Cast method, since they all use the indicator it
        // creates here.
        m_RadiusIndicator = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tactical/TacticalRadiusIndicator");
        m_RadiusIndicator.transform.parent = this.gameObject.transform;
        m_RadiusIndicator.SetActive(false);
        m_RadiusIndicator.transform.localScale = new Vector3(2.25f, 2.25f, 1.0f);
        m_LastSelectedBuilding = null;
    }
    
    void Update()
    {
        if (!Project2App.instance.combatManager.IsReplayMode && !m_IsCasted)
        {
            if (Input.GetMouseButtonDown(0))
            {
                //on mouse down
                if (GUIHUDFight.instance.IsMouseOnUI())
                {
                    GUIHUDFight.instance.CancelTargetingTacticalCast();
                    OnTacticalEnd();
                    return;
                }
            }
            else if (Input.GetMouseButton(0))
            {
                if (GUIHUDFight.instance.IsMouseOnBarrackUI())
                {
                    return;
                }

                //on mouse hold
                Building selectedBuilding = IsCursorOnValidUnit();
                if (selectedBuilding != null)
                {
                    if (selectedBuilding != m_LastSelectedBuilding)
                    {
                        // Switching buildings clears the old highlight before showing the new one,
                        // so the hold path keeps at most one building highlighted.
                        if (m_LastSelectedBuilding != null) m_LastSelectedBuilding.ToggleTargetingIndicator(false);

                        m_RadiusIndicator.SetActive(true);
                        selectedBuilding.ToggleTargetingIndicator(true);
                        m_LastSelectedBuilding = selectedBuilding;

                        Vector3 bldgCenter = selectedBuilding.GetBuildingCenterPosition();
                        bldgCenter.z = -50.0f;
                        m_RadiusIndicator.transform.position = bldgCenter;
                    }
                }
                else
                {
                    // Moving off every building hides the indicator and clears the highlight.
                    // Releasing there does nothing, and the targeting stays armed.
                    if (m_LastSelectedBuilding != null)
                    {
                        m_RadiusIndicator.SetActive(false);
                        m_LastSelectedBuilding.ToggleTargetingIndicator(false);
                        m_LastSelectedBuilding = null;
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (GUIHUDFight.instance.IsMouseOnBarrackUI())
                {
                    return;
                }

                //on mouse up
                Building selectedBuilding = IsCursorOnValidUnit();
                if (selectedBuilding != null)
                {
                    m_RadiusIndicator.SetActive(true);
                    selectedBuilding.ToggleTargetingIndicator(true);

                    Vector3 bldgCenter = selectedBuilding.GetBuildingCenterPosition();
                    bldgCenter.z = -50.0f;
                    m_RadiusIndicator.transform.position = bldgCenter;

                    // Live casts pass null targets, because the troop list is built inside
                    // CastTactical.
                    CastTactical(selectedBuilding.m_GUID, null);
                }
            }
        }
    }

    public void CastTactical(int guid, List<int> targets)
    {
        Building building = Project2App.instance.mapManager.FindBuilding(guid);

        //do not allow to cast next tactical that selected an object already 'destructed'
        if (Project2App.instance.combatManager.GetBuildingCombatData(guid).hp <= 0 && !Project2App.instance.combatManager.IsReplayMode) return;

        List<AIOffenseTroops> targetedOffenseTroops = new List<AIOffenseTroops>();
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            //Find out how many troops will be affected and save the targets for replay condition
            List<OffenseTroops> offenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
            // The range test uses the indicator's current position, which both callers set to the
            // building center and activate before calling.
            for (int i = 0; i < offenseTroops.Count; i++)
            {
                if (offenseTroops[i].gameObject != null)
                {
                    AIOffenseTroops offenseAI = offenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                    // The conditions short-circuit, so DoTacticalTargeting runs only for
                    // non-assist, living, non-polymorphed troops in range. Only the troops for
                    // which it returns true are kept.
                    if (offenseAI.m_AIType != ENUM_AIType.ENUM_AIType_Assist && offenseAI.m_TempCitizenData.hp > 0 && offenseAI.m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph
                        && IsTargetInTacticalRange(offenseAI) && offenseAI.DoTacticalTargeting(guid))//assist AI no influence
                    {
                        targetedOffenseTroops.Add(offenseAI);
                    }
                }
            }

            // When no troop is affected, the cast is cancelled: the highlight is removed, nothing
            // is recorded and this object is destroyed.
            if (targetedOffenseTroops.Count == 0)
            {
                GUIHUDFight.instance.CancelTargetingTacticalCast();
                building.ToggleTargetingIndicator(false);
                OnTacticalEnd();
                return;
            }
        }
        else
        {
            // In the replay path targets must be non-null, and GUIDs whose troop can no longer be
            // found are skipped.
            for (int i = 0; i < targets.Count; i++)
            {
                AIOffenseTroops troopAI = Project2App.instance.combatManager.FindOffenseTroopsAI(targets[i]);
                if (troopAI != null)
                {
                    troopAI.DoTacticalTargeting(guid);
                }
            }

            Vector3 bldgCenter = building.GetBuildingCenterPosition();
            bldgCenter.z = -50.0f;
            m_RadiusIndicator.transform.position = bldgCenter;
            m_RadiusIndicator.SetActive(true);
            // In replay mode the indicator is shown at the building center for one second.
            Invoke("HideRadiusIndicator", 1.0f);
        }

        building.ShowTargetingIndicator();
        Project2App.instance.combatManager.EndCastTactical(true);
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            GUIHUDFight.instance.SetTargetingTacticalCasting();
        }

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            ReplayKeyData replayData = new ReplayKeyData();
            replayData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            replayData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalTargeting;
            replayData.guid = guid;
            replayData.targets = new List<int>();
            for (int i = 0; i < targetedOffenseTroops.Count; i++)
            {
                // The saved targets are the troops actually retargeted, so the replay path applies
                // the same set without recomputing range.
                replayData.targets.Add(targetedOffenseTroops[i].m_GUID);
            }
            Project2App.instance.combatManager.AddReplayKeyData(replayData);
        }

        Invoke("OnTacticalEnd", 1.0f);
        m_IsCasted = true;
    }

    public void CastTacticalForToturial(int guid, List<int> targets)
    {
        Building building = Project2App.instance.mapManager.FindBuilding(guid);

        m_RadiusIndicator.SetActive(true);
        building.ToggleTargetingIndicator(true);

        Vector3 bldgCenter = building.GetBuildingCenterPosition();
        bldgCenter.z = -50.0f;
        m_RadiusIndicator.transform.position = bldgCenter;

        // Highlights the building and positions the indicator as a live release would, then casts
        // with null targets.
        CastTactical(guid, null);
    }

    void OnTacticalEnd()
    {
        // Reparenting first keeps the indicator from being destroyed along with this object, since
        // Unity destroys children with their parent.
        m_RadiusIndicator.transform.parent = Project2App.instance.mapManager.m_BuildingDestructionContainer.transform;
        m_RadiusIndicator.SetActive(false);
        Object.Destroy(this.gameObject);
    }

    Building IsCursorOnValidUnit()
    {
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D hitCollider = Physics2D.OverlapPoint(new Vector2(mouseWorldPos.x, mouseWorldPos.y), 1 << LayerMask.NameToLayer("BaseTile"));
        if (hitCollider != null)
        {
            //touch on tile
            Tile tile = hitCollider.gameObject.GetComponent<Tile>().GetMainPartTile();
            if (tile != null && tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
            {
                int buildingGUID = hitCollider.gameObject.GetComponent<Tile>().GetMainPartTile().GetUnitGUID();
                S_BuildingCombatData combatInfo = Project2App.instance.combatManager.GetBuildingCombatData(buildingGUID);
                // hp is read only when the combat data lookup is non-null; road tiles and
                // buildings at 0 hp yield null.
                if (Project2App.instance.combatManager.GetBuildingCombatData(buildingGUID) != null && combatInfo.hp > 0)
                {
                    //point at building
                    return Project2App.instance.mapManager.FindBuilding(buildingGUID);
                }
            }
        }
        return null;
    }

    private bool IsTargetInTacticalRange(AITroops target)
    {
        //HIT DETECTION
        //Check if any point of the troop's range collider lies inside the radius indicator
        for (int j = 0; j < 20; j++)
        {
            // Samples the first 20 entries of m_SelfRangeColliderPoints as offsets from the range
            // collider's world position. It returns true on the first point inside the indicator's
            // collider, so the list must hold at least 20 points.
            Vector2 targetPos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[j].x,
                    target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[j].y);
            if (m_RadiusIndicator.GetComponent<Collider2D>().OverlapPoint(targetPos))
            {
                return true;
            }
        }
        return false;
    }

    void HideRadiusIndicator()
    {
        m_RadiusIndicator.SetActive(false);
    }
}
