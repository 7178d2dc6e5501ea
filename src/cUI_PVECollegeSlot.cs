/*
 * Fills one PVE college button from a stage template whose GUID begins a block of ten stage GUIDs.
 * Init must run first: it caches child widgets by fixed hierarchy paths and hides the selection,
 * disabled and enhance-difficulty parts. SetData then locks or unlocks the button and picks the
 * college icon from the block index. It also sums the player's stars over the block against a
 * maximum of three per existing template. Finally it decides whether the enhance-difficulty button
 * shows, and splits the display name. SetEmpty and SetSelected only touch the template reference,
 * the GUID, the enhance button and the selection overlay.
 */
using UnityEngine;

using Holoville.HOTween;
using System;

public class cUI_PVECollegeSlot {
    public tk2dUIItem m_Base;
    public tk2dSprite m_SpriteIcon;
    public tk2dTextMesh m_DebugGUIDText;

    public GameObject m_SelectContent;
    public tk2dSprite m_SelectSprite;

    public GameObject m_DisableContent;

    public TMPro.TextMeshPro m_DifficultyText;
    public TMPro.TextMeshPro m_NameText;
    public TextMesh m_StarText;

    public tk2dUIItem m_EnhanceDifficultyButton;


    public S_Pve_Tmp m_PveTemplete;
    public int m_GUID;
        
    /// <summary>
    /// Each Find path must exist under the parent, otherwise the chained GetComponent call throws;
    /// the hidden overlays start off so a slot never shows selected or disabled before SetData.
    /// </summary>
    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_SpriteIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
        m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
        m_DebugGUIDText.text = "GUID 0";

        m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
        m_SelectContent.SetActive(false);
        m_SelectSprite = m_SelectContent.transform.Find("SelectSprite").GetComponent<tk2dSprite>();

        m_DisableContent = GameObjectParent.transform.Find("ButtonGraphic/DisableContent").gameObject;
        m_DisableContent.SetActive(false);

        m_DifficultyText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/DifficultyText").GetComponent<TMPro.TextMeshPro>();
        m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TMPro.TextMeshPro>();
        m_StarText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/StarText").GetComponent<TextMesh>();

        m_EnhanceDifficultyButton = GameObjectParent.transform.Find("EnhanceDifficultyButton").GetComponent<tk2dUIItem>();
        m_EnhanceDifficultyButton.gameObject.SetActive(false);
    }


    public void SetData(S_Pve_Tmp sData)
    {
        // A null template leaves the slot exactly as it was, including the previous template and
        // GUID.
        if (sData == null) { return; }
        m_PveTemplete = sData;
        m_GUID = sData.GUID;

        bool bIfOpen = GUIPVE.IsStageOpen(sData);
        // Re-enabled first so a reused slot that was locked before becomes clickable again when
        // its stage is open.
        m_Base.enabled = true;
        m_DisableContent.SetActive(false);

        if (bIfOpen == false) {
            m_Base.enabled = false;
            m_DisableContent.SetActive(true);

            m_SpriteIcon.color = WelriNia.ConvertRGBToColor(105, 95, 85);
            m_DifficultyText.gameObject.SetActive(false);
        } else {
            m_SpriteIcon.color = Color.white;
            m_DifficultyText.gameObject.SetActive(true);
        }

        // The block index is clamped to the last icon name, e.g. GUID 37 gives 3, but with three
        // names it becomes 2; the name list must not be empty.
        int iCollegeIndex = Mathf.Min(sData.GUID / 10, GUIPVE.instance.m_RefCollegeNameList.Count -1);

        string sIconName = GUIPVE.instance.m_RefCollegeNameList[iCollegeIndex];
        m_SpriteIcon.SetSprite(sIconName);
        m_SelectSprite.SetSprite(sIconName + "_Shine");
                    
        m_DebugGUIDText.text = string.Format("{0:N0}", sData.GUID);

        // The block covers ten GUIDs, e.g. GUID 30 spans 30 to 39.
        int iGUIDBegin = sData.GUID;
        int iGUIDEnd = sData.GUID + 10 - 1;

        int iMaxScore = 0;
        S_Pve_Tmp iteratedPveTmp = null;
        int dataSize = GameDataDB.PveDB.GetDataSize();
        // ResetByOrder must precede the GetDataByOrder calls; the break on a GUID past the block
        // only yields a full count when templates come back in ascending GUID order.
        GameDataDB.PveDB.ResetByOrder();
        for (int i = 0; i < dataSize; i++) {
            iteratedPveTmp = GameDataDB.PveDB.GetDataByOrder();
            if (iteratedPveTmp == null) { continue; }

            if (iteratedPveTmp.GUID < iGUIDBegin) { continue; }
            else if (iteratedPveTmp.GUID > iGUIDEnd) { break; }
            else { iMaxScore += 3; }
        }

        int iScore = 0;
        // Each stage score is clamped to 0..3 before summing, e.g. scores 3, 5 and -1 add up to 6,
        // shown as "6 / 30" for ten templates.
        for (int guid = iGUIDBegin; guid <= iGUIDEnd; guid++) {
            S_PveLevelData pveLevelData = null;
            Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(guid, out pveLevelData);
            if (pveLevelData != null) {
                int _iScore = Mathf.Min(pveLevelData.score, 3);
                _iScore = Mathf.Max(0, _iScore);
                iScore += _iScore;
            }

        }
        m_StarText.text = string.Format("{0:N0} / {1:N0}", iScore, iMaxScore);
        m_StarText.GetComponent<DalvitixShadowText>().UpdateFont();


        // Same block index as the icon, but not clamped, so it must be a valid index into hardLv.
        int iPvPReletanIndex = sData.GUID/10;

        int iCurHardLv = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[iPvPReletanIndex];

        // The button appears only when the block is below its maximum hard level and the role
        // passes the upgrade condition.
        if (iCurHardLv < sData.MaxHardLv) {
            bool bIfCanUpgradeHardLv = Project2App.instance.roleSystem.GetRoleData().CheckCond_PveUpgradeHardLv(iPvPReletanIndex);
            if (bIfCanUpgradeHardLv == true) {
                m_EnhanceDifficultyButton.gameObject.SetActive(true);
            } else {
                m_EnhanceDifficultyButton.gameObject.SetActive(false);
            }
        } else {
            m_EnhanceDifficultyButton.gameObject.SetActive(false);
        }     

        // The display name is the text after the first "@"; the difficulty line shows hard level
        // plus one, so stored level 0 displays as 1. Without "@" only an editor error is logged
        // and both texts keep their old values.
        string sFUllName = sData.Name_CH;
        int iSepIndex = sFUllName.IndexOf("@");
        if ( iSepIndex >= 0 ) {
            string sName = sFUllName.Substring(iSepIndex + "@".Length);


            m_DifficultyText.text = string.Format ("{0}{1}", GameDataDB.StrID(164), iCurHardLv + 1);
            m_NameText.text = sName;
        } else {
            WelriNia.DebugErrorLogForUnityEditor("PVE資料錯誤");
        }
        
    }
    
    /// <summary>
    /// Only clears the template, sets GUID to -1 and hides the enhance button; icon, texts and
    /// overlays keep their last state.
    /// </summary>
    public void SetEmpty()
    {
        m_PveTemplete = null;

        m_GUID = -1;

        m_EnhanceDifficultyButton.gameObject.SetActive(false);
    }
    
    public void SetSelected(bool ifSelected)
    {

        if (ifSelected)
            m_SelectContent.gameObject.SetActive(true);
        else
            m_SelectContent.gameObject.SetActive(false);
    }
}
