/*
 * Draws the reward icon for a gift box, always from its first gift entry only. It sets the icon
 * sprite, shows a count label when more than one unit is given, and resets the frame to the
 * default. It then scales the icon per gift type, switching the frame to a star-level frame for
 * citizens. A received flag adds a got mark and dims the icon.
 */
using UnityEngine;

public class cUI_PveGiftIcon : MonoBehaviour {

    public tk2dSprite m_Icon;
    public tk2dSprite m_Frame;
    public tk2dSprite m_StarIcon;
    public tk2dSprite m_GotIcon;
    public TMPro.TextMeshPro m_Amount;


    public void SetGiftIconData (int giftBoxGUID, bool haveSrore) {
        S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData(giftBoxGUID);
        // The box must have at least one gift; later entries are ignored.
        S_GiftData giftData = giftBoxTmp.Gifts[0];

        SpriteHelper.SetGiftIconSprite(m_Icon, m_StarIcon, giftData.Type, giftData.ID, giftBoxTmp.CitizenGUID);


        // The count label shows only above one, e.g. 1500 gives "X1,500" with the current
        // culture's grouping.
        if (giftBoxTmp.Gifts[0].Count > 1) {
            m_Amount.text = string.Format("X{0:N0}", giftBoxTmp.Gifts[0].Count );
            m_Amount.gameObject.SetActive(true);
        } else {
            m_Amount.gameObject.SetActive(false);
        }

        // The frame resets every call so a star frame from an earlier citizen gift does not stick
        // on a reused icon.
        m_Frame.SetSprite("Frame1_new");

        switch (giftData.Type) {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                m_Icon.transform.localScale = new Vector3( 0.84f, 0.84f, 1f );

                break;
            case ENUM_GiftType.ENUM_GiftType_Gold:    
                m_Icon.transform.localScale = new Vector3( 1f, 1f, 1f );
                break;
            case ENUM_GiftType.ENUM_GiftType_SP:    
                m_Icon.transform.localScale = new Vector3( 1f, 1f, 1f );
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                // A gacha ticket with CitizenGUID -1 stays at full scale; otherwise it is drawn
                // like a citizen, e.g. StarLV 4 selects "Frame1_Star4".
                if (giftBoxTmp.CitizenGUID == -1) {
                    m_Icon.transform.localScale = new Vector3( 1f, 1f, 1f );
                } else {
                    m_Icon.transform.localScale = new Vector3( 0.56f, 0.56f, 1f );
                    S_Citizen_Tmp citizenData = GameDataDB.CitizenDB.GetData(giftBoxTmp.CitizenGUID);
                    string sFreameName = "Frame1_Star" + citizenData.StarLV.ToString();
                    m_Frame.SetSprite(sFreameName);
                }             
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:  
                m_Icon.transform.localScale = new Vector3( 0.77f, 0.77f, 1f );
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                {
                    m_Icon.transform.localScale = new Vector3( 0.56f, 0.56f, 1f );
                    
                    S_Citizen_Tmp citizenData = GameDataDB.CitizenDB.GetData(giftBoxTmp.CitizenGUID);
                    string sFreameName = "Frame1_Star" + citizenData.StarLV.ToString();
                    m_Frame.SetSprite(sFreameName);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                m_Icon.transform.localScale = new Vector3( 1f, 1f, 1f );
                break;
            // Unlisted types leave the icon scale from the previous call.
            default:
                break;

        }


        // Received gifts show the got mark and draw the icon at 70% opacity; otherwise the mark
        // hides and opacity returns to full.
        if (haveSrore) {
            m_GotIcon.gameObject.SetActive(true);
            m_Icon.color = new Color(1f, 1f, 1f, 0.7f);
        } else {
            m_GotIcon.gameObject.SetActive(false);
            m_Icon.color = new Color(1f, 1f,1f, 1f);
        }



    }

}
