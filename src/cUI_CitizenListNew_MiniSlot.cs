/*
 * Drives one small citizen card in the citizen list. Init must run first: it finds every child by
 * a fixed path under "ButtonGraphic", fills the texts with defaults and hides the manage stats,
 * the lock icon and the three selection overlays. SetData then fills the card from a citizen
 * record, together with its template, the role's temporary citizen data (final attributes) and the
 * role data (barrack position). It shows the barrack number, portrait, star frame, level,
 * assignment icons, battle or manage stats, lock state and a wrapped name. Which stat group is
 * visible follows the show type of the GUICitizenListNew_Mini singleton. SetEmpty clears the
 * citizen link and hides the selection overlays only.
 */
using System;
using MsgPack.Serialization;
using UnityEngine;
using Robot;

[Serializable()]
public class cUI_CitizenListNew_MiniSlot
{
    //UI
    public tk2dUIItem m_Base;
    public tk2dTextMesh m_SlotNumText;
    public GameObject m_MainContent;
    public tk2dSprite m_frame;
    public tk2dSprite m_CitizenIcon;
    public tk2dSprite m_StarIcon;
    public TMPro.TextMeshPro m_LVText;

    public tk2dTextMesh m_DebugGUIDText;
    public GameObject m_BattleStatusContent;
    public TextMesh m_HPText;
    public tk2dSprite m_HPQuilitySprite;
    public TextMesh m_AttackText;
    public tk2dSprite m_AttackQuilitySprite;
    public TextMesh m_DefenseText;
    public tk2dSprite m_DefenseQuilitySprite;
 
    public GameObject m_ManageStatusContent;
    public TextMesh m_FoodText;
    public tk2dSprite m_FoodQuilitySprite;
    public TextMesh m_EntertainmentText;
    public tk2dSprite m_EntertainmentQuilitySprite;

    /// <summary>
    /// Selection overlays, indexed by list mode; slot 0 is the manage overlay and slots 1 and 2 are
    /// both looked up at "BattleSelectContent".
    /// </summary>
    public GameObject[] m_SelectContent = new GameObject[3];
    /// <summary>
    /// Assignment icons: 0 barrack, 1 bunker, 2 production building.
    /// </summary>
    public tk2dSprite[] m_StatusIcon = new tk2dSprite[3];
    public tk2dSlicedSprite m_LockIcon;
    public TextMesh m_NameText;


    public S_CitizenData m_CitizenData;
    public int m_GUID;

    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();

        m_SlotNumText = GameObjectParent.transform.Find("ButtonGraphic/TextSlotNum").GetComponent<tk2dTextMesh>();
        m_SlotNumText.text = "No.99";
        m_frame = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Frame").GetComponent<tk2dSprite>();
        m_CitizenIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
        m_StarIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
        m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TMPro.TextMeshPro>();
        // The status icons are found by index-suffixed names, StatusIcon0 to StatusIcon2.
        for (int i = 0; i < 3; ++i)
            m_StatusIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StatusContent/StatusIcon" + i).GetComponent<tk2dSprite>();

        m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
        m_DebugGUIDText.text = "GUID 0";

        m_SelectContent[0] = GameObjectParent.transform.Find("ButtonGraphic/ManageSelectContent").gameObject;
        m_SelectContent[0].SetActive(false);
        m_SelectContent[1] = GameObjectParent.transform.Find("ButtonGraphic/BattleSelectContent").gameObject;
        m_SelectContent[1].SetActive(false);
        m_SelectContent[2] = GameObjectParent.transform.Find("ButtonGraphic/BattleSelectContent").gameObject;
        m_SelectContent[2].SetActive(false);

