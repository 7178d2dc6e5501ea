/*
 * Runs one defence-side troop as a timer-driven state machine. Init and InitPosition set it up and
 * send it walking to its deploy tile. From there it scans for attackers, or for Assist-type troops
 * for wounded allies, walks to the chosen target, and casts skills in a loop of Invoke calls
 * (StartCastSkill, StartAttackTargetTroops, DoAttackTargetTroops, EndAttackTargetTroops).
 * Animation events apply the actual hits. m_State, m_TargetTroops and m_SkillCurrent are shared by
 * every step. Timers are started and cancelled by method-name strings, so renaming any invoked
 * method breaks them silently. Pause, death and outside callbacks cancel these timers and restart
 * the scan.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Robot;

public class AIDefenseTroops : AITroops
{
    /// <summary>
    /// Supplies the deploy tile (deployPointX/Y) that StartMoveToDeployPoint walks to and that
    /// Seeking returns to when no enemy is found.
    /// </summary>
    public DefenseTroops m_TroopsData { get; private set; }
    /// <summary>
    /// Read by Update, the animation event handler, the counter-attack checks and OnDead to decide
    /// what a callback may do; each Start* method sets it before starting its timers.
    /// </summary>
    public ENUM_DefenseTroopsState m_State { get; protected set; }

    private GameObject m_LevelInfo;
    private tk2dSprite m_StarLevelIcon;
    private TMPro.TextMeshPro m_LevelText;
    /// <summary>
    /// Delays consumed one per step by Flash; the twelve values sum to 1.0 s.
    /// </summary>
    private List<float> m_FlashIntervals;
    /// <summary>
    /// Position in m_FlashIntervals; Pause resets it to 0 so each freeze replays the whole pattern.
    /// </summary>
    private int m_FlashIntervalIndex;

    /// <summary>
    /// Precondition: guid must be a key in both citizenData and tempCitizenData of the defence
    /// side. If either lookup fails, the method logs and returns before the animation handler, the
    /// base Init and the level UI are set up.
    /// </summary>
    public void Init(int guid, DefenseTroops defenseTroopsData, int troopsID)
    {
        m_Side = ENUM_SIDE.ENUM_SIDE_DEFENSE;
        m_TroopsData = defenseTroopsData;

        if (!Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(guid))
        {
            m_CitizenData = null;
            Debug.LogError("m_CitizenData == null");
            return;
        }
        m_CitizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[guid];
        // Runs before the tempCitizenData check, so attributes are set even when that check then
        // returns early.
        Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr(guid, true);

        if (!Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData.ContainsKey(guid))
        {
            m_TempCitizenData = null;
            Debug.LogError("m_TempCitizenData == null");
            return;
        }
        m_TempCitizenData = Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[guid];

        // Subscribing here routes the clips' "hit", "fire" and "deadskill" frame events into
        // AnimationEventHandler.
        this.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered += this.AnimationEventHandler;

        // Runs before the lines below that read m_SelfRangeCollider, m_UIHPBar and
        // m_CitizenTemplete.
        Init(guid, troopsID);
        m_SelfRangeCollider.tag = "DefenseSideTroop";

        m_UIHPBar.transform.Find("Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>().SetSprite("HPBar_Foreground_Enemy");

        m_LevelInfo = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Agent/TroopsLevelInfo");
        m_LevelInfo.transform.parent = this.transform;
        // Places the level widget above the sprite: 55 plus the sprite height plus 10, e.g. a
        // 100-unit-tall sprite gives y = 165.
        m_LevelInfo.transform.localPosition = new Vector3(0, 55f + m_Animator.Sprite.GetBounds().size.y + 10f, 0);
        m_StarLevelIcon = m_LevelInfo.transform.Find("StarIcon").GetComponent<tk2dSprite>();
        // The sprite name is built from the star level, e.g. StarLV 3 gives "Icon_Star3".
        m_StarLevelIcon.SetSprite("Icon_Star" + m_CitizenTemplete.StarLV.ToString());
        m_LevelText = m_LevelInfo.transform.Find("Level").GetComponent<TMPro.TextMeshPro>();
        // The TextMeshPro <sub> tag renders "Lv " smaller than the level number.
        m_LevelText.text = "<sub>Lv </sub>" + m_CitizenData.normalLV.ToString();

        // Flash alternates normal and dark colours on these delays. They total exactly 1 s, which
        // is why Pause starts Flash one second before DePause.
        m_FlashIntervals = new List<float>();
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervals.Add(0.2f);
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervals.Add(0.15f);
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervals.Add(0.15f);
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervals.Add(0.1f);
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervals.Add(0.05f);
        m_FlashIntervalIndex = 0;

        ZalleNo.Log(MsgLv.ENUM_Combat, "初始防守方兵員 - guid: " + guid + ", 樣版編號: " + m_CitizenTemplete.GUID + ", 職業名稱: " + m_CitizenTemplete.VocName_CH);
    }

    /// <summary>
    /// Returns false without starting anything when the base placement fails. On success the troop
    /// faces SE idle and immediately starts walking to its deploy point.
    /// </summary>
    public bool InitPosition(int x, int y)
    {
        if (!base.InitPosition(x, y))
        {
            return false;
        }

        // With the debug flag set, the seek and attack range colliders are made visible, the
        // attack range tinted red.
        if (Project2App.instance.combatManager.m_ShowDebugGraphic)
        {
            m_SeekRangeCollider.GetComponent<Renderer>().enabled = true;
            m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color(1f, 0f, 0f, 1f);
            m_AttackRangeCollider.GetComponent<Renderer>().enabled = true;
        }

        PlayAnimation(eDirection.DIR_SE, "Idle");
        StartMoveToDeployPoint();

        return true;
    }

    /// <summary>
    /// Only the MoveToTargetTroops state is polled each frame. Every other state is driven by
    /// Invoke timers and callbacks.
    /// </summary>
    void Update()
    {
        switch (m_State)
        {
            case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops:

                // Non-assist troops give up a target that is gone, dead or invisible and rescan
                // for enemies. Assist troops ignore invisibility and rescan for partners, and
                // StartSeekingPartner clears the target itself.
                if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
                {
                    if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
                    {
                        m_TargetTroops = null;
                        StartSeeking();
                        return;
                    }
                }
                else
                {
                    if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
                    {
                        StartSeekingPartner();
                        return;
                    }
                }

                // On reaching attack range, tweens and any queued BeginMove are stopped first so
                // the walk cannot resume during the attack.
                if (IsTargetInAttackRange())
                {
                    this.transform.DOKill();
                    CancelInvoke("BeginMove");
                    BeforeAttackTargetTroops();
                }
                else
                {
                    // Out of range and idle means the last path ended short of the target, so a
                    // new path is planned toward its current position.
                    if (m_Idle)
                    {
                        StartMoveToTargetTroops(m_TargetTroops);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Dispatches on the eventInfo string attached to the animation frame that fired.
    /// </summary>
    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        string s = clip.GetFrame(frameNum).eventInfo;
        switch (s)
        {
            case "hit":
                if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops ||
                m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint)
                {
                    // Drops the last two characters of the clip name, e.g. "Skill1-NE" becomes
                    // "Skill1-", which is the key HitTargetTroops maps to a skill. Hits are also
                    // accepted while in the MoveToDeployPoint state.
                    this.HitTargetTroops(clip.name.Substring(0, clip.name.Length - 2));
                }
                break;

            case "fire":
                if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops)
                {
                    // Projectiles are fired only while attacking, so a "fire" frame during other
                    // states does nothing.
                    base.FireProjectile(false, null);
                }
                break;

            case "deadskill":
                // Runs regardless of state, so a death clip carrying this event always triggers
                // the area skill.
                this.DoDeadSkillAttack();
                break;
        }
    }


    #region 開始戰鬥
    /// <summary>
    /// Entry point that starts the scan loop: enemies for most troops, wounded allies for Assist
    /// troops.
    /// </summary>
    public void BeginCombat()
    {
        if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            StartSeeking();
        }
        else
        {
            StartSeekingPartner();
        }
    }
    #endregion

    #region MoveToDeployPoint
    /// <summary>
    /// The state is set even when moveSpeed is 0; the troop then stays on its tile without a path
    /// or a scan timer.
    /// </summary>
    private void StartMoveToDeployPoint()
    {
        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint;

        if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
        {
            // Paths from the current tile to the deploy tile.
            Goto(Project2App.instance.combatManager.GetCombatTile(m_X, m_Y), Project2App.instance.combatManager.GetCombatTile(m_TroopsData.deployPointX, m_TroopsData.deployPointY));

            if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
            {
                // Cancelling first keeps a single repeating Seeking timer. Scanning every 0.05 s
                // while walking lets the troop break off toward an enemy before arriving.
                CancelInvoke("Seeking");
                InvokeRepeating("Seeking", 0.0001f, 0.05f);
            }
        }
    }
    #endregion

    #region MoveToTargetTroops
    /// <summary>
    /// Sets the state before the base move so Update starts checking range and target validity on
    /// the next frame.
    /// </summary>
    protected void StartMoveToTargetTroops(AITroops targetTroops)
    {
        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops;
        base.StartMoveToTargetTroops(targetTroops);
    }
    #endregion

    #region ReachDestination
    /// <summary>
    /// Called when a path ends; what follows depends on why the troop was walking.
    /// </summary>
    protected override void ReachDestination()
    {
        switch (m_State)
        {
            case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint:
                // Faces the direction of the last path step, read from the second-to-last node.
                PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
                // At the deploy point the scan starts only while combat is opening, running or
                // replaying. Otherwise the troop stays idle until BeginCombat starts it.
                if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_Battling ||
                    Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_Replaying ||
                    Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
                {
                    if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
                    {
                        StartSeeking();
                    }
                    else
                    {
                        StartSeekingPartner();
                    }
                }
                break;

            case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops:
                // Reaching the end of a path toward a target re-plans toward it, since the target
                // may have moved.
                StartMoveToTargetTroops(m_TargetTroops);
                break;
        }
    }
    #endregion

    #region Seeking
    private void StartSeeking()
    {
        // Dead and paused troops never restart scanning. DePause changes the state first for this
        // reason.
        if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Dead || m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Pause)
        {
            return;
        }

        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking;

        // Cancelling before InvokeRepeating prevents duplicate Seeking timers when this is called
        // repeatedly.
        CancelInvoke("Seeking");
        InvokeRepeating("Seeking", 0.0001f, 0.05f);

        // With fewer than two path nodes there is no last step direction, so the troop faces SE.
        if (m_PathNodes.Count < 2)
        {
            PlayAnimation(eDirection.DIR_SE, "Idle");
        }
        else
        {
            PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
        }
    }

    /// <summary>
    /// Walks the offense list in order and takes the first usable enemy, not the nearest one. Stops
    /// its own timer when it commits to a target.
    /// </summary>
    private void Seeking()
    {
        bool isFindTarget = false;

        var offenseTroopsList = Project2App.instance.combatManager.GetOffenseTroops();

        if (offenseTroopsList != null)
        {
            for (int i = 0; i < offenseTroopsList.Count; i++)
            {
                if (offenseTroopsList[i].gameObject != null)
                {
                    AIOffenseTroops offenseTroops = offenseTroopsList[i].gameObject.GetComponent<AIOffenseTroops>();
                    // Skips attackers that are dead, invisible or not rendered.
                    if (offenseTroops.m_TempCitizenData.hp > 0 && offenseTroops.Invisible == false && offenseTroopsList[i].gameObject.GetComponent<Renderer>().enabled == true)
                    {
                        bool canSeen = true;
                        // A troop whose FlyTarget is 0 cannot target Air-form enemies unless they
                        // are polymorphed.
                        if(m_CitizenTemplete.FlyTarget == 0 && offenseTroops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air && offenseTroops.m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
                        {
                            canSeen = false;
                        }

                        if (canSeen && IsTargetInSeekRange(offenseTroops))
                        {
                            // An enemy in seek range that is not too far is chased.
                            if (!IsEnemyToFar(offenseTroops))
                            {
                                this.transform.DOKill();
                                CancelInvoke("Seeking");
                                StartMoveToTargetTroops(offenseTroops);
                                isFindTarget = true;
                                break;
                            }
                            else
                            {
                                // An enemy that is too far to chase but already in attack range is
                                // attacked in place. Otherwise the loop moves on to the next
                                // enemy.
                                if (IsTargetInAttackRange(offenseTroops))
                                {
                                    this.transform.DOKill();
                                    CancelInvoke("Seeking");
                                    m_TargetTroops = offenseTroops;
                                    BeforeAttackTargetTroops();
                                    isFindTarget = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        if (!isFindTarget)
        {
            // With no enemy found, a troop off its deploy tile walks back. The state check stops
            // the path from being restarted on every 0.05 s tick.
            if (m_X != m_TroopsData.deployPointX || m_Y != m_TroopsData.deployPointY)
            {
                if (m_State != ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint)
                {
                    StartMoveToDeployPoint();
                }
            }
        }
    }
    #endregion

    #region AttackTargetTroops
    /// <summary>
    /// Re-validates the target just before attacking; the rules differ for Assist troops, who may
    /// target allies. Sets the attack state before the base call, then starts the cast loop.
    /// </summary>
    protected override void BeforeAttackTargetTroops()
    {
        if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                m_TargetTroops = null;
                StartSeekingPartner();
                return;
            }
        }
        else
        {
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
            {
                m_TargetTroops = null;
                StartSeeking();
                return;
            }
        }

        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops;

        base.BeforeAttackTargetTroops();

        StartCastSkill();
    }

    /// <summary>
    /// Starts one cast cycle, which later schedules itself again from EndAttackTargetTroops.
    /// </summary>
    protected void StartCastSkill()
    {
        if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            // Assist troops re-pick the lowest-HP ally in seek range on every cycle. If none
            // qualifies, the previous target is kept.
            SeekingBeAssistPartner(false);
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                StartSeekingPartner();
                return;
            }

            if (!IsTargetInAttackRange())
            {
                StartMoveToTargetTroops(m_TargetTroops);
                return;
            }
        }
        else
        {
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
            {
                m_TargetTroops = null;
                StartSeeking();
                return;
            }
        }

        // When the skill lookup fails, this return schedules no further cast, so the cycle stops
        // here.
        int skillID = base.DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Citizen);
        m_SkillCurrent = GameDataDB.SkillDB.GetData(skillID);
        if (m_SkillCurrent == null)
        {
            Debug.LogError("m_SkillCurrent  == null");
            return;
        }

        // Touch_Target 1 redirects to FindLowestHPTroops and 0 or 4 to self, both for the cast.
        // The enemy is kept in m_LastTargetTroops so HitTargetTroops can restore it.
        if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            if (m_SkillCurrent.Touch_Target == 1 || m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
            {
                m_LastTargetTroops = m_TargetTroops;
                if (m_SkillCurrent.Touch_Target == 1)
                {
                    m_TargetTroops = FindLowestHPTroops();
                }
                else if (m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
                {
                    m_TargetTroops = this;
                }
            }
        }
        else
        {
            // An ally already at max HP ends this cycle, which schedules the next cast, and a
            // wounded or non-assist ally is looked for. Another Assist troop is dropped, and with
            // no target left the partner scan restarts.
            if (m_AIType == ENUM_AIType.ENUM_AIType_Assist && m_TargetTroops.m_TempCitizenData.hp >= m_TargetTroops.m_TempCitizenData.citizenAttr.final.maxHP)
            {
                EndAttackTargetTroops();
                SeekingBeAssistPartner(true);
                if(m_TargetTroops.m_AIType == ENUM_AIType.ENUM_AIType_Assist)
                {
                    m_TargetTroops = null;
                }
                if (m_TargetTroops == null)
                {
                    StartSeekingPartner();
                }
                return;
            }
        }

        // Skills with a cast delay play a "Charge" clip and effect toward the target first.
        // Spell_DelayTime is in ms, e.g. 500 waits 0.5 s.
        if (m_SkillCurrent.Spell_DelayTime > 0)
        {
            PlayAnimation(base.AngleBetweenTargetTroops(), "Charge");

            PlayChargeEffect();
        }

        Invoke("StartAttackTargetTroops", m_SkillCurrent.Spell_DelayTime / 1000f);
    }

    private void StartAttackTargetTroops()
    {
        // The target may have died or vanished during the charge, so it is checked again.
        if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                m_TargetTroops = null;
                StartSeekingPartner();
                return;
            }
        }
        else
        {
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
            {
                m_TargetTroops = null;
                StartSeeking();
                return;
            }
        }

        // Enforces Touch_AttackDelay since the last attack start, e.g. 800 ms delay with 0.3 s
        // elapsed waits the remaining 0.5 s.
        float needDelayWaitingTime = m_SkillCurrent.Touch_AttackDelay / 1000f;

        if ((Time.time - m_lastBeginAttackTime) < needDelayWaitingTime)
        {
            Invoke("DoAttackTargetTroops", needDelayWaitingTime - (Time.time - m_lastBeginAttackTime));
        }
        else
        {
            DoAttackTargetTroops();
        }
    }

    /// <summary>
    /// Repeats the attack Touch_AttackCount times, Touch_AttackDelay apart, e.g. count 3 and 200 ms
    /// gives hits at 0, 0.2 and 0.4 s, then EndAttackTargetTroops. The counter is reset when the
    /// series ends or the target is lost.
    /// </summary>
    protected void DoAttackTargetTroops()
    {
        if (m_TargetTroops == null)
        {
            m_RepeatAttackCount = 0;
            EndAttackTargetTroops();
            return;
        }

        base.DoAttackTargetTroops();

        m_RepeatAttackCount++;
        if (m_RepeatAttackCount >= m_SkillCurrent.Touch_AttackCount)
        {
            m_RepeatAttackCount = 0;
            EndAttackTargetTroops();
        }
        else
        {
            Invoke("DoAttackTargetTroops", m_SkillCurrent.Touch_AttackDelay / 1000f);
        }
    }

    private void EndAttackTargetTroops()
    {
        // Counts the finished attack even when there is no target left to continue with.
        m_AttackCounter++;

        if(m_TargetTroops == null)
        {
            return;
        }

        // A Touch_Target 3 skill whose target left attack range chases it instead of recasting.
        if (!IsTargetInAttackRange() && (m_SkillCurrent.Touch_Target == 3))
        {
            StartMoveToTargetTroops(m_TargetTroops);
        }
        else
        {
            float delayTime;
            if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
            {
                // Next cast delay is the series length scaled by attack speed as a percentage,
                // e.g. 200 ms × 3 = 0.6 s, at attackSpeed 150 becomes 0.4 s. A speed of 0 or less
                // uses the unscaled time.
                delayTime = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000f * (100f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
            }
            else
            {
                delayTime = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000f;
            }

            CancelInvoke("StartCastSkill");
            Invoke("StartCastSkill", delayTime);
            // These two values let ReCalculateAttackInvokeTime work out how much of the wait is
            // left when a buff lands.
            m_lastAttackTime = Time.time;
            m_lastAttackTimeInterval = delayTime;
        }
    }

    /// <summary>
    /// Applies a skill's effect on an animation "hit" frame. The clip-name prefix picks the normal,
    /// probability or HP skill.
    /// </summary>
    private void HitTargetTroops(string clipName)
    {
        S_Skill_Tmp skillTemplate = null;
        switch (clipName)
        {
            case "Attack-":
                skillTemplate = m_SkillNormal;
                break;
            case "Skill1-":
                skillTemplate = m_SkillProbability;
                break;
            case "Skill2-":
                skillTemplate = m_SkillHP;
                break;
        }

        // With no target only Touch_Target 1 continues, because it finds its own heal target. A
        // dead target cancels the hit.
        if (m_TargetTroops == null)
        {
            if (skillTemplate.Touch_Target != 1)
            {
                return;
            }
        }
        else
        {
            if (m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                return;
            }
        }

        // Splash effects are applied first, centred on the current target.
        if (m_TargetTroops != null)
        {
            RangeAttack(skillTemplate);
        }

        if (skillTemplate.Touch_Target == 3)
        {
            // Single-target damage. When BeAttack returns true the pending cast is cancelled and
            // scanning restarts.
            m_TargetTroops.PlayTouchEffect(skillTemplate.GUID);

            if (m_TargetTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplate.GUID, false))
            {
                CancelInvoke("StartCastSkill");
                m_TargetTroops = null;
                StartSeeking();
            }
        }
        else if (skillTemplate.Touch_Target == 1)
        {
            // Heal for the lowest-HP troop. When there is no target, or the target is an attacker,
            // m_TargetTroops is swapped for the lowest-HP troop, healed, then restored from
            // m_LastTargetTroops. With no prior target that restores null.
            if (m_TargetTroops == null)
            {
                m_LastTargetTroops = m_TargetTroops;
                m_TargetTroops = FindLowestHPTroops();
            }

            if (m_TargetTroops != null)
            {
                if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
                {
                    m_LastTargetTroops = m_TargetTroops;
                    m_TargetTroops = FindLowestHPTroops();
                }

                if (m_TargetTroops != null)
                {
                    m_TargetTroops.PlayTouchEffect(skillTemplate.GUID);
                    m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplate.GUID, false);
                }

                m_TargetTroops = m_LastTargetTroops;
            }
        }
        else if (skillTemplate.Touch_Target == 0 || skillTemplate.Touch_Target == 4)
        {
            // Self-targeted skills: 0 heals this troop and 4 makes it invisible. The enemy target
            // is restored afterwards the same way as for heals.
            if (m_TargetTroops == null)
            {
                m_LastTargetTroops = m_TargetTroops;
                m_TargetTroops = this;
            }

            if (m_TargetTroops != null)
            {
                if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
                {
                    m_LastTargetTroops = m_TargetTroops;
                    m_TargetTroops = this;
                }

                if (m_TargetTroops != null)
                {
                    m_TargetTroops.PlayTouchEffect(skillTemplate.GUID);

                    if (skillTemplate.Touch_Target == 0)
                    {
                        m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplate.GUID, false);
                    }
                    else if (skillTemplate.Touch_Target == 4)
                    {
                        m_TargetTroops.SetInvisible(true);
                    }
                }

                m_TargetTroops = m_LastTargetTroops;
            }
        }
        else if (skillTemplate.Touch_Target == 2)
        {
            // Touch_Target 2 only plays the effect on this troop here; its damage comes from
            // RangeAttack.
            PlayTouchEffect(skillTemplate.GUID);
        }
    }

    /// <summary>
    /// Callback after a projectile kills the target: drops the pending cast and rescans.
    /// </summary>
    public void OnProjectileKillTargetTroops()
    {
        CancelInvoke("StartCastSkill");
        m_TargetTroops = null;
        StartSeeking();
    }

    /// <summary>
    /// Applies a skill to every other troop near the main target. Only runs for Touch_Angle in
    /// 1..360 and needs m_TargetTroops set.
    /// </summary>
    private void RangeAttack(S_Skill_Tmp skillTemplete)
    {
        if (skillTemplete.Touch_Angle > 0 && skillTemplete.Touch_Angle <= 360)
        {
            Vector3 scaleOri = m_AttackRangeCollider.transform.localScale;
            // The attack collider is scaled to Touch_Range / 8 so IsTargetInAttackRange measures
            // the skill's radius, e.g. range 40 gives scale 5. It is restored after the loop.
            m_AttackRangeCollider.transform.localScale = new Vector3(skillTemplete.Touch_Range / 8f, skillTemplete.Touch_Range / 8f, 1f);

            // Heal skills (ally or self) sweep the own side's troops, other skills the attackers.
            IReadOnlyList<Troops> offenseTroopsList = (skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
                ? (IReadOnlyList<Troops>)Project2App.instance.combatManager.GetDefenseTroops()
                : Project2App.instance.combatManager.GetOffenseTroops();
            for (int i = 0; i < offenseTroopsList.Count; i++)
            {
                // Excludes the main target, which HitTargetTroops already handles, and inactive or
                // hidden troops.
                if (offenseTroopsList[i].gameObject != null &&
                    offenseTroopsList[i].gameObject != m_TargetTroops.gameObject &&
                    offenseTroopsList[i].gameObject.activeInHierarchy &&
                    offenseTroopsList[i].gameObject.GetComponent<Renderer>().enabled == true)
                {
                    AITroops offenseTroops = offenseTroopsList[i].gameObject.GetComponent<AITroops>();
                    if (AITroops.CheckSkillEffectCitizen(skillTemplete, offenseTroops.m_CitizenTemplete)
                     && IsTargetInAttackRange(offenseTroops))
                    {
                        // A 360° skill hits everyone in range. Otherwise a troop must lie within
                        // half the angle of the main target's direction, e.g. a 90° skill allows
                        // up to 45°.
                        if (skillTemplete.Touch_Angle == 360)
                        {
                            // Touch_Target 3 and 2 deal damage, 1 and 0 heal; 4 has no splash
                            // effect.
                            if (skillTemplete.Touch_Target == 3 && offenseTroopsList[i].gameObject != m_TargetTroops.gameObject)
                            {
                                offenseTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
                            }
                            else
                            {
                                if ((skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0) && offenseTroopsList[i].gameObject != m_TargetTroops.gameObject)
                                {
                                    offenseTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
                                }
                                else if (skillTemplete.Touch_Target == 2)
                                {
                                    offenseTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
                                }
                            }
                        }
                        else
                        {
                            if (AngleBetweenMainAndSecondTarget(m_TargetTroops.gameObject, 55, offenseTroopsList[i].gameObject, 55) < (skillTemplete.Touch_Angle / 2f)) // 兵種效果檢查已處理好
                            {
                                if (skillTemplete.Touch_Target == 3 && offenseTroopsList[i].gameObject != m_TargetTroops.gameObject)
                                {
                                    offenseTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
                                }
                                else
                                {
                                    if ((skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0) && offenseTroopsList[i].gameObject != m_TargetTroops.gameObject)
                                    {
                                        offenseTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
                                    }
                                    else if (skillTemplete.Touch_Target == 2)
                                    {
                                        offenseTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            m_AttackRangeCollider.transform.localScale = scaleOri;
        }
    }

    /// <summary>
    /// Area skill fired from the "deadskill" frame. Making this troop the target centres
    /// RangeAttack on itself and keeps it out of its own splash.
    /// </summary>
    private void DoDeadSkillAttack()
    {
        m_TargetTroops = this;
        PlayTouchEffect(m_SkillHP.GUID);
        RangeAttack(m_SkillHP);
    }
    #endregion

    #region 找夥伴
    /// <summary>
    /// Clears the target and starts a repeating partner scan every 0.1 s, showing the idle pose
    /// while waiting.
    /// </summary>
    private void StartSeekingPartner()
    {
        m_TargetTroops = null;
        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_SeekingPartner;
        CancelInvoke("SeekingPartner");
        InvokeRepeating("SeekingPartner", 0.0001f, 0.1f);
        m_Animator.Stop();
        if (m_PathNodes.Count < 2)
        {
            PlayAnimation(eDirection.DIR_SE, "Idle");
        }
        else
        {
            PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
        }
    }

    /// <summary>
    /// Picks the nearest other ally that is alive, rendered, and either of a different AI type or a
    /// wounded troop of the same type. Despite its name, hpLeftRatio holds the best distance so
    /// far, starting from a large sentinel.
    /// </summary>
    private void SeekingPartner()
    {
        AIDefenseTroops seekingTarget = null;
        float hpLeftRatio = 999999;

        var defenseTroopsList = Project2App.instance.combatManager.GetDefenseTroops();

        for (int i = 0; i < defenseTroopsList.Count; i++)
        {
            if (defenseTroopsList[i].gameObject != null)
            {
                AIDefenseTroops defenseTroops = defenseTroopsList[i].gameObject.GetComponent<AIDefenseTroops>();

                if (defenseTroops != this &&
                    defenseTroops.m_TempCitizenData.hp > 0 &&
                    defenseTroopsList[i].gameObject.GetComponent<Renderer>().enabled == true)
                {
                    if (defenseTroops.m_AIType != m_AIType ||
                        (defenseTroops.m_AIType == m_AIType && defenseTroops.m_TempCitizenData.hp < defenseTroops.m_TempCitizenData.citizenAttr.final.maxHP))
                    {
                        float distance = Vector3.Distance(this.transform.position, defenseTroops.transform.position);
                        if (distance < hpLeftRatio)
                        {
                            hpLeftRatio = distance;
                            seekingTarget = defenseTroops;
                        }
                    }
                }
            }
        }

        if (seekingTarget != null)
        {
            this.transform.DOKill();
            CancelInvoke("SeekingPartner");
            StartMoveToTargetTroops(seekingTarget);
            // Outside replay mode the chosen partner's guid is stored with the time since combat
            // start.
            if (!Project2App.instance.combatManager.IsReplayMode)
            {
                ReplayKeyData replayKeyData = new ReplayKeyData();
                replayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseTroopTargetPartner;
                replayKeyData.guid = m_GUID;
                replayKeyData.targets = new List<int>();
                replayKeyData.targets.Add(seekingTarget.m_GUID);
                Project2App.instance.combatManager.AddReplayKeyData(replayKeyData);
            }
        }
    }

    /// <summary>
    /// Picks the ally in seek range with the lowest HP fraction, e.g. 30/120 = 0.25 beats 60/100 =
    /// 0.6. Starting at 1 means allies at full HP are never chosen. m_TargetTroops is only
    /// overwritten when a candidate is found.
    /// </summary>
    private AIDefenseTroops SeekingBeAssistPartner(bool isExcludeAssist)
    {
        AIDefenseTroops seekingTarget = null;
        float hpLeftRatio = 1f;

        var defenseTroopsList = Project2App.instance.combatManager.GetDefenseTroops();

        for (int i = 0; i < defenseTroopsList.Count; i++)
        {
            if (defenseTroopsList[i].gameObject != null)
            {
                AIDefenseTroops defenseTroops = defenseTroopsList[i].gameObject.GetComponent<AIDefenseTroops>();

                if (defenseTroops != this &&
                    defenseTroops.m_TempCitizenData.hp > 0 &&
                    defenseTroopsList[i].gameObject.GetComponent<Renderer>().enabled == true)
                {
                    // With isExcludeAssist, same-type allies qualify only while wounded; other
                    // types always qualify.
                    if (isExcludeAssist)
                    {
                        if ((defenseTroops.m_AIType != m_AIType ||
                            (defenseTroops.m_AIType == m_AIType && defenseTroops.m_TempCitizenData.hp < defenseTroops.m_TempCitizenData.citizenAttr.final.maxHP)) && IsTargetInSeekRange(defenseTroops))
                        {
                            float hpLeft = (float)defenseTroops.m_TempCitizenData.hp / (float)defenseTroops.m_TempCitizenData.citizenAttr.final.maxHP;
                            if (hpLeft < hpLeftRatio)
                            {
                                hpLeftRatio = hpLeft;
                                seekingTarget = defenseTroops;
                            }
                        }
                    }
                    else
                    {
                        if (IsTargetInSeekRange(defenseTroops))
                        {
                            float hpLeft = (float)defenseTroops.m_TempCitizenData.hp / (float)defenseTroops.m_TempCitizenData.citizenAttr.final.maxHP;
                            if (hpLeft < hpLeftRatio)
                            {
                                hpLeftRatio = hpLeft;
                                seekingTarget = defenseTroops;
                            }
                        }
                    }
                }
            }
        }

        if (seekingTarget != null)
        {
            this.transform.DOKill();
            m_TargetTroops = seekingTarget;
        }

        return seekingTarget;
    }

    /// <summary>
    /// Passes -1 as the partner guid to mark that this troop itself was hit.
    /// </summary>
    protected override void OnBeAttack(ENUM_AttackerType attackerType, int attackerGuid, int skillID)
    {
        // 優化: 防禦方士兵的戰鬥邏輯有點傻
        // 例如正在攻擊A敵人，這時候B敵人過來攻擊我，但i按我的程式會跑去攻擊B，這是很蠢的行為
        if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen && m_TargetTroops != null && attackerGuid == m_TargetTroops.m_GUID)
        {
            return;
        }
        CounterAttackDetermine(attackerType, attackerGuid, -1);
    }

    protected override void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {
        // Runs base death handling first, then records the death for replays when not replaying.
        base.OnDead(attackerType, attackerGUID, skillID);

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            ReplayKeyData replayKeyData = new ReplayKeyData();
            replayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseTroopDead;
            replayKeyData.guid = m_GUID;
            Project2App.instance.combatManager.AddReplayKeyData(replayKeyData);
        }

        this.transform.DOKill();
        // Cancels every pending timer; the Destroy call below is scheduled afterwards so it
        // survives.
        CancelInvoke();

        Stop();
        m_Sprite.color = new Color(1, 1, 1, 0.5f);

        // The death clip faces the target only while attacking another troop. A paused animator is
        // resumed first so the clip can play.
        if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops)
        {
            if (m_TargetTroops == null || m_TargetTroops == this)
            {
                PlayAnimation("Dead");
            }
            else
            {
                PlayAnimation(base.AngleBetweenTargetTroops(), "Dead");
            }
        }
        else if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Pause)
        {
            m_Animator.Resume();
            PlayAnimation("Dead");
        }
        else
        {
            PlayAnimation("Dead");
        }

        // Set after the clip choice, because that choice reads the previous state.
        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Dead;

        BeginShowEnergyAnimation();

        Project2App.instance.combatManager.OnDefenseTroopsDead(m_GUID);
        HideHPBar();
        // Leaves the half-transparent body visible for 3 s before destroying it.
        Invoke("Destroy", 3f);
    }

    /// <summary>
    /// Freezes the troop for duration seconds. It cancels all AI timers and clears the target; a
    /// repeated call restarts both timers from the new duration.
    /// </summary>
    public void Pause(float duration)
    {
        // The tweens are paused here and played again in DePause, so a repeated freeze keeps
        // them paused.
        m_Pause = true;
        this.transform.DOPause();
        m_Animator.Pause();

        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Pause;
        m_TargetTroops = null;
        CancelInvoke("StartCastSkill");
        CancelInvoke("StartAttackTargetTroops");
        CancelInvoke("DoAttackTargetTroops");
        CancelInvoke("Seeking");
        CancelInvoke("SeekingPartner");
        CancelInvoke("BeginMove");
        CancelInvoke("RecallSpriteColorAfterHit");
        CancelInvoke("DePause");
        CancelInvoke("Flash");

        m_Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1f);
        m_FlashIntervalIndex = 0;
        // Flashing fills the last second, e.g. duration 3 flashes from 2 s and unfreezes at 3 s,
        // as the pattern lasts 1 s.
        Invoke("Flash", duration - 1f);
        Invoke("DePause", duration);
    }

    public void DePause()
    {
        m_Pause = false;
        this.transform.DOPlay();
        m_Animator.Resume();

        // Leaving the Pause state first is required, because StartSeeking returns immediately
        // while paused.
        m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking;
        if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            StartSeeking();
        }
        else
        {
            StartSeekingPartner();
        }

        UpdateSpriteColor();
    }

    /// <summary>
    /// Even steps show normal colour and odd steps dark; each step schedules the next with its
    /// interval. When the index reaches the list length, the colour is left normal and the chain
    /// stops.
    /// </summary>
    public void Flash()
    {
        if (m_FlashIntervalIndex == m_FlashIntervals.Count)
        {
            m_Sprite.color = new Color(1f, 1f, 1f, 1f);
            return;
        }
        
        if (m_FlashIntervalIndex % 2 == 0)
        {
            m_Sprite.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            m_Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1f);
        }

        Invoke("Flash", m_FlashIntervals[m_FlashIntervalIndex]);
        m_FlashIntervalIndex++;
    }

    /// <summary>
    /// Drops the target once its polymorph ends and rescans.
    /// </summary>
    public void OnTargetEndPolymorph()
    {
        m_TargetTroops = null;
        StartSeeking();
    }
    #endregion

    #region Redirect to assist partner
    /// <summary>
    /// Redirects to a troop by guid, an enemy or an ally. The matching scan timer is cancelled
    /// first, so an unknown guid leaves the troop without a scan.
    /// </summary>
    public void DetermineNextTarget(bool isEnemy, int guid)
    {
        this.transform.DOKill();

        if (isEnemy)
        {
            CancelInvoke("Seeking");
            AIOffenseTroops aiOffenseTroops = Project2App.instance.combatManager.FindOffenseTroopsAI(guid);
            if (aiOffenseTroops != null)
            {
                StartMoveToTargetTroops(aiOffenseTroops);
            }
        }
        else
        {
            CancelInvoke("SeekingPartner");
            AIDefenseTroops aiDefenseTroops = Project2App.instance.combatManager.FindDefenseTroopsAI(guid);
            if (aiDefenseTroops != null)
            {
                StartMoveToTargetTroops(aiDefenseTroops);
            }
        }
    }
    #endregion

    /// <summary>
    /// A buff may change attack speed, so the pending cast is rescheduled.
    /// </summary>
    protected override void OnBuff(S_Skill_Tmp skillTmp)
    {
        ReCalculateAttackInvokeTime(skillTmp);
    }

    protected override void OnDeBuff(S_Skill_Tmp skillTmp)
    {
        // Resets the smallest-remaining-time tracker to a large value so the next Mathf.Min takes
        // a fresh value, then restarts any walk in progress.
        m_leftTimeInterval = 99999;
        if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint)
        {
            StartMoveToDeployPoint();
        }
        else
        {
            if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops)
            {
                StartMoveToTargetTroops(m_TargetTroops);
            }
        }
    }

    /// <summary>
    /// Reschedules a pending StartCastSkill after an attribute change. It does nothing without a
    /// current skill or a pending cast.
    /// </summary>
    void ReCalculateAttackInvokeTime(S_Skill_Tmp skillTmp)
    {
        if (m_SkillCurrent == null)
        {
            return;
        }

        if (IsInvoking("StartCastSkill"))
        {
            CancelInvoke("StartCastSkill");
            // Remaining wait equals the scheduled interval minus the time since it was set.
            float leftTimeInterval = m_lastAttackTimeInterval - (Time.time - m_lastAttackTime);
            m_leftTimeInterval = Mathf.Min(leftTimeInterval, m_leftTimeInterval);

            // 受到buff效果

            float invokeTime;           // 期待的引發時間
            float delayRate;            // buff產生的作用時間(開始計算正確的時間)
            if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
            {
                //reaction time = base time * (100 / x) --- x為攻擊速度百分比 以100%為基準, 才能正確表示互動過程中的動畫, 特效, 跟跳字反應效果
                invokeTime = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000f * (100f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
                // Scales the remaining wait by new/old interval, e.g. 0.4 s left of 0.6 s with a
                // new 0.3 s interval gives 0.2 s.
                delayRate = leftTimeInterval * (invokeTime / m_lastAttackTimeInterval);
            }
            else
            {
                // With no attack speed, the next cast waits the buff's effect time plus the
                // smallest remaining wait seen.
                invokeTime = (skillTmp.Buff_EffectTime/1000f) + m_leftTimeInterval;
                delayRate = invokeTime;
                Debug.Log("invokeTime: " +  invokeTime);
            }

            Invoke("StartCastSkill", delayRate);
            // Moves m_lastAttackTime back so elapsed time plus the new delay equals the new
            // interval; in the example it becomes 0.1 s ago.
            m_lastAttackTime = Time.time - (invokeTime - delayRate);
            m_lastAttackTimeInterval = invokeTime;
        }
        else
        {
            Debug.Log("ReCalculateAttackInvokeTime: StartCastSkill not invoking");
        }
    }

    #region Level Info UI
    /// <summary>
    /// Destroys the level widget and drops the references to its parts.
    /// </summary>
    public void CloseLevelInfoUI()
    {
        m_StarLevelIcon = null;
        m_LevelText = null;
        GameObject.Destroy(m_LevelInfo);
    }
    #endregion

    #region Energy Animation
    public void BeginShowEnergyAnimation()
    {
        // The loop runs once, so one icon is scheduled with no delay; each further iteration would
        // add 0.12 s.
        for (int i = 0; i < 1; i++)
        {
            float delayTime = i * 0.12f;
            Invoke("ShowEnergyAnimation", delayTime);
        }
    }

    private void ShowEnergyAnimation()
    {
        GameObject gameObject = Object.Instantiate(Singleton<PrefabManager>.instance.Load("Prefabs/Effect/ArmyEnergy_PL"));
        // Spawns the icon 55 units above the sprite's mid-height. Random.Range with ints jitters x
        // and y by -20..19, then y is raised by 20 more.
        Vector3 pos = new Vector3(this.transform.position.x, this.transform.position.y + this.GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y / 2f + 55f, -100);
        pos.x += Random.Range(-20, 20);
        pos.y += Random.Range(-20, 20);
        pos.y += 20;
        gameObject.transform.position = pos;
        // The icon flies toward the HUD energy text and passes the manager's AddOneEnergyPoint as
        // its callback.
        gameObject.GetComponent<ResourceIconAnimator>().Init(GUIHUDFight.instance.m_EnergyText.transform, 660f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_3, Project2App.instance.combatManager.AddOneEnergyPoint, false);
        gameObject.SetActive(true);
    }
    #endregion

    #region 協助邏輯
    protected override void PartnerBeAttack(int partnerGuid, ENUM_AttackerType attackerType, int attackerGuid)
    {
        // 優化: 防禦方士兵的戰鬥邏輯有點傻
        // 例如正在攻擊A敵人，這時候B敵人過來攻擊我，但i按我的程式會跑去攻擊B，這是很蠢的行為
        if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen && m_TargetTroops != null && attackerGuid == m_TargetTroops.m_GUID)
        {
            return;
        }
        CounterAttackDetermine(attackerType, attackerGuid, partnerGuid);
    }

    /// <summary>
    /// Decides whether to retarget toward whoever hit this troop or an ally, and returns true when
    /// it does. Only reacts while walking to the deploy point or scanning, never mid-attack or
    /// mid-chase.
    /// </summary>
    private bool CounterAttackDetermine(ENUM_AttackerType attackerType, int attackerGuid, int partnerGuid)
    {
        //夥伴的話要判斷一下該夥伴是否活著
        if (partnerGuid != -1 && Project2App.instance.combatManager.FindDefenseTroops(partnerGuid) == null)
        {
            return false;
        }

        if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint || m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking)
        {
            if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
            {
                // 找出攻擊者
                OffenseTroops offenseTroops = Project2App.instance.combatManager.FindOffenseTroops(attackerGuid);
                if (offenseTroops == null)
                {
                    return false;
                }

                AIOffenseTroops aiOffenseTroops = offenseTroops.gameObject.GetComponent<AIOffenseTroops>();
                if (aiOffenseTroops == null)
                {
                    return false;
                }

                // Applies the same air-target rule as Seeking.
                if (m_CitizenTemplete.FlyTarget == 0 && aiOffenseTroops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air && aiOffenseTroops.m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
                {
                    return false;
                }

                // 成功幫忙
                if (partnerGuid != -1)
                {
                    // Helping an ally needs the ally in seek range and the attacker not too far. A
                    // self-defence reaction only needs the attacker not too far.
                    if (IsTargetInSeekRange(Project2App.instance.combatManager.FindDefenseTroopsAI(partnerGuid)) && !IsEnemyToFar(aiOffenseTroops))
                    {
                        this.transform.DOKill();
                        CancelInvoke("BeginMove");
                        m_TargetTroops = null;
                        StartMoveToTargetTroops(aiOffenseTroops);
                        return true;
                    }
                }
                else
                {
                    if (!IsEnemyToFar(aiOffenseTroops))
                    {
                        this.transform.DOKill();
                        CancelInvoke("BeginMove");
                        m_TargetTroops = null;
                        StartMoveToTargetTroops(aiOffenseTroops);
                        return true;
                    }
                }
            }
        }

        return false;
    }
    #endregion

    #region 處理夥伴已死亡不驚訝
    /// <summary>
    /// Any attacker's death makes an attacking or chasing troop cancel its cast and rescan, whether
    /// or not it was this troop's target.
    /// </summary>
    public void OnOffenseTroopsDead()
    {
        switch (m_State)
        {
            case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops:
            case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops:
                CancelInvoke("StartCastSkill");
                m_TargetTroops = null;
                StartSeeking();
                break;
        }
    }
    #endregion

    /// <summary>
    /// Reports the moving aim position while walking to the deploy point or a target, and the
    /// standing one otherwise.
    /// </summary>
    public override Vector3 GetBeAimPos(bool moving)
    {
        if (m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint ||
            m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops)
        {
            return base.GetBeAimPos(true);
        }

        return base.GetBeAimPos(false);
    }

    /// <summary>
    /// Forces death: HP is set to 0 and OnDead runs with a Player attacker and -1 for both guid and
    /// skill.
    /// </summary>
    public void Kill()
    {
        m_TempCitizenData.hp = 0;
        OnDead(ENUM_AttackerType.ENUM_AttackerType_Player, -1, -1);
    }
}
