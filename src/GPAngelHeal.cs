/*
 * Runs the angel-heal god power from aiming to the end of its effect. In live play, Update tracks
 * a touch: pressing shows the radius indicator, dragging moves it and highlights the cancel area,
 * and releasing either cancels or calls CastGodPower with the release spot. CastGodPower picks
 * targets and spawns an angel and an effect for each, then starts a repeating DoHeal. In live play
 * the targets are living offense troops inside the indicator's collider, also saved as replay key
 * data; in replay they are the recorded GUIDs. Init must run first, since it loads the templates
 * and creates the indicator the other methods use, and OnGodPowerEnd destroys the object, which
 * ends the cycle.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Robot;

public class GPAngelHeal : MonoBehaviour {
	int m_GodPowerGUID;
	int m_SkillGUID;
	S_Skill_Tmp m_SkillTemplete;
	List<AIOffenseTroops> m_CastTargets;
	/// <summary>
	/// Set at the end of CastGodPower; once true, Update ignores all touch input.
	/// </summary>
	bool m_IsCasted;
	/// <summary>
	/// Counts DoHeal ticks and is compared with the skill's Touch_AttackCount to end the power.
	/// </summary>
	int m_RepeatCounter;
	GameObject m_RadiusIndicator;
	GameObject m_TouchEffect;
	ReplayKeyData m_ReplayKeyData;
	/// <summary>
	/// Target GUIDs supplied by a replay key; CastGodPower reads them only in replay mode.
	/// </summary>
	List<int> m_ReplayTargetList;
	/// <summary>
	/// Release point in world space, copied into the replay key data as the cast spot.
	/// </summary>
	Vector2 m_ReplaySpot;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Input is handled only in live play and only before the cast; replays drive the cast
		// through CastGodPower(ReplayKeyData) instead.
		if(Project2App.instance.combatManager.IsReplayMode==false && m_IsCasted==false) {
			if(Input.GetMouseButtonDown(0)) {
				// A press on the fight UI cancels the power (passing 0.1f) and destroys this
				// object, and a press on the barrack UI is ignored, so in both cases no aiming
				// starts.
				if(GUIHUDFight.instance.IsMouseOnUI()) {
					GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_AngelHeal, 0.1f);
					OnGodPowerEnd();
				}else if(GUIHUDFight.instance.IsMouseOnBarrackUI()) {
				}else {
					m_RadiusIndicator.SetActive(true);
					Vector3 pos;
					pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					// z is forced to -50 after ScreenToWorldPoint so the indicator always sits at
					// the same depth.
					pos.z = -50;
					m_RadiusIndicator.transform.position = pos;

					GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(true);
				}
			}else if(Input.GetMouseButton(0)) {
				// Dragging only matters once a press outside the UI has activated the indicator.
				if(m_RadiusIndicator.activeInHierarchy==true) {
					Vector3 pos;
					pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					pos.z = -50;
					m_RadiusIndicator.transform.position = pos;

					// The cancel area is tested in the GUI camera's world space, not the main
					// camera's; while the touch is over it, the plain renderer is swapped for the
					// mask renderer as feedback.
					if(GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition))) {
						GUIHUDFight.instance.m_GodPowerCancelArea.GetComponent<Renderer>().enabled = false;
						GUIHUDFight.instance.m_GodPowerCancelAreaMask.GetComponent<Renderer>().enabled = true;
					}else {
						GUIHUDFight.instance.m_GodPowerCancelArea.GetComponent<Renderer>().enabled = true;
						GUIHUDFight.instance.m_GodPowerCancelAreaMask.GetComponent<Renderer>().enabled = false;
					}
				}
			}else if(Input.GetMouseButtonUp(0)) {
				if(m_RadiusIndicator.activeInHierarchy==true) {
					// Releasing over the cancel area aborts the power; releasing anywhere else
					// records the spot and casts.
					if(GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition))) {
						GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
						GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_AngelHeal, 0.1f);
						OnGodPowerEnd();
					}else {
						Vector3 pos;
						pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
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

	//Initialize
	public void Init(int guid) {
		// If the god power template or its skill template is missing, Init returns early and
		// leaves the indicator and target list unset.
		S_GodPower_Tmp Tmp = GameDataDB.GodPowerDB.GetData(guid);

		if(Tmp != null) {
			m_GodPowerGUID = guid;
			m_SkillGUID = Tmp.SkillTmpID;
		}else {
			Debug.Log("無法取得神力樣板資料: " + guid);
			return;
		}

		m_SkillTemplete = GameDataDB.SkillDB.GetData(m_SkillGUID);

		if(m_SkillTemplete == null) {
			Debug.LogError("m_SkillTemplete == null");
			return;
		}

		m_CastTargets = new List<AIOffenseTroops>();

		//Radius indicator
		m_RadiusIndicator = Singleton<PrefabManager>.instance.Instantiate("Prefabs/GodPower/GPRadiusIndicator");
		m_RadiusIndicator.transform.parent = this.gameObject.transform;
		m_RadiusIndicator.name = "GodPowerRadiusIndicator";
		m_RadiusIndicator.SetActive(false);
		// Scale is Touch_Range/8, so a Touch_Range of 400 gives a 50 by 50 indicator, whose
		// collider later decides which troops are hit.
		m_RadiusIndicator.transform.localScale = new Vector3(m_SkillTemplete.Touch_Range/8f, m_SkillTemplete.Touch_Range/8f, 1);
	}

	//施放神力
	void CastGodPower() {
		// In live play, targets are gathered here and written into replay key data along with the
		// time since combat start.
		if(Project2App.instance.combatManager.IsReplayMode==false) {
			// A cast that arrives after combat has ended destroys this object and stops here.
			if(Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End) {
				OnGodPowerEnd();
				return;
			}
			//紀錄回放點
			m_ReplayKeyData = new ReplayKeyData();
			m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower;
			m_ReplayKeyData.guid = m_GodPowerGUID;
			m_ReplayKeyData.targets = new List<int>();
			m_ReplayKeyData.spot = m_ReplaySpot;

			List<OffenseTroops> listOffenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
			for(int i=0; i<listOffenseTroops.Count; i++) {
				if(listOffenseTroops[i].gameObject != null) {
					AIOffenseTroops aiOffenseAI = listOffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();

					// Only troops with hp above zero whose range points reach the indicator are
					// targeted; each chosen troop's GUID also goes into the replay targets.
					if(aiOffenseAI.m_TempCitizenData.hp > 0) {
						if(IsTargetInSkillRange(aiOffenseAI)==true) {
							//target可被施放

							//add to cast list
							m_CastTargets.Add(aiOffenseAI);
							m_ReplayKeyData.targets.Add(aiOffenseAI.m_GUID);
						}
					}
				}
			}

			m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
			Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
		}else {
			// In replay, recorded GUIDs are resolved back to troop AIs, and GUIDs with no matching
			// AI are skipped.
			if(m_ReplayTargetList != null) {
				for(int i=0; i<m_ReplayTargetList.Count; i++)  {
					AIOffenseTroops aiOffenseAI = Project2App.instance.combatManager.FindOffenseTroopsAI(m_ReplayTargetList[i]);
					if(aiOffenseAI != null) {
						//add to cast list
						m_CastTargets.Add(aiOffenseAI);
					}
				}
			}
		}

		for(int i=0; i<m_CastTargets.Count; i++) {
			//施放角色
			GameObject angel = GameObject.Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHeal_Angel") as GameObject);
			GPAngelHeal_Angel angelScript = angel.GetComponent<GPAngelHeal_Angel>();

			//計算飛行路線
			angelScript.YOffset = m_CastTargets[i].gameObject.GetComponent<tk2dSprite>().GetBounds().size.y + 55 + 10;
			angel.transform.localPosition = new Vector3(0, 0, 0);
			angel.transform.position = new Vector3(m_CastTargets[i].gameObject.transform.position.x, m_CastTargets[i].gameObject.transform.position.y+800 + angelScript.YOffset, -40);
			
			angelScript.Target = m_CastTargets[i].gameObject;
			// Lifetime is count times delay in seconds: 5 ticks at 1000 ms gives 5 s. The feet
			// effect below is destroyed after the same span.
			angelScript.LiveTime = (m_SkillTemplete.Touch_AttackCount * (m_SkillTemplete.Touch_AttackDelay/1000f));
			angelScript.BeginEnterMove();

			//觸發特效
			if(m_SkillTemplete.Touch_ResID != null) {
				StringBuilder scSkillResourcePath = new StringBuilder();
				scSkillResourcePath.Append("Prefabs/Effect/");
				scSkillResourcePath.Append(m_SkillTemplete.Touch_ResID.ToString());

				GameObject skillResource = Resources.Load(scSkillResourcePath.ToString()) as GameObject;
				if(skillResource == null) {
					Debug.LogError("觸發特效不存在: " + scSkillResourcePath.ToString());
				}else {
					GameObject skillInstance = GameObject.Instantiate(skillResource);

					skillInstance.transform.parent = m_CastTargets[i].APFeet;
					skillInstance.transform.localPosition = new Vector3(0, 0, -0.01f);

					GameObject.Destroy(skillInstance, (m_SkillTemplete.Touch_AttackCount * m_SkillTemplete.Touch_AttackDelay/1000f));
				}
			}
		}

		// The first heal fires almost immediately, then one follows every Touch_AttackDelay ms
		// until DoHeal has counted Touch_AttackCount ticks.
		InvokeRepeating("DoHeal", 0.001f, m_SkillTemplete.Touch_AttackDelay/1000f);

		//結界特效
		m_TouchEffect = GameObject.Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHealTouchEffect") as GameObject);
		m_TouchEffect.transform.parent = this.gameObject.transform;
		m_TouchEffect.transform.localPosition = new Vector3(0, 0, 0);
		//結界特效在地上必須要將z軸壓到最前
		float ranPosYRange = 10000f;
		float depthRange = 1e-5f;
		// Depth is derived from y to keep the ground effect in front: at y = 500, (500 - 10000) *
		// 1e-5 = -0.095, and subtracting 0.2 and then 0.1 gives z = -0.395.
		float yNormalizeValue = (m_RadiusIndicator.transform.position.y - ranPosYRange) * depthRange;
		float radiusZ = yNormalizeValue - 0.2f;
		float arrowZ = radiusZ - 0.1f;
		m_TouchEffect.transform.position = new Vector3(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y, arrowZ);

		//音效
		Project2App.PlaySoundEffectOneShotByGUID(20250);

		if(Project2App.instance.combatManager.IsReplayMode==false) {
			//hide radius indicator
			m_RadiusIndicator.GetComponent<Renderer>().enabled = false;

			//god power cast state
			GUIHUDFight.instance.SetGodPowerCasting(ENUM_GodPowerID.ENUM_GodPowerID_AngelHeal);
		}

		//結束施放神力
		Project2App.instance.combatManager.EndCastGodPower(m_GodPowerGUID);
		m_IsCasted = true;
	}

	/// <summary>
	/// Replays a recorded cast by showing the indicator at the recorded spot for one second,
	/// reusing the recorded targets and casting. The enum passed to CancelGodPowerCast is derived
	/// from the GUID, so GUID 21 gives (21 - 1) / 10 - 1 = 1.
	/// </summary>
	public void CastGodPower(ReplayKeyData replayKeyData) {
		//reset spot, set visible and invoke disable radius indicator
		m_RadiusIndicator.transform.position = new Vector3(replayKeyData.spot.x, replayKeyData.spot.y, m_RadiusIndicator.transform.position.z);
		m_RadiusIndicator.SetActive(true);
		Invoke("HideRadiusIndicator", 1f);

		//set targets
		m_ReplayTargetList = replayKeyData.targets;

		//cast god power
		CastGodPower();

		//cancel god power button state
		GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)((m_GodPowerGUID-1)/10-1), 1f);
	}

	#region 回復
	/// <summary>
	/// Each tick heals every target still present; live play heals only targets with hp above zero,
	/// while replay heals them regardless. After Touch_AttackCount ticks the object is destroyed,
	/// which also stops the repeating invoke.
	/// </summary>
	void DoHeal() {
		for(int i=0; i<m_CastTargets.Count; i++) {
			if(m_CastTargets[i] != null && m_CastTargets[i].gameObject != null) {
				AIOffenseTroops aiOffenseAI = m_CastTargets[i].gameObject.GetComponent<AIOffenseTroops>();
				if(Project2App.instance.combatManager.IsReplayMode == false) {
					if(aiOffenseAI.m_TempCitizenData.hp > 0) {
						aiOffenseAI.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Player, -1, m_SkillGUID, true);
					}
				}else {
					aiOffenseAI.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Player, -1, m_SkillGUID, true);
				}
			}
		}

		m_RepeatCounter++;
		if(m_RepeatCounter >= m_SkillTemplete.Touch_AttackCount) {
			OnGodPowerEnd();
		}
	}
	#endregion

	void OnGodPowerEnd() {
		// Clears the combat manager's reference before destroying, so it no longer points at this
		// object.
		Project2App.instance.combatManager.CastingGPAngelHeal = null;
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Samples 20 offsets from the target's range points around its range collider and reports a
	/// hit as soon as any of them lies inside the indicator's collider. The points array must hold
	/// at least 20 entries.
	/// </summary>
	bool IsTargetInSkillRange(AITroops target) {
		for(int i=0; i<20; i++) {
			Vector2 pointInCollider = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
			if(m_RadiusIndicator.GetComponent<Collider2D>().OverlapPoint(pointInCollider) == true) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Scheduled one second after a replayed cast.
	/// </summary>
	void HideRadiusIndicator() {
		m_RadiusIndicator.SetActive(false);
	}
}
