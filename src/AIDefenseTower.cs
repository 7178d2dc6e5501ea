/*
 * Runs one defense tower through combat. Init loads the tower's data, skill, colliders and
 * animator. Active starts a repeating Seeking scan that picks a live, visible, eligible offense
 * troop inside the attack range. The attack then moves through a chain of name-based Invoke calls:
 * StartCastSkill, StartAttackTargetTroops, an optional StartRotate/UpdateRotate turn, then
 * FireProjectile or FireElectronicBolt, which schedules StartCastSkill again until the target is
 * lost and seeking resumes. Outside replay mode, target changes, turns and attacks are recorded as
 * replay keys; in replay mode the public StartRotate(int), FireProjectile(int) and
 * FireElectronicBoltReplay drive the tower instead. Pause cancels the pending steps and DePause
 * restarts seeking.
 */
using UnityEngine;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Robot;

/// <summary>
/// The attack steps call each other by method name through Invoke, InvokeRepeating and
/// CancelInvoke, so renaming any of those methods changes the schedule without a compile error.
/// </summary>
public class AIDefenseTower : MonoBehaviour
{
    public int m_GUID { get; private set; }

    public ENUM_DefenseTowerState m_State { get; protected set; }

    private Building m_Building;

    public S_BuildingData m_BuildingData { get; private set; }

    public S_TempBuildingData m_TempBuildingData { get; private set; }

    public S_Unit_Tmp m_BuildingTemplete { get; private set; }

    public S_Skill_Tmp m_Skill { get; private set; }

    public AITroops m_TargetTroops { get; protected set; }

    /// <summary>
    /// Stays null until FireElectronicBoltReplay first runs; it is then refilled with that call's
    /// target list and passed on to every bolt fired.
    /// </summary>
    private List<int> m_TargetIDs;

    private GameObject m_ProjectilePrefab;

    private GameObject m_FirePoint;

    /// <summary>
    /// Each pooled projectile is parented to the tower and reused once it is inactive. The pool
    /// grows on demand in GetPooledProjectile and is never trimmed.
    /// </summary>
    private List<GameObject> m_PooledProjectiles = new List<GameObject>();

    /// <summary>
    /// Set only when Attr.MoveSpeed is 1; it sends StartAttackTargetTroops through StartRotate
    /// before firing.
    /// </summary>
    private bool m_NeedRoate;

    /// <summary>
    /// Target and current angles are sprite frame indices in 0..15 on a ring of 16 directions;
    /// StartRotate sets the target and UpdateRotate steps the current one.
    /// </summary>
    private int m_TargetAngle;

    private int m_CurrentAngle;
    
    private int m_OldAngle;

    private float m_RotateSpeed = 1f;

    /// <summary>
    /// Either +1 or -1, the frame step UpdateRotate adds on each tick.
    /// </summary>
    private int m_RotateDir;

    private float m_RotateInterval;

    /// <summary>
    /// Set when Attr.MoveSpeed is 1 or 2; FireProjectile then plays a three-step recoil tween
    /// through the shock points below.
    /// </summary>
    private bool m_NeedShock;

    /// <summary>
    /// A lies slightly behind the tower's rest position (away from the target), B slightly ahead,
    /// and C is the rest position. All three are recomputed on every shot.
    /// </summary>
    private Vector3 m_TowerShockPointA;

    private Vector3 m_TowerShockPointC;

    private Vector3 m_TowerShockPointB;

    public GameObject m_AttackRangeCollider { get; private set; }

    public GameObject m_MinAttackRangeCollider { get; private set; }

    public BoxCollider2D m_StraightLineCollider { get; private set; }

    private tk2dSpriteAnimator m_Animator;

    private string m_TowerAniName;

	/// <summary>
	/// Starts true so the first shot records a TowerAttack key. FireProjectile and
	/// FireElectronicBolt clear it after recording; ChangeTarget and Pause set it again.
	/// </summary>
	private bool m_TargetChanged = true;

