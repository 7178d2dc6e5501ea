/*
 * Drives the fight HUD during and around a combat, with m_CombatData as the shared state; it is
 * null when no combat is active. Each frame Update refreshes the develop-build clock and the
 * progress bars for the current combat state, handles the tap that opens the end-of-combat
 * treasure box, and updates the Facebook system during the opening phase. BeginCombat starts
 * repeating jobs through Unity's name-based Invoke scheduling, and BeforeEndCombat cancels all of
 * them, locks the combat buttons and schedules NotifyServerEndCombat. Pressing the fight button
 * leads through an optional protection prompt to CheckGoldThenDoCombat. That method either starts
 * the server request, asks about resource space, or offers to buy the missing gold through
 * OnBuyGoldThenAttackConfirmOKClick.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Robot;

public partial class GUIHUDFight : MonoBehaviour
{
    // Update is called once per frame
    private void Update()
    {
        // BackToMainState sets m_CombatData to null, so after it none of the combat part of Update
        // runs.
        if (m_CombatData != null)
        {
            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_Battling ||
                m_CombatData.state == ENUM_CombatState.ENUM_CombatState_Replaying ||
                m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                // Update Timer
                if (Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Develop)
                {
                    // Elapsed time since combat start, shown as minutes:seconds:fraction. For
                    // example, 75.4567 gives the fraction string "0.4567". Dropping the "0."
                    // leaves "4567", and cutting to three digits leaves "456". Seconds are 15 and
                    // minutes are 1, so the text is "1:15:456". Seconds are not zero-padded.
                    float timer = Time.time - m_CombatData.combatStartTime;
                    string afterDot = (timer - Mathf.Floor(timer)).ToString();
                    if (afterDot.Length > 2)
                    {
                        afterDot = afterDot.Substring(2);
                    }
                    if (afterDot.Length > 3)
                    {
                        afterDot = afterDot.Substring(0, 3);
                    }
                    string seconds = (Mathf.FloorToInt(timer) % 60).ToString();
                    string minite = (Mathf.FloorToInt(timer) / 60).ToString();
                    m_ReplayTimerText.text = minite + ":" + seconds + ":" + afterDot;
                }

                // Live battles update four bars and replays update only the replay mercenary bar.
                // The opening phase gets only the clock above.
                if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_Battling)
                {
                    UpdateGodPowerProgressBar();
                    UpdateTargetingTacticalProgressBar();
                    UpdateAdvanceTacticalProgressBar();
                    UpdateMercenaryProgressBar();
                }
                if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_Replaying)
                {
                    UpdateReplayMercenaryProgressBar();
                }
            }
        }

        // The click is taken anywhere on screen. The flag is cleared at once, so the open sequence
        // runs only once per box.
        if (m_IsWaitForBoxOpen && Input.GetKeyDown(KeyCode.Mouse0))
        {
            m_CSMTreasureBoxEffect.SetActive(false);
            m_IsWaitForBoxOpen = false;
            m_CSMTreasureBoxOpenEffect.SetActive(true);
            if (m_GotedBonusGold > 0)
            {
                BeginShowTreasureBoxGoldSPAnimation((int)eTreasureBoxResourceType.Gold, m_GotedBonusGold);

            }
            if (m_GotedBonusSP > 0)
            {
                BeginShowTreasureBoxGoldSPAnimation((int)eTreasureBoxResourceType.SP, m_GotedBonusSP);
            }
            // There are three bonus text slots. Only those already filled with text are shown.
            for (int i = 0; i < 3; i++)
            {
                if (m_CSMBonusNumberText[i].text != "")
                {
                    m_CSMBonusNumberText[i].gameObject.SetActive(true);
                }
            }
            // With a rank change, the rank panel appears after 3 s and the summary button is
            // enabled after 6 s. Otherwise the button is enabled after 2 s. These Invoke calls use
            // method names as strings, so renaming those methods stops them firing without any
            // compile error.
            if (m_NewPvpLv > 0)
            {
                Invoke("ShowRankUpgradePanel", 3.0f);
                Invoke("EnableCSMButton", 6.0f);
            }
            else
            {
                Invoke("EnableCSMButton", 2.0f);
            }
            ShowMoodMenu();
        }

        if (m_CombatData != null && m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            Project2App.instance.FacebookSys.Update();
        }

    }


    public void BeginBattleConfirm()
    {
        // The tiny first delay makes the countdown tick almost at once, then once per second.
        // EndBattleConfirm cancels only this one job.
        InvokeRepeating("UpdateBattleConfirmTimer", 0.0001f, 1.0f);
    }

    public void EndBattleConfirm()
    {
        CancelInvoke("UpdateBattleConfirmTimer");
    }


    public void BeginCombat()
    {
        // The confirm countdown must stop before the combat jobs start, because both run as
        // repeating invokes on this component.
        EndBattleConfirm();
        m_BattleConfirmTimerPanel.SetActive(false);

        // The clock only runs when the combat has a positive time limit.
        if (Project2App.instance.combatManager.GetCombatMaxTime() > 0)
        {
            InvokeRepeating("UpdateTimer", 0.0001f, 1.0f);
        }
        // Troops are sent on a timer only in live play. The server notification below repeats
        // every 3 s in both live and replay mode.
        if (Project2App.instance.combatManager.IsReplayMode == false)
        {
            InvokeRepeating("SendTroops", GameDefine.COMBAT_SEND_INTERVAL, GameDefine.COMBAT_SEND_INTERVAL);
        }
        InvokeRepeating("NotifyServerSendTroops", 0.0001f, 3.0f);

        m_ItemMallPointUsed = 0;
    }

    public void BeforeEndCombat()
    {
        // With no argument, CancelInvoke stops every pending Invoke and InvokeRepeating on this
        // component, including the clock, troop sending and server notification. The end-combat
        // call is scheduled afterwards, so it is not cancelled.
        CancelInvoke();

        Singleton<GUIOKCancelBox>.instance.CloseEX();

        m_EndBattleButton.enabled = false;

        // Disable God Power Button
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
        {
            m_GodPowerButtons[i].skillButton.enabled = false;
        }

        // Disable Tatical Button
        m_TargetingTacticalButton.button.enabled = false;
        m_AdvanceTacticalButton.button.enabled = false;

        // Disable Mercenary Button
        for (int i = 0; i < m_BarrackSubMenus.Count; i++)
        {
            m_BarrackSubMenus[i].sendRowButton.enabled = false;

            for (int j = 0; j < m_BarrackSubMenus[i].citizenItems.Count; j++)
            {
                // Some citizen items have no button, so a null check comes before disabling.
                if (m_BarrackSubMenus[i].citizenItems[j].citizenButton != null)
                {
                    m_BarrackSubMenus[i].citizenItems[j].citizenButton.enabled = false;
                }
            }
        }

        Invoke("NotifyServerEndCombat", 2.5f);
    }

    public void NotifyServerBeginCombat()
    {
        // Each mode sends its own start request with 1 as the first argument. A mode outside these
        // three sends nothing.
        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                {
                    JsonSlot_Pve.StartPveGame(1, m_PVETemplete.GUID, Project2App.instance.combatManager.RivalLastLogoutTime);
                }
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                {
                    JsonSlot_Combat.PrepareCombat(1, m_CombatData.mode, m_CombatData.rivalPos, m_CombatData.defRoleDBID, m_CombatData.combatDBID, Project2App.instance.combatManager.RivalLastLogoutTime, false);
                }
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                {
                    JsonSlot_Event.PrepareEventGame(1, Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos, 0);
                }
                break;
        }
    }

    public void NotifyServerEndCombat()
    {
        // The in-combat UI is hidden before the combat manager is told the combat has ended.
        CloseInCombatUI();
        Project2App.instance.combatManager.NotifyServerEndCombat();
    }

    public void EndCombat()
    {
        // Only revenge fights report a result: Win if at least one star was earned, otherwise
        // Lose. The event RevengeCompleted is passed through m_TalkingDataManager. The summary
        // menu opens in every mode.
        if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge)
        {
            string result = "";
            if (m_CombatData.starCounter > 0)
            {
                result = "Win";
            }
            else
            {
                result = "Lose";
            }
            Dictionary<string, System.Object> eventValue = new Dictionary<string, System.Object>();
            eventValue.Add("Result", result);
            Project2App.instance.m_TalkingDataManager.OnEvent("RevengeCompleted", eventValue);
        }

        ShowCombatSummaryMenu();
    }

    public void CloseInCombatUI()
    {
        // This only deactivates HUD elements. Nothing here turns them back on.
        m_EndBattleButton.gameObject.SetActive(false);

        m_CountDownTimerMenu.SetActive(false);

        m_OpponentBaseDataMenu.gameObject.SetActive(false);
        m_PVEOpponentBaseDataMenu.gameObject.SetActive(false);
        m_EventOpponentBaseDataMenu.gameObject.SetActive(false);
        m_OpponentResourceDataMenu.SetActive(false);

        m_PVPPointInfoPanel.SetActive(false);

        m_StarMenu.SetActive(false);
        m_ReplayStarMenu.SetActive(false);

        m_BarrackMenu.SetActive(false);
        m_EnergyBar.gameObject.SetActive(false);

        // God Power
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
        {
            m_GodPowerButtons[i].itemObject.SetActive(false);
        }

        // Close Tactical Button
        m_TacticalButtonMenu.SetActive(false);

        // Close Item Mill Icon
        m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);

        m_TreasureBoxPanel.SetActive(false);

        m_ExitReplayButton.gameObject.SetActive(false);
    }

    public void OnFightButtonClick(tk2dUIItem clickedUIItem)
    {
        // The button is disabled at once to stop a double start. The cancel paths of the prompts,
        // and the not-enough-points path, turn m_FightButton back on.
        clickedUIItem.enabled = false;

        // PvE and Event go straight to the gold check. PvP practice sends its request at once with
        // 0 as the logout time, skipping both the protection prompt and the fee check. Other PvP
        // modes ask first whether the player will give up protection.
        switch (m_CombatData.combatMode)
        {
			case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                {
                    CheckGoldThenDoCombat(null);
                    break;
                }
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                {
                    if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
                    {
                        JsonSlot_Combat.PrepareCombat(1, m_CombatData.mode, m_CombatData.rivalPos, m_CombatData.defRoleDBID, m_CombatData.combatDBID, 0, false);
                    }
                    else
                    {

                        ConfirmGiveUpCombatProtect();
                    }
                    break;
                }
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                {
                    CheckGoldThenDoCombat(null);
                    break;

                }
        }

    }

    private void ConfirmGiveUpCombatProtect()
    {
        // A positive time left on the player's own protection end time means attacking would drop
        // that protection. OK continues to the gold check, and Cancel re-enables the fight button.
        if (WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime).TotalSeconds > 0.0)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4106), Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.roleName));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(CheckGoldThenDoCombat);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnBuyGoldThenAttackConfirmCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else
        {
            CheckGoldThenDoCombat(null);
        }
    }

    /// <summary>
    /// The fee comes from CalPrepareCombatFee, with true for PvE and false for PvP and Event. There
    /// are three outcomes: a resource-space prompt, a direct server start, or a buy-gold confirm
    /// for the shortfall.
    /// </summary>
    private void CheckGoldThenDoCombat(tk2dUIItem uiItem)
    {
        int cost = 0;
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
        {
            cost = CombatManager.CalPrepareCombatFee(true);
        }
        else
        {
            cost = CombatManager.CalPrepareCombatFee(false);
        }

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= cost)
        {
            // Even with enough gold, the player is warned when there is no room for resources.
            // User guide 40 plays with this prompt only if it has not been played before.
            if (CheckIfEnoughResourceSpace() == false)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4115));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(4116));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(NoEnoughResourceSpaceAttackConfirm);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnBuyGoldThenAttackConfirmCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                
                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                {
                    Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                }
            }
            else
            {
                NotifyServerBeginCombat();
            }
        }
        else
        {
            // The shortfall is priced in item-mall currency. For example, a cost of 300 with 120
            // gold leaves diffCost 180, and GetResourceBuyPrice writes its price into
            // diffCashCost.
            int diffCost = cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int diffCashCost = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, diffCost, ref diffCashCost);

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));

            // All three messages use the same text and numbers and differ only in the final name.
            // PvE uses the PvE template name, PvP the defender's role name, and Event the event
            // template name.
            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:
					Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008), diffCost, GameDataDB.StrID(901), diffCashCost, GameDataDB.StrID(903), m_PVETemplete.Name_CH));
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                    Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008), diffCost, GameDataDB.StrID(901), diffCashCost, GameDataDB.StrID(903), Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.roleName));
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008), diffCost, GameDataDB.StrID(901), diffCashCost, GameDataDB.StrID(903), m_EventTemplete.Name_CH));
                    break;
            }

            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldThenAttackConfirmOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.SetExitButtonOnClick(OnBuyGoldThenAttackConfirmCancelClick);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, diffCashCost);
        }
    }

    private void OnBuyGoldThenAttackConfirmOKClick(tk2dUIItem uiItem)
    {

        // The cost and shortfall are worked out again from the current gold, the same way as in
        // CheckGoldThenDoCombat.
        int cost = 0;
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
        {
            cost = CombatManager.CalPrepareCombatFee(true);
        }
        else
        {
            cost = CombatManager.CalPrepareCombatFee(false);
        }

        int diffCost = cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int diffCashCost = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, diffCost, ref diffCashCost);

        int cost2 = diffCashCost;
        // The balance is checked only when a purchase is actually needed. Too few item-mall points
        // opens the purchase prompt and re-enables the fight button, so the player can try again.
        if (cost2 > 0)
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < cost2)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();

                m_FightButton.enabled = true;
                return;
            }
        }

        // These are the same start requests NotifyServerBeginCombat sends, issued straight after
        // the purchase is confirmed.
        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                {
                    JsonSlot_Pve.StartPveGame(1, m_PVETemplete.GUID, Project2App.instance.combatManager.RivalLastLogoutTime);
                }
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                {
                    JsonSlot_Combat.PrepareCombat(1, m_CombatData.mode, m_CombatData.rivalPos, m_CombatData.defRoleDBID, m_CombatData.combatDBID, Project2App.instance.combatManager.RivalLastLogoutTime, false);
                }
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                {
                    JsonSlot_Event.PrepareEventGame(1, Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos, 0);
                }
                break;
        }
    }

    private void OnBuyGoldThenAttackConfirmCancelClick(tk2dUIItem uiItem)
    {
        // This is the shared cancel path of the protection, resource-space and buy-gold prompts.
        // It undoes the disable done in OnFightButtonClick.
        m_FightButton.enabled = true;
    }

    public void OpenPVPPVEMenu()
    {
        // The menu that was last open is reopened. Any value other than PVE or PVP opens nothing.
        ENUM_PVPPVEType lastOpen = Project2App.GetGameSystemData().GetLastOpenPVPPVE();

        switch (lastOpen)
        {
            case ENUM_PVPPVEType.PVE:
                {
                    Singleton<GUIPVE>.instance.CustomOpen(false);
                    break;
                }
            case ENUM_PVPPVEType.PVP:
                {
                    Singleton<GUIPVP>.instance.CustomOpen(false);
                    break;
                }
        }
    }


    public void BackToMainState()
    {
        // m_CombatData is cleared before the scene change, so Update and UpdateTimer stop treating
        // a combat as active.
        m_CombatData = null;
        Project2App.instance.TransferToManageScene();
    }

    public void OnBackToMapMenuButtonClick(tk2dUIItem clickedUIItem)
    {
        // The map button reuses the summary menu's handler, passing null as the clicked item.
        OnCSMBackToMapMenuButtonClick(null);
    }

    private void UpdateTimer()
    {
        if (m_CombatData == null)
        {
            return;
        }

        // The manager advances combatTimer first, so the remaining time uses the current value.
        Project2App.instance.combatManager.UpdateCombatTimer();

        System.TimeSpan remainingTime;

        // Replays count down from m_ReplayTotalTime, and live fights from the combat's max time.
        if (Project2App.instance.combatManager.IsReplayMode == true)
        {
            remainingTime = new System.TimeSpan(0, 0, (int)System.Math.Round(m_ReplayTotalTime - m_CombatData.combatTimer));
        }
        else
        {
            remainingTime = new System.TimeSpan(0, 0, (int)System.Math.Round(Project2App.instance.combatManager.GetCombatMaxTime() - m_CombatData.combatTimer));
        }

        // For example, a max of 180 and a timer of 151.6 leave 28.4, which rounds to 28. Since
        // that is 30 or less, the text turns red. Nothing in this method sets the colour back.
        m_TimerText.text = WelriNia.TimeSpanToString(remainingTime);

        if (remainingTime.TotalSeconds <= 30)
        {
            m_TimerText.faceColor = new Color(1f, 0f, 0f);
        }
    }

    private void UpdateBattleConfirmTimer()
    {
        Project2App.instance.combatManager.UpdateBattleConfirmTimer();
        System.TimeSpan remainingTime;
        // The confirm window is 60 s. A battleConfirmTimer of 12.3 leaves 47.7, which rounds to 48
        // and shows "48s". Only the seconds component of the TimeSpan is displayed.
        remainingTime = new System.TimeSpan(0, 0, (int)System.Math.Round(60.0f - m_CombatData.battleConfirmTimer));
        m_BattleConfirmTimerText.text = remainingTime.Seconds.ToString() + "s";
    }

    public void UpdateStar()
    {
        // starCounter counts the stars earned, so starCounter - 1 indexes the newest star, and a
        // counter of 0 lights no star. Replays, except during the opening, stamp a solid star at
        // triple scale and shrink it to normal over 0.66 s. Live play turns on the star effect and
        // pulses the percent text.
        if (Project2App.instance.combatManager.IsReplayMode == true
            && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            if (m_CombatData.starCounter >= 1)
            {
                m_ReplayStarPic[m_CombatData.starCounter - 1].SetSprite("Pic_1StarSolid_Medium");
                m_ReplayStarPic[m_CombatData.starCounter - 1].transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
                m_ReplayStarPic[m_CombatData.starCounter - 1].transform.Find("Value").gameObject.SetActive(false);
                m_ReplayStarPic[m_CombatData.starCounter - 1].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.66f).SetEase(Ease.OutCubic);
            }
        }
        else
        {
            if (m_CombatData.starCounter >= 1)
            {
                m_StarEffect[m_CombatData.starCounter - 1].SetActive(true);
                m_StarPic[m_CombatData.starCounter - 1].transform.Find("Value").gameObject.SetActive(false);
            }

            ScalePercentTextUp();
        }
    }

    private void ScalePercentTextUp()
    {
        // The flag stops a new pulse from starting while one is running. The X tween goes to 4 and
        // the Y tween to 4.4 over 0.05 s, and the Y tween's completion chains the shrink step.
        if (m_PlayingPercentTextEffect == false)
        {
            m_PlayingPercentTextEffect = true;
            m_GotedPercentText.transform.DOScaleX(4.0f, 0.05f);
            m_GotedPercentText.transform.DOScaleY(4.4f, 0.05f).OnComplete(ScalePercentTextDown);
        }
    }

    private void ScalePercentTextDown()
    {
        // This returns to the resting scale of 1 by 1.1 over 0.15 s, then ScalePercentTextEnd
        // clears the flag so the next star can pulse again.
        m_GotedPercentText.transform.DOScaleX(1.0f, 0.15f);
        m_GotedPercentText.transform.DOScaleY(1.1f, 0.15f).OnComplete(ScalePercentTextEnd);
    }

    private void ScalePercentTextEnd()
    {
        m_PlayingPercentTextEffect = false;
    }
}
