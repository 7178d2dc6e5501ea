/*
 * Shows one citizen in a slot whose parts are assigned in the Unity inspector. SetData fills the
 * portrait, star frame, star icon and level from the citizen's template and shows the main
 * content. SetEmpty hides that content and the selection frame and resets the frame sprite.
 * SetSelected toggles the selection frame.
 */
using MsgPack.Serialization;
using TMPro;
using UnityEngine;

public class cUI_CitizenSlot : UnityEngine.MonoBehaviour
{
    public GameObject m_MainContent;
    public tk2dSprite m_Frame;
    public tk2dSprite m_IconSprite;
    public tk2dSprite m_StarIcon;
    public TMPro.TextMeshPro m_LVText;
    public tk2dUIItem m_ItemButton;
    public tk2dSprite m_SelectFrame;
    public tk2dTextMesh m_DebugText;

    /// <summary>
    /// A null record or a missing template returns before anything changes, so the slot keeps
    /// whatever it showed before. A missing portrait sprite is only logged.
    /// </summary>
    public void SetData(S_CitizenData sData)
    {
        if (sData == null)
            return;
        S_Citizen_Tmp sCitizenTmp = GameDataDB.CitizenDB.GetData(sData.tmpID);
        if (sCitizenTmp == null)
            return;

        if(!m_IconSprite.SetSprite(sCitizenTmp.ResID))
        {
            UnityEngine.Debug.LogWarning("Resources can't find! CitizenTempleteID: " + sCitizenTmp.GUID + ", ResID: " + sCitizenTmp.ResID);
        }

        string resName = "Frame1_Star" + sCitizenTmp.StarLV.ToString();
        m_Frame.SetSprite(resName);

        resName = "Icon_Star" + sCitizenTmp.StarLV.ToString();
        m_StarIcon.SetSprite(resName);

        // String 164 is the level label, drawn as a subscript before the level number.
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV);

        m_MainContent.SetActive(true);

        m_DebugText.text = "";
    }

    public void SetEmpty()
    {
        m_SelectFrame.gameObject.SetActive(false);
        m_MainContent.SetActive(false);
        m_Frame.SetSprite("Frame1_new");
    }
    
    public void SetSelected(bool isSelected)
    {
        if (isSelected)
            m_SelectFrame.gameObject.SetActive(true);
        else
            m_SelectFrame.gameObject.SetActive(false);
    }
}
