/*
 * Holds PvP ranking lists. Entries are staged through AddTopRankData and AddNormalRankData, then
 * UpdateRankData copies them into the public top, normal and combined lists and finds the player's
 * rank. DownLoadRankData sends a new request only when the ten-minute window set by
 * DownloadSucceed has passed or the player's pvpExp has changed; otherwise it opens the rank menu
 * with the lists already held.
 */
using System.Collections.Generic;

/// <summary>
/// 排行榜系統
/// </summary>
public class RankSystem
{
    private int m_LastPvpExp;
    /// <summary>
    /// This holds DateTime.MinValue until DownloadSucceed runs, so the first DownLoadRankData call
    /// always sends a request.
    /// </summary>
    private System.DateTime m_CDTime;

    public List<S_PVPChart> m_TopRankList { get; private set; }
    public List<S_PVPChart> m_NormalRankList { get; private set; }
    public List<S_PVPChart> m_RankList { get; private set; }

    private List<S_PVPChart> m_TempTopRankList;
    private List<S_PVPChart> m_TempNormalRankList;

    public int m_MyRank { get; private set; }

    public RankSystem()
    {
        m_RankList = new List<S_PVPChart>();

        m_TopRankList = new List<S_PVPChart>();
        m_NormalRankList = new List<S_PVPChart>();

        m_TempTopRankList = new List<S_PVPChart>();
        m_TempNormalRankList = new List<S_PVPChart>();

        m_LastPvpExp = 0;
        m_MyRank = 0;
    }

    public void DownLoadRankData()
    {
        if (m_CDTime < System.DateTime.UtcNow || m_LastPvpExp != Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp) // 如果更新過或是有變化重抓。
        {
            if (JsonSlot_PvpChart.GetPvpChart())
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }
        }
        else
        {
            Singleton<GUIRankMenu>.instance.OpenEX();
        }
    }

    public void DownloadSucceed()
    {
        m_LastPvpExp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp;
        m_CDTime = System.DateTime.UtcNow;
        // Example: after a success at 12:00 UTC with pvpExp 500, calls before 12:10 reuse the held
        // lists unless pvpExp has moved away from 500.
        m_CDTime = m_CDTime.AddMinutes(10);

    }

    public void AddTopRankData(S_PVPChart chartData)
    {
        m_TempTopRankList.Add(chartData);
    }

    public void AddNormalRankData(S_PVPChart chartData)
    {
        m_TempNormalRankList.Add(chartData);
    }

    public void UpdateRankData()
    {
        // An empty staged top batch leaves the previous top list in place, while the normal list
        // is cleared and rebuilt on every call.
        if (m_TempTopRankList.Count > 0)
        {
            m_TopRankList.Clear();
            m_TopRankList.AddRange(m_TempTopRankList);
        }

        m_NormalRankList.Clear();
        if (m_TempNormalRankList.Count > 0)
        {
            S_PVPChart tempPvpChart = new S_PVPChart();
            // A placeholder entry with rank -1 is put ahead of the normal entries whenever any are
            // staged.
            tempPvpChart.rank = -1;

            m_NormalRankList.Add(tempPvpChart);

            m_NormalRankList.AddRange(m_TempNormalRankList);
        }   

        m_RankList.Clear();
        m_RankList.AddRange(m_TopRankList);
        m_RankList.AddRange(m_NormalRankList);

        var data = m_RankList.Find(x => x.roleDBID.Equals(Project2App.instance.roleSystem.GetRoleData().roleDBID));
        // If the player is not in the combined list, m_MyRank keeps its previous value.
        if (data != null)
        {
            m_MyRank = data.rank;
        }

        m_TempTopRankList.Clear();
        m_TempNormalRankList.Clear();
    }
}
