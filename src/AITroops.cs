/*
 * Runs one combat unit on the tile grid. Init loads the citizen template and up to three skills,
 * builds seek, attack and self colliders under the feet anchor, pools projectiles for the normal
 * skill and attaches an HP bar. Movement gets an A* path from the combat manager or the PK manager
 * and copies it into m_PathNodes. DOTween moves are then chained so that each finished tween calls
 * Step for the next node, until ReachDestination runs. Hits and heals take attack and defense
 * values from role data chosen by m_IsPKTroops, m_Side and UsePveBarrackFlag. Buffs, damage over
 * time and tint resets run on Invoke timers, and subclasses fill in the empty virtual hooks.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Robot;

public class AITroops : MonoBehaviour
{
    /// <summary>
    /// Nine pixel offsets, indexed by m_TroopsID % 9, are added to every tile target in BeginMove
    /// and Step and to the aim point in GetBeAimPos. Units sharing a tile therefore stand apart
    /// instead of stacking. For example, troop ID 12 gives index 3, so that unit aims 10 right and
    /// 7 up of the tile point. The array is static and public, so editing it shifts every unit at
    /// once.
    /// </summary>
    public static Vector2[] m_MoveOffsets = new Vector2[] {
        new Vector2 {x = -10, y = 7 },
        new Vector2 {x = 0 , y = 0},
        new Vector2 {x = 10, y = -7 },
        new Vector2 {x = 10, y = 7 },
        new Vector2 {x = -10, y = -7 },
        new Vector2 {x = -10, y = 0 },
        new Vector2 {x = 10, y = 0 },
        new Vector2 {x = 0, y = 7 },
        new Vector2 {x = 0, y = -7 },
    };
    /// <summary>
    /// Set once in Init. It is the key this unit uses in its side's role data
    /// (CalFinalDefense_Citizen, SetCitizenAttr_Final's record lookups), in
    /// FindOffenseTroops/FindDefenseTroops and in recorded replay keys.
    /// </summary>
    public int m_GUID { get; private set; }
    public ENUM_SIDE m_Side { get; protected set; }
    public ENUM_AIType m_AIType { get; protected set; }

    /// <summary>
    /// Grid coordinates of the last tile the unit fully reached. InitPosition sets them and Step
    /// sets them from each reached path node, so while a tween runs they still hold the previous
    /// node, not the tile being walked to.
    /// </summary>
    public int m_X { get; protected set; }
    public int m_Y { get; protected set; }

    /// <summary>
    /// Must be assigned before Init, which reads tmpID from it to fetch the template; the setter is
    /// protected, so a subclass fills it.
    /// </summary>
    public S_CitizenData m_CitizenData { get; protected set; }
    /// <summary>
    /// Holds the live hp and the final attributes (moveSpeed, sightRange, attackRange, maxHP) read
    /// throughout movement, range colliders, damage and the HP bar. hp can drop below zero briefly
    /// before BeAttack or DOTDamage clamps it to 0.
    /// </summary>
    public S_TempCitizenData m_TempCitizenData { get; protected set; }

    public S_Citizen_Tmp m_CitizenTemplete { get; private set; }
    public S_Skill_Tmp m_SkillNormal { get; private set; }
    public S_Skill_Tmp m_SkillProbability { get; private set; }
    public S_Skill_Tmp m_SkillHP { get; private set; }
    /// <summary>
    /// The skill being performed. DoAttackTargetTroops matches it to the three templates by GUID to
    /// pick a clip, while FireProjectile compares it by reference to m_SkillNormal to decide
    /// whether to use the projectile pool.
    /// </summary>
    public S_Skill_Tmp m_SkillCurrent { get; protected set; }

    public AITroops m_TargetTroops { get; protected set; }
    public AITroops m_LastTargetTroops { get; protected set; }
    /// <summary>
    /// Building id used for attacks on structures. FireProjectile treats -1 as no target, and
    /// FireProjectile(List) sets it by subtracting 10000 from an encoded replay target.
    /// </summary>
    public int m_TargetBuilding { get; protected set; }
    public int m_TargetCombatTile = -1;

    /// <summary>
    /// m_Pause only affects UpdateSpriteColor, which tints a paused unit gray. m_Invisible is set
    /// only through SetInvisible, and FireProjectile clears it after one doubled-damage shot.
    /// </summary>
    protected bool m_Idle;
    protected bool m_Pause;
    protected bool m_Invisible;

    /// <summary>
    /// Taken from Init and used modulo 9 both for the move offset index and for the start delay in
    /// BeginMove.
    /// </summary>
    protected int m_TroopsID;
    /// <summary>
    /// Selects pkManager instead of combatManager for tiles and paths, and a different pairing of
    /// role data for damage, healing and buffs.
    /// </summary>
    protected bool m_IsPKTroops;

    /// <summary>
    /// DetermineAttackSkill fires the probability skill when (m_AttackCounter + 1) is a multiple of
    /// SkillTrigger_P. This counter is only reset here; any increment happens outside this class.
    /// </summary>
    protected int m_AttackCounter;
    /// <summary>
    /// How many HP thresholds of the HP skill have been used. DetermineAttackSkill recomputes it
    /// from missing HP each time that skill is chosen.
    /// </summary>
    protected int m_SkillHPCounter;
    protected int m_RepeatAttackCount;

    /// <summary>
    /// Step compares the target's current m_X/m_Y to these saved values, and calls
    /// StartMoveToTargetTroops to re-path as soon as they differ.
    /// </summary>
    protected int m_TargetTroopsPosX = -1;    //紀錄新設目標時的座標, 以線段方式直接移動(在矩陣上, 非二維陣列)
    protected int m_TargetTroopsPosY = -1;

    public GameObject m_SeekRangeCollider { get; private set; }
    public GameObject m_AttackRangeCollider { get; private set; }
    public GameObject m_SelfRangeCollider { get; private set; }
    /// <summary>
    /// Scaled copies of the self collider's polygon points, kept as offsets from that collider's
    /// world position. Other units add the two together to test whether this unit lies inside their
    /// attack or seek range.
    /// </summary>
    public Vector2[] m_SelfRangeColliderPoints;

    /// <summary>
    /// Only created when a skill is piercing. Init may call CreateStraightLineCollider up to three
    /// times, in the order normal, probability, HP, and each call overwrites this field with the
    /// newly made collider.
    /// </summary>
    private BoxCollider2D m_StraightLineCollider;

    protected tk2dSprite m_Sprite;
    protected tk2dSpriteAnimator m_Animator;

    /// <summary>
    /// FindAndGetPath fills this with its own copy of the manager's node list rather than keeping
    /// the returned reference. It is created in Init, so InitPosition and every move call need Init
    /// to have run first.
    /// </summary>
    protected List<S_PathNode> m_PathNodes;
    /// <summary>
    /// During a tween this points at the node being walked toward. When the tween completes, Step
    /// reads it as the node just reached, then starts the next leg and advances it.
    /// </summary>
    protected int m_PathNodeIndex;

    /// <summary>
    /// Hidden until BeAttack, BeHeal or DOTDamage first shows it; BeHeal schedules HideHPBar once
    /// HP is full.
    /// </summary>
    protected tk2dUIProgressBar m_UIHPBar;
    protected GameObject m_UIIFFGraphic;
    //Skill normal, pooling.
    private GameObject m_SkillNormalProjectilePrefab;
    /// <summary>
    /// Three inactive instances are created in Init. GetSkillNormalPooledProjectile reuses the
    /// first inactive one and appends a new instance when all are active.
    /// </summary>
    private List<GameObject> m_SkillNormalPooledProjectiles;
    protected float m_lastAttackTime;
    protected float m_leftTimeInterval = 99999;
    protected float m_lastAttackTimeInterval;

    protected S_Skill_Tmp m_BuffSkill;
    /// <summary>
    /// Per-tick damage computed in SetBuff and subtracted by every DOTDamage call until CleanBuff
    /// stops the repeating invoke.
    /// </summary>
    private int m_DotDamage;
    /// <summary>
    /// Seconds removed from the duration of the first movement leg in BeginMove. It is zeroed right
    /// after use, so only one leg is shortened.
    /// </summary>
    public float m_CorrectionTime;

    /// <summary>
    /// Buff effects created by ShowEffect; the base OnDead calls CloseEccect on each one.
    /// </summary>
    protected List<BuffEffect> m_EffectDestoryList = new List<BuffEffect>();
    protected float m_lastBeginAttackTime;
    /// <summary>
    /// Child anchors looked up by name in Init. Effects, the HP bar, range colliders and aim points
    /// all hang off them, so a prefab missing a child leaves the matching field null.
    /// </summary>
    protected Transform m_APHeadUp;
    protected Transform m_APHead;
    protected Transform m_APCenter;
    protected Transform m_APFeet;

    /// <summary>
    /// Read-only view; the flag changes only through SetInvisible, which also updates the sprite
    /// alpha.
    /// </summary>
    public bool Invisible
    {
        get { return m_Invisible; }
    }

    public Transform APHeadUp
    {
        get { return m_APHeadUp; }
    }

    public Transform APHead
    {
        get { return m_APHead; }
    }

    public Transform APCenter
    {
        get { return m_APCenter; }
    }

    public Transform APFeet
    {
        get { return m_APFeet; }
    }

    public List<S_PathNode> PathNodes
    {
        get { return m_PathNodes; }
    }

    public int PathNodeIndex
    {
        get { return m_PathNodeIndex; }
    }

    /*
     * 兵種與技能動態進入點.
     */
    public void Init(int guid, int troopsID)
    {
        // Requires m_CitizenData and m_TempCitizenData to be set beforehand. If the template
        // lookup fails, the method logs and returns before skills, colliders, the path list, the
        // animator and the HP bar are created.
        m_GUID = guid;
        m_TroopsID = troopsID;

        m_CitizenTemplete = GameDataDB.CitizenDB.GetData(m_CitizenData.tmpID);
        if (m_CitizenTemplete == null)
        {
            Debug.LogError("m_CitizenTemplete == null");
            return;
        }
        m_AIType = m_CitizenTemplete.AIType;

        // An ID of 0 or less means the slot is empty. A failed lookup only logs and leaves the
        // skill null, which is why later code tests each skill for null before using it.
        if (m_CitizenTemplete.SkillID_N > 0)
        {
            m_SkillNormal = GameDataDB.SkillDB.GetData(m_CitizenTemplete.SkillID_N);
            if (m_SkillNormal == null)
            {
                Debug.LogError("m_SkillNormal == null");
            }
        }

        if (m_CitizenTemplete.SkillID_P > 0)
        {
            m_SkillProbability = GameDataDB.SkillDB.GetData(m_CitizenTemplete.SkillID_P);
            if (m_SkillProbability == null)
            {
                Debug.LogError("m_SkillProbability == null");
            }
        }

        if (m_CitizenTemplete.SkillID_H > 0)
        {
            m_SkillHP = GameDataDB.SkillDB.GetData(m_CitizenTemplete.SkillID_H);
            if (m_SkillHP == null)
            {
                Debug.LogError("m_SkillHP == null");
            }
        }

        //直線碰撞器
        if (m_SkillNormal != null && m_SkillNormal.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            // Piercing skills need a box collider that FireProjectile rotates toward the target;
            // its length comes from Touch_Range of that skill.
            CreateStraightLineCollider(m_SkillNormal.Touch_Range);
        }

        if (m_SkillProbability != null && m_SkillProbability.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            CreateStraightLineCollider(m_SkillProbability.Touch_Range);
        }

        if (m_SkillHP != null && m_SkillHP.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            CreateStraightLineCollider(m_SkillHP.Touch_Range);
        }

        //一般技能拋體預先建立
        if (m_SkillNormal != null && m_SkillNormal.Missile_ResID != null)
        {
            // The prefab path is built from Missile_ResID; pooled instances are inactive and
            // parented to this unit, so they are destroyed along with it.
            m_SkillNormalProjectilePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Projectile/" + m_SkillNormal.Missile_ResID);
            m_SkillNormalPooledProjectiles = new List<GameObject>(3);
            for (int i = 0; i < 3; i++)
            {
                var pooledProjectile = Instantiate(m_SkillNormalProjectilePrefab);
                pooledProjectile.SetActive(false);
                pooledProjectile.transform.parent = transform;
                m_SkillNormalPooledProjectiles.Add(pooledProjectile);
            }
        }

        m_AttackCounter = 0;
        m_SkillHPCounter = 0;

        // Reset per Init so a reused component starts with no path, no combat tile and zeroed
        // skill counters.
        m_PathNodes = new List<S_PathNode>();
        m_TargetCombatTile = -1;
        m_Sprite = GetComponent<tk2dSprite>();
        m_Animator = GetComponent<tk2dSpriteAnimator>();
        // Plays Idle facing NW so a current clip exists; PlayAnimation(string) later depends on
        // reading the facing suffix from it.
        PlayAnimation(eDirection.DIR_NW, "Idle");

        m_APHeadUp = transform.Find("AP_HeadUp");
        m_APHead = transform.Find("AP_Head");
        m_APCenter = transform.Find("AP_Center");
        m_APFeet = transform.Find("AP_Feet");

        //偵測範圍碰撞體(搜敵)
        var seekRangePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Agent/SeekRangeCollider");
        // The seek collider is scaled by sightRange / 8; for example, a sight range of 12 gives a
        // local scale of 1.5. It sits at the feet anchor so range tests are measured from the
        // unit's ground point.
        m_SeekRangeCollider = Instantiate(seekRangePrefab);
        m_SeekRangeCollider.transform.parent = m_APFeet;
        m_SeekRangeCollider.transform.localPosition = new Vector3(0, 0, 0);
        m_SeekRangeCollider.SetActive(true);
        m_SeekRangeCollider.transform.localScale = new Vector3((float)m_TempCitizenData.citizenAttr.final.sightRange / 8, (float)m_TempCitizenData.citizenAttr.final.sightRange / 8, 1);
        // The renderer is hidden; the collider exists only for OverlapPoint tests in
        // IsTargetInSeekRange.
        m_SeekRangeCollider.GetComponent<Renderer>().enabled = false;

        //攻擊範圍碰撞體
        var attackRangePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Agent/AttackRangeCollider");
        m_AttackRangeCollider = Instantiate(attackRangePrefab);
        m_AttackRangeCollider.transform.parent = m_APFeet;
        m_AttackRangeCollider.transform.localPosition = new Vector3(0, 0, 0);
        m_AttackRangeCollider.SetActive(true);
        // Attack range uses the same divide-by-8 scaling as the seek range, so an attackRange of 4
        // gives scale 0.5.
        m_AttackRangeCollider.transform.localScale = new Vector3((float)m_TempCitizenData.citizenAttr.final.attackRange / 8, (float)m_TempCitizenData.citizenAttr.final.attackRange / 8, 1);
        m_AttackRangeCollider.GetComponent<Renderer>().enabled = false;

        //自身碰撞體
        var selfRangePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Agent/SelfRangeCollider");
        m_SelfRangeCollider = Instantiate(selfRangePrefab);
        m_SelfRangeCollider.transform.parent = m_APFeet;
        m_SelfRangeCollider.transform.localPosition = new Vector3(0, 0, 0);
        m_SelfRangeCollider.SetActive(true);

        //有碰撞體會導致偵測範圍碰撞體判定異常, 縮到一個畫素點
        m_SelfRangeCollider.transform.localScale = new Vector3(0.125f, 0.125f, 1);
        m_SelfRangeCollider.GetComponent<Renderer>().enabled = false;
        // The stored points are multiplied by the 0.125 scale so they match the shrunken collider;
        // a point at (8, 4) becomes (1, 0.5). Other units add these offsets to the collider's
        // world position when testing range.
        m_SelfRangeColliderPoints = m_SelfRangeCollider.GetComponent<PolygonCollider2D>().points;
        for (int i = 0; i < m_SelfRangeCollider.GetComponent<PolygonCollider2D>().GetTotalPointCount(); i++)
        {
            m_SelfRangeColliderPoints[i].x *= m_SelfRangeCollider.transform.localScale.x;
            m_SelfRangeColliderPoints[i].y *= m_SelfRangeCollider.transform.localScale.y;
        }

        // The bar is parented to the head-up anchor and starts inactive, so undamaged units show
        // no bar.
        GameObject uiHPBar = Instantiate(Singleton<PrefabManager>.instance.Load("Prefabs/Agent/HPBar"));
        uiHPBar.transform.parent = m_APHeadUp;
        uiHPBar.transform.localPosition = new Vector3(0, 0, 0);
        uiHPBar.SetActive(false);
        m_UIHPBar = uiHPBar.GetComponent<tk2dUIProgressBar>();

        gameObject.AddComponent<tk2dSpriteAttachPoint>();
    }

    /// <summary>
    /// Places the unit on tile (x, y) of the active grid and clears any old path. It returns false
    /// without moving when the manager has no tile there. The sprite sits 55 units below the tile
    /// centre, and the angle helpers add that 55 back.
    /// </summary>
    public bool InitPosition(int x, int y)
    {
        // Enabling the renderer matters beyond visuals: BeAttack returns false and ignores any hit
        // while the renderer is disabled.
        GetComponent<Renderer>().enabled = true;
        m_X = x;
        m_Y = y;
        m_PathNodes.Clear();
        GameObject tile = null;
        if (!m_IsPKTroops)
        {
            tile = Project2App.instance.combatManager.GetCombatTile(m_X, m_Y);
        }
        else
        {
            tile = Project2App.instance.pkManager.GetCombatTile(m_X, m_Y);
        }

        // A missing tile leaves the transform untouched, but m_X/m_Y already hold the new
        // coordinates.
        if (tile != null)
        {
            //微調Z確保兵與磚的Z偏移, 因為佔格兵的X與Y並非100%置中, 要微調Z避免出現怪異覆蓋情形
            transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y - 55, WelriNia.CacluteZFromY(tile.transform.position.y) - 0.0002f);
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Halts every tween and animation on this unit. CancelInvoke with no name also drops all
    /// pending Invoke timers, including CleanBuff, DOTDamage, UpdateSpriteColor and HideHPBar, so a
    /// buff active at this moment keeps its state.
    /// </summary>
    public void Stop()
    {
        transform.DOKill();
        m_Animator.Stop();
        CancelInvoke();
    }

    /// <summary>
    /// Destroying the GameObject also removes the pooled projectiles, range colliders, HP bar and
    /// effects parented beneath it.
    /// </summary>
    protected void Destroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Saves the target and its current tile so Step can detect when it moves. Units whose
    /// moveSpeed is 0 or less only record the target and do not move. A failed path sets m_Idle,
    /// and a successful one clears it.
    /// </summary>
    protected void StartMoveToTargetTroops(AITroops targetTroops)
    {
        m_TargetTroops = targetTroops;

        if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
        {
            m_TargetTroopsPosX = m_TargetTroops.m_X;
            m_TargetTroopsPosY = m_TargetTroops.m_Y;
            GameObject tileA = null;
            GameObject tileB = null;
            if (!m_IsPKTroops)
            {
                tileA = Project2App.instance.combatManager.GetCombatTile(m_X, m_Y);
                tileB = Project2App.instance.combatManager.GetCombatTile(m_TargetTroops.m_X, m_TargetTroops.m_Y);
            }
            else
            {
                tileA = Project2App.instance.pkManager.GetCombatTile(m_X, m_Y);
                tileB = Project2App.instance.pkManager.GetCombatTile(m_TargetTroops.m_X, m_TargetTroops.m_Y);
            }

            if (!Goto(tileA, tileB))
            {
                m_Idle = true;
                return;
            }

            m_Idle = false;
        }
    }

    /// <summary>
    /// The running tween is killed only after a path is found, so a failed search leaves the
    /// current movement untouched.
    /// </summary>
    protected bool Goto(GameObject tileA, GameObject tileB)
    {
        if (!FindAndGetPath(tileA, tileB))
        {
            return false;
        }
        //先暫停所有的移動
        transform.DOKill();
        BeginMove();
        return true;
    }

    /// <summary>
    /// Runs the A* search on the manager selected by m_IsPKTroops, using the grid coordinates
    /// stored on each tile's CombatTile component. It returns false on failure and leaves
    /// m_PathNodes unchanged in that case.
    /// </summary>
    private bool FindAndGetPath(GameObject tileA, GameObject tileB)
    {
        if (!m_IsPKTroops)
        {
            if (!Project2App.instance.combatManager.AStarFindPath(tileA.GetComponent<CombatTile>().x, tileA.GetComponent<CombatTile>().y, tileB.GetComponent<CombatTile>().x, tileB.GetComponent<CombatTile>().y))
            {
                return false;
            }
        }
        else
        {
            if (!Project2App.instance.pkManager.AStarFindPath(tileA.GetComponent<CombatTile>().x, tileA.GetComponent<CombatTile>().y, tileB.GetComponent<CombatTile>().x, tileB.GetComponent<CombatTile>().y))
            {
                return false;
            }
        }

        // The search, then CalcuDirection, then GetPathNodes run in this order on the same
        // manager; the dir of each copied node is what BeginMove and Step pass to PlayAnimation.
        m_PathNodes.Clear();
        if (!m_IsPKTroops)
        {
            Project2App.instance.combatManager.CalcuDirection();
            List<S_PathNode> nodes = Project2App.instance.combatManager.GetPathNodes();
            for (int i = 0; i < nodes.Count; i++)
            {
                m_PathNodes.Add(nodes[i]);
            }
        }
        else
        {
            Project2App.instance.pkManager.CalcuDirection();
            List<S_PathNode> nodes = Project2App.instance.pkManager.GetPathNodes();
            for (int i = 0; i < nodes.Count; i++)
            {
                m_PathNodes.Add(nodes[i]);
            }
        }
        return true;
    }


    /// <summary>
    /// Starts walking a fresh path from node 0 toward node 1, so the path must hold at least two
    /// nodes. The start is staggered by (m_TroopsID % 9) * 0.03 s; for example, ID 14 waits 0.15 s.
    /// </summary>
    protected void BeginMove()
    {
        m_PathNodeIndex = 0;
        //造成阻塞主機無法突破時, 會造成移動時產生整批角色以不同速度移動卻又集中移動的狀況
        //因此期望透過此隨機時間的分割來減少此情況發生
        var delayBeginMove = (m_TroopsID % 9) * 0.03f;
        PlayAnimation(m_PathNodes[m_PathNodeIndex].dir, "Run");
        GameObject tile = null;
        if (!m_IsPKTroops)
        {
            // The first leg heads for node 1, because node 0 is the tile the unit already stands
            // on.
            tile = Project2App.instance.combatManager.GetCombatTile(m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }
        else
        {
            tile = Project2App.instance.pkManager.GetCombatTile(m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }
        //開始移動時也索引就往下兩個
        m_PathNodeIndex++;

        // Distance from the current position to node 1's tile point, shifted down 55 and by this
        // unit's move offset.
        var currentDistance = Vector3.Distance(new Vector3(tile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x, tile.transform.position.y - 55 + m_MoveOffsets[m_TroopsID % 9].y, tile.transform.position.z), transform.position);

        // Within 10 units the unit is treated as already there. Step is called at once, so node 1
        // counts as reached without a tween.
        if (currentDistance > 10)
        {
            //技能1(Debug用)單一重播失常狀態, 進行補正
            if (m_CorrectionTime > 0)
            {
                // A correction forces a duration-based tween: seconds equal distance / (moveSpeed
                // * 48) minus the correction. For example, 96 units at moveSpeed 1 is 2 s, and a
                // correction of 0.5 gives 1.5 s.
                var delayTime = currentDistance / ((float)m_TempCitizenData.citizenAttr.final.moveSpeed * 48) - m_CorrectionTime;
                var targetPos = new Vector3(tile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x, tile.transform.position.y - 55 + m_MoveOffsets[m_TroopsID % 9].y, WelriNia.CacluteZFromY(tile.transform.position.y + m_MoveOffsets[m_TroopsID % 9].y) - 0.0002f);
                transform.DOMove(targetPos, delayTime).SetEase(Ease.Linear).SetDelay(delayBeginMove).OnComplete(Step);
                m_CorrectionTime = 0;
            }
            else
            {
                //微調Z確保兵與磚的Z偏移, 因為佔格兵的X與Y並非100%置中, 要微調Z避免出現怪異覆蓋情形
                var targetPos = new Vector3(tile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x, tile.transform.position.y - 55 + m_MoveOffsets[m_TroopsID % 9].y, WelriNia.CacluteZFromY(tile.transform.position.y + m_MoveOffsets[m_TroopsID % 9].y) - 0.0002f);
                // With SetSpeedBased, DOTween reads the duration argument as units per second, so
                // moveSpeed 2 moves at 96 units per second. Only this first leg carries the
                // stagger delay.
                transform.DOMove(targetPos, (float)m_TempCitizenData.citizenAttr.final.moveSpeed * 48, false).SetSpeedBased(true).SetDelay(delayBeginMove).SetEase(Ease.Linear).OnComplete(Step);
            }
        }
        else
        {
            Step();
        }
    }

    /// <summary>
    /// Every movement tween calls this when it completes. It first re-paths if the chased troop has
    /// left the tile recorded in m_TargetTroopsPosX/Y. Otherwise it commits the reached node to
    /// m_X/m_Y, stops at the last node and starts the next leg.
    /// </summary>
    public virtual void Step()
    {
        if (m_TargetTroops != null)
        {
            if (m_TargetTroops.m_X != m_TargetTroopsPosX || m_TargetTroops.m_Y != m_TargetTroopsPosY)
            {
                StartMoveToTargetTroops(m_TargetTroops);
                return;
            }
        }
        // The node at m_PathNodeIndex is the one the finished tween just reached.
        m_X = m_PathNodes[m_PathNodeIndex].x;
        m_Y = m_PathNodes[m_PathNodeIndex].y;
        // At the last node the chain ends; ReachDestination is empty here, and subclasses decide
        // what follows.
        if (m_PathNodeIndex >= m_PathNodes.Count - 1)
        {
            ReachDestination();
            return;
        }
        // Each leg uses the reached node's dir to choose the run clip and flip.
        PlayAnimation(m_PathNodes[m_PathNodeIndex].dir, "Run");

        GameObject tile = null;
        if (!m_IsPKTroops)
        {
            tile = Project2App.instance.combatManager.GetCombatTile(m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }
        else
        {
            tile = Project2App.instance.pkManager.GetCombatTile(m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }
        //微調Z確保兵與磚的Z偏移, 因為佔格兵的X與Y並非100%置中, 要微調Z避免出現怪異覆蓋情形
        var targetPos = new Vector3(tile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x, tile.transform.position.y - 55 + m_MoveOffsets[m_TroopsID % 9].y, WelriNia.CacluteZFromY(tile.transform.position.y + m_MoveOffsets[m_TroopsID % 9].y) - 0.0002f);
        // Target Z is computed from the offset Y, so units further down the screen draw in front,
        // with the same small nudge used in InitPosition.
        transform.DOMove(targetPos, (float)m_TempCitizenData.citizenAttr.final.moveSpeed * 48, false).SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(Step);
        // The increment runs right after the tween starts, not when it ends, so by the time
        // OnComplete calls Step the index already names the node this tween ended on.
        m_PathNodeIndex++;
    }

    protected virtual void ReachDestination()
    {

    }


    /*目標是否在自己的射程內*/
    protected bool IsTargetInAttackRange()
    {
        // Tests the outline points of the target's shrunken self collider against this unit's
        // range collider. Any one point inside counts as in range.
        for (int i = 0; i < m_TargetTroops.m_SelfRangeColliderPoints.Length; i++)
        {
            // m_TargetTroops must be set. Each test point is the target's self-collider world
            // position plus one stored offset.
            Vector2 point = new Vector2(m_TargetTroops.m_SelfRangeCollider.transform.position.x + m_TargetTroops.m_SelfRangeColliderPoints[i].x, m_TargetTroops.m_SelfRangeCollider.transform.position.y + m_TargetTroops.m_SelfRangeColliderPoints[i].y);
            if (m_AttackRangeCollider.GetComponent<Collider2D>().OverlapPoint(point))
            {
                return true;
            }
        }
        return false;
    }

    /*目標是否在自己的射程內*/
    protected bool IsTargetInAttackRange(AITroops target)
    {
        // Same test as the parameterless overload, but for any given unit; FindLowestHPTroops uses
        // it to judge which allies are in range.
        for (int i = 0; i < target.m_SelfRangeColliderPoints.Length; i++)
        {
            Vector2 point = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (m_AttackRangeCollider.GetComponent<Collider2D>().OverlapPoint(point))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Works like IsTargetInAttackRange but against the seek collider, whose size comes from
    /// sightRange instead of attackRange.
    /// </summary>
    protected bool IsTargetInSeekRange(AITroops target)
    {
        for (int i = 0; i < target.m_SelfRangeColliderPoints.Length; i++)
        {
            Vector2 point = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (m_SeekRangeCollider.GetComponent<Collider2D>().OverlapPoint(point))
            {
                return true;
            }
        }
        return false;
    }

    /*對目標做攻擊的準備動作*/
    protected virtual void BeforeAttackTargetTroops()
    {
        // The Charge clip is turned toward the current troop target, so m_TargetTroops must be
        // set.
        PlayAnimation(AngleBetweenTargetTroops(), "Charge");
    }

    /*對目標開始實際攻擊(技能)*/
    protected void DoAttackTargetTroops()
    {
        // Picks the clip by which configured skill's GUID equals m_SkillCurrent's. m_SkillCurrent
        // must be set. If two templates share a GUID, the later Play call wins.
        if (m_SkillHP != null && m_SkillCurrent.GUID == m_SkillHP.GUID)
        {
            PlayAnimation(AngleBetweenTargetTroops(), "Skill2");
        }
        if (m_SkillProbability != null && m_SkillCurrent.GUID == m_SkillProbability.GUID)
        {
            PlayAnimation(AngleBetweenTargetTroops(), "Skill1");
        }
        if (m_SkillNormal != null && m_SkillCurrent.GUID == m_SkillNormal.GUID)
        {
            PlayAnimation(AngleBetweenTargetTroops(), "Attack");
        }

        // The start time of each attack is recorded here for timing checks.
        m_lastBeginAttackTime = Time.time;
    }

    /*攻擊拋體產生*/
    protected void FireProjectile(bool isBuilding, List<int> targets)
    {
        // A building attack without a target building fires nothing. A child named FirePoint, when
        // present, replaces the centre anchor as the launch point.
        if (isBuilding && m_TargetBuilding == -1)
        {
            return;
        }

        GameObject firePoint = m_APCenter.gameObject;
        Transform temptfirePoint = transform.Find("FirePoint");
        if (temptfirePoint != null)
        {
            firePoint = temptfirePoint.gameObject;
        }

        // The piercing collider is moved to the launch point in world space and turned toward the
        // target. Its box extends along local +x, which matches the Atan2 angles.
        if (m_StraightLineCollider != null)
        {
            m_StraightLineCollider.transform.position = firePoint.transform.position;    //position是world座標
            if (isBuilding)
            {
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, AngleBetweenTargetBuilding());
            }
            else if (m_TargetTroops != null)
            {
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, AngleBetweenTargetTroops());
            }
        }

        // Firing needs a projectile resource, and the check comes before the pool is used. Init
        // builds the normal-skill pool only when this ID is present.
        if (m_SkillCurrent.Missile_ResID == null)
        {
            Debug.LogError("AITroops::FireProjectile(bool isBuilding), 技能" + m_SkillCurrent.GUID + "未填Missile_ResID!");
            return;
        }
        GameObject projectile = null;

        // The normal skill draws from the pool. Every other skill loads and instantiates a fresh
        // projectile from Resources on each shot, parented to this unit.
        if (m_SkillCurrent == m_SkillNormal)
        {
            projectile = GetSkillNormalPooledProjectile();
        }
        else
        {
            var projectilePrefab = Resources.Load("Prefabs/Projectile/" + m_SkillCurrent.Missile_ResID) as GameObject;
            if (projectilePrefab == null)
            {
                Debug.LogError("AITroops::FireProjectile(bool isBuilding), 技能" + m_SkillCurrent.GUID + ", 拋體特效不存在: " + ("Prefabs/Projectile/" + m_SkillCurrent.Missile_ResID));
                return;
            }
            projectile = Instantiate(projectilePrefab);
            projectile.transform.parent = transform;
        }

        if (projectile != null)
        {
            projectile.SetActive(true);
            // The fire point and the projectile are both direct children of this transform, so
            // copying the local position puts the projectile at the fire point.
            projectile.transform.localPosition = firePoint.transform.localPosition;
            // Projectile.Fire receives -1 when no replay key is written for this shot.
            float time = -1;
            // Outside replay, chain attacks are recorded with a time relative to combat start, so
            // replay can refire them. Building targets are stored as GUID + 10000 to keep them
            // apart from troop GUIDs. A shot whose troop target is gone is not fired below, so it
            // is not recorded either, and colosseum fights record no replay. time stays -1 when
            // nothing is recorded.
            if (!m_IsPKTroops && !Project2App.instance.combatManager.IsReplayMode && m_SkillCurrent.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain && (isBuilding || m_TargetTroops != null))
            {
                ReplayKeyData newKeyData = new ReplayKeyData();
                newKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                time = newKeyData.time;
                if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
                {
                    newKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseChainAttack;
                }
                else
                {
                    newKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseChainAttack;
                }
                newKeyData.guid = m_GUID;
                newKeyData.targets = new List<int>();
                if (isBuilding)
                {
                    // Buildings are encoded by adding 10000; building 7 is stored as 10007, and
                    // FireProjectile(List) undoes this on replay.
                    newKeyData.targets.Add(m_TargetBuilding + 10000);
                }
                else
                {
                    newKeyData.targets.Add(m_TargetTroops.m_GUID);
                }

                Project2App.instance.combatManager.AddReplayKeyData(newKeyData);
            }

            // The projectile's parent type follows this unit's side: defenders fire DEFENSE
            // projectiles and all others fire OFFENSE.
            if (isBuilding)
            {
                if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    projectile.GetComponent<Projectile>().Fire(Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE, m_StraightLineCollider, time, targets);
                }
                else
                {
                    projectile.GetComponent<Projectile>().Fire(Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE, m_StraightLineCollider, time, targets);
                }
            }
            else
            {
                if (m_TargetTroops != null)
                {
                    if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                    {
                        projectile.GetComponent<Projectile>().Fire(m_TargetTroops.gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE, m_StraightLineCollider, time, targets);
                    }
                    else
                    {
                        projectile.GetComponent<Projectile>().Fire(m_TargetTroops.gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE, m_StraightLineCollider, time, targets);
                    }
                }
                else
                {
                    // When the troop target is gone, the activated projectile is handed to CleanUp
                    // instead of being fired.
                    projectile.GetComponent<Projectile>().CleanUp();
                }
            }

            // The first shot after going invisible deals double damage and ends invisibility.
            if (m_Invisible)
            {
                projectile.GetComponent<Projectile>().DamageScale = 2;
                SetInvisible(false);
            }

            if (m_SkillCurrent.Missile_Sound != null)
            {
                SoundEffect.PlayOneShot(m_SkillCurrent.Missile_Sound);
            }
        }
    }

    /// <summary>
    /// Replay entry point. It always uses the normal skill. A null list does nothing, and an empty
    /// list only prints a message. A first entry of 10000 or more is a building; for example, 10007
    /// sets m_TargetBuilding to 7.
    /// </summary>
    public void FireProjectile(List<int> targets)
    {
        if (targets != null)
        {
            m_SkillCurrent = m_SkillNormal;
            if (targets.Count == 0)
            {
                print("targets.Count == 0 !!");
                return;
            }
            if (targets[0] >= 10000)
            {
                m_TargetBuilding = targets[0] - 10000;
                FireProjectile(true, targets);
            }
            else
            {
                FireProjectile(false, targets);
            }
        }
    }

    /*被攻擊產生*/
    public bool BeAttack(ENUM_AttackerType attackerType, int attackerGUID, int skillID, bool isAreaDamage = false, float damageScale = 1.0f)
    {
        // Returns true when the unit is dead after the hit or was already dead. It returns false
        // when the hit is ignored or a lookup fails. troops is cast to AIOffenseTroops for offense
        // units, so an offense-side instance must be that subclass.
        var troops = this;
        // A hidden renderer means the unit has not been placed or is hidden, so the hit is
        // ignored.
        if (GetComponent<Renderer>().enabled == false)
        {
            return false;
        }
        var attackerName = "";
        // Units already at 0 HP take no further damage, effects or buffs, but still report dead.
        if (m_TempCitizenData.hp <= 0)
        {
            return true;
        }

        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return false;
        }

        int attack = 0;
        bool isAirUnit = false;

        // The flag passed to the attack calculation is set when this unit's template FormType is
        // Ground, or when an offense unit is in the Polymorph state.
        if (m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
        {
            isAirUnit = true;
        }
        if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            if (((AIOffenseTroops)troops).m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
            {
                isAirUnit = true;
            }
        }

        // Attack comes from the attacker's side. In normal combat, defenders are hit with
        // OffenseSideRoleData unless UsePveBarrackFlag is set, and then both sides read
        // DefenseSideRoleData. In PK, defenders are scored with roleSystem data and attackers with
        // pkManager defense data. Buildings and traps always use combatManager defense data, and
        // the player skill uses its raw Effect_Power. An unlisted attacker type leaves attack at
        // 0.
        switch (attackerType)
        {
            case ENUM_AttackerType.ENUM_AttackerType_Citizen:
                {
                    if (!m_IsPKTroops)
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        {
                            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                            {
                                attack = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAirUnit);
                            }
                            else
                            {
                                attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAirUnit);
                            }
                        }
                        else
                        {
                            attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAirUnit);
                        }
                    }
                    else
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        {
                            attack = Project2App.instance.roleSystem.GetRoleData().CalFinalAttack_Citizen(attackerGUID, skillID, isAirUnit);
                        }
                        else
                        {
                            attack = Project2App.instance.pkManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAirUnit);
                        }
                    }
                    break;
                }

            case ENUM_AttackerType.ENUM_AttackerType_Building:
                attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Building(attackerGUID, skillID, isAirUnit);
                break;

            case ENUM_AttackerType.ENUM_AttackerType_Player:
                attack = skillTemplete.Effect_Power;
                break;
            case ENUM_AttackerType.ENUM_AttackerType_Trap:
                attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Trap(attackerGUID, skillID, isAirUnit);
                break;
        }

        int defense = 0;
        bool isAirAttack = false;

        S_CitizenData attackerData;
        S_Citizen_Tmp attackerTemplete;
        // The attacker's data and template are fetched for its FormType and display name. A
        // missing entry returns false before any HP changes, so a failed lookup deals no damage.
        switch (attackerType)
        {
            case ENUM_AttackerType.ENUM_AttackerType_Citizen:
                {
                    attackerData = null;
                    if (!m_IsPKTroops)
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        {
                            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                            {
                                attackerData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[attackerGUID];
                            }
                            else
                            {
                                attackerData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[attackerGUID];
                            }
                        }
                        else
                        {
                            attackerData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[attackerGUID];
                        }
                    }
                    else
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        {
                            attackerData = Project2App.instance.roleSystem.GetRoleData().citizenData[attackerGUID];
                        }
                        else
                        {
                            attackerData = Project2App.instance.pkManager.DefenseSideRoleData.citizenData[attackerGUID];
                        }
                    }
                    // Mirrors the side selection above, so the template is read from the same role
                    // data that produced the attack value.
                    if (attackerData == null)
                    {
                        Debug.Log("attackerData == null");
                        return false;
                    }

                    attackerTemplete = GameDataDB.CitizenDB.GetData(attackerData.tmpID);
                    if (attackerTemplete == null)
                    {
                        Debug.Log("attackerTemplete == null");
                        return false;
                    }

                    if (attackerTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
                    {
                        isAirAttack = true;
                    }

                    attackerName = attackerTemplete.VocName_CH;
                    break;
                }

            case ENUM_AttackerType.ENUM_AttackerType_Building:
                {
                    var attackerBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[attackerGUID];
                    if (attackerBuildingData == null)
                    {
                        Debug.Log("attackerData == null");
                        return false;
                    }

                    var attackerBuildingTemplete = GameDataDB.UnitDB.GetData(attackerBuildingData.tmpID);
                    if (attackerBuildingTemplete == null)
                    {
                        Debug.Log("attackerTemplete == null");
                        return false;
                    }

                    if (attackerBuildingTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
                    {
                        isAirAttack = true;
                    }

                    attackerName = attackerBuildingTemplete.Name_CH;
                    break;
                }

            case ENUM_AttackerType.ENUM_AttackerType_Player:
                isAirAttack = true;
                break;

            case ENUM_AttackerType.ENUM_AttackerType_Trap:
                isAirAttack = true;
                break;
        }

        // Defense and damage come from this unit's own side's role data, selected by the same
        // three conditions in mirror image.
        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                defense = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAirAttack);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                {
                    defense = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAirAttack);
                }
                else
                {
                    defense = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAirAttack);
                }
            }
        }
        else
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                defense = Project2App.instance.pkManager.DefenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAirAttack);
            }
            else
            {
                defense = Project2App.instance.roleSystem.GetRoleData().CalFinalDefense_Citizen(m_GUID, skillID, isAirAttack);
            }
        }

        int damage = 0;

        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                damage = Project2App.instance.combatManager.DefenseSideRoleData.CalDamage(attack, defense);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                {
                    damage = Project2App.instance.combatManager.OffenseSideRoleData.CalDamage(attack, defense);
                }
                else
                {
                    damage = Project2App.instance.combatManager.DefenseSideRoleData.CalDamage(attack, defense);
                }
            }
        }
        else
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                damage = Project2App.instance.pkManager.DefenseSideRoleData.CalDamage(attack, defense);
            }
            else
            {
                damage = Project2App.instance.roleSystem.GetRoleData().CalDamage(attack, defense);
            }
        }

        // Area hits are halved with integer division, then scaled and truncated. For example,
        // damage 25 with area and damageScale 2 becomes 12 and then 24.
        if (isAreaDamage)
        {
            damage = damage / 2;
        }

        damage = (int)(damage * damageScale);

        // HP may go negative here; it is clamped to 0 below when the unit dies.
        m_TempCitizenData.hp -= damage;

        // A buff is applied only when the skill has a buff duration and its form type and citizen
        // mask include this unit's template.
        if (CheckSkillHaveBuff(skillTemplete))
        {
            if (CheckSkillEffectCitizen(skillTemplete, m_CitizenTemplete))
            {
                SetBuff(skillTemplete, attackerType, attackerGUID);
            }
        }

        // The combat log is built only in debug builds, so the building and trap lookups here
        // never run in release builds.
        if (Debug.isDebugBuild)
        {
            string str = "";
            switch (attackerType)
            {
                case ENUM_AttackerType.ENUM_AttackerType_Citizen:
                    if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                    {
                        str = "進攻方" + attackerGUID.ToString() + attackerName;
                    }
                    else
                    {
                        str = "    防守方" + attackerGUID.ToString() + attackerName;
                    }
                    if (!isAreaDamage)
                    {
                        str += " 攻擊 ";
                    }
                    else
                    {
                        str += " 範圍攻擊 ";
                    }
                    break;

                case ENUM_AttackerType.ENUM_AttackerType_Building:
                    var building = Project2App.instance.mapManager.FindBuilding(attackerGUID);
                    str = "    防守方" + building.name + attackerName;
                    if (!isAreaDamage)
                    {
                        str += " 攻擊 ";
                    }
                    else
                    {
                        str += " 範圍攻擊 ";
                    }
                    break;

                case ENUM_AttackerType.ENUM_AttackerType_Player:
                    str = "進攻方 神力 範圍攻擊 ";
                    break;
                case ENUM_AttackerType.ENUM_AttackerType_Trap:
                    var trap = Project2App.instance.mapManager.FindTrap(attackerGUID);
                    str = "    防守方" + trap.name;
                    if (!isAreaDamage)
                    {
                        str += " 攻擊 ";
                    }
                    else
                    {
                        str += " 範圍攻擊 ";
                    }
                    break;
            }
            str = str + (name) + (m_CitizenTemplete.VocName_CH) + ", 造成" + damage + "點傷害, 剩餘" + m_TempCitizenData.hp + "點血.";
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                str = str + ("\n使用: " + skillTemplete.Name_CH + ", 攻擊者最終攻擊力: " + attack + ", 受擊者最終防禦力: " + defense);
            }
            else
            {
                str = str + ("\n    使用: " + skillTemplete.Name_CH + ", 攻擊者最終攻擊力: " + attack + ", 受擊者最終防禦力: " + defense);
            }
            ZalleNo.Log(MsgLv.ENUM_Combat, str);
        }

        // The first hit reveals the bar, which stays visible until a heal brings HP back to full.
        if (!m_UIHPBar.gameObject.activeInHierarchy)
        {
            m_UIHPBar.gameObject.SetActive(true);
        }

        // The float cast keeps the ratio fractional: 30 HP of 120 gives 0.25 instead of 0.
        m_UIHPBar.Value = m_TempCitizenData.hp / (float)m_TempCitizenData.citizenAttr.final.maxHP;

        // Red flash with alpha kept. Rapid hits cancel and restart the 0.15 s timer, so the colour
        // resets once, after the last hit.
        m_Sprite.color = new Color(1f, 0f, 0f, m_Sprite.color.a);
        CancelInvoke("UpdateSpriteColor");
        Invoke("UpdateSpriteColor", 0.15f);

        // The hit effect spawns at the centre anchor and is destroyed after 3 s. Its sound plays
        // only when the prefab loaded.
        if (skillTemplete.Effect_ResID != null)
        {
            var effectPrefab = Resources.Load("Prefabs/Effect/" + skillTemplete.Effect_ResID) as GameObject;
            if (effectPrefab == null)
            {
                Debug.LogError("擊中特效不存在: " + ("Prefabs/Effect/" + skillTemplete.Effect_ResID));
            }
            else
            {
                var effect = Instantiate(effectPrefab);
                effect.transform.position = new Vector3(m_APCenter.position.x, m_APCenter.position.y, m_APCenter.position.z);
                Destroy(effect, 3.0f);

                if (skillTemplete.Effect_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Effect_Sound);
                }
            }
        }

        // In normal combat during replay mode, OnDead is skipped and only HP and the bar change;
        // PK fights always call it.
        bool isDead = false;
        if (m_TempCitizenData.hp <= 0)
        {
            isDead = true;
            m_TempCitizenData.hp = 0;
            if (!m_IsPKTroops)
            {
                if (!Project2App.instance.combatManager.IsReplayMode)
                {
                    OnDead(attackerType, attackerGUID, skillID);
                }
            }
            else
            {
                OnDead(attackerType, attackerGUID, skillID);
            }
        }
        else
        {
            // Survivors get the OnBeAttack hook, and then may trigger the Touch_Target 4 HP skill
            // on themselves.
            OnBeAttack(attackerType, attackerGUID, skillID);
            IsInvisibleSkillTrigger();
        }
        return isDead;
    }


    /// <summary>
    /// Dead units are not healed, except in normal-combat replay mode, where the heal still
    /// applies. Heal power comes from the healer's side, which is this unit's own side, and
    /// isAreaDamage does not change the amount.
    /// </summary>
    public void BeHeal(ENUM_AttackerType healerType, int healerGUID, int skillID, bool isAreaDamage)
    {
        if (!m_IsPKTroops)
        {
            if (m_TempCitizenData.hp <= 0 && !Project2App.instance.combatManager.IsReplayMode)
            {
                return;
            }
        }
        else
        {
            if (m_TempCitizenData.hp <= 0)
            {
                return;
            }
        }

        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return;
        }

        int attack = 0;

        // A healer type other than citizen, building or player leaves attack at 0, so the heal
        // falls back to the 1 HP minimum.
        if (healerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
        {
            if (!m_IsPKTroops)
            {
                if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
                }
                else
                {
                    if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                    {
                        attack = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
                    }
                    else
                    {
                        attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
                    }
                }
            }
            else
            {
                if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    attack = Project2App.instance.pkManager.DefenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
                }
                else
                {
                    attack = Project2App.instance.roleSystem.GetRoleData().CalFinalAttack_Citizen(healerGUID, skillID, true);
                }
            }
        }
        else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Building)
        {
            attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Building(healerGUID, skillID, true);
        }
        else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Player)
        {
            attack = skillTemplete.Effect_Power;
        }

        // The heal is half the attack with integer division and at least 1, then capped at maxHP.
        // Attack 7 heals 3, attack 1 heals 1, and 95 HP of 100 plus 10 ends at 100.
        int healHp = attack / 2;
        if (healHp < 1)
        {
            healHp = 1;
        }
        m_TempCitizenData.hp += healHp;
        if (m_TempCitizenData.hp > m_TempCitizenData.citizenAttr.final.maxHP)
        {
            m_TempCitizenData.hp = (int)m_TempCitizenData.citizenAttr.final.maxHP;
        }

        // Debug-only log; the healer is looked up by GUID on the matching side.
        if (Debug.isDebugBuild)
        {
            string str = "";
            GameObject healerObj;
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                if (healerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    if (!m_IsPKTroops)
                    {
                        healerObj = Project2App.instance.combatManager.FindDefenseTroops(healerGUID).gameObject;
                    }
                    else
                    {
                        healerObj = Project2App.instance.pkManager.FindDefenseTroops(healerGUID).gameObject;
                    }

                    str = "    防守方" + healerObj.name;
                }
                else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Building)
                {
                    healerObj = Project2App.instance.mapManager.FindBuilding(healerGUID).gameObject;
                    str = "    防守方" + healerObj.name;
                }
            }
            else
            {
                if (healerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    if (!m_IsPKTroops)
                    {
                        healerObj = Project2App.instance.combatManager.FindOffenseTroops(healerGUID).gameObject;
                    }
                    else
                    {
                        healerObj = Project2App.instance.pkManager.FindOffenseTroops(healerGUID).gameObject;
                    }

                    str = "進攻方" + healerObj.name;
                }
                else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Player)
                {
                    str = "進攻方神力";
                }
            }
            str = str + " 對 ";
            str = str + (name) + "補" + healHp + "點血, 剩餘" + m_TempCitizenData.hp + "點血.";
            str = (str + ("\n使用: " + skillTemplete.Name_CH));
            ZalleNo.Log(MsgLv.ENUM_Combat, str);
        }

        if (!m_UIHPBar.gameObject.activeInHierarchy)
        {
            m_UIHPBar.gameObject.SetActive(true);
        }

        m_UIHPBar.Value = m_TempCitizenData.hp / (float)m_TempCitizenData.citizenAttr.final.maxHP;

        // A fully healed unit hides its bar after 3 s; any later damage shows it again.
        if (m_UIHPBar.Value >= 1)
        {
            CancelInvoke("HideHPBar");
            Invoke("HideHPBar", 3.0f);
        }

        if (skillTemplete.Effect_ResID != null)
        {
            var effectPrefab = Resources.Load("Prefabs/Effect/" + skillTemplete.Effect_ResID) as GameObject;
            if (effectPrefab == null)
            {
                Debug.LogError("擊中特效不存在: " + ("Prefabs/Effect/" + skillTemplete.Effect_ResID));
            }
            else
            {
                var effect = Instantiate(effectPrefab);
                effect.transform.position = new Vector3(m_APCenter.position.x, m_APCenter.position.y, m_APCenter.position.z);
                Destroy(effect, 3.0f);

                if (skillTemplete.Effect_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Effect_Sound);
                }
            }
        }
    }

    /// <summary>
    /// Extension points for subclasses; the base versions do nothing, except OnDead, which closes
    /// buff effects.
    /// </summary>
    protected virtual void OnBeAttack(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {
    }

    protected virtual void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {
        // Buff icons created by ShowEffect are closed on death. An override of OnDead that skips
        // base leaves them running.
        foreach (var destoryEffect in m_EffectDestoryList)
        {
            destoryEffect.CloseEccect();
        }
    }

    protected virtual void OnBuff(S_Skill_Tmp skillTmp)
    {
    }

    protected virtual void OnDeBuff(S_Skill_Tmp skillTmp)
    {
    }

    /// <summary>
    /// Spawns the skill's touch effect at the feet anchor for 3 s, with its sound, when the skill
    /// defines one.
    /// </summary>
    public void PlayTouchEffect(int skillID)
    {
        var skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return;
        }

        if (skillTemplete.Touch_ResID != null)
        {
            var effectPrefab = Resources.Load("Prefabs/Effect/" + skillTemplete.Touch_ResID) as GameObject;
            if (effectPrefab == null)
            {
                Debug.LogError("觸發特效不存在: " + ("Prefabs/Effect/" + skillTemplete.Touch_ResID));
            }
            else
            {
                var effect = Instantiate(effectPrefab);
                effect.transform.position = new Vector3(m_APFeet.position.x, m_APFeet.position.y, m_APFeet.position.z);
                Destroy(effect, 3.0f);

                if (skillTemplete.Touch_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Touch_Sound);
                }
            }
        }
    }

    /// <summary>
    /// Chooses a skill GUID in priority order: HP skill, then probability skill, then the normal
    /// skill. m_SkillNormal must exist because it is the fallback.
    /// </summary>
    protected int DetermineAttackSkill(ENUM_AttackerType targetType)
    {
        S_Citizen_Tmp TargetCitizenTmp;
        S_Unit_Tmp TargetBuildingTmp;
        bool skillEffectCarryOut = false;

        if (m_CitizenTemplete.SkillID_H > 0 && m_SkillHP != null)
        {
            // The HP skill unlocks in steps of int(maxHP * SkillTrigger_H / 100). With maxHP 1000
            // and a trigger of 30, the step is 300 and the first use needs HP of 700 or less.
            if (m_TempCitizenData.hp <= (int)m_TempCitizenData.citizenAttr.final.maxHP - ((m_SkillHPCounter + 1) * (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f)))
            {
                // With Touch_Target 4, an invisible unit falls back to the normal skill, and a
                // visible one uses the HP skill and records the thresholds passed.
                if (m_SkillHP.Touch_Target == 4)//直線碰撞
                {
                    //自己不能對自已施法
                    if (m_Invisible)
                    {
                        //如果已隱形則不施放隱形技能(母衝撞機)
                        return m_SkillNormal.GUID;
                    }
                    else if (m_Invisible == false)
                    {
                        // The counter becomes the number of steps already lost. At 650 HP, (1000 -
                        // 650) / 300 = 1, so the next use needs HP of 400 or less.
                        m_SkillHPCounter = ((int)m_TempCitizenData.citizenAttr.final.maxHP - (m_TempCitizenData.hp)) / (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f);
                        return m_SkillHP.GUID;
                    }
                }
                else//不是直線碰撞
                {
                    // With Touch_Target 1 and positive power, the skill is chosen only if
                    // FindLowestHPTroops finds a hurt unit in range.
                    if (m_SkillHP.Touch_Target == 1 && m_SkillHP.Effect_Power > 0)
                    {
                        if (FindLowestHPTroops() != null)
                        {
                            return m_SkillHP.GUID;
                        }
                    }
                    else if (m_SkillHP.Touch_Target == 0 && m_TempCitizenData.hp < m_TempCitizenData.citizenAttr.final.maxHP)
                    {
                        // The Touch_Target 1 and 0 branches return without updating
                        // m_SkillHPCounter, so they stay eligible on every call while HP is under
                        // the threshold.
                        return m_SkillHP.GUID;
                    }
                    else
                    {
                        // Other targeting modes require the skill's masks to cover the current
                        // troop or building target.
                        if (targetType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                        {
                            TargetCitizenTmp = m_TargetTroops.m_CitizenTemplete;
                            skillEffectCarryOut = CheckSkillEffectCitizen(m_SkillHP, TargetCitizenTmp);
                        }
                        else if (targetType == ENUM_AttackerType.ENUM_AttackerType_Building)
                        {
                            TargetBuildingTmp = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).m_BuildingTemplete;
                            skillEffectCarryOut = CheckSkillEffectUnit(m_SkillHP, TargetBuildingTmp);
                        }
                        if (skillEffectCarryOut)
                        {
                            m_SkillHPCounter = ((int)m_TempCitizenData.citizenAttr.final.maxHP - (m_TempCitizenData.hp)) / (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f);
                            return m_SkillHP.GUID;
                        }
                    }
                }

            }
        }

        //機率技能的觸發
        if (m_CitizenTemplete.SkillID_P > 0 && m_SkillProbability != null)
        {
            // Fires on every SkillTrigger_P-th attack; with 3, counter values 2, 5, 8 and so on
            // qualify. SkillTrigger_P must be non-zero whenever SkillID_P is set, since the modulo
            // is taken on it.
            if ((m_AttackCounter + 1) % m_CitizenTemplete.SkillTrigger_P == 0)
            {
                // Same targeting checks as the HP skill, without any counter bookkeeping.
                if (m_SkillProbability.Touch_Target == 1 && m_SkillProbability.Effect_Power > 0)
                {
                    if (FindLowestHPTroops() != null)
                    {
                        return m_SkillProbability.GUID;
                    }
                }
                else if (m_SkillProbability.Touch_Target == 0 && m_TempCitizenData.hp < m_TempCitizenData.citizenAttr.final.maxHP)
                {
                    return m_SkillProbability.GUID;
                }
                else
                {
                    if (targetType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                    {
                        TargetCitizenTmp = m_TargetTroops.m_CitizenTemplete;
                        skillEffectCarryOut = CheckSkillEffectCitizen(m_SkillProbability, TargetCitizenTmp);
                    }
                    else if (targetType == ENUM_AttackerType.ENUM_AttackerType_Building)
                    {
                        TargetBuildingTmp = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).m_BuildingTemplete;
                        skillEffectCarryOut = CheckSkillEffectUnit(m_SkillProbability, TargetBuildingTmp);

                    }
                    if (skillEffectCarryOut)
                    {
                        return m_SkillProbability.GUID;
                    }
                }

            }
        }

        return m_SkillNormal.GUID;
    }

    /// <summary>
    /// Applies only to building unit types. The form type must match unless the skill allows all
    /// forms. Bit (Type - 1) of EffectBuilding must be set; for example, Type 3 tests flag 4.
    /// </summary>
    public bool CheckSkillEffectUnit(S_Skill_Tmp skillTmp, S_Unit_Tmp unitTmp)
    {
        if (skillTmp == null || unitTmp == null)
        {
            return false;
        }
        if (C_RoleDataEx.IsBuildingUnit(unitTmp.Type) == false)
        {
            return false;
        }
        if (skillTmp.EffectFormType != ENUM_FormType.ENUM_FormType_All && skillTmp.EffectFormType != unitTmp.FormType)
        {
            return false;
        }

        uint flag = 1;
        flag = flag << (int)(unitTmp.Type - 1);
        if ((skillTmp.EffectBuilding & flag) > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Static, so it can be used on any pair of templates. Unlike the building check, it tests bit
    /// Type itself; for example, Type 3 tests flag 8.
    /// </summary>
    public static bool CheckSkillEffectCitizen(S_Skill_Tmp skillTmp, S_Citizen_Tmp citizenTmp)
    {

        if (skillTmp == null || citizenTmp == null)
        {
            return false;
        }
        if (skillTmp.EffectFormType != ENUM_FormType.ENUM_FormType_All && skillTmp.EffectFormType != citizenTmp.FormType)
        {

            return false;
        }

        uint flag = 1;
        flag = flag << (int)citizenTmp.Type;
        if ((skillTmp.EffectCitizen & flag) > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any skill with a positive Buff_EffectTime, in milliseconds, counts as carrying a buff.
    /// </summary>
    public bool CheckSkillHaveBuff(S_Skill_Tmp skillTmp)
    {
        if (skillTmp == null)
        {
            return false;
        }
        if (skillTmp.Buff_EffectTime > 0)
        {
            return true;
        }
        return false;
    }

    // 降攻擊力, buff技能目前命中單位都只是+特效, 不會有浮動文字
    public bool SetBuff(S_Skill_Tmp skillTmp, ENUM_AttackerType attackerType, int attackerGUID)
    {
        // Applies a skill's buff to this unit's Troops record found on its own side. It recomputes
        // final attributes, tints the sprite and shows the icon, starts damage over time if
        // configured, and schedules CleanBuff. It returns false when blocked.
        Troops tempTroops;
        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                tempTroops = Project2App.instance.combatManager.FindOffenseTroops(m_GUID);
            }
            else
            {
                tempTroops = Project2App.instance.combatManager.FindDefenseTroops(m_GUID);
            }
        }
        else
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                tempTroops = Project2App.instance.pkManager.FindOffenseTroops(m_GUID);
            }
            else
            {
                tempTroops = Project2App.instance.pkManager.FindDefenseTroops(m_GUID);
            }
        }

        if (tempTroops.buffTmpID != -1)
        {
            // An existing buff with a higher Buff_Weight blocks the new one; an equal or higher
            // weight replaces it.
            var orgSkillTmp = GameDataDB.SkillDB.GetData(tempTroops.buffTmpID);
            if (orgSkillTmp == null)
            {
                Debug.LogError("orgSkillTmp == null");
                return false;
            }
            //已被效果更強大的技能影響中
            if (skillTmp.Buff_Weight < orgSkillTmp.Buff_Weight)
            {
                return false;
            }
        }

        m_BuffSkill = skillTmp;

        // The duration is converted from milliseconds to seconds; 2500 becomes 2.5. buffEndTime
        // stores the absolute Time.time of expiry.
        double time = skillTmp.Buff_EffectTime;
        time = time / 1000;

        tempTroops.buffTmpID = skillTmp.GUID;
        tempTroops.buffEndTime = (float)time + Time.time;

        // Final attributes are recomputed with the buff skill's GUID, and CleanBuff undoes this by
        // passing -1. The third argument is true only for defenders in normal combat.
        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, true);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                {
                    Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
                }
                else
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
                }
            }
        }
        else
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                Project2App.instance.pkManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
            }
            else
            {
                Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
            }
        }

        // Buff_RoleColor must hold at least six hex digits in RRGGBB order. Each pair is divided
        // by 256, so FF gives about 0.996.
        float r = int.Parse(skillTmp.Buff_RoleColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
        float g = int.Parse(skillTmp.Buff_RoleColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
        float b = int.Parse(skillTmp.Buff_RoleColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
        m_Sprite.color = new Color(r, g, b, m_Sprite.color.a);
        // Shows the buff icon above the head for the buff's duration, or refreshes it if the icon
        // is already there.
        ShowEffect(skillTmp.Buff_IconResID, skillTmp.Buff_EffectTime, m_APHeadUp);
        // OnBuff runs only when the skill changes attack speed, but CleanBuff calls OnDeBuff for
        // every buff.
        if (skillTmp.Effect_AttackSpeed != 0)
        {
            OnBuff(skillTmp);
        }

        // DOT types 1 and 2 deal a flat DOT_Damage per tick. Types 3 and 4 deal that percentage of
        // the attacker's final attack; for example, attack 200 at 15 gives 30 per tick. A trap
        // attacker with type 3 or 4 leaves m_DotDamage unchanged.
        if (skillTmp.DOT_Interval > 0)
        {
            if (skillTmp.DOT_Type == 1 || skillTmp.DOT_Type == 2)
            {
                m_DotDamage = m_BuffSkill.DOT_Damage;
            }
            else if (skillTmp.DOT_Type == 3 || skillTmp.DOT_Type == 4)
            {
                if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    if (!m_IsPKTroops)
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        {
                            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                            {
                                m_DotDamage = (int)(Project2App.instance.combatManager.OffenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100.0f));
                            }
                            else
                            {
                                m_DotDamage = (int)(Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100.0f));
                            }
                        }
                        else
                        {
                            m_DotDamage = (int)(Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100.0f));
                        }
                    }
                    else
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        {
                            m_DotDamage = (int)(Project2App.instance.roleSystem.GetRoleData().tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100.0f));
                        }
                        else
                        {
                            m_DotDamage = (int)(Project2App.instance.pkManager.DefenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100.0f));
                        }
                    }
                }
                else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Building)
                {
                    m_DotDamage = (int)(Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData[attackerGUID].buildAttr.final.attack * (m_BuffSkill.DOT_Damage / 100.0f));
                }
                else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
                {
                    m_DotDamage = m_BuffSkill.DOT_Damage;
                }
            }

            // Cancelling first restarts the ticks for a reapplied buff instead of running two
            // timers. A 500 ms interval ticks first at 0.5 s and then every 0.5 s.
            CancelInvoke("DOTDamage");
            InvokeRepeating("DOTDamage", skillTmp.DOT_Interval / 1000.0f, skillTmp.DOT_Interval / 1000.0f);
        }

        // Re-buffing also restarts the expiry timer from now.
        CancelInvoke("CleanBuff");
        Invoke("CleanBuff", (float)time);
        return true;
    }

    /// <summary>
    /// Reverses SetBuff by recomputing attributes without a buff, clearing the Troops record,
    /// calling OnDeBuff, stopping the DOT ticks and restoring the colour.
    /// </summary>
    protected void CleanBuff()
    {
        Troops tempTroops;
        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                tempTroops = Project2App.instance.combatManager.FindOffenseTroops(m_GUID);
            }
            else
            {
                tempTroops = Project2App.instance.combatManager.FindDefenseTroops(m_GUID);
            }
        }
        else
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                tempTroops = Project2App.instance.pkManager.FindOffenseTroops(m_GUID);
            }
            else
            {
                tempTroops = Project2App.instance.pkManager.FindDefenseTroops(m_GUID);
            }
        }

        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, true);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                {
                    Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, false);
                }
                else
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, false);
                }
            }
        }
        else
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                Project2App.instance.pkManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, false);
            }
            else
            {
                Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr_Final(m_CitizenData, -1, false);
            }
        }

        tempTroops.buffTmpID = -1;
        tempTroops.buffEndTime = 0;

        // OnDeBuff receives the skill before m_BuffSkill is cleared below.
        OnDeBuff(m_BuffSkill);

        if (IsInvoking("DOTDamage"))
        {
            CancelInvoke("DOTDamage");
        }

        // m_BuffSkill is cleared before UpdateSpriteColor, so the tint falls back to pause gray or
        // white.
        m_BuffSkill = null;
        UpdateSpriteColor();
    }

    /// <summary>
    /// Called by InvokeRepeating until CleanBuff cancels it. Once HP reaches 0, later ticks return
    /// at the top and do nothing.
    /// </summary>
    private void DOTDamage()
    {
        if (m_TempCitizenData.hp <= 0)
        {
            return;
        }

        // The same damage is applied every tick; defense is not recalculated.
        m_TempCitizenData.hp -= m_DotDamage;
        if (Debug.isDebugBuild)
        {
            string str;
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                str = "    防守方" + name;
            }
            else
            {
                str = "進攻方" + name;
            }
            str = str + ("被DOT技能:" + m_BuffSkill.Name_CH + "(" + m_BuffSkill.GUID + "), 造成" + m_DotDamage + "點傷害, 剩餘" + m_TempCitizenData.hp + "點血.");
            ZalleNo.Log(MsgLv.ENUM_Combat, str);
        }

        // A DOT death reports the citizen attacker type with -1 for the GUID and skill, since the
        // original attacker is not stored.
        if (m_TempCitizenData.hp <= 0)
        {
            m_TempCitizenData.hp = 0;
            OnDead(ENUM_AttackerType.ENUM_AttackerType_Citizen, -1, -1);
        }

        // The bar and a 0.1 s red flash are still updated on the tick that kills.
        if (!m_UIHPBar.gameObject.activeInHierarchy)
        {
            m_UIHPBar.gameObject.SetActive(true);
        }

        m_UIHPBar.Value = m_TempCitizenData.hp / (float)m_TempCitizenData.citizenAttr.final.maxHP;

        m_Sprite.color = new Color(1f, 0f, 0f, m_Sprite.color.a);
        CancelInvoke("UpdateSpriteColor");
        Invoke("UpdateSpriteColor", 0.1f);

        // The tick effect spawns at the head anchor for 3 s when the buff skill defines one.
        if (m_BuffSkill.DOT_ResID != null)
        {
            var effectPrefab = Resources.Load("Prefabs/Effect/" + m_BuffSkill.DOT_ResID) as GameObject;
            if (effectPrefab == null)
            {
                Debug.LogError("AITroops::DOTDamage(), 技能" + m_BuffSkill.GUID.ToString() + ", DOT特效Prefab不存在.!");
                return;
            }

            var effect = Instantiate(effectPrefab);
            effect.transform.position = new Vector3(m_APHead.position.x, m_APHead.position.y, m_APHead.position.z);
            Destroy(effect, 3.0f);
        }
    }


    /// <summary>
    /// Builds the piercing hit box as a child raised 55 units to the tile level.
    /// </summary>
    private void CreateStraightLineCollider(float range)
    {
        GameObject colliderPrefab = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/StraightLineCollider_Character");
        colliderPrefab.transform.parent = gameObject.transform;
        colliderPrefab.transform.localPosition = new Vector3(0, 55, 0);
        m_StraightLineCollider = colliderPrefab.GetComponent<BoxCollider2D>();
        // The width is the prefab's width times the template's AttackRange, and the height is its
        // height times range. For example, base (10, 10), AttackRange 5 and range 2 give (50, 20).
        m_StraightLineCollider.size = new Vector2(m_StraightLineCollider.size.x * m_CitizenTemplete.Attr.AttackRange, m_StraightLineCollider.size.y * range);
        // Shifting the centre by half the width makes the box start at the unit and extend along
        // local +x; here the offset is (25, 0).
        m_StraightLineCollider.offset = new Vector2(m_StraightLineCollider.size.x / 2, 0);
        // The Target child is placed at the far end of the box, x = 50 in the example above.
        m_StraightLineCollider.transform.Find("Target").transform.localPosition = new Vector3(m_StraightLineCollider.size.x, 0, 0);
    }

    /// <summary>
    /// Only for an HP skill with Touch_Target 4. This casts this to AIOffenseTroops,
    /// AIDefenseTroops or AIPKTroops by mode and side, so the runtime type must match. Returns true
    /// when the skill starts.
    /// </summary>
    public bool IsInvisibleSkillTrigger()
    {
        if (m_SkillHP != null && m_SkillHP.Touch_Target == 4)//直線碰撞
        {
            AIOffenseTroops TroopsOffense = null;
            AIDefenseTroops TroopsDefense = null;
            AIPKTroops TroopsPK = null;
            if (!m_IsPKTroops)
            {
                if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
                {
                    TroopsOffense = (AIOffenseTroops)this;    //自已是攻擊方
                }
                else
                {
                    TroopsDefense = (AIDefenseTroops)this;    //自已是防守方
                }
            }
            else
            {
                TroopsPK = (AIPKTroops)this;    //自已是PK玩家方
            }


            //1.不是正在戰鬥中的都不用管
            //2.100%觸發是受到攻擊時(不需等到backUp結束), 先卡"血量<技能觸發條件"且"正在戰鬥中"
            if ((TroopsOffense != null && (TroopsOffense.m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops || TroopsOffense.m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops))
                || (TroopsDefense != null && (TroopsDefense.m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops || TroopsDefense.m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops || TroopsDefense.m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking))
                || (TroopsPK != null && (TroopsPK.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops || TroopsPK.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops)))
            {
                // Uses the same HP threshold as DetermineAttackSkill; the counter itself is
                // advanced there when that method picks the skill.
                if (m_TempCitizenData.hp <= (int)m_TempCitizenData.citizenAttr.final.maxHP - ((m_SkillHPCounter + 1) * (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f)))
                {

                    // The unit targets itself, so the Charge clip and the following attack use its
                    // own position.
                    m_TargetTroops = this;
                    // In replay, movement tweens are left running so recorded playback keeps its
                    // timing. A colosseum fight is never a replay.
                    if (m_IsPKTroops || !Project2App.instance.combatManager.IsReplayMode)
                    {
                        transform.DOKill();
                        CancelInvoke("BeginMove");
                    }
                    // BeforeAttackTargetTroops is called through the subclass reference, so an
                    // override in that subclass runs.
                    if (!m_IsPKTroops)
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
                        {
                            TroopsOffense.BeforeAttackTargetTroops();
                        }
                        else
                        {
                            TroopsDefense.BeforeAttackTargetTroops();
                        }
                    }
                    else
                    {
                        TroopsPK.BeforeAttackTargetTroops();
                    }
                    return true;
                }
            }



        }
        return false;
    }

    /// <summary>
    /// Only alpha changes, 0.5 when invisible and 1 otherwise. The other colour writes keep the
    /// current alpha, so red flashes and buff tints do not end invisibility.
    /// </summary>
    public void SetInvisible(bool value)
    {
        m_Invisible = value;
        if (m_Invisible)
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0.5f);
        }
        else
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
        }
    }

    /// <summary>
    /// Returns the first inactive pooled projectile. When all are in use, a new inactive one is
    /// added to the pool and returned, so the pool only grows.
    /// </summary>
    private GameObject GetSkillNormalPooledProjectile()
    {
        for (var i = 0; i < m_SkillNormalPooledProjectiles.Count; i++)
        {
            if (!m_SkillNormalPooledProjectiles[i].activeInHierarchy)
            {
                return m_SkillNormalPooledProjectiles[i];
            }
        }
        //Pooling數不夠時, 會動態增加成導致下次要進行遊戲時資源無法釋放狀況.
        var instance = Instantiate(m_SkillNormalProjectilePrefab);
        instance.SetActive(false);
        instance.transform.parent = transform;
        m_SkillNormalPooledProjectiles.Add(instance);

        return instance;
    }

    /// <summary>
    /// Atan2 gives degrees in (-180, 180], where 0 means right and 90 means up. A target 100 right
    /// and 100 up gives 45, which PlayAnimation maps to the unflipped UR clip.
    /// </summary>
    protected float AngleBetweenTargetTroops()
    {
        //由於兵種程式已不是座標而是磚面, 所以需先扣掉原本兵種座標設置時加上的Y 3/12
        Vector3 p1 = gameObject.transform.position;
        // Adding 55 to both points cancels out in the difference; the angle matches the tiles'
        // relative position.
        p1.y += 55;
        Vector3 p2 = m_TargetTroops.gameObject.transform.position;
        p2.y += 55;
        return Mathf.Atan2(p2.y - p1.y, p2.x - p1.x) * 180 / Mathf.PI;
    }

    /// <summary>
    /// Same as the parameterless overload but aimed at any GameObject instead of m_TargetTroops.
    /// </summary>
    protected float AngleBetweenTargetTroops(GameObject target)
    {
        //由於兵種程式已不是座標而是磚面, 所以需先扣掉原本兵種座標設置時加上的Y 3/12
        Vector3 p1 = gameObject.transform.position;
        p1.y += 55;
        Vector3 p2 = target.transform.position;
        p2.y += 55;
        return Mathf.Atan2(p2.y - p1.y, p2.x - p1.x) * 180 / Mathf.PI;
    }

    /// <summary>
    /// Both points are measured in this unit's local space, with separate Y offsets. The result is
    /// the absolute difference of their angles and is not wrapped: 30 and -30 give 60, but 170 and
    /// -170 give 340.
    /// </summary>
    protected float AngleBetweenMainAndSecondTarget(GameObject mainTarget, int mainYOffset, GameObject secondTarget, int secondYOffset)
    {
        var v1 = transform.InverseTransformPoint(mainTarget.transform.position);
        v1.y += mainYOffset;
        float a1 = Mathf.Atan2(v1.y, v1.x) * Mathf.Rad2Deg;

        var v2 = transform.InverseTransformPoint(secondTarget.transform.position);
        v2.y += secondYOffset;
        float a2 = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;

        return Mathf.Abs(a1 - a2);
    }

    /// <summary>
    /// Returns 0 when the building is missing. Otherwise it aims at the building tile raised by
    /// int(SpaceY / 2 * 48), so SpaceY 3 adds 72. The X difference is unaffected by the 55 shift.
    /// </summary>
    protected float AngleBetweenTargetBuilding()
    {
        var building = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
        if (building == null)
        {
            return 0;
        }
        //由於兵種程式已不是座標而是磚面, 所以需先扣掉原本兵種座標設置時加上的Y 3/12
        Vector3 p1 = gameObject.transform.position;
        p1.y += 55;
        Vector3 p2 = building.LocatedTile.transform.position;
        p2.y += (int)(building.m_BuildingTemplete.SpaceY / 2.0f * 48);
        return Mathf.Atan2(p2.y - p1.y, p2.x - gameObject.transform.position.x) * 180 / Mathf.PI;
    }

    /// <summary>
    /// Same absolute, unwrapped angle difference as AngleBetweenMainAndSecondTarget, without Y
    /// offsets.
    /// </summary>
    protected float AngleBetweenTwoPoint(Vector3 point1, Vector3 point2)
    {
        var v1 = transform.InverseTransformPoint(point1);
        float a1 = Mathf.Atan2(v1.y, v1.x) * Mathf.Rad2Deg;

        var v2 = transform.InverseTransformPoint(point2);
        float a2 = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;


        return Mathf.Abs(a1 - a2);
    }

    /// <summary>
    /// Searches combatManager's list for this unit's own side. It picks the living, damaged unit
    /// with the lowest HP that is inside this unit's attack range, and the first one found wins
    /// ties. Returns null when none qualify.
    /// </summary>
    protected AITroops FindLowestHPTroops()
    {
        // Start value for the minimum search; a unit with 999999 HP or more is never picked.
        int hp = 999999;
        AITroops foundTroops = null;

        if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            List<OffenseTroops> troopsCombatList;
            troopsCombatList = Project2App.instance.combatManager.GetOffenseTroops();

            for (var i = 0; i < troopsCombatList.Count; i++)
            {
                if (troopsCombatList[i].gameObject != null)
                {
                    var tempTroops = troopsCombatList[i].gameObject.GetComponent<AIOffenseTroops>();
                    if (tempTroops.m_TempCitizenData.hp > 0 && IsTargetInAttackRange(tempTroops) && tempTroops.m_TempCitizenData.hp < hp && tempTroops.m_TempCitizenData.hp < tempTroops.m_TempCitizenData.citizenAttr.final.maxHP)
                    {
                        hp = tempTroops.m_TempCitizenData.hp;
                        foundTroops = tempTroops;
                    }
                }
            }
        }
        else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            List<DefenseTroops> troopsCombatList;
            troopsCombatList = Project2App.instance.combatManager.GetDefenseTroops();

            for (var i = 0; i < troopsCombatList.Count; i++)
            {
                if (troopsCombatList[i].gameObject != null)
                {
                    var tempTroops = troopsCombatList[i].gameObject.GetComponent<AIDefenseTroops>();
                    if (tempTroops.m_TempCitizenData.hp > 0 && IsTargetInAttackRange(tempTroops) && tempTroops.m_TempCitizenData.hp < hp && tempTroops.m_TempCitizenData.hp < tempTroops.m_TempCitizenData.citizenAttr.final.maxHP)
                    {
                        hp = tempTroops.m_TempCitizenData.hp;
                        foundTroops = tempTroops;
                    }
                }
            }
        }
        return foundTroops;
    }

    /**
     * 確認與Ennemy的距離是否太遠.
     * return:
     * true: 太遠.
     * false: 沒有太遠
     */
    protected bool IsEnemyToFar(AITroops enemyAI)
    {
        // Returns true, meaning too far, when no path exists or the path is at least 1.5 times
        // sightRange in steps. With sightRange 10, 14 steps is near enough and 15 is too far.
        var isValidPath = false;

        if (!m_IsPKTroops)
        {
            isValidPath = Project2App.instance.combatManager.AStarFindPath(m_X, m_Y, enemyAI.m_X, enemyAI.m_Y);
        }
        else
        {
            isValidPath = Project2App.instance.pkManager.AStarFindPath(m_X, m_Y, enemyAI.m_X, enemyAI.m_Y);
        }

        if (!isValidPath)
        {
            return true;
        }

        // The node count minus one gives the number of steps between the two tiles.
        int pathCount = 0;
        if (!m_IsPKTroops)
        {
            pathCount = Project2App.instance.combatManager.GetAStarPath().Count - 1;
        }
        else
        {
            pathCount = Project2App.instance.pkManager.GetAStarPath().Count - 1;
        }

        if (pathCount < m_TempCitizenData.citizenAttr.final.sightRange * 1.5)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shows a buff icon under an anchor for effectTime milliseconds; a null resID does nothing.
    /// </summary>
    protected virtual void ShowEffect(string resID, int effectTime, Transform anchor)
    {
        if (resID == null)
        {
            return;
        }

        // Integer division drops fractions, so 2500 ms becomes 2 s and anything under 1000 ms
        // becomes 0.
        var seconds = effectTime / 1000;

        // The effect object is named after its resource ID, so a repeat buff refreshes the
        // existing icon's timer instead of spawning a second one.
        var existEffectTransfrom = anchor.Find(resID);
        if (existEffectTransfrom != null)
        {
            existEffectTransfrom.GetComponent<BuffEffect>().SetShowTime(seconds);
            return;
        }

        var effectPrefab = Resources.Load("Prefabs/Effect/" + resID) as GameObject;
        if (effectPrefab == null)
        {
            Debug.LogError("錯誤!!  F特效不存在: " + ("Prefabs/Effect/" + resID));
            return;
        }
        var effect = Instantiate(effectPrefab);
        effect.transform.parent = anchor;
        effect.transform.localPosition = Vector3.zero;
        effect.name = resID;
        var buffEffect = effect.AddComponent<BuffEffect>();
        buffEffect.SetShowTime(seconds);
        // Tracking the effect lets the base OnDead close it.
        m_EffectDestoryList.Add(buffEffect);
    }

    protected void HideHPBar()
    {
        m_UIHPBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores the colour after a hit flash or a buff change, with the buff tint first, then pause
    /// gray, then white. Alpha is always kept, so invisibility survives.
    /// </summary>
    protected virtual void UpdateSpriteColor()
    {
        if (m_BuffSkill != null)
        {
            float r = int.Parse(m_BuffSkill.Buff_RoleColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
            float g = int.Parse(m_BuffSkill.Buff_RoleColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
            float b = int.Parse(m_BuffSkill.Buff_RoleColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
            m_Sprite.color = new Color(r, g, b, m_Sprite.color.a);
        }
        else
        {
            if (m_Pause)
            {
                m_Sprite.color = new Color(0.25f, 0.25f, 0.25f, m_Sprite.color.a);
            }
            else
            {
                m_Sprite.color = new Color(1f, 1f, 1f, m_Sprite.color.a);
            }
        }
    }

    /// <summary>
    /// Maps an angle to the two drawn facings: (0, 90] is UR, (-90, 0] is BR, (-180, -90] is
    /// flipped BR and (90, 180] is flipped UR. Flipping X produces the left-facing views. An angle
    /// outside (-180, 180] changes nothing.
    /// </summary>
    protected void PlayAnimation(float angle, string clipName)
    {
        if (angle > 0 && angle <= 90)
        {
            m_Animator.Play(clipName + "-UR");
            m_Sprite.FlipX = false;
        }
        else if (angle > -90 && angle <= 0)
        {
            m_Animator.Play(clipName + "-BR");
            m_Sprite.FlipX = false;
        }
        else if (angle > -180 && angle <= -90)
        {
            m_Animator.Play(clipName + "-BR");
            m_Sprite.FlipX = true;
        }
        else if (angle > 90 && angle <= 180)
        {
            m_Animator.Play(clipName + "-UR");
            m_Sprite.FlipX = true;
        }
    }

    /// <summary>
    /// Maps path directions to the same four views: NE is UR, SE is BR, SW is flipped BR and NW is
    /// flipped UR. Any other value leaves the animation unchanged.
    /// </summary>
    protected void PlayAnimation(eDirection dir, string clipName)
    {
        switch (dir)
        {
            case eDirection.DIR_NE:
                m_Animator.Play(clipName + "-UR");
                m_Sprite.FlipX = false;
                break;

            case eDirection.DIR_SE:
                m_Animator.Play(clipName + "-BR");
                m_Sprite.FlipX = false;
                break;

            case eDirection.DIR_SW:
                m_Animator.Play(clipName + "-BR");
                m_Sprite.FlipX = true;
                break;

            case eDirection.DIR_NW:
                m_Animator.Play(clipName + "-UR");
                m_Sprite.FlipX = true;
                break;
        }
    }

    /// <summary>
    /// Keeps the current facing by reusing the last three characters of the playing clip's name;
    /// Attack while playing Run-BR becomes Attack-BR, and the flip is untouched. A missing clip
    /// only logs a warning, and the current clip keeps playing.
    /// </summary>
    protected void PlayAnimation(string clipName)
    {
        if (m_Animator.GetClipByName(clipName + m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3, 3)) == null)
        {
            Debug.LogWarning(m_CitizenTemplete.VocName_EN + "找不到動作: " + clipName + m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3, 3));
            return;
        }
        m_Animator.Play(clipName + m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3, 3));
    }

    /// <summary>
    /// The charge effect spawns at the feet and is destroyed after Spell_DelayTime milliseconds;
    /// 800 gives 0.8 s.
    /// </summary>
    protected void PlayChargeEffect()
    {
        if (m_SkillCurrent.Spell_ResID != null)
        {
            var effectPrefab = Resources.Load("Prefabs/Effect/" + m_SkillCurrent.Spell_ResID) as GameObject;
            if (effectPrefab == null)
            {
                Debug.LogError("集氣特效不存在: " + ("Prefabs/Effect/" + m_SkillCurrent.Spell_ResID));
            }
            else
            {
                var effect = Instantiate(effectPrefab);
                effect.transform.position = new Vector3(m_APFeet.position.x, m_APFeet.position.y, m_APFeet.position.z);
                Destroy(effect, m_SkillCurrent.Spell_DelayTime / 1000.0f);
            }
        }
    }

    /// <summary>
    /// Hook for subclasses; the base version ignores reports about a partner being attacked.
    /// </summary>
    protected virtual void PartnerBeAttack(int partnerGuid, ENUM_AttackerType attackerType, int attackerGuid)
    {
    }

    /// <summary>
    /// Gives the point attackers should aim at. While moving along a path, it predicts the node
    /// about moveSpeed steps ahead; otherwise it uses the centre anchor. Both results get this
    /// unit's move offset.
    /// </summary>
    public virtual Vector3 GetBeAimPos(bool moving)
    {
        Vector3 pos;

        if (moving)
        {
            if (m_PathNodes != null && m_PathNodes.Count > 0)
            {
                //目的
                //測試找出不敢摸角色, 以攻擊角色抵達時間點預測目標位置.
                //原理: 藉由路徑的分析, 找出攻擊角色抵達時間大致會抵達的路徑點, 依此路徑決定應該瞄準的最終位置.
                int endIndex = 99999;
                int counter = 0;
                // Starts at index + moveSpeed and steps back one at a time until the index fits
                // the path. With 10 nodes, index 4 and moveSpeed 8, it tries 12, 11, 10 and
                // settles on 9, the last node.
                while (endIndex >= m_PathNodes.Count)
                {
                    //依攻擊方角色的移動速度來決定目前被攻擊角色其攻擊方會去攻擊的路徑點位置.
                    endIndex = m_PathNodeIndex + (int)m_TempCitizenData.citizenAttr.final.moveSpeed - counter;
                    counter++;
                }
                //最終位置為此磚的中心點
                if (!m_IsPKTroops)
                {
                    pos = Project2App.instance.combatManager.GetCombatTile(m_PathNodes[endIndex].x, m_PathNodes[endIndex].y).transform.position;
                }
                else
                {
                    pos = Project2App.instance.pkManager.GetCombatTile(m_PathNodes[endIndex].x, m_PathNodes[endIndex].y).transform.position;
                }
                //中心點取應需對圖片原始位置進行遞補.
                pos.y += m_APCenter.localPosition.y - m_APFeet.localPosition.y;
                // The tile point is raised by the distance from the feet anchor to the centre
                // anchor and takes the centre's Z, so it approximates where the body centre will
                // be.
                pos.z += m_APCenter.localPosition.z;
            }
            else
            {
                pos = m_APCenter.position;
            }
        }
        else
        {
            pos = m_APCenter.position;
        }

        // The same per-troop offset used for movement, so the aim matches where the unit actually
        // stands on the tile.
        pos.x += m_MoveOffsets[m_TroopsID % 9].x;
        pos.y += m_MoveOffsets[m_TroopsID % 9].y;
        return pos;
    }
}
