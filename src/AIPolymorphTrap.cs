/*
 * Runs a trap that polymorphs the troop stepping onto it, using the trap's skill. It shares the
 * Banana trap's cycle. Active arms the trap, Trigger plays the Trigger clip, and the completion
 * handler calls Idle, which re-arms the trap after TriggerInterval milliseconds. Pause and DePause
 * carry the remaining cooldown across a pause. Outside replay each trigger is recorded with the
 * troop's GUID, and in replay Trigger(int) finds the troop by that GUID.
 */
using UnityEngine;
using Robot;

public class AIPolymorphTrap : AITrap
{
	public void Init (int guid)
	{
		base.Init (guid);

		m_Animator.AnimationCompleted += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(AnimationCompletedHandler);

		m_State = ENUM_TrapState.ENUM_Trap_None;
	}

	public void Active ()
	{
		if ((int)m_State == (int)ENUM_TrapState.ENUM_Trap_None)
			m_Animator.Play ("Idle");
		else
			m_Animator.Play ("Transfer");

		// -1 marks "not cooling down", and DePause checks for it.
		m_IdleTime = -1f;

		m_State = ENUM_TrapState.ENUM_Trap_Active;
	}
	
	public void Idle ()
	{
		m_IdleTime = Time.time;

		m_Animator.Play ("Disable");

		m_State = ENUM_TrapState.ENUM_Trap_Idle;

		// A value in milliseconds, so 2000 gives 2 s.
		float delay = m_Templete.TriggerInterval / 1000f;

		Invoke ("Active", delay);
	}

	public void Stop ()
	{
		base.CancelInvoke ();
	}

	public void Pause (float duration)
	{
		m_Trap.CombatPause (duration);

		m_PauseTime = Time.time;

		// This drops any pending Active, which DePause reschedules.
		base.CancelInvoke ();
		
		m_Animator.Pause ();
		
		base.Invoke ("DePause", duration);

		m_State = ENUM_TrapState.ENUM_Trap_Pause;
	}

	public void DePause ()
	{
		if (m_IdleTime != -1f)
		{
			// For example, with Idle at 5 s, Pause at 6.5 s and an interval of 2000, Active runs
			// 0.5 s after resuming. m_IdleTime is set so that a later pause counts the 1.5 s
			// already spent.
			float delta = m_PauseTime - m_IdleTime;
			float delay = m_Templete.TriggerInterval / 1000f - delta;
			
			base.Invoke ("Active", delay);
			m_IdleTime = Time.time - delta;
		}
		else
		{
			// The trap was armed when paused, so it becomes armed again.
			m_State = ENUM_TrapState.ENUM_Trap_Active;
		}
		
		m_Animator.Resume ();
	}

    public void Trigger(AIOffenseTroops troops, int pathNodeIndex)
    {
		if(Project2App.instance.combatManager.IsReplayMode == false)
        {
			// The guard reads troops.PathNodeIndex, while the nodes are read with the
			// pathNodeIndex argument.
			if (troops.PathNodeIndex < 2)
				return;

			S_PathNode lastNode = troops.PathNodes[pathNodeIndex - 1];
            S_PathNode nowNode = troops.PathNodes[pathNodeIndex];

			if (lastNode.x == -1 || lastNode.y == -1 || nowNode.x == -1 || nowNode.y == -1)
				return;

            int tgieIndex = Project2App.instance.combatManager.GetTileIndex(lastNode.x, lastNode.y);
            Tile lastTile = Project2App.instance.mapManager.GetTile((uint)tgieIndex);

            int tileIndex = Project2App.instance.combatManager.GetTileIndex(nowNode.x, nowNode.y);
            Tile nowTile = Project2App.instance.mapManager.GetTile((uint)tileIndex);

            // The trap does not fire if both tiles belong to the same unit GUID.
            if (lastTile.GetUnitGUID() == nowTile.GetUnitGUID())
                return;
		}

        m_Animator.Play("Trigger");

        // In replay mode this step is reached without the path checks.
        troops.Polymorph(m_Skill);

        m_State = ENUM_TrapState.ENUM_Trap_Trigger;

        if (m_Skill.Effect_Sound != null)
            SoundEffect.PlayOneShot(m_Skill.Effect_Sound);

        if (Project2App.instance.combatManager.IsReplayMode == false) 
        {
            m_ReplayKeyData = new ReplayKeyData();

            m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TriggerTrap;
            m_ReplayKeyData.guid = m_GUID;
            m_ReplayKeyData.targets = new System.Collections.Generic.List<int>();

            // Only the troop GUID is stored, which is the single value the Trigger(int) overload
            // takes.
            m_ReplayKeyData.targets.Add(troops.m_GUID);
            
            Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
        }
    }

    public void Trigger(int troppsGUID)
    {
		AIOffenseTroops tempTroops = Project2App.instance.combatManager.FindOffenseTroopsAI (troppsGUID);
		
		if (tempTroops == null)
			return;

		// -1 is never used for indexing, because the replay branch skips the path checks.
		Trigger(tempTroops, -1);
	}
	
	private void AnimationCompletedHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		string clipName = clip.name;
		
		switch (clipName)
		{
			case "Transfer":
				m_Animator.Play ("Idle");
				break;
			case "Trigger":
                Idle();
				break;
		}
	}
}
