/*
 * Runs a trap that fires on a fixed period and damages every eligible troop in its area. Outside
 * replay, Active repeats Trigger every TriggerInterval milliseconds. Each Trigger plays the clip
 * and records a replay key. The clip's "hit" frame event calls CastSkill, which damages troops and
 * adds their GUIDs to that key. In replay, the trap damages the GUIDs given by SetReplayTarget.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

public class AIPunctureTrap : AITrap
{
	/// <summary>
	/// Holds the time of the last trigger, which DePause uses to keep the firing phase.
	/// </summary>
	private float m_TrigerTime;

	public void Init (int guid)
	{
		base.Init (guid);

		m_Animator.AnimationEventTriggered += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(AnimationEventHandler);
		m_Animator.AnimationCompleted += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(AnimationCompletedHandler);
	}

	public void Active ()
	{
		if (Project2App.instance.combatManager.IsReplayMode == false)
        {
			float duration = m_Templete.TriggerInterval / 1000f;
			// The first hit comes one full interval after activation, not immediately.
			InvokeRepeating ("Trigger", duration, duration);
			m_TrigerTime = Time.time;
		}

		m_State = ENUM_TrapState.ENUM_Trap_Active;
	}

	public void Stop ()
	{
		base.CancelInvoke ();
	}
	
	public void Pause (float duration)
	{
		m_Trap.CombatPause (duration);

		m_PauseTime = Time.time;

		base.CancelInvoke ();
		
		m_Animator.Pause ();

		base.Invoke ("DePause", duration);
	}
	
	public void DePause ()
	{
		if (Project2App.instance.combatManager.IsReplayMode == false)
        {
			float duration = m_Templete.TriggerInterval / 1000f;
			// For example, with an interval of 2 s, last trigger at 10 s and pause at 11.5 s, the
			// next trigger comes 0.5 s after resuming. m_TrigerTime becomes now − 1.5, as if the
			// last trigger happened 1.5 s ago.
			float delay = duration - (m_PauseTime - m_TrigerTime);
			
			InvokeRepeating ("Trigger", delay, duration);
			m_TrigerTime = Time.time + delay - duration;
		}

		m_Animator.Resume ();
	}

	public void Trigger ()
	{
		m_TrigerTime = Time.time;

		m_Animator.Play ("Trigger");
		
		if(m_Skill.Touch_Sound != null)
			SoundEffect.PlayOneShot(m_Skill.Touch_Sound);

		if (Project2App.instance.combatManager.IsReplayMode == false) 
        {
			m_ReplayKeyData = new ReplayKeyData ();
			
			m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
			m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TriggerTrap;
			m_ReplayKeyData.guid = m_GUID;
			m_ReplayKeyData.targets = new List<int> ();
			
			// The returned reference is kept so that CastSkill can add targets after the key is
			// stored. Outside replay, Trigger must therefore run before the hit event.
			m_ReplayKeyDataRef = Project2App.instance.combatManager.AddReplayKeyData (m_ReplayKeyData);
		}
	}

	private void CastSkill ()
	{
		if (Project2App.instance.combatManager.IsReplayMode == false) 
        {
			List<AITroops> visibleTroops = GetOnTrapTroops ();

			for (int i = 0; i < visibleTroops.Count; i++)
			{
				// Skips troops whose citizen template the skill does not affect.
				if(AITroops.CheckSkillEffectCitizen(m_Skill, visibleTroops[i].m_CitizenTemplete))
				{
					visibleTroops[i].BeAttack(ENUM_AttackerType.ENUM_AttackerType_Trap, m_GUID, m_Skill.GUID, false, 1.0f);
					m_ReplayKeyDataRef.targets.Add(visibleTroops[i].m_GUID);
				}
			}
		}
		else
        {
			// With no target list set, the replayed hit damages nobody.
			if(m_ReplayTargetList != null)
            {
				for(int i = 0; i < m_ReplayTargetList.Count; i++)
                {
					AIOffenseTroops tempTroops = Project2App.instance.combatManager.FindOffenseTroopsAI (m_ReplayTargetList[i]);

					if(tempTroops != null)
						tempTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Trap, m_GUID, m_Skill.GUID, false, 1.0f);
				}
			}
		}
	}

	public void SetReplayTarget (List<int> targets)
	{
		m_ReplayTargetList = targets;
	}

	private void AnimationEventHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
	{
		// Each frame's eventInfo string names the event, and only "hit" is handled.
		string eventName = clip.GetFrame (frameNum).eventInfo;
		
		switch (eventName)
		{
		case "hit":
			CastSkill ();
			break;
		}
	}
	
	private void AnimationCompletedHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		string clipName = clip.name;
		
		switch (clipName)
		{
		case "Trigger":
			m_Animator.Play ("Idle");
			break;
		}
	}
}
