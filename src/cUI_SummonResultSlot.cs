/*
 * Shows one summon result as either a citizen portrait or a gift-box reward. Init binds all child
 * sprites and texts by path, hides the lock, debug and select elements, and prepares a paused
 * flare tween. The two SetData overloads fill the shared icon, frame and star sprites differently
 * and then call SwitchCitizenUI to show the citizen-only or gift-only elements. Init must run
 * first, because both overloads and SetEmpty use the bound references and the tween id.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class cUI_SummonResultSlot
{
    /// <summary>
    /// HOTween id of the yellow flare rotation, built from the base item's name and the flare
    /// container's name.
    /// </summary>
    public string m_RotateAniName;
    private Quaternion m_FlareOriLocalRotation;

    public tk2dUIItem m_Base;
    public GameObject m_MainContent;

    public tk2dSprite m_frame;
    public tk2dSprite m_IconSprite;
    public tk2dSprite m_StarIcon;
    public tk2dSprite m_LockSprite;
    public tk2dSprite m_CitizenChipMarkSprite;

    public TextMeshPro m_LVText;
    public TextMeshPro m_GiftBoxAmountText;

    public tk2dTextMesh m_DebugGUIDText;

    /// <summary>
    /// Position of this slot among the results. It stays -1 until a SetData overload stores the
    /// caller's index.
    /// </summary>
    public int m_Index = -1;

    public GameObject m_SelectContent;
    public GameObject m_FlareContent;

    public tk2dSprite m_YellowFlareSprite;

    public cUI_SummonResultSlot() { }

    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_MainContent = GameObjectParent.transform.Find("ButtonGraphic/MainContent").gameObject;
        m_frame = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Frame").GetComponent<tk2dSprite>();
        m_IconSprite = m_MainContent.transform.Find("IconSprite").GetComponent<tk2dSprite>();
        m_StarIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StarSprite").GetComponent<tk2dSprite>();
        m_CitizenChipMarkSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/CitizenChipMark").GetComponent<tk2dSprite>();
        m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TextMeshPro>();
        m_GiftBoxAmountText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/GiftBoxAmountText").GetComponent<TextMeshPro>();
        m_LockSprite = m_MainContent.transform.Find("LockSprite").GetComponent<tk2dSprite>();
        m_LockSprite.gameObject.SetActive(false);
        m_DebugGUIDText = m_MainContent.transform.Find("DebugGUIDText").GetComponent<tk2dTextMesh>();
        m_DebugGUIDText.gameObject.SetActive(false);
        m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
        m_SelectContent.SetActive(false);
        m_FlareContent = GameObjectParent.transform.Find("ButtonGraphic/FlareContent").gameObject;
        // The flare's starting rotation is recorded so the tween target can be derived from it.
        // The tween is created paused and only restarted for qualifying citizens.
        m_FlareOriLocalRotation = m_FlareContent.transform.localRotation;
        m_YellowFlareSprite = m_FlareContent.transform.Find("YellowFlareSprite").GetComponent<tk2dSprite>();
        m_RotateAniName = string.Format("{0}+{1}", m_Base.name, m_FlareContent.name);
        Quaternion q = new Quaternion(m_FlareOriLocalRotation.x, m_FlareOriLocalRotation.y, m_FlareOriLocalRotation.z + 180, m_FlareOriLocalRotation.w);
        SpriteHelper.RotateToYoyo(m_FlareContent.transform, q, 1, 0, m_RotateAniName);
        HOTween.Pause(m_RotateAniName);
    }

    public void SetData(S_CitizenData sData, int index)
    {
        if (sData == null)
            return;

        m_Index = index;

        // An unknown template ID returns early. By then m_Index is already updated, but no visuals
        // have changed.
        S_Citizen_Tmp pTmpCitizen = GameDataDB.CitizenDB.GetData(sData.tmpID);
        if (pTmpCitizen == null)
            return;

        tk2dSpriteCollectionData portraitCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData >("PortraitCollection");
        if (portraitCollection == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:PortraitCollection");
            return;
        }

        // If the sprite is missing from the portrait collection, a warning is logged but the
        // method goes on, so the frame, stars and level still update.
        if (!m_IconSprite.SetSprite(portraitCollection, pTmpCitizen.ResID))
        {
            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + pTmpCitizen.GUID + ", ResID: " + pTmpCitizen.ResID);
        }

        // Frame and star sprite names are built from the star level. For example, StarLV 5 selects
        // "Frame1_Star5" and "Icon_Star5".
        var sSpr = "Frame1_Star" + pTmpCitizen.StarLV.ToString();
        m_frame.SetSprite(sSpr);

        var sSpr1 = "Icon_Star" + pTmpCitizen.StarLV.ToString();
        m_StarIcon.SetSprite(sSpr1);

        // The TextMeshPro <sub> tag renders the string-table level prefix as subscript before the
        // citizen's level number.
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV);
        m_LockSprite.gameObject.SetActive(sData.optionFlag.StuffLock);

        SwitchCitizenUI(true);
        m_DebugGUIDText.text = "";

        // The flare is hidden and its tween paused on every call, so a reused slot does not keep
        // spinning from an earlier result.
        m_YellowFlareSprite.gameObject.SetActive(false);
        HOTween.Pause(m_RotateAniName);

        // The flare plays only for citizens listed as newly summoned with a star level of 4 or
        // more.
        if(Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewSummonCitizen(sData.guid)
            && pTmpCitizen.StarLV >= 4)
        {
            m_YellowFlareSprite.gameObject.SetActive(true);
            HOTween.Restart(m_RotateAniName);
        }
            
    }

    public void SetData(S_GiftBox_Tmp giftBoxTmp, int index)
    {
        if (giftBoxTmp == null)
            return;

        m_Index = index;
        tk2dSpriteCollectionData CommonUIIconCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
        if (CommonUIIconCollection == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
            return;
        }

        // Only the first gift in the box decides the icon, the star and the amount shown.
        var giftData = giftBoxTmp.Gifts[0];
        SpriteHelper.SetGiftIconSprite(m_IconSprite, m_StarIcon, giftData.Type, giftData.ID, giftBoxTmp.CitizenGUID);
        // When CitizenGUID is not -1, the icon scale goes back to 1 after the gift-icon helper has
        // run.
        if (giftBoxTmp.CitizenGUID != -1)
        {
            m_IconSprite.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        m_GiftBoxAmountText.text = string.Format("x{0}", giftData.Count);
        // The chip mark shows for gift IDs from 14000 to 14999 inclusive. For example, 14250 shows
        // it and 15000 does not.
        bool bIsCitizenChipMark = giftData.ID >= 14000 && giftData.ID <= 14999;
        m_CitizenChipMarkSprite.gameObject.SetActive(bIsCitizenChipMark);

        m_DebugGUIDText.text = "";
        m_YellowFlareSprite.gameObject.SetActive(false);

        // Gift results use a fixed frame sprite instead of a star-based one.
        string f_image_s = "Frame1_new";
        m_frame.SetSprite(f_image_s);

        SwitchCitizenUI(false);
    }

    /// <summary>
    /// Each branch changes only part of the elements. The citizen branch leaves the lock sprite as
    /// SetData set it, and the gift branch leaves the chip mark as SetData set it, so each SetData
    /// sets those first and calls this last.
    /// </summary>
    private void SwitchCitizenUI(bool isCitizen)
    {
        if (isCitizen)
        {
            m_StarIcon.gameObject.SetActive(true);
            m_LVText.gameObject.SetActive(true);
            m_GiftBoxAmountText.gameObject.SetActive(false);
            m_CitizenChipMarkSprite.gameObject.SetActive(false);
        }
        else
        {
            m_LockSprite.gameObject.SetActive(false);
            m_StarIcon.gameObject.SetActive(false);
            m_LVText.gameObject.SetActive(false);
            m_GiftBoxAmountText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only the yellow flare is hidden; the icon, texts and m_Index keep their last values.
    /// </summary>
    public void SetEmpty()
    {
        m_YellowFlareSprite.gameObject.SetActive(false);
    }
}
