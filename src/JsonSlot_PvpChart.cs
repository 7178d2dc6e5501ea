/*
 * Requests the PVP ranking chart and collects its rows. GetPvpChart sends the request without
 * showing the wait overlay. Each row packet is copied into an S_PVPChart and added to
 * m_RankSystem, either as a normal or a top entry. The result packet then calls DownloadSucceed
 * and UpdateRankData on m_RankSystem and opens the rank menu if it is hidden, or shows an error on
 * failure.
 */
using GameFramework;
using System;
using UnityEngine;

[Serializable]
public class JSONPG_CtoS_GetPvpChart
{
    public int PKID = 700;
}

[Serializable]
public class JSONPG_StoC_GetPvpChartResult
{
    public ENUM_GetPvpChartResult emResult;
    public int PKID = 701;
}

[Serializable]
public class JSONPG_StoC_PvpChart
{
    public int iType;  // 0:iRank 分群，1:TopPvpChart
    public int iRank;
    public int iPvpExp;
    public int iRoleDBID;
    public string strRoleName;
    public string strOpenID;
    public string strGuildName;
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    public int iGameLv;
    public string strCountry;
    public int PKID = 709;
}

public class JsonSlot_PvpChart : BaseHandler
{
    public JsonSlot_PvpChart(GameFramework.NetGameApplication gameApplication) : base(gameApplication)
    {
    }

    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetPvpChartResult, typeof(JSONPG_StoC_GetPvpChartResult), _JSONPG_StoC_GetPvpChartResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_PvpChart, typeof(JSONPG_StoC_PvpChart), _JSONPG_StoC_PvpChart);
    }

    private void _JSONPG_StoC_GetPvpChartResult(System.Object data)
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_GetPvpChartResult PKTemp = (data as JSONPG_StoC_GetPvpChartResult);

        // A shutdown gets its own text; any other failure shows the general text plus the numeric
        // result code, and the rank system is left untouched.
        if (PKTemp.emResult != ENUM_GetPvpChartResult.ENUM_GetPvpChartRs_Success)
        {
            string strMsg = "";
            if (PKTemp.emResult == ENUM_GetPvpChartResult.ENUM_GetPvpChartRs_SysShutdown)
                strMsg = GameDataDB.StrID(7180);
            else
                strMsg = GameDataDB.StrID(7190) + string.Format(GameDataDB.StrID(7106), (int)PKTemp.emResult);

            Singleton<GUIMessageBox>.instance.Show(
                strMsg,
                GameDataDB.StrID(7101),
                ENUM_MessageBoxType.OK);
            return;
        }

        Project2App.instance.m_RankSystem.DownloadSucceed();
        Project2App.instance.m_RankSystem.UpdateRankData();

        // The menu is opened only when it is not already visible, so a refresh does not reopen it.
        if (!Singleton<GUIRankMenu>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIRankMenu>.instance.OpenEX();
        }
    }

    private void _JSONPG_StoC_PvpChart(System.Object data)
    {
        JSONPG_StoC_PvpChart PKTemp = (data as JSONPG_StoC_PvpChart);

        // Each packet field is copied one to one into a new S_PVPChart row.
        S_PVPChart pvpChart = new S_PVPChart();
        pvpChart.rank = PKTemp.iRank;
        pvpChart.pvpExp = PKTemp.iPvpExp;
        pvpChart.roleDBID = PKTemp.iRoleDBID;
        pvpChart.roleName = PKTemp.strRoleName;
        pvpChart.openID = PKTemp.strOpenID;
        pvpChart.guildName = PKTemp.strGuildName;
        pvpChart.icon1 = PKTemp.iIcon1;
        pvpChart.icon2 = PKTemp.iIcon2;
        pvpChart.icon3 = PKTemp.iIcon3;
        pvpChart.gameLv = PKTemp.iGameLv;
        pvpChart.country = PKTemp.strCountry;

        // Only type 0 goes to the normal list; any other type value, not just 1, is added as
        // top-chart data.
        if (PKTemp.iType == 0)
        {
            Project2App.instance.m_RankSystem.AddNormalRankData(pvpChart);
        }
        else
        {
            Project2App.instance.m_RankSystem.AddTopRankData(pvpChart);
        }
    }

    public static bool GetPvpChart()
    {
        JSONPG_CtoS_GetPvpChart PKTemp = new JSONPG_CtoS_GetPvpChart();
        SwdServerService.send(PKTemp);

        // Always returns true, since nothing is checked before sending.
        return true;
    }
}
