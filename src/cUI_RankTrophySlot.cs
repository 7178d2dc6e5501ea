/*
 * Displays one trophy entry: an icon named from the trophy index, a name, and an amount with an
 * arrow centred together under the parent. Two methods switch the content between a lower position
 * without a tip and a raised position with the tip sprite shown.
 */
using UnityEngine;

public class TrophyData {
    public int m_Index;
    public string m_Name;
    public int m_Amount;
}

public class cUI_RankTrophySlot : MonoBehaviour {
    public tk2dSlicedSprite m_BG;
    public tk2dSprite m_Icon;

    public TextMesh m_NameText;
    public TextMesh m_AmountText;
    public tk2dSprite m_AmountArrow;

    public GameObject m_Content;
    public tk2dSprite m_TipSprite;

	void Start () {
	
	}

    /// <summary>
    /// The icon name pads the index to two digits, e.g. 7 gives "Trophy07".
    /// </summary>
    public void SetData (TrophyData trophyData) {
        m_Icon.SetSprite(string.Format("Trophy{0:00}", trophyData.m_Index) );
        m_NameText.text = trophyData.m_Name;

        m_AmountText.text = trophyData.m_Amount.ToString();
        // The arrow sits 12 units right of the text's rendered width, then the text moves left by
        // half of text width plus gap plus the arrow's half width. For example, width 40 and arrow
        // extents 8 put the arrow at 52 and the text at -30.
        float fWidth = m_AmountText.GetComponent<Renderer>().bounds.size.x;
        Vector3 localPosition = m_AmountArrow.transform.localPosition;
        localPosition.x = fWidth + 12f;
        m_AmountArrow.transform.localPosition = localPosition;
        
        fWidth += 12f + m_AmountArrow.GetComponent<Renderer>().bounds.extents.x;
        
        localPosition = m_AmountText.transform.localPosition;
        localPosition.x = - fWidth / 2f;
        m_AmountText.transform.localPosition = localPosition;
    }

    /// <summary>
    /// Lowered state: content at y 70 with the tip hidden; MoveUpContentPos is its raised
    /// counterpart.
    /// </summary>
    public void ResetContentPos () {
        Vector3 localPosition = m_Content.transform.localPosition;
        localPosition.y = 70f;
        m_Content.transform.localPosition = localPosition;
        m_TipSprite.gameObject.SetActive(false);
    }

    public void MoveUpContentPos () {
        Vector3 localPosition = m_Content.transform.localPosition;
        localPosition.y = 97.0f;
        m_Content.transform.localPosition = localPosition;
        m_TipSprite.gameObject.SetActive(true);
    }
}
