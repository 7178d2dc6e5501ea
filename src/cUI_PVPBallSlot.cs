/*
 * Extends the base ball slot with a PVP panel that shows a rival's role name and passes the
 * rival's game level, open ID and country to the player info widget. Base Init runs first, then
 * the panel's children are found by path.
 */
using UnityEngine;

public class cUI_PVPBallSlot : cUI_BallBaseSlot
{
    public GameObject m_PVPBG;
    public TextMesh m_NameText;

    public PlayerSimpleInfo m_playerSimpleInfo;

    public S_PvpRivalData m_PvpRivalData;

    public override void Init(tk2dUIItem GameObjectParent)
    {
        base.Init(GameObjectParent);

        m_PVPBG = GameObjectParent.transform.Find("PVPBG").gameObject;
        m_NameText = m_PVPBG.transform.Find("NameText").GetComponent<TextMesh>();

        m_playerSimpleInfo = m_PVPBG.transform.Find("PlayerSimpleInfo").GetComponent<PlayerSimpleInfo>();
    }

    public void SetData(S_PvpRivalData sData)
    {
        // A null rival leaves the name, player info and stored rival unchanged.
        if (sData == null) return;
        m_PvpRivalData = sData;

        m_NameText.text = sData.roleName;        
        
        m_playerSimpleInfo.SetData (m_PvpRivalData.gameLv, m_PvpRivalData.openID, m_PvpRivalData.country);
    }
}
