using System;
using UnityEngine;

/// <summary>
/// The daily login summary among the pop-ups at login: how often the town was raided since the
/// last logout and the gold and soul the raiders took. It shows once a login, only when there was
/// a raid; closing it hands on to the next pop-up.
/// </summary>
[Prefab("Prefabs/HUD/Menu/LoginStatisticsPanel")]
public class LoginStatisticsPaenl : Singleton<LoginStatisticsPaenl>
{
    public tk2dUIItem m_OKButton = null;
    public TextMesh m_AttackCountText = null;
    public TextMesh m_LostGoldText = null;
    public TextMesh m_LostSPText = null;

    private bool m_Shown = false;
    private int m_AttackCount = 0;
    private int m_LostGold = 0;
    private int m_LostSP = 0;

    private void Start()
    {
        InitPos();
        m_OKButton.OnClickUIItem += OnOKButtonClick;
    }

    public bool CheckNeedShowPanel()
    {
        if (m_Shown)
            return false;
        CollectStatistics();
        return m_AttackCount > 0;
    }

    // Defence records made after the last logout.
    private void CollectStatistics()
    {
        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        DateTime since = roleData.baseRoleData.lastLogoutTime;
        m_AttackCount = 0;
        m_LostGold = 0;
        m_LostSP = 0;
        foreach (S_CombatHistory history in roleData.combatHistoryDef.Values)
        {
            if (history == null || history.createTime <= since)
                continue;
            m_AttackCount++;
            m_LostGold += history.gotGold;
            m_LostSP += history.gotSP;
        }
    }

    public override void Open()
    {
        m_Shown = true;
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        base.Open();
        m_AttackCountText.text = m_AttackCount.ToString();
        m_LostGoldText.text = string.Format("{0:N0}", m_LostGold);
        m_LostSPText.text = string.Format("{0:N0}", m_LostSP);
    }

    public override void Close()
    {
        base.Close();
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Project2App.instance.mapManager.LoginShowPanelByOrder();
    }

    private void OnOKButtonClick(tk2dUIItem clickedUIItem)
    {
        CloseEX();
    }
}
