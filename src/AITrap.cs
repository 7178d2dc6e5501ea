/*
 * Base for traps. Init loads the trap's record by GUID from the defense side, then its template,
 * its skill, its map Trap and its animator. It places the trap on the combat-tile coordinates of
 * the road it sits on. Subclasses hold their state and timing in the shared fields.
 * GetOnTrapTroops picks the visible offense troops that are in range and of a triggerable form.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

public class AITrap : MonoBehaviour
{
	protected Trap m_Trap;
	protected int m_GUID;
	protected S_TrapData m_TrapData;
	protected S_Trap_Tmp m_Templete;
	protected S_Skill_Tmp m_Skill;
	protected ENUM_TrapState m_State;
	protected int m_X;
	protected int m_Y;
	protected float m_PauseTime;
	/// <summary>
	/// Subclasses use -1 here to mean "not cooling down".
	/// </summary>
	protected float m_IdleTime;
	protected ReplayKeyData m_ReplayKeyData;
	protected List<int> m_ReplayTargetList;
    /// <summary>
    /// Points at the replay key as returned by AddReplayKeyData, so targets can be added to it
    /// later.
    /// </summary>
    protected ReplayKeyData m_ReplayKeyDataRef;

    protected tk2dSpriteAnimator m_Animator;

	public int GUID { get { return m_GUID; } }
	public S_Trap_Tmp Templete { get { return m_Templete; } }
	public ENUM_TrapState State { get { return m_State; } }
	public S_Skill_Tmp Skill { get { return m_Skill; } }

	public void Init (int guid)
	{
		m_GUID = guid;

        // guid indexes trapData directly.
        m_TrapData = Project2App.instance.combatManager.DefenseSideRoleData.trapData [guid];

        m_Templete = GameDataDB.TrapDB.GetData(m_TrapData.tmpID);
        m_Skill = GameDataDB.SkillDB.GetData(m_Templete.SkillID);

		m_Trap = Project2App.instance.mapManager.FindTrap(m_GUID);
		m_Animator = GetComponent<tk2dSpriteAnimator> ();

        // The trap's position comes from roadData[roadGUID], converted to combat tile coordinates.
        m_X = Project2App.instance.combatManager.GetCombatTileX(Project2App.instance.combatManager.DefenseSideRoleData.roadData[m_TrapData.roadGUID].x);
        m_Y = Project2App.instance.combatManager.GetCombatTileY(Project2App.instance.combatManager.DefenseSideRoleData.roadData[m_TrapData.roadGUID].y);
    }

	protected List<AITroops> GetOnTrapTroops ()
	{
		List<AITroops> result = new List<AITroops> ();

		List<OffenseTroops> troopsInAllCity = Project2App.instance.combatManager.GetOffenseTroops ();

		for (int i = 0; i < troopsInAllCity.Count; i++)
		{
			// Troops that are missing, inactive or not rendered are skipped.
			if(troopsInAllCity[i].gameObject == null)
				continue;

			if(troopsInAllCity[i].gameObject.activeInHierarchy == false)
				continue;

			if(troopsInAllCity[i].gameObject.GetComponent<Renderer>().enabled == false)
				continue;
			
			AITroops visibleUnit = troopsInAllCity[i].gameObject.GetComponent<AITroops>();
			
			if(visibleUnit == null)
				continue;
			
			// A Ground-only trap ignores Air troops, and an Air-only trap ignores Ground troops.
			// Any other TriggerableUnit value passes both checks.
			if(m_Templete.TriggerableUnit == ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Ground && visibleUnit.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
				continue;
			
			if(m_Templete.TriggerableUnit == ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Air && visibleUnit.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
				continue;
			
			// The area is a 5×5 block with the trap at its highest corner, covering x from m_X−4
			// to m_X and y from m_Y−4 to m_Y. For example, with a trap at (20,30), a troop at
			// (17,26) is inside and one at (21,30) is not.
			if(visibleUnit.m_X > m_X || 
			    visibleUnit.m_X < m_X - 4)
				continue;
			
			if(visibleUnit.m_Y > m_Y || 
			    visibleUnit.m_Y < m_Y - 4)
				continue;
			
			result.Add(visibleUnit);
		}
		
		return result;
	}
}
