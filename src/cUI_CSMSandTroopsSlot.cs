/*
 * Fills one troop slot in a combat summary with either a god power or a citizen, chosen by the ID
 * passed to SetData. Init must run first: it finds the child sprites and texts by name under the
 * given object and turns off the slot's button. SetData then splits on the ID. God powers use an
 * offset ID and show their level and their use count from the combat manager. Citizens are read
 * from the offense or defense role data, depending on the combat manager's PVE barrack flag, and
 * show their star frame, level and sent-troops count.
 */
using System;
using System.Collections.Generic;
using MsgPack.Serialization;
using TMPro;
using UnityEngine;

public class cUI_CSMSandTroopsSlot
{
    public tk2dUIItem m_Button;
    public tk2dSprite m_ButtonGraphic;
    public tk2dSprite m_Portrait; 
    public TMPro.TextMeshPro m_GUIDText;
    public tk2dSprite m_StarIcon;
    public TMPro.TextMeshPro m_LevelText;
    public TMPro.TextMeshPro m_TimesText;

    private int m_GUID;
    private S_CitizenData m_CitizenData;
    private int m_SlotGUID;

    /// <summary>
    /// Each lookup uses a direct child name, so a missing child makes GetComponent run on null. The
    /// GUID text is hidden here and also on the god power path of SetData.
    /// </summary>
    public void Init(GameObject parentGameObject, int slotGUID)
    {
        m_SlotGUID = slotGUID;
        m_Button = parentGameObject.GetComponent<tk2dUIItem>();
        m_Button.enabled = false;
        m_ButtonGraphic = parentGameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
        m_Portrait = parentGameObject.transform.Find("Portrait").GetComponent<tk2dSprite>();
        m_GUIDText = parentGameObject.transform.Find("GUIDText").GetComponent<TextMeshPro>();
        m_StarIcon = parentGameObject.transform.Find("StarIcon").GetComponent<tk2dSprite>();
        m_GUIDText.gameObject.SetActive(false);
        m_LevelText = parentGameObject.transform.Find("LevelText").GetComponent<TextMeshPro>();
        m_TimesText = parentGameObject.transform.Find("TimesText").GetComponent<TextMeshPro>();
    }

    /// <summary>
    /// Sets m_GUID before any check, so it changes even when the citizen path returns early and
    /// leaves the old visuals in place.
    /// </summary>
    public void SetData(int citizenGUID)
    {
        m_GUID = citizenGUID;

        // IDs of 10000 and up are god powers stored with a 10000 offset; for example 10025 looks
        // up god power template 25.
        if (citizenGUID >= 10000)
        {
            //god power
            S_GodPower_Tmp gpTmp = GameDataDB.GodPowerDB.GetData(citizenGUID - 10000);
            if (gpTmp != null)
            {
                tk2dSpriteCollectionData grayPortraitCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PlayerSkillIconCollection");
                if (!m_Portrait.SetSprite(grayPortraitCollection, gpTmp.SkillIconResID))
                {
                    UnityEngine.Debug.LogWarning("Portrait icon can't find! GodPowerTempleteID: " + gpTmp.GUID + ", ResID: " + gpTmp.SkillIconResID);
                }
            }
            // Moves and shrinks the portrait to fit a skill icon, which is set up differently from
            // a citizen portrait.
            m_Portrait.gameObject.transform.localPosition = new UnityEngine.Vector3(-2, 2, m_Portrait.gameObject.transform.localPosition.z);
            m_Portrait.scale = new UnityEngine.Vector3(0.95f, 0.95f, 1);

            // The level is the template GUID with its first digit removed; for example GUID 2005
            // gives "005", which is 5. A remainder of 0 is shown as 10, so GUID 30 reads as level
            // 10.
            int godPowerLevel = Convert.ToInt32(gpTmp.GUID.ToString().Substring(1));
            if (godPowerLevel == 0)
                godPowerLevel = 10;
            m_LevelText.text = "<sub>Lv </sub>" + godPowerLevel.ToString();

            int useTimes = 0;
            // Takes the count of the first used-god-power entry with this template GUID, or 0 if
            // there is none.
            for (int i = 0; i < Project2App.instance.combatManager.UsedGodPower.Count; ++i)
            {
                if (Project2App.instance.combatManager.UsedGodPower[i].guid == gpTmp.GUID)
                {
                    useTimes = Project2App.instance.combatManager.UsedGodPower[i].count;
                    break;
                }
            }
            m_TimesText.text = "x" + useTimes.ToString();

            m_GUIDText.gameObject.SetActive(false);
            m_ButtonGraphic.SetSprite("Frame1_new");
            m_StarIcon.gameObject.SetActive(false);
        }
        else
        {
            //citizen
            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                m_CitizenData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[citizenGUID];
            else
                m_CitizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[citizenGUID];
            if (m_CitizenData == null)
                return;
            S_Citizen_Tmp sCitizenTmp = GameDataDB.CitizenDB.GetData(m_CitizenData.tmpID);
            if (sCitizenTmp == null)
                return;

            tk2dSpriteCollectionData grayPortraitCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PortraitCollection");
            if (!m_Portrait.SetSprite(grayPortraitCollection, sCitizenTmp.ResID))
            {
                UnityEngine.Debug.LogWarning("Portrait icon can't find! CitizenTempleteID: " + sCitizenTmp.GUID + ", ResID: " + sCitizenTmp.ResID);
            }

            m_ButtonGraphic.SetSprite("Frame1_Star" + sCitizenTmp.StarLV);
            m_StarIcon.gameObject.SetActive(true);
            m_StarIcon.SetSprite("Icon_Star" + sCitizenTmp.StarLV);
            m_LevelText.text = "<sub>Lv</sub>" + m_CitizenData.normalLV;

            // Same search as for god powers, but over sent troops, matched on the citizen ID
            // rather than a template ID.
            List<SentTroops> sentTroopsList = Project2App.instance.combatManager.GetSentTroops();
            int useTimes = 0;
            for (int i = 0; i < sentTroopsList.Count; ++i)
            {
                if (sentTroopsList[i].guid == citizenGUID)
                {
                    useTimes = sentTroopsList[i].times;
                    break;
                }
            }
            m_TimesText.text = "x" + useTimes.ToString();
        }
    }
}
