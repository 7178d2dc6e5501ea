/*
 * Replays a recorded combat by walking a list of replay keys in order and applying each key to the
 * combat and map managers once its recorded time has passed. Init reads the key list from the
 * combat manager and must run before Replay, which begins combat and starts the replay clock;
 * Update then resolves at most one key per frame. Play and Pause drive Time.timeScale, and the
 * clock reads the scaled Time.time, so pausing also freezes the replay. Some keys pause playback
 * and wait for player input: a dialogue, a press on a barracks button, or a multi-step fire stone
 * drag that Update tracks through m_OBFireStoneStep.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using TMPro;
using Robot;

public class CombatReplayer : MonoBehaviour {
    /// <summary>
    /// Keys to apply, read strictly in list order.
    /// </summary>
    private List<ReplayKeyData> m_ReplayKeyData;
    /// <summary>
    /// Index of the next key to resolve; it moves forward by one per resolved key.
    /// </summary>
    private int m_ReplayKeyIndex;
    /// <summary>
    /// Time.time when Replay was called; key times are measured from this point.
    /// </summary>
    private float m_ReplayStartTime;

    /// <summary>
    /// True from Replay until Stop is called or the last key has been resolved.
    /// </summary>
    private bool m_Playing;

    public void Init() {
        m_ReplayKeyData = Project2App.instance.combatManager.ReplayData.replayKeyData;
        m_ReplayKeyIndex = 0;
        m_Playing = false;
    }

    /// <summary>
    /// Combat is begun before the clock starts. Because the test in Update is strict, a key at time
    /// 0 resolves on a later frame, once gameTime is above 0.
    /// </summary>
    public void Replay() {
        Project2App.instance.combatManager.BeginCombat();
        m_ReplayStartTime = Time.time;
        m_Playing = true;
    }

    /// <summary>
    /// Resumes at normal speed; it is also the callback that ends each key that pauses playback.
    /// </summary>
    public void Play() {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Freezes scaled time, and with it Time.time and the replay clock. Update still runs, so the
    /// mouse input for the fire stone steps is still read.
    /// </summary>
    public void Pause() {
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Only stops key resolution; the index and the time scale are left as they are.
    /// </summary>
    public void Stop() {
        m_Playing = false;
    }

    private void Update() {
        if (m_Playing) {
            float gameTime = Time.time - m_ReplayStartTime;
            // Only the current key is tested, so if several keys fall due in one frame the rest
            // wait for later frames, each getting its own lateness. Example: key time 2.0 and
            // gameTime 2.03 give ResolveKeyData(0.03). The current key is read before any count
            // check, so playing relies on the list holding at least one key.
            if (gameTime > m_ReplayKeyData[m_ReplayKeyIndex].time) {
                ResolveKeyData(gameTime - m_ReplayKeyData[m_ReplayKeyIndex].time);
                ++m_ReplayKeyIndex;

                // Playback stops after the last key, so the index is never read past the end.
                if (m_ReplayKeyIndex >= m_ReplayKeyData.Count) {
                    m_Playing = false;
                }
            }
        }

        // Fire stone input state: -1 idle, 0 waiting for the god power button (advanced by
        // OnOBGodPowerButtonClick, not here), 1 waiting for a press near the start marker, 2
        // dragging the direction arrow.
        switch (m_OBFireStoneStep) {
            case 0:
                break;
            case 1:
                if (Input.GetMouseButtonDown(0)) {
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // A press counts only within 50 world units of the start marker, measured in x
                    // and y only.
                    if (Vector2.Distance(new Vector2(pos.x, pos.y), new Vector2(m_OBFireStoneStartIndicator.transform.position.x, m_OBFireStoneStartIndicator.transform.position.y)) < 50f) {
                        OBFireStoneStep2();
                    }
                }
                break;
            case 2:
                if (Input.GetMouseButton(0)) {
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // A cursor sitting exactly on the start marker is nudged by (-3, +2), so the
                    // angle is never taken between two equal points.
                    if (pos.x == m_OBFireStoneStartIndicator.transform.position.x && pos.y == m_OBFireStoneStartIndicator.transform.position.y) {
                        pos.x -= 3f;
                        pos.y += 2f;
                    }

                    // z is set to the markers' depth of -50 before the angle is taken.
                    pos.z = -50f;

                    // Uses the same minus-90 offset as the guide arrow in OBFireStoneStep1, so
                    // both arrows follow one rotation convention.
                    float angle = WelriNia.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, pos) - 90;
                    Quaternion rot = Quaternion.Euler(0, 0, angle);
                    m_OBFireStoneDirIndicator2.transform.localRotation = rot;
                }

                if (Input.GetMouseButtonUp(0)) {
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    if (pos.x == m_OBFireStoneStartIndicator.transform.position.x && pos.y == m_OBFireStoneStartIndicator.transform.position.y) {
                        pos.x -= 3f;
                        pos.y += 2f;
                    }

                    pos.z = -50f;

                    float dir1 = WelriNia.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, m_OBFireStoneEndIndicator.transform.position) - 90;
                    bool near1 = Vector2.Distance(new Vector2(pos.x, pos.y), new Vector2(m_OBFireStoneEndIndicator.transform.position.x, m_OBFireStoneEndIndicator.transform.position.y)) < 50f;

                    float dir2 = WelriNia.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, pos) - 90;
                    // A release is accepted if it ends within 50 units of the end marker or points
                    // within 10 degrees of the start-to-end direction. Example: a guide angle of
                    // 30 and a release angle of 38 differ by 8, so the release is accepted.
                    bool near2 = Mathf.Abs(dir2 - dir1) < 10f;

                    if (near1 || near2) {
                        OBFireStoneStep3();
                    } else {
                        // A rejected drag destroys only the drag arrow and falls back to step 1,
                        // keeping the markers and the guide arrow for another try.
                        Destroy(m_OBFireStoneDirIndicator2);
                        m_OBFireStoneStep = 1;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Applies the current key to the live combat. deltaTime is how late the key is being applied,
    /// and only troop sending uses it.
    /// </summary>
    private void ResolveKeyData(float deltaTime) {
        ReplayKeyData keyData = m_ReplayKeyData[m_ReplayKeyIndex];
        AIDefenseTower tower = null;
        switch (keyData.type) {
            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_EndCombat: {
                // EndCombat is skipped if the combat has already reached its end state on its own.
                if (Project2App.instance.combatManager.GetCombatData().state != ENUM_CombatState.ENUM_CombatState_End) {
                    Project2App.instance.combatManager.EndCombat();
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_SendTroops: {
                // The recorded troop guid is queued, then the queue is sent with the lateness
                // passed on to SendTroops.
                Project2App.instance.combatManager.AddTroopsToWaitLine(keyData.guid, true);
                Project2App.instance.combatManager.SendTroops(deltaTime);

                // Only guids of 1000 or more are also reported to the HUD.
                if (keyData.guid >= 1000) {
                    GUIHUDFight.instance.OnReplayMercenarySend(keyData.guid);
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalAdvance: {
                // Here guid holds a tile id, cast to uint for GetTile.
                Tile tile = Project2App.instance.mapManager.GetTile((uint)keyData.guid);
                Project2App.instance.combatManager.StartCastAdvanceTactical().CastTactical(tile);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalTargeting: {
                Project2App.instance.combatManager.StartCastTargetingTactical().CastTactical(keyData.guid, keyData.targets);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower: {
                // guid packs two numbers. Example: guid 23 gives 22/10 - 1 = 1 and 22 % 10 + 1 =
                // 3, and guid 11 gives 0 and 1. For any guid of 1 or more, the second value runs
                // from 1 to 10.
                Project2App.instance.combatManager.StartCastGodPower((keyData.guid - 1) / 10 - 1, (keyData.guid - 1) % 10 + 1, keyData);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerRotate: {
                // Tower keys find the building by guid and act only if it carries an
                // AIDefenseTower; targets[0] is the rotation target.
                tower = Project2App.instance.mapManager.FindBuilding(keyData.guid).GetComponent<AIDefenseTower>();
                if (tower != null) {
                    tower.StartRotate(keyData.targets[0]);
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerAttack: {
                tower = Project2App.instance.mapManager.FindBuilding(keyData.guid).GetComponent<AIDefenseTower>();
                if (tower != null) {
                    // Electronic towers replay the whole recorded target list, while other towers
                    // fire one projectile at targets[0].
                    if (tower.m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Electronic) {
                        tower.FireElectronicBoltReplay(keyData.targets);
                    } else {
                        tower.FireProjectile(keyData.targets[0]);
                    }
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopDead: {
                AIOffenseTroops aiTroops = Project2App.instance.combatManager.FindOffenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.Kill();
                }

                // The HUD is told of the death even when the troop's AI cannot be found.
                GUIHUDFight.instance.OnReplayMercenaryDead(keyData.guid);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseTroopDead: {
                AIDefenseTroops aiTroops = Project2App.instance.combatManager.FindDefenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.Kill();
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseBuildingDestroyed: {
                Building building = Project2App.instance.mapManager.FindBuilding(keyData.guid);
                if (building != null) {
                    building.Kill();
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_TriggerTrap: {
                Trap trap = Project2App.instance.mapManager.FindTrap(keyData.guid);

                // The trap type comes from the trap template, found through the defense side's
                // trap data indexed by the key guid; the same guid also finds the trap object. The
                // banana trap is the one that reads two targets.
                switch (GameDataDB.TrapDB.GetData(Project2App.instance.combatManager.DefenseSideRoleData.trapData[keyData.guid].tmpID).TrapType) {
                    case ENUM_TrapType.ENUM_TrapType_Normal: {
                        AIPunctureTrap aiTrapPuncture = trap.gameObject.GetComponent<AIPunctureTrap>();
                        aiTrapPuncture.Trigger();
                        aiTrapPuncture.SetReplayTarget(keyData.targets);
                    }
                    break;

                    case ENUM_TrapType.ENUM_TrapType_Polymorph: {
                        AIPolymorphTrap aiTrapPolymorph = trap.gameObject.GetComponent<AIPolymorphTrap>();
                        aiTrapPolymorph.Trigger(keyData.targets[0]);
                    }
                    break;

                    case ENUM_TrapType.ENUM_TrapType_Banana: {
                        AIBananaTrap aiTrapBanana = trap.gameObject.GetComponent<AIBananaTrap>();
                        aiTrapBanana.Trigger(keyData.targets[0], keyData.targets[1]);
                    }
                    break;
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseChainAttack: {
                AIOffenseTroops aiTroops = Project2App.instance.combatManager.FindOffenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.FireProjectile(keyData.targets);
                }
            }
            break;

            // The three offense targeting keys differ only in the two flags given to
            // DetermineNextTarget: (true, true) for a building, (false, true) for an enemy and
            // (false, false) for a partner.
            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetBuilding: {
                AIOffenseTroops aiTroops = Project2App.instance.combatManager.FindOffenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.DetermineNextTarget(true, true, keyData.targets[0]);
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetEnemy: {
                AIOffenseTroops aiTroops = Project2App.instance.combatManager.FindOffenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.DetermineNextTarget(false, true, keyData.targets[0]);
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopTargetPartner: {
                AIOffenseTroops aiTroops = Project2App.instance.combatManager.FindOffenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.DetermineNextTarget(false, false, keyData.targets[0]);
                }
            }
            break;

            // The defense keys pass true for an enemy and false for a partner.
            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseTroopTargetEnemy: {
                AIDefenseTroops aiTroops = Project2App.instance.combatManager.FindDefenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.DetermineNextTarget(true, keyData.targets[0]);
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseTroopTargetPartner: {
                AIDefenseTroops aiTroops = Project2App.instance.combatManager.FindDefenseTroopsAI(keyData.guid);
                if (aiTroops != null) {
                    aiTroops.DetermineNextTarget(false, keyData.targets[0]);
                }
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_TimeScale: {
                // For this key spot.x carries the time scale.
                Time.timeScale = keyData.spot.x;
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_MoveCamera: {
                // spot holds the camera destination, and 0.5 is passed as the move's third
                // argument.
                Mit2DCamera.MoveTo(keyData.spot.x, keyData.spot.y, 0.5f);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_Dialogue: {
                // Time is paused before the dialogue is shown, and resumes when the dialogue calls
                // back to Play.
                Pause();
                GUIDialogue.instance.ShowDialogue(keyData.guid);
                GUIDialogue.instance.SetCallBack(Play);
                GUIDialogue.instance.SetIgnoreNextDialogueTimer(true);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_FireStone: {
                Pause();
                // spot and direction become the start and end markers of the fire stone drag.
                OBFireStoneStep0(keyData.spot, keyData.direction);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_SendTroops: {
                Pause();
                // Playback stays paused until the player presses the highlighted barracks button.
                OBSendTroops(keyData.guid);
            }
            break;

            case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_ShowSkipButton: {
                GUIHUDFight.instance.m_SkipOpenningBattleButton.gameObject.SetActive(true);
            }
            break;
        }
    }

    /// <summary>
    /// -1 while no fire stone sequence is running; the steps are handled in Update.
    /// </summary>
    private int m_OBFireStoneStep = -1;

    /// <summary>
    /// Marker over the button the player must press; OBSendTroops also uses it.
    /// </summary>
    private GameObject m_OBFireStoneButtonIndicator;
    private GameObject m_OBFireStoneStartIndicator;
    private GameObject m_OBFireStoneEndIndicator;
    /// <summary>
    /// Fixed guide arrow from the start marker to the end marker.
    /// </summary>
    private GameObject m_OBFireStoneDirIndicator1;
    /// <summary>
    /// Arrow that follows the drag; it is recreated on each new press.
    /// </summary>
    private GameObject m_OBFireStoneDirIndicator2;

    /// <summary>
    /// All three markers come from one prefab. The button marker sits on the GUI layer at z -500
    /// over the god power button; the start and end markers sit at z -50 and stay hidden. The
    /// button is then enabled, and the sequence waits at step 0 for its click.
    /// </summary>
    private void OBFireStoneStep0(Vector2 start, Vector2 end) {
        m_OBFireStoneButtonIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject);
        m_OBFireStoneButtonIndicator.layer = LayerMask.NameToLayer("GUI");
        m_OBFireStoneButtonIndicator.transform.position = new Vector3(GUIHUDFight.instance.m_OBGodPowerButton.itemObject.transform.position.x, GUIHUDFight.instance.m_OBGodPowerButton.itemObject.transform.position.y, -500f);

        m_OBFireStoneStartIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject);
        m_OBFireStoneStartIndicator.transform.position = new Vector3(start.x, start.y, -50f);
        m_OBFireStoneStartIndicator.SetActive(false);

        m_OBFireStoneEndIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject);
        m_OBFireStoneEndIndicator.transform.position = new Vector3(end.x, end.y, -50f);
        m_OBFireStoneEndIndicator.SetActive(false);

        GUIHUDFight.instance.m_OBGodPowerButton.skillButton.OnClickUIItem += OnOBGodPowerButtonClick;
        GUIHUDFight.instance.m_OBGodPowerButton.skillButton.enabled = true;

        m_OBFireStoneStep = 0;
    }

    /// <summary>
    /// Greys the button, shows 0/6 on it and disables it, then reveals both markers. The guide
    /// arrow is placed at the start marker, 0.1 further along z, and turned toward the end marker.
    /// </summary>
    private void OBFireStoneStep1() {
        m_OBFireStoneButtonIndicator.SetActive(false);
        GUIHUDFight.instance.m_OBGodPowerButton.skillIcon.color = new Color(0.33f, 0.33f, 0.33f);
        GUIHUDFight.instance.m_OBGodPowerButton.timesText.text = "0/6";
        GUIHUDFight.instance.m_OBGodPowerButton.skillButton.enabled = false;

        m_OBFireStoneStartIndicator.SetActive(true);
        m_OBFireStoneEndIndicator.SetActive(true);

        m_OBFireStoneDirIndicator1 = Instantiate(Resources.Load("Prefabs/Effect/DirectArrow_Icon") as GameObject);
        m_OBFireStoneDirIndicator1.SetActive(true);
        m_OBFireStoneDirIndicator1.transform.position = new Vector3(m_OBFireStoneStartIndicator.transform.position.x, m_OBFireStoneStartIndicator.transform.position.y, m_OBFireStoneStartIndicator.transform.position.z + 0.1f);
        float angle = WelriNia.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, m_OBFireStoneEndIndicator.transform.position) - 90;
        Quaternion rot = Quaternion.Euler(0, 0, angle);
        m_OBFireStoneDirIndicator1.transform.localRotation = rot;

        m_OBFireStoneStep = 1;
    }

    /// <summary>
    /// Spawns the drag arrow at the start marker; Update rotates it each frame while the mouse
    /// button is held.
    /// </summary>
    private void OBFireStoneStep2() {
        m_OBFireStoneDirIndicator2 = Instantiate(Resources.Load("Prefabs/Effect/DirectArrow_Icon") as GameObject);
        m_OBFireStoneDirIndicator2.SetActive(true);
        m_OBFireStoneDirIndicator2.transform.position = new Vector3(m_OBFireStoneStartIndicator.transform.position.x, m_OBFireStoneStartIndicator.transform.position.y, m_OBFireStoneStartIndicator.transform.position.z + 0.1f);

        m_OBFireStoneStep = 2;
    }

    /// <summary>
    /// Removes every marker and arrow, resumes time and returns the sequence to idle.
    /// </summary>
    private void OBFireStoneStep3() {
        Destroy(m_OBFireStoneButtonIndicator);
        Destroy(m_OBFireStoneStartIndicator);
        Destroy(m_OBFireStoneEndIndicator);
        Destroy(m_OBFireStoneDirIndicator1);
        Destroy(m_OBFireStoneDirIndicator2);

        Play();

        m_OBFireStoneStep = -1;
    }

    private void OnOBGodPowerButtonClick(tk2dUIItem clickedUIItem) {
        // The handler acts only in step 0, so clicks at any other time are ignored.
        if (m_OBFireStoneStep == 0) {
            OBFireStoneStep1();
        }
    }

    private void OBSendTroops(int guid) {
        tk2dUIItem uiItem = null;
        // guid 8 selects the send-row button of the first barracks submenu; any other value
        // indexes that submenu's citizen items.
        if (guid == 8) {
            uiItem = GUIHUDFight.instance.BarrackSubMenus[0].sendRowButton;
        } else {
            uiItem = GUIHUDFight.instance.BarrackSubMenus[0].citizenItems[guid].citizenButton;
        }

        uiItem.OnClickUIItem += OnOBSendTroopsButtonClick;
        uiItem.enabled = true;

        // The button is marked with an indicator on the GUI layer at z -500, and playback stays
        // paused until the button is clicked.
        m_OBFireStoneButtonIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject);
        m_OBFireStoneButtonIndicator.layer = LayerMask.NameToLayer("GUI");
        m_OBFireStoneButtonIndicator.transform.position = new Vector3(uiItem.transform.position.x, uiItem.transform.position.y, -500f);
    }

    private void OnOBSendTroopsButtonClick(tk2dUIItem clickedUIItem) {
        // The marker is removed and the clicked button is disabled before time resumes.
        Destroy(m_OBFireStoneButtonIndicator);
        clickedUIItem.enabled = false;

        Play();
    }
}
