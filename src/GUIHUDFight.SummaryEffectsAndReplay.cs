/*
 * Runs the post-battle and replay side of the fight HUD. It plays treasure-box reward effects:
 * coin or soul copies fly to an icon, and only the first one starts the bonus count-up and the
 * icon pulse. It also handles leaving the combat summary, the rank-up popup, and the end-battle
 * confirm box. On the replay side it controls start timing, speed, the replay summary screen and
 * the mercenary cooldown slots. Much of the sequencing goes through string-named Invoke calls on
 * this component, so CancelInvoke elsewhere can drop pending steps. Time.timeScale is shared
 * state: replay speed, exit and tutorial code all write it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using DG.Tweening;
using Facebook.Unity;
using Robot;

public partial class GUIHUDFight : MonoBehaviour {
  /// <summary>
  /// Spawns a burst of reward copies whose count grows with the square of log base 8 of the income.
  /// Non-positive income shows nothing.
  /// </summary>
  private void BeginShowTreasureBoxGoldSPAnimation(int type, int income) {
    if (income <= 0) return;

    // Example: income 4096 gives log8 = 4, so 4 * 4 / 1.5 = 10.67, truncated to 10 copies; income
    // 1 gives log 0, so 0.
    int effectCounter = (int)(Mathf.Log(income, 8) * (Mathf.Log(income, 8) / 1.5f));

    // Small incomes round down to 0 and are lifted to one copy, so any positive income shows at
    // least one effect.
    if (effectCounter <= 0) effectCounter = 1;
    else if (effectCounter > 100) effectCounter = 100;

    // The first copy spawns at once and is the only one flagged as first.
    ShowTreasureBoxGoldSPAnimation(type, true);

    // The loop starts at 1 because copy 0 was spawned above; with 10 copies the rest fire at 0.05s
    // to 0.45s. Invoke needs parameterless methods, hence the two wrapper methods below. Only type
    // 0 or 1 schedules anything.
    for (int i = 1; i < effectCounter; i++) {
      float delay = i * 0.05f;
      if (type == 0) Invoke("ShowTreasureBoxGoldAnimation", delay);
      else if (type == 1) Invoke("ShowTreasureBoxSPAnimation", delay);
    }
  }

  private void ShowTreasureBoxGoldAnimation() {
    ShowTreasureBoxGoldSPAnimation(0, false);
  }

  private void ShowTreasureBoxSPAnimation() {
    ShowTreasureBoxGoldSPAnimation(1, false);
  }

  /// <summary>
  /// type selects the prefab: 0 is the gold copy and 1 is the soul/SP copy. No other value loads a
  /// prefab.
  /// </summary>
  public void ShowTreasureBoxGoldSPAnimation(int type, bool first) {
    GameObject copyResource = null;
    if (type == 0) copyResource = Resources.Load("Prefabs/Effect/Gold_PL_CSM") as GameObject;
    else if (type == 1) copyResource = Resources.Load("Prefabs/Effect/Soul_PL_CSM") as GameObject;

    GameObject objCopy = Instantiate(copyResource);
    // One unit closer on z than the box-open effect, so the copy is placed in front of it.
    Vector3 pos = new Vector3(m_CSMTreasureBoxOpenEffect.transform.position.x, m_CSMTreasureBoxOpenEffect.transform.position.y, m_CSMTreasureBoxOpenEffect.transform.position.z - 1);
    // The integer overload of Random.Range excludes the maximum, so each offset is a whole number
    // from -5 to 4.
    pos.x += Random.Range(-5, 5);
    pos.y += Random.Range(-5, 5);
    objCopy.transform.position = pos;

    ResourceIconAnimator resourceIconAnimator = objCopy.GetComponent<ResourceIconAnimator>();
    // The copy is sent to the matching got-icon and reports back through the icon-effect callback
    // for its type.
    if (type == 0) objCopy.GetComponent<ResourceIconAnimator>().Init(m_CSMGotGoldIcon.transform, 600, false, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, ShowCSMGoldIconEffect, true);
    else if (type == 1) objCopy.GetComponent<ResourceIconAnimator>().Init(m_CSMGotSPIcon.transform, 600, false, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, ShowCSMSPIconEffect, true);

    // Only the first copy carries true, which gates the one-time text count-up and icon pulse in
    // the callbacks.
    resourceIconAnimator.BoolAttrib = first;
    objCopy.SetActive(true);
  }

  /// <summary>
  /// Called per arriving gold copy: each arrival gets its own flash, removed after 3 seconds, and a
  /// sound.
  /// </summary>
  public void ShowCSMGoldIconEffect(bool first, int oldValue) {
    GameObject objCopy = Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetGold") as GameObject);
    objCopy.transform.position = m_CSMGotGoldIcon.transform.position;
    Destroy(objCopy, 3.0f);

    Project2App.PlaySoundEffectOneShotByGUID((int)S_SourceID.FX_GOLD_ICON);

    if (first) {
      // Counts the bonus text from 0 up to m_GotedBonusGold over 0.6s; the pulse grows the icon to
      // 1.2x and back, 0.3s each way.
      DOTween.To(x => UpdateCSMBounsGoldTextWithAnimation(x), 0, m_GotedBonusGold, 0.6f);
      DOTween.Sequence()
        .Append(m_CSMGotGoldIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).SetEase(Ease.InElastic, 0.3f, 0f))
        .Append(m_CSMGotGoldIcon.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutElastic, 0.3f, 0f));
    }
  }

  /// <summary>
  /// Soul/SP twin of the gold callback, using the SP icon, sound, bonus value and text.
  /// </summary>
  public void ShowCSMSPIconEffect(bool first, int oldValue) {
    GameObject objCopy = Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetSoul") as GameObject);
    objCopy.transform.position = m_CSMGotSPIcon.transform.position;
    Destroy(objCopy, 3.0f);

    Project2App.PlaySoundEffectOneShotByGUID((int)S_SourceID.FX_SOUL_ICON);

    if (first) {
      DOTween.To(x => UpdateCSMBounsSPTextWithAnimation(x), 0, m_GotedBonusSP, 0.6f);
      DOTween.Sequence()
        .Append(m_CSMGotSPIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).SetEase(Ease.InElastic, 0.3f, 0f))
        .Append(m_CSMGotSPIcon.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutElastic, 0.3f, 0f));
    }
  }

  private void UpdateCSMBounsGoldTextWithAnimation(float value) {
    // N0 rounds the tweened float and groups thousands, e.g. 1234.6 shows as "+1,235".
    m_CSMGotBonusGoldNumberText.text = '+' + string.Format("{0:N0}", value);
  }

  private void UpdateCSMBounsSPTextWithAnimation(float value) {
    m_CSMGotBonusSPNumberText.text = '+' + string.Format("{0:N0}", value);
  }

  private void OnCSMReplayButtonClick(tk2dUIItem clickedUIItem) {
  }

  /// <summary>
  /// Teardown order matters: effects are hidden and the battle is confirmed before combat exits,
  /// and the summary menu closes before the next menu opens.
  /// </summary>
  private void OnCSMBackToMapMenuButtonClick(tk2dUIItem clickedUIItem) {
    // Assumes m_CSMTreasureBoxItemEffect holds at least three entries.
    for (int i = 0; i < 3; i++) {
      m_CSMTreasureBoxItemEffect[i].SetActive(false);
    }

    for (int i = 0; i < m_SummaryBgEffect.Length; i++) {
      m_SummaryBgEffect[i].SetActive(false);
    }

    EndBattleConfirm();

    m_MoodMenu.GetComponent<MoodMenu>().SendMood();

    for (int i = 0; i < m_CSMStarIcon.Length; ++i) {
      iTween.Stop(m_CSMStarIcon[i].gameObject);
    }

    // Cancels pending star-fly steps so they cannot fire on a summary that is already closed.
    if (IsInvoking("OnWaitEndStarFlyAgain")) {
      CancelInvoke("OnWaitEndStarFlyAgain");
    }
    if (IsInvoking("OnStarFlyEnd")) {
      CancelInvoke("OnStarFlyEnd");
    }
    Project2App.instance.combatManager.ExitCombat();

    m_CombatSummaryMenu.SetActive(false);

    // Revenge and practice fights go straight to the main state; every other mode returns to the
    // PVP/PVE menu.
    if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge || m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
      BackToMainState();
    } else {
      OpenPVPPVEMenu();
    }
  }

  private void EnableCSMButton() {
    m_CSMReplayButton.enabled = true;
    m_CSMBackToMapMenuButton.enabled = true;
  }

  /// <summary>
  /// Offers the mood panel after PVP fights, unless a treasure box is still waiting to open.
  /// </summary>
  private void ShowMoodMenu() {
    if (m_IsWaitForBoxOpen) return;	//开宝箱的动画还没出现时

    if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pvp) {
      // Replays never offer the mood panel.
      if (!Project2App.instance.combatManager.IsReplayMode) {
        m_MoodMenu.GetComponent<MoodMenu>().ShowPanel();
      }
      // A practice fight against one's own base hides the whole mood menu. This runs after
      // ShowPanel, so hiding wins.
      if (m_CombatData.atkRoleDBID == m_CombatData.defRoleDBID && m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
        m_MoodMenu.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Pops the panel in from 3x scale to normal over 0.66s, fills in rank icon, caption and rank
  /// name, then schedules the sound and the fade-out.
  /// </summary>
  private void ShowRankUpgradePanel() {
    m_RankUpgradePanel.SetActive(true);
    m_RankUpgradePanel.transform.localScale = new Vector3(3f, 3f, 1f);
    m_RankUpgradePanel.transform.DOScale(new Vector3(1f, 1f, 1f), 0.66f).SetEase(Ease.InQuart);
    m_RankUpgradePVPIcon.SetSpriteByExp(m_NewPvpPoint);
    m_RankUpgradeText.text = GameDataDB.StrID((int)LanguageID.STR_PVP_RANK_UPGRADE);
    // The level table is read at m_NewPvpLv + 1, one above the stored level value.
    S_PvpLv_Tmp pvpLvTemplate = GameDataDB.PvpLvDB.GetData(m_NewPvpLv + 1);
    m_RankUpgradeRankText.text = pvpLvTemplate.Name_CH;
    m_RankUpgradeEffect.SetActive(true);

    // The panel stays up about 3 seconds; the sound at 0.33s lands midway through the scale-in.
    Invoke("FadeOutUpgradePanel", 3.0f);

    Invoke("PlayRankUpgradeSound", 0.33f);
  }

  private void PlayRankUpgradeSound() {
    Project2App.PlaySoundEffectOneShotByGUID((int)S_SourceID.BGM_ACTORPOWERUP);
  }

  /// <summary>
  /// Shrinks the panel to zero over 0.33s and only deactivates it once the tween completes, so the
  /// shrink stays visible.
  /// </summary>
  private void FadeOutUpgradePanel() {
    m_RankUpgradePanel.transform.DOScale(new Vector3(0f, 0f, 1f), 0.33f).SetEase(Ease.InQuart)
      .OnComplete(() => CloseOutUpgradePanel());
  }

  private void CloseOutUpgradePanel() {
    m_RankUpgradePanel.SetActive(false);
  }

  public void ShowBattleMessage(string message) {
    m_BattleMessageMenu.SetActive(true);
    m_BattleMessageText.text = message;
  }

  public void HideBattleMessage() {
    m_BattleMessageMenu.SetActive(false);
  }

  /// <summary>
  /// Configures the shared OK/Cancel singleton with this battle's texts and handlers before opening
  /// it. Callers that reuse the box must set their own handlers.
  /// </summary>
  private void OnEndBattleButtonClick(tk2dUIItem clickedUIItem) {
    Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID((int)LanguageID.STR_TITLE_POPUP_CONFIRM_END_BATTLE));
    Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID((int)LanguageID.STR_POPUP_CONFIRM_END_BATTLE));
    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnEndBattleOKClick);
    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnEndBattleCancelClick);
    Singleton<GUIOKCancelBox>.instance.OpenEX();
  }

  /// <summary>
  /// Closes the box before ending combat, so the box does not stay open over whatever EndCombat
  /// brings up.
  /// </summary>
  private void OnEndBattleOKClick(tk2dUIItem uiItem) {
    Singleton<GUIOKCancelBox>.instance.CloseEX();

    Project2App.instance.combatManager.EndCombat();
  }

  private void OnEndBattleCancelClick(tk2dUIItem uiItem) {
    Singleton<GUIOKCancelBox>.instance.CloseEX();
  }

  public bool IsMouseOnEndBattleButton() {
    if (IsMouseOnButton(m_EndBattleButton)) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// The opening battle plays its story first and waits 19s before the replay starts. Other replays
  /// start after 2s. Step 0 marks the story as still playing for the skip button.
  /// </summary>
  public void PrepareStartReplay() {
    if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
      m_OpenningBattleStep = 0;
      m_OpenningBattleStory.SetActive(true);
      Invoke("StartReplay", 19f);
    } else {
      Invoke("StartReplay", 2f);
    }
  }

  /// <summary>
  /// Reached by the scheduled Invoke or directly by the skip button. In the opening battle it
  /// removes the story, moves to step 1 and hides the skip button before the replay starts.
  /// </summary>
  private void StartReplay() {
    if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
      Destroy(m_OpenningBattleStory);
      m_OpenningBattleStep = 1;
      m_SkipOpenningBattleButton.gameObject.SetActive(false);
    }

    Project2App.instance.combatManager.CombatReplayer.Replay();
  }

  /// <summary>
  /// Resets timeScale first, because the speed button may have left the game at 2x or 4x after
  /// leaving the replay. AI and combat stop before the replayer.
  /// </summary>
  private void OnExitReplayButtonClick(tk2dUIItem clickedUIItem) {
    Time.timeScale = 1.0f;
    Project2App.instance.combatManager.StopAllAI();
    Project2App.instance.combatManager.ExitCombat();
    Project2App.instance.combatManager.CombatReplayer.Stop();
    BackToMainState();
  }

  /// <summary>
  /// Cycles 1x, 2x, 4x and back to 1x. Exact float comparisons work because only these literal
  /// values are assigned here. Any other scale, such as 0 during a tutorial, leaves the speed and
  /// label unchanged.
  /// </summary>
  private void OnReplaySpeedUpButtonClick(tk2dUIItem clickedUIItem) {
    if (Time.timeScale == 1.0f) {
      Time.timeScale = 2.0f;
      m_ReplaySpeedUpButtonText.text = "2X";
    } else if (Time.timeScale == 2.0f) {
      Time.timeScale = 4.0f;
      m_ReplaySpeedUpButtonText.text = "4X";
    } else if (Time.timeScale == 4.0f) {
      Time.timeScale = 1.0f;
      m_ReplaySpeedUpButtonText.text = "1X";
    }
    // Refreshes the label's shadow text to match the new string.
    m_ReplaySpeedUpButtonText.GetComponent<MitShadowText>().UpdateFont();
  }

  /// <summary>
  /// Restores normal speed and clears every pending Invoke on this component, including any
  /// scheduled tutorial or panel steps. The summary then appears 2.5s later.
  /// </summary>
  public void BeforeEndReplay() {
    Time.timeScale = 1.0f;
    CancelInvoke();
    Invoke("ShowReplaySummaryMenu", 2.5f);
  }

  /// <summary>
  /// Fills the replay summary from m_CombatData and the combat manager: result art and music,
  /// stars, percent, mood, sent-troop list and animated resource bars.
  /// </summary>
  public void ShowReplaySummaryMenu() {
    CloseInCombatUI();
    Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
    m_ReplaySummaryMenu.SetActive(true);

    // Practice fights give no resources, so the resource panel is hidden.
    if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) m_RSMResourceSummaryPanel.SetActive(false);
    else m_RSMResourceSummaryPanel.SetActive(true);

    // Any star counts as a win for the picture and music.
    if (m_CombatData.starCounter > 0) {
      m_CSMLoseWinPic.SetSprite("Pic_Win_Big_new");
      Project2App.instance.PlayBGMusicByGUID((int)S_SourceID.BGM_WIN);
    } else {
      m_CSMLoseWinPic.SetSprite("Pic_Lose_Big_new");
      Project2App.instance.PlayBGMusicByGUID((int)S_SourceID.BGM_COMBAT1);
    }

    // Assumes m_RSMStarIcon has at least starCounter entries.
    for (int i = 0; i < m_CombatData.starCounter; ++i) {
      m_RSMStarIcon[i].gameObject.SetActive(true);
    }
    m_RSMPercentText.text = m_CombatData.gotedPercent.ToString() + "%";

    // With the resource panel hidden, the star row and percent text are centred at x = 0 and keep
    // their y and z.
    if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
      m_RSMStarIcon[0].gameObject.transform.parent.transform.localPosition = new Vector3(0, m_RSMStarIcon[0].gameObject.transform.parent.transform.localPosition.y, m_RSMStarIcon[0].gameObject.transform.parent.transform.localPosition.z);
      m_RSMPercentText.gameObject.transform.localPosition = new Vector3(0, m_RSMPercentText.gameObject.transform.localPosition.y, m_RSMPercentText.gameObject.transform.localPosition.z);
    }

    GameObject moodObject = m_ReplaySummaryMenu.transform.Find("Mood").gameObject;
    // Mood 0 means no mood, so the icon is hidden. Otherwise the number picks the sprite, e.g.
    // mood 3 uses "Icon_emotions_3".
    if (Project2App.instance.combatManager.m_ReplayMood == 0) {
      moodObject.SetActive(false);
    } else {
      string spriteName = string.Format("Icon_emotions_{0}", Project2App.instance.combatManager.m_ReplayMood);
      moodObject.transform.Find("Icon").GetComponent<tk2dSprite>().SetSprite(spriteName);
      moodObject.SetActive(true);
    }

    //出兵列表
    m_RSMSandTroopsList.CreateListGraphics();
    m_RSMSandTroopsList.m_ScrollableArea.OnScroll += m_RSMSandTroopsList.OnScroll;

    m_RSMSandTroopsCaption.text = GameDataDB.StrID((int)LanguageID.STR_SAND_TROOP_LIST_CAPTION);
    List<SentTroops> sentList = Project2App.instance.combatManager.GetSentTroops();
    //把神技編號塞到出兵編號後面一併送出去, 神技編號用10000+神技編號轉換
    List<int> battleMiscInfo = new List<int>();
    // God powers come first, offset by 10000 so the list can tell them from troop ids. For
    // example, god power 5 plus troops 101 and 102 gives [10005, 101, 102].
    for (int x = 0; x < Project2App.instance.combatManager.UsedGodPower.Count; x++) {
      battleMiscInfo.Add(10000 + Project2App.instance.combatManager.UsedGodPower[x].guid);
    }
    for (int i = 0; i < sentList.Count; i++) {
      int troopsGUID = sentList[i].guid;	//出兵編號
      battleMiscInfo.Add(troopsGUID);
    }
    m_RSMSandTroopsList.m_DisplayData = battleMiscInfo;
    m_RSMSandTroopsList.UpdateListGraphics();
    m_RSMSandTroopsList.RefreshAllListObject();
    m_RSMTotalSandTroopsText.text = GameDataDB.StrID((int)LanguageID.STR_TOTALSANDTROOPS_TEXT) + Project2App.instance.combatManager.SentTroopsCount.ToString() + GameDataDB.StrID((int)LanguageID.STR_TAIL_END);

    m_RSMGotGoldNumberText.text = 'x' + string.Format("{0:N0}", m_CombatData.gotedGold);
    m_RSMGotGoldProgressBar.Value = 0;
    // The bar tweens linearly from 0 to the gained/available ratio in 1s. The float cast avoids
    // integer division, e.g. 300 of 1200 gives 0.25.
    DOTween.To(() => m_RSMGotGoldProgressBar.Value, x => m_RSMGotGoldProgressBar.Value = x, (float)m_CombatData.gotedGold / m_CombatData.resGold, 1.0f)
      .SetEase(Ease.Linear);

    m_RSMGotSPNumberText.text = 'x' + string.Format("{0:N0}", m_CombatData.gotedSP);
    m_RSMGotSPProgressBar.Value = 0;
    DOTween.To(() => m_RSMGotSPProgressBar.Value, x => m_RSMGotSPProgressBar.Value = x, (float)m_CombatData.gotedSP / m_CombatData.resSP, 1.0f)
      .SetEase(Ease.Linear);
  }

  public void OnRSMReturnButtonClick(tk2dUIItem clickedUIItem) {
    Project2App.instance.combatManager.ExitCombat();
    BackToMainState();
  }

  /// <summary>
  /// Builds one replay slot per distinct mercenary sent in the replay. Slots are cloned from the
  /// "CitizenItem" template and placed 90 units apart along x.
  /// </summary>
  private void OpenReplayMercenaryPanel() {
    int slotNumber = 0;

    GameObject obj = m_ReplayMercenaryPanel.transform.Find("CitizenItem").gameObject;
    // The icon list is rebuilt on every call.
    m_ReplayMercenaryIcons = new List<UIItemBarrackCitizen>();
    for (int i = 0; i < Project2App.instance.combatManager.ReplayData.replayKeyData.Count; ++i) {
      ReplayKeyData replayKeyData = Project2App.instance.combatManager.ReplayData.replayKeyData[i];
      if (replayKeyData.type == ENUM_ReplayKeyType.ENUM_ReplayKeyType_SendTroops && replayKeyData.guid >= 1000) {	// 1000 = startOffset, an offset needed to make mercenary barracks keys
        int citizenGUID = replayKeyData.guid;
        bool exists = false;
        // Linear search for duplicates, so a mercenary sent several times gets one slot.
        for (int j = 0; j < m_ReplayMercenaryIcons.Count; ++j) {
          if (m_ReplayMercenaryIcons[j].guid == citizenGUID) {
            exists = true;
            break;
          }
        }

        if (!exists) {
          // Mercenary send keys are looked up by key directly in the attacker's citizen data.
          S_CitizenData citizenData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[citizenGUID];
          S_Citizen_Tmp citizenTemplete = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
          if (citizenTemplete == null) {
            Debug.LogError("citizenTemplete == null!");
            // A missing template stops the whole build. The panel stays hidden because activation
            // happens only after the loop.
            return;
          }

          UIItemBarrackCitizen item = new UIItemBarrackCitizen();

          item.guid = citizenGUID;
          item.itemObject = Instantiate(obj);
          item.itemObject.name = "Slot" + slotNumber.ToString();
          item.itemObject.transform.parent = obj.transform.parent;
          item.itemObject.transform.localPosition = new Vector3(obj.transform.localPosition.x + (slotNumber * 90), obj.transform.localPosition.y, obj.transform.localPosition.z);
          item.citizenButton = item.itemObject.transform.Find("CitizenButton").gameObject.GetComponent<tk2dUIItem>();
          // Replay slots are display only, so the button is disabled; deadTime 0 means no cooldown
          // is running.
          item.citizenButton.enabled = false;
          item.buttonBackground = item.itemObject.transform.Find("CitizenButton/ButtonGraphic").gameObject.GetComponent<tk2dSprite>();
          item.disableMask = item.itemObject.transform.Find("CitizenButton/DisableGraphic").gameObject.GetComponent<tk2dSprite>();
          item.portrait = item.itemObject.transform.Find("CitizenButton/Portrait").gameObject.GetComponent<tk2dSprite>();
          item.guidText = item.itemObject.transform.Find("CitizenButton/GUIDText").gameObject.GetComponent<TextMeshPro>();
          item.starIcon = item.itemObject.transform.Find("CitizenButton/StarIcon").gameObject.GetComponent<tk2dSprite>();
          item.levelText = item.itemObject.transform.Find("CitizenButton/LevelText").gameObject.GetComponent<TextMeshPro>();
          item.colddownProgressBar = item.itemObject.transform.Find("CitizenButton/ColddownProgressBar").gameObject.GetComponent<tk2dUIProgressBar>();
          item.colddownProgressBar.Value = 0;
          item.colddownProgressBar.gameObject.SetActive(false);
          item.deadTime = 0;

          if (!item.portrait.SetSprite(citizenTemplete.ResID)) Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", ResID: " + citizenTemplete.ResID);
          // The frame and star sprite names come from the template's star level.
          item.buttonBackground.SetSprite("Frame1_Star" + citizenTemplete.StarLV);
          item.starIcon.SetSprite("Icon_Star" + citizenTemplete.StarLV);
          item.levelText.text = "<sub>Lv </sub>" + citizenData.normalLV;

          m_ReplayMercenaryIcons.Add(item);

          slotNumber++;
        }
      }
    }
    // Shows the panel only if at least one slot was built. It also hides the template and sets
    // m_HaveMercenary, which the per-frame cooldown updates check.
    if (slotNumber > 0) {
      m_ReplayMercenaryPanel.SetActive(true);
      m_ReplayMercenaryCaption.text = GameDataDB.StrID((int)LanguageID.STR_BARRACK_MERCENARY_CAPTION);
      m_ReplayMercenaryCaption.GetComponent<MitOutlineText>().UpdateFont();
      obj.SetActive(false);
      m_HaveMercenary = true;
    }
  }

  /// <summary>
  /// Greys out the first slot whose guid matches; no match changes nothing.
  /// </summary>
  public void OnReplayMercenarySend(int guid) {
    for (int i = 0; i < m_ReplayMercenaryIcons.Count; ++i) {
      if (m_ReplayMercenaryIcons[i].guid == guid) {
        m_ReplayMercenaryIcons[i].disableMask.gameObject.SetActive(true);
        break;
      }
    }
  }

  /// <summary>
  /// The null check tolerates deaths reported before the panel list exists. The death time starts
  /// the cooldown bar.
  /// </summary>
  public void OnReplayMercenaryDead(int guid) {
    if (m_ReplayMercenaryIcons != null) {
      for (int i = 0; i < m_ReplayMercenaryIcons.Count; ++i) {
        if (m_ReplayMercenaryIcons[i].guid == guid) {
          m_ReplayMercenaryIcons[i].colddownProgressBar.gameObject.SetActive(true);
          m_ReplayMercenaryIcons[i].deadTime = Time.time;
          break;
        }
      }
    }
  }

  /// <summary>
  /// Progress is elapsed time over the cooldown, e.g. 4s into a 10s cooldown gives 0.4. At 1 or
  /// more the slot clears its timer, bar and grey mask.
  /// </summary>
  private void UpdateReplayMercenaryProgressBar() {
    if (m_HaveMercenary) {
      for (int i = 0; i < m_ReplayMercenaryIcons.Count; ++i) {
        UIItemBarrackCitizen slotData = m_ReplayMercenaryIcons[i];
        if (slotData.deadTime > 0) {
          slotData.colddownProgressBar.Value = (Time.time - slotData.deadTime) / GameDefine.COMBAT_MERCENARY_CD;
          if (slotData.colddownProgressBar.Value >= 1f) {
            slotData.deadTime = 0;
            slotData.colddownProgressBar.gameObject.SetActive(false);
            slotData.disableMask.gameObject.SetActive(false);
          }
        }
      }
    }
  }

  /// <summary>
  /// Live-combat version that treats the last barrack sub-menu as the mercenary tab. It skips empty
  /// slots (guid -1) and handles only disabled, cooling slots.
  /// </summary>
  private void UpdateMercenaryProgressBar() {
    if (m_HaveMercenary) {
      for (int i = 0; i < m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems.Count; ++i) {
        UIItemBarrackCitizen item = m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[i];
        if (item.guid != -1 && item.citizenButton.enabled == false && item.deadTime > 0) {
          item.colddownProgressBar.Value = (Time.time - item.deadTime) / GameDefine.COMBAT_MERCENARY_CD;
          if (item.colddownProgressBar.Value >= 1f) {
            item.deadTime = 0;
            item.colddownProgressBar.gameObject.SetActive(false);
            // A finished cooldown makes the slot usable again and adds one to the tab's remaining
            // count, e.g. "x2" becomes "x3".
            item.citizenButton.enabled = true;
            item.disableMask.gameObject.SetActive(false);
            m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops++;
            m_BarrackTabs[m_BarrackSubMenus.Count - 1].numberText.text = "x" + m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops.ToString();
          }
        }
      }
    }
  }

  /// <summary>
  /// Uses the current Facebook session if there is one; otherwise it starts a login whose callbacks
  /// lead to the same account retrieval.
  /// </summary>
  private void OnGetSaveBackButtonClick(tk2dUIItem clickedUIItem) {
    if (Project2App.instance.FacebookSys.IsLoggedIn()) {
      FacebookRole userProfile = FacebookLogin.GetPlayerProfile();

      if (userProfile != null) {
        FacebookLoginSuccess(userProfile.Id, userProfile.Name);
      } else {
        Singleton<GUIMessageBox>.instance.Show("取得Facebook profile失敗, 無法取回進度.", "取得Facebook profile失敗", ENUM_MessageBoxType.OK, OnGetSaveBackMessageClose);
        // Stores the box's current z before pushing it to -500 so the close handler can put it
        // back.
        m_GUIMessageBoxZ = Singleton<GUIMessageBox>.instance.transform.position.z;
        Singleton<GUIMessageBox>.instance.transform.position = new Vector3(Singleton<GUIMessageBox>.instance.transform.position.x, Singleton<GUIMessageBox>.instance.transform.position.y, -500.0f);
      }
    } else {
      Project2App.instance.FacebookSys.FBLoginFacebook(FacebookLoginSuccess, FacebookLoginFail);
      Debug.Log("開始登入Facebook");
    }
  }

  /// <summary>
  /// Restores the z value stored before the message box was pushed forward.
  /// </summary>
  private void OnGetSaveBackMessageClose(tk2dUIItem uiItem) {
    Singleton<GUIMessageBox>.instance.transform.localPosition = new Vector3(Singleton<GUIMessageBox>.instance.transform.localPosition.x, Singleton<GUIMessageBox>.instance.transform.localPosition.y, m_GUIMessageBoxZ);
  }

  /// <summary>
  /// Only the Facebook id is used to retrieve the account.
  /// </summary>
  private void FacebookLoginSuccess(string facebookID, string facebookName) {
    Project2App.instance.TryToRetrieveAccount(ENUM_OpenIDType.ENUM_OpenID_Facebook, facebookID);
  }

  private void FacebookLoginFail() {
    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID((int)LanguageID.STR_USER_NOT_FOUND_OR_FB_NOT_SYNCED), GameDataDB.StrID((int)LanguageID.STR_FB_SYNC_FAIL), ENUM_MessageBoxType.OK, OnGetSaveBackMessageClose);
    m_GUIMessageBoxZ = Singleton<GUIMessageBox>.instance.transform.position.z;
    Singleton<GUIMessageBox>.instance.transform.position = new Vector3(Singleton<GUIMessageBox>.instance.transform.position.x, Singleton<GUIMessageBox>.instance.transform.position.y, -500.0f);
  }

  /// <summary>
  /// Step 0 skips the opening story. Step 1 skips the opening battle itself by ending combat.
  /// </summary>
  private void OnSkipOpenningBattleButtonClick(tk2dUIItem clickedUIItem) {
    if (m_OpenningBattleStep == 0) {
      m_OpenningBattleStory.SetActive(false);
      // Cancels the 19s scheduled start so the replay does not start a second time when it fires.
      CancelInvoke("StartReplay");
      StartReplay();
      m_OpenningBattleStep = 1;
      m_SkipOpenningBattleButton.gameObject.SetActive(false);

      //新手訓練營語音與話劇除錯記錄Skip開場過場
      Dictionary<string, object> evt1 = new Dictionary<string, object>();
      // The analytics event has a single placeholder parameter.
      evt1.Add("None", 0);
      Project2App.instance.m_TalkingDataManager.OnEvent("SkipOpeningStory", evt1);
    } else if (m_OpenningBattleStep == 1) {
      Project2App.instance.combatManager.EndCombat();

      //新手訓練營語音與話劇除錯記錄Skip開場
      Dictionary<string, object> evt2 = new Dictionary<string, object>();
      evt2.Add("None", 0);
      Project2App.instance.m_TalkingDataManager.OnEvent("SkipOpening", evt2);
    }
  }

  /// <summary>
  /// Starts the tutorial object with no delay.
  /// </summary>
  public void StartDispatchCitizenTutorial() {//派遣市民教學
    DelayTimeCreatTutorialObj("UserGuide_DispatchCitizenTutorial", 0.0f);
  }

  public void StartTargetingTutorial() {//鎖定標的教學
    DelayTimeCreatTutorialObj("UserGuide_TargetingToturial", 0.0f);
  }

  /// <summary>
  /// Waits 1.8s before showing the guide.
  /// </summary>
  public void StartAdvanceTutorial() {//戰鬥進階技巧教學
    Invoke("AdvanceTutorialStep1", 1.8f);
  }

  private void AdvanceTutorialStep1() {//戰鬥進階技巧教學
    Singleton<GUIUserGuide>.instance.ShowUserGuide(215);
    // Pauses the game. While timeScale is 0, scaled-time tweens and other Invoke calls on this
    // component stop advancing until something restores the scale.
    Time.timeScale = 0.0f;
  }
}
