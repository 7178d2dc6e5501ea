/*
 * Runs a tower's chained attack. Fire starts every child bolt at the first target, and when the
 * last bolt reports back that target is hit. The attack then hops from troop to troop until
 * Summon_Count hops are made or no target is left. Each hop spawns a chain bolt whose end calls
 * OnChainStep, so hits and hops alternate through callbacks. In live play each hop picks the
 * nearest troop in range that has not been hit, and the hit guids go to the combat manager for the
 * replay record; in a replay the hops follow the recorded target list instead.
 */
using UnityEngine;

using System.Collections.Generic;

public class ElectronicAttack : MonoBehaviour {

    public ElectronicBolt[] electronicBolts;

    private GameObject m_Target;
    private int m_ParentGUID;
    private S_Skill_Tmp m_Skill;
    /// <summary>
    /// Main bolts finished so far; the first hit waits until all of them have ended.
    /// </summary>
    private int m_BoltCounter;
    /// <summary>
    /// Hops allowed, taken from Summon_Count.
    /// </summary>
    private int m_ChainCount;
    private int m_ChainCounter;
    private AIOffenseTroops m_ChainTarget;
    /// <summary>
    /// Troops hit in the current round; the list is cleared once every troop in range has been hit.
    /// </summary>
    private List<AIOffenseTroops> m_BeAttackedTroops = null;

    /// <summary>
    /// Guids of every troop hit, in order, which are handed over for the replay record.
    /// </summary>
    private List<int> m_TargetsList = null;

    void Start() {
        m_BeAttackedTroops = new List<AIOffenseTroops>();
        m_TargetsList = new List<int>();
    }

    /// <summary>
    /// Recorded targets during a replay, otherwise null. Index 0 is the main target, so hops start
    /// at index 1.
    /// </summary>
    private List<int> m_ReplayTargets = null;
    private int m_ReplayTargetIndex = 0;
    private float m_FireTime;

    public void Fire(GameObject target, S_Skill_Tmp skill, float time, List<int> targets = null) {
        m_Target = target;
        m_Skill = skill;
        // time and the parent building's guid are passed back with the hit list to identify the
        // replay key.
        m_FireTime = time;

        m_ReplayTargets = targets;
        m_ReplayTargetIndex = 1;

        // The parent object must carry a Building component.
        m_ParentGUID = transform.parent.GetComponent<Building>().m_GUID;

        m_ChainCount = m_Skill.Summon_Count;
        m_BoltCounter = 0;
        m_ChainCounter = 0;

        for (int i = 0; i < electronicBolts.GetLength(0); i++) {
            electronicBolts[i].Fire(this, target, skill);
        }
    }

    public void OnBoltEnd() {
        m_BoltCounter++;

        if (m_BoltCounter >= electronicBolts.GetLength(0)) {
            HitTarget(m_Target != null ? m_Target.GetComponent<AIOffenseTroops>() : null);
        }
    }

    public void OnChainStep() {
        m_ChainCounter++;

        HitTarget(m_ChainTarget);
    }

    private void HitTarget(AIOffenseTroops target) {
        // If the target is gone, the hit list so far is saved and this object is destroyed. With
        // no hit yet the key keeps its recorded first target, which a replay needs.
        if (target != null && target.gameObject != null) {
            target.PlayTouchEffect(m_Skill.GUID);
            target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID);
            m_BeAttackedTroops.Add(target);

            m_TargetsList.Add(target.m_GUID);

            // Example with Summon_Count 3: the main hit plus three hops make four hits. On the
            // fourth hit m_ChainCounter is 3, so the list is saved and the attack ends.
            if (m_ChainCounter < m_ChainCount) {
                FindChainTarget(target);
            } else {
                Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList, m_ParentGUID);
                Destroy(gameObject);
            }
        } else {
            if (m_TargetsList.Count > 0) {
                Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList, m_ParentGUID);
            }
            Destroy(gameObject);
        }
    }

    private void FindChainTarget(AIOffenseTroops transfer) {
        if (m_ReplayTargets == null) {
            // In live mode, 180 is both the search radius and the starting best distance.
            float minDis = 180f;
            AIOffenseTroops target = null;
            int troopsCount = 0;

            List<OffenseTroops> offenseTroopsList = Project2App.instance.combatManager.GetOffenseTroops();
            for (int i = 0; i < offenseTroopsList.Count; i++) {
                if (offenseTroopsList[i].gameObject != null) {
                    AIOffenseTroops ai = offenseTroopsList[i].gameObject.GetComponent<AIOffenseTroops>();

                    // The troop just hit, dead troops and troops the skill cannot affect are
                    // skipped. troopsCount counts every eligible troop in range, whether it has
                    // been hit or not.
                    if (ai != transfer && ai.m_TempCitizenData.hp > 0 && AITroops.CheckSkillEffectCitizen(m_Skill, offenseTroopsList[i].ai.m_CitizenTemplete)) {
                        float dis = Vector3.Distance(transfer.gameObject.transform.position, ai.gameObject.transform.position);
                        if (dis <= 180f) {
                            troopsCount++;

                            bool be_attacked = false;
                            for (int j = 0; j < m_BeAttackedTroops.Count; j++) {
                                if (ai == m_BeAttackedTroops[j]) {
                                    be_attacked = true;
                                    break;
                                }
                            }

                            if (!be_attacked && dis < minDis) {
                                minDis = dis;
                                target = ai;
                            }
                        }
                    }
                }
            }

            if (target != null) {
                CreateChainBolt(transfer, target);
                m_ChainTarget = target;
            }else if (target == null && m_ChainCounter < m_ChainCount && troopsCount > 0 && m_BeAttackedTroops.Count > 0) {
                m_BeAttackedTroops.Clear();
                FindChainTarget(transfer);
            }else {
                // With no troop in range, the hits so far are saved and the attack ends.
                Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList, m_ParentGUID);
                Destroy(gameObject);
            }
        } else {
            // Replay mode follows the recorded guids in order, and the chain ends when they run
            // out.
            if (m_ReplayTargetIndex < m_ReplayTargets.Count) {
                OffenseTroops offenseTroops = Project2App.instance.combatManager.FindOffenseTroops(m_ReplayTargets[m_ReplayTargetIndex]);
                if (offenseTroops != null) {
                    AIOffenseTroops target = offenseTroops.gameObject.GetComponent<AIOffenseTroops>();
                    if (target != null) {
                        CreateChainBolt(transfer, target);
                        m_ChainTarget = target;

                        m_ReplayTargetIndex++;
                    } else {
                        Destroy(gameObject);
                    }
                } else {
                    // A recorded target that no longer exists is skipped, and the chain moves on
                    // to the next recorded target.
                    m_ReplayTargetIndex++;
                    FindChainTarget(transfer);
                }
            }else {
                Destroy(gameObject);
            }
        }
    }

    private void CreateChainBolt(AIOffenseTroops transfer, AIOffenseTroops target) {
        GameObject boltObj = Instantiate(Resources.Load("Prefabs/Projectile/ChainBolt1") as GameObject);
        boltObj.SetActive(true);
        // The chain bolt is made a child here, so it is destroyed together with this object.
        boltObj.transform.parent = transform;

        Vector3 pos = transfer.transform.position;
        // It starts 55 above the source troop, the same height FirstStep aims at on the target.
        pos.y += 55;
        boltObj.transform.position = pos;

        // Chain bolts use a speed of 0.05, the total time spread over their fragments.
        boltObj.GetComponent<ElectronicBolt>().speed = 0.05f;
        boltObj.GetComponent<ElectronicBolt>().Fire(this, target.gameObject, m_Skill, true);
    }
}
