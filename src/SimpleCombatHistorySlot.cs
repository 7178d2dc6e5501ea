/*
 * Fills one combat-history row from an S_CombatHistory record: rival name, level and country info,
 * an optional guild block, a win or lose badge with the damage percentage, a star count and a mood
 * icon. SetData is the only working method, and on each call it either sets or hides each of these
 * blocks, so a reused row does not keep what the previous record showed.
 */
using UnityEngine;

public class SimpleCombatHistorySlot : MonoBehaviour
{
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// itemId is not read here; the row's content comes only from sData.
    /// </summary>
    public void    SetData(S_CombatHistory sData , int itemId)
    {
        
        m_PlayerName.text = sData.rivalRoleName;

        // 國籍資訊
        m_playerSimpleInfo.SetData(sData.rivalGameLv, sData.rivalOpenID
            , sData.RivalCountry);

        

        // The guild name and flag are filled only when the rival has a guild name; otherwise the
        // whole guild block is hidden and its old text is left behind it.
        if (!string.IsNullOrEmpty(sData.rivalGuildName))
        {
            m_GuildName.text = sData.rivalGuildName;
            m_GuildFlag.SetFlag( sData.rivalGuildIcon1
                               , sData.rivalGuildIcon2, sData.rivalGuildIcon3 );
            m_GuildContent.SetActive(true) ;
        }
        else
        {
            m_GuildContent.SetActive(false) ;
        }

        string spriteName = "";
        // A damagePercent below 50 counts as a win and turns the win light on, so 49 shows
        // Pic_Win_Small and 50 shows Pic_Lose_Small.
        if (sData.damagePercent < 50)
        {
            spriteName = "Pic_Win_Small" ;
            m_WinLight.gameObject.SetActive(true);
        }
        else
        {
            spriteName = "Pic_Lose_Small";
            m_WinLight.gameObject.SetActive(false);
        }
        m_SuccessOrFailSprite.SetSprite(spriteName) ;
        
        m_PercentValue.text = sData.damagePercent + "%";

        

        // All stars are hidden first and then the first score stars are shown, so a score of 2
        // lights the first two of the three icons.
        for( int i = 0; i < m_StarIcon.Length; i++ )
            m_StarIcon[i].gameObject.SetActive(false);
        for( int i = 0; i < sData.score; i++ )
            m_StarIcon[i].gameObject.SetActive(true);

        // A mood of 0 hides the mood object; any other value picks a sprite by number on its child
        // named Icon, so mood 3 gives Icon_emotions_3.
        if (sData.RivalMood == 0) { m_MoodObj.SetActive(false); }
        else
        {
            string moodImgName = string.Format("Icon_emotions_{0}", sData.RivalMood);
            m_MoodObj.transform.Find("Icon").GetComponent<tk2dSprite>().SetSprite(moodImgName);
            m_MoodObj.SetActive(true);
        }
    }
    
    public tk2dSprite[] m_StarIcon = new tk2dSprite[3];
    public TextMesh m_PlayerName;
    public TextMesh m_GuildName;
    public GuildFlag m_GuildFlag;
    public GameObject m_GuildContent;
    public tk2dSprite m_SuccessOrFailSprite;
    public tk2dSprite m_WinLight;
    public TMPro.TextMeshPro m_PercentValue;
    public GameObject m_MoodObj;
    public PlayerSimpleInfo m_playerSimpleInfo;
}
