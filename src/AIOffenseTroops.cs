/*
 * Drives one attacking troop in a Unity battle through a state machine held in m_State: it moves
 * to a building or an enemy troop, plays a charge wind-up, repeats hits, waits a recovery time,
 * then casts again or picks a new target. The timed steps chain through Invoke and InvokeRepeating
 * calls named by string: StartCastSkill schedules StartAttackBuilding or StartAttackTargetTroops,
 * those repeat DoAttack*, and End* schedules the next StartCastSkill. Damage itself lands from
 * sprite-animation frame events ("hit", "fire", "deadskill"), so the skill chosen in
 * StartCastSkill must still be current when the clip reaches that frame. The shared state is
 * m_TargetTroops, m_LastTargetTroops, m_TargetBuilding (-1 means none) and the occupied combat
 * tile in m_TargetCombatTile. Init must run before InitPosition, which starts target selection.
 * Outside replay mode, target choices and death are written as replay keys timed from the combat
 * start.
 */
#define ENABLE_LOG
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Robot;

/// <summary>
/// 攻方AI
/// </summary>
public class AIOffenseTroops : AITroops
{
    /// <summary>
    /// Assigned by Init and Reset from the caller's troop record; this class only stores it.
    /// </summary>
    public OffenseTroops m_TroopsData { get; private set; }
    /// <summary>
    /// Current phase of the troop. Update polls only MoveToTargetTroops; the animation event
    /// handler, StartCastSkill, OnDead and the external notifications all branch on it, and the
    /// Stop state makes DoTacticalTargeting refuse the troop.
    /// </summary>
    public ENUM_OffenseTroopsState m_State { get; protected set; } //狀態機

    /// <summary>
    /// Read-only view of the tactical-targeting flag for other classes.
    /// </summary>
    public bool IsAffectByTargetingTactical
    {
        get { return m_IsAffectByTargetingTactical; }
    }

    /// <summary>
    /// Set by StartCastSkill when a heal or self skill takes the troop off a building it was
    /// attacking. The next StartCastSkill clears it and calls BeforeAttackBuilding, but only when
    /// the skill that just ran had Touch_Target 0 or 1.
    /// </summary>
    private bool m_GoBackToAttackBuilding = false; //受到影響要回去打原本建築的Flag

    /// <summary>
    /// While true, the troop stays on m_TargetBuilding: Seeking is not scheduled, the troop is in
    /// the building's tactical attacker list and the icon is shown. Stop, OnDead,
    /// OnBuildingBeDestroy and Reset clear it.
    /// </summary>
    private bool m_IsAffectByTargetingTactical = false; //受電子目標戰術影響
    /// <summary>
    /// Created hidden in Init and parented to this troop; only shown or hidden afterwards.
    /// </summary>
    private GameObject m_UITacticalTargetingGraphic; //UI的電子目標戰術圖示
    /// <summary>
    /// Holds the troop's normal animation library while the polymorph library is in use; Remove
    /// puts it back and clears it.
    /// </summary>
    private tk2dSpriteAnimation m_AnimationLibrary; //原本的動畫庫

    /// <summary>
    /// Needs a valid guid in the role data of the side being read. When either citizen record is
    /// null it logs and returns before the frame-event handler is attached and before both icons
    /// exist, so later calls that touch them will fail.
    /// </summary>
    public void Init(int guid,  OffenseTroops offenseTroopsData,int troopsID)
    {
        //設定傳入的資料
        m_Side = ENUM_SIDE.ENUM_SIDE_OFFENSE;
        m_TroopsData = offenseTroopsData;
        // Normal battles read the troop from the offense role data; with the PVE barrack flag the
        // same guid is looked up in the defense role data instead.
        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
        {
            m_CitizenData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[guid];
            if (m_CitizenData == null)
            {
                Debug.LogError("m_CitizenData == null");
                return;
            }

            //嘗試讀取只有戰鬥中的資料
            Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr(guid, false);
            // The combat-only record is read right after SetCitizenAttr is called with this guid;
            // hp and the final attributes used for speed and range all come from it.
            m_TempCitizenData = Project2App.instance.combatManager.OffenseSideRoleData.tempCitizenData[guid];
            if (m_TempCitizenData == null)
            {
                Debug.LogError("m_TempCitizenData == null");
                return;
            }
        }
        else //PveBarrackFlag
        {
            m_CitizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[guid];
            if (m_CitizenData == null)
            {
                Debug.LogError("m_CitizenData == null");
                return;
            }

            //嘗試讀取只有戰鬥中的資料
            Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr(guid, false);
            // Same two steps as the offense branch, applied to the defense role data.
            m_TempCitizenData = Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[guid];
            if (m_TempCitizenData == null)
            {
                Debug.LogError("m_TempCitizenData == null");
                return;
            }
        }

       

        // -1 is the "no building" value every building check in this class tests for.
        m_TargetBuilding = -1;
        // Frame events of the attack and death clips call back into this troop; without this
        // subscription no hit, projectile or death skill would ever be applied.
        GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered += AnimationEventHandler;

        //初始時建立一個隱藏的電子目標戰術圖示
        m_UITacticalTargetingGraphic = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Agent/TroopsTTGraphics");
        // Parented so the icon follows the troop as it moves.
        m_UITacticalTargetingGraphic.transform.parent = this.transform;
        // Height is 55 plus the sprite height plus 10, so a sprite 40 units tall puts the icon at
        // y = 105, just above its head. The small z offset keeps it apart from the troop sprite.
        m_UITacticalTargetingGraphic.transform.localPosition =
            new Vector3(0, 55f + GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y + 10, -0.0001f);
        m_UITacticalTargetingGraphic.SetActive(false);
        m_IsAffectByTargetingTactical = false;

        //初始時建立一個敵我顯示
        Init(guid, troopsID);
        // The friend-or-foe marker is created visible and placed at a fixed height of 54.
        m_UIIFFGraphic = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Agent/TroopsIFF");
        m_UIIFFGraphic.transform.parent = this.transform;
        m_UIIFFGraphic.transform.localPosition = new Vector3(0, 54, 0.0001f);
        // Scale grows by one sixth per body size step: 2 gives 5/6, 3 gives 1, 4 gives 7/6. Any
        // other body size keeps the prefab's own scale.
        switch (m_CitizenTemplete.BodySize)
        {
            case 2:
                m_UIIFFGraphic.GetComponent<tk2dSprite>().scale = new Vector3(0.83333f, 0.83333f, 1f);break;
            case 3:
                m_UIIFFGraphic.GetComponent<tk2dSprite>().scale = new Vector3(1f, 1f, 1f); break;
            case 4:
                m_UIIFFGraphic.GetComponent<tk2dSprite>().scale = new Vector3(1.16667f, 1.16667f, 1f); break;
            
        }
        // The sprite name is built from the star level, so star level 3 selects "IFFStar_3"; that
        // sprite must exist in the collection.
        m_UIIFFGraphic.GetComponent<tk2dSprite>().SetSprite("IFFStar_" + m_CitizenTemplete.StarLV);

    }

    /// <summary>
    /// PVE用 別人刷新實體殘骸
    /// </summary>
    /// <param name="offenseTroopsData"></param>
    public void Reset(OffenseTroops offenseTroopsData,int troopsID)
    {
        // Clears every pending Invoke on this component (casts, attack repeats, Seeking,
        // SeekingPartner, Remove, EndPolymorph) so a reused body starts with nothing scheduled.
        // The guid kept from the earlier Init is reused below.
        CancelInvoke();

        m_TroopsData = offenseTroopsData;
        m_TroopsID = troopsID;

        //設定傳入的資料
        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
        {
            //嘗試讀取只有戰鬥中的資料
            Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr(m_GUID, false);
            // As in Init, the battle-only record is refreshed through SetCitizenAttr before it is
            // read; on null the reset stops here and leaves the remaining fields as they were.
            m_TempCitizenData = Project2App.instance.combatManager.OffenseSideRoleData.tempCitizenData[m_GUID];
            if (m_TempCitizenData == null)
            {
                Debug.LogError("m_TempCitizenData == null");
                return;
            }
        }
        else //Barrack Flag
        {

            //嘗試讀取只有戰鬥中的資料
            Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr(m_GUID, false);
            m_TempCitizenData = Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[m_GUID];
            if (m_TempCitizenData == null)
            {
                Debug.LogError("m_TempCitizenData == null");
                return;
            }
        }

        m_TargetBuilding = -1;

        m_IsAffectByTargetingTactical = false;

        // The troop restarts as if walking to a building, with no target and a fresh path list.
        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;
        m_GoBackToAttackBuilding = false;

        // A new list rather than a cleared one; StartSeekingPartner and BeforeAttackBuilding read
        // its Count.
        m_PathNodes = new List<S_PathNode>();

        // No combat tile is occupied after a reset, so Stop and OnDead will not release one.
        m_TargetCombatTile = -1;

        m_Idle = false;
        m_Pause = false;
        m_Invisible = false;

        m_SkillCurrent = null;
        m_TargetTroops = null;
        m_TargetTroopsPosX = -1;
        m_TargetTroopsPosY = -1;
        m_LastTargetTroops = null;
        m_TargetBuilding = -1;
        m_AttackCounter = 0;
        m_SkillHPCounter = 0;
        m_RepeatAttackCount = 0;
        m_BuffSkill = null;

        // Undoes the hidden state and the half-transparent corpse color that OnDead applies.
        SetInvisible(false);
        m_Sprite.color = new Color(1f, 1f, 1f,1f); 

        // The HP bar is refilled to full and hidden until the troop is hit again.
        m_UIHPBar.Value = 1f;
        HideHPBar();
    }

    /// <summary>
    /// Also used to restart the AI after polymorph and after the banana-trap stun. When the base
    /// placement fails it returns false without marking a road or choosing a target.
    /// </summary>
    public bool InitPosition(int x, int y)
    {
        if (!base.InitPosition(x, y))
        {
            return false;
        }

        //改標記道路已走過
        int tile = Project2App.instance.combatManager.GetTileIndex(m_X,m_Y);
        // Tile index to the GUID of the road unit on that tile, then its combat record is flagged
        // as traveled; the tile under the troop is assumed to carry a road unit.
        int unitGuid = Project2App.instance.mapManager.GetTile((uint)tile).GetUnitGUID();
        Project2App.instance.combatManager.GetRoadCombatData(unitGuid).isTraveled = true;

        // Debug mode only: shows the seek and attack range colliders, tinting the attack range
        // green.
        if (Project2App.instance.combatManager.m_ShowDebugGraphic)
        {
            m_SeekRangeCollider.GetComponent<Renderer>().enabled = true;
            m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color(0.5f, 1, 0, 1);
            m_AttackRangeCollider.GetComponent<Renderer>().enabled = true;
        }

        // Assist troops look for hurt allies every 0.1 s; every other AI type picks an enemy
        // target at once.
        if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            DetermineNextTarget();
        }
        else
        {
            StartSeekingPartner();
        }

