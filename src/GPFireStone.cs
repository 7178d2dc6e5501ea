/*
 * Runs a fire-stone god power. The player presses to set impact point A, drags to aim, and
 * releases to cast; pressing on UI or releasing over the cancel area aborts instead. Casting
 * records a replay key and tweens an effect from above and to the side down onto A. The effect
 * then slides toward B, which lies m_KernelOffset from A along the drag direction, and FixedUpdate
 * damages defense-side troops and buildings near the kernel during the slide. In replay mode input
 * is skipped: CastGodPower(ReplayKeyData) restores A, B and the recorded targets, and those
 * targets are hit again on a timer instead of by physics.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Robot;

public class GPFireStone : MonoBehaviour {
    /// <summary>
    /// Radius, in world units, of the damage circle around the kernel each physics step.
    /// </summary>
    private const float m_KernelRadius = 32f;
    /// <summary>
    /// Distance from A to B; B is rescaled to exactly this length along the drag direction.
    /// </summary>
    private const float m_KernelOffset = 300f;
    /// <summary>
    /// Speed of the A-to-B slide, so the 300-unit slide takes about 300 / 200 = 1.5 seconds, the
    /// same span DoReplayDamage spreads its hits over.
    /// </summary>
    private const float m_KernelSpeed = 200f;

    private int m_GodPowerGUID;
    private int m_SkillGUID;

    /// <summary>
    /// Set when the cast starts; from then on Update ignores mouse input.
    /// </summary>
    private bool m_IsCasted = false;
    /// <summary>
    /// True from impact until the slide ends, and only if combat has not ended; gates DoDamage.
    /// </summary>
    private bool m_DoingDamage = false;
    /// <summary>
    /// Used as a set of collider instance IDs already hit (value equals key), so each collider is
    /// damaged at most once per cast.
    /// </summary>
    private Dictionary<int, int> m_HitTroops;
    private Dictionary<int, int> m_HitBuildings;

    private Vector3 m_TargetPosA;
    private Vector3 m_TargetPosB;

    private GameObject m_ProgressEffect;
    private GameObject m_FlameEffect;
    private GameObject m_KernelEffect;
    private GameObject m_HitEffect;

    private GameObject m_Indicator;

    private float m_ShakeDecay = 0.005f;
    private float m_ShakeMaxIntensity = 4f;
    /// <summary>
    /// At or above m_ShakeMaxIntensity the shake is idle. CastGodPower sets it to 0 and Update adds
    /// m_ShakeDecay each frame, so a full shake would last 4 / 0.005 = 800 frames unless
    /// OnGodPowerHit ends it first.
    /// </summary>
    private float m_ShakeIntensity;
    private Vector3 m_CameraOriginPosition;

    // 施放神力戰報
    private ReplayKeyData m_ReplayKeyData;
    private List<int> m_ReplayTargetList;
    private int m_ReplayTargetListIndex;
    /// <summary>
    /// Entry returned by AddReplayKeyData; DoDamage appends each hit target to its list.
    /// </summary>
    private ReplayKeyData m_ReplayKeyDataRef;

    private void Start() {
        m_ShakeIntensity = m_ShakeMaxIntensity;
        m_HitTroops = new Dictionary<int, int>();
        m_HitBuildings = new Dictionary<int, int>();
        // The aiming arrow is created hidden and parented here, so it is destroyed along with this
        // object.
        m_Indicator = UnityEngine.Object.Instantiate((Resources.Load("Prefabs/Effect/DirectArrow_Icon") as GameObject));
        m_Indicator.transform.parent = this.gameObject.transform;
        m_Indicator.name = "GodPowerIndicator";
        m_Indicator.SetActive(false);
    }

    private void Update() {
        // Runs only in live play and before a cast. The hold and release branches also require the
        // indicator, which only a press off the UI shows.
        if (!Project2App.instance.combatManager.IsReplayMode && !m_IsCasted) {
            if (Input.GetMouseButtonDown(0)) {
                // A press on the HUD aborts the whole power instead of aiming.
                if (GUIHUDFight.instance.IsMouseOnUI()) {
                    GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_FireStone, 0.1f);
                    Project2App.instance.combatManager.CastingGPFireStone = null;
                    Destroy(this.gameObject);
                    return;
                }

                // A press on the barrack UI is ignored without aborting; the indicator stays
                // hidden, so the hold and release branches do nothing.
                if (GUIHUDFight.instance.IsMouseOnBarrackUI())
                    return;

                m_TargetPosA = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Depth follows screen height: for y = 500, z = (500 - 10000) * 0.00001 - 0.2 =
                // -0.295.
                m_TargetPosA.z = (m_TargetPosA.y - 10000) * 0.00001f - 0.2f;
                m_Indicator.SetActive(true);
                Vector3 pos = m_TargetPosA;
                // The indicator is drawn at a fixed depth, apart from the depth computed for A.
                pos.z = -50f;
                m_Indicator.transform.position = pos;
                GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(true);
            } else if (Input.GetMouseButton(0) && m_Indicator.activeInHierarchy) {  // 按著滑鼠拉動
                m_TargetPosB = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Nudges B when it sits exactly on A so the direction is never zero-length before
                // normalizing.
                if (m_TargetPosB.x == m_TargetPosA.x && m_TargetPosB.y == m_TargetPosA.y) {
                    m_TargetPosB.x -= 3;
                    m_TargetPosB.y += 2;
                }
                m_TargetPosB.z = (m_TargetPosB.y - 10000) * 0.00001f - 0.2f;

                Vector3 dir = m_TargetPosB - m_TargetPosA;
                dir.Normalize();
                // Any drag length maps to the same distance; for example, a 50-unit drag to the
                // right puts B about 300 units right of A.
                m_TargetPosB = m_TargetPosA + dir * m_KernelOffset;
                // The indicator rotation is the WelriNia angle from A to B, less 90 degrees.
                float a = WelriNia.AngleBetweenPoints(m_TargetPosA, m_TargetPosB) - 90;

                Quaternion rot = Quaternion.Euler(0, 0, a);
                m_Indicator.transform.localRotation = rot;

                // Swaps the cancel area's renderer for its mask while the pointer, seen through
                // the GUI camera, is over it.
                if (GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition))) {
                    GUIHUDFight.instance.m_GodPowerCancelArea.GetComponent<Renderer>().enabled = false;
                    GUIHUDFight.instance.m_GodPowerCancelAreaMask.GetComponent<Renderer>().enabled = true;
                } else {
                    GUIHUDFight.instance.m_GodPowerCancelArea.GetComponent<Renderer>().enabled = true;
                    GUIHUDFight.instance.m_GodPowerCancelAreaMask.GetComponent<Renderer>().enabled = false;
                }
            } else if (Input.GetMouseButtonUp(0) && m_Indicator.activeInHierarchy) { // 放開
                // Releasing over the cancel area aborts the cast and hides that area.
                if (GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition))) {
                    GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
                    GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_FireStone, 0.1f);
                    Project2App.instance.combatManager.CastingGPFireStone = null;
                    Destroy(this.gameObject);
                    return;
                }

                // B is recomputed from the release position, because the pointer may have moved
                // since the last hold frame.
                m_TargetPosB = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (m_TargetPosB.x == m_TargetPosA.x && m_TargetPosB.y == m_TargetPosA.y) {
                    m_TargetPosB.x -= 3;
                    m_TargetPosB.y += 2;
                }
                m_TargetPosB.z = (m_TargetPosB.y - 10000) * 0.00001f - 0.2f;

                Vector3 dir = m_TargetPosB - m_TargetPosA;
                dir.Normalize();
                m_TargetPosB = m_TargetPosA + dir * m_KernelOffset;

                // CastGodPower sets m_IsCasted, so this release is the last input handled.
                CastGodPower();
                m_Indicator.SetActive(false);
                GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
            }
        }

        // Shakes the camera around the position stored at cast time, while intensity rises back
        // toward the maximum.
        if (m_ShakeIntensity < m_ShakeMaxIntensity) {
            Camera.main.gameObject.transform.position = m_CameraOriginPosition + UnityEngine.Random.insideUnitSphere * m_ShakeIntensity;
            m_ShakeIntensity += m_ShakeDecay;
        }
    }

    private void FixedUpdate() {
        // Replays take no physics damage; DoReplayDamage applies the recorded hits instead.
        if (m_DoingDamage && !Project2App.instance.combatManager.IsReplayMode)
            DoDamage();
    }

    /// <summary>
    /// If no template exists for guid, both GUIDs keep their previous values (0 when Init has not
    /// succeeded before).
    /// </summary>
    public void Init(int guid) {
        S_GodPower_Tmp tmp = GameDataDB.GodPowerDB.GetData(guid);

        if (tmp == null) {
            Debug.Log("無法取得神力樣板資料: " + guid);
            return;
        }

        m_GodPowerGUID = guid;
        m_SkillGUID = tmp.SkillTmpID;
    }

    private void CastGodPower() {
        m_ReplayKeyData = new ReplayKeyData();

        // 結束就不能使用神力
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End) {
            Project2App.instance.combatManager.CastingGPFireStone = null;
            Destroy(this.gameObject);
            return;
        }        

        // In replay the HUD is updated through CancelGodPowerCast in the replay overload instead.
        if (!Project2App.instance.combatManager.IsReplayMode)
            GUIHUDFight.instance.SetGodPowerCasting(ENUM_GodPowerID.ENUM_GodPowerID_FireStone);

        m_IsCasted = true;

        // 記錄施放神力戰報
        if (!Project2App.instance.combatManager.IsReplayMode) {
            m_ReplayKeyData = new ReplayKeyData();
            // The time is stored relative to combat start so a replay can schedule the cast at the
            // same offset.
            m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower;
            m_ReplayKeyData.guid = m_GodPowerGUID;
            m_ReplayKeyData.targets = new List<int>();
            // Only x and y of A and B are saved; the replay overload rebuilds z with the same
            // height formula.
            m_ReplayKeyData.spot = new Vector2(m_TargetPosA.x, m_TargetPosA.y);
            m_ReplayKeyData.direction = new Vector2(m_TargetPosB.x, m_TargetPosB.y);
            m_ReplayKeyDataRef = Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
        }

        m_ProgressEffect = UnityEngine.Object.Instantiate((Resources.Load("Prefabs/GodPower/GPFireStoneProgressEffect") as GameObject));
        m_FlameEffect = m_ProgressEffect.transform.Find("Flame").gameObject;
        m_KernelEffect = m_ProgressEffect.transform.Find("Kernel").gameObject;

        Project2App.PlaySoundEffectOneShotByGUID(20240);
        //上鋪
        if (Mathf.Abs(WelriNia.AngleBetweenPoints(m_TargetPosA, m_TargetPosB)) <= 90) {
            // If the WelriNia angle from A to B has magnitude 90 or less, the effect starts 900
            // left of and 1000 above A, tilted 45 degrees; otherwise it starts 900 right, tilted
            // -45.
            m_ProgressEffect.transform.localEulerAngles = new Vector3(0, 0, 45);
            m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x - 900, m_TargetPosA.y + 1000, m_TargetPosA.z);
        } else {
            m_ProgressEffect.transform.localEulerAngles = new Vector3(0, 0, -45);
            m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x + 900, m_TargetPosA.y + 1000, m_TargetPosA.z);
        }

        //這邊是往A作tween
        m_ProgressEffect.transform.DOMove(m_TargetPosA, 1500.0f, false).SetSpeedBased(true).SetEase(Ease.InCubic).OnComplete(OnGodPowerHit);

        // The camera position is captured here so the shake and OnGodPowerHit can restore it.
        m_CameraOriginPosition = Camera.main.gameObject.transform.position;
        m_ShakeIntensity = 0;
    }

    // 重播時
    public void CastGodPower(ReplayKeyData replayKeyData) {
        // Rebuilds A and B from the replay key, using the same depth-from-height formula as live
        // input.
        m_TargetPosA = new Vector3(replayKeyData.spot.x, replayKeyData.spot.y, (replayKeyData.spot.y - 10000) * 0.00001f - 0.2f);
        m_TargetPosB = new Vector3(replayKeyData.direction.x, replayKeyData.direction.y, (replayKeyData.direction.y - 10000) * 0.00001f - 0.2f);
        m_ReplayTargetList = replayKeyData.targets;

        CastGodPower();

        // The enum value comes from the GUID arithmetic shown; for GUID 21, (21 - 1) / 10 - 1 = 1.
        GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)((m_GodPowerGUID - 1) / 10 - 1), 1f);    // 初始化神力UI倒數時間
    }

    // 命中時
    private void OnGodPowerHit() {
        // Ends the Update shake by restoring the camera and setting intensity back to maximum,
        // before iTween runs its own 1.2 second shake.
        Camera.main.gameObject.transform.position = m_CameraOriginPosition;
        m_ShakeIntensity = m_ShakeMaxIntensity;

        m_FlameEffect.SetActive(false);
        m_ProgressEffect.transform.localEulerAngles = new Vector3(0, 0, 0);

        m_HitEffect = UnityEngine.Object.Instantiate((Resources.Load("Prefabs/GodPower/GPFireStoneHitEffect") as GameObject));
        m_HitEffect.transform.position = new Vector3(m_TargetPosA.x, m_TargetPosA.y - 10f, m_TargetPosA.z - 0.1f);

        iTween.Stop(Camera.main.gameObject);
        iTween.ShakePosition(Camera.main.gameObject, iTween.Hash(
                                                       "amount", new Vector3(15, 15, 15),
                                                       "time", 1.2f));

        //這邊是往B作tween
        m_ProgressEffect.transform.DOMove(m_TargetPosB, m_KernelSpeed, false).SetSpeedBased(true).SetEase(Ease.InOutQuint).OnComplete(OnGodPowerEnd);

        Project2App.PlaySoundEffectOneShotByGUID(20241);
        Project2App.PlaySoundEffectOneShotByGUID(20242);

        // 施放神力結束
        Project2App.instance.combatManager.EndCastGodPower(m_GodPowerGUID);

        // Damage is enabled only while combat is still running.
        if (Project2App.instance.combatManager.GetCombatData().state != ENUM_CombatState.ENUM_CombatState_End)
            m_DoingDamage = true;

        //重播
        if (Project2App.instance.combatManager.IsReplayMode) {
            if (m_ReplayTargetList != null) {
                // Spreads the recorded hits over 1.5 seconds; with 3 targets they come every 0.5
                // seconds, with the first almost at once.
                float time = 1.5f / m_ReplayTargetList.Count;
                InvokeRepeating("DoReplayDamage", 0.0001f, time);
                m_ReplayTargetListIndex = 0;
            }
        }
    }

    private void DoDamage() {
        // The damage circle follows the Kernel child as the effect slides, using only its x and y.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(m_KernelEffect.transform.position.x, m_KernelEffect.transform.position.y), m_KernelRadius);

        for (int i = 0; i < colliders.Length; ++i) {
            if (colliders[i].gameObject.tag == "DefenseSideTroop") {
                int instanceID = colliders[i].GetInstanceID();

                //避免短時間內因Collider進入離開所造成的重複攻擊
                if (!m_HitTroops.ContainsKey(instanceID)) {
                    m_HitTroops.Add(instanceID, instanceID);
                    // The troop's AI component sits two parents above the collider.
                    AITroops troop = colliders[i].transform.parent.parent.GetComponent<AITroops>();
                    troop.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);
                    m_ReplayKeyDataRef.targets.Add(troop.m_GUID);
                }
            } else if (colliders[i].gameObject.tag == "DefenseSideBuilding") {
                int instanceID = colliders[i].GetInstanceID();

                //避免短時間內因Collider進入離開所造成的重複攻擊
                if (!m_HitBuildings.ContainsKey(instanceID)) {
                    m_HitBuildings.Add(instanceID, instanceID);
                    Building building = colliders[i].transform.parent.gameObject.GetComponent<Building>();
                    if (building != null) {
                        building.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);
                        // Buildings are stored as GUID + 1000 so a replay can tell them from
                        // troops by value alone.
                        m_ReplayKeyDataRef.targets.Add(building.m_GUID + 1000);
                    }
                }
            }
        }
    }

    void OnGodPowerEnd() {
        m_DoingDamage = false;
        // Damage stops at once, but teardown waits 0.5 seconds.
        Invoke("DisableProgressEffect", 0.5f);
    }

    private void DisableProgressEffect() {
        // Removes the effect, clears the manager's reference to this power, then destroys this
        // object.
        m_ProgressEffect.SetActive(false);
        Destroy(m_ProgressEffect);

        Project2App.instance.combatManager.CastingGPFireStone = null;
        Destroy(this.gameObject);            
    }

    //重播
    void DoReplayDamage() {
        // The repeating call ends itself on the first tick after the list is used up.
        if (m_ReplayTargetListIndex >= m_ReplayTargetList.Count) {
            CancelInvoke("DoReplayDamage");
        } else {
            // Values of 1000 and above are decoded as buildings by subtracting 1000; lower values
            // are looked up as defense troops.
            if (m_ReplayTargetList[m_ReplayTargetListIndex] >= 1000) {
                Project2App.instance.mapManager.FindBuilding(m_ReplayTargetList[m_ReplayTargetListIndex] - 1000).BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);
            } else {
                Project2App.instance.combatManager.FindDefenseTroopsAI(m_ReplayTargetList[m_ReplayTargetListIndex]).BeAttack(ENUM_AttackerType.ENUM_AttackerType_Player, 90001, m_SkillGUID, true, 1.0f);
            }
            m_ReplayTargetListIndex++;
        }
    }
}
