/*
 * One row of the server PVP ranking. SetData either shows the viewer's own "your rank" placeholder
 * (rank -1) or fills rank, colours, name, player info, trophy icon and score. Guild flag and name
 * are handled for both cases. SetData always clears the click callback, so SetClickSlotCallback
 * has to be called after each SetData for clicks to report. A click passes the row's role ID and a
 * position left of the row to that callback.
 */
using UnityEngine;
using TMPro;
using System;

public class cUI_ServerRankListSlot : MonoBehaviour {
    
	public tk2dUIItem m_ItemButton;
    public GameObject m_RankUI;
    public tk2dSlicedSprite m_SlotBG;
    public TextMeshPro m_RankText;
    public tk2dSprite m_RankLine;
	public TextMesh m_NameText;
	public GuildFlag m_GuildFlag;
	public TextMesh m_GuildNameText;
	public cUI_PvpExpIcon m_PvpExpIcon;
	public TextMeshPro m_ScoreText;

    public TextMesh m_YourRankText;

    public PlayerSimpleInfo m_playerSimpleInfo;

    public int m_RoleDBID { get; private set; }
    uint m_publicDBID;
    int m_guildDBID = -1;

    Action<int, Vector3> m_ClickSlotCallback;

    /// <summary>
    /// The placeholder text comes from string table entry 3913; the shadow copy is refreshed after
    /// the text changes.
    /// </summary>
    void Start () {
        m_YourRankText.text = GameDataDB.StrID(3913);
        m_YourRankText.GetComponent<DalvitixShadowText>().UpdateFont();
        m_ItemButton.OnClickUIItem += OnClickItemButton;
    }

    public void SetData(S_PVPChart pvpChart) {
        m_RoleDBID = pvpChart.roleDBID;

        // Rank -1 hides the rank block, shows the placeholder text and turns the row's button off;
        // the role ID is still stored.
        if (pvpChart.rank == -1) {
            m_RankUI.SetActive(false);
            m_YourRankText.gameObject.SetActive(true);
            m_ItemButton.enabled = false;
        } else {
            m_YourRankText.gameObject.SetActive(false);
            m_RankUI.SetActive(true);
            m_ItemButton.enabled = true;

            // The viewer's own row gets the alternate background.
            if ( pvpChart.roleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID) {
                m_SlotBG.SetSprite("SortListBG_2");
            } else {
                m_SlotBG.SetSprite("SortListBG");
            }
            


            // Ranks 1 to 3 use the first gradient and a coloured line, and get font size 320;
            // every other rank uses the normal gradient, no line and size 230.
            switch(pvpChart.rank){
                case 1:
                    m_RankText.colorGradient = RankGradient.GetFirstGradient();
    			    m_RankLine.color = WelriNia.ConvertRGBToColor(255, 220,   0);
                    m_RankLine.gameObject.SetActive(true);
                    break;
                case 2:
                    m_RankText.colorGradient = RankGradient.GetFirstGradient();
    			    m_RankLine.color = WelriNia.ConvertRGBToColor(255, 255, 255);
                    m_RankLine.gameObject.SetActive(true);
                    break;
                case 3:
                    m_RankText.colorGradient = RankGradient.GetFirstGradient();
    			    m_RankLine.color = WelriNia.ConvertRGBToColor(255, 150, 15);
                    m_RankLine.gameObject.SetActive(true);
                    break;
                default:
                    m_RankText.colorGradient = RankGradient.GetNormalGradient();
                    m_RankLine.gameObject.SetActive(false);
                    break;
            }

            if (pvpChart.rank >= 1 && pvpChart.rank <=3 ) {
                m_RankText.fontSize = 320;
            } else {
                m_RankText.fontSize = 230;
            }

            // For the viewer's own row, level and country come from local role data and the open
            // ID from the Facebook profile with a "1_" prefix, e.g. ID 123 gives "1_123" and a
            // missing ID gives "1_".
            if (pvpChart.roleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID) {
                S_BaseRoleData data = Project2App.instance.roleSystem.GetRoleData().baseRoleData;
                string openId = "";
                if (FacebookLogin.GetPlayerProfile().Id != null) {
                    openId = FacebookLogin.GetPlayerProfile().Id;
                }
                openId = string.Format("1_{0}", openId);
                if (m_playerSimpleInfo != null) {
                    m_playerSimpleInfo.SetData(data.gameLv, openId, data.country);
                }
                
            } else {
                m_playerSimpleInfo.SetData(pvpChart.gameLv, pvpChart.openID, pvpChart.country);
            }

            
            
            m_RankText.text = pvpChart.rank.ToString();
            m_NameText.text = pvpChart.roleName;
            // This placeholder is replaced by the guild name or hidden by the guild block below.
            m_GuildNameText.text = "Not Ready";
            
            m_PvpExpIcon.SetSpriteByExp (pvpChart.pvpExp);
            m_ScoreText.text = string.Format("{0:N0}", pvpChart.pvpExp);
        }        

        // An empty or null guild name hides both flag and guild name; otherwise the flag is built
        // from the three icon values.
        if (string.IsNullOrEmpty(pvpChart.guildName)) {
			m_GuildFlag.gameObject.SetActive(false);
			m_GuildNameText.gameObject.SetActive(false);
		} else {
			m_GuildFlag.SetFlag(pvpChart.icon1, pvpChart.icon2, pvpChart.icon3);
			m_GuildNameText.text = pvpChart.guildName;
			m_GuildFlag.gameObject.SetActive(true);
			m_GuildNameText.gameObject.SetActive(true);
		}

        // Cleared last, so any callback set before SetData is dropped.
        m_ClickSlotCallback = null;
	}

    public void SetClickSlotCallback (Action<int, Vector3> callback) {
        m_ClickSlotCallback = callback;
    }

    void OnClickItemButton (tk2dUIItem uiItem) {

        if (m_ClickSlotCallback != null) {
            var pos = transform.position;
            // The callback gets the row's world position shifted 325 units left on x.
            pos.x -= 325;
            m_ClickSlotCallback(m_RoleDBID, pos);
        }
        
    }
    
}