    /// <summary>
    /// Each failed lookup logs and returns at once, so the fields after it stay unassigned and the
    /// tower is left half set up.
    /// </summary>
    public void Init(int guid)
    {
        m_GUID = guid;

        m_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];
        if (m_BuildingData == null)
        {
            Debug.LogError("m_BuildingData == null");
            return;
        }
        m_TempBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData[m_GUID];
        if (m_TempBuildingData == null)
        {
            Debug.LogError("m_TempBuildingData == null");
            return;
        }
        m_BuildingTemplete = GameDataDB.UnitDB.GetData(m_BuildingData.tmpID);
        if (m_BuildingTemplete == null)
        {
            Debug.LogError("m_BuildingTemplete == null");
            return;
        }
        m_Skill = GameDataDB.SkillDB.GetData(m_BuildingTemplete.SkillID_N);
        if (m_Skill == null)
        {
            Debug.LogError("m_Skill == null");
            return;
        }

        // m_Building is used right away with no null check.
        m_Building = Project2App.instance.mapManager.FindBuilding(m_GUID);

        m_AttackRangeCollider = m_Building.GetAttackRangeCollider();
        if (m_AttackRangeCollider == null)
        {
            Debug.LogError("m_AttackRangeCollider == null");
        }

        // The inner dead zone is optional. It is switched on but its renderer is hidden, so
        // IsTargetInAttackRange can test points against it without drawing it.
        m_MinAttackRangeCollider = m_Building.GetMinAttackRangeCollider();
        if (m_MinAttackRangeCollider != null)
        {
            m_MinAttackRangeCollider.SetActive(true);
            m_MinAttackRangeCollider.GetComponent<Renderer>().enabled = false;
        }

        m_Animator = GetComponent<tk2dSpriteAnimator>();
        m_Animator.AnimationEventTriggered += AnimationEventHandler;

        gameObject.AddComponent<tk2dSpriteAttachPoint>();

        // The attack clip is the current clip's name with "_a" added; FireProjectile plays it only
        // when Attr.MoveSpeed is 3.
        m_TowerAniName = m_Animator.CurrentClip.name + "_a";

        Transform firePoint = transform.Find("FirePoint");
        if (firePoint == null)
        {
            Debug.LogError("GUID: " + m_GUID + " " + m_BuildingTemplete.Name_CH + "找不到發射點.");
        }
        else
        {
            m_FirePoint = firePoint.gameObject;
        }

        // Attr.MoveSpeed chooses the tower's motion: 1 rotates and recoils, 2 only recoils, and
        // any other value does neither.
        if (m_BuildingTemplete.Attr.MoveSpeed == 1)
        {
            m_NeedRoate = true;
            m_NeedShock = true;
        }
        else if (m_BuildingTemplete.Attr.MoveSpeed == 2)
        {
            m_NeedShock = true;
        }

        if (m_NeedRoate)
        {
            // Frame 4 is the frame StartRotate gives for an aim angle of 0 degrees (target
            // straight along +x). The step interval works out to 1 / 8 = 0.125 s per frame.
            m_CurrentAngle = 4;
            gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);

