/*
 * Runs a trap that makes a troop slide along the road in its direction of travel. Init sets the
 * None state; Active arms the trap; Trigger clones the troop as a sliding sprite and plays the
 * Trigger clip. When that clip completes, Idle starts a cooldown that calls Active again after
 * TriggerInterval milliseconds. Pause and DePause keep the cooldown's remaining time. Outside
 * replay each trigger is recorded as a replay key, and in replay the Trigger(int, int) overload
 * replays it from the stored end tile.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

public class AIBananaTrap : AITrap
{
	/// <summary>
	/// Set only by the replay overload of Trigger, and read only in Trigger's replay branch.
	/// </summary>
	private int m_EndTile;

	public void Init (int guid)
	{
		base.Init (guid);

		// Once a Transfer clip completes, the handler plays Idle. Once a Trigger clip completes,
		// it calls Idle(), which starts the cooldown.
		m_Animator.AnimationCompleted += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(AnimationCompletedHandler);

		m_State = ENUM_TrapState.ENUM_Trap_None;
	}

	public void Active ()
	{
		// The first activation after Init plays Idle directly. Later activations play Transfer,
		// and its completion handler then switches to Idle.
		if ((int)m_State == (int)ENUM_TrapState.ENUM_Trap_None)
			m_Animator.Play ("Idle");
		else
			m_Animator.Play ("Transfer");

		// -1 means the trap is not cooling down, and DePause tests for this value.
		m_IdleTime = -1f;

		m_State = ENUM_TrapState.ENUM_Trap_Active;
	}

	public void Idle ()
	{
		m_IdleTime = Time.time;

		m_Animator.Play ("Disable");

		m_State = ENUM_TrapState.ENUM_Trap_Idle;

		// TriggerInterval is in milliseconds, so 3000 gives a 3 s cooldown.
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

		// This also cancels a pending Active from Idle, and DePause schedules it again with the
		// remaining time.
		base.CancelInvoke ();

		m_Animator.Pause ();

		base.Invoke ("DePause", duration);

		m_State = ENUM_TrapState.ENUM_Trap_Pause;
	}

	public void DePause ()
	{
		if (m_IdleTime != -1f)
		{
			// The cooldown time already spent is subtracted. For example, with Idle at 10 s, Pause
			// at 11 s and an interval of 3000, delta is 1 and Active runs 2 s after resuming.
			// m_IdleTime is shifted so that a second pause still measures the full elapsed time.
			// The state stays Pause until Active runs.
			float delta = m_PauseTime - m_IdleTime;
			float delay = m_Templete.TriggerInterval / 1000f - delta;
			
			base.Invoke ("Active", delay);
			m_IdleTime = Time.time - delta;
		}
		else
		{
			m_State = ENUM_TrapState.ENUM_Trap_Active;
		}
		
		m_Animator.Resume ();
	}

	public void Trigger (AIOffenseTroops troops, int pathNodeIndex)
	{
        int guid = -1;
		GameObject tile = null;

		if(Project2App.instance.combatManager.IsReplayMode == false)
        {
			// The guard reads the troop's own PathNodeIndex, while the lookups below index with
			// the pathNodeIndex argument.
			if (troops.PathNodeIndex < 2)
				return;

			S_PathNode lastNode = troops.PathNodes[pathNodeIndex - 1];
			S_PathNode nowNode = troops.PathNodes[pathNodeIndex];

			// A coordinate of -1 marks a node that is not on the map, so no slide happens.
			if (lastNode.x == -1 || lastNode.y == -1 || nowNode.x == -1 || nowNode.y == -1)
				return;

            int tgieIndex = Project2App.instance.combatManager.GetTileIndex(lastNode.x, lastNode.y);
            Tile lastTile = Project2App.instance.mapManager.GetTile((uint)tgieIndex);

            int tileIndex = Project2App.instance.combatManager.GetTileIndex(nowNode.x, nowNode.y);
            Tile nowTile = Project2App.instance.mapManager.GetTile((uint)tileIndex);

            // If both tiles report the same unit GUID, the trap does not fire.
            if (lastTile.GetUnitGUID() == nowTile.GetUnitGUID())
                return;

			// This is a combat tile index, or -1 when no slide end is found. In that case
			// GetCombatTile's result is checked for null below.
			guid = DetermineSlideEndTile(lastNode, nowNode);
            tile = Project2App.instance.combatManager.GetCombatTile(guid);
		}
		else
        {
			tile = Project2App.instance.combatManager.GetCombatTile(m_EndTile);
		}
		
		if (tile == null)
			return;

		// The clone loses its AIOffenseTroops and gains AIBananaTroops, which tweens it to the end
		// tile and then hands control back to the original troop.
		GameObject trapTroops = Object.Instantiate (troops.gameObject);

		Object.Destroy (trapTroops.GetComponent<AIOffenseTroops> ());

		trapTroops.AddComponent<AIBananaTroops> ();
		trapTroops.GetComponent<AIBananaTroops> ().Init (tile, troops, this);
		
		m_Animator.Play ("Trigger");


		m_State = ENUM_TrapState.ENUM_Trap_Trigger;

		if(m_Skill.Effect_Sound != null)
			SoundEffect.PlayOneShot (m_Skill.Effect_Sound);

		if (Project2App.instance.combatManager.IsReplayMode == false) 
        {
			m_ReplayKeyData = new ReplayKeyData ();

			// Time is counted from the start of combat. Targets hold the troop GUID and then the
			// end tile index.
			m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
			m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TriggerTrap;
			m_ReplayKeyData.guid = m_GUID;
			m_ReplayKeyData.targets = new List<int> ();
			             
			m_ReplayKeyData.targets.Add (troops.m_GUID);
			m_ReplayKeyData.targets.Add (guid);

			Project2App.instance.combatManager.AddReplayKeyData (m_ReplayKeyData);
		}
	}

	public void Trigger (int troppsGUID, int endTile)
	{
		AIOffenseTroops tempTroops = Project2App.instance.combatManager.FindOffenseTroopsAI (troppsGUID);
		
		if (tempTroops == null)
			return;

		m_EndTile = endTile;

		// -1 is passed because the replay branch of Trigger never reads path nodes.
		Trigger (tempTroops, -1);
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
				Idle ();
				break;
		}
	}

	/// <summary>
	/// Steps from nowNode in the direction from lastNode to nowNode while tiles stay road, and
	/// returns the combat tile index of the last road tile. For example, heading SE (moveY +1) from
	/// (10,20), if (10,21) and (10,22) are road and (10,23) is not, the result is the index of
	/// (10,22). If the walk leaves the 128-tile grid while still on road, -1 is returned.
	/// </summary>
	public int DetermineSlideEndTile (S_PathNode lastNode, S_PathNode nowNode)
	{
		int result = -1;
		
		//Combat path index (0~127)
        int lastTileIndex = Project2App.instance.combatManager.GetTileIndex(lastNode.x, lastNode.y);
        Tile lastTile = Project2App.instance.mapManager.GetTile((uint)lastTileIndex);

        int nowTileIndex = Project2App.instance.combatManager.GetTileIndex(nowNode.x, nowNode.y);
        Tile nowTile = Project2App.instance.mapManager.GetTile((uint)nowTileIndex);

		Vector2 dir = new Vector2 ();
		
		dir.x = (int)(nowTile.GetX () - lastTile.GetX ());
		dir.y = (int)(nowTile.GetY () - lastTile.GetY ());
		
		// Only the four diagonal isometric directions move the walk; any other direction leaves
		// moveX and moveY at 0, and -1 is returned.
		eDirection iso_Dir = Project2App.instance.mapManager.Vector2toDirection (dir);
		
		int moveX = 0;
		int moveY = 0;
		
		switch (iso_Dir)
		{
			case eDirection.DIR_NW:
				moveX = 0;
				moveY = -1;
				break;
			case eDirection.DIR_NE:
				moveX = -1;
				moveY = 0;
				break;
			case eDirection.DIR_SE:
				moveX = 0;
				moveY = 1;
				break;
			case eDirection.DIR_SW:
				moveX = 1;
				moveY = 0;
				break;
		}
		
		if (moveX == 0 && moveY == 0)
			return result;
		
		S_PathNode tempPathNode = nowNode;
		
		while (tempPathNode.x >= 0 && tempPathNode.x < 128 &&
		       tempPathNode.y >= 0 && tempPathNode.y < 128)
		{
			tempPathNode.x += moveX;
			tempPathNode.y += moveY;
			
			int tileIndex = Project2App.instance.combatManager.GetTileIndex(tempPathNode.x, tempPathNode.y);
			
			if(Project2App.instance.mapManager.GetTile((uint)tileIndex).GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
			{
				// Steps back onto the last tile that was road before converting it.
				tempPathNode.x -= moveX;
				tempPathNode.y -= moveY;
				
				return Project2App.instance.combatManager.GetCombatTileIndex(tempPathNode.x, tempPathNode.y);
			}
		}
		
		return result;
	}
}
