/*
 * Event list page for challenge events. It shows the top three rankings and a pop-up list of rank
 * rewards for the selected event. While the page is enabled, it hooks the scroll handlers and
 * registers itself to refresh the ranking rows when challenge rank data changes. Both hooks are
 * removed when the page is disabled. Selecting an event passes its template ID to both the ranking
 * rows and the reward entries.
 */
using UnityEngine;
using DG.Tweening;

public class ChallengeEventList : EventList
{
    public ChallengeRankMsg[] m_ChallengeRankMsgList = new ChallengeRankMsg[3];
    public ChallengeRankReward[] m_RankRewardList = new ChallengeRankReward[3];

    public GameObject m_RewardUI;
    public tk2dUIItem m_OpenRewardBtn;

    protected override void Awake()
    {
        base.Awake();
        m_OpenRewardBtn.OnClickUIItem += OpenRewardUI;
    }


    void Start () {
		
	}

    void OnEnable()
    {
        m_EventListController.m_ScrollableArea.OnScroll += m_EventListController.OnScroll;
        m_EventListController.m_ScrollableArea.OnScroll += m_EventListController.CheckIfShowNew;

        // The callback is assigned rather than added, so only the page that was enabled most
        // recently receives rank updates.
        Project2App.instance.roleSystem.GetRoleData().challengeRank.m_UpdateChallengeRankAcion = UpdateChallengeRankMsg;

        CloseRewardUI();
    }

    void OnDisable()
    {
        m_EventListController.m_ScrollableArea.OnScroll -= m_EventListController.OnScroll;
        m_EventListController.m_ScrollableArea.OnScroll -= m_EventListController.CheckIfShowNew;

        Project2App.instance.roleSystem.GetRoleData().challengeRank.m_UpdateChallengeRankAcion = null;
    }

    void InitRankRewardList(int iTmpID)
    {
        // After WelriNia.AutoCreatList prepares m_RankRewardList under the reward panel, entry i
        // is given rank i + 1.
        WelriNia.AutoCreatList<ChallengeRankReward>(ref m_RankRewardList, m_RewardUI.transform, 0, -100);


        for (int i = 0; i < m_RankRewardList.Length; i++)
        {
            int rank = i + 1;
            m_RankRewardList[i].SetData(iTmpID, rank);
        }
    }

    void UpdateChallengeRankMsg(int iTmpID)
    {
        for(int i = 0; i < m_ChallengeRankMsgList.Length; i++)
        {
            int rank = i + 1;
            m_ChallengeRankMsgList[i].ShowRankUI(iTmpID, rank);
        }
    }

    public override void SetInfoUI(int index)
    {
        base.SetInfoUI(index);
        EventSlotData slotData = m_EventShowDataList[index].m_SlotData;
        UpdateChallengeRankMsg(slotData.m_TmpID);
        InitRankRewardList(slotData.m_TmpID);
    }

    private void OpenRewardUI(tk2dUIItem uiItem)
    {
        m_RewardUI.SetActive(true);
        // Registering with GUIRoot links the panel to CloseRewardUI as its close handler.
        // CloseRewardUI also removes it again.
        Singleton<GUIRoot>.instance.AddOpenUI(m_RewardUI, CloseRewardUI, UICloseCondition.Both);
    }

    private void CloseRewardUI()
    {
        m_RewardUI.SetActive(false);
        Singleton<GUIRoot>.instance.RemoveOpenUI(m_RewardUI);
    }
}
