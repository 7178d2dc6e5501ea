/*
 * Drives parts of the fight HUD: a tutorial prefab loaded after a delay, the battle menu buttons,
 * hint prompts shown a few seconds after a check, pointer tests against GUI colliders, and a
 * resource-capacity check before combat. Pointer tests cast a ray from the mouse position through
 * the GUI camera taken from mit2DSystem. Two one-shot flags, m_ShowSimplePromptFlag and
 * m_ShowTraningModeEffectFlag, start true and are only cleared here, so each delayed prompt or
 * effect can start at most once per component. Delays use WaitForSeconds, which runs on scaled
 * time, so they stall while Time.timeScale is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public partial class GUIHUDFight : MonoBehaviour {

    //-----God Power-----//
    public tk2dSprite[] m_StarPic = new tk2dSprite[3];
    public tk2dSprite[] m_ReplayStarPic = new tk2dSprite[3];
    public GameObject[] m_StarEffect = new GameObject[3];
    /// <summary>
    /// God power buttons tracked by this HUD; BattleMenusEnable toggles each entry, and an empty
    /// list keeps the power prompt hidden.
    /// </summary>
    private List<UIItemGodPower> m_GodPowerButtons = new List<UIItemGodPower>();

    //-----Traning Mode Particle Effect-----//
    private bool m_ShowTraningModeEffectFlag = true;

    //-----CommandSuccessMain-----//
    public tk2dSprite[] m_CSMStarIcon = new tk2dSprite[3];
    public tk2dSprite[] m_CSMEmptyStarIcon = new tk2dSprite[3];
    public GameObject[] m_CSMStarIconEffect = new GameObject[3];
    public tk2dSprite[] m_CSMBonusIcon = new tk2dSprite[3];
    public TextMeshPro[] m_CSMBonusNumberText = new TextMeshPro[3];
    public tk2dSprite[] m_CSMFragment = new tk2dSprite[3];
    public GameObject[] m_CSMTreasureBoxItemEffect = new GameObject[3];
    public tk2dSprite[] m_CSMTreasureBoxItemIcon = new tk2dSprite[3];
    public GameObject[] m_SummaryBgEffect = new GameObject[3];
    
    //-----ReplaySummuryMain-----//
    public tk2dSprite[] m_RSMStarIcon = new tk2dSprite[3];
    public tk2dSprite[] m_RSMEmptyStarIcon = new tk2dSprite[3];

    //-----Prompt-----//
    private bool m_ShowSimplePromptFlag = true; //是否要檢查顯示3秒後的簡易提示

    public void AdvanceTutorialStep2()
    {
        DelayTimeCreatTutorialObj("UserGuide_AdvanceToturial", 0);
    }

    public void Unpause()
    {
        // Restores normal game speed, which also lets the WaitForSeconds delays in this class run
        // again.
        Time.timeScale = 1;
    }

    //-----Prefabs-----//
    private void DelayTimeCreatTutorialObj(string prefabName, float delayTime)
    {
        StartCoroutine(CreatTutorialObj(prefabName, delayTime));
    }

    private IEnumerator CreatTutorialObj(string prefabName, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The prefab must exist under Resources at Prefabs/HUD/UserGuideUI/ with the given name;
        // otherwise the cast yields null and Instantiate fails.
        GameObject t_UserGuideUI = Instantiate(Resources.Load(string.Format("Prefabs/HUD/UserGuideUI/{0}", prefabName)) as GameObject);
        t_UserGuideUI.SetActive(true);
        t_UserGuideUI.transform.parent = m_MiddleCenterAnchor.transform;
        // Set after parenting, so the -400 z offset is relative to the middle anchor rather than
        // world space.
        t_UserGuideUI.transform.localPosition = new Vector3(0, 0, -400);
        // Init runs only after the object is active and placed, and the prefab must carry a
        // TutorialBase component.
        t_UserGuideUI.GetComponent<TutorialBase>().Init();
    }

    public void DoDispatchCitizenTutorial(tk2dUIItem clickedUIItem)
    {
        OnCitizenButtonClick(clickedUIItem);
    }

    //-----Battle Menus-----//
    public void BattleMenusEnable(bool IsEnable)
    {
        m_EndBattleButton.enabled = IsEnable;
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
        {
            m_GodPowerButtons[i].skillButton.enabled = IsEnable;
        }
        m_TargetingTacticalButton.button.enabled = IsEnable;
        m_AdvanceTacticalButton.button.enabled = IsEnable;
        for (int i = 0; i < m_BarrackSubMenus.Count; i++)
        {
            m_BarrackSubMenus[i].sendRowButton.enabled = IsEnable;
            for (int b = 0; b < m_BarrackSubMenus[i].citizenItems.Count; b++)
            {
                // Some citizen slots have no button, so those are skipped instead of dereferenced.
                if (m_BarrackSubMenus[i].citizenItems[b].citizenButton != null)
                    m_BarrackSubMenus[i].citizenItems[b].citizenButton.enabled = IsEnable;
            }
        }
    }

    public void OpenSendRowButton()
    {
        // Enables only the first barrack submenu's send-row button, so at least one submenu must
        // exist.
        m_BarrackSubMenus[0].sendRowButton.enabled = true;
    }

    //-----Barrack Prompt-----//
    private void CheckNeedToOpenBarrackPrompt()
    {
        // Whether the barrack prompt shows is decided by the role system, which receives the
        // prompt object itself.
        Project2App.instance.roleSystem.SetShowPromptByPvpExp(m_BarrackPrompt);
    }
    private void OpenBarrackPrompt()
    {
        m_BarrackPrompt.SetActive(true);
    }
    private void CloseBarrackPrompt()
    {
        m_BarrackPrompt.SetActive(false);
    }

    public void CheckShowSimplePrompt()
    {
        // Enough energy for a combat means no hint is needed, so nothing is scheduled.
        if (Project2App.instance.combatManager.EnergyPoint >= GameDefine.COMBAT_ENERGY_COST) {
            return;
        }

        if (Project2App.instance.roleSystem.IsNeedShowPrompt() == false) {
            return;
        }

        if (m_ShowSimplePromptFlag == false) return;
        // Cleared before the coroutine starts, so repeated calls during the 3-second wait do not
        // queue a second prompt.
        m_ShowSimplePromptFlag = false;
        StartCoroutine(DelayTimeShowSimplePrompt());
    }

    // 發現戰線結束，玩家精神很渙散，於是加個3秒延遲，避免玩家來不及注意到提示
    private IEnumerator DelayTimeShowSimplePrompt()
    {
        yield return new WaitForSeconds(3f);
        // The power prompt needs at least one god power button and the mercenary prompt at least
        // one entry in mercenaryIn; the exit prompt always appears.
        if (m_GodPowerButtons.Count != 0)
        {
            m_PowerPrompt.SetActive(true);
        }
        if (Project2App.instance.roleSystem.GetRoleData().mercenaryIn.Count > 0)
        {
            m_MercenaryPrompt.SetActive(true);
        }
        m_ExitGamePrompt.SetActive(true);
    }

    public void CloseSimplePrompt()
    {
        //3秒延遲時，會出現打完戰鬥就按了幫手，出現幫手，但關不掉的錯誤，因此這邊直接全關掉幫手。
        m_MercenaryPrompt.SetActive(false);
        m_PowerPrompt.SetActive(false);
        m_ExitGamePrompt.SetActive(false);
    }

    public float GetLocalScale()
    {
        // Only the x component is read; y and z scale are not consulted.
        float currentGUIScale = gameObject.transform.localScale.x;
        return currentGUIScale;
    }

    public IEnumerator ShowTraningModeEffect()
    {
        // Waits one second before the flag check, so several runs of this coroutine still activate
        // the effect only once.
        yield return new WaitForSeconds(1);
        if (m_ShowTraningModeEffectFlag)
        {
            m_ShowTraningModeEffectFlag = false;
            m_TraningModeEffect.SetActive(true);
        }
    }

    //---No UI-Block for Path-Input-Beginning---//
    public bool IsOnEatInputCollider()
    {
        Camera guiCamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>();
        Ray GUIRay = guiCamera.ScreenPointToRay(Input.mousePosition);
        for (int i = 0; i < m_EatInputColliders.Count; i++)
        {
            RaycastHit t_hitInfo;
            // Any 3D collider hit at any distance along the GUI ray ends the search with true.
            if (m_EatInputColliders[i].Raycast(GUIRay, out t_hitInfo, Mathf.Infinity))
            {
                return true;
            }
        }
        for (int i = 0; i < m_EatInputCollider2Ds.Count; i++)
        {
            // 2D colliders are tested by overlap at the mouse position converted to world space,
            // not by a ray.
            if (m_EatInputCollider2Ds[i].OverlapPoint(guiCamera.ScreenToWorldPoint(Input.mousePosition)) == true)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsMouseOnUI() {
        // Queries go through the static instance, not this object, and stop at the first button
        // under the pointer.
        if (instance.IsMouseOnGodPowerButtons() || instance.IsMouseOnTargetingTacticalButton() || instance.IsMouseOnAdvanceTacticalButton()
            || instance.IsMouseOnEndBattleButton()) {
            return true;
        }
        return false;
    }

    public bool IsMouseOnBarrackUI()
    {
        Camera guiCamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>();
        Ray GUIRay = guiCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit t_hitInfo;
        // The barrack menu and each tab object must carry a BoxCollider, or GetComponent returns
        // null.
        if (m_BarrackMenu.GetComponent<BoxCollider>().Raycast(GUIRay, out t_hitInfo, Mathf.Infinity))
        {
            return true;
        }

        for (int i = 0; i < m_BarrackTabs.Count; i++)
        {
            if (m_BarrackTabs[i].itemObject.GetComponent<BoxCollider>().Raycast(GUIRay, out t_hitInfo, Mathf.Infinity))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsMouseOnButton(tk2dUIItem button)
    {
        Camera guiCamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>();
        Ray GUIRay = guiCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit t_hitInfo;
        if (button.GetComponent<BoxCollider>().Raycast(GUIRay, out t_hitInfo, Mathf.Infinity))
        {
            return true;
        }
        return false;
    }

    //-----No UI-Block for Path-Input-Ending---//
    public bool CheckIfEnoughResourceSpace()
    {
        // Current gold and SP come from m_PlayerRoleData, while the caps come from GetRoleData().
        int playerGold = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int enemyGoldMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
        int playerSP = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
        int enemySPMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
        int opponentFee = 0;
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
        {
            // PvE mode passes true to the fee calculation; every other combat mode passes false.
            opponentFee = CombatManager.CalPrepareCombatFee(true);
        }
        else
        {
            opponentFee = CombatManager.CalPrepareCombatFee(false);
         }

        // Both limits must hold. Example: resGold 500 plus 1000 gold minus a 200 fee gives 1300,
        // which fits a cap of 1500. No fee is subtracted on the SP side.
        if (m_CombatData.resGold + playerGold - opponentFee <= enemyGoldMax && m_CombatData.resSP + playerSP <= enemySPMax)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    private void NoEnoughResourceSpaceAttackConfirm(tk2dUIItem uiItem)
    {
        // Confirming starts combat without rechecking capacity; the clicked item is not used.
        NotifyServerBeginCombat();
    }
    
    public void SwitchToPrepare()
    {
        m_BattleConfirmMenu.SetActive(false);
        m_PractiseTicketPanel.SetActive(false);
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event) {
            // Event mode adds 30 to the menu height and other modes add 43. Each call adds again,
            // so calling this twice grows the menu twice.
            m_PVEOpponentBaseDataMenu.dimensions = new Vector2(m_PVEOpponentBaseDataMenu.dimensions.x, m_PVEOpponentBaseDataMenu.dimensions.y + 30);
        }
        else {
            m_PVEOpponentBaseDataMenu.dimensions = new Vector2(m_PVEOpponentBaseDataMenu.dimensions.x, m_PVEOpponentBaseDataMenu.dimensions.y + 43);
        }
        // The PVP point panel moves down 43 units in every mode.
        m_PVPPointInfoPanel.transform.position = new Vector3(m_PVPPointInfoPanel.transform.position.x, m_PVPPointInfoPanel.transform.position.y - 43, m_PVPPointInfoPanel.transform.position.z);
    }

    private bool IsEventChallenge() {
        // With no event template it is never a challenge; only IsChallenge equal to 1 counts as
        // one.
        if (m_EventTemplete == null) {
            return false;
        }
        if (m_EventTemplete.IsChallenge == 1) {
            return true;
        }
        else {
            return false;
        }
    }
}
