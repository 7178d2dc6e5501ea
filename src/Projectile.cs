/*
 * Flies a skill projectile from its shooter to a target, then applies the skill on arrival. Fire
 * stores the shot, reads the shooter GUID from the parent object and sets up chain state. DoFire
 * then works out the aim point, flight time and arc height, starts the iTween and DOTween motion,
 * and schedules HitTarget with Invoke. HitTarget stops early if the fight is over; otherwise it
 * applies damage by game mode (combat or PK) and by skill shape (straight line, area or single
 * target). Chain skills continue through FindChainTarget and ChainFire back into DoFire, and
 * CleanUp ends a shot by recording live combat chains, stopping pending work and deactivating the
 * object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using DG.Tweening;
using Robot;

//--------------------------------------------------
// 攻擊特效投射物體
//--------------------------------------------------	

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Chooses the building aim in DoFire and the building hit branch in HitTarget. ChainFire sets
    /// it back to false because chain hops only go to troops.
    /// </summary>
    private bool m_IsTargetBuilding;            //投射目標是否為建築物
    private S_Skill_Tmp m_Skill;                //攻擊技能的資料
    private GameObject m_Target;                //攻擊目標
    /// <summary>
    /// DoFire recomputes this on every flight as distance over scaled speed, so the 1.0 default
    /// only matters before the first DoFire.
    /// </summary>
    private float m_FlyTime = 1.0f;             //飛行時間
    /// <summary>
    /// Peak of the arc after distance scaling. A value of 0 means a flat path: no arc tweens and no
    /// landing-angle rotation tween.
    /// </summary>
    private float m_FlyHeight;                  //飛行高度
    /// <summary>
    /// DoFire tweens this child's local position up and then down to draw the arc while the root
    /// moves in a straight line. Fire and ChainFire reset it to the origin so arcs don't stack
    /// across flights.
    /// </summary>
    public GameObject m_ObjectForOffset;        //用來做彈道高度偏移的物件
    /// <summary>
    /// Only its Z angle is changed. It starts at the launch angle and, on arced shots, tweens to
    /// the landing angle over the flight.
    /// </summary>
    public GameObject m_ObjectForRotate;        //用來做彈道旋轉的物件
    /// <summary>
    /// When false, DoFire computes no angles and the rotate child keeps the rotation set by the
    /// reset in Fire or ChainFire.
    /// </summary>
    public bool m_isNeedRotate = true;        //用來判斷是否需要旋轉飛行物
    /// <summary>
    /// Decides which side's troop lists are scanned for targets and which attacker type is passed
    /// to BeAttack.
    /// </summary>
    private ENUM_PROJECTILE_PARENT_TYPE m_ParentType;
    /// <summary>
    /// Fire reads this from the parent's AITroops or Building, so the projectile must already be
    /// parented under its shooter when Fire runs. It goes to every BeAttack call and to the replay
    /// record.
    /// </summary>
    private int m_ParentGUID;                   //當作AttackerType來解釋
    /// <summary>
    /// Fire resets this to 1 on every shot, so a scale set before Fire is lost. A scale set after
    /// Fire but before the hit is used, except by PK area hits, which pass 1 directly.
    /// </summary>
    private float m_DamageScale = 1.0f;            //傷害係數若是1表示以技能值為主

    //---紀錄飛出去的時間
    private float m_FlyStartTime;
    /// <summary>
    /// DoFire sets this true only when Missile_Track is 1, and HitTarget clears it first thing.
    /// </summary>
    private bool m_NeedUpdate = false;          //是否需要Update，如果是追蹤，便需要update

    /// <summary>
    /// When this is non-null, DoFire flies to its child named "Target", and the straight-line hit
    /// tests check overlap against this box.
    /// </summary>
    private BoxCollider2D m_StraightLineCollider;   //直線型技能的包圍碰撞體
    /// <summary>
    /// Number of hops allowed after the first hit. With a count of 3, hits land while the counter
    /// is 0, 1, 2 and 3, which gives up to four hits before CleanUp.
    /// </summary>
    private int m_ChainCount;                   //跳躍型技能伺服器後來定義的跳躍個數改放在summon_count這個欄位
    /// <summary>
    /// HitTarget increases this after each FindChainTarget call. The retry check in FindChainTarget
    /// also reads it.
    /// </summary>
    private int m_ChainCounter;                 //跳躍型技能已跳攻次數
    /// <summary>
    /// Only live chains fill this list. FindChainTarget skips these troops and clears the list once
    /// when every troop in reach has already been hit but hops remain.
    /// </summary>
    private List<AITroops> m_BeAttackedTroops;  //當鏈鎖閃電已經打過誰就不再重複打
    /// <summary>
    /// GUIDs of each chain hit in order, which CleanUp passes to AssignTargetsToReplayKeyData.
    /// Buildings go in with 10000 added to their GUID.
    /// </summary>
    private List<int> m_TargetsList;
    /// <summary>
    /// When this is non-null, FindChainTarget takes hops from this list in order instead of
    /// searching. It also stops CleanUp from recording the chain a second time.
    /// </summary>
    private List<int> m_ReplayTargets;          //如果有指定要打誰就幫他們執行技能效果，沒指定就找尋攻擊範圍內的部隊
    private AITroops m_ChainTarget;
    /// <summary>
    /// Kept only to pass along with the replay record in CleanUp.
    /// </summary>
    private float m_FireTime;
    /// <summary>
    /// Next position read from m_ReplayTargets. It moves forward after each entry, whether that
    /// entry was fired at or skipped.
    /// </summary>
    private int m_ReplayTargetIndex;

    /// <summary>
    /// Multiplier that BeAttack receives on most hits; note the reset to 1 in Fire.
    /// </summary>
    public float DamageScale
    {
        get { return m_DamageScale; }
        set { m_DamageScale = value; }
    }

    private void Start()
    {
    }

    /// <summary>
    /// 發射攻擊特效
    /// </summary>
    /// <param name="target"></param>
    /// <param name="isBuilding"></param>
    /// <param name="skill"></param>
    /// <param name="parentType"></param>
    public void Fire(GameObject target, bool isBuilding, S_Skill_Tmp skill,
        ENUM_PROJECTILE_PARENT_TYPE parentType, BoxCollider2D straightLineCollider,
        float fireTime, List<int> targets)
    {
        m_Target = target;
        m_IsTargetBuilding = isBuilding;
        m_Skill = skill;
        m_ParentType = parentType;
        m_StraightLineCollider = straightLineCollider;
        m_DamageScale = 1.0f;
        m_FireTime = fireTime;

        // Puts the offset and rotate children back at rest so a reused projectile starts its arc
        // and angle from zero.
        m_ObjectForOffset.transform.localPosition = new Vector3(0, 0, 0);
        m_ObjectForRotate.transform.localEulerAngles = new Vector3(0, 0, 0);
        m_ObjectForRotate.transform.localRotation = new Quaternion(0, 0, 0, 0);

        // Cancels a HitTarget still pending from an earlier shot and stops the old root and rotate
        // tweens, so an earlier hit can't land after the new target is set.
        CancelInvoke();
        iTween.Stop(gameObject);
        m_ObjectForRotate.transform.DOKill();

        // The GUID comes from the parent's component for the matching type. A parent type outside
        // these three cases keeps the previous GUID.
        switch (parentType)
        {
            case ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE:
                m_ParentGUID = transform.parent.GetComponent<AITroops>().m_GUID;
                break;
            case ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE:
                m_ParentGUID = transform.parent.GetComponent<AITroops>().m_GUID;
                break;
            case ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING:
                m_ParentGUID = transform.parent.GetComponent<Building>().m_GUID;
                break;
        }

        // Chain hop state is rebuilt on each chain Fire. targets is kept by reference as the
        // replay list, and null means a live chain that searches for its own hops.
        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain)
        {
            m_ChainCount = m_Skill.Summon_Count;
            m_ChainCounter = 0;
            m_BeAttackedTroops = new List<AITroops>();
            m_TargetsList = new List<int>();            
            m_ReplayTargets = targets;
            m_ReplayTargetIndex = 1;   //因為illyasviel只有一個跳躍目標，所以第一個目標已經打到了，因此從1開始讀
        }

        // Launches right away; the hit itself arrives later through Invoke.
        DoFire();
    }

    /// <summary>
    /// Aims at the current target and launches one flight. Fire calls it for the first flight and
    /// ChainFire calls it for each hop, so m_Target, m_IsTargetBuilding, m_StraightLineCollider and
    /// m_Skill must be set before it runs.
    /// </summary>
    public void DoFire()
    {
        Vector3 targetPos;
        float distance;

        //----如果發生攻擊比對資料正確，才能發射攻擊
        if (m_StraightLineCollider == null)
        {
            if (m_IsTargetBuilding == true)
            {
                // For a building, the aim is raised above its position by SpaceY / 2 * 48, plus an
                // integer jitter from -20 to 19 on x and y. Example: SpaceY 3 lifts the aim by 72
                // before the jitter.
                Building building = m_Target.GetComponent<Building>();
                targetPos = new Vector3(m_Target.transform.position.x, m_Target.transform.position.y
                    + (building.m_BuildingTemplete.SpaceY / 2.0f * 48f), m_Target.transform.position.z);
                //---目標往中心位置20像素偏移
                targetPos.x += UnityEngine.Random.Range(-20, 20);
                targetPos.y += UnityEngine.Random.Range(-20, 20);
            }
            else
            {
                // A building or defense shooter always aims at an offense troop, and an offense
                // shooter aims at a defense troop. In a colosseum fight both sides are PK troops,
                // so the target's troop AI is read whatever its side.
                if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING
                    || m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                {
                    //我知道設計上是side是給怪，但是你建築沒有side的欄位，而且就算有，表現上呢？你該讓她打到的是部隊，但是你卻給他撈建築，原則上不對的
                    //但是是坦尼爾就可以
                    targetPos = m_Target.GetComponent<AITroops>().GetBeAimPos(false);
                }
                else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
                {
                    targetPos = m_Target.GetComponent<AITroops>().GetBeAimPos(false);
                }
                else
                {
                    // Any other parent type aims at the target's position raised by 68.
                    targetPos = m_Target.transform.position;
                    targetPos.y = targetPos.y + 68f;
                }
            }
        }
        else
        {
            //---直線型技能飛直線到一個特定位置
            targetPos = m_StraightLineCollider.transform.Find("Target").transform.position;
        }
        // Flight time is the distance divided by Missile_Speed * 48. Example: 480 units at speed 5
        // gives 480 / 240 = 2 seconds. A distance of 0 gives 0, and a speed of 0 gives an infinite
        // float.
        distance = Vector3.Distance(targetPos, this.transform.position);
        m_FlyTime = distance / (m_Skill.Missile_Speed * 48f);

        //設定彈道的起始與結束高度
        switch ((ENUM_PROJECTILE_PATH)m_Skill.Missile_Path)
        {
            // Base peak heights for each path; any unlisted path value uses the medium height of
            // 100.
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_STRAIGHT:
                m_FlyHeight = 0;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_LOW:
                m_FlyHeight = 50;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_MEDIUM:
                m_FlyHeight = 100;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_HIGH:
                m_FlyHeight = 200;
                break;
            default:
                m_FlyHeight = 100;
                break;
        }

        // Scales the base height by the distance relative to 600, so short shots arc lower.
        // Example: medium 100 at distance 300 gives 50, and high 200 at distance 900 gives 300.
        m_FlyHeight = (distance / 600f) * m_FlyHeight;

        //設定彈頭的旋轉角度
        if (m_isNeedRotate)
        {
            Vector3 tmpPos;
            // The peak point is the midpoint between shooter and target, raised by the fly height.
            // The launch angle points from the shooter's position to this peak.
            tmpPos = Vector3.Lerp(targetPos, this.transform.position, 0.5f);
            tmpPos.y += m_FlyHeight;

            // The landing angle runs from the peak, lifted by a tenth of the horizontal gap, down
            // to the target, which steepens the descent. Example: targets 400 units apart
            // horizontally lift the peak by 40 for this angle. Atan2 results are turned into
            // degrees.
            float MissilePeakOffsetLength = Mathf.Abs(targetPos.x - this.transform.position.x) * 0.1f;
            float RotateAngle1 = Mathf.Atan2(tmpPos.y - base.gameObject.transform.position.y, tmpPos.x - base.gameObject.transform.position.x) * 180 / Mathf.PI;
            float RotateAngle2 = Mathf.Atan2(targetPos.y - (tmpPos.y + MissilePeakOffsetLength), targetPos.x - tmpPos.x) * 180 / Mathf.PI;

            // Sets only the Z angle and keeps the current X and Y.
            m_ObjectForRotate.transform.localEulerAngles = new Vector3(m_ObjectForRotate.transform.localEulerAngles.x, m_ObjectForRotate.transform.localEulerAngles.y, RotateAngle1);

            // Flat shots keep the launch angle for the whole flight; arced shots ease into the
            // landing angle over the flight time.
            if (m_FlyHeight > 0)
            {
                m_ObjectForRotate.transform.DOLocalRotate(new Vector3(0, 0, RotateAngle2), m_FlyTime, RotateMode.Fast).SetEase(Ease.InSine);
            }
        }

        //根據彈道高度偏移
        if (m_FlyHeight > 0)
        {
            // The offset child rises by the fly height over the first 60% of the flight, then
            // falls back over the last 40% after a matching delay, so it is at rest when the root
            // arrives. Example: a 2-second flight rises for 1.2 seconds and falls for 0.8.
            iTween.MoveBy(m_ObjectForOffset, iTween.Hash("y", m_FlyHeight, "time", m_FlyTime * 0.6f, "easeType", iTween.EaseType.easeOutQuad));
            iTween.MoveBy(m_ObjectForOffset, iTween.Hash("y", -m_FlyHeight, "time", m_FlyTime * 0.4f, "delay", m_FlyTime * 0.6f, "easeType", iTween.EaseType.easeInCubic));
        }

        //飛出去
        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross
        || m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            //---穿透型與十字型投射物徑直飛目標，抵達即移除
            iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", m_FlyTime, "easeType", iTween.EaseType.linear, "onComplete", "CleanUp"));

            //---但是如果有特效的話，這兩個特效型會出問題，因此clean up會被早跑掉
            Invoke("HitTarget", 0.2f);      //因為還有加上特效，因此為了讓特效看的比較自然，強制延後打擊時間
        }
        else
        {
            // Other types move in a straight line and hit exactly when the flight time ends, which
            // is when the root reaches the aim point.
            iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", m_FlyTime, "easeType", iTween.EaseType.linear));
            Invoke("HitTarget", m_FlyTime);
        }

        //設定開始飛行的時間，並檢查是否需要update(追蹤)
        m_FlyStartTime = Time.time;
        // Only the flag changes here; the MoveTo destination above stays fixed at the launch aim
        // point.
        if (m_Skill.Missile_Track == 1)
        {
            //---是追蹤類型
            m_NeedUpdate = true;
        }
        else
        {
            //---非追蹤類型
            m_NeedUpdate = false;
        }
    }

    /// <summary>
    /// 擊中目標
    /// </summary>
    private void HitTarget()
    {
        // Cleared first so the flag is also off on every early return below.
        m_NeedUpdate = false;
        // Set once a chain step has taken over ending the shot, either by hopping through
        // FindChainTarget or by calling CleanUp. This keeps the final CleanUp from cutting a new
        // hop short.
        bool chainHandled = false;

        // If the combat data is gone or the fight has ended, the hit applies nothing and the
        // projectile just ends.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            S_CombatData combatData = Project2App.instance.combatManager.GetCombatData();
            if (combatData == null || combatData.state == ENUM_CombatState.ENUM_CombatState_End)
            {
                //---就算因為子彈時間過長，發射出去一半對方享部隊死光全光了，也讓他蹲著不動，完整顯示投射攻擊
                CleanUp();
                return;
            }
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_PKGame)
        {
            // Same early end for PK once its state has reached the end.
            if (Project2App.instance.pkManager.m_PKState == ENUM_PKState.ENUM_PKState_End)
            {
                //---就算因為子彈時間過長，發射出去一半對方享部隊死光全光了，也讓他蹲著不動，完整顯示投射攻擊
                CleanUp();
                return;
            }
        }

        // Cross and piercing shots damage everything the straight-line box overlaps, not just the
        // single target. Their hit is invoked 0.2 seconds after launch, so the box is tested at
        // that moment.
        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross
        || m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            StraightLineAttack();
        }
        else
        {
            if (m_IsTargetBuilding == true)
            {
                //---攻擊目標若是建築
                Building target;
                target = m_Target.GetComponent<Building>();

                // A target without a Building component ends the shot with no damage.
                if (target == null)
                {
                    CleanUp();
                    return;
                }

                target.PlayTouchEffect(m_Skill.GUID);

                //---被打到的建築播放死亡animation，並且掉血
                target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);

                // A chain that starts on a building records it and then searches among the defense
                // troops near the building's position.
                if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain)
                {
                    chainHandled = true;
                    if (m_ChainCounter < m_ChainCount)
                    {
                        m_TargetsList.Add(target.m_GUID + 10000);
                        FindChainTarget(null, target);
                        m_ChainCounter++;
                    }
                    else
                    {
                        CleanUp();
                    }
                }
            }
            else
            {
                // Combat mode with a troop target: Touch_Angle 360 makes an area hit, and any
                // other angle hits only m_Target.
                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
                {
                    //---攻擊目標若是部隊
                    if (m_Skill.Touch_Angle == 360)
                    {
                        //---若為範圍型攻擊，則要掃描範圍內資料，若治療型的適用對象是為活人，則需要判斷
                        GameObject rangeCollider = transform.Find("AttackRangeCollider").gameObject;
                        // Scales the range collider to Touch_Range / 8 on X and Y, so a range of
                        // 40 gives a scale of 5. It is then enabled, and IsTargetInAttackRange
                        // tests overlap against it.
                        rangeCollider.transform.localScale = new Vector3(m_Skill.Touch_Range / 8.0f, m_Skill.Touch_Range / 8.0f, 1);
                        rangeCollider.SetActive(true);
                        if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
                        {
                            // An offense shooter hits every defense troop in range that is active
                            // and rendered; troops that are hidden or inactive are skipped.
                            List<DefenseTroops> targets = Project2App.instance.combatManager.GetDefenseTroops();
                            for (int i = 0; i < targets.Count; i++)
                            {
                                if (targets[i].gameObject != null)
                                {
                                    if (targets[i].gameObject != null && targets[i].gameObject.activeInHierarchy && targets[i].gameObject.GetComponent<Renderer>().enabled)
                                    {
                                        AITroops target;
                                        target = targets[i].gameObject.GetComponent<AITroops>();

                                        //---活人傷害型若受技能影響的是bot火略過，反之亦然
                                        if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInAttackRange(target))
                                        {
                                            target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, true, m_DamageScale);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Defense and building shooters scan the offense troops. The attacker
                            // type passed to BeAttack follows the shooter's type, and area hits
                            // pass true where single hits pass false.
                            List<OffenseTroops> targets = Project2App.instance.combatManager.GetOffenseTroops();
                            for (int i = 0; i < targets.Count; i++)
                            {
                                if (targets[i].gameObject != null)
                                {
                                    if (targets[i].gameObject != null && targets[i].gameObject.activeInHierarchy && targets[i].gameObject.GetComponent<Renderer>().enabled)
                                    {
                                        AITroops target;
                                        target = targets[i].gameObject.GetComponent<AITroops>();

                                        //---活人傷害型若受技能影響的是bot火略過，反之亦然
                                        if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInAttackRange(target))
                                        {
                                            if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                                            {
                                                //---友軍幫補血
                                                target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, true, m_DamageScale);
                                            }
                                            else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING)
                                            {
                                                //---建築物幫補血
                                                target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID, true, m_DamageScale);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The touch effect spawns at the projectile's position and is destroyed
                        // after 3 seconds. The touch sound only plays when the effect prefab
                        // loaded.
                        if (m_Skill.Touch_ResID != null)
                        {
                            StringBuilder resPath = new StringBuilder();
                            resPath.Append("Prefabs/Effect/");
                            resPath.Append(m_Skill.Touch_ResID.ToString());

                            UnityEngine.Object effRes = Resources.Load(resPath.ToString()) as GameObject;
                            if (effRes == null)
                            {
                                Debug.LogError("觸發特效不存在: " + resPath.ToString());
                            }
                            else
                            {
                                GameObject clone = GameObject.Instantiate(effRes) as GameObject;
                                clone.transform.position = gameObject.transform.position;       //先計算完毫秒延遲等等，在顯示觸發特效
                                UnityEngine.Object.Destroy(clone, 3.0f);

                                if (m_Skill.Touch_Sound != null)
                                {
                                    SoundEffect.PlayOneShot(m_Skill.Touch_Sound);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (m_Target != null)
                        {
                            // Holds BeAttack's result; when it is true, the shooter's kill handler
                            // runs.
                            bool shootOut = false;
                            AITroops target;
                            target = m_Target.GetComponent<AITroops>();        //某些遠程投射物在飛行期間敵方的部隊就已經死了

                            if (target == null)
                            {
                                CleanUp();
                                return;
                            }

                            target.PlayTouchEffect(m_Skill.GUID);

                            if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE
                                || m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                            {

                                shootOut = target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                            }
                            else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING)
                            {
                                shootOut = target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                            }

                            //---如果技能是滿血會有額外技能效果，及時在攻擊結算前砍死，享受終結任務也是歡愉的一環
                            if (shootOut)
                            {
                                AITroops attacker;
                                // The shooter is found on the parent. When the parent has no
                                // AITroops component, no kill handler runs.
                                attacker = transform.parent.GetComponent<AITroops>();
                                if (attacker != null)
                                {
                                    if (attacker is AIDefenseTroops)
                                    {
                                        //---只有除役型的需要直接修改血量來檢查
                                        ((AIDefenseTroops)attacker).OnProjectileKillTargetTroops();
                                    }
                                    else if (attacker is AIOffenseTroops)
                                    {
                                        ((AIOffenseTroops)attacker).OnProjectileKillTargetTroops();
                                    }
                                }
                            }

                            // Troop chain hop: the troop joins both the already-hit list and the
                            // GUID record, and a new hop is sought only while the counter is below
                            // the count.
                            if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain)
                            {
                                chainHandled = true;
                                m_BeAttackedTroops.Add(target);
                                m_TargetsList.Add(target.m_GUID);
                                if (m_ChainCounter < m_ChainCount)
                                {
                                    FindChainTarget(target, null);
                                    m_ChainCounter++;
                                }
                                else
                                {
                                    CleanUp();
                                }
                            }
                        }
                    }
                }
                else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_PKGame)
                {
                    //---攻擊目標若是部隊
                    if (m_Skill.Touch_Angle == 360)
                    {
                        //---若為範圍型攻擊，則要掃描範圍內資料，若治療型的適用對象是為活人，則需要判斷
                        GameObject rangeCollider = transform.Find("AttackRangeCollider").gameObject;
                        rangeCollider.transform.localScale = new Vector3(m_Skill.Touch_Range / 8.0f, m_Skill.Touch_Range / 8.0f, 1);
                        rangeCollider.SetActive(true);

                        // In PK the target list comes from pkManager by the shooter's side.
                        // Liveness is checked by hp instead of visibility, and area hits pass a
                        // fixed scale of 1.
                        List<Troops> targets = null;
                        if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                        {
                            targets = Project2App.instance.pkManager.OffenseTroops;
                        }
                        else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
                        {
                            targets = Project2App.instance.pkManager.DefenseTroops;
                        }

                        for (int i = 0; i < targets.Count; i++)
                        {
                            if (targets[i].gameObject != null)
                            {
                                AIPKTroops target;
                                target = targets[i].gameObject.GetComponent<AIPKTroops>();
                                if (target.m_TempCitizenData.hp > 0)    //---部隊死掉就不再接受攻擊
                                {
                                    //---活人傷害型若受技能影響的是bot火略過，反之亦然
                                    if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInAttackRange(target))
                                    {
                                        target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, true, 1);
                                    }
                                }
                            }
                        }

                        if (m_Skill.Touch_ResID != null)
                        {
                            StringBuilder resPath = new StringBuilder();
                            resPath.Append("Prefabs/Effect/");
                            resPath.Append(m_Skill.Touch_ResID.ToString());

                            UnityEngine.Object effRes = Resources.Load(resPath.ToString()) as GameObject;
                            if (effRes == null)
                            {
                                Debug.LogError("觸發特效不存在: " + resPath.ToString());
                            }
                            else
                            {
                                GameObject clone = GameObject.Instantiate(effRes) as GameObject;
                                clone.transform.position = gameObject.transform.position;       //先計算完毫秒延遲等等，在顯示觸發特效
                                UnityEngine.Object.Destroy(clone, 3.0f);

                                if (m_Skill.Touch_Sound != null)
                                {
                                    SoundEffect.PlayOneShot(m_Skill.Touch_Sound);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (m_Target != null)
                        {
                            AITroops target;
                            target = m_Target.GetComponent<AITroops>();        //某些遠程投射物在飛行期間敵方的部隊就已經死了

                            if (target == null)
                            {
                                CleanUp();
                                return;
                            }

                            target.PlayTouchEffect(m_Skill.GUID);

                            // A kill in PK calls the shooter's handler through a cast to
                            // AIPKTroops.
                            if (target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale))
                            {
                                AITroops attacker;
                                attacker = transform.parent.GetComponent<AITroops>();
                                if (attacker != null)
                                {
                                    ((AIPKTroops)attacker).OnProjectileKillTargetTroops();
                                }
                            }
                        }
                    }
                }
            }
        }

        // Chain shots that reached a chain step end through FindChainTarget or the count check.
        // Cross and piercing shots end through their MoveTo callback, so everything else ends here.
        if (m_Skill.Missile_Type != ENUM_MissileType.ENUM_MissileType_Cross
        && m_Skill.Missile_Type != ENUM_MissileType.ENUM_MissileType_Piercing
        && (m_Skill.Missile_Type != ENUM_MissileType.ENUM_MissileType_Chain || !chainHandled))
        {
            //---十字、穿透、連鎖這三種類型的投射物會在MoveTo中的callback
            CleanUp();
        }
    }

    /// <summary>
    /// Damages every target whose sample points overlap the straight-line box. In combat, offense
    /// shooters hit defense troops and live buildings, while defense and building shooters hit
    /// offense troops. In PK, shooters hit the other side's live troops.
    /// </summary>
    private void StraightLineAttack()
    {
        //---穿透型與十字型技能統一到直線型collider中判斷傷害
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
            {
                List<DefenseTroops> defenseTroops = Project2App.instance.combatManager.GetDefenseTroops();
                for (int i = 0; i < defenseTroops.Count; i++)
                {
                    if (defenseTroops[i].gameObject != null)
                    {
                        if (defenseTroops[i].gameObject != null && defenseTroops[i].gameObject.activeInHierarchy && defenseTroops[i].gameObject.GetComponent<Renderer>().enabled)
                        {
                            AITroops target;
                            target = defenseTroops[i].gameObject.GetComponent<AITroops>();

                            //---活人傷害型若受技能影響的是bot火略過，反之亦然
                            if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInStraightLineCollider(target))
                            {
                                target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                            }
                        }
                    }
                }

                // Buildings count as alive by their combat-data hp, not by whether they are
                // visible.
                List<Building> buildings = Project2App.instance.combatManager.ValidBuildings;
                for (int i = 0; i < buildings.Count; i++)
                {
                    if (Project2App.instance.combatManager.GetBuildingCombatData(buildings[i].m_GUID).hp > 0 && IsTargetInStraightLineCollider(buildings[i]))
                    {
                        //---筆直型攻擊不能受打迴效果影響
                        buildings[i].BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                    }
                }
            }
            else
            {
                List<OffenseTroops> offenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
                for (int i = 0; i < offenseTroops.Count; i++)
                {
                    if (offenseTroops[i].gameObject != null)
                    {
                        if (offenseTroops[i].gameObject != null && offenseTroops[i].gameObject.activeInHierarchy && offenseTroops[i].gameObject.GetComponent<Renderer>().enabled)
                        {
                            AITroops target;
                            target = offenseTroops[i].gameObject.GetComponent<AITroops>();
                            if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInStraightLineCollider(target))
                            {
                                // The attacker type follows the shooter. An offense shooter never
                                // reaches this branch because it takes the branch above.
                                if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                                {
                                    target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                                }
                                else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING)
                                {
                                    target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_PKGame)
        {
            // In PK the other side's list comes from pkManager, and each troop is checked for hp
            // above 0 before the overlap test.
            List<Troops> targets = null;
            if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
            {
                targets = Project2App.instance.pkManager.OffenseTroops;
            }
            else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
            {
                targets = Project2App.instance.pkManager.DefenseTroops;
            }

            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].gameObject != null)
                {
                    AIPKTroops target;
                    target = targets[i].gameObject.GetComponent<AIPKTroops>();
                    if (target.m_TempCitizenData.hp > 0)    //---部隊死掉就不再接受攻擊
                    {
                        //---活人傷害型若受技能影響的是bot火略過，反之亦然
                        if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInStraightLineCollider(target))
                        {
                            target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a shot. Fire can reuse the object afterwards because it resets the state and children
    /// again.
    /// </summary>
    public void CleanUp()
    {
        // Only a live chain of a combat records its targets for replay; colosseum fights record
        // none. Replayed chains were recorded already and must not add a second entry.
        if (m_Skill != null && m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain && m_ReplayTargets == null
            && Project2App.instance.mapManager.GameMode != ENUM_GameMode.ENUM_GameMode_PKGame)
        {
            // Records the fire time, the chain's hit GUIDs in order and the shooter GUID with the
            // replay data.
            Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList, m_ParentGUID);
        }

        // Stops the pending HitTarget and the root's iTween moves before deactivating. The rotate
        // child's tween is killed by the next Fire or ChainFire.
        CancelInvoke();
        iTween.Stop(gameObject);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Changes which object HitTarget damages. The flight is not re-aimed, because the MoveTo
    /// destination was fixed at launch.
    /// </summary>
    public void SetTarget(GameObject target)
    {
        m_Target = target;
    }

    /// <summary>
    /// True when any of the target's sample points, offset from its own range collider's position,
    /// lies inside this projectile's AttackRangeCollider. A target with no points is never in
    /// range. HitTarget sizes and enables that collider before calling this.
    /// </summary>
    protected bool IsTargetInAttackRange(AITroops target)
    {
        GameObject rangeCollider = transform.Find("AttackRangeCollider").gameObject;

        for (int i = 0; i < target.m_SelfRangeColliderPoints.Length; i++)
        {
            Vector2 p = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x,
                target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);

            if (rangeCollider.GetComponent<Collider2D>().OverlapPoint(p))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same point test as the area check, but against the straight-line box, so
    /// m_StraightLineCollider must be set.
    /// </summary>
    private bool IsTargetInStraightLineCollider(AITroops target)
    {
        for (int i = 0; i < target.m_SelfRangeColliderPoints.Length; i++)
        {
            Vector2 p = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x,
                target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);

            if (m_StraightLineCollider.OverlapPoint(p))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Building version of the straight-line test, using the building's own sample points and range
    /// collider position.
    /// </summary>
    private bool IsTargetInStraightLineCollider(Building building)
    {
        for (int i = 0; i < building.m_SelfRangeColliderPoints.Length; i++)
        {
            Vector2 p = new Vector2(building.m_SelfRangeCollider.transform.position.x + building.m_SelfRangeColliderPoints[i].x,
                building.m_SelfRangeCollider.transform.position.y + building.m_SelfRangeColliderPoints[i].y);

            if (m_StraightLineCollider.OverlapPoint(p))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the next hop and starts it through ChainFire, or ends the shot with CleanUp. Live
    /// chains search for the nearest eligible troop; replays take the next recorded GUID.
    /// </summary>
    private void FindChainTarget(AITroops transfer, Building building)
    {
        //---如果沒有目標摸序，找離兩者離的最近，沒在已攻名單裡的目標攻擊
        if (m_ReplayTargets == null)
        {
            // range starts at Touch_Range and only strictly smaller distances replace it. A troop
            // at exactly Touch_Range still counts in targetCounter but can never be chosen.
            float range = m_Skill.Touch_Range;
            AITroops nextTarget = null;
            int targetCounter = 0;  //應用於再次清單後是否還有剩餘目標
            // From a building or a defense troop, the search covers defense troops; otherwise it
            // covers offense troops. Distances are measured from the building or from the troop
            // just hit.
            if (building != null || transfer.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                List<DefenseTroops> defenseTroops = Project2App.instance.combatManager.GetDefenseTroops();
                for (int i = 0; i < defenseTroops.Count; i++)
                {
                    if (defenseTroops[i].gameObject != null)
                    {
                        AIDefenseTroops troops = defenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
                        // The troop just hit is excluded. When the hop starts from a building, no
                        // troop is excluded.
                        if (building != null || troops != transfer)
                        {
                            // Only troops with hp above 0 that the skill can affect are
                            // considered.
                            if (troops.m_TempCitizenData.hp > 0 && AITroops.CheckSkillEffectCitizen(m_Skill, defenseTroops[i].ai.m_CitizenTemplete))
                            {
                                float tmpRange = 99999.0f;
                                if (building != null)
                                {
                                    tmpRange = Vector3.Distance(building.gameObject.transform.position, troops.gameObject.transform.position);
                                }
                                else
                                {
                                    tmpRange = Vector3.Distance(transfer.gameObject.transform.position, troops.gameObject.transform.position);
                                }
                                if (tmpRange <= m_Skill.Touch_Range)
                                {
                                    // Counts every troop in reach, including ones already hit, so
                                    // the retry below knows someone can still be reached.
                                    targetCounter++;
                                    bool syncronized = false;
                                    for (int j = 0; j < m_BeAttackedTroops.Count; j++)
                                    {
                                        if (troops == m_BeAttackedTroops[j])
                                        {
                                            syncronized = true;
                                            break;
                                        }
                                    }
                                    if (syncronized == false)
                                    {
                                        // Keeps the closest troop not yet hit. Example: at
                                        // distances 30 and 20 with Touch_Range 50, the troop at 20
                                        // is picked.
                                        if (tmpRange < range)
                                        {
                                            //---找距離最近的
                                            range = tmpRange;
                                            nextTarget = troops;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                List<OffenseTroops> offenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
                for (int i = 0; i < offenseTroops.Count; i++)
                {
                    if (offenseTroops[i].gameObject != null)
                    {
                        AIOffenseTroops troops = offenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                        // The troop just hit is left out of its own side's search.
                        if (troops != transfer)
                        {
                            if (troops.m_TempCitizenData.hp > 0 && AITroops.CheckSkillEffectCitizen(m_Skill, offenseTroops[i].ai.m_CitizenTemplete))
                            {
                                float tmpRange = Vector3.Distance(transfer.gameObject.transform.position, troops.gameObject.transform.position);
                                if (tmpRange <= m_Skill.Touch_Range)
                                {
                                    targetCounter++;
                                    bool syncronized = false;
                                    for (int j = 0; j < m_BeAttackedTroops.Count; j++)
                                    {
                                        if (troops == m_BeAttackedTroops[j])
                                        {
                                            syncronized = true;
                                            break;
                                        }
                                    }
                                    if (syncronized == false)
                                    {
                                        if (tmpRange < range)
                                        {
                                            //---找距離最近的
                                            range = tmpRange;
                                            nextTarget = troops;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A troop was found, so the chain hops to it from its current position.
            if (nextTarget != null)
            {
                ChainFire(transfer, nextTarget);
                m_ChainTarget = nextTarget;
            }
            else
            {
                //---可能剛剛那邊部隊被連鎖noblephantasm打死掉
                //---但如果該次的攻擊次數沒到達，強制讓清單清空後再次判斷，該次的技能攻擊次數是否還有剩餘
                //---或是有沒有人可以打到，結果最後只打一個的，來嚐試多人集中攻擊
                if (nextTarget == null && m_ChainCounter < m_ChainCount && targetCounter > 0 && m_BeAttackedTroops.Count > 0)
                {
                    m_BeAttackedTroops.Clear();
                    FindChainTarget(transfer, building);
                }
                else
                {
                    CleanUp();              //找不到目標攻擊了，那就拍屁股走人--_--+
                }
            }
        }
        else
        {
            // Each recorded GUID is looked up on the side opposite the shooter: offense shooters
            // use the defense troops and defense shooters use the offense troops.
            if (m_ReplayTargetIndex < m_ReplayTargets.Count)
            {
                AITroops nextTarget = null;
                if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
                {
                    nextTarget = Project2App.instance.combatManager.FindDefenseTroops(m_ReplayTargets[m_ReplayTargetIndex]).gameObject.GetComponent<AIDefenseTroops>();
                }
                else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                {
                    nextTarget = Project2App.instance.combatManager.FindOffenseTroopsAI(m_ReplayTargets[m_ReplayTargetIndex]);
                }

                if (nextTarget != null)
                {
                    ChainFire(transfer, nextTarget);
                    m_ChainTarget = nextTarget;
                    m_ReplayTargetIndex++;
                }
                else
                {
                    // A recorded target that no longer resolves is passed over. The index moves on
                    // and the next recorded target is tried.
                    m_ReplayTargetIndex++;
                    FindChainTarget(transfer, building);
                }
            }
            else
            {
                //所有目標都攻擊完畢，結束
                CleanUp();
            }
        }
    }

    /// <summary>
    /// Retargets to the next troop and relaunches from where the projectile now stands. It first
    /// runs the same reset as Fire, so the last flight's arc, rotation, pending hit and tweens
    /// don't carry over.
    /// </summary>
    private void ChainFire(AITroops transfer, AITroops target)
    {
        //---轉換攻擊目標
        m_Target = target.gameObject;
        // Hops only land on troops, so building aim and hit logic is switched off.
        m_IsTargetBuilding = false;

        //---下一個目標體累積效果剛剛結束
        m_ObjectForOffset.transform.localPosition = new Vector3(0, 0, 0);
        m_ObjectForRotate.transform.localEulerAngles = new Vector3(0, 0, 0);
        m_ObjectForRotate.transform.localRotation = new Quaternion(0, 0, 0, 0);

        //---清除殘留無名的動畫
        CancelInvoke();
        iTween.Stop(gameObject);
        m_ObjectForRotate.transform.DOKill();

        //---向下一個目標做攻擊動作
        DoFire();
    }
}
