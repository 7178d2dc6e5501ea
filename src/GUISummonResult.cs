/*
 * Shows the outcome of a summon as a scrolling strip of portraits, one per summoned citizen or
 * gift box, with a detail panel for the selected entry. AddSummonGUID checks each result and
 * appends it, with a running index, to m_CitizenList. RefreshSlotAll then hands that same list
 * object to the nested list controller, which redraws the slots, picks the entry at m_NowClickID
 * and calls back into this singleton to fill the detail panel and the lock icon. Clicking a slot
 * runs the same detail path, and m_NowClickGUID is what the lock button reads and toggles. Close
 * empties the shared list, and the again button starts another summon through GUISummon.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Robot;

/// <summary>
/// One row of the stats panel: a value text and its quality badge. SetUIData fills rows 0 to 4 as
/// max HP, attack per second, defense, gold production and soul production.
/// </summary>
[System.Serializable]
public class S_Status
{
    public TextMesh         m_Text;
    public tk2dSprite       m_QuilitySprite;

    private S_Status()
    {
    }
}

[Prefab("Prefabs/HUD/Menu/SummonResultMenu")]
public class GUISummonResult : Singleton<GUISummonResult>
{
    #region Const
    public const int    m_YellowFlareStarLv = 4;        //年輕閃爍所有星數大於此星數
    #endregion
    #region Public Params
    //鎖
    public tk2dUIItem           m_LockButton;
    public tk2dSprite           m_LockButtonIcon;
    //再召喚一次
    public tk2dUIItem           m_AgainSummonButton;
    public TextMesh             m_AgainSummonButtonText;
    public tk2dSprite           m_AgainSummonButton_Disable;
    //清單按鈕
    public tk2dUIItem           m_CitizenListButton;
    public TextMesh             m_CitizenListButtonText;
    //資訊
    public tk2dSpriteFromTexture m_IconSprite;
    public tk2dSprite           m_LockSprite;
    public TextMesh             m_NameText;
    public TextMesh             m_TypeText;
    public tk2dSprite           m_TypeArrow;
    public TextMesh             m_TypeNameText;
    //狀態
    public S_Status[]               m_Status = new S_Status[5];
    /// <summary>
    /// Running order number stamped on each accepted result. It is set back to zero only through
    /// ResetIndexCounter, which Awake and InitUIData call.
    /// </summary>
    private int                     m_IndexCounter = 0;
    //禮包
    public TextMesh                 m_GiftBoxNameText;
    public tk2dSlicedSprite         m_StatusContent;
    //用來檢查清單
    private List<SummonShowData>    m_CitizenList = new List<SummonShowData>();
    //"清單"與"滑動畫面"的連接
    public MyDynamicListController  m_DynamicListController;
    #endregion
    #region MonoBehaviour functions
    /// <summary>
    /// Builds the pooled slot graphics once, zeroes the panel, and lays out the type row from the
    /// rendered width of the localized text.
    /// </summary>
    protected virtual void Awake()
    {
        m_DynamicListController.CreateListGraphics();
        InitUIData();

        m_TypeText.text = string.Format("│ {0}", GameDataDB.StrID(119));
        Bounds pTempBounds = m_TypeText.GetComponent<Renderer>().bounds;
        Vector3 pTempPos = m_TypeArrow.transform.localPosition;
        // The arrow's x is the label's x plus its rendered width plus 10, so the arrow follows the
        // label whatever length the localized string has.
        pTempPos.x = m_TypeText.transform.localPosition.x + pTempBounds.size.x + 10f;
        m_TypeArrow.transform.localPosition = pTempPos;

        pTempBounds = m_TypeArrow.GetComponent<Renderer>().bounds;
        pTempPos = m_TypeNameText.transform.localPosition;
        // Uses the arrow's half width (extents), not its full width. For example, an arrow at x
        // 100 that is 20 wide puts the job name at 100 + 10 + 5 = 115.
        pTempPos.x = m_TypeArrow.transform.localPosition.x + pTempBounds.extents.x + 5f;
        m_TypeNameText.transform.localPosition = pTempPos;

        m_AgainSummonButtonText.text = GameDataDB.StrID(3114);

        ResetIndexCounter();
    }
	//------------------------------------------------------
    private void Start()
    {
        // Parents the menu under the reference point from GUISummon. It then keeps the prefab's
        // local x and y but forces z to 0.
        SetParent(Singleton<GUISummon>.instance.m_SummonResultMenu_RefPos);

        if (m_Prefab != null)
        {
            transform.localPosition = m_Prefab.transform.localPosition;

            Vector3 pTempPos = new Vector3( transform.localPosition.x,
                                            transform.localPosition.y,
                                            0f);

            transform.localPosition = pTempPos;
        }
        //
        m_LockButton.OnClickUIItem                  += OnLockButtonClick;
        m_AgainSummonButton.OnClickUIItem           += OnAgainSummonButtonClick;
        m_CitizenListButton.OnClickUIItem           += OnBackButtonClick;

        m_CitizenListButtonText.text = GameDataDB.StrID(3601);
    }
    private void Update()
    {
    }
    //------------------------------------------------------
    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so the controller only reacts to scrolling while
        // the menu is enabled and is never subscribed twice.
        m_DynamicListController.m_ScrollableArea.OnScroll += m_DynamicListController.OnScroll;
    }
    //------------------------------------------------------
    private void OnDisable()
    {
        m_DynamicListController.m_ScrollableArea.OnScroll -= m_DynamicListController.OnScroll;
    }
    #endregion
    #region Public Func
    /// <summary>
    /// Refreshes the slots and the detail panel before base.Open, so the menu is already filled
    /// when it is shown.
    /// </summary>
    public override void Open()
    {
        //更新可按的頭貼數量與各自的頭貼
        RefreshSlotAll();

        m_AgainSummonButton.gameObject.SetActive(true);

        GUISummonAni.S_SummonTimesData pSummonData = GUISummonAni.instance.m_NowSummonTimesData;
        // The newbie free gacha hides the again button. Every other summon, or a missing summon
        // record, leaves it visible.
        if( pSummonData != null  &&  pSummonData.m_SummonItem.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IMNewbieFree)
        {
            //新手教學免費只有一次直接關閉再召喚按鈕
            m_AgainSummonButton.gameObject.SetActive(false);
        }

        base.Open();

        // When the first-citizen dialogue is shown, the guide that runs after it is the soul guide
        // if it has not been played, otherwise the diamond guide. If both have been played, no
        // callback is registered.
        if (GUIDialogue.instance.ShowFirstCitizenDialogue())   
        {
            //得第一個市民
            if (!GUIUserGuide.instance.UserGuidePlayedCheckByGUID(UserGuideFirstCitizen.UserGuideType.AfterSummonSoulCheck))
            {
                //三個教學
                GUIDialogue.instance.SetCallBack(ShowUserGuildSoul);
            }
            else if (!GUIUserGuide.instance.UserGuidePlayedCheckByGUID(UserGuideFirstCitizen.UserGuideType.AfterSummonDiamondCheck))
            {
                //兩個教學
                GUIDialogue.instance.SetCallBack(ShowUserGuildDiamond);
            }
        }
    }

    public void ShowUserGuildSoul()
    {
        GUIUserGuide.instance.ShowUserGuide(UserGuideFirstCitizen.UserGuideType.AfterSummonSoul);
    }

    public void ShowUserGuildDiamond()
    {
        GUIUserGuide.instance.ShowUserGuide(UserGuideFirstCitizen.UserGuideType.AfterSummonDiamond);
    }

    /// <summary>
    /// Clearing the list empties the controller's display data too, because both hold the same list
    /// after RefreshSlotAll. The slot rotation tweens are then paused.
    /// </summary>
    public override void Close()
    {
        base.Close();

        m_CitizenList.Clear();

        PauseAni(true);
    }
    //關閉再召喚介面並不開啟市民清單
    public override void CloseEX()
    {
        base.CloseEX();
    }
    //暫停粒子動畫
    public void PauseAni(bool bPause)
    {
        foreach (cUI_SummonResultSlot pSlot in m_DynamicListController.m_SlotList)
        {
            string pRotateAniName = pSlot.m_RotateAniName;
            if (bPause)
            {
                HOTween.Pause(pRotateAniName);
            }
            else
            {
                HOTween.Restart(pRotateAniName);
            }
        }
    }
    /// <summary>
    /// Turns both buttons and scrolling on or off together. The disabled overlay is hidden first,
    /// then shown again only when a ticket summon is being enabled and the player lacks the
    /// resources for one more.
    /// </summary>
    public void SetButtonEnable(bool bEnable)
    {
        //
        m_AgainSummonButton.enabled                   = bEnable;
        m_CitizenListButton.enabled                   = bEnable;
        //
        m_DynamicListController.m_ScrollableArea.enabled = bEnable;

        m_AgainSummonButton_Disable.gameObject.SetActive(false);
        //防止M卡再召還但需要M卡不足
        if ( GUISummon.instance.m_Type == ENUM_SummonType.Ticket && bEnable)
        {
            GUISummonAni.S_SummonTimesData pSummonData = GUISummonAni.instance.m_NowSummonTimesData;
            if (pSummonData == null)
            {
                // These early returns leave the again button enabled and the overlay hidden.
                Debug.LogError("pNowSummonTimesData == null");
                return;
            }
            //
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData( pSummonData.m_SummonItem.GUID );
            if (pItemMallTemplate == null)
            {
                Debug.Log(string.Format("pItemMallTemplate == null, ItemMallGUID: {0}", pSummonData.m_SummonItem.GUID));
                return;
            }

            // Checks the cost of exactly one more summon of the same mall item.
            if (!GUISummon.instance.CheckIsEnoughResources( pItemMallTemplate, 1, false) )
            {
                m_AgainSummonButton.enabled = false;
                m_AgainSummonButton_Disable.gameObject.SetActive(true);
            }
        }
    }
    #endregion
    #region Private Func
    public void ResetIndexCounter()
    {
        m_IndexCounter = 0;
    }
    //將市民GUID加入至類別中
    //並更新記錄
    public void AddSummonGUID(ENUM_GachaType type, int GUID)
    {
        bool pIsCitizen = false; //來確認禮包或市民
        switch(type)
        {
            case ENUM_GachaType.ENUM_GachaType_Citizen:
            case ENUM_GachaType.ENUM_GachaType_Advanced:
            case ENUM_GachaType.ENUM_GachaType_Citizen_GM:
            case ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox:
                pIsCitizen = true;
                break;
        }
        //
        if( pIsCitizen )
        {
            S_CitizenData pCitizenData = null;
            Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out pCitizenData);
            if (pCitizenData == null)
            {
                return;
            }
        }
        else
        {
            S_GiftBox_Tmp pGiftBoxTmp = GameDataDB.GiftBoxDB.GetData(GUID);
            if (pGiftBoxTmp == null)
            {
                WelriNia.DebugErrorLogForUnityEditor("無法取得禮包樣版");
                return;
            }
        }
        //
        SummonShowData pSummonShowData; 
        pSummonShowData.Type    = type;
        pSummonShowData.GUID    = GUID;
        pSummonShowData.Index   = m_IndexCounter;
        //
        m_IndexCounter += 1;
        m_CitizenList.Add(pSummonShowData);

        //設定選擇index
        m_DynamicListController.SetSelectSlotIDByGUID(GUID);
        //更新頭貼
        RefreshSlotAll();
    }
    //刷新頭像列表
    public void RefreshSlotAll()
    {
        m_DynamicListController.m_DisplayData = m_CitizenList;
        m_DynamicListController.UpdateListGraphics();
        m_DynamicListController.RefreshAllListObject();
        m_DynamicListController.InitGUID();

        //刷新鎖
        RefreshLock();
    }
    /// <summary>
    /// Hides the portrait and blanks the name. It writes 0 into each row, giving "0" and "0/s", to
    /// match the formats SetUIData uses.
    /// </summary>
    public void InitUIData()
    {
        m_IconSprite.gameObject.SetActive(false);
        m_NameText.text = "";
        m_Status[0].m_Text.text = string.Format("{0:N0}", 0);
        m_Status[1].m_Text.text = string.Format("{0:N0}/s", 0);
        m_Status[2].m_Text.text = string.Format("{0:N0}", 0);
        m_Status[3].m_Text.text = string.Format("{0:N0}", 0);
        m_Status[4].m_Text.text = string.Format("{0:N0}", 0);

        ResetIndexCounter();
    }
    //取得市民Quility圖示
    //內部精良度需傳正值
    public static string GetQuilitySpriteName( int quilityValue )
    {
        string pQuilitySpriteName = "";
        //
        switch (C_RoleDataEx.CalCitizenQuility(quilityValue))
        {
            case 0:
                pQuilitySpriteName = "Icon_Quility_S_new";
                break;
            case 1:
                pQuilitySpriteName = "Icon_Quility_A_new";
                break;
            case 2:
                pQuilitySpriteName = "Icon_Quility_B_new";
                break;
            case 3:
                pQuilitySpriteName = "Icon_Quility_C_new";
                break;
            case 4:
                pQuilitySpriteName = "Icon_Quility_D_new";
                break;
            case 5:
                pQuilitySpriteName = "Icon_Quility_E_new";
                break;
            case 6:
                pQuilitySpriteName = "Icon_Quility_F_new";
                break;
            default:
                pQuilitySpriteName = "Icon_Quility_F_new";
                break;
        }
        //
        return pQuilitySpriteName;
    }
    //切換市民與禮包版面
    public void SwitchCitizenUI(bool isCitizen)
    {
        if (isCitizen)
        {
            m_StatusContent.gameObject.SetActive(true);
            m_LockSprite.gameObject.SetActive(true);
            m_NameText.gameObject.SetActive(true);
            m_TypeText.gameObject.SetActive(true);
            m_TypeArrow.gameObject.SetActive(true);
            m_TypeNameText.gameObject.SetActive(true);
            //
            m_GiftBoxNameText.gameObject.SetActive(false);
        }
        else
        {
            m_StatusContent.gameObject.SetActive(false);
            m_LockSprite.gameObject.SetActive(false);
            m_NameText.gameObject.SetActive(false);
            m_TypeText.gameObject.SetActive(false);
            m_TypeArrow.gameObject.SetActive(false);
            m_TypeNameText.gameObject.SetActive(false);
            //
            m_GiftBoxNameText.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Returns early on null data or a missing template, which leaves whatever the panel showed
    /// before.
    /// </summary>
    public void SetUIData(S_CitizenData citizenData)
    {  
        if (citizenData == null)
        {
            return;
        }

        S_Citizen_Tmp pCitizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (pCitizenTmp == null)
        {
            return;
        }

        //更換市民圖示
        string pSpriteName = SpriteHelper.GetCitizenWholeSpriteName(pCitizenTmp.ResID, pCitizenTmp.StarLV);

        // The portrait texture arrives through the SetTexture callback. The 1.13 scale set below
        // is kept separate from the 2.0 used for gift box icons.
        Project2App.instance.m_TextureManager.DoPreLoadTexture(pSpriteName, SetTexture);

        m_IconSprite.gameObject.SetActive(true);
        m_IconSprite.transform.localScale = new Vector3(1.13f, 1.13f, 1.0f);

        //鎖照片
        m_LockSprite.gameObject.SetActive(citizenData.optionFlag.StuffLock);

        //市民名字
        m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName( citizenData.nameID) );
        m_NameText.GetComponent<MitOutlineText>().UpdateFont();
        //市民職業
        m_TypeNameText.text = string.Format("{0}", pCitizenTmp.VocName_CH );
        m_TypeNameText.GetComponent<MitOutlineText>().UpdateFont();

        Vector3 pos = m_LockSprite.transform.localPosition;
        // Places the lock sprite after the job name: the name's x, plus its rendered width, plus
        // half the lock's width. For example, a name at 40 that is 60 wide with a 20-wide lock
        // gives x = 110.
        pos.x = m_TypeNameText.transform.localPosition.x + m_TypeNameText.GetComponent<Renderer>().bounds.size.x + m_LockSprite.GetBounds().size.x / 2.0f;
        m_LockSprite.transform.localPosition = pos;

        //市民狀態
        int maxHp = Mathf.FloorToInt( citizenData.maxHP );
        if (maxHp <= 0)
        {
            m_Status[0].m_Text.text = "--";
            m_Status[0].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[0].m_Text.text = string.Format("{0:N0}", maxHp );
            m_Status[0].m_QuilitySprite.SetSprite(GetQuilitySpriteName(citizenData.quility_MaxHP));
            m_Status[0].m_QuilitySprite.gameObject.SetActive(true);
        }
        
        //市民攻擊力
        int attackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(citizenData.guid);
        if (attackDPS <= 0)
        {
            m_Status[1].m_Text.text = "--";
            m_Status[1].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[1].m_Text.text = string.Format("{0:N0}/s", attackDPS );
            m_Status[1].m_QuilitySprite.SetSprite(GetQuilitySpriteName(citizenData.quility_Attack));
            m_Status[1].m_QuilitySprite.gameObject.SetActive(true);
        }
        
        //市民防備力
        int defense = Mathf.FloorToInt( citizenData.defense );
        if (defense <= 0)
        {
            m_Status[2].m_Text.text = "--";
            m_Status[2].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[2].m_Text.text = string.Format("{0:N0}", defense );
            m_Status[2].m_QuilitySprite.SetSprite(GetQuilitySpriteName(citizenData.quility_Defense));
            m_Status[2].m_QuilitySprite.gameObject.SetActive(true);
        }
        
        //市民貢獻力
        int produceGold = citizenData.gold;
        // Gold and soul production rows have no quality badge. Their text comes from
        // WelriNia.ConvertProduceAbility.
        m_Status[3].m_Text.text = WelriNia.ConvertProduceAbility(produceGold);
        
        //市民魂產能
        int produceSP = citizenData.sp;
        m_Status[4].m_Text.text = WelriNia.ConvertProduceAbility(produceSP);
    }
    /// <summary>
    /// Fills the gift box layout. It returns before changing anything if the template is null or
    /// the icon collection cannot be loaded.
    /// </summary>
    public void SetUIData(S_GiftBox_Tmp pGiftBoxTmp)
    {
        if (pGiftBoxTmp == null)
        {
            return;
        }
        //
        tk2dSpriteCollectionData pIconSpriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("ItemMallUIIconCollection");
        if (pIconSpriteCollection == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:ItemMallUIIconCollection");
            return;
        }
        //
        m_GiftBoxNameText.text = pGiftBoxTmp.Name_CH;
        m_GiftBoxNameText.GetComponent<MitOutlineText>().UpdateFont();
        //目前禮包只有一件物品
        string pSpriteName = "";
        // Only the first gift is displayed, so Gifts must hold at least one entry.
        S_GiftData pGiftData = pGiftBoxTmp.Gifts[0];
        int pIconResID = 0;

        switch (pGiftData.Type)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
            case ENUM_GiftType.ENUM_GiftType_Gold:
            case ENUM_GiftType.ENUM_GiftType_SP:
                // The icon number is the enum value minus one, so a type whose value is k gives
                // the sprite name "I_IconRes" followed by k - 1.
                pIconResID = (int)(pGiftData.Type - 1);
                pSpriteName = string.Format("I_IconRes{0}", pIconResID);
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:
                // For item gifts the sprite name is the IconResID of the mall template found by
                // the gift's ID.
                pSpriteName = GameDataDB.ItemMallDB.GetData(pGiftData.ID).IconResID;
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                // The offset of the type from ENUM_GiftType_EP_Start is added to 13006 to form the
                // icon number.
                pIconResID = 13006 + ((int)pGiftData.Type - (int)ENUM_GiftType.ENUM_GiftType_EP_Start);
                pSpriteName = string.Format("I_Icon{0}", pIconResID);
                break;
            default:
                // An unknown type logs an error and returns before any texture load, so the icon
                // keeps its previous image.
                Debug.LogError("gift type is wrong!!");
                return;
        }

        Project2App.instance.m_TextureManager.DoPreLoadTexture(pSpriteName, SetTexture);

        m_IconSprite.gameObject.SetActive(true);
        m_IconSprite.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
    }

    /// <summary>
    /// Rebuilds the portrait sprite from the loaded texture, centred and at one pixel per unit. The
    /// scale set in SetUIData then sizes it.
    /// </summary>
    private void SetTexture(Texture texture)
    {
        m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    //由DynamicListController spot@compete調用
    public void ScaleButton()
    {
        m_LockButton.enabled = false;
        //
        iTween.ScaleTo(m_LockButton.gameObject, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f,
                                                             "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleComplete", "oncompletetarget", base.gameObject));
    }

    /// <summary>
    /// Re-enables the button, shrinks it back to normal size, and updates the lock icon for the
    /// newly selected entry.
    /// </summary>
    public void OnScaleComplete()
    {
        m_LockButton.enabled = true;
        //
        iTween.ScaleTo(m_LockButton.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.1f,
                                                             "easetype", iTween.EaseType.linear));
        RefreshLock();
    }
    //更新鎖頭
    public void RefreshLock()
    {
        int guid = m_DynamicListController.m_NowClickGUID;

        S_CitizenData pCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(guid, out pCitizenData);
        if (pCitizenData == null)
        {
            return;
        }
        //
        if (pCitizenData.optionFlag.StuffLock)
        {
            m_LockButtonIcon.SetSprite("Icon_Unlock");
        }
        else
        {
            m_LockButtonIcon.SetSprite("Icon_Lock");
        }
    }
    private void OnLockButtonClick(tk2dUIItem uiItem)
    {
        int guid = m_DynamicListController.m_NowClickGUID;

        S_CitizenData pCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(guid, out pCitizenData);
        if (pCitizenData == null)
        {
            return;
        }

        // Sends the inverse of the current lock flag as 1 or 0. The local flag is not toggled
        // here.
        JsonSlot_Farm.SetCitizenStaffLock(guid, System.Convert.ToInt32(!pCitizenData.optionFlag.StuffLock));
    }

    /// <summary>
    /// Resolves the item for the repeat summon from the previous item's money type and GUID. It
    /// then dispatches by money type and by single or continuous summon.
    /// </summary>
    private void OnAgainSummonButtonClick(tk2dUIItem uiItem)
    {
        GUISummonAni.S_SummonTimesData pSummonData = GUISummonAni.instance.m_NowSummonTimesData;
        if (pSummonData == null)
        {
            return;
        }

        int nAutoSummonItemGUID = GUISummon.GetAutoSummonItemGUID(pSummonData.m_SummonItem.MoneyType, pSummonData.m_SummonItem.GUID);
        //
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(nAutoSummonItemGUID);
        if (pItemMallTemplate == null)
        {
            Debug.Log(string.Format("pItemMallTemplate == null, ItemMallGUID: {0}", nAutoSummonItemGUID));
            return;
        }

        bool isSummonSuccess = false;

        switch (pSummonData.m_SummonItem.MoneyType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_SP:

                if (pSummonData.m_Continuous)
                {
                    isSummonSuccess = GUISummon.instance.OnSoulContinuousSummon(pItemMallTemplate);
                }
                else
                {
                    isSummonSuccess = GUISummon.instance.OnSoulSummon(pItemMallTemplate);
                }
            break;

            case ENUM_MoneyType.ENUM_MoneyType_Coupon:

                if (pSummonData.m_Continuous)
                {
                    isSummonSuccess = GUISummon.instance.OnTicketContinuousSummon(pItemMallTemplate);
                }
                else
                {
                    isSummonSuccess = GUISummon.instance.OnTicketSummon(pItemMallTemplate);
                }
            break;

            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:

                if (pSummonData.m_Continuous)
                {
                    isSummonSuccess = GUISummon.instance.OnGemContinuousSummon(pItemMallTemplate);
                }
                else
                {
                    isSummonSuccess = GUISummon.instance.OnGemSummon(pItemMallTemplate);
                }
            break;

            // Gold and cash leave isSummonSuccess false, so they take the ReturnFromResult path
            // below.
            case ENUM_MoneyType.ENUM_MoneyType_Gold:
            case ENUM_MoneyType.ENUM_MoneyType_Cash:
            break;
        }

        if (!isSummonSuccess)
        {
            // If the summon did not start, control goes back to GUISummon and this menu stays
            // open. A successful summon closes the menu.
            GUISummon.instance.ReturnFromResult();
            return;
        }

        Close();
    }

    private void OnBackButtonClick(tk2dUIItem uiItem)
    {
        GUISummon.instance.CloseAndCallCitizenList();
    }

    #endregion

    /// <summary>
    /// Connects the shared result list to the scrolling strip. m_NowClickID is an index into
    /// m_DisplayData, and m_NowClickGUID is that entry's GUID, which stays -1 until the first
    /// selection.
    /// </summary>
    [System.Serializable]
    public class MyDynamicListController : DynamicListController
    {
        //市民頭貼箭頭
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;

        #region NowClickID property
        public int m_NowClickID  { get; private set; }
        public int m_NowClickGUID { get; private set; }
        //
        public void SetNowClickID(int ClickID)
        {
            if (ClickID < 0)
            {
                return;
            }
            else
            {
                m_NowClickID = ClickID;
            }
        }
        #endregion
        //選擇index
        #region Init

        public MyDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickGUID = -1;
        }
        //使按鈕初始歸零
        public void InitGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }
            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }
            //
            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
            //
            if (m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox ||
                m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen ||
                m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Advanced ||
                m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GM)
            {
                S_CitizenData pCitizenData = null;
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_DisplayData[m_NowClickID].GUID, out pCitizenData);
                // The GUID is already updated when a missing citizen causes this return, so
                // RefreshLock still reads the new GUID.
                if (pCitizenData == null)
                {
                    return;
                }
                //
                Singleton<GUISummonResult>.instance.SwitchCitizenUI(true);
                Singleton<GUISummonResult>.instance.SetUIData(pCitizenData);
            }
            else
            {
                // No null check is needed here because SetUIData returns on a null template.
                S_GiftBox_Tmp pGiftBoxTmp   =   GameDataDB.GiftBoxDB.GetData(m_DisplayData[m_NowClickID].GUID);
                Singleton<GUISummonResult>.instance.SwitchCitizenUI(false);
                Singleton<GUISummonResult>.instance.SetUIData(pGiftBoxTmp);
            }
        }
        #endregion
        //
        #region DynamicCitizenList
        public List<cUI_SummonResultSlot> m_SlotList = new List<cUI_SummonResultSlot>();        //存放Root的List
        public List<SummonShowData> m_DisplayData = new List<SummonShowData>();

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }
        //------------------------------------------------------
        //creates/destroys graphics objects that are visible in the list
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();
            //
            int pTempSlotID = 0;
            foreach (Transform pTransform in m_UnusedContentItems)
            {
                cUI_SummonResultSlot pTempSlot = new cUI_SummonResultSlot();
                pTempSlot.Init(pTransform.gameObject);
                pTempSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
                m_SlotList.Add(pTempSlot);
                //
                pTempSlotID++;
            }
        }
        //------------------------------------------------------
        //customize the list with graphics
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            // Slots are recycled, so the slot for this content root is found by comparing
            // transforms rather than by position.
            int pTempRootIndex = m_SlotList.FindIndex( (cUI_SummonResultSlot r) =>
            {
                return r.m_Base.transform.Equals(contentRoot);
            });

            if (pTempRootIndex < 0)
            {
                return;
            }

            if (m_DisplayData[itemId].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GM ||
                m_DisplayData[itemId].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox ||
                m_DisplayData[itemId].Type == ENUM_GachaType.ENUM_GachaType_Advanced ||
                m_DisplayData[itemId].Type == ENUM_GachaType.ENUM_GachaType_Citizen)
            {
                S_CitizenData pCitizenData = null;
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_DisplayData[itemId].GUID, out pCitizenData);
                // The display Index is stored on the slot so RefreshSelectContent can match the
                // slot back to its entry later.
                m_SlotList[pTempRootIndex].SetData(pCitizenData, m_DisplayData[itemId].Index);
            }
            else
            {
                S_GiftBox_Tmp pGiftBoxTmp = GameDataDB.GiftBoxDB.GetData(m_DisplayData[itemId].GUID);
                m_SlotList[pTempRootIndex].SetData(pGiftBoxTmp, m_DisplayData[itemId].Index);
            }
            //
            m_SlotList[pTempRootIndex].m_SelectContent.SetActive(false);
            // Only the slot showing the selected entry gets its highlight. Every other slot is
            // cleared above.
            if (m_NowClickID != -1)
            {
                if (itemId == m_NowClickID)
                {
                    m_SlotList[pTempRootIndex].m_SelectContent.SetActive(true);
                }
            } 
        }
        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int pTempRootIndex = m_SlotList.FindIndex((cUI_SummonResultSlot r) =>
            {
                return r.m_Base.transform.Equals(contentRoot);
            });

            if (pTempRootIndex < 0)
            {
                return;
            }

            // Resets the slot when its content root leaves the visible range.
            m_SlotList[pTempRootIndex].SetEmpty();
        }
        //------------------------------------------------------
        //when picking graphics, we should also update the list contents.
        //this will set the correct % of scrolling fill, scroll bar fill, etc.
        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();

            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else
            {
                if (m_ScrollableArea.Value <= 0)
                {
                    m_Arrow_L.gameObject.SetActive(false);

                    m_Arrow_R.gameObject.SetActive(true);
                }
                else if (m_ScrollableArea.Value >= 1.0f)
                {
                    m_Arrow_L.gameObject.SetActive(true);

                    m_Arrow_R.gameObject.SetActive(false);
                }
                else
                {
                    m_Arrow_L.gameObject.SetActive(true);

                    m_Arrow_R.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Finds the active slot whose stored Index equals the selected entry's Index, since slot
        /// order differs from data order after recycling. If that entry is not on screen, the
        /// current highlights are left unchanged.
        /// </summary>
        public void RefreshSelectContent()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            int pNextClickID = -1;

            for( int i = 0; i < m_SlotList.Count; i++ ) {
                cUI_SummonResultSlot pSlot = m_SlotList[i];
                if( pSlot.m_Base.gameObject.activeInHierarchy  && m_DisplayData[m_NowClickID].Index == pSlot.m_Index )
                {
                    pNextClickID = i;
                    break;
                }
            }

            if (pNextClickID < 0 || pNextClickID >= m_SlotList.Count)
            {
                return;
            }
            //
            foreach (cUI_SummonResultSlot r in m_SlotList)
            {
                r.m_SelectContent.SetActive(false);
            }
            //
            m_SlotList[pNextClickID].m_SelectContent.SetActive(true);
        }

        //點到Root時更新Index
        private void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int pListID = 0;
            //
            int pNextClickID = -1;
            foreach (Transform pTransform in m_CachedContentItems)
            {
                //找出有按到的頭貼
                if (uiItem.transform.IsChildOf(pTransform))
                {
                    pNextClickID = pListID;
                    break;
                }
                //
                pListID++;
            }
            //
            m_NowClickID = m_FirstCachedItem + pNextClickID;
            if (m_NowClickID < 0  ||  m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }
            //
            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
            //
            RefreshSelectContent();
            //顯示市民數值、圖
            if (m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox ||
                m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen ||
                m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Advanced ||
                m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GM)
            {
                S_CitizenData pCitizenData = null;
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_DisplayData[m_NowClickID].GUID, out pCitizenData);
                if (pCitizenData == null)
                {
                    return;
                }
                //
                Singleton<GUISummonResult>.instance.SwitchCitizenUI(true);
                Singleton<GUISummonResult>.instance.SetUIData(pCitizenData);
            }
            else
            {
                S_GiftBox_Tmp pGiftBoxTmp = GameDataDB.GiftBoxDB.GetData(m_DisplayData[m_NowClickID].GUID);
                Singleton<GUISummonResult>.instance.SwitchCitizenUI(false);
                Singleton<GUISummonResult>.instance.SetUIData(pGiftBoxTmp);
            }
            //
            Singleton<GUISummonResult>.instance.ScaleButton();
        }

        //由GUISummonResult呼叫
        //設置當前選擇的Index
        public void SetSelectSlotIDByGUID(int GUID)
        {
            int pListIndex = m_DisplayData.FindIndex((SummonShowData r) =>
            {
                return r.GUID.Equals(GUID);
            });
            //
            if (pListIndex < 0)
            {
                return;
            }

            UpdateListGraphics();
            RefreshAllListObject();

            m_NowClickID = pListIndex;
            m_ScrollableArea.Value = 1.0f;
            //
            RefreshSelectContent();
            //移動至該頭貼
            Singleton<GUISummonResult>.instance.ScaleButton();
        }
        #endregion
    }
}