            m_RotateInterval = m_RotateSpeed / 8;
        }

        // Cross missiles get a straight-line collider. It is raised by the same SpaceY / 2 * 48
        // offset StartRotate uses for the tower's aim point, and it starts at 34.5 degrees, the
        // value StartRotate sets for frame 2.
        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross)
        {
            GameObject lineCollider = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/StraightLineCollider");
            lineCollider.transform.parent = gameObject.transform;
            Vector3 pos = gameObject.transform.position;
            pos.y += m_BuildingTemplete.SpaceY / 2 * 48;
            lineCollider.transform.position = pos;
            m_StraightLineCollider = lineCollider.GetComponent<BoxCollider2D>();
            m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 34.5f);
        }
    }

    /// <summary>
    /// In replay mode seeking is not started, so only the replay entry points make the tower act.
    /// The range renderer is toggled in both modes.
    /// </summary>
    public void Active(bool isRendererEnable)
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            StartSeeking();
        }
        m_AttackRangeCollider.GetComponent<Renderer>().enabled = isRendererEnable;
    }

    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
    }

    private bool IsTargetInAttackRange(AITroops target)
    {
        if (target == null) return false;
        // The loop tests the outline points of the target's own range collider. A target is in
        // range if any one of them lies inside the attack range.
        for (int i = 0; i < target.m_SelfRangeColliderPoints.Length; i++)
        {
            Vector2 vec = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (m_AttackRangeCollider.GetComponent<Collider2D>().OverlapPoint(vec))
            {
                // The dead-zone test uses only the target's centre. A target whose centre is
                // inside the inner collider is rejected at once, even if other outline points
                // would fall in the outer range.
                if (m_MinAttackRangeCollider != null)
                {
                    vec = new Vector2(target.m_SelfRangeCollider.transform.position.x, target.m_SelfRangeCollider.transform.position.y);
                    if (m_MinAttackRangeCollider.GetComponent<Collider2D>().OverlapPoint(vec))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The first scan runs almost at once, then every 0.05 s until Seeking cancels the repeat.
    /// </summary>
    private void StartSeeking()
    {
        if (Project2App.instance.combatManager.IsReplayMode) return;
        
        m_State = ENUM_DefenseTowerState.ENUM_DefenseTowerState_Seeking;
        InvokeRepeating("Seeking", 0.0001f, 0.05f);
    }

    /// <summary>
    /// Builds a new candidate list on every tick and keeps repeating until at least one troop
    /// qualifies.
    /// </summary>
    private void Seeking()
    {
        List<AITroops> targets = new List<AITroops>();

        List<OffenseTroops> offenses = Project2App.instance.combatManager.GetOffenseTroops();
        for (int i = 0; i < offenses.Count; ++i)
        {
            // Unity's null test also catches destroyed objects, so troops removed from the scene
            // are skipped.
            if (offenses[i].gameObject != null)
            {
                AIOffenseTroops ai = offenses[i].gameObject.GetComponent<AIOffenseTroops>();
                if (ai.m_TempCitizenData.hp > 0 && !ai.Invisible)
                {
                    if (AITroops.CheckSkillEffectCitizen(m_Skill, offenses[i].ai.m_CitizenTemplete))
                    {
                        if (IsTargetInAttackRange(ai))
                        {
                            targets.Add(ai);
                        }
                    }
                }
            }
        }

        // The repeat is cancelled before the attack begins, so no further scans overlap the attack
        // chain.
        if (targets.Count == 1)
        {
            CancelInvoke("Seeking");

            m_TargetTroops = targets[0];
            BeforeAttackTargetTroops();
        }
        else if (targets.Count > 1)
        {
            // Picks the troop nearest the building centre. Troops with template GUID 1002000 to
            // 1002004 have 1000 taken off their distance: a normal troop at 300 loses to such a
            // troop at 1200, which counts as 200. The strict < keeps the earlier index on a tie.
            float minDist = 9999999.0f;
            int minIndex = 0;
            for (int i = 0; i < targets.Count; ++i)
            {
                float dist = Vector3.Distance(m_Building.GetBuildingCenterPosition(), targets[i].gameObject.transform.position);
                if (targets[i].m_CitizenTemplete.GUID >= 1002000 && targets[i].m_CitizenTemplete.GUID <= 1002004) dist -= 1000.0f;
                if (dist < minDist)
                {
                    minDist = dist;
                    minIndex = i;
                }
            }

            CancelInvoke("Seeking");

            m_TargetTroops = targets[minIndex];
            BeforeAttackTargetTroops();
        }
    }

    /// <summary>
    /// Invoke with zero delay runs StartCastSkill on a later frame instead of inside the Seeking
    /// tick.
    /// </summary>
    protected void BeforeAttackTargetTroops()
    {
        m_State = ENUM_DefenseTowerState.ENUM_DefenseTowerState_AttackTargetTroops;
        Invoke("StartCastSkill", 0.0f);
    }

    /// <summary>
    /// Checks the target again on every cast cycle. Out of range, dead, invisible or not rendered
    /// all count as lost; the tower then records a change and goes back to seeking.
    /// </summary>
    protected void StartCastSkill()
    {
        if (!IsTargetInAttackRange(m_TargetTroops))
            m_TargetTroops = null;

        if (m_TargetTroops == null ||
            (m_TargetTroops != null && m_TargetTroops.m_TempCitizenData.hp <= 0) ||
            (m_TargetTroops != null && (m_TargetTroops.Invisible || !m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)))
        {
            m_TargetTroops = null;
            ChangeTarget();
            Invoke("StartSeeking", 0.0f);
        }
        else
        {
            // Spell_DelayTime is in milliseconds; for example, 500 waits 0.5 s.
            Invoke("StartAttackTargetTroops", m_Skill.Spell_DelayTime / 1000.0f); 
        }
    }

    /// <summary>
    /// Rotating towers always end in FireProjectile, from StartRotate or UpdateRotate, even when
    /// the missile type is Electronic.
    /// </summary>
    private void StartAttackTargetTroops()
    {
        if (m_NeedRoate)
        {
            StartRotate();
        }
        else
        {
            if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Electronic)
            {
                FireElectronicBolt();
            }
            else
            {
                FireProjectile();
            }
        }
    }

    /// <summary>
    /// Cancels any turn still running, so a new target restarts rotation from the current frame.
    /// </summary>
    private void StartRotate()
    {
        CancelInvoke("UpdateRotate");

        if (m_TargetTroops == null || !m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)
        {
            ChangeTarget();
            Invoke("StartSeeking", 0.0f);
            return;
        }

        // The aim runs from the target lifted 55 units to the tower lifted SpaceY / 2 * 48 units.
        // Atan2 gives the angle in degrees with +x as 0 and counter-clockwise as positive.
        Vector3 targetPosition = new Vector3(m_TargetTroops.gameObject.transform.position.x, m_TargetTroops.gameObject.transform.position.y + 55, m_TargetTroops.gameObject.transform.position.z);
        Vector3 towerPosition = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + m_BuildingTemplete.SpaceY / 2 * 48, gameObject.transform.position.z);
        float dy = targetPosition.y - towerPosition.y;
        float dx = targetPosition.x - towerPosition.x;
        float radian = Mathf.Atan2(dy, dx);
        float angle = radian * 180 / Mathf.PI;

        // Cross towers snap to one of four diagonal frames (2, 6, 10, 14), one per quadrant, and
        // turn the line collider to match.
        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross)
        {
            if (angle > 0 && angle <= 90)
            {
                m_TargetAngle = 2;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 34.5f);
            }
            else if (angle > -90 && angle <= 0)
            {
                m_TargetAngle = 6;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 326f);
            }
            else if (angle > -180 && angle <= -90)
            {
                m_TargetAngle = 10;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 214.5f);
            }
            else if (angle > 90 && angle <= 180)
            {
                m_TargetAngle = 14;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 146f);
            }
        }
        else
        {
            // Frames count clockwise from frame 0 at 90 degrees: 45 degrees gives |2 - 4| = 2, 0
            // gives 4, -90 gives 8, -179 gives 7 + 4 = 11, and 135 gives 20 - 6 = 14.
            if (angle > 0 && angle <= 90)
            {
                m_TargetAngle = Mathf.Abs((int)(angle / 22.5f) - 4);
            }
            else if (angle > -90 && angle <= 0)
            {
                m_TargetAngle = (int)(Mathf.Abs(angle) / 22.5f) + 4;
            }
            else if (angle > -180 && angle <= -90)
            {
                m_TargetAngle = (int)(Mathf.Abs(angle) / 22.5f) + 4;
            }
            else if (angle > 90 && angle <= 180)
            {
                m_TargetAngle = 20 - (int)(angle / 22.5f);
            }
        }

        // Only the last branch can reach 16, for angles between 90 and 112.5 (for example 100
        // gives 20 - 4 = 16). It wraps to frame 0.
        if (m_TargetAngle >= 16) m_TargetAngle = 0;

        m_OldAngle = m_CurrentAngle;
        // If the tower already faces the target it fires after 0.1 s. In replay mode that shot
        // comes from FireProjectile(int) instead.
        if (m_OldAngle == m_TargetAngle)
        {
            if (!Project2App.instance.combatManager.IsReplayMode)
                Invoke("FireProjectile", 0.1f);
        }
        else
        {
            // A gap over 8 frames means the other way round the 16-frame ring is shorter. From 1
            // to 14 the gap is +13, so the direction is -1 and the turn goes 1, 0, 15, 14 in three
            // steps.
            if (Mathf.Abs(m_TargetAngle - m_OldAngle) > 8)
            {
                if ((m_TargetAngle - m_OldAngle) < 0)
                {
                    m_RotateDir = 1;
                }
                else
                {
                    m_RotateDir = -1;
                }
            }
            else
            {
                if ((m_TargetAngle - m_OldAngle) < 0)
                {
                    m_RotateDir = -1;
                }
                else
                {
                    m_RotateDir = 1;
                }
            }

            // Records the turn with the target's GUID, timed from combat start; replay passes that
            // GUID to StartRotate(int).
            if (!Project2App.instance.combatManager.IsReplayMode)
            {
                ReplayKeyData data = new ReplayKeyData();
                data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerRotate;
                data.guid = m_GUID;
                data.targets = new List<int>();
                data.targets.Add(m_TargetTroops.m_GUID);

                Project2App.instance.combatManager.AddReplayKeyData(data);
            }

            // Steps one frame every m_RotateInterval (0.125 s) until UpdateRotate reaches the
            // target frame.
            InvokeRepeating("UpdateRotate", m_RotateInterval, m_RotateInterval);
        }
    }

    /// <summary>
    /// Replay entry point. It resolves the GUID to the troop's AIOffenseTroops and quietly does
    /// nothing if any lookup fails.
    /// </summary>
    public void StartRotate(int guid)
    {
        OffenseTroops offense = Project2App.instance.combatManager.FindOffenseTroops(guid);
        if (offense == null) return;
        GameObject soldier = offense.gameObject;
        if (soldier == null) return;
        m_TargetTroops = soldier.GetComponent<AIOffenseTroops>();
        if (m_TargetTroops == null) return;

        StartRotate();
    }

    private void UpdateRotate()
    {
        // Wraps the frame from -1 to 15 and from 16 to 0. Since the target lies in 0..15 and each
        // step is ±1, it is reached within 15 ticks.
        m_CurrentAngle += m_RotateDir;
        if (m_CurrentAngle == -1)
        {
            m_CurrentAngle = 15;
        }
        else if (m_CurrentAngle == 16)
        {
            m_CurrentAngle = 0;
        }

        gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);

        if (m_CurrentAngle == m_TargetAngle)
        {
            CancelInvoke("UpdateRotate");

            if (!Project2App.instance.combatManager.IsReplayMode)
                Invoke("FireProjectile", 0.1f);
        }
    }

    /// <summary>
    /// Runs from the rotation path or StartAttackTargetTroops in live play, and from the repeat set
    /// up by FireProjectile(int) in replay. In replay mode the target checks and rescheduling are
    /// skipped.
    /// </summary>
    private void FireProjectile()
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            if (m_TargetTroops == null || !m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)
            {
                ChangeTarget();
                Invoke("StartSeeking", 0.0f);
                return;
            }
        }

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            // A TowerAttack key is written only for the first shot after a target change. Later
            // shots at the same target are implied by the repeating replay fire.
            if (m_TargetChanged)
            {
                m_TargetChanged = false;

                ReplayKeyData data = new ReplayKeyData();
                data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerAttack;
                data.guid = m_GUID;
                data.targets = new List<int>();
                data.targets.Add(m_TargetTroops.m_GUID);

                Project2App.instance.combatManager.AddReplayKeyData(data);
            }
        }

        // MoveTowards with a negative step moves away from the target. At a distance of 500, point
        // A is 30 units back and B is 15 units forward, both offset from the unraised position.
        // The oncomplete callbacks chain A, then B, then C at speeds 800, 300 and 100.
        if (m_NeedShock)
        {
            Vector3 targetPosition = m_TargetTroops.transform.position;
            Vector3 towerPosition = transform.position;
            towerPosition.y += m_BuildingTemplete.SpaceY / 2 * 48;

            float distance = Vector3.Distance(towerPosition, targetPosition);
            m_TowerShockPointA = transform.position + (Vector3.MoveTowards(towerPosition, targetPosition, distance * -0.06f) - towerPosition);
            m_TowerShockPointB = transform.position + (Vector3.MoveTowards(towerPosition, targetPosition, distance * 0.03f) - towerPosition);
            m_TowerShockPointC = transform.position;

            iTween.MoveTo(gameObject,
                            iTween.Hash("x", m_TowerShockPointA.x,
                                        "y", m_TowerShockPointA.y,
                                        "z", transform.position.z,
                                        "speed", 800,
                                        "easetype", iTween.EaseType.easeOutSine,
                                        "oncomplete", "MoveToTowerShockPointB"));
        }

        if (m_BuildingTemplete.Attr.MoveSpeed == 3)
        {
            m_Animator.Play(m_TowerAniName);
        }

        // The pool hands back an inactive object, so it is switched on here before being placed at
        // the fire point.
        GameObject projectile = GetPooledProjectile();
        projectile.SetActive(true);
        projectile.transform.localPosition = m_FirePoint.transform.localPosition;
        projectile.GetComponent<Projectile>().Fire(m_TargetTroops.gameObject, false, m_Skill, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING, m_StraightLineCollider, 0f, null);

        if (m_Skill.Missile_Sound != null)
        {
            SoundEffect.PlayOneShot(m_Skill.Missile_Sound);
        }

        // The effect prefab is loaded from Resources on every shot, and each copy is destroyed
        // after 3 s.
        if (m_Skill.FirePointEffect != null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Prefabs/Effect/");
            sb.Append(m_Skill.FirePointEffect.ToString());

			GameObject cachedEffect = Resources.Load(sb.ToString()) as GameObject;
            if (cachedEffect == null)
            {
                Debug.LogError("發射點特效不存在: " + sb.ToString());
            }
            else
            {
                GameObject effect = UnityEngine.Object.Instantiate(cachedEffect);
                effect.transform.position = m_FirePoint.transform.position;

                UnityEngine.Object.Destroy(effect, 3f);
            }
        }

        // After a live shot: if the target has left range, a change is recorded and seeking
        // resumes once the attack's duration has passed. Otherwise the next cast is scheduled
        // after that duration scaled by 100 / AttackSpeed. For example, a delay of 200 ms and a
        // count of 3 give 0.6 s; at AttackSpeed 150 that becomes 0.4 s.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            if (!IsTargetInAttackRange(m_TargetTroops))
            {
                ChangeTarget();
                Invoke("StartSeeking", m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f);
                CancelInvoke("StartCastSkill");
            }
            else
            {
                float time = m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f * (100.0f / m_BuildingTemplete.Attr.AttackSpeed);
                Invoke("StartCastSkill", time);
            }
        }
    }

    /// <summary>
    /// Replay entry point for TowerAttack keys. A GUID of -1 stops the repeating fire. Any other
    /// GUID sets the target and fires at once, then at the same interval as live play.
    /// </summary>
    public void FireProjectile(int guid)
    {
        if (guid == -1)
        {
            if (IsInvoking("FireProjectile"))
            {
                CancelInvoke("FireProjectile");
            }
            return;
        }

        OffenseTroops offense = Project2App.instance.combatManager.FindOffenseTroops(guid);
        if (offense == null) return;

        m_TargetTroops = offense.gameObject.GetComponent<AIOffenseTroops>();
        if (m_TargetTroops == null) return;
        
        float time = m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f * (100.0f / m_BuildingTemplete.Attr.AttackSpeed);
        InvokeRepeating("FireProjectile", 0.0f, time);
    }

    /// <summary>
    /// Returns the first inactive pooled projectile. If none is free, it builds a new one from
    /// Prefabs/Projectile/ plus Missile_ResID, left inactive and parented to the tower.
    /// </summary>
    private GameObject GetPooledProjectile()
    {
        for (int i = 0; i < m_PooledProjectiles.Count; ++i)
        {
            if (!m_PooledProjectiles[i].activeInHierarchy)
            {
                return m_PooledProjectiles[i];
            }
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("Prefabs/Projectile/");
        sb.Append(m_Skill.Missile_ResID);

        GameObject projectile = Singleton<PrefabManager>.instance.Instantiate(sb.ToString());
        projectile.SetActive(false);
        projectile.transform.parent = transform;
        projectile.transform.localPosition = m_FirePoint.transform.localPosition;

        m_PooledProjectiles.Add(projectile);

        return projectile;
    }

    /// <summary>
    /// Bolts are not pooled; a new instance is made from the loaded prefab on every call.
    /// </summary>
    private void FireElectronicBolt()
    {
        if (m_TargetTroops == null || !m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)
        {
            ChangeTarget();
            Invoke("StartSeeking", 0.0f);
            return;
        }

        // Stays -1 unless this call records a TowerAttack key, in which case it takes that key's
        // time; it is passed on to ElectronicAttack.Fire.
        float time = -1.0f;

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            if (m_TargetChanged)
            {
                m_TargetChanged = false;

                ReplayKeyData data = new ReplayKeyData();
                data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                time = data.time;
                data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerAttack;
                data.guid = m_GUID;
                data.targets = new List<int>();
                data.targets.Add(m_TargetTroops.m_GUID);

                Project2App.instance.combatManager.AddReplayKeyData(data);
            }
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("Prefabs/Projectile/");
        sb.Append(m_Skill.Missile_ResID);

        GameObject cachedElectronicBolt = Resources.Load(sb.ToString()) as GameObject;
        if (cachedElectronicBolt == null)
        {
            Debug.LogError("閃電特效不存在: " + sb.ToString());
        }
        else
        {
            GameObject instance = UnityEngine.Object.Instantiate(cachedElectronicBolt);
            instance.SetActive(true);
            instance.transform.parent = transform;
            instance.transform.localPosition = m_FirePoint.transform.localPosition;
            instance.GetComponent<ElectronicAttack>().Fire(m_TargetTroops.gameObject, m_Skill, time, m_TargetIDs);

            if (m_Skill.Missile_Sound != null)
            {
                SoundEffect.PlayOneShot(m_Skill.Missile_Sound);
            }
        }
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            if (!IsTargetInAttackRange(m_TargetTroops))
            {
                ChangeTarget();
                Invoke("StartSeeking", m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f);
                CancelInvoke("StartCastSkill");
            }
            else
            {
                float fireTime = m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f * (100.0f / m_BuildingTemplete.Attr.AttackSpeed);
                Invoke("StartCastSkill", fireTime);
            }
        }
    }

    /// <summary>
    /// Replay entry point for electronic towers. A first element of -1 stops the repeating fire.
    /// Otherwise the first GUID becomes the target, the whole list is kept in m_TargetIDs, and the
    /// bolt repeats at the live attack interval.
    /// </summary>
    public void FireElectronicBoltReplay(List<int> targets)
    {
        if (m_TargetIDs == null)
        {
            m_TargetIDs = new List<int>();
        }

        if (targets[0] == -1)
        {
            if (IsInvoking("FireElectronicBolt"))
            {
                CancelInvoke("FireElectronicBolt");
            }
            return;
        }
        m_TargetIDs.Clear();
        m_TargetTroops = Project2App.instance.combatManager.FindOffenseTroops(targets[0]).gameObject.GetComponent<AIOffenseTroops>();
        if (m_TargetTroops == null) return;
        m_TargetIDs.AddRange(targets);

        float time = m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f * (100.0f / m_BuildingTemplete.Attr.AttackSpeed);
        InvokeRepeating("FireElectronicBolt", 0.0f, time);
    }

    /// <summary>
    /// Second recoil step, started by the tween's oncomplete callback once point A is reached; the
    /// tween speed drops from 800 to 300.
    /// </summary>
    private void MoveToTowerShockPointB()
    {
        iTween.MoveTo(gameObject,
                        iTween.Hash("x", m_TowerShockPointB.x,
                                    "y", m_TowerShockPointB.y,
                                    "z", transform.position.z,
                                    "speed", 300,
                                    "easetype", iTween.EaseType.easeOutSine,
                                    "oncomplete", "MoveToTowerShockPointC"));
    }

    /// <summary>
    /// Last recoil step, back to the rest position at speed 100, with no further callback.
    /// </summary>
    private void MoveToTowerShockPointC()
    {
        iTween.MoveTo(gameObject,
                        iTween.Hash("x", m_TowerShockPointC.x,
                                    "y", m_TowerShockPointC.y,
                                    "z", transform.position.z,
                                    "speed", 100,
                                    "easetype", iTween.EaseType.easeOutSine));
    }

	/// <summary>
	/// Records a TowerAttack key with target -1, the value FireProjectile(int) and
	/// FireElectronicBoltReplay treat as a stop. It also sets m_TargetChanged so the next shot
	/// records its new target.
	/// </summary>
	private void ChangeTarget ()
	{
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            m_TargetChanged = true;

            ReplayKeyData data = new ReplayKeyData();
            data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerAttack;
            data.guid = m_GUID;
            data.targets = new List<int>();
            data.targets.Add(-1);

            Project2App.instance.combatManager.AddReplayKeyData(data);
        }
	}

    /// <summary>
    /// Drops the target and cancels the pending seeking, turning, casting and projectile steps.
    /// DePause is cancelled before being scheduled again, so a later pause replaces the earlier
    /// wake-up time instead of adding a second one.
    /// </summary>
    public void Pause(float duration)
    {
        m_TargetTroops = null;
        m_TargetChanged = true;

        CancelInvoke("StartSeeking");
        CancelInvoke("Seeking");
        CancelInvoke("UpdateRotate");
        CancelInvoke("StartCastSkill");
        CancelInvoke("StartAttackTargetTroops");
        CancelInvoke("FireProjectile");
        CancelInvoke("DePause");
        Invoke("DePause", duration);

        m_Building.CombatPause(duration);
    }

    /// <summary>
    /// Seeking restarts only in live play; in replay mode the recorded keys resume the tower.
    /// </summary>
    public void DePause()
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            StartSeeking();
        }
    }
}
