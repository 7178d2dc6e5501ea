/*
 * Runs a freeze power that pauses enemy troops, buildings and traps inside a touch radius. Init
 * loads the templates and builds a hidden radius indicator. In live play, Update drags that
 * indicator with the mouse and either cancels over the cancel area or calls CastGodPower on
 * release. CastGodPower pauses every unit it hits, records the hit IDs for replay, and spawns the
 * effect. Replays call the public overload with the recorded spot and targets instead.
 * OnGodPowerEnd clears state and destroys the object, either on cancel or after the pause
 * duration.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

public class GPFreeze : MonoBehaviour 
{
	/// <summary>
	/// Read from the god-power template in Init; m_SkillGUID then selects the skill template whose
	/// Touch_* values drive range, duration and effect.
	/// </summary>
	int					m_GodPowerGUID;
	int					m_SkillGUID;
	
	S_Skill_Tmp			m_SkillTemplete;
	
	/// <summary>
	/// Filled only in the live cast path and emptied in OnGodPowerEnd.
	/// </summary>
	List<AIDefenseTroops>m_CastTargets;
	List<AIDefenseTower> m_CastBuildingTargets;

	/// <summary>
	/// Set once the power fires, so Update stops reading input until the object is destroyed.
	/// </summary>
	bool				m_IsCasted = false;
	
	GameObject			m_RadiusIndicator = null;
	GameObject			m_TouchEffect = null;

	/// <summary>
	/// m_ReplayTargetList is non-null only when the replay overload ran; it selects the replay
	/// branch of CastGodPower.
	/// </summary>
	ReplayKeyData		m_ReplayKeyData;
	List<int>			m_ReplayTargetList = null;
	Vector2				m_ReplaySpot;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Replays skip input entirely and are driven through CastGodPower(ReplayKeyData).
		if(!Project2App.instance.combatManager.IsReplayMode)
		{
			if(m_IsCasted == false)
			{
				if(Input.GetMouseButtonDown(0))
				{
					// A press on the HUD cancels the power and destroys this object; a press on
					// the barrack UI is simply ignored.
					if (GUIHUDFight.instance.IsMouseOnUI())
					{
						GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_Freeze, 0.1f);
						OnGodPowerEnd();
					}
					else
					{
						if (GUIHUDFight.instance.IsMouseOnBarrackUI())
						{
							return;
						}
						
						// Showing the indicator starts the drag, and the hold and release branches
						// below act only while it is active.
						m_RadiusIndicator.SetActive(true);
						
						Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
						pos.z = -50;
						m_RadiusIndicator.transform.position = pos;
						GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(true);
					}
				}
				else
				{
					// While held, the cancel area is tested with the GUI camera, not the main
					// camera, because it lives in GUI space; its renderer is swapped for the mask
					// to show that releasing here cancels.
					if(Input.GetMouseButton(0) && m_RadiusIndicator.activeInHierarchy)
					{
						Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
						pos.z = -50;
						m_RadiusIndicator.transform.position = pos;
						
						//更改準星是否可取消覆蓋的表現
						Vector3 worldMousePosition = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
						if(GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(worldMousePosition))
						{
							GUIHUDFight.instance.m_GodPowerCancelArea.GetComponent<Renderer>().enabled = false;
							GUIHUDFight.instance.m_GodPowerCancelAreaMask.GetComponent<Renderer>().enabled = true;
						}
						else
						{
							GUIHUDFight.instance.m_GodPowerCancelArea.GetComponent<Renderer>().enabled = true;
							GUIHUDFight.instance.m_GodPowerCancelAreaMask.GetComponent<Renderer>().enabled = false;
						}
					}
					else if(Input.GetMouseButtonUp(0) && m_RadiusIndicator.activeInHierarchy)
					{
						//比對滑鼠停留在哪個範圍
						Vector3 worldMousePosition = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
						if(GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(worldMousePosition))
						{
							GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
							GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_Freeze, 0.1f);
							OnGodPowerEnd();
						}
						else
						{
							// The spot saved here is written into the replay record, so a replay
							// lands at the same world position.
							Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
							pos.z = -50;
							m_RadiusIndicator.transform.position = pos;
							m_ReplaySpot = new Vector2(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y);
							CastGodPower();
							GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Must run before Update or either cast, since it creates m_RadiusIndicator and the target
	/// lists; on a failed template lookup it returns early and leaves them null.
	/// </summary>
	public void Init(int guid)
	{
		S_GodPower_Tmp temp = GameDataDB.GodPowerDB.GetData(guid);

		if(temp == null)
		{
			Debug.Log("無法取得神力樣板資料: " + guid);
			return;
		}
		
		m_GodPowerGUID = guid;
		m_SkillGUID = temp.SkillTmpID;

		m_SkillTemplete = GameDataDB.SkillDB.GetData(m_SkillGUID);

		if(m_SkillTemplete == null)
		{
			Debug.LogError("m_SkillTemplete == null");
			return;
		}

		m_CastTargets = new List<AIDefenseTroops>();
		m_CastBuildingTargets = new List<AIDefenseTower>();

		m_RadiusIndicator = Singleton<PrefabManager>.instance.Instantiate("Prefabs/GodPower/GPRadiusIndicator");
		m_RadiusIndicator.transform.parent = gameObject.transform;
		m_RadiusIndicator.name = "GodPowerRadiusIndicator";
		m_RadiusIndicator.SetActive(false);

		// Scale is the touch range divided by 8, so Touch_Range 40 gives a 5×5 indicator whose
		// Collider2D the range tests use.
		m_RadiusIndicator.transform.localScale = new Vector3( m_SkillTemplete.Touch_Range / 8f, m_SkillTemplete.Touch_Range / 8f, 1 );
	}

	/// <summary>
	/// Shared by both modes. The live branch finds and records targets, while the replay branch
	/// re-applies pauses from recorded IDs. Both then spawn the effect, report the end of the cast
	/// and schedule OnGodPowerEnd.
	/// </summary>
	void CastGodPower()
	{
		if(Project2App.instance.combatManager.IsReplayMode == false)
		{
			//時間到
			if(Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End)
			{
				OnGodPowerEnd();
				return;
			}

			//紀錄施放資料 for replay
			m_ReplayKeyData = new ReplayKeyData();
			m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower;
			m_ReplayKeyData.guid = m_GodPowerGUID;
			m_ReplayKeyData.targets = new List<int>();
			m_ReplayKeyData.spot = m_ReplaySpot;

			List<DefenseTroops> liveDefenseTroops = Project2App.instance.combatManager.GetDefenseTroops();
			for(int i = 0; i < liveDefenseTroops.Count; i++)
			{
				if(liveDefenseTroops[i].gameObject != null)
				{
					AIDefenseTroops aiTroops = liveDefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
					// 施放技能將兵的攻速歸0
					if(aiTroops.m_TempCitizenData.hp > 0 && IsTargetInSkillRange(aiTroops))
					{
						m_CastTargets.Add (aiTroops);
						m_ReplayKeyData.targets.Add(aiTroops.m_GUID);
						aiTroops.Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
					}
				}
			}

			List<Building> validBuilding = Project2App.instance.combatManager.ValidBuildings;
			for(int i = 0; i < validBuilding.Count; i ++)
			{
				if(Project2App.instance.combatManager.GetBuildingCombatData(validBuilding[i].m_GUID).hp > 0 && IsBuildingInSkillRange(validBuilding[i]))
				{
					AIDefenseTower tower = validBuilding[i].gameObject.GetComponent<AIDefenseTower>();
					m_CastBuildingTargets.Add(tower);
					// Target IDs are encoded by kind: troops keep their GUID, buildings add 1000
					// and traps add 2000. The replay branch decodes by those ranges, so troop and
					// building GUIDs must stay below 1000 to decode correctly.
					m_ReplayKeyData.targets.Add(validBuilding[i].m_GUID + 1000);

					// Buildings without an AIDefenseTower are paused through Building.CombatPause
					// instead.
					if(tower != null)
					{
						tower.Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
					}
					else
					{
                        validBuilding[i].CombatPause(m_SkillTemplete.Touch_AttackDelay/1000f);
					}
				}
			}
				
			foreach(KeyValuePair<int, S_TrapData> trap in Project2App.instance.combatManager.DefenseSideRoleData.trapData)
			{
				// Only traps with a road GUID other than -1 are checked against the range.
				if(trap.Value.roadGUID != -1)
				{
					Trap find_trap = Project2App.instance.mapManager.FindTrap(trap.Value.guid);
					if(IsTrapInSkillRange( find_trap ))
					{
						m_ReplayKeyData.targets.Add(trap.Value.guid + 2000);

						ENUM_TrapType trap_type = GameDataDB.TrapDB.GetData(trap.Value.tmpID).TrapType; 

						switch(trap_type)
						{
							case  ENUM_TrapType.ENUM_TrapType_Normal:
								find_trap.gameObject.GetComponent<AIPunctureTrap>().Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
								break;
							case  ENUM_TrapType.ENUM_TrapType_Polymorph:
								find_trap.gameObject.GetComponent<AIPolymorphTrap>().Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
								break;
							case  ENUM_TrapType.ENUM_TrapType_Banana:
								find_trap.gameObject.GetComponent<AIBananaTrap>().Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
								break;
						}
					}
				}
			}

			// Time is stored relative to combat start, after all targets have been collected.
			m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;

			Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
		}
		else if(m_ReplayTargetList != null)
		{
			for(int i = 0; i < m_ReplayTargetList.Count; i ++)
			{
				//replay mode
				if(m_ReplayTargetList[i] > 999 && m_ReplayTargetList[i] < 2000)
				{
					Building building = Project2App.instance.mapManager.FindBuilding(m_ReplayTargetList[i] - 1000);
					if(building != null)
					{
						S_Unit_Tmp temp = building.m_BuildingTemplete;
						// Unlike the live path, replay picks the pause method by template type:
						// towers and attacking castles use AIDefenseTower.Pause, other buildings
						// use CombatPause.
						if(temp.Type == ENUM_UnitType.ENUM_UnitType_Tower || (temp.Type == ENUM_UnitType.ENUM_UnitType_Castle && temp.Attr.Attack > 0))
						{
							AIDefenseTower tower = building.gameObject.GetComponent<AIDefenseTower>();
							if(tower != null)
							{
								tower.Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
							}
						}
						else
						{
							building.CombatPause(m_SkillTemplete.Touch_AttackDelay / 1000f);
						}
					}
				}
				else if(m_ReplayTargetList[i] > 1999)
				{
					Trap trap = Project2App.instance.mapManager.FindTrap(m_ReplayTargetList[i] - 2000);
					if(trap != null)
					{
						switch(trap.AI.Templete.TrapType)
						{
						case  ENUM_TrapType.ENUM_TrapType_Normal:
							trap.gameObject.GetComponent<AIPunctureTrap>().Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
							break;
						case  ENUM_TrapType.ENUM_TrapType_Polymorph:
							trap.gameObject.GetComponent<AIPolymorphTrap>().Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
							break;
						case  ENUM_TrapType.ENUM_TrapType_Banana:
							trap.gameObject.GetComponent<AIBananaTrap>().Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
							break;
						}
					}
				}
				else
				{
					DefenseTroops troop = Project2App.instance.combatManager.FindDefenseTroops(m_ReplayTargetList[i]);

					if(troop != null)
					{
						AIDefenseTroops aiTroops = troop.gameObject.GetComponent<AIDefenseTroops>();
						if(aiTroops.m_TempCitizenData.hp > 0)
						{
							aiTroops.Pause(m_SkillTemplete.Touch_AttackDelay / 1000f);
						}
					}
				}
			}	
		}

		m_TouchEffect = Instantiate(Resources.Load("Prefabs/Effect/" + m_SkillTemplete.Touch_ResID)) as GameObject;
		m_TouchEffect.transform.parent = gameObject.transform;
		m_TouchEffect.transform.localPosition = new Vector3(0, 0, 0);
		// z is derived from y so the effect's depth tracks its height. For example, y=0 gives
		// (−10000×0.00001)−0.3 = −0.4, and y=500 gives −0.395.
		m_TouchEffect.transform.position = new Vector3(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y, ((m_RadiusIndicator.transform.position.y - 10000) * 0.00001f) -0.2f - 0.1f);

		Project2App.PlaySoundEffectOneShotByGUID(20260);
		
		// Hiding the indicator and marking the HUD as casting happen only in live play; the replay
		// overload hides it on a one-second timer instead.
		if(!Project2App.instance.combatManager.IsReplayMode)
		{
			m_RadiusIndicator.GetComponent<Renderer>().enabled = false;
			
			GUIHUDFight.instance.SetGodPowerCasting(ENUM_GodPowerID.ENUM_GodPowerID_Freeze);
		}
		
		Project2App.instance.combatManager.EndCastGodPower(m_GodPowerGUID);
	
		m_IsCasted = true;
		// Ends the power after the same duration given to every Pause call, which Invoke reads as
		// seconds.
		Invoke("OnGodPowerEnd", m_SkillTemplete.Touch_AttackDelay / 1000f);
	}

	public void CastGodPower(ReplayKeyData replayKeyData)
	{
		// Keeps the indicator's current z and moves it only in x and y to the recorded spot.
		m_RadiusIndicator.transform.position = new Vector3(replayKeyData.spot.x, replayKeyData.spot.y, m_RadiusIndicator.transform.position.z);
		m_RadiusIndicator.SetActive(true);
		Invoke("HideRadiusIndicator", 1f);

		m_ReplayTargetList = replayKeyData.targets;
		CastGodPower();

		// The HUD id is computed by integer arithmetic from the god-power GUID; for example, GUID
		// 21 gives (20/10)−1 = 1.
		GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)(((m_GodPowerGUID - 1)/10) - 1), 1f);
	}

	/// <summary>
	/// Reached on cancel, on combat end, or by the timed Invoke. Clearing CastingGPFreeze on the
	/// combat manager drops its reference before the object is destroyed.
	/// </summary>
	void OnGodPowerEnd()
	{
		m_CastTargets.Clear();
		m_CastBuildingTargets.Clear();
		Project2App.instance.combatManager.CastingGPFreeze = null;
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Returns true as soon as any of 20 sample points, each offset from the target's range
	/// collider, lies inside the indicator's Collider2D. The point array must therefore hold at
	/// least 20 entries.
	/// </summary>
	bool IsTargetInSkillRange(AITroops target)
	{
		for(int i = 0; i < 20; i ++)
		{
			Vector2 pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x,
			                          target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
			if(m_RadiusIndicator.GetComponent<Collider2D>().OverlapPoint(pos))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same 20-point test as for troops, applied to a building's range collider.
	/// </summary>
	bool IsBuildingInSkillRange(Building target)
	{
		for(int i = 0; i < 20; i ++)
		{
			Vector2 pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x,
			                          target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);

			if(m_RadiusIndicator.GetComponent<Collider2D>().OverlapPoint(pos))
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Same 20-point test for traps.
	/// </summary>
	bool IsTrapInSkillRange(Trap target)
	{
		for(int i = 0; i < 20; i ++)
		{
			Vector2 pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x,
			                          target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
			if(m_RadiusIndicator.GetComponent<Collider2D>().OverlapPoint(pos))
			{
				return true;
			}
		}
		
		return false;
	}
}
