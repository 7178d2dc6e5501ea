/*
 * Drives one combat unit in a two-sided battle, on a state machine of Unity Invoke timers, tweens
 * and sprite animation events. After Init and InitPosition the unit stays hidden until
 * BeginCombat. From then on it repeatedly seeks the nearest reachable target by A* path length,
 * moves until the target is in range, then charges, strikes and waits a cooldown scaled by attack
 * speed. Assist units instead pick wounded allies and heal them. Before each step the target is
 * checked again, and the unit goes back to seeking whenever the target is gone, dead or invisible.
 * Buffs and debuffs reschedule the pending cast, and death cancels every timer and reports to the
 * battle manager.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Robot;

public class AIPKTroops : AITroops
{
    /// <summary>
    /// Current phase of the state machine; Update, ReachDestination, the animation hit and fire
    /// events and OnDead all branch on it, and StartSeeking does nothing once it is Dead or Pause.
    /// </summary>
    public ENUM_PKTroopsState m_State{get; protected set;}
    public Troops m_TroopsData{get; private set;}
    /// <summary>
    /// Set to true only by BeginCombat; Seeking on the other side skips units where this is still
    /// false, so units that were placed but not yet sent cannot be targeted.
    /// </summary>
    private bool m_BeSent;
    /// <summary>
    /// Full cooldown between casts, as last computed from attack speed; ReCalculateAttackInvokeTime
    /// uses it as the base of a ratio when attack speed changes part way through a cooldown.
    /// </summary>
    private float m_lastFullAttackInterval;
    public bool IsBeSent { get { return m_BeSent; } }

    public void Init(ENUM_SIDE side, int guid, Troops troopsData, int troopsID)
    {
        m_Side = side;
        m_TroopsID = troopsID;
        m_BeSent = false;
        m_TroopsData = troopsData;
        m_IsPKTroops = true;
        C_RoleDataEx roleData = null;
        // Defense units read their citizen data from the battle manager's defense role data, and
        // offense units read it from the local role system.
        if (side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            roleData = Project2App.instance.pkManager.DefenseSideRoleData;
        }
        else
        {
            roleData = Project2App.instance.roleSystem.GetRoleData();
        }
        m_CitizenData = roleData.citizenData[guid];
        if (m_CitizenData == null)
        {
            Debug.LogError("m_CitizenData == null");
            return;
        }
        
        roleData.SetCitizenAttr(guid, false);
		m_TempCitizenData = roleData.tempCitizenData[guid];
		if (m_TempCitizenData == null)
		{
			Debug.LogError("m_TempCitizenData == null");
			return;
		}
		// Frames tagged "hit", "fire" or "deadskill" in any clip reach AnimationEventHandler
		// through this subscription; it must exist before combat or strikes would never land.
		GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered += AnimationEventHandler;
        Init(guid, troopsID);
        m_UIIFFGraphic = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Agent/TroopsIFF");
        m_UIIFFGraphic.transform.parent = transform;
        // An Assist type that the base Init has already set is kept; any other type becomes Troop.
        if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            m_AIType = ENUM_AIType.ENUM_AIType_Troop;
        }
        // Defense units also swap the HP bar foreground to the enemy sprite, so each side can be
        // told apart.
        if (side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            m_UIIFFGraphic.GetComponent<tk2dSprite>().SetSprite("IFFDefense");
            gameObject.transform.Find("HPBar/Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>().SetSprite("HPBar_Foreground_Enemy");
        }
        else
        {
            m_UIIFFGraphic.GetComponent<tk2dSprite>().SetSprite("IFFOffense");
        }
    }

    public bool InitPosition(int x, int y)
    {
        if(!base.InitPosition(x,y))
        {
            return false;
        }

        // The unit and its IFF marker stay invisible after placement; BeginCombat turns both
        // renderers back on.
        gameObject.GetComponent<Renderer>().enabled = false;
        m_UIIFFGraphic.GetComponent<Renderer>().enabled = false;
        if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            m_Animator.Play("Idle-BR");
        }
        else
        {
            m_Animator.Play("Idle-UL");
        }
        return true;
    }

    void Update()
    {

        // Only the moving phase needs a per-frame check; every other phase moves forward through
        // Invoke timers and animation events.
        switch(m_State)
        {
            case ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops:
                // Non-assist units give up on invisible targets, but assist units only check
                // whether the target is null or dead, so they keep following an invisible ally.
                if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
                {
                    if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible == true)
                    {
                        m_TargetTroops = null;
                        StartSeeking();
                        return;
                    }
                }
                else
                {
                    if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
                    {
                        StartSeekingPartner();
                        return;
                    }
                }
                if(IsTargetInAttackRange())
                {
                    // Killing the tweens and the pending BeginMove invoke stops movement at once,
                    // so the unit does not keep sliding while it attacks.
                    transform.DOKill();
                    CancelInvoke("BeginMove");
                    BeforeAttackTargetTroops();
                }
                else
                {
                    // If the unit is out of range and has stopped, for example because its target
                    // moved after the path was computed, a new path toward the target is
                    // requested.
                    if(m_Idle == true)
                    {
                        StartMoveToTargetTroops(m_TargetTroops);
                    }
                }
                break;
            default:break;
        }
    }

    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        // Clip names end in a two-character direction suffix, as in "Idle-BR"; stripping it turns
        // "Skill1-UL" into "Skill1-", which HitTargetTroops maps to a skill.
        string eventInfo = clip.GetFrame(frameNum).eventInfo;
        if(eventInfo == "hit")
        {
            // Hit and fire frames count only while attacking, so a clip still playing after a
            // retarget or a pause deals no damage.
            if(m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops)
            {
                HitTargetTroops(clip.name.Substring(0, clip.name.Length-2));
            }
        }
        else if(eventInfo == "fire")
        {
            if(m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops)
            {            
                FireProjectile(false, null);
            }
        }
        else if(eventInfo == "deadskill")
        {
            DoDeadSkillAttack();
        }
    }

    public void BeginCombat()
    {
        gameObject.GetComponent<Renderer>().enabled = true;
        m_UIIFFGraphic.GetComponent<Renderer>().enabled = true;
        if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {
            StartSeeking();
        }
        else
        {
            StartSeekingPartner();
        }
        // Set after the search starts; the flag only affects how enemies see this unit.
        m_BeSent = true;
    }

    protected void StartMoveToTargetTroops(AITroops targetTroops)
    {
        m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops;
        // The state is set before the base move starts, so Update begins its per-frame range
        // checks right away.
        base.StartMoveToTargetTroops(targetTroops);
    }

    protected override void ReachDestination()
    {
        switch(m_State)
        {
            // Arriving at the end of a path while still chasing simply plans again toward the
            // target's current cell; this keeps tracking a target that moves.
            case ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops:
                StartMoveToTargetTroops(m_TargetTroops);
                break;
			default:break;
		}
    }

    private void StartSeeking()
    {
        if(m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_Dead || m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_Pause)
        {
            return;
        }

        m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_Seeking;
		// Any earlier repeating Seeking is cancelled first, so repeated calls never stack several
		// 0.05 s timers.
		CancelInvoke("Seeking");
        InvokeRepeating("Seeking", 0.05f, 0.05f);
        // With fewer than two path nodes there is no last step to face along, so the unit faces
        // its side's default direction; otherwise it faces the direction of the second-to-last
        // node.
        if(m_PathNodes.Count < 2)
        {
            if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                PlayAnimation(eDirection.DIR_SE, "Idle");
            }
            else
            {
                PlayAnimation(eDirection.DIR_NW, "Idle");
            }
        }
        else
        {
            PlayAnimation(m_PathNodes[m_PathNodes.Count-2].dir, "Idle");
        }
    }

    private void Seeking()
    {
        List<Troops> enemyTroops = null;
        if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            enemyTroops = Project2App.instance.pkManager.OffenseTroops;
        }
        else if(m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            enemyTroops = Project2App.instance.pkManager.DefenseTroops;
        }

        AIPKTroops targetTroops = null;
        // Path lengths are node counts minus one; 999999 works as an upper bound, so the first
        // reachable enemy always wins the first comparison.
        int minMoveDistance = 999999;
        for(int i=0; i<enemyTroops.Count; i++)
        {
            if(enemyTroops[i].gameObject == null)
            {
                continue;
            }
            AIPKTroops aiTroops = enemyTroops[i].gameObject.GetComponent<AIPKTroops>();
            if(aiTroops.IsBeSent == false || aiTroops.m_TempCitizenData.hp <= 0 || aiTroops.Invisible == true)
            {
                continue;
            }
            bool isTarget = true;
            // When FlyTarget is 0 the unit can only hit ground targets, so Air-form enemies are
            // never chosen.
            if(m_CitizenTemplete.FlyTarget == 0)// 0 - Street
            {
                if(aiTroops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
                {
                    isTarget = false;
                }
            }

            if(isTarget == false)
            {
                continue;
            }
            else if(Project2App.instance.pkManager.AStarFindPath(m_X, m_Y, aiTroops.m_X, aiTroops.m_Y) == false)
            {
                continue;
            }
            else
            {
                int dis = Project2App.instance.pkManager.GetAStarPath().Count-1;
                // Strict less-than keeps the earliest of equally distant enemies; for example,
                // paths of 6, 4 and 4 nodes pick the second enemy, at distance 3.
                if(dis < minMoveDistance)
                {
                    minMoveDistance = dis;
                    targetTroops = aiTroops;
                }
                continue;
            }
        }
        
        // If no enemy is reachable, the repeating timer keeps running and tries again in 0.05 s.
        if(targetTroops != null)
        {
            transform.DOKill();
            CancelInvoke("Seeking");
            StartMoveToTargetTroops(targetTroops);
        }
    }

    protected override void BeforeAttackTargetTroops()
    {
        if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                m_TargetTroops = null;
                StartSeekingPartner();
                return;
            }
        }
        else
        {
            if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible == true)
            {
                m_TargetTroops = null;
                StartSeeking();
                return;
            }
        }

        m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops;
        base.BeforeAttackTargetTroops();

        // The 0.1 s delay lets the base pre-attack step finish before the first skill is chosen.
        Invoke("StartCastSkill", 0.1f);
    }

    protected void StartCastSkill()
    {
        if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            // Assist units choose the lowest-HP ally in seek range again before each cast, so
            // healing moves to whoever is most hurt.
            SeekingBeAssistPartner(false);
            if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                StartSeekingPartner();
                return;
            }
            else if(IsTargetInAttackRange() == false)
            {
                StartMoveToTargetTroops(m_TargetTroops);
                return;
            }
        }
        else
        {
            if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible == true)
            {
                m_TargetTroops = null;
                StartSeeking();
                return;
            }
        }

        int skillID = DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Citizen);
        m_SkillCurrent = GameDataDB.SkillDB.GetData(skillID);
        if(m_SkillCurrent == null)
        {
            Debug.LogError("m_SkillCurrent  == null");
            return;
        }

        // Skills with Touch_Target 0 (self heal) or 4 (self invisibility) point m_TargetTroops at
        // this unit, and the real target is kept in m_LastTargetTroops so that HitTargetTroops can
        // restore it.
        if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
        {// if not a assist factory
            if(m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
            {// support attack, it is self attack actully
			    m_LastTargetTroops = m_TargetTroops;
                m_TargetTroops = this;
            }
        }
        else
        {// if is a assist factory
            if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
            {
                // An assist whose target has full HP does not cast; it ends the round, which
                // schedules the next cast, and looks for a wounded partner that is not another
                // assist.
                if(m_TargetTroops.m_TempCitizenData.hp >= m_TargetTroops.m_TempCitizenData.citizenAttr.final.maxHP)
                {// do not let target blood max
                    EndAttackTargetTroops();
                    SeekingBeAssistPartner(true);
                    return;
                }
            }
        }

        // Spell_DelayTime is in milliseconds; a value of 1500 plays the charge animation and
        // effect, then strikes 1.5 s later, and 0 strikes on the next possible Invoke without a
        // charge.
        if(m_SkillCurrent.Spell_DelayTime > 0)
        {
            PlayAnimation(AngleBetweenTargetTroops(),"Charge");
            PlayChargeEffect();
        }
        Invoke("StartAttackTargetTroops",(float)(m_SkillCurrent.Spell_DelayTime/1000f));
    }

    private void StartAttackTargetTroops()
    {
        // The target is checked again after the charge delay, since it may have died or vanished
        // while the unit was charging.
        if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
        {
            if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
            {
                m_TargetTroops = null;
                StartSeekingPartner();
                return;
            }
        }
        else
        {
            if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible == true)
            {
                m_TargetTroops = null;
                StartSeeking();
                return;
            }
        }

        DoAttackTargetTroops();
    }

    /// <summary>
    /// Runs once per repeat: each call performs one base attack, and the skill's Touch_AttackCount
    /// decides how many repeats make up one round.
    /// </summary>
    protected void DoAttackTargetTroops()
    {
        if(m_TargetTroops == null)
        {
            m_RepeatAttackCount = 0;
            EndAttackTargetTroops();
            return;
        }
        base.DoAttackTargetTroops();

        m_RepeatAttackCount ++;
        // For example, Touch_AttackCount 3 and Touch_AttackDelay 200 give strikes at 0, 0.2 and
        // 0.4 s, and the round ends after the third.
        if(m_RepeatAttackCount >= m_SkillCurrent.Touch_AttackCount)
        {
            m_RepeatAttackCount = 0;
            EndAttackTargetTroops();
        }
        else
        {
            Invoke("DoAttackTargetTroops", (float)(m_SkillCurrent.Touch_AttackDelay/1000f));
        }
    }

    private void EndAttackTargetTroops()
    {
        // The counter goes up even when the target is gone, so every finished or aborted round is
        // counted.
        m_AttackCounter++;
        if(m_TargetTroops == null)
        {
            return;
        }

        // Only enemy-targeted skills (Touch_Target 3) chase a target that has gone out of range;
        // other skill types stay put and cool down.
        if(IsTargetInAttackRange() == false && m_SkillCurrent.Touch_Target == 3)
        {// enemy
            StartMoveToTargetTroops(m_TargetTroops);
        }
        else
        {
            float duration;
            // Attack speed 100 is the baseline: Touch_AttackDelay 500 and Touch_AttackCount 2 give
            // 1.0 s, so speed 200 gives 0.5 s and speed 50 gives 2.0 s; a speed of 0 or less falls
            // back to the unscaled time.
            if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
            {
                duration = (float)(m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f) * (100 / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
            }
            else
            {
                duration = (float)(m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f);
            }
            
            // Any pending cast is replaced, so only one StartCastSkill timer is ever waiting.
            CancelInvoke("StartCastSkill");
            Invoke("StartCastSkill", duration);
            // The start time and length of the cooldown are recorded so that
            // ReCalculateAttackInvokeTime can work out how much of it is left.
            m_lastAttackTime = Time.time;
            m_lastAttackTimeInterval = duration;
            m_lastFullAttackInterval = duration;
        }
    }
    /// <summary>
    /// Used when a projectile kills the target, so the unit retargets at once instead of waiting
    /// for its next cast.
    /// </summary>
    public void OnProjectileKillTargetTroops()
    {
        CancelInvoke("StartCastSkill");
        m_TargetTroops = null;
        StartSeeking();
    }
    private void HitTargetTroops(string clipName)
    {
        S_Skill_Tmp skillTemplete = null;
        // Maps a direction-free clip prefix to its skill: Attack to the normal skill, Skill1 to
        // the probability skill and Skill2 to the HP skill.
        switch(clipName)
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

        // The splash part lands first and leaves out the main target, which is handled below.
        if(m_TargetTroops != null)
        {
            RangeAttack(skillTemplete);
        }

        // If the main target is already gone or dead, a specified-ally skill only restores the
        // real target that was set aside before; no single-target effect is applied.
        if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
        {            
            if(skillTemplete.Touch_Target == 1)
            {// specified ally
                m_TargetTroops = m_LastTargetTroops;
                return;
            }
            else
            {
                return;
            }
        }


        if(skillTemplete.Touch_Target == 3)
        {//enemy
            m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
            // A true result from BeAttack makes the unit drop the target, cancel the pending cast
            // and start seeking again.
            if(m_TargetTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false, 1.0f) == true)
            {
                CancelInvoke("StartCastSkill");
                m_TargetTroops = null;
                StartSeeking();
            }
        }
        else if(m_TargetTroops != null && skillTemplete.Touch_Target == 1)
        {// specified ally
            // A specified-ally skill whose target is on the other side has no effect and clears
            // the target.
            if(m_TargetTroops.m_Side != m_Side)
            {
                m_TargetTroops = null;
                return;
            }
            if(m_TargetTroops != null)
            {
                m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
                m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false);
            }
            // After a heal the target goes back to the one saved earlier, so the next cast aims at
            // the real target again.
            m_TargetTroops = m_LastTargetTroops;
        }
        else if(skillTemplete.Touch_Target == 0 || skillTemplete.Touch_Target == 4)
        {//self
            // StartCastSkill may already have pointed the target at this unit; only when it has
            // not is the real target saved here first.
            if (m_TargetTroops != this)
            {//the first frame
                m_LastTargetTroops = m_TargetTroops;
                m_TargetTroops = this;
            }
            m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
            if(skillTemplete.Touch_Target == 0)
            {
                m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false);
            }
            else if(skillTemplete.Touch_Target == 4)
            {
                m_TargetTroops.SetInvisible(true);
            }
            // The saved target is restored after a self heal or self invisibility, so self skills
            // never leave the unit aiming at itself.
            m_TargetTroops = m_LastTargetTroops;
        }
    }

    private void RangeAttack(S_Skill_Tmp skillTemplete)
    {
        // Only Touch_Angle values from 1 to 360 cause splash; 0 or less, or more than 360, means a
        // single-target skill.
        if(skillTemplete.Touch_Angle <= 0 || skillTemplete.Touch_Angle > 360)
        {
            return;
        }

        Vector3 oldScale = m_AttackRangeCollider.transform.localScale;
        // The range collider is scaled to Touch_Range / 8 for the checks in this loop and put back
        // at the end; for example, Touch_Range 16 gives a scale of 2.
        m_AttackRangeCollider.transform.localScale = new Vector3(skillTemplete.Touch_Range / 8f, skillTemplete.Touch_Range / 8f, 1);
        List<Troops> troopsList = null;
        // Heal skills (ally or self) use the own side's list; other skills use the enemy list.
        bool isHealSkill = skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0;
        if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            troopsList = isHealSkill ? Project2App.instance.pkManager.DefenseTroops : Project2App.instance.pkManager.OffenseTroops;
        }
        else if(m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            troopsList = isHealSkill ? Project2App.instance.pkManager.OffenseTroops : Project2App.instance.pkManager.DefenseTroops;
        }

        for(int i=0; i<troopsList.Count; i++)
        {
            // The main target is skipped, so HitTargetTroops alone applies the single-target
            // effect to it.
            if(troopsList[i].gameObject == null || troopsList[i].gameObject == m_TargetTroops.gameObject)
            {
                continue;
            }
            AIPKTroops aiTroops = troopsList[i].gameObject.GetComponent<AIPKTroops>();
            if(aiTroops.m_TempCitizenData.hp <= 0)
            {
                continue;
            }
            if(CheckSkillEffectCitizen(skillTemplete, aiTroops.m_CitizenTemplete) == false)
            {
                continue;
            }
            if(IsTargetInAttackRange(aiTroops) == false)
            {
                continue;
            }
            // A 360 angle affects every qualifying unit in range; Touch_Target 2 damages them and
            // Touch_Target 0 or 1 heals them.
            if(skillTemplete.Touch_Angle == 360)
            {//all range
                if(skillTemplete.Touch_Target == 3 && troopsList[i].gameObject != m_TargetTroops.gameObject)
                {
                    aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen,m_GUID,skillTemplete.GUID, true, 1.0f);
                }
                else if(skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
                {
                    if(troopsList[i].gameObject != m_TargetTroops.gameObject)
                    {
                        aiTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen,m_GUID,skillTemplete.GUID,true);
                    }
                }
                else if(skillTemplete.Touch_Target == 2)
                {// range
                    aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen,m_GUID,skillTemplete.GUID, true, 1.0f);
                }
            }
            else 
            {
                float angle = 0;
                // In narrower cones a unit is hit when its angle from the main target is below
                // half of Touch_Angle; for example, Touch_Angle 90 takes in units up to 45 degrees
                // off.
                angle = AngleBetweenMainAndSecondTarget(m_TargetTroops.gameObject, 55, troopsList[i].gameObject, 55);
                if(angle < skillTemplete.Touch_Angle/2f)
                {
                    if(skillTemplete.Touch_Target == 3 && troopsList[i].gameObject != m_TargetTroops.gameObject)
                    {
                        aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen,m_GUID,skillTemplete.GUID, true, 1.0f);
                    }
                    else if(skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
                    {
                        if(troopsList[i].gameObject != m_TargetTroops.gameObject)
                        {
                            aiTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen,m_GUID,skillTemplete.GUID, true);
                        }
                    }
                    else if(skillTemplete.Touch_Target == 2)
                    {// range
                        aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen,m_GUID,skillTemplete.GUID, true, 1.0f);
                    }
                }
            }
        }
        m_AttackRangeCollider.transform.localScale = oldScale;
    }

    /// <summary>
    /// Centers the HP skill on this unit itself, so the death burst strikes whoever is around the
    /// dying unit.
    /// </summary>
    private void DoDeadSkillAttack()
    {
        m_TargetTroops = this;
        PlayTouchEffect(m_SkillHP.GUID);
        RangeAttack(m_SkillHP);
    }

    private void StartSeekingPartner()
    {
        m_TargetTroops = null;
        m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_SeekingPartner;
		CancelInvoke("SeekingPartner");
        // The first tick runs almost at once, then every 0.1 s until a partner is found.
        InvokeRepeating("SeekingPartner", 0.0001f, 0.1f);
        m_Animator.Stop();
        if(m_PathNodes.Count < 2)
        {
            if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                PlayAnimation(eDirection.DIR_SE, "Idle");
            }
            else
            {
                PlayAnimation(eDirection.DIR_NW, "Idle");
            }
        }
        else
        {
            PlayAnimation(m_PathNodes[m_PathNodes.Count-2].dir, "Idle");
        }
    }

    /// <summary>
    /// Despite its name, enemyTroops holds this unit's own side here; the nearest living ally by
    /// path length is chosen, leaving out itself and units of the same AI type, so assists never
    /// pair with each other.
    /// </summary>
    private void SeekingPartner()
    {
        List<Troops> enemyTroops = null;
        if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            enemyTroops = Project2App.instance.pkManager.DefenseTroops;
        }
        else if(m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            enemyTroops = Project2App.instance.pkManager.OffenseTroops;
        }

        AIPKTroops targetTroops = null;
        int minMoveDistance = 999999;
        for(int i=0; i<enemyTroops.Count; i++)
        {
            if(enemyTroops[i].gameObject == null)
            {
                continue;
            }
            AIPKTroops aiTroops = enemyTroops[i].gameObject.GetComponent<AIPKTroops>();
            if(aiTroops == this)
            {
                continue;
            }
            else if(aiTroops.m_TempCitizenData.hp <= 0 || aiTroops.m_AIType == m_AIType)
            {
                continue;
            }
            else if(Project2App.instance.pkManager.AStarFindPath(m_X, m_Y, aiTroops.m_X, aiTroops.m_Y) == false)
            {
                continue;
            }
            else
            {
                int dis = Project2App.instance.pkManager.GetAStarPath().Count-1;
                if(dis < minMoveDistance)
                {
                    minMoveDistance = dis;
                    targetTroops = aiTroops;
                }
            }
        }
        
        if(targetTroops != null)
        {
            transform.DOKill();
            CancelInvoke("SeekingPartner");
            StartMoveToTargetTroops(targetTroops);
        }
    }

    /// <summary>
    /// Returns the ally in seek range with the lowest HP ratio, and also sets it as the target; for
    /// example, 30/100 at 0.3 beats 50/100 at 0.5.
    /// </summary>
    private AIPKTroops SeekingBeAssistPartner(bool isExcludeAssist)
    {
        List<Troops> enemyTroops = null;
        if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            enemyTroops = Project2App.instance.pkManager.DefenseTroops;
        }
        else if(m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            enemyTroops = Project2App.instance.pkManager.OffenseTroops;
        }

        AIPKTroops targetTroops = null;
        // The bound of 1.0 with a strict less-than means allies at full HP are never chosen; when
        // all are full the result is null and the target is left as it was.
        float minHpPercent = 1.0f;
        for(int i=0; i<enemyTroops.Count; i++)
        {
            if(enemyTroops[i].gameObject == null)
            {
                continue;
            }
            AIPKTroops aiTroops = enemyTroops[i].gameObject.GetComponent<AIPKTroops>();
            if(aiTroops == this || aiTroops.m_TempCitizenData.hp <= 0)
            {
                continue;
            }
            else if(isExcludeAssist == true && aiTroops.m_AIType == m_AIType)
            {// if require exclude starter
                continue;
            }
            float aiHP = aiTroops.m_TempCitizenData.hp;
            float aiMAXHP = (float)aiTroops.m_TempCitizenData.citizenAttr.final.maxHP;
            float lastPercent = aiHP / aiMAXHP;
            if(lastPercent < minHpPercent)
            {
                if(IsTargetInSeekRange(aiTroops))
                {
                    minHpPercent = lastPercent;
                    targetTroops = aiTroops;
                }
            }
        }
        if(targetTroops != null)
        {
            transform.DOKill();
            m_TargetTroops = targetTroops;
        }

        return targetTroops;
    }

    protected override void OnBeAttack(ENUM_AttackerType attackerType, int attackerGuid, int skillID)
    {
    }

    protected override void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {
        base.OnDead(attackerType, attackerGUID, skillID);
        transform.DOKill();
        // Cancelling every invoke here stops any pending seek, cast or strike from running after
        // death; only the Destroy invoke below is scheduled after it.
        CancelInvoke();

        Stop();
        m_Sprite.color = new Color(1, 1, 1, 0.5f);
        // A unit that dies while attacking another unit plays its death clip facing that target;
        // otherwise the clip plays without a direction.
        if(m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops)
        {
            if(m_TargetTroops == null || m_TargetTroops == this)
            {
                PlayAnimation("Dead");
            }
            else
            {
                PlayAnimation(AngleBetweenTargetTroops(), "Dead");
            }
        }
        else if(m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_Pause)
        {
            // A paused animator has to resume first, or the death clip would not play.
            m_Animator.Resume();
            PlayAnimation("Dead");
        }
        else
        {
            PlayAnimation("Dead");
        }

        // Once the state is Dead, StartSeeking ignores later calls, and the unit is reported to
        // the manager list for its own side.
        m_State = ENUM_PKTroopsState.ENUM_PKTroopsState_Dead;
        if(m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            Project2App.instance.pkManager.OnDefenseTroopsDead(m_GUID);
        }
        else
        {
            Project2App.instance.pkManager.OnOffenseTroopsDead(m_GUID);
        }

        HideHPBar();
        // The body stays on the field, half transparent, for 3 s before Destroy runs.
        Invoke("Destroy", 3.0f);
    }

    protected override void OnBuff(S_Skill_Tmp skillTmp)
    {
        ReCalculateAttackInvokeTime(skillTmp);
    }

    protected override void OnDeBuff(S_Skill_Tmp skillTmp)
    {
        // 99999 works as an upper bound, so the next Mathf.Min in ReCalculateAttackInvokeTime
        // takes the real time left.
        m_leftTimeInterval = 99999;
        // A moving unit plans its path again, so a debuff that changes movement takes effect at
        // once.
        if(m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops)
        {
            StartMoveToTargetTroops(m_TargetTroops);
        }
    }

    private void ReCalculateAttackInvokeTime(S_Skill_Tmp skillTmp)
    {
        if (m_SkillCurrent == null)
        {
            return;
        }
        // Only a cooldown that is still pending is rescheduled; otherwise the next
        // EndAttackTargetTroops will use the new attack speed anyway.
        if (IsInvoking("StartCastSkill"))
        {
            CancelInvoke("StartCastSkill");
            // Time left is the recorded interval minus the time since it started; for example, 1.0
            // s scheduled 0.6 s ago leaves 0.4 s.
            float leftTimeInterval = m_lastAttackTimeInterval - (Time.time - m_lastAttackTime);
            m_leftTimeInterval = Mathf.Min(leftTimeInterval, m_leftTimeInterval);
            float invokeTimeInterval;
            float newAttackInterval;
            if(m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
            {
                // The rest of the cooldown is scaled by the change in full cooldown: with 0.4 s
                // left, attack speed rising from 100 to 200 shrinks the full cooldown from 1.0 s
                // to 0.5 s, a ratio of 0.5, so 0.2 s remain.
                invokeTimeInterval = (float)(m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f) * (100 / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
                float oldCastTimeInterval = leftTimeInterval;
                float percent = invokeTimeInterval / m_lastFullAttackInterval;
                newAttackInterval = oldCastTimeInterval * percent;
                m_lastFullAttackInterval = invokeTimeInterval;
            }
            else
            {
                // With no positive attack speed the cast is pushed back by the buff's duration:
                // Buff_EffectTime 2000 and 0.3 s left give 2.3 s.
                invokeTimeInterval = (float)skillTmp.Buff_EffectTime / (float)1000 + m_leftTimeInterval;
                newAttackInterval = invokeTimeInterval;
                Debug.Log("invokeTime: " + newAttackInterval);
            }
            Invoke("StartCastSkill", newAttackInterval);
            
            // Saving the new schedule lets another buff during the same cooldown work from the
            // updated time left.
            m_lastAttackTime = Time.time;
            m_lastAttackTimeInterval = newAttackInterval;
        }
        else
        {
            Debug.Log("ReCalculateAttackInvokeTime: StartCastSkill not invoking");
        }
    }

    /// <summary>
    /// Only the attacking and moving states hold a target, so only they drop it and start seeking
    /// again; seeking, partner-seeking, paused and dead units ignore this call.
    /// </summary>
    public void OnEnemyTroopsDead()
    {
        switch(m_State)
        {
            case ENUM_PKTroopsState.ENUM_PKTroopsState_AttackTargetTroops:
                CancelInvoke("StartCastSkill");
                m_TargetTroops = null;
                StartSeeking();
                break;
            case ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops:
                CancelInvoke("StartCastSkill");
                m_TargetTroops = null;
                StartSeeking();
                break;
            default:
                break;
        }
    }
}
/// <summary>
/// Plain data holder that pairs a citizen GUID with an attack position value.
/// </summary>
public class S_PKAtkCitizen
{
    public int citizenGUID;
    public int atkPos;
}