        m_BattleStatusContent = GameObjectParent.transform.Find("ButtonGraphic/BattleStatusContent").gameObject;
        m_HPText = m_BattleStatusContent.transform.Find("HPBGSprite/HPText").GetComponent<TextMesh>();
        m_HPText.text = "0";
        m_HPQuilitySprite = m_BattleStatusContent.transform.Find("HPBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
        m_AttackText = m_BattleStatusContent.transform.Find("AttackBGSprite/AttackText").GetComponent<TextMesh>();
        m_AttackText.text = "0";
        m_AttackQuilitySprite = m_BattleStatusContent.transform.Find("AttackBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
        m_DefenseText = m_BattleStatusContent.transform.Find("DefenseBGSprite/DefenseText").GetComponent<TextMesh>();
        m_DefenseText.text = "0";
        m_DefenseQuilitySprite = m_BattleStatusContent.transform.Find("DefenseBGSprite/QuilitySprite").GetComponent<tk2dSprite>();

        m_ManageStatusContent = GameObjectParent.transform.Find("ButtonGraphic/ManageStatusContent").gameObject;
        m_ManageStatusContent.SetActive(false);
        m_FoodText = m_ManageStatusContent.transform.Find("FoodBGSprite/FoodText").GetComponent<TextMesh>();
        m_FoodText.text = "0";
        m_FoodQuilitySprite = m_ManageStatusContent.transform.Find("FoodBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
        m_EntertainmentText = m_ManageStatusContent.transform.Find("EntertainmentBGSprite/EntertainmentText").GetComponent<TextMesh>();
        m_EntertainmentText.text = "0";
        m_EntertainmentQuilitySprite = m_ManageStatusContent.transform.Find("EntertainmentBGSprite/QuilitySprite").GetComponent<tk2dSprite>();

        m_LockIcon = GameObjectParent.transform.Find("ButtonGraphic/NameContent/LockSprite").GetComponent<tk2dSlicedSprite>();
        m_LockIcon.gameObject.SetActive(false);

        m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
        m_NameText.text = "一二三四五\n六七八九十";

    }

    /// <summary>
    /// Returns early on a null record, a missing template, missing temporary data or null role
    /// data. m_GUID and m_CitizenData are already set when the template or temporary-data check
    /// fails, so the card can keep the old visuals while pointing at the new citizen.
    /// </summary>
    public void SetData(S_CitizenData sData)
    {
        if (sData == null)
            return;
        m_GUID = sData.guid;
        m_CitizenData = sData;
        S_Citizen_Tmp sCitizenTmp = GameDataDB.CitizenDB.GetData(sData.tmpID);
        if (sCitizenTmp == null)
            return;
        S_TempCitizenData tempCitizenData = null;
        // TryGetValue leaves tempCitizenData null when the key is absent, and the next check
        // relies on that.
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(sData.guid, out tempCitizenData);
        if (tempCitizenData == null)
        {
            UnityEngine.Debug.Log("GUID: " + sData.guid + "S_TempCitizenData not Find!");
            return;
        }

        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        if (roleData == null)
            return;

        // The barrack position is zero-based and negative when the citizen is not in the barrack;
        // position 0 shows "No.1".
        int counsilRanking = roleData.GetPosInBarrack(sData.guid);
        if (counsilRanking >= 0)
        {
            m_SlotNumText.text = "No." + (counsilRanking + 1);
            m_SlotNumText.gameObject.SetActive(true);
        }
        else
        {
            m_SlotNumText.text = "";
            m_SlotNumText.gameObject.SetActive(false);
        }

        if(!m_CitizenIcon.SetSprite(sCitizenTmp.ResID))
        {
            UnityEngine.Debug.LogWarning("Resources can't find! CitizenTempleteID: " + sCitizenTmp.GUID + ", ResID: " + sCitizenTmp.ResID);
        }

        string resName = "Frame1_Star" + sCitizenTmp.StarLV.ToString();
        m_frame.SetSprite(resName);

        resName = "Icon_Star" + sCitizenTmp.StarLV.ToString();
        m_StarIcon.SetSprite(resName);

        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV);


        int pos = roleData.GetPosInBarrack(m_CitizenData.guid);
        // Every status icon is hidden first in both branches, so a reused card never keeps an icon
        // from the citizen it showed before.
        if (m_CitizenData.bizGUID == -1 && 
            m_CitizenData.bunkerGUID == -1 &&
            pos == -1)
        {
            for (int iIcon=0; iIcon<3; ++iIcon)
                m_StatusIcon[iIcon].gameObject.SetActive(false);
        }
        else
        {
            for (int iIcon = 0; iIcon < 3; ++iIcon)
                m_StatusIcon[iIcon].gameObject.SetActive(false);

            //Barrack
            if (pos != -1)
                m_StatusIcon[0].gameObject.SetActive(true);

            //Info Center
            if(m_CitizenData.bunkerGUID != -1)
                m_StatusIcon[1].gameObject.SetActive(true);

            //Other Building
            if(m_CitizenData.bizGUID != -1)
            {
                // The building's type picks the icon: gold buildings get the gold production
                // sprite and all other types get the soul sprite.
                if(Project2App.instance.mapManager.FindBuilding(m_CitizenData.bizGUID).m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                    m_StatusIcon[2].SetSprite("Icon_GoldProductionStatus");
                else
                    m_StatusIcon[2].SetSprite("Icon_SoulProductionStatus");
                m_StatusIcon[2].gameObject.SetActive(true);
            }

        }
        m_DebugGUIDText.text = "";
        m_DebugGUIDText.gameObject.SetActive(false);

        // Battle stats come from the final attributes in the temporary data, formatted with N0
        // group separators. Attack text and the quality frames come from the helpers
        // GUICitizenListNew_Full and GUISummonResult.
        m_HPText.text = string.Format("{0:N0}", tempCitizenData.citizenAttr.final.maxHP);
        m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_MaxHP));
        m_AttackText.text = GUICitizenListNew_Full.GetCitizenAttackDPSString(m_GUID);
        m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Attack));
        m_DefenseText.text = string.Format("{0:N0}", tempCitizenData.citizenAttr.final.defense);
        m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Defense));

        // The manage group's food and entertainment texts show the gold and sp production values.
        m_FoodText.text = WelriNia.ConvertProduceAbility(tempCitizenData.citizenAttr.final.gold);
        m_FoodQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Gold));
        m_EntertainmentText.text = WelriNia.ConvertProduceAbility(tempCitizenData.citizenAttr.final.sp);
        m_EntertainmentQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_SP));

        // Manage mode shows the manage stats; both battle modes show the battle stats. Any other
        // show type leaves both groups as they were.
        switch (Singleton<GUICitizenListNew_Mini>.instance.m_emShowType)
        {
            case ENUM_CitizenListNewShowType.ENUM_Manage:
                m_ManageStatusContent.SetActive(true);
                m_BattleStatusContent.SetActive(false);
                break;
            case ENUM_CitizenListNewShowType.ENUM_BattleSelect:
            case ENUM_CitizenListNewShowType.ENUM_BattleList:
                m_ManageStatusContent.SetActive(false);
                m_BattleStatusContent.SetActive(true);
                break;
        }

        SetStatusTextOribinalColor();

        // The lock icon follows the citizen's StuffLock option flag.
        m_LockIcon.gameObject.SetActive(sData.optionFlag.StuffLock);

        // The name is looked up by name ID and wrapped with a width argument of 10.
        m_NameText.text = TextMeshHelper.WarpWord(GUICitizenListNew_Full.GetCitizenName(sData.nameID), 10);
    }

    /// <summary>
    /// Resets all five stat texts to one fixed color, RGB 191, 205, 219.
    /// </summary>
    public void SetStatusTextOribinalColor()
    {
        Color fontColor = WelriNia.ConvertRGBToColor(191, 205, 219);
        m_HPText.color = fontColor;
        m_AttackText.color = fontColor;
        m_DefenseText.color = fontColor;
        m_FoodText.color = fontColor;
        m_EntertainmentText.color = fontColor;
    }

    /// <summary>
    /// Marks the card as empty with ID -1, but leaves the portrait, texts and icons as they were.
    /// </summary>
    public void SetEmpty()
    {
        m_GUID = -1;
        m_CitizenData = null;
        for (int i=0; i<3; ++i)
            m_SelectContent[i].SetActive(false);
    }
}