        return true;
    }

    /// <summary>
    /// Only chasing an enemy or ally troop is checked each frame; every other phase moves on
    /// through Invoke callbacks, tween completion or animation events.
    /// </summary>
    void Update()
    {

        switch (m_State)
        {
            case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops:

                if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
                {
                    // Normal troops drop a target that is gone, dead or invisible; any of these
                    // starts a fresh target choice.
                    if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
                    {
                        //此次移動目標部隊死亡 決定下一個目標
                        m_TargetTroops = null;
                        DetermineNextTarget();
                        return;
                    }

                }
                else
                {
                    // Assist troops test the target's renderer instead, which SlidePause turns
                    // off, and go back to searching for allies rather than enemies.
                    if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 ||
                            !m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)
                    {
                        //此次移動目標部隊死亡 尋找是否有需要協助的部隊
                        StartSeekingPartner();
                        return;
                    }
                }


                //到達目標部隊了? 開始前搖攻擊
                if (IsTargetInAttackRange())
                {

                    // Stops the walk tween and any pending BeginMove so the troop does not keep
                    // sliding while it winds up the attack.
                    DOTween.Kill(this.transform);
                    CancelInvoke("BeginMove");
                    BeforeAttackTargetTroops();
                }
                else
                {
                    // Not yet in range and no longer walking: path again toward the target, which
                    // covers a target that has moved since the last path.
                    if (m_Idle)
                    {
                        StartMoveToTargetTroops(m_TargetTroops); //尋路
                    }
                }
                break;

        }
    }

    #region Animation 動畫狀態處理

    /// <summary>
    /// 攻擊時動畫會自己呼叫 hit : 造成傷害 fire : 發射砲彈 deadskill : 死亡技能
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="clip"></param>
    /// <param name="frameNum"></param>
    void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        // Clip names carry a 2-character direction suffix, so "Attack-NW" becomes "Attack-", the
        // key HitBuilding and HitTargetTroops switch on.
        string evnetString = clip.GetFrame(frameNum).eventInfo;
        switch(evnetString)
        {
            case "hit":
                if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
                {
                    // A "hit" frame only deals damage in one of the two attack states; in any
                    // other state the frame is ignored.
                    HitTargetTroops(clip.name.Substring(0, clip.name.Length - 2));
                }
                else if(m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
                {
                    HitBuilding(clip.name.Substring(0, clip.name.Length - 2));
                }

                break;
            case "fire":

                // Chain missiles do not fire in replay mode. This line reads m_SkillCurrent, so a
                // "fire" frame needs a skill set by StartCastSkill.
                if(m_SkillCurrent.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain && Project2App.instance.combatManager.IsReplayMode)
                {
                    break;
                }

                // The first argument tells FireProjectile whether the target is a building (true)
                // or a troop (false).
                if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
                {
                    //fire only need remote attack
                    FireProjectile(false,null);

                }
                else if(m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
                {
                    FireProjectile(true,null);
                }
                break;
            case "deadskill":
                // Frame event of the death clip: the HP skill is cast around this troop.
                DoDeadSkillAttack();
                break;
        }
    }

    /// <summary>
    /// 死亡動畫播完呼叫 移除Agent
    /// </summary>
    void Remove()
    {
        // Runs one second after OnDead. The body is disabled first, then removed from the combat
        // manager's offense list.
        gameObject.SetActive(false);

        //從CombatManager移除
        Project2App.instance.combatManager.RemoveOffenseTroopsByGUID(m_GUID);

        //從戰鬥畫面消除圖示
        if(!Project2App.instance.combatManager.IsReplayMode)
        {
            // The HUD is told about the death only outside replay mode.
            GUIHUDFight.instance.OnTroopsDead(m_GUID);
        }

        //使用回原本的動畫庫
        if (m_AnimationLibrary != null)
        {
            // A troop that dies while polymorphed gets its normal animation library back for later
            // reuse.
            m_Animator.Library = m_AnimationLibrary;
            m_AnimationLibrary = null;
        }
    }
    #endregion


    /// <summary>
    /// 停止所有動作 移動，攻擊等
    /// 設定狀態為閒置
    /// </summary>
    void Stop()
    {
        // Releases the combat tile this troop reserved, so another troop can stand there.
        if (m_TargetCombatTile != -1)
        {
            Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);
        }

        // The building is looked up by m_TargetBuilding, which is only cleared further down, so
        // this step has to come first.
        if(m_IsAffectByTargetingTactical)
        {
            //從受到電子目標戰術影響清單中移除
            Building building = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
            if(building != null)
            {
                building.RemoveTacticalTargetingAttacker(this);
            }
            m_IsAffectByTargetingTactical = false;

            //隱藏UI的電子目標戰術圖示
            HideTacticalTargetingGraphic();
        }

        // Own cleanup runs first, then the base stop, then the animator is paused and the tween
        // killed.
        base.Stop();

        m_Animator.Pause();

        // CancelInvoke with no name drops every scheduled step, including the death timer and the
        // attack chain.
        DOTween.Kill(this.transform);

        //cancelinvoke 死亡判定
        CancelInvoke();

        m_TargetTroops = null;
        // Both targets cleared; the Stop state makes DoTacticalTargeting reject the troop until
        // something else changes the state.
        m_TargetBuilding = -1;

        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Stop;
    }

    /// <summary>
    /// 給玩家操控用 嘗試讓特定部隊移動到建築
    /// </summary>
    /// <param name="guid"></param>
    void StartMoveToBuilding(int guid)
    {
        // Pending cast and attack steps for the old target are dropped so they cannot fire against
        // the new building.
        DOTween.Kill(this.transform);
        CancelInvoke("StartAttackBuilding");
        CancelInvoke("StartAttackTargetTroops");
        CancelInvoke("StartCastSkill");
        // Seeking is cancelled here only for a tactically forced troop; otherwise
        // CB_StartMoveToBuilding_S3 restarts it.
        if(m_IsAffectByTargetingTactical)
        {
            CancelInvoke("Seeking");
        }

        // The old reservation is released before choosing a new tile.
        if (m_TargetCombatTile != -1)
        {
            Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);
        }

        // Already in range: no path is needed. The current tile index is taken before
        // ReachDestination, which may snap m_X/m_Y to a path node, so the tile reserved is the one
        // the troop stood on.
        if (IsBuildingInAttackRange(guid))
        {
            int combatTile = Project2App.instance.combatManager.GetCombatTileIndex(m_X, m_Y);

            m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;

            // State and target are set before ReachDestination because BeforeAttackBuilding reads
            // both.
            m_TargetBuilding = guid;

            // A troop with zero move speed gets state and target but no attack and no reservation.
            if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
            {
                ReachDestination();
            
                //設置佔用
                m_TargetCombatTile = combatTile;
                Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(true);
            }
        }
        else
        {
            // Out of range: a coroutine searches for the nearest combat tile within attack range
            // of the building and reports the result to CB_StartMoveToBuilding_S3.
            StartCoroutine(
                Project2App.instance.combatManager.FindNearestCombatTile_CR(
                    guid,
                    (int)m_TempCitizenData.citizenAttr.final.attackRange,
                    m_X,
                    m_Y,
                    CB_StartMoveToBuilding_S3
                )
            );
        }

    }

    /// <summary>
    /// 找Building最近的Tile CB
    /// </summary>
    /// <param name="nearestCombatTile"></param>
    /// <param name="nearestBuilding"></param>
    void CB_StartMoveToBuilding_S3(int nearestCombatTile,int nearestBuilding)
    {
        // -1 means no reachable tile; the troop keeps its current state and target.
        if (nearestCombatTile == -1)
        {
            return;
        }

        // The building reported by the search becomes the target.
        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;

        m_TargetBuilding = nearestBuilding;

        // Zero move speed: state and target change but the troop does not walk.
        if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
        {
            // The tile is stored now but not marked occupied; Step marks it when the troop arrives
            // in range.
            m_TargetCombatTile = nearestCombatTile;

            if (Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile) == null)
            {
                Debug.LogWarning("combatTile == null!! m_TargetCombatTile: " + m_TargetCombatTile);
                return;
            }

            //進行尋路
            Goto(
                Project2App.instance.combatManager.GetCombatTile(m_X, m_Y),
                Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile)
            );

            // While walking, Seeking runs every 0.1 s (first after 0.001 s) so an enemy or
            // building coming into range can change the plan. A tactically forced troop never
            // polls.
            if (!m_IsAffectByTargetingTactical)
            {
                CancelInvoke("Seeking");
                // The cancel just before keeps a single polling loop even when this callback runs
                // several times.
                InvokeRepeating("Seeking", 0.001f, 0.1f); //每0.1秒尋找目標
            }
            else
            {
                CancelInvoke("Seeking");
            }
        }
    }

    /// <summary>
    /// 到達塔，開始尋路
    /// </summary>
    void CB_StartMoveToTower_S2(int nearestCombatTile, int nearestBuilding)
    {
        // Same as CB_StartMoveToBuilding_S3 except that it kills the current tween first, always
        // stops Seeking, logs a missing tile as an error, and does not null-check the tile it
        // walks to.
        if (nearestCombatTile == -1)
        {
            Debug.LogError("Can't find combat tile!!");
            return;
        }

        // The current walk is stopped before the new path starts.
        DOTween.Kill(this.transform);

        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;

        m_TargetBuilding = nearestBuilding;

        // Seeking is stopped in every case, so a troop sent to a tower this way does not switch
        // targets while walking.
        CancelInvoke("Seeking"); //不打塔就取消前面的location尋路

        // Zero move speed leaves the troop where it is.
        if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
        {
            m_TargetCombatTile = nearestCombatTile;

            Goto(
                Project2App.instance.combatManager.GetCombatTile(m_X, m_Y),
                Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile)
            );

            
        }
    }

    /// <summary>
    /// 開始往敵方部隊移動
    /// </summary>
    /// <param name="targetTroops"></param>
    protected void StartMoveToTargetTroops(AITroops targetTroops)
    {
        // Outside replay, each troop target choice is recorded. The time is measured from combat
        // start: at Time.time 75.2 with a start at 60.0 the key time is 15.2. An enemy or an ally
        // is told apart by comparing sides.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            //async orderkey for replay: target troops
            ReplayKeyData orderKeyData = new ReplayKeyData();
            orderKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            if (targetTroops.m_Side != m_Side)
            {
                orderKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetEnemy;
            }
            else
            {
                orderKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetPartner;
            }
            orderKeyData.guid = this.m_GUID;
            orderKeyData.targets = new List<int>();
            orderKeyData.targets.Add(targetTroops.m_GUID);
            Project2App.instance.combatManager.AddReplayKeyData(orderKeyData);
        }


        // Stops the walk, the Seeking poll and the tile reservation tied to the previous target.
        DOTween.Kill(this.transform);

        CancelInvoke("Seeking");

        if (m_TargetCombatTile != -1)
        {
            Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);
        }

        //StartMoveToTarget中斷AttackBuilding的Coroutine
        if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
        {
            // Only a building attack has a pending StartAttackBuilding to drop.
            CancelInvoke("StartAttackBuilding"); //刪掉建築攻擊的Invoke
        }

        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops;

        // The state is set first, so the base movement and the Update poll both see
        // MoveToTargetTroops.
        base.StartMoveToTargetTroops(targetTroops);
    }

    /// <summary>
    /// 步伐一前進
    /// override處理停在建築前時不再移動
    /// </summary>
    public override void Step()
    {
        // Saved before base.Step advances the index; trap triggers receive the index from before
        // this step.
        int beforePathNodeIndex = m_PathNodeIndex; //看下步伐一是否有前進一格

        //標記道路已走過
        int roadTile = Project2App.instance.combatManager.GetTileIndex(m_X, m_Y);
        // Every cell walked over marks its road unit as traveled.
        int unitGuid = Project2App.instance.mapManager.GetTile((uint)roadTile).GetUnitGUID();
        Project2App.instance.combatManager.GetRoadCombatData(unitGuid).isTraveled = true;

        //如果狀態是打建築，表示走到建築了
        if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding &&
            m_TargetBuilding != -1 && IsBuildingInAttackRange(m_TargetBuilding))
        {
            // Arriving in range of the target building ends the walk here: the tile is reserved
            // and the attack starts. The early return also skips the trap check for this step.
            int combatTile = Project2App.instance.combatManager.GetCombatTileIndex(m_X, m_Y);

            ReachDestination();

            //設置佔用
            m_TargetCombatTile = combatTile;
            Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(true);
            return;
        }
        else
        {
            // Otherwise the base class advances one path node.
            base.Step();
        }

        //非Replay模式計算陷阱觸發
        if(!Project2App.instance.combatManager.IsReplayMode)
        {
            //取當前座標的Tile
            int tile = Project2App.instance.combatManager.GetTileIndex(m_X,m_Y);
            // Traps are checked on the cell reached after the step.
            Tile curTile = Project2App.instance.mapManager.GetTile((uint)tile);
            if(curTile != null)
            {
                //看Tile上是否有陷阱 有的話去計算是否觸發
                int trapGUID = curTile.GetTrapGUID();
                // -1 means no trap on this tile.
                if (trapGUID != -1)
                {
                    //找出陷阱物件
                    Trap trap = Project2App.instance.mapManager.FindTrap(trapGUID);
                    // Only an active trap with the touch-and-cooldown trigger type can fire from a
                    // troop walking over it.
                    if (trap.AI != null)
                    {
                        //檢查陷阱是否啟用 啟用才能觸發
                        if (trap.AI.State == ENUM_TrapState.ENUM_Trap_Active &&
                            trap.AI.Templete.TriggerType == ENUM_TrapTriggerType.ENUM_TrapTriggerType_Touch_CD)
                        {
                            //檢查觸發單位類型是否符合
                            bool isTriggerable = false;
                            // All traps hit any unit; Air and Ground traps only fire on a troop of
                            // that form type.
                            switch (trap.AI.Templete.TriggerableUnit)
                            {
                                case ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_All:
                                    isTriggerable = true;
                                    break;
                                case ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Air:
                                    if(m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
                                    {
                                        isTriggerable = true;
                                    }
                                    break;
                                case ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Ground:
                                    if(m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
                                    {
                                        isTriggerable = true;
                                    }
                                    break;

                            }
                            if(isTriggerable)
                            {
                                // A Normal trap does nothing from this path; polymorph and banana
                                // traps run their own trigger with this troop and its earlier path
                                // index.
                                switch (trap.AI.Templete.TrapType)
                                {
                                    case ENUM_TrapType.ENUM_TrapType_Normal:
                                        break;
                                    case ENUM_TrapType.ENUM_TrapType_Polymorph:
                                        trap.gameObject.GetComponent<AIPolymorphTrap>().Trigger(this, beforePathNodeIndex);
                                        break;
                                    case ENUM_TrapType.ENUM_TrapType_Banana:
                                        trap.gameObject.GetComponent<AIBananaTrap>().Trigger(this,beforePathNodeIndex);
                                        break;
                                }
                            }

                        }


                    }
                }
            }


        }




    }

    /// <summary>
    /// 抵達基本方法 override成 決定下一個目標->攻擊建築 
    /// VS部隊～
    /// </summary>
    protected override void ReachDestination()
    {

        // Called when a walk ends. A building target starts the attack; a troop target runs
        // StartMoveToTargetTroops again, which paths once more, and Update starts the attack once
        // the target is in range. Other states ignore arrival.
        switch (m_State)
        {
            case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding:

                BeforeAttackBuilding(); //開始攻擊
                    
                break;
            case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops:

                StartMoveToTargetTroops(m_TargetTroops);

                break;
        }

    }

    /// <summary>
    /// 尋找目標  決定下一個目標是防方部隊還是攻方建築   
    /// 只在移動時搜尋目標 打建築不會進來
    /// </summary>
    bool Seeking()
    {
        // Polled every 0.1 s while walking and also called by DetermineNextTarget. Looks only at
        // what is already inside the attack range; returns true when it started a move or attack.
        AIDefenseTroops targetTroops = null;
        Building targetBuilding = null;
        // Normal prefers a troop in range over a building; Gold, SP and Tower look only at their
        // building type; Troop only at troops. Assist, Castle and any type not listed find
        // nothing, so DetermineNextTarget goes on to path search.
        switch(m_AIType)
        {
            case ENUM_AIType.ENUM_AIType_Normal:
                targetTroops = SeekDefenseTroops();
                if(targetTroops != null)
                {
                    StartMoveToTargetTroops(targetTroops);
                }
                else
                {
                    // ENUM_UnitType_NULL passes every building type through the SeekBuilding
                    // filter.
                    targetBuilding = SeekBuilding(ENUM_UnitType.ENUM_UnitType_NULL);
                    if(targetBuilding != null)
                    {
                        SeekingSwitchToAttackBuilding(targetBuilding.m_GUID);
                    }
                }
                break;
            case ENUM_AIType.ENUM_AIType_Gold:
                targetBuilding = SeekBuilding(ENUM_UnitType.ENUM_UnitType_Gold);
                if (targetBuilding != null)
                {
                    SeekingSwitchToAttackBuilding(targetBuilding.m_GUID);
                }
                break;
            case ENUM_AIType.ENUM_AIType_SP:
                targetBuilding = SeekBuilding(ENUM_UnitType.ENUM_UnitType_SP);
                if (targetBuilding != null)
                {
                    SeekingSwitchToAttackBuilding(targetBuilding.m_GUID);
                }
                break;
            case ENUM_AIType.ENUM_AIType_Tower:
                targetBuilding = SeekBuilding(ENUM_UnitType.ENUM_UnitType_Tower);
                if (targetBuilding != null)
                {
                    SeekingSwitchToAttackBuilding(targetBuilding.m_GUID);
                }
                break;
            case ENUM_AIType.ENUM_AIType_Troop:
                targetTroops = SeekDefenseTroops();
                if (targetTroops != null)
                {
                    StartMoveToTargetTroops(targetTroops);
                }
                break;
            // Assist troops choose their targets through StartSeekingPartner and SeekingPartner.
            case ENUM_AIType.ENUM_AIType_Assist:
                //找協助對象在其他的function處理
                break;
            case ENUM_AIType.ENUM_AIType_Castle:
                //不需要尋找目標
                break;
        }

        // Either a troop or a building was found and acted on.
        if(targetTroops != null ||
            targetBuilding != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 感測範圍內最近的防方部隊
    /// </summary>
    /// <returns></returns>
    AIDefenseTroops SeekDefenseTroops()
    {
        // Nearest live, visible defender already inside the attack range, by world distance; null
        // when there is none.
        AIDefenseTroops seekTeam = null;
        // Starting value larger than any distance the map produces, so the first candidate in
        // range always wins.
        float minDistance = 999999;

        List<DefenseTroops> curDefenseTroops = Project2App.instance.combatManager.GetDefenseTroops();

        for (int i = 0; i < curDefenseTroops.Count; i++)
        {
            if (curDefenseTroops[i].gameObject != null)
            {
                AIDefenseTroops tmp = curDefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
                // Dead or invisible defenders are skipped.
                if(tmp.m_TempCitizenData.hp>0 && !tmp.Invisible)
                {
                    bool targetFlag = true;

                    //先檢查目標單位是不能打空，目標是空飛型，且自己不能打空，跳過
                    if (m_CitizenTemplete.FlyTarget == 0 &&
                        tmp.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
                    {
                        // A troop whose template has FlyTarget 0 cannot attack air units, so air
                        // defenders are skipped for it.
                        targetFlag = false;
                    }

                    if(targetFlag && IsTargetInAttackRange(tmp))
                    {
                        // Distance between transform positions in world units, not path length.
                        float newDistance = Vector3.Distance(this.transform.position, tmp.transform.position);
                        if (newDistance < minDistance)
                        {
                            minDistance = newDistance;
                            seekTeam = tmp;
                        }
                    }
                }
  
            }
        }

        return seekTeam;
    }

    /// <summary>
    /// 感測範圍內最近的建築
    /// </summary>
    /// <returns></returns>
    Building SeekBuilding(ENUM_UnitType unitType)
    {
        // Nearest live building of the wanted type inside the attack range, or null.
        Building seekBuilding = null;
        float minDistance = 999999;

        // ValidBuildings from the combat manager is the candidate list.
        List<Building> curBuildings = Project2App.instance.combatManager.ValidBuildings;
        //find defense castle nearby

        for (int i = 0; i < curBuildings.Count; i++)
        {
            S_Unit_Tmp buildingTmp = curBuildings[i].m_BuildingTemplete;
            // NULL takes any building; any other type takes only buildings of that type; Tower
            // also accepts Castle buildings whose template Attack is above 0.
            if (unitType == ENUM_UnitType.ENUM_UnitType_NULL ||
                (unitType != ENUM_UnitType.ENUM_UnitType_NULL && buildingTmp.Type == unitType ||
                (unitType == ENUM_UnitType.ENUM_UnitType_Tower && 
                    buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Castle &&
                    buildingTmp.Attr.Attack > 0)
                ))
            {
                // Building hp is read from the combat manager's record for that building, not from
                // the Building object.
                if (
                    Project2App.instance.combatManager.GetBuildingCombatData(curBuildings[i].m_GUID).hp > 0 &&
                    IsBuildingInAttackRange(curBuildings[i])
                )
                {
                    // Measured between the two self-range colliders rather than the transforms.
                    float newDistance = Vector3.Distance(this.m_SelfRangeCollider.transform.position, curBuildings[i].m_SelfRangeCollider.transform.position);
                    // Towers count as 10 units closer, so a tower at 58 scores 48 and beats a
                    // castle at 50.
                    if (buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Tower)
                    {
                        newDistance -= 10f;
                    }

                    if (newDistance < minDistance)
                    {
                        minDistance = newDistance;
                        seekBuilding = curBuildings[i];
                    }
                }
            }
        }

        return seekBuilding;
    }

    /// <summary>
    /// 找Building感測範圍內最近的Tile找尋可能的路徑 以BFS找出最短的 :)
    /// </summary>
    /// <returns></returns>
    int FindNearestBuilding(ref int distance)
    {
        // Breadth-first search for the nearest building type this AI wants. When none is found the
        // AI type is changed for good and the loop tries again: Gold, SP and Resource fall back to
        // Castle, Castle to Normal, Tower to Troop, Troop to Normal. Normal and Assist return -1
        // when nothing is found. distance receives the path node count from the search.
        int bestTmpIndex = -1; //最佳的movable index

        // Example: a Tower troop with no towers becomes Troop; with no defenders it becomes
        // Normal; if Normal also finds nothing the method returns -1.
        while (bestTmpIndex == -1)
        {
            switch (m_AIType)
            {
                case ENUM_AIType.ENUM_AIType_Normal:

                    // Two NULL filters take any building.
                    bestTmpIndex = Project2App.instance.combatManager.FindNearestBuilding_BFS(
                        m_X, m_Y, ENUM_UnitType.ENUM_UnitType_NULL, ENUM_UnitType.ENUM_UnitType_NULL, ref distance
                    );

                    if (bestTmpIndex == -1)
                    {
                        return bestTmpIndex;
                    }
                    break;
                case ENUM_AIType.ENUM_AIType_Gold:

                    bestTmpIndex = Project2App.instance.combatManager.FindNearestBuilding_BFS(
                        m_X, m_Y, ENUM_UnitType.ENUM_UnitType_Gold, ENUM_UnitType.ENUM_UnitType_NULL, ref distance
                    );
                    if (bestTmpIndex == -1)
                    {
                        // The change persists, so later calls start straight from Castle.
                        m_AIType = ENUM_AIType.ENUM_AIType_Castle;
                    }
                    break;
                case ENUM_AIType.ENUM_AIType_SP:

                    bestTmpIndex = Project2App.instance.combatManager.FindNearestBuilding_BFS(
                        m_X, m_Y, ENUM_UnitType.ENUM_UnitType_SP, ENUM_UnitType.ENUM_UnitType_NULL, ref distance
                    );

                    if (bestTmpIndex == -1)
                    {
                        m_AIType = ENUM_AIType.ENUM_AIType_Castle;
                    }
                    break;
                case ENUM_AIType.ENUM_AIType_Tower:

                    bestTmpIndex = Project2App.instance.combatManager.FindNearestBuilding_BFS(
                        m_X, m_Y, ENUM_UnitType.ENUM_UnitType_Tower, ENUM_UnitType.ENUM_UnitType_NULL, ref distance
                    );
                    if (bestTmpIndex == -1)
                    {
                        // Tower troops fall back to attacking defenders.
                        m_AIType = ENUM_AIType.ENUM_AIType_Troop;
                    }
                    break;
                case ENUM_AIType.ENUM_AIType_Troop:

                    int tmpDistance = 0;
                    // Defenders are ranked by A* path length.
                    AIDefenseTroops target = FindNearestDefenseTroops(ref tmpDistance);

                    if (target == null)
                    {
                        m_AIType = ENUM_AIType.ENUM_AIType_Normal;
                    }
                    else
                    {
                        //先停止移動
                        DOTween.Kill(this.transform);
                        CancelInvoke("Seeking"); 

                        StartMoveToTargetTroops(target);

                        // The troop is already on its way to the defender, so -1 tells the caller
                        // there is no building to walk to.
                        return -1;//防方部隊也不再去其他建築了 改打防方部隊
                    }

                    break;
                case ENUM_AIType.ENUM_AIType_Assist:
                    bestTmpIndex = Project2App.instance.combatManager.FindNearestBuilding_BFS(
                        m_X, m_Y, ENUM_UnitType.ENUM_UnitType_NULL, ENUM_UnitType.ENUM_UnitType_NULL, ref distance
                    );

                    if (bestTmpIndex == -1)
                    {
                        return bestTmpIndex;
                    }
                    break;
                case ENUM_AIType.ENUM_AIType_Castle:

                    // Castle search; when none is left the type becomes Normal.
                    bestTmpIndex = Project2App.instance.combatManager.FindNearestBuilding_BFS(
                        m_X, m_Y, ENUM_UnitType.ENUM_UnitType_Castle, ENUM_UnitType.ENUM_UnitType_NULL, ref distance
                    );

                    if (bestTmpIndex == -1)
                    {
                        m_AIType = ENUM_AIType.ENUM_AIType_Normal;
                    }

                    break;

                case ENUM_AIType.ENUM_AIType_Resource:
            
                    // Resource looks for Gold or SP buildings in one search.
                    bestTmpIndex = Project2App.instance.combatManager.FindNearestBuilding_BFS(
                        m_X, m_Y,
                        ENUM_UnitType.ENUM_UnitType_Gold,
                        ENUM_UnitType.ENUM_UnitType_SP,
                        ref distance
                    );

                    if(bestTmpIndex == -1)
                    {
                        m_AIType = ENUM_AIType.ENUM_AIType_Castle;
                    }
                    break;
            }
        }

        return bestTmpIndex;
    }
    /// <summary>
    /// move to occupied tile next target determine
    /// STEP1先判斷是否有在自己感應範圍內的目標
    /// </summary>
    void DetermineNextTarget()
    {
        //死亡就不進行Seeking
        if(m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Dead)
        {
            return;
        }

        // Targets already in range win. Path search runs only when Seeking found nothing, and
        // never in replay mode.
        if (!Seeking())
        {
            //Replay模式就不用執行尋路了
            if(Project2App.instance.combatManager.IsReplayMode)
            {
                return;
            }

            // Receives the number of path nodes to the chosen building.
            int distance = 0; //path node number
            // May change m_AIType or start a troop chase before returning.
            int targetBuilding = FindNearestBuilding(ref distance);
            
            // -1: nothing reachable, or a Troop fallback already started a chase.
            if (targetBuilding != -1)
            {
                // Only Normal compares a building and a defender by path length. Ties go to the
                // defender: building 6 against troops 6 chases the troops.
                if (m_AIType == ENUM_AIType.ENUM_AIType_Normal)
                {
                    int distance2 = 0;
                    AIDefenseTroops target = FindNearestDefenseTroops(ref distance2);
                    if (target != null)
                    {
                        // Only the building choice is recorded here; a troop choice is recorded
                        // inside StartMoveToTargetTroops.
                        if (distance < distance2) //攻方建築路徑比較短
                        {
                            StartMoveToBuilding(targetBuilding);
                            
                            //add replay stamp: offense building
                            if (!Project2App.instance.combatManager.IsReplayMode)
                            {
                                ReplayKeyData orderKeyData = new ReplayKeyData();
                                orderKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                                orderKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetBuilding;
                                orderKeyData.guid = this.m_GUID;
                                orderKeyData.targets = new List<int>();
                                orderKeyData.targets.Add(targetBuilding);
                                Project2App.instance.combatManager.AddReplayKeyData(orderKeyData);
                            }
                        }
                        else //防方部隊 路徑比較短
                        {
                            // The defender's path is not longer than the building's.
                            StartMoveToTargetTroops(target);
                        }
                    }
                    else //沒有找到防方部隊
                    {
                        StartMoveToBuilding(targetBuilding);
                        
                        //add replay stamp: offense building
                        if (!Project2App.instance.combatManager.IsReplayMode)
                        {
                            ReplayKeyData orderKeyData = new ReplayKeyData();
                            orderKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                            orderKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetBuilding;
                            orderKeyData.guid = this.m_GUID;
                            orderKeyData.targets = new List<int>();
                            orderKeyData.targets.Add(targetBuilding);
                            Project2App.instance.combatManager.AddReplayKeyData(orderKeyData);
                        }
                    }

                }
                else//歸零一般狀態過來的
                {
                    // Other AI types, including those just changed by the fallback chain, go to
                    // the building without comparing with defenders.
                    StartMoveToBuilding(targetBuilding); //移動到最近的建築

                    if (!Project2App.instance.combatManager.IsReplayMode)
                    {
                        ReplayKeyData orderKeyData = new ReplayKeyData();
                        orderKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                        orderKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetBuilding;
                        orderKeyData.guid = this.m_GUID;
                        orderKeyData.targets = new List<int>();
                        orderKeyData.targets.Add(targetBuilding);
                        Project2App.instance.combatManager.AddReplayKeyData(orderKeyData);
                    }
                }
 
            }
        }
    }

    /// <summary>
    /// 外部可以自己決定目標
    /// isBuilding -> isEnemy
    /// </summary>
    /// <param name="isBuilding"> is building guid for attack, else troops guid</param>
    /// <param name="guid"> target building or target troops guid</param>
    public void DetermineNextTarget(bool isBuilding,bool isEnemy, int guid)
    {
        // Lets outside code, such as replay input, set the target directly. The old troop target
        // is cleared first. A guid that matches nothing leaves the troop without a troop target
        // and changes nothing else.
        m_TargetTroops = null;
        // A building guid is used only if the map manager finds that building.
        if (isBuilding)
        {
            if (Project2App.instance.mapManager.FindBuilding(guid) != null)
            {
                StartMoveToBuilding(guid);
            }
        }
        else
        {
            // isEnemy picks the defender list, otherwise an allied offense troop is looked up.
            if(isEnemy)
            {
                AIDefenseTroops target = Project2App.instance.combatManager.FindDefenseTroopsAI(guid);
                if(target != null)
                {
                    StartMoveToTargetTroops(target);
                }
            }
            else
            {
                AIOffenseTroops target = Project2App.instance.combatManager.FindOffenseTroopsAI(guid);
                if (target != null)
                {
                    StartMoveToTargetTroops(target);
                }
            }
        }

    }
    /// <summary>
    /// 找防方部隊感測範圍內最近的Tile找尋可能的路徑 以A*找出最短的 :)
    /// </summary>
    /// <returns></returns>
    public AIDefenseTroops FindNearestDefenseTroops(ref int distance)
    {
        // Nearest reachable live, visible defender by A* path length, with the same air filter as
        // SeekDefenseTroops.
        AIDefenseTroops bestTarget = null;
        // distance stays at 999999 when no defender is reachable.
        int minDistance = 999999;

        List<DefenseTroops> curDefenseTroops = Project2App.instance.combatManager.GetDefenseTroops();

        for (int i = 0; i < curDefenseTroops.Count; i++)
        {
            if (curDefenseTroops[i].gameObject != null)
            {
                AIDefenseTroops tmp = curDefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
                if (tmp.m_TempCitizenData.hp > 0 && !tmp.Invisible)
                {
                    bool targetFlag = true;

                    //先檢查目標單位是不能打空，目標是空飛型，且自己不能打空，跳過
                    if (m_CitizenTemplete.FlyTarget == 0 &&
                        tmp.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
                    {
                        targetFlag = false;
                    }

                    // The path is searched from this troop's cell to the defender's cell;
                    // unreachable defenders are skipped.
                    if (targetFlag && Project2App.instance.combatManager.AStarFindPath(this.m_X, this.m_Y, tmp.m_X, tmp.m_Y))
                    {
                        // Node count minus one is the number of steps, so a path of 5 nodes is 4
                        // steps. It is read right after this candidate's search, before the next
                        // one runs.
                        int pathLength = Project2App.instance.combatManager.GetAStarPath().Count - 1;
                        if (pathLength < minDistance)
                        {
                            minDistance = pathLength;
                            bestTarget = tmp;
                        }
                    }
                }

            }
        }

        // Filled even when bestTarget is null.
        distance = minDistance;
        return bestTarget;
    }

    /// <summary>
    /// 開始前搖施放SKILL
    /// </summary>
    protected void StartCastSkill()
    {

        // Start of each attack cycle, called after the charge or after the recovery wait. Assist
        // troops first retarget to the ally in seek range with the lowest HP ratio, if one exists.
        if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            // This call sets m_TargetTroops only when it finds someone.
            SeekingBeAssistPartner(false);
         // No valid ally left: back to polling for partners.
         if(m_TargetTroops == null ||m_TargetTroops.m_TempCitizenData.hp <= 0 |!m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)
            {
                StartSeekingPartner();
                return;
            }

            // Ally out of reach: walk to it instead of casting.
            if(!IsTargetInAttackRange())
            {
                StartMoveToTargetTroops(m_TargetTroops);
                return;
            }
            
        }
        else//一般流程
        {
            //battle rpg 專案 技能結束後回到原本目標
            if (m_SkillCurrent != null)
            {
                //上次目標是群體單位 嘗試回到原本相同目標
                if (m_SkillCurrent.Touch_Target == 1 || m_SkillCurrent.Touch_Target == 0)
                {
                    // A heal or self skill ran last cycle, so the troop returns to the target it
                    // had before that skill.
                    m_TargetTroops = m_LastTargetTroops;
                    // The heal interrupted a building attack: resume it and let
                    // BeforeAttackBuilding start the next cycle.
                    if (m_GoBackToAttackBuilding)
                    {
                        m_GoBackToAttackBuilding = false;
                        BeforeAttackBuilding();
                        return;
                    }
                }
            }

            // Troop target gone or dead: choose again instead of casting.
            if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
            {
                if (m_TargetTroops == null ||m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
                {
                    //targetTroops死掉就找下個施放點 重選目標
                    m_TargetTroops = null;
                    DetermineNextTarget();
                    return;
                }
            }
            else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
            {
                // A missing building record ends the cycle with nothing scheduled; a destroyed
                // building leads to a new target choice.
                S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(m_TargetBuilding);
                if(buildingCombatData == null)
                {
                    return;
                }
                else if (buildingCombatData.hp <= 0)
                {
                    m_TargetBuilding = -1;
                    DetermineNextTarget();
                    return;
                }
            }
        }
        


        // DetermineAttackSkill picks the skill id for a troop or a building target.
        int attackID = -1; //攻擊時使用的SKILL id
        // The Move states are accepted too, so a cast started before the state changed still gets
        // a skill.
        if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops ||
            m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops)
        {
            attackID = DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Citizen);
        }
        else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding ||
            m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding)
        {
            attackID = DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Building);
        }

        // A missing skill id stops the cycle with nothing scheduled.
        m_SkillCurrent = GameDataDB.SkillDB.GetData(attackID);
        if(m_SkillCurrent == null)
        {
            Debug.LogError("m_SkillCurrent  == null");
            return;
        }

        // Touch_Target in HitTargetTroops: 3 damages the target, 1 heals an ally, 0 heals self, 4
        // makes self invisible, 2 plays the effect on self. For 0, 1 and 4 the current target is
        // saved and the skill's own target is put in its place.
        if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            //battle rpg 紀錄目前目標 若SKILL結束要再攻擊 及攻勢需為集體性 且為死亡斬
            if (m_SkillCurrent.Touch_Target == 1 || m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
            {
                // Restored by the next StartCastSkill (for 0 and 1) or right after the hit by
                // HitTargetTroops.
                m_LastTargetTroops = m_TargetTroops;

                // Type 1 aims at FindLowestHPTroops' result, which may be null.
                if (m_SkillCurrent.Touch_Target == 1)
                {
                    m_TargetTroops =  FindLowestHPTroops();
                }
                else if (m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
                {
                    // Self-targeted skills use this troop itself.
                    m_TargetTroops = this;
                }

                //如果目前是打建築的，就切換成打目標部隊，並要來回之後再回到原本的目標
                if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
                {
                    // The building attack becomes a troop attack for one cycle; the flag brings it
                    // back to the building next time.
                    m_GoBackToAttackBuilding = true;
                    m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops;
                }
            }
        }
        else if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            //指定目標已達最大hp
            if(m_TargetTroops.m_TempCitizenData.hp >= m_TargetTroops.m_TempCitizenData.citizenAttr.final.maxHP)
            {
                //結束對目標攻擊，尋找下個目標
                EndAttackTargetTroops();
                // The ally is at full HP: this round ends and the lowest-HP-ratio ally in range,
                // other assists left out, is picked.
                SeekingBeAssistPartner(true);
                // If the target still held is another assist it is dropped; with no target left,
                // polling for partners starts again.
                if (m_TargetTroops.m_AIType == ENUM_AIType.ENUM_AIType_Assist)
                {
                    m_TargetTroops = null;
                }
                // No ally in range needs healing: go back to polling.
                if (m_TargetTroops == null)
                {
                    StartSeekingPartner();
                }
                //換人救
                return;
            }
        }

        //前搖結束後根據狀態施放Skill
        if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
        {
            // Spell_DelayTime is in milliseconds; 500 plays the Charge clip and starts the attack
            // 0.5 s later. With 0 no charge clip plays.
            if(m_SkillCurrent.Spell_DelayTime > 0)
            {
                PlayAnimation(AngleBetweenTargetTroops(), "Charge");
                PlayChargeEffect();
            }
            // The attack step is scheduled by name; anything that cancels
            // "StartAttackTargetTroops" drops this cast.
            Invoke("StartAttackTargetTroops", m_SkillCurrent.Spell_DelayTime / 1000.0f);
        }
        else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
        {
            if (m_SkillCurrent.Spell_DelayTime > 0)
            {
                PlayAnimation(AngleBetweenTargetBuilding(), "Charge");
                PlayChargeEffect();
            }
            // Same wind-up for a building target.
            Invoke("StartAttackBuilding", m_SkillCurrent.Spell_DelayTime / 1000.0f);
        }
    }

    /// <summary>
    /// 攻擊建築
    /// </summary>
    void BeforeAttackBuilding()
    {
        // No target building: choose again instead of attacking.
        if (m_TargetBuilding == -1)
        {
            DetermineNextTarget();
            return;
        }
        // The building's combat record must exist; a building with no hp left is dropped.
        if (Project2App.instance.combatManager.GetBuildingCombatData(m_TargetBuilding).hp <= 0)
        {
            //building dead
            m_TargetBuilding = -1;
            DetermineNextTarget();
            return;
        }

        // The state is set before StartCastSkill so it picks a building skill and schedules
        // StartAttackBuilding.
        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding;

        // Faces the building with the Charge clip while the cast is prepared.
        PlayAnimation(AngleBetweenTargetBuilding(), "Charge"); //播待機動畫
        StartCastSkill(); //開始施放技能
        // The cast is started before this adjustment. When path nodes remain, the grid position is
        // set to the node at the current index, so later tile lookups use that node.
        if (m_PathNodes.Count > m_PathNodeIndex)
        {
            //special case direct attack building next to castle
            m_X = m_PathNodes[m_PathNodeIndex].x;
            m_Y = m_PathNodes[m_PathNodeIndex].y;
        }
    }

    /// <summary>
    /// Called by Invoke after the charge delay.
    /// </summary>
    void StartAttackBuilding()
    {
        // The first hit is itself scheduled with a zero delay rather than called directly.
        Invoke("DoAttackBuilding", 0f);
        // Stops the walk-time poll so a target coming into range cannot pull the troop away
        // mid-attack.
        CancelInvoke("Seeking"); //去尋找目標的Seek要停掉
    }

    /// <summary>
    /// Plays one attack clip per call; the "hit" or "fire" frame of that clip applies the damage.
    /// </summary>
    void DoAttackBuilding()
    {
        // The clip follows the skill slot: the HP skill plays Skill2, the probability skill plays
        // Skill1, the normal skill plays Attack.
        if (m_SkillHP != null && m_SkillCurrent.GUID == m_SkillHP.GUID)
        {
            PlayAnimation(AngleBetweenTargetBuilding(), "Skill2");
        }
        if (m_SkillProbability != null && m_SkillCurrent.GUID == m_SkillProbability.GUID)
        {
            PlayAnimation(AngleBetweenTargetBuilding(), "Skill1");
        }
        if (m_SkillNormal != null && m_SkillCurrent.GUID == m_SkillNormal.GUID)
        {
            PlayAnimation(AngleBetweenTargetBuilding(), "Attack");
        }

        // Counts plays of the current skill. With Touch_AttackCount 3 and Touch_AttackDelay 200
        // the clip plays at 0, 0.2 and 0.4 s, and the third call ends the attack.
        m_RepeatAttackCount++;

        // Reset to zero before ending so the next cycle counts from the start.
        if (m_RepeatAttackCount >= m_SkillCurrent.Touch_AttackCount)
        {
            m_RepeatAttackCount = 0;
            EndAttackBuilding();
            return;
        }

        // Touch_AttackDelay is in milliseconds.
        Invoke("DoAttackBuilding", m_SkillCurrent.Touch_AttackDelay/1000.0f);

    }


    /// <summary>
    /// 結束攻擊建築 終搖結束後會再次呼叫StartCastSkill開始前搖
    /// </summary>
    void EndAttackBuilding()
    {
        // Recovery time before the next cast, saved so ReCalculateAttackInvokeTime can rescale it
        // when buffs change speed.
        m_AttackCounter++;

        float invokeTime;
        // attackSpeed is a percentage: delay 200, count 3 and speed 100 give 0.6 s; speed 200
        // gives 0.3 s; speed 50 gives 1.2 s. A speed of 0 or less leaves the base time unscaled.
        if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
        {
            invokeTime = (m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f) * (100.0f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
        }
        else
        {
            invokeTime = (m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f);
        }
        // Keeps a single pending cast.
        CancelInvoke("StartCastSkill");
        Invoke("StartCastSkill", invokeTime); //終搖後再次呼叫StartCastSkill
        // Start time and length of the recovery, read by ReCalculateAttackInvokeTime.
        m_lastAttackTime = Time.time;
        m_lastAttackTimeInterval = invokeTime;
        
    }

    /// <summary>
    /// 施放技能 給動畫Event參數呼叫
    /// 根據目標 施放技能 對範圍內的至多N個目標 造成傷害
    /// </summary>
    void HitBuilding(string clipName)
    {
        // Clip prefix, produced by the event handler, to skill slot.
        S_Skill_Tmp skillTemplete = null;
        // Any other prefix leaves the skill null.
        switch (clipName)
        {
            case "Attack-":
                skillTemplete = m_SkillNormal;
                break;
            case "Skill1-":
                skillTemplete = m_SkillProbability;
                break;
            case "Skill2-":
                skillTemplete = m_SkillHP;
                break;
        }

        //尋找目標建築
        Building targetBuilding = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
        // The building may already be gone; no damage is applied then.
        if (targetBuilding == null)
        {
            return;
        }

        //獲得受擊目標
        if (skillTemplete.Touch_Target == 3)
        {
            // Type 3 plays the hit effect on the building itself.
            targetBuilding.PlayTouchEffect(skillTemplete.GUID);
        }
        else if (skillTemplete.Touch_Target == 1)
        {
            // Type 1 heals the lowest-HP troop and then puts the previous target back.
            if (m_TargetTroops == null)
            {
                // With no current target the saved target is null, so no troop target remains
                // after the heal.
                m_LastTargetTroops = m_TargetTroops;
                m_TargetTroops = FindLowestHPTroops();
            }
            if (m_TargetTroops != null)
            {
                //防守部隊轉 換回原本目標
                if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    // A defender cannot be healed: it is kept as the target to return to and the
                    // heal goes to the lowest-HP troop instead.
                    m_LastTargetTroops = m_TargetTroops;
                    m_TargetTroops = FindLowestHPTroops();
                }
                if (m_TargetTroops != null)
                {
                    m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
                    m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID,false);
                }

                //换囬目標
                m_TargetTroops = m_LastTargetTroops;
            }
        }
        else if (skillTemplete.Touch_Target == 0)
        {
            // Type 0 heals this troop, with the same save and restore.
            if (m_TargetTroops == null)
            {
                m_LastTargetTroops = m_TargetTroops;
                // Self is used when there is no current target.
                m_TargetTroops = this;
            }
            if (m_TargetTroops != null)
            {
                //防守部隊轉 換回原本目標
                if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    m_LastTargetTroops = m_TargetTroops;
                    m_TargetTroops = this;
                }
                if (m_TargetTroops != null)
                {
                    m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
                    m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID,false);
                }

                //换囬目標
                m_TargetTroops = m_LastTargetTroops;
            }
        }
        else if (skillTemplete.Touch_Target == 2)
        {
            PlayTouchEffect(skillTemplete.GUID);

        }


        // The building takes damage for every skill type. A true result is treated as the
        // building's destruction.
        if (targetBuilding.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false, 1.0f))
        {
            //building dead
            m_TargetBuilding = -1;
            // Stops the next cast and any pending building attack, then chooses a new target.
            CancelInvoke("StartCastSkill");
            CancelInvoke("StartAttackBuilding");

            //決定下一個目標
            DetermineNextTarget();
        }

    }

    /// <summary>
    /// CombatManager通知 目標建築死亡的CB
    /// </summary>
    public void OnBuildingBeDestroy()
    {
        // A tactically forced troop leaves targeting mode and chooses anew, whatever its state.
        if (m_IsAffectByTargetingTactical)
        {
            m_IsAffectByTargetingTactical = false;
            HideTacticalTargetingGraphic();

            m_TargetBuilding = -1;

            DetermineNextTarget();
            return;
        }


        // Otherwise only a troop walking to or attacking a building reacts; a troop busy with
        // defenders keeps going.
        switch (m_State)
        {
            case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding:
            case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding:

                m_TargetBuilding = -1;

                //解除攻擊 找尋下個目標
                DetermineNextTarget();
                break;

        }



    }

    /// <summary>
    /// 攻方前往攻擊防方部隊
    /// </summary>
    protected override void BeforeAttackTargetTroops()
    {

        // Called by Update when the target comes into range. Assist and normal troops test target
        // validity the same way as Update does.
        if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || !m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)
            {
                m_TargetTroops = null;
                //此次移動目標部隊死亡 尋找有無其他需要治療的部隊
                StartSeekingPartner();
                return;
            }
        }
        else
        {
            // Target gone, dead or invisible: choose again instead of attacking.
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
            {
                //目標死掉就找下個前往點
                m_TargetTroops = null;
                DetermineNextTarget();
                return;
            }
        }
 


        // Set before base and StartCastSkill so the cast picks a troop skill.
        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops;

        // Base preparation runs before the cast starts.
        base.BeforeAttackTargetTroops();

        // Starts the cycle: skill, charge, then StartAttackTargetTroops.
        StartCastSkill();
    }
    /// <summary>
    /// Called by Invoke after the charge; the target is checked again because it may have died
    /// during the charge.
    /// </summary>
    void StartAttackTargetTroops()
    {
        //準備攻擊進入攻擊範圍 給Invoke呼叫的
        if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            // Assist troops go back to polling for partners when the ally is gone.
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || !m_TargetTroops.gameObject.GetComponent<Renderer>().enabled)
            {
                m_TargetTroops = null;
                StartSeekingPartner();
                return;
            }
        }
        else//normal
        {
            // Normal troops choose a new target when theirs is gone.
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
            {
                //目標死掉就找下個攻擊目標
                m_TargetTroops = null;
                DetermineNextTarget();
                return;
            }
        }
 
        // Keeps at least Touch_AttackDelay between attack starts. With a delay of 300 ms and the
        // last start 0.1 s ago, the first hit waits another 0.2 s.
        float beginAttackDelay = m_SkillCurrent.Touch_AttackDelay / 1000.0f;
        // m_lastBeginAttackTime is not set in this class.
        if (Time.time - m_lastBeginAttackTime < beginAttackDelay)
        {
            // Waits only for the part of the gap still left.
            Invoke("DoAttackTargetTroops", beginAttackDelay - (Time.time - m_lastBeginAttackTime));
        }
        else
        {
            DoAttackTargetTroops();
        }
    }

    /// <summary>
    /// One hit of a repeated troop attack, built like DoAttackBuilding.
    /// </summary>
    protected void DoAttackTargetTroops()
    {
        // A target lost between repeats ends the attack with a reset count.
        if (m_TargetTroops == null)
        {
            m_RepeatAttackCount = 0;
            EndAttackTargetTroops();

            return;
        }

        // Base performs the hit before this troop counts it.
        base.DoAttackTargetTroops();

        // Counts the hit; the last one ends the attack.
        m_RepeatAttackCount++;

        // With Touch_AttackCount 2 the second hit ends the attack.
        if (m_RepeatAttackCount >= m_SkillCurrent.Touch_AttackCount)
        {
            m_RepeatAttackCount = 0;
            EndAttackTargetTroops();
            return;
        }

        Invoke("DoAttackTargetTroops", m_SkillCurrent.Touch_AttackDelay / 1000.0f);
    }


    /// <summary>
    /// 結束對防方攻擊，終搖結束
    /// </summary>
    void EndAttackTargetTroops()
    {
        // Counted even when the target has been lost.
        m_AttackCounter++;

        // No target: nothing is scheduled, so the cycle stops until another call gives the troop a
        // target.
        if (m_TargetTroops == null)
        {
            return;
        }

        // A damage skill (type 3) whose target left the range chases it instead of casting again;
        // other skill types cast from where they stand.
        if (!IsTargetInAttackRange() && m_SkillCurrent.Touch_Target == 3)
        {
            //目標離開攻擊範圍 重新移動到目標
            StartMoveToTargetTroops(m_TargetTroops);

            return;
        }


        // Same recovery formula as EndAttackBuilding: delay × count in ms, scaled by 100 /
        // attackSpeed.
        float invokeTime;
        if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
        {
            invokeTime = (m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f) * (100.0f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
        }
        else
        {
            invokeTime = (m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f);
        }

        // Keeps a single pending cast.
        CancelInvoke("StartCastSkill");
        Invoke("StartCastSkill", invokeTime); //等待下次呼叫施放技能

        // Saved for ReCalculateAttackInvokeTime.
        m_lastAttackTime = Time.time;
        m_lastAttackTimeInterval = invokeTime;
    }

    /// <summary>
    /// 施放技能 給動畫Event參數呼叫
    /// 根據目標 施放技能 對範圍內的至多N個目標 造成傷害
    /// </summary>
    void HitTargetTroops(string clipName)
    {
        // Same clip-to-skill mapping as HitBuilding.
        S_Skill_Tmp skillTemplete = null;
        switch (clipName)
        {
            case "Attack-":
                skillTemplete = m_SkillNormal;
                break;
            case "Skill1-":
                skillTemplete = m_SkillProbability;
                break;
            case "Skill2-":
                skillTemplete = m_SkillHP;
                break;
        }

        // Without a target only an ally heal (type 1) goes on, since it picks its own target.
        if (m_TargetTroops == null)
        {
            if (skillTemplete.Touch_Target != 1)
            {
                return;
            }
        }
        else if(m_TargetTroops.m_TempCitizenData.hp <= 0)
        {
            return;
        }
        
        // The area sweep uses m_TargetTroops as its center, so it runs only with a target.
        if (m_TargetTroops != null)
        {
            // Area hits skip the main target; the main target is handled below.
            RangeAttack(skillTemplete);
        }

        // Type 3: the target takes one direct hit. A true result is treated as the target's death.
        if (skillTemplete.Touch_Target == 3)
        {
            m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);

            // On a kill the next cast is cancelled and a new target is chosen.
            if (m_TargetTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false, 1.0f))
            {
                //目標死亡後停止攻擊
                CancelInvoke("StartCastSkill");

                //取得下個目標
                m_TargetTroops = null;
                DetermineNextTarget();

                return;
            }
        }
        else if (skillTemplete.Touch_Target == 1)
        {
            // Non-assist heal: heals the lowest-HP troop and puts the previous target back.
            if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
            {
                if (m_TargetTroops == null)
                {
                    m_LastTargetTroops = m_TargetTroops;
                    m_TargetTroops = FindLowestHPTroops();
                }
                if (m_TargetTroops != null)
                {
                    //防守部隊轉 換回原本目標
                    if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                    {
                        // A defender cannot be healed, so the heal goes to the lowest-HP troop and
                        // the defender is restored afterwards.
                        m_LastTargetTroops = m_TargetTroops;
                        m_TargetTroops = FindLowestHPTroops();
                    }

                    if (m_TargetTroops != null)
                    {
                        m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
                        m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID,false);
                    }
                    //换囬目標
                    m_TargetTroops = m_LastTargetTroops;
                }
            }
            else //輔助型
            {
                // Assist heal: the current ally gets the heal directly.
                m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
                m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID,false);

                // Then the lowest-HP-ratio ally in range, other assists left out, becomes the next
                // target when one exists.
                SeekingBeAssistPartner(true);
                // No target left: go back to polling for partners.
                if(m_TargetTroops == null)
                {
                    StartSeekingPartner();
                }
            }
        }
        else if (skillTemplete.Touch_Target == 0 || skillTemplete.Touch_Target == 4)
        {
            // Types 0 and 4 both act on this troop.
            if (m_TargetTroops == null)
            {
                // With no target, the saved target is null and none remains afterwards.
                m_LastTargetTroops = m_TargetTroops;
                m_TargetTroops = this;
            }
            // A defender target is saved and replaced by self, then restored after the effect.
            if (m_TargetTroops != null)
            {
                //防守部隊轉 換回原本目標
                if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    m_LastTargetTroops = m_TargetTroops;
                    m_TargetTroops = this;
                }
                if (m_TargetTroops != null)
                {
                    m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
                    // Type 0 heals self; type 4 makes self invisible.
                    if (skillTemplete.Touch_Target == 0)
                    {    
                        m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID,false);
                    }
                    else if (skillTemplete.Touch_Target == 4)
                    {
                        // Invisible troops are skipped by defender and seek checks elsewhere.
                        m_TargetTroops.SetInvisible(true);

                        //如果自己受到電子目標影響攻擊中止，要改目標已隱形的部隊，讓他回到原本的電子目標上
                        if(m_IsAffectByTargetingTactical)
                        {
                            // A tactically forced troop forgets the troop it had and goes back to
                            // its forced building.
                            m_LastTargetTroops = null;
                            // Runs the tactical targeting again on the current building.
                            DoTacticalTargeting(m_TargetBuilding);
                        }
                    }
                }
                //换囬目標
                m_TargetTroops = m_LastTargetTroops;

                // Returns after restoring the target.
                return;
            }

        }
        else if (skillTemplete.Touch_Target == 2)
        {
            // Type 2 plays the effect at this troop's position; its damage comes from RangeAttack.
            PlayTouchEffect(skillTemplete.GUID);

        }
    }

    /// <summary>
    /// Called when a projectile kills this troop's target. A tactically forced troop keeps its
    /// building cycle and does not pick a second target.
    /// </summary>
    public void OnProjectileKillTargetTroops()
    {
        //目標死亡後停止當前攻擊
        m_TargetTroops = null;

        //受到電子目標影響就沒辦法打第二個目標
        if(m_IsAffectByTargetingTactical)
        {
            // The cast already scheduled stays in place for forced troops.
            return;
        }

        //目標死亡後停止當前攻擊
        CancelInvoke("StartCastSkill");

        //取得下個目標
        DetermineNextTarget();
    }

    /// <summary>
    /// Called when a projectile destroys the target building: clear it, stop the cycle and choose
    /// again.
    /// </summary>
    public void OnProjectileKillTargetBuilding()
    {
        //目標死亡後停止攻擊
        m_TargetBuilding = -1;
        CancelInvoke("StartCastSkill");
        CancelInvoke("StartAttackBuilding"); //需額外取消

        //取得下個目標
        DetermineNextTarget();
    }

    /// <summary>
    /// Area part of a skill, active only when Touch_Angle is above 0 and at most 360. The attack
    /// collider is briefly rescaled to the skill's range, so every range test inside uses the skill
    /// range instead of the troop's.
    /// </summary>
    void RangeAttack(S_Skill_Tmp skillTemplete)
    {
        //如果有Touch_Angle的話去掃描附近能打到的所有防方部隊
        if (skillTemplete.Touch_Angle > 0 && skillTemplete.Touch_Angle <= 360)
        {
            //因為AttackRangeCollider會因為翻轉改變長寬 所以要換成原始長寬 原始
            Vector3 tScale = m_AttackRangeCollider.transform.localScale;
            // Touch_Range / 8 sets both axes, so Touch_Range 240 gives a scale of 30. The saved
            // scale is put back after the building loop.
            m_AttackRangeCollider.transform.localScale = new Vector3(skillTemplete.Touch_Range / 8, skillTemplete.Touch_Range / 8, 1f);

            // Heal skills (ally or self) sweep the own side's troops, other skills the defenders.
            IReadOnlyList<Troops> curDefenseTroops = (skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
                ? (IReadOnlyList<Troops>)Project2App.instance.combatManager.GetOffenseTroops()
                : Project2App.instance.combatManager.GetDefenseTroops();

            // Each candidate troop in the chosen list is tested in turn.
            for (int i = 0; i < curDefenseTroops.Count; i++)
            {
                // Inactive objects and troops with their renderer off (for example after
                // SlidePause) are skipped.
                if (curDefenseTroops[i].gameObject != null &&
                    curDefenseTroops[i].gameObject.activeInHierarchy &&
                    curDefenseTroops[i].gameObject.GetComponent<Renderer>().enabled)
                {
                    // CheckSkillEffectCitizen filters by the target's template, and the range test
                    // uses the rescaled collider.
                    AITroops tmp = curDefenseTroops[i].gameObject.GetComponent<AITroops>();

                    if (AITroops.CheckSkillEffectCitizen(skillTemplete, tmp.m_CitizenTemplete) && IsTargetInAttackRange(tmp))
                    {
                        // 360 takes everything in range. The main target is skipped for damage (3)
                        // and heals (0, 1) because HitTargetTroops already handles it; type 2
                        // includes it.
                        if (skillTemplete.Touch_Angle == 360) //中心的夾角已是360 直接打
                        {
                            // This line reads m_TargetTroops, so the sweep needs a target.
                            if (skillTemplete.Touch_Target == 3 && curDefenseTroops[i].gameObject != m_TargetTroops.gameObject)
                            {
                                tmp.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
                            }
                            else if ((skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
                                    && curDefenseTroops[i].gameObject != m_TargetTroops.gameObject)
                            {
                                tmp.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID,true);
                            }
                            else if (skillTemplete.Touch_Target == 2)
                            {
                                tmp.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
                            }
                        }
                        else
                        {
                            //Real world space
                            // 防方部隊GameObject 主要 次要 記得要抓中心點y偏移55
                            if (
                                AngleBetweenMainAndSecondTarget(
                                    m_TargetTroops.gameObject,
                                    55,
                                    curDefenseTroops[i].gameObject,
                                    55
                                ) < (skillTemplete.Touch_Angle / 2)
                            )
                            {
                                // Otherwise the angle between main target and candidate, both
                                // raised by 55, must be under half of Touch_Angle: 90 takes troops
                                // within 45 degrees.
                                if (skillTemplete.Touch_Target == 3 && curDefenseTroops[i].gameObject != m_TargetTroops.gameObject)
                                {

                                    tmp.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
                                }
                                else if ((skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
                                        && curDefenseTroops[i].gameObject != m_TargetTroops.gameObject)
                                {
                                    tmp.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID,true);
                                }
                                else if (skillTemplete.Touch_Target == 2)
                                {

                                    tmp.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
                                }
                            }
                        }
                    }
                }
            }

            //如果有Touch_Angle的話去掃描附近能打到的所有建築
            foreach(KeyValuePair<int,S_BuildingData> buildingData in Project2App.instance.combatManager.DefenseSideRoleData.buildingData)
            {

                // Every defense-side building is tested next, looked up through its template id.
                S_Unit_Tmp buildingTemplete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
                if(buildingTemplete == null)
                {
                    Debug.Log("buildingTemplete == null!!");
                    return;
                }

                // CheckSkillEffectUnit filters by building template; range uses the same rescaled
                // collider.
                if(CheckSkillEffectUnit(skillTemplete,buildingTemplete))
                {
                    Building tmp = Project2App.instance.mapManager.FindBuilding(buildingData.Value.guid);
                    // With 360, only damage types 3 and 2 hit buildings.
                    if (IsBuildingInAttackRange(tmp))
                    {
                        // The cone test below is done per outline point, since building colliders
                        // are polygons.
                        if (skillTemplete.Touch_Angle == 360) //中心的夾角已是360 直接打
                        {
                            if (skillTemplete.Touch_Target == 3 || skillTemplete.Touch_Target == 2)
                            {
                                tmp.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
                            }
                        }
                        else
                        {
                            //塔 建築的碰撞器是多邊形...
                            for (int j = 0; j < tmp.m_SelfRangeColliderPoints.Length; j++)
                            {
                                // Outline point in world space: collider position plus point
                                // offset, at the target's z.
                                var vec3 = new Vector3(tmp.m_SelfRangeCollider.transform.position.x + tmp.m_SelfRangeColliderPoints[j].x,
                                    tmp.m_SelfRangeCollider.transform.position.y + tmp.m_SelfRangeColliderPoints[j].y,
                                    m_TargetTroops.gameObject.transform.position.z
                                    );

                                // Cone origin: the main target's position raised by 55.
                                Vector3 targetPoint = new Vector3(m_TargetTroops.gameObject.transform.position.x, m_TargetTroops.gameObject.transform.position.y, m_TargetTroops.gameObject.transform.position.z);
                                targetPoint.y += 55;


                                // The first point inside half the angle counts as a hit.
                                if (AngleBetweenTwoPoint(targetPoint, vec3) < (skillTemplete.Touch_Angle) / 2)
                                {
                                    tmp.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
                                    // One hit per building, however many points fall inside.
                                    break;
                                }
                            }
                        }
                    }
                }

            }

            //因為AttackRangeCollider會因為翻轉改變長寬 所以要換成原始長寬
            m_AttackRangeCollider.transform.localScale = tScale;
        }
    }

    /// <summary>
    /// 死亡引發施放技能
    /// </summary>
    void DoDeadSkillAttack()
    {
        // Self becomes the center of the area sweep, so the death skill spreads from this troop.
        // m_SkillHP must be set.
        m_TargetTroops = this;
        PlayTouchEffect(m_SkillHP.GUID);
        // Self is the main target, so damage skips self and type 2 hits everything in range.
        RangeAttack(m_SkillHP);
    }



    /// <summary>
    /// 開始執行電子目標戰術
    /// 注意SIDE
    ///             無效
    ///             已死                        當場死亡
    /// 未動             移動到攻擊目標         開始電子目標 尋找下一個攻擊目標
    /// 正在移動          繼續移動               開始電子目標 尋找下一個攻擊目標
    /// 正在攻擊          尋找下一個攻擊目標      開始電子目標 尋找下一個攻擊目標
    /// </summary>
    public bool DoTacticalTargeting(int guid)
    {
        // A destroyed building is rejected outside replay; in replay the forced targeting goes
        // ahead even with hp 0. Returns false without changing anything.
        if(
            Project2App.instance.combatManager.GetBuildingCombatData(guid).hp <= 0 && 
            !Project2App.instance.combatManager.IsReplayMode
        )
        {
            return false;
        }

        //停止狀態不受影響
        if(m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Stop)
        {
            // A stopped troop, for example one just polymorphed or slid, cannot be forced.
            return false;
        }

        //switch states
        //如果是移動中 砍尋路
        if(m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding)
        {
            // Stops the current walk; StartMoveToBuilding below starts a new one.
            DOTween.Kill(this.transform);
        }
        //如果正在攻擊建築當前目標 停止前搖後搖
        else if(m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding && 
            m_TargetBuilding != guid)
        {
            // Attacking some other building: the current clip is stopped so no hit frame lands on
            // it.
            m_Animator.Stop();
        }


        //如果已受到影響且原本的目標不一樣，先從原本的目標移除
        if (m_IsAffectByTargetingTactical)
        {
            // Uses the old m_TargetBuilding, so this runs before the target is replaced below.
            Building preTargetBuilding = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
            // The previous forced building's list drops this troop.
            preTargetBuilding.RemoveTacticalTargetingAttacker(this);
        }

        //如果不是正在攻擊指定目標建築 才移動去目標存在的建築
        if((m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding ||
            m_TargetBuilding != guid))
        {
            // Skipped when already attacking this building, so its attack cycle goes on without a
            // restart.
            m_TargetBuilding = guid;
            //把目前攻擊中的部隊清掉
            m_TargetTroops = null;

            // Walks to or starts attacking the forced building.
            StartMoveToBuilding(guid);
        }

        //移動中 或攻擊目標建築不是這個 對guid位置的建築加入受自己影響的清單中
        Building postTargetBuilding = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
        // The building is looked up again after the move call and registered only if it exists.
        if(postTargetBuilding != null)
        {
            postTargetBuilding.AddTacticalTargetingAttacker(this);
        }
        // Set here, so the walk callback sees it and does not restart Seeking.
        m_IsAffectByTargetingTactical = true;

        //顯示ＵＩ的電子目標戰術圖示
        ShowTacticalTargetingGraphic();

        // The poll may still be running from before the troop was forced.
        CancelInvoke("Seeking");
        return true;
    }

    /// <summary>
    /// A null building is not handled here.
    /// </summary>
    protected bool IsBuildingInAttackRange(Building building)
    {

        // A building counts as in range when any of its outline points lies inside this unit's
        // attack collider.
        for (int i = 0; i < building.m_SelfRangeColliderPoints.Length; ++i)
        {
            // Outline points are offsets from the collider position: position (100, 50) and offset
            // (-20, 10) give (80, 60).
            var vec2 = new Vector2(building.m_SelfRangeCollider.transform.position.x + building.m_SelfRangeColliderPoints[i].x,
                building.m_SelfRangeCollider.transform.position.y + building.m_SelfRangeColliderPoints[i].y);

            // Tests against the current scale of the attack collider, which RangeAttack may have
            // changed for the duration of a sweep.
            if (m_AttackRangeCollider.GetComponent<Collider2D>().OverlapPoint(vec2))
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// 不用管目標和攻擊方式 只要該點在自己追蹤範圍就true
    /// </summary>
    /// <returns></returns>
    private bool IsBuildingInAttackRange(int buildingGUID)
    {
        // Looks up the building by guid and delegates to the overload above.
        Building building = Project2App.instance.mapManager.FindBuilding(buildingGUID);
        return IsBuildingInAttackRange(building);
    }

    /// <summary>
    /// 切換為攻擊建築狀態
    /// </summary>
    void SeekingSwitchToAttackBuilding(int guid)
    {
        // Called from Seeking when a building is already in range: stop walking and polling, then
        // attack from here.
        DOTween.Kill(this.transform);
        CancelInvoke("Seeking");

        // Taken before ReachDestination, which may snap m_X/m_Y to a path node, so the reserved
        // tile is the one the troop stood on.
        int combatTile = Project2App.instance.combatManager.GetCombatTileIndex(m_X, m_Y);


        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;

        m_TargetBuilding = guid;

        if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
        {
            // With zero move speed, target and state are set but the attack does not start.
            ReachDestination();

            //設置佔用
            m_TargetCombatTile = combatTile;
            Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(true);
        }
    }

    /// <summary>
    /// 切換為尋找友軍狀態->無差別 治療當前隊員中血最少的
    /// </summary>
    void StartSeekingPartner()
    {
        // Assist troops drop their target and wait while SeekingPartner polls every 0.1 s.
        m_TargetTroops = null;
        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_SeekingPartner;
        CancelInvoke("SeekingPartner");
        // The cancel just before keeps a single polling loop.
        InvokeRepeating("SeekingPartner", 0.0001f, 0.1f); //每0.1秒尋找隊友
        m_Animator.Stop();
        // Faces the direction of the path's next-to-last node, or NW when the path has fewer than
        // 2 nodes.
        if (m_PathNodes.Count<2)
        {
            PlayAnimation(eDirection.DIR_NW, "Idle");
        }
        else
        {
            PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
        }
    }

    /// <summary>
    /// 尋找可以給予治療的隊友
    /// 若是非輔助優先治療同類型隊友
    /// </summary>
    /// <returns></returns>
    void SeekingPartner()
    {
        // Nearest other live, visible offense troop that qualifies for help.
        AIOffenseTroops seekTeam = null;
        float minDistance = 999999;

        // Candidates come from the combat manager's offense list.
        List<OffenseTroops> curOffenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
        for (int i = 0; i < curOffenseTroops.Count; i++)
        {
            if(curOffenseTroops[i].gameObject != null)
            {
                AIOffenseTroops tmp = curOffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                if(tmp != this )
                {
                    // Dead troops and troops with their renderer off are skipped.
                    if (tmp.m_TempCitizenData.hp > 0 && curOffenseTroops[i].gameObject.GetComponent<Renderer>().enabled)
                    {
                        //是否需要治療
                        if (tmp.m_AIType != m_AIType || (tmp.m_AIType == m_AIType && tmp.m_TempCitizenData.hp < tmp.m_TempCitizenData.citizenAttr.final.maxHP))
                        {
                            // A troop of a different AI type always qualifies; one of the same
                            // type only when below max HP. Distance is in world units.
                            float newDistance = Vector3.Distance(this.transform.position, tmp.transform.position);
                            if (newDistance < minDistance)
                            {
                                minDistance = newDistance;
                                seekTeam = tmp;
                            }
                        }
                    }
                }
  
            }
        }

        // A found ally stops the poll and starts the chase; the replay key is added only outside
        // replay mode.
        if (seekTeam != null)
        {
            DOTween.Kill(this.transform);
            CancelInvoke("SeekingPartner");
            // This call also adds its own replay key for the target.
            StartMoveToTargetTroops(seekTeam);

            //add replay stamp:move to targetTroops
            if (!Project2App.instance.combatManager.IsReplayMode)
            {
                ReplayKeyData orderKeyData = new ReplayKeyData();
                orderKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                orderKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetPartner;
                orderKeyData.guid = this.m_GUID;
                orderKeyData.targets = new List<int>();
                orderKeyData.targets.Add(seekTeam.m_GUID);
                Project2App.instance.combatManager.AddReplayKeyData(orderKeyData);
            }
        }
    }

    /// <summary>
    /// 尋找只可以給予治療的隊友
    /// isExcludeAssist:
    /// 輔助角色在施法結束後要找下個目標時，是否要排除找其他輔助角色。
    /// 若找尋其他近距離隊友時要排除輔助，避免不斷選到其他輔助
    /// </summary>
    /// <returns></returns>
    AIOffenseTroops SeekingBeAssistPartner(bool isExcludeAssist)
    {
        // Lowest HP ratio among other live, visible offense troops inside the seek range. Sets
        // m_TargetTroops when it finds one and leaves it unchanged otherwise.
        AIOffenseTroops seekTeam = null;
        // The threshold starts at 1.0 and the test is strict, so a troop at full HP is never
        // picked.
        float hpPercentage = 1.0f;

        List<OffenseTroops> curOffenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
        for (int i = 0; i < curOffenseTroops.Count; i++)
        {
            if (curOffenseTroops[i].gameObject != null)
            {
                AIOffenseTroops tmp = curOffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                if (tmp != this)
                {
                    if (tmp.m_TempCitizenData.hp > 0 && curOffenseTroops[i].gameObject.GetComponent<Renderer>().enabled)
                    {
                        //是否需要治療
                        if (isExcludeAssist)
                        {

                            // Same filter as SeekingPartner: another AI type, or the same type
                            // when hurt.
                            if (tmp.m_AIType != m_AIType ||
                                (tmp.m_AIType == m_AIType && tmp.m_TempCitizenData.hp < tmp.m_TempCitizenData.citizenAttr.final.maxHP)
                                )
                            {
                                // Uses the seek range, not the attack range.
                                if (IsTargetInSeekRange(tmp)) // 判斷是否在治療範圍內
                                {
                                    // Float division: 300 of 400 gives 0.75, which beats 450 of
                                    // 500 at 0.9.
                                    float newHpPercentage = (float)tmp.m_TempCitizenData.hp / (float)tmp.m_TempCitizenData.citizenAttr.final.maxHP;
                                    if (newHpPercentage < hpPercentage)
                                    {
                                        hpPercentage = newHpPercentage;
                                        seekTeam = tmp;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without exclusion every troop in seek range is ranked.
                            if (IsTargetInSeekRange(tmp)) // 判斷是否在治療範圍內
                            {
                                float newHpPercentage = (float)tmp.m_TempCitizenData.hp / (float)tmp.m_TempCitizenData.citizenAttr.final.maxHP;
                                if (newHpPercentage < hpPercentage)
                                {
                                    hpPercentage = newHpPercentage;
                                    seekTeam = tmp;
                                }
                            }
                        }

                    }
                }

            }
        }

        // Kills the current tween before switching the target.
        if (seekTeam != null)
        {
            DOTween.Kill(this.transform);
            //測試發現當前Tween會導致停住不走 不知到是為什麼
            m_TargetTroops = seekTeam;
        }

        // Null when nobody in range is below full HP.
        return seekTeam;
    }

    /// <summary>
    /// Being hit does not change this troop's target or state.
    /// </summary>
    protected override void OnBeAttack(ENUM_AttackerType attackerType, int attackerGuid, int skillID)
    {

    }

    /// <summary>
    /// Handles this troop's death: replay key, cleanup, dead clip, tile and tactical release, then
    /// removal after one second.
    /// </summary>
    protected override void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {

        // Base death handling runs first.
        base.OnDead(attackerType, attackerGUID, skillID);

        // The replay key is added only outside replay mode.
        if(!Project2App.instance.combatManager.IsReplayMode)
        {
            ReplayKeyData orderKeyData = new ReplayKeyData();
            orderKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            orderKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopDead;
            orderKeyData.guid = this.m_GUID;
            Project2App.instance.combatManager.AddReplayKeyData(orderKeyData);
        }

        // Every pending step is cancelled, so the Remove invoked at the end is the only one left.
        DOTween.Kill(this.transform);
        CancelInvoke();
        // Base stop only; this class's Stop would set the Stop state and release the tile, which
        // is done separately below.
        base.Stop();

        //屍體設置半透明
        m_Sprite.color = new Color(1f, 1f, 1f, 0.5f);

        //播放死後動畫
        if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
        {
            // The polymorph library plays its dead clip without a direction.
            m_Animator.Play("Dead");
        }
        else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
        {
            // Facing the troop target when there is one other than self, else the building if
            // there is one, else no direction.
            if (m_TargetTroops == null || m_TargetTroops == this)
            {
                PlayAnimation("Dead");
            }
            else
            {
                PlayAnimation(AngleBetweenTargetTroops(), "Dead");
            }
        }
        else if (m_TargetBuilding == -1)
        {
            PlayAnimation("Dead");
        }
        else
        {
            PlayAnimation(AngleBetweenTargetBuilding(), "Dead");
        }
    
        // Set after the clip is chosen, since the choice reads the previous state;
        // DetermineNextTarget returns at once from now on.
        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Dead;

        //自己死亡停止佔用
        if (m_TargetCombatTile != -1)
        {
            // Releases the reserved tile for other troops.
            Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);

        }

        //如果死亡時受電子目標影響
        if(m_IsAffectByTargetingTactical)
        {
            //從受到電子目標戰術影響清單中移除
            Building building = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
            // The forced building drops this troop from its list.
            if (building != null)
            {
                building.RemoveTacticalTargetingAttacker(this);
            }
            m_IsAffectByTargetingTactical = false;

            //隱藏UI的電子目標戰術圖示
            HideTacticalTargetingGraphic();
        }

        //通知死亡 CombatManager 用來計算勝負
        Project2App.instance.combatManager.OnOffenseTroopsDead(m_GUID);

        // The bar is hidden after the combat manager is told.
        HideHPBar();

        //動畫1秒後移除Agent
        Invoke("Remove", 1.0f);

    }

    /// <summary>
    /// A new buff can change attack speed, so the pending recovery is rescaled right away.
    /// </summary>
    protected override void OnBuff(S_Skill_Tmp skillTmp)
    {
        //battle rpg 重新計算施展流程 免得受到BUFF導致流程結束太慢
        ReCalculateAttackInvokeTime(skillTmp);

    }

    /// <summary>
    /// Removing a buff resets the recovery bookkeeping and, while walking, re-plans the route.
    /// </summary>
    protected override void OnDeBuff(S_Skill_Tmp skillTmp)
    {
        // Resets the smallest remaining wait, so the next Mathf.Min in ReCalculateAttackInvokeTime
        // starts from fresh values.
        m_leftTimeInterval = 99999;
        //battle rpg 解buffMoveTo目標 主要解目標為1
        if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops)
        {
            // Walking to a troop: path again to the same target.
            StartMoveToTargetTroops(m_TargetTroops);
        }
        else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding)
        {
            // Walking to a building: normal troops choose again.
            if (!m_IsAffectByTargetingTactical)
            {
                DetermineNextTarget();
            }
            else
            {
                //不能攻擊中止的狀態，則重新回到原本的攻擊目標
                if (skillTmp.Effect_AttackSpeed <= -100)
                {
                    // A forced troop is sent back to its forced building only when the removed
                    // effect had Effect_AttackSpeed of -100 or lower.
                    DoTacticalTargeting(m_TargetBuilding);
                }
            }


        }
    }

    /// <summary>
    /// 重新計算準備~前搖時間，改變前搖InvokeTime以加快或慢腳步
    /// </summary>
    void ReCalculateAttackInvokeTime(S_Skill_Tmp skillTmp)
    {
        // Needs a skill from a previous cast.
        if(m_SkillCurrent == null)
        {
            return;
        }

        // Only a pending recovery can be rescaled; otherwise it just logs.
        if (IsInvoking("StartCastSkill"))
        {
            CancelInvoke("StartCastSkill");
            

            // Time still left of the last recovery.
            float leftTime = m_lastAttackTimeInterval - (Time.time - m_lastAttackTime);
            // Keeps the smallest remaining wait seen since OnDeBuff last reset it.
            m_leftTimeInterval = Mathf.Min(leftTime,m_leftTimeInterval);
            float t,invokeTime;
            // With speed above 0 the remaining wait keeps its share of the new full time. Example:
            // interval 1.2 s, 0.4 s passed, 0.8 s left; speed 50→100 with delay 200, count 3 gives
            // t = 0.6, so the wait becomes 0.8 × 0.6 / 1.2 = 0.4 s.
            if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
            {
                t = (m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f) 
                * (100.0f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
                // Proportional rescale of the time still left.
                invokeTime = leftTime * (t / m_lastAttackTimeInterval);
            }
            else
            {
                // Speed 0 or less: the wait is the buff duration plus the smallest remaining wait,
                // so a 2000 ms buff with 0.5 s left gives 2.5 s.
                invokeTime = (skillTmp.Buff_EffectTime / 1000.0f) + m_leftTimeInterval; //設計者認為一級減速容許BUFF時間+CD=剩餘時間

                ZalleNo.Log(MsgLv.ENUM_Combat,"invokeTime: "+invokeTime);
                t = invokeTime;
            }
            // Reschedules the next cast with the new wait.
            Invoke("StartCastSkill", invokeTime);

            // The full interval, started as long ago as it has already run, becomes the base for
            // the next rescale, so a later buff rescales the real remaining wait.
            m_lastAttackTime = Time.time - (t - invokeTime);
            m_lastAttackTimeInterval = t;
        }
        else
        {
            ZalleNo.Log(MsgLv.ENUM_Combat, "ReCalculateAttackInvokeTime: StartCastSkill not invoking");
        }

    }

    /// <summary>
    /// 猴變
    /// </summary>
    public void Polymorph(S_Skill_Tmp skill)
    {
        // The normal library is saved before anything else is changed.
        m_AnimationLibrary = m_Animator.Library;
        // The polymorph animations are loaded from Resources at "Tilesets/PolymorphAnimation".
        tk2dSpriteAnimation polymorphLib = Resources.Load("Tilesets/PolymorphAnimation", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
        // A missing resource aborts the polymorph and leaves the troop running.
        if(polymorphLib == null)
        {
            Debug.LogWarning("Resources tk2dSpriteAnimation can't find! , AnimationName: " + "PolymorphAnimation");
            return;
        }

        // Stop cancels every Invoke and sets the Stop state; the EndPolymorph timer is scheduled
        // only afterwards, so it survives.
        Stop();
        // Swaps to the polymorph library and plays its Idle clip.
        m_Animator.Library = polymorphLib;
        m_Animator.Play("Idle");
        // Stop paused the animator, so it is resumed for the idle clip to play.
        m_Animator.Resume();

        //設置猴子特效
        GameObject polymorphEffect = Resources.Load("Prefabs/Effect/PolymorphTrap_fog") as GameObject;
        if (polymorphEffect == null)
        {
            Debug.LogError("變羊特效不存在: Prefabs/Effect/PolymorphTrap_fog");
        }
        else
        {
            // The fog effect is parented to the feet point and destroyed after 3 seconds.
            var tPolymorphEffect = Instantiate(polymorphEffect);
            tPolymorphEffect.transform.parent = m_APFeet;
            tPolymorphEffect.transform.localPosition = new Vector3(0, 0, -0.001f);
            GameObject.Destroy(tPolymorphEffect,3.0f);
        }


        // The Polymorph state makes OnDead play the plain "Dead" clip.
        m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph;

        // Buff_EffectTime is in milliseconds; 5000 ends the polymorph after 5 s.
        Invoke("EndPolymorph", skill.Buff_EffectTime / 1000.0f);
    }
    /// <summary>
    /// Ends the polymorph and restarts the troop's AI.
    /// </summary>
    void EndPolymorph()
    {
        // The saved reference is kept; Remove clears it.
        m_Animator.Library = m_AnimationLibrary;
        // Re-places the troop at its cell and restarts target selection.
        InitPosition(m_X, m_Y);

        //設置猴子特效
        {
            GameObject polymorphEffect = Resources.Load("Prefabs/Effect/PolymorphTrap_fog") as GameObject;
            if (polymorphEffect == null)
            {
                Debug.LogError("變羊特效不存在: Prefabs/Effect/PolymorphTrap_fog");
            }
            else
            {
                var tPolymorphEffect = Instantiate(polymorphEffect);
                tPolymorphEffect.transform.parent = m_APFeet;
                tPolymorphEffect.transform.localPosition = new Vector3(0, 0, -0.001f);
                GameObject.Destroy(tPolymorphEffect, 3.0f);
            }
        }

        // Plays a fixed sound effect when the polymorph ends.
        Project2App.PlaySoundEffectOneShotByGUID(20511);

        //通知AIDefenseTroops變身結束
        List<DefenseTroops> dtList = Project2App.instance.combatManager.GetDefenseTroops();
        // Defenders targeting this troop are told the polymorph has ended.
        for (int i = 0; i < dtList.Count; i++)
        {
            if (dtList[i].gameObject != null)
            {
                //找到AI 確定目標貼圖為自己才能解除
                AIDefenseTroops tAI = dtList[i].gameObject.GetComponent<AIDefenseTroops>();
                if(tAI != null)
                {
                    if(tAI.m_TargetTroops != null)
                    {
                        // Matches by guid, so only defenders aiming at this troop are notified.
                        if (tAI.m_TargetTroops.m_GUID == m_GUID)
                        {
                            dtList[i].gameObject.GetComponent<AIDefenseTroops>().OnTargetEndPolymorph();
                        }
                    }
                }

            }
        }

    }

    /// <summary>
    /// 滑單位被動觸發影響時，暫停幾秒
    /// </summary>
    public void SlidePause()
    {
        // Stop clears the AI and every scheduled step before the troop is hidden.
        Stop();
        // A hidden renderer makes other troops' checks skip this one.
        GetComponent<Renderer>().enabled = false;
        // z is pushed to 100.
        this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, 100);
        if(m_BuffSkill != null)
        {
            // Buffs are cleared while the troop is out.
            CleanBuff();
        }

        //通知死亡 CombatManager 用來計算勝負
        Project2App.instance.combatManager.OnOffenseTroopsDead(m_GUID);
    }

    /// <summary>
    /// 滑單位被動解除影響時，從pause回來
    /// 暈眩結束後開始攻
    /// </summary>
    public void SlideDePause(CombatTile tile, AIBananaTrap trap, int length)
    {
        // Stop paused the animator, so it is resumed before the stun clip.
        m_Animator.Resume();

        // The last 3 characters of the current clip keep the facing: "Idle-NW" gives "-NW", and
        // "Stun-NW" plays.
        string dir = m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3);
        m_Animator.Play("Stun" + dir);

        // Base placement only, so the AI does not restart until EndDizzy.
        base.InitPosition(tile.x, tile.y);

        // Stun time = (1 + length / Touch_Range) × Buff_EffectTime in seconds: length 2, range 4,
        // 2000 ms gives 3 s.
        float t = (1+length / (float)trap.Skill.Touch_Range) * (trap.Skill.Buff_EffectTime/1000.0f);
        // EndDizzy restarts the AI when the stun ends.
        Invoke("EndDizzy", t);

        //暈眩特效
        GameObject dizzyEffect = Resources.Load("Prefabs/Effect/1000022f") as GameObject;
        if (dizzyEffect == null)
        {
            Debug.LogError("暈眩特效不存在: Prefabs/Effect/1000022f");
        }
        else
        {
            var tDizzyEffect = Instantiate(dizzyEffect);
            tDizzyEffect.transform.parent = m_APHead;
            tDizzyEffect.transform.localPosition = new Vector3(0, 0, -0.001f);
            // The dizzy effect is destroyed when the stun ends.
            GameObject.Destroy(tDizzyEffect, t);
        }
    }
    /// <summary>
    /// Ends the stun from SlideDePause.
    /// </summary>
    void EndDizzy()
    {
        // This class's InitPosition, so targeting restarts.
        this.InitPosition(m_X, m_Y);
    }

    /// <summary>
    /// 當電子目標開始之後，角色后頭會冒出UI.
    /// </summary>
    public void ShowTacticalTargetingGraphic()
    {
        // Shows the icon created in Init.
        m_UITacticalTargetingGraphic.SetActive(true);

        //音效

        Project2App.PlaySoundEffectOneShotByGUID(20221);

        // A second sound is chosen by SexType; male and any other value share the same id.
        if (m_CitizenTemplete.SexType == ENUM_SexType.ENUM_SexType_Male)
        {
            Project2App.PlaySoundEffectOneShotByGUID(20221);
        }
        else if (m_CitizenTemplete.SexType == ENUM_SexType.ENUM_SexType_Female)
        {
            Project2App.PlaySoundEffectOneShotByGUID(20222);
        }
        else
        {
            Project2App.PlaySoundEffectOneShotByGUID(20221);
        }

    }

    /// <summary>
    /// 當電子目標解除時，角色后頭UI消失.
    /// </summary>
    public void HideTacticalTargetingGraphic()
    {
        // Hides the icon without destroying it.
        m_UITacticalTargetingGraphic.SetActive(false);
    }

    /// <summary>
    /// 到建築的路徑長度超過視野1.5倍就算太遠
    /// </summary>
    /// <param name="buildingGuid"></param>
    /// <returns></returns>
    bool IsBuildingToFar(int buildingGuid)
    {
        // Too far when the building has no combat tile in attack range, no A* path to that tile,
        // or a path of 1.5 × sightRange steps or more.
        int combatTile = Project2App.instance.combatManager.FindNearestCombatTile(buildingGuid, (int)m_TempCitizenData.citizenAttr.final.attackRange, m_X, m_Y);

        //應該是不可能打不到...
        if (combatTile == -1)
        {
            return true;
        }

        // A* from this troop's cell to the tile found above.
        if (!Project2App.instance.combatManager.AStarFindPath(m_X, m_Y, Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().x, Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().y))
        {
            return true;
        }

        // Nodes minus one gives the number of steps.
        int newPathlength = Project2App.instance.combatManager.GetAStarPath().Count - 1;

        // Sight 8 gives a limit of 12: 11 steps are not too far, 12 are.
        if (newPathlength < (m_TempCitizenData.citizenAttr.final.sightRange * 1.5f))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 以A*找出到建築的路徑 長度超過range就算太遠
    /// </summary>
    /// <returns></returns>
    bool IsBuildingToFar(int buildingGuid,int range)
    {
        // Same test with an explicit step limit in place of sight range.
        int combatTile = Project2App.instance.combatManager.FindNearestCombatTile(
            buildingGuid, (int)m_TempCitizenData.citizenAttr.final.attackRange, m_X, m_Y);

        //應該是不可能打不到...
        if (combatTile == -1)
        {
            return true;
        }

        if (!Project2App.instance.combatManager.AStarFindPath(
            this.m_X, this.m_Y, Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().x,
            Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().y))
        {
            return true;
        }

        // Nodes minus one gives the number of steps.
        int newPathlength = Project2App.instance.combatManager.GetAStarPath().Count - 1;

        // A path of exactly range steps counts as too far.
        if (newPathlength < range)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 防守部隊死亡
    /// </summary>
    public void OnDefenseTroopsDead()
    {
        // Takes no guid, so any defender's death makes a troop-targeting unit choose again.
        switch (m_State)
        {
            case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops:
            case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops:
                // Drops the pending cast so it cannot fire at the old target.
                CancelInvoke("StartCastSkill"); //取消前搖進來的施法

                m_TargetTroops = null;
                DetermineNextTarget();
                break;
        }
    }

    /// <summary>
    /// 被箭塔射到射身體中心
    /// </summary>
    /// <returns></returns>
    public override Vector3 GetBeAimPos(bool moving)
    {
        // While walking, the aim point comes from the base's moving variant.
        if(m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding 
            || m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops )
        {
            return base.GetBeAimPos(true);
        }
        else
        {
            return base.GetBeAimPos(false);

        }
    }

    //battle rpg test
    public void Kill()
    {
        // hp is set to 0 before OnDead so checks that test hp see this troop as dead.
        m_TempCitizenData.hp = 0;

        // Runs the normal death path with the Player attacker type and -1 for attacker and skill.
        OnDead(ENUM_AttackerType.ENUM_AttackerType_Player, -1, -1);
    }
}
