/*
 * One row of a challenge ranking. ShowRankUI clears the row and then fills it from the role's
 * stored challenge rankings for one event template and rank. Which record field is shown and how
 * it is formatted depends on the challenge type. The replay button asks for that entry's combat
 * replay after finding which of the role's event slots holds the challenge.
 */
using UnityEngine;
using TMPro;
using MsgPack.Serialization;

public class ChallengeRankMsg : MonoBehaviour {

    public TextMeshPro m_RankText;
    public tk2dUIItem m_ReplayBtn;
    public TextMesh m_PlayerName;
    public TextMesh m_Record;
    public PlayerSimpleInfo m_playerSimpleInfo;

    S_ChallengeRankData m_RankData;
    int m_ChallengeGUID;

	void Awake () {
        m_ReplayBtn.OnClickUIItem += GetReplay;
	}

    void Start()
    {
    }

    void Update () {
	
	}

    public void ShowRankUI(int iTmpID, int rank)
    {
        // The row is cleared first, so a missing template, challenge or rank leaves it blank
        // except for the rank number. m_RankData stays null in those cases, which turns the replay
        // button into a no-op.
        m_playerSimpleInfo.SetData(0, "", "");
        m_PlayerName.text = "";
        m_Record.text = "";
        m_RankData = null;
        m_RankText.text = rank.ToString();


        S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData(iTmpID);
        if (eventTmp == null)
        {
            Debug.LogError("錯誤! 沒有活動樣板 iTmpID = " + iTmpID);
            return;
        }

        m_ChallengeGUID = eventTmp.GetChallengeGUID();

        // Rankings are stored per challenge GUID and then per rank. Both keys must exist for the
        // row to be filled.
        if (!Project2App.instance.roleSystem.GetRoleData().challengeRank.m_ChallengeRankDataList.ContainsKey(m_ChallengeGUID))
        {
            return;
        }

        var challenge = Project2App.instance.roleSystem.GetRoleData().challengeRank.m_ChallengeRankDataList[m_ChallengeGUID];

        if (!challenge.ContainsKey(rank))
        {
            return;
        }

        m_RankData = challenge[rank];

        m_playerSimpleInfo.SetData(m_RankData.iGameLv, m_RankData.strOpenID, "");
        m_PlayerName.text = m_RankData.strRoleName;

        string recordStr = "";
        // Each challenge type shows a different field through its own format string. A type not
        // listed here leaves the record text empty.
        switch ((ENUM_Challenge_Type)eventTmp.ChallengeType)
        {
            case ENUM_Challenge_Type.ENUM_Challenge_Type_Time:
                recordStr = string.Format(GameDataDB.StrID(2418), WelriNia.TimeSpanToString(m_RankData.iLastTime));
                break;
            case ENUM_Challenge_Type.ENUM_Challenge_Type_Troop:
                recordStr = string.Format(GameDataDB.StrID(2419), m_RankData.iLastTroopPoint);
                break;
            case ENUM_Challenge_Type.ENUM_Challenge_Type_Damage_percent:
                recordStr = string.Format(GameDataDB.StrID(2420), m_RankData.iDamagePercent);
                break;
            case ENUM_Challenge_Type.ENUM_Challenge_Type_God_power:
                recordStr = string.Format(GameDataDB.StrID(2421), m_RankData.iLastGodPower);
                break;
        }

        m_Record.text = recordStr;
    }

    private void GetReplay(tk2dUIItem uiItem)
    {
        if(m_RankData == null)
        {
            return;
        }

        if (m_RankData.uiCombatDBID == 0)
        {
            Debug.LogError("此玩家的RP有問題，不撥放RP m_RankData.uiCombatDBID = " + m_RankData.uiCombatDBID);
            return;
        }

        //排名列表不是用活動GUID所以需要重新轉換至活動pos
        int eventPos = -1;
        // The role has five event slots. eventPos becomes the first slot whose template has this
        // challenge GUID, or stays -1 when no slot has it. The value is stored in tempRoleData
        // before the replay request.
        for (int i = 0; i < 5; i++)
        {
            int iTmpID = Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[i];
            S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData(iTmpID);
            if(eventTmp == null)
            {
                continue;
            }

            if(eventTmp.GetChallengeGUID() == m_ChallengeGUID)
            {
                eventPos = i;
                break;
            }
        }
        Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos = eventPos;

        JsonSlot_Combat.GetReplay(m_RankData.uiCombatDBID, 1, m_ChallengeGUID);
        ZalleNo.Log(MsgLv.ENUM_Event, "取得重播  m_RankData.uiCombatDBID =  {0}", m_RankData.uiCombatDBID);
    }
}
