/*
 * Runs the in-game shop window with four tabs (an IAP strip, a Goods strip, a Protect list and a
 * special-item list), each with a buy button and a shared description panel. Opening rebuilds the
 * catalogue in a fixed order. CollectItemMallData pulls templates from ItemMallDB by GUID range
 * and service type into m_ItemMallData[type].m_CollectData, FilterIAPData keeps only IAP entries
 * the platform store prices, and RefreshItemMallData filters by time, level and buy count into
 * m_TempShowData sorted by TopPriority. RefreshSlotAll rebuilds the active tab's slots, click
 * handlers store the selected GUID, and ScaleButton, RefreshDescText and the buy handlers read it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Robot;

//道具商城整合U

[PrefabAttribute("Prefabs/HUD/Menu/ItemMallMenu")]
public partial class GUIItemMall : Singleton<GUIItemMall>
{
    /// <summary>
    /// Derives each strip's step width from its reference slot's collider width plus spacing, so
    /// slot positions follow the prefab size; e.g. a collider 180 wide with spacing 10 gives a step
    /// of 190. It also fills the per-tab arrays with empty containers, which the collect, filter
    /// and discount code index without null checks. Then it loads the tab and button labels and
    /// caches the purchasable items the platform store reports, for later matching by ID.
    /// </summary>
    protected virtual void Awake()
    {

        //原本寫死的參數，改為自動算該Item的長度
        m_IAPButtonX = m_IAPListItemRefObj.GetComponent<BoxCollider>().size.x + m_IAPSpacingX;
        m_IAPBigButtonX = m_IAPListItemRefObj_Big.GetComponent<BoxCollider>().size.x + m_IAPSpacingX;
        m_GoodsButtonX = m_GoodsListItemRefObj.GetComponent<BoxCollider>().size.x + m_GoodsSpacingX;
        m_GoodsBigButtonX = m_GoodsListItemRefObj_Big.GetComponent<BoxCollider>().size.x + m_GoodsSpacingX;

        for (int i = 0; i < m_ItemMallData.Length; ++i)
            m_ItemMallData[i] = new S_ItemMallData();
        for (int i = 0; i < m_Filter.Length; ++i)
            m_Filter[i] = new S_ItemMallFilter();
        for (int i = 0; i < m_NewDiscountItemList.Length; ++i)
            m_NewDiscountItemList[i] = new S_NewDiscountItemList();
        // The four tab labels use consecutive string IDs starting at 1410, one per tab index.
        for (int i = 0; i < 4; ++i)
            m_TagText[i].text = GameDataDB.StrID(1410 + i);
        m_GoodsUseText.text = GameDataDB.StrID(1402);
        m_GoodsBuyText.text = GameDataDB.StrID(1403);
        m_ProtectBuyText.text = GameDataDB.StrID(1403);
        m_IAPBuyText.text = GameDataDB.StrID(1403);
        m_SpecialBuyText.text = GameDataDB.StrID(1455);


        //抓出商城可以開啟的Item，以供比對用
        m_IAP_Items = IAPSystem.GetAllPurchasableItems();
    }

    /// <summary>
    /// Widens the full-screen input mask's collider and sprite to the UI screen size so taps behind
    /// the menu are caught, then wires the close button, tab group and buy buttons to their
    /// handlers. Unity runs Start once per instance, so each handler is attached a single time.
    /// </summary>
    void Start()
    {

        InitPos();

        // 讓背景擋住的判定區域跟整個螢幕一樣大
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());


        //關閉按鈕
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;


        //TAB
        m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;

        //按鈕事件宣告
        m_GoodsUseButton.OnClickUIItem += OnGoodsUseButtonClick;
        m_GoodsBuyButton.OnClickUIItem += OnGoodsBuyButtonClick;
        m_ProtectBuyButton.OnClickUIItem += OnProtectBuyButtonClick;
        m_IAPBuyButton.OnClickUIItem += OnIAPBuyButtonClick;

        //指揮官晶片按鈕
        m_SpecialBuyButton.OnClickUIItem += OnSpecialPBuyButtonClick;
    }

    /// <summary>
    /// Shows or hides the scroll arrows of the IAP and Goods strips every frame. Both arrows hide
    /// when the content fits inside the visible area; otherwise the left arrow hides at normalized
    /// scroll Value 0 and the right one at 1. Example: ContentLength 1200, VisibleAreaLength 800
    /// and Value 0 leave only the right arrow visible.
    /// </summary>
    void Update()
    {

        //依捲動位置更新左右箭頭
        m_IPAArrowL.gameObject.SetActive(true);
        m_IPAArrowR.gameObject.SetActive(true);

        if (m_ScrollableAreaIAPList.ContentLength <= m_ScrollableAreaIAPList.VisibleAreaLength)
        {
            m_IPAArrowL.gameObject.SetActive(false);
            m_IPAArrowR.gameObject.SetActive(false);
        }
        else
        {
            if (m_ScrollableAreaIAPList.Value <= 0)
                m_IPAArrowL.gameObject.SetActive(false);
            else if (m_ScrollableAreaIAPList.Value >= 1)
                m_IPAArrowR.gameObject.SetActive(false);
        }

        m_GoodsArrowL.gameObject.SetActive(true);
        m_GoodsArrowR.gameObject.SetActive(true);

        if (m_ScrollableAreaGoodsList.ContentLength <= m_ScrollableAreaGoodsList.VisibleAreaLength)
        {
            m_GoodsArrowL.gameObject.SetActive(false);
            m_GoodsArrowR.gameObject.SetActive(false);
        }
        else
        {
            if (m_ScrollableAreaGoodsList.Value <= 0)
                m_GoodsArrowL.gameObject.SetActive(false);
            else if (m_ScrollableAreaGoodsList.Value >= 1)
                m_GoodsArrowR.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// The Protect and special-item controllers refresh through their own OnScroll, so those
    /// handlers are attached only while this menu is enabled and removed in OnDisable to keep each
    /// add paired with a remove.
    /// </summary>
    void OnEnable()
    {
        m_ProtectDynamicListController.m_ScrollableArea.OnScroll += m_ProtectDynamicListController.OnScroll;
        m_SpecialItemDynamicListController.m_ScrollableArea.OnScroll += m_SpecialItemDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        m_ProtectDynamicListController.m_ScrollableArea.OnScroll -= m_ProtectDynamicListController.OnScroll;
        m_SpecialItemDynamicListController.m_ScrollableArea.OnScroll -= m_SpecialItemDynamicListController.OnScroll;
    }

    /// <summary>
    /// Rebuilds the catalogue before showing the window. The order matters: FilterIAPData trims the
    /// collected IAP list that RefreshItemMallData then filters and sorts, and the discount scan
    /// reads the sorted m_TempShowData. m_HaveDiscountItem is cleared first because
    /// CollectNewDiscountItem can only set it to true.
    /// </summary>
    public override void OpenEX()
    {
        CollectItemMallData();
        FilterIAPData();
        RefreshItemMallData();

        m_HaveDiscountItem = false;
        CollectNewDiscountItem();
        CheckCitizenChipCanChange();
        RefreshNewDiscountItem();

        gameObject.SetActive(true);

        // The current tab is read back from the toggle group so m_Type matches the visible tab
        // before the selection and description are refreshed.
        m_Type = (ENUM_ItemMallSellType)m_TagToggleButtonGroup.SelectedIndex;

        // Before the first Open completes, the IAP selection GUID is seeded here so the
        // description panel has an entry to show.
        if (!m_FirstOpen)
        {
            IAPInitClickGUID();
        }
        RefreshDescText();
        base.OpenEX();

    }


    /// <summary>
    /// Registers the menu as input-blocking and as an open UI. The first open runs the tab-change
    /// handler to build the current tab and then sets m_FirstOpen, which also lets later tab
    /// changes run the button animation. Later opens refresh the slots, the visible area, the
    /// badges and the buy button state directly. An analytics event records the player's level, and
    /// the citizen-list hand-off flag is reset for this session.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);

        if (!m_FirstOpen)
        {
            OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);

            m_FirstOpen = true;
        }
        else
        {
            RefreshSlotAll();
            RefreshUIForType();
            RefreshNewDiscountItem();
            OnScaleButtonCompleteRefreshData();
        }

        Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
        Project2App.instance.m_TalkingDataManager.OnEvent("EnterStore", args);

        m_CallCitizenList = false;
        base.Open();
    }

    /// <summary>
    /// Calls base.Close first, then re-enables the close button that CloseEX disabled, releases the
    /// input lock, cancels a pending InvokeAllItem call and unregisters from GUIRoot. If a dialog
    /// asked to go to the citizen list, that list opens now; last, the HUD's on-sale icon is
    /// refreshed.
    /// </summary>
    public override void Close()
    {


        //這個一定得包上，先verifycallback才會去執行一次close，產生的新close不該執行
        base.Close();

        //改用這個來關back button
        m_CloseButton.enabled = true;


        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);

        // InvokeAllItem may have been scheduled by name; cancelling it keeps a refresh from
        // running on a closed menu.
        if (IsInvoking("InvokeAllItem"))
        {
            CancelInvoke("InvokeAllItem");
        }

        Singleton<GUIRoot>.instance.RemoveOpenUI(this);

        // Set by SetCallCitizenList; it is reset only on the next Open.
        if (m_CallCitizenList)
            Singleton<GUICitizenListNew_Full>.instance.OpenEX();

        GUIHUD.instance.UpdateItemMallOnSaleNotifyIcon();
    }


    /// <summary>
    /// Disables the close button after the base close so it cannot be pressed again while closing;
    /// Close turns it back on.
    /// </summary>
    public override void CloseEX()
    {
        base.CloseEX();
        //改用這個來關back button
        m_CloseButton.enabled = false;
    }



    /// <summary>
    /// True when any shown IAP or Goods entry has a discount price; only CollectNewDiscountItem
    /// sets it and OpenEX clears it.
    /// </summary>
    public bool m_HaveDiscountItem { get; private set; }
    /// <summary>
    /// Scans only the first two shown lists, indexes 0 and 1. Each entry with a DiscountPrice other
    /// than -1 counts as new unless the saved seen-set already holds its GUID, and its GUID is
    /// added to m_NewDiscountItemList, which ignores duplicates. Entries no longer discounted are
    /// dropped from the seen-set, so a later discount on them shows as new again. The save runs
    /// once at the end, and only if something was removed.
    /// </summary>
    public void CollectNewDiscountItem()
    {
        bool DataChange = false;

        for (int i = 0; i < 2; ++i)
        {
            S_ItemMallData pItemMallData = m_ItemMallData[i];
            if (pItemMallData != null)
            {
                // The count restarts at zero on each call, while m_NewDiscountItemList is not
                // cleared here and keeps GUIDs from earlier calls.
                m_NewDiscountItemCount[i] = 0;

                foreach (S_ItemMall_Tmp pItemMallTemplate in pItemMallData.m_TempShowData)
                {
                    if (pItemMallTemplate.DiscountPrice != -1)
                    {
                        if (!Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewDiscountItemMallItem(pItemMallTemplate.GetGUID()))
                        {
                            m_NewDiscountItemList[i].AddItemGUIDList(pItemMallTemplate.GetGUID());
                            ++m_NewDiscountItemCount[i];
                        }

                        // 這裡是在判斷是否有折扣
                        m_HaveDiscountItem = true;
                    }
                    else if (Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewDiscountItemMallItem(pItemMallTemplate.GetGUID()))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewDiscountItemMallItem(pItemMallTemplate.GetGUID());
                        DataChange = true;
                    }

                }

            }
        }

        if (DataChange)
        {
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }

    /// <summary>
    /// Writes each tab's count into its badge text with group separators (e.g. 1234 becomes "1,234"
    /// under an English culture) and shows the badge sprite only when the count is above zero.
    /// </summary>
    public void RefreshNewDiscountItem()
    {
        for (int i = 0; i < 4; ++i)
        {
            m_NewDiscountCountText[i].text = String.Format("{0:N0}", m_NewDiscountItemCount[i]);
            m_NewDiscountCountSprite[i].gameObject.SetActive(false);
            if (m_NewDiscountItemCount[i] > 0)
                m_NewDiscountCountSprite[i].gameObject.SetActive(true);
        }
    }

    //對Special的數量檢查
    void CheckCitizenChipCanChange()
    {
        // Badge slot 3 holds the amount WelriNia.GetCitizenChipCanChangeTotalAmount returns rather
        // than a discount count.
        var num = WelriNia.GetCitizenChipCanChangeTotalAmount();
        m_NewDiscountItemCount[3] = num;
    }
    /// <summary>
    /// Clears every type's m_CollectData and refills it from ItemMallDB, always skipping templates
    /// whose Show is 0. Goods come from fixed GUID ranges, each accepting only its own service
    /// type; e.g. GUID 1105 is kept only if it is an AddMax_Citizen entry, and 13000–13989 also
    /// accepts gift boxes. Protect and IAP entries come from a full ordered walk of the database
    /// filtered by GUID range and service type. The order collected here is later replaced by the
    /// TopPriority sort.
    /// </summary>
    void CollectItemMallData()
    {
        // Collect data.
        for (int i = 0; i < m_ItemMallData.Length; ++i)
            m_ItemMallData[i].m_CollectData.Clear();

        // Collect Type.Goods data.
        ENUM_ItemMallSellType pType = ENUM_ItemMallSellType.Goods;

        for (int i = 1000; i <= 1002; ++i)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(i);
            if (pItemMallTemplate != null)
            {
                if (pItemMallTemplate.Show != 0)
                {
                    if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker)
                    {
                        m_ItemMallData[(int)pType].m_CollectData.Add(pItemMallTemplate);
                    }
                }
            }
        }

        for (int i = 1100; i <= 1109; ++i)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(i);
            if (pItemMallTemplate != null)
            {
                if (pItemMallTemplate.Show != 0)
                {
                    if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen)
                    {
                        m_ItemMallData[(int)pType].m_CollectData.Add(pItemMallTemplate);
                    }
                }
            }
        }

        for (int i = 1200; i <= 1217; ++i)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(i);
            if (pItemMallTemplate != null)
            {
                if (pItemMallTemplate.Show != 0)
                {
                    if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
                    {
                        m_ItemMallData[(int)pType].m_CollectData.Add(pItemMallTemplate);
                    }
                }
            }
        }

        for (int i = 10000; i <= 10099; ++i)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(i);
            if (pItemMallTemplate != null)
            {
                if (pItemMallTemplate.Show != 0)
                {
                    if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal)
                    {
                        m_ItemMallData[(int)pType].m_CollectData.Add(pItemMallTemplate);
                    }
                }
            }
        }

        // The database size is read once and used as the record count for both ordered walks
        // below; each walk calls ResetByOrder first so GetDataByOrder starts from the first record
        // again.
        int iItemCount = GameDataDB.ItemMallDB.GetDataSize();
        for (int i = 13000; i <= 13989; ++i)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(i);
            if (pItemMallTemplate == null) continue;

            if (pItemMallTemplate.Show != 0)
            {
                if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal || pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_GiftBox)
                {
                    m_ItemMallData[(int)pType].m_CollectData.Add(pItemMallTemplate);
                }
            }
        }

        // Collect Type.Protect data.
        pType = ENUM_ItemMallSellType.Protect;

        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < iItemCount; ++i)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetDataByOrder();

            // Protect accepts GUIDs 2000–2003 whose service type is CombatProtect.
            if (pItemMallTemplate.GUID >= 2000 && pItemMallTemplate.GUID <= 2003 &&
                pItemMallTemplate.Show != 0 &&
                pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_CombatProtect)
            {
                m_ItemMallData[(int)pType].m_CollectData.Add(pItemMallTemplate);
            }
        }

        // Collect Type.IAP data.
        pType = ENUM_ItemMallSellType.IAP;

        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < iItemCount; ++i)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetDataByOrder();

            // IAP accepts GUIDs 0–99 whose service type is 0 or one of the three time-card types.
            if (pItemMallTemplate.GUID >= 0 && pItemMallTemplate.GUID <= 99 &&
                pItemMallTemplate.Show != 0)
            {
                if ((int)pItemMallTemplate.ServiceType == 0 ||
                    pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15 ||
                    pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30 ||
                    pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_90)
                {
                    m_ItemMallData[(int)pType].m_CollectData.Add(pItemMallTemplate);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each of the four shown lists from its collected list through GetShowDataByFilter,
    /// then sorts it with TopPriorityComparer so entries with higher TopPriority come first. The
    /// special-item controller then rebuilds its own display data.
    /// </summary>
    public void RefreshItemMallData()
    {
        for (int i = 0; i < 4; ++i)
        {
            GetShowDataByFilter(m_ItemMallData[i].m_CollectData, ref m_ItemMallData[i].m_TempShowData, m_Filter[i]);

            WelriNia.InsertionSort(m_ItemMallData[i].m_TempShowData, new TopPriorityComparer().Compare);
        }

        m_SpecialItemDynamicListController.InitDisplayData();
    }


    //****** Start Type.IAP 物品時, 先取得第一個GUID來初始化 ------------
    public void IAPInitClickGUID()
    {
        // Seeds the IAP selection GUID from the stored index into the shown list, resetting the
        // index to 0 when the list has shrunk below it; e.g. a stored index 5 with 3 entries
        // selects entry 0. With no entries the previous GUID is kept.
        List<S_ItemMall_Tmp> pData = m_ItemMallData[0].m_TempShowData;

        if (pData == null || pData.Count == 0)
            return;

        if (m_IAPNowClickDataIndex >= pData.Count)
            m_IAPNowClickDataIndex = 0;

        S_ItemMall_Tmp pItemMallTemplate = pData[m_IAPNowClickDataIndex];
        if (pItemMallTemplate == null)
            return;

        m_IAPNowClickDataGUID = pItemMallTemplate.GetGUID();
    }
    /// <summary>
    /// Replaces the collected IAP list with the entries whose GooglePlayID equals the LocalId of a
    /// store item that has a non-empty localized price, so packs the store returned no price for
    /// are not offered. The outer loop runs over m_IAP_Items, so the new list follows the store's
    /// order rather than the database's. The two Print calls and the warnings only log both sides
    /// for inspection.
    /// </summary>
    public void FilterIAPData()
    {
        //取得IAP商城的價格
        PrintPurchasableItem();

        //取得IAP價格設定
        PrintIAPData();

        //實際比對，將比上的東西重新塞回
        Debug.LogWarning("==== FilterIAPData start ====");

        List<S_ItemMall_Tmp> newCollectIAPData = new List<S_ItemMall_Tmp>(); //宣告新的Data
        bool match;                                                          //被找到的判斷
        int iDataCount = m_ItemMallData[0].m_CollectData.Count;              //原本資料的數量


        Debug.LogWarning("IAP data count:" + iDataCount);

        foreach (PurchasableItem defItem in m_IAP_Items)                     //用iap那一方當基準對應
        {
            for (int i = 0; i < iDataCount; i++)
            {
                match = false;
                S_ItemMall_Tmp checkTmpData = m_ItemMallData[0].m_CollectData[i];
                string defname = "";

                defname = checkTmpData.GooglePlayID;

                // A match needs both the same ID and a price string; the second comparison below
                // only writes log lines.
                if (defItem.LocalId == defname && !String.IsNullOrEmpty(defItem.localizedPriceString))
                {
                    match = true;
                }

                if (defItem.LocalId == defname)
                {
                    Debug.LogWarning("same ID:" + defItem.LocalId);
                    if (!String.IsNullOrEmpty(defItem.localizedPriceString))
                    {
                        Debug.LogWarning("price string:" + defItem.localizedPriceString);
                    }
                    else
                    {
                        Debug.LogWarning("price string is null or empty");
                    }
                }

                if (match)
                {
                    newCollectIAPData.Add(checkTmpData);
                    Debug.LogWarning("add data, GUID:" + checkTmpData.GUID);
                }
            }
        }

        // The filtered list replaces the collected one, so RefreshItemMallData and GoToItem see
        // only priced IAP entries.
        m_ItemMallData[0].m_CollectData = newCollectIAPData;
        Debug.LogWarning("==== FilterIAPData end ====");
    }


    /// <summary>
    /// Logs every store item's ID and price string and the number of collected IAP entries; no
    /// state is changed.
    /// </summary>
    public void PrintPurchasableItem()
    {
        Debug.LogWarning("==== PrintPurchasableItem start ====");

        int iPurchasableItemCount = m_IAP_Items.Length;
        Debug.LogWarning("m_IAP_Items count:" + iPurchasableItemCount);

        foreach (PurchasableItem defItem in m_IAP_Items)
        {
            Debug.LogWarning("item ID:" + defItem.LocalId + ", price string:" + defItem.localizedPriceString);
        }

        int iGameDataDBCount = m_ItemMallData[0].m_CollectData.Count;
        Debug.LogWarning("m_ItemMallData count:" + iGameDataDBCount);

        Debug.LogWarning("==== PrintPurchasableItem end ====");

    }

    /// <summary>
    /// Logs the GUID of each collected IAP entry before filtering; no state is changed.
    /// </summary>
    public void PrintIAPData()
    {
        Debug.LogWarning("==== PrintIAPData start ====");

        int dataCount = m_ItemMallData[0].m_CollectData.Count;
        Debug.LogWarning("IAP data count:" + dataCount);

        for (int i = 0; i < dataCount; i++)
        {
            S_ItemMall_Tmp checkTmpData = m_ItemMallData[0].m_CollectData[i];
            Debug.LogWarning("Tmp ID:" + checkTmpData.GUID);
        }

        Debug.LogWarning("==== PrintIAPData end ====");

    }




    // 初始化上面的道具的樣子每一格的資料
    public void CreateIAPSlot()
    {
        //如果已經有創造出來的物件，就不再新創
        if (m_IAPListItems.Count > 0)
            return;

        //內容長度，每創一個item就會增加
        float xChange = 0;

        // Create slot.
        // 0是IAP的商品
        for (int i = 0, icount = m_ItemMallData[0].m_TempShowData.Count; i < icount; ++i)
        {
            // CreateIAPSlot returns early while slots exist, so RefreshSlotAll removes the old
            // ones first. Each shown entry gets a clone of the small or big reference slot, placed
            // at the running x offset from the reference's position; the offset then grows by that
            // slot's step width.
            S_ItemMall_Tmp itemMallTemplate = m_ItemMallData[0].m_TempShowData[i];

            if (itemMallTemplate != null)
            {
                bool bIsBigSlot = false;
                // x軸每次成長的距離
                float iCurButtonX = m_IAPButtonX;
                GameObject RefObj = m_IAPListItemRefObj;



                // MaxBuyCount of 0 or more selects the big slot and its step width; -1 keeps the
                // small one. Example: steps 190 and 250 with entries small, big, small give x
                // offsets 0, 190 and 440 and a ContentLength of 630.
                if (itemMallTemplate.MaxBuyCount >= 0)
                {
                    bIsBigSlot = true;
                    RefObj = m_IAPListItemRefObj_Big;
                    iCurButtonX = m_IAPBigButtonX;
                }

                // Each clone is parented, scaled and positioned like the reference, differing only
                // in x, so all slots share one row.
                GameObject Obj = (GameObject)Instantiate(RefObj);
                Obj.name = RefObj.name + i.ToString();

                Obj.transform.parent = RefObj.transform.parent;

                Obj.transform.localScale = RefObj.transform.localScale;

                //只改了X軸，會移動一個固定的距離
                Obj.transform.localPosition = new Vector3(RefObj.transform.localPosition.x + xChange, RefObj.transform.localPosition.y, RefObj.transform.localPosition.z);

                // The slot wrapper binds to the clone and receives the template together with the
                // number of times the player has already bought it.
                cUI_ItemMallIAPSlot slot = new cUI_ItemMallIAPSlot();
                slot.Init(Obj);
                slot.m_IsBigSlot = bIsBigSlot;
                int nowBuyCount = WelriNia.GetItemMallBuyCount(itemMallTemplate);
                slot.SetData(itemMallTemplate, nowBuyCount);

                slot.m_Base.gameObject.SetActive(true);
                // Clicks on any clone go to OnIAPSlotButtonClick, which identifies the slot by
                // transform ancestry.
                slot.m_Base.OnClickUIItem += OnIAPSlotButtonClick;

                m_IAPListItems.Add(slot);

                // The total of all step widths becomes the strip's ContentLength below.
                xChange += iCurButtonX; //該新item的起始點
            }
        }


        //更新那個物件可以滑動的範圍，與內容物件數量成正比
        m_ScrollableAreaIAPList.ContentLength = xChange;

        //橫向捲動時同時判斷那個有看到
        m_ScrollableAreaIAPList.OnScroll -= CheckIfIAPShowNew;
        // The visibility handler is removed before it is added so repeated creation never attaches
        // it twice.
        m_ScrollableAreaIAPList.OnScroll += CheckIfIAPShowNew;


        // The reference slots serve only as templates and are hidden once clones exist.
        m_IAPListItemRefObj.SetActive(false);
        m_IAPListItemRefObj_Big.SetActive(false);

    }

    // 移除上面那個格子塞的item資料
    public void RemoveIAPSlot()
    {
        // Destroys every cloned slot's GameObject and empties the list so CreateIAPSlot builds
        // fresh ones.
        while (m_IAPListItems.Count != 0)
        {
            cUI_ItemMallIAPSlot slot = m_IAPListItems[0];
            m_IAPListItems.RemoveAt(0);
            Destroy(slot.m_Base.gameObject);
        }
    }
    /// <summary>
    /// Marks discounted IAP slots as seen once they scroll into view. For each discounted slot not
    /// yet in the saved seen-set, the world position of its ButtonGraphic child is tested against
    /// the strip collider's bounds, with z taken from the bounds' center so depth cannot fail the
    /// test. A hit adds the GUID and saves at once. The scrollableArea argument is not read, so
    /// callers may pass null.
    /// </summary>
    public void CheckIfIAPShowNew(tk2dUIScrollableArea scrollableArea)
    {
        Bounds itemboxsize = m_ScrollableAreaIAPList.gameObject.GetComponent<BoxCollider>().bounds;

        int ItemCount = 0;

        foreach (cUI_ItemMallIAPSlot slot in m_IAPListItems)
        {

            //只針對有折扣的做可見性判定
            if (GameDataDB.ItemMallDB.GetData(slot.m_GUID).DiscountPrice != -1)
            {
                if (!Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewDiscountItemMallItem(slot.m_GUID))
                {
                    Transform Graphics = slot.m_Base.transform.Find("ButtonGraphic").transform;
                    Vector3 boxvector = new Vector3(Graphics.position.x, Graphics.position.y, itemboxsize.center.z);

                    //重點是這個contains，判斷指定點是否含在內
                    if (itemboxsize.Contains(boxvector))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewDiscountItemMallItem(slot.m_GUID);
                        Project2App.instance.m_GameDataManager.SaveData();
                    }
                }
                ItemCount++;
            }
        }

    }
    /// <summary>
    /// Full refresh meant to run as a delayed call by name: rebuilds the lists, repositions the IAP
    /// slots, then updates the description and the buy button state. Close cancels it if still
    /// pending.
    /// </summary>
    public void InvokeAllItem()
    {
        RefreshSlotAll();
        RefreshIAPSlot();
        RefreshDescText();
        OnScaleButtonCompleteRefreshData();
    }


    // 更改item的內容
    public void RefreshIAPSlot()
    {
        // Reuses existing slots rather than recreating them. It first hides slots whose GUID is no
        // longer shown, then walks the shown list in order, refreshing data and repositioning each
        // matching slot with the same step rule as creation, and finally sets ContentLength to the
        // new total. Shown entries that have no slot yet are skipped.
        int iTempShowDataCount = m_ItemMallData[0].m_TempShowData.Count;

        //1. Remove ---------
        foreach (cUI_ItemMallIAPSlot slot in m_IAPListItems)
        {
            bool bIsNeedRemove = true;
            for (int i = 0; i < iTempShowDataCount; ++i)
            {
                S_ItemMall_Tmp itemMallTemplate = m_ItemMallData[0].m_TempShowData[i];

                if (itemMallTemplate != null)
                {
                    if (slot.m_GUID == itemMallTemplate.GetGUID())
                    {
                        bIsNeedRemove = false;
                        break;
                    }
                }
            }

            if (bIsNeedRemove)
                slot.m_Base.gameObject.SetActive(false);
        }

        //2. Refresh ---------
        float xChange = 0;

        for (int i = 0; i < iTempShowDataCount; ++i)
        {
            S_ItemMall_Tmp itemMallTemplate = m_ItemMallData[0].m_TempShowData[i];

            if (itemMallTemplate != null)
            {
                int findIndex = m_IAPListItems.FindIndex(r => r.m_GUID.Equals(itemMallTemplate.GetGUID()));

                if (findIndex >= 0)
                {
                    // x軸每次成長的距離
                    float iCurButtonX = m_IAPButtonX;
                    GameObject RefObj = m_IAPListItemRefObj;

                    if (itemMallTemplate.MaxBuyCount >= 0)
                    {
                        RefObj = m_IAPListItemRefObj_Big;
                        iCurButtonX = m_IAPBigButtonX;
                    }

                    int nowBuyCount = WelriNia.GetItemMallBuyCount(itemMallTemplate);
                    m_IAPListItems[findIndex].SetData(itemMallTemplate, nowBuyCount);
                    m_IAPListItems[findIndex].m_Base.gameObject.SetActive(true);
                    m_IAPListItems[findIndex].m_Base.transform.localPosition = new Vector3(RefObj.transform.localPosition.x + xChange, RefObj.transform.localPosition.y, RefObj.transform.localPosition.z);

                    // 該新item的起始點
                    xChange += iCurButtonX;
                }
            }
        }

        //更新那個物件可以滑動的範圍
        m_ScrollableAreaIAPList.ContentLength = xChange;

    }


    // IAP選取的那格的外觀
    void RefreshIAPSelectContent()
    {
        // Lights the select marker on the slot whose GUID is the current selection and clears all
        // others; if no slot has that GUID, the markers keep their state.
        if (m_IAPListItems == null || m_IAPListItems.Count == 0)
            return;

        if (m_IAPNowClickDataIndex >= m_IAPListItems.Count)
            m_IAPNowClickDataIndex = 0;

        int findIndex = m_IAPListItems.FindIndex(r => r.m_GUID.Equals(m_IAPNowClickDataGUID));

        if (findIndex < 0 || findIndex >= m_IAPListItems.Count)
            return;

        foreach (cUI_ItemMallIAPSlot slot in m_IAPListItems)
        {
            slot.m_SelectContent.SetActive(false);
        }
        m_IAPListItems[findIndex].m_SelectContent.SetActive(true);
    }

    /// <summary>
    /// Selects the given template and scrolls the strip to it. The offset sums the step widths of
    /// earlier entries, counting the big width when MaxBuyCount is above 0; e.g. a target at index
    /// 2 after two entries with MaxBuyCount -1, step 190 and ContentLength 950 gives Value 380/950
    /// = 0.4. A template not in the list scrolls to index 0 but still becomes the selected GUID.
    /// </summary>
    public void ScrollIAPSlot(S_ItemMall_Tmp itemMallTmp)
    {
        //以初始化資料數量為index上限

        int index = 0;
        List<S_ItemMall_Tmp> ItemList = ItemList = m_ItemMallData[0].m_TempShowData;

        index = ItemList.FindIndex(x => x.GetGUID().Equals(itemMallTmp.GetGUID()));

        if (index == -1)
            index = 0;

        float offset = 0;
        for (int i = 0; i < index; ++i)
        {
            if (ItemList[i].MaxBuyCount > 0)
                offset += m_IAPBigButtonX;
            else
                offset += m_IAPButtonX;
        }

        m_IAPNowClickDataGUID = itemMallTmp.GetGUID();
        m_IAPNowClickDataIndex = index;
        m_ScrollableAreaIAPList.Value = offset / m_ScrollableAreaIAPList.ContentLength;
    }



    /// <summary>
    /// Finds the clicked slot by walking the list until the clicked transform is a descendant of a
    /// slot root, then looks that slot's GUID up in the shown list to store the selection's index,
    /// GUID and local ID. A failed lookup leaves the selection unchanged; on success the marker
    /// moves and ScaleButton animates and re-evaluates the buy button.
    /// </summary>
    void OnIAPSlotButtonClick(tk2dUIItem uiItem)
    {
        //判定哪個格子被按到
        int index = 0;
        foreach (cUI_ItemMallIAPSlot slot in m_IAPListItems)
        {
            if (uiItem.transform.IsChildOf(slot.m_Base.transform))
                break;
            ++index;
        }

        cUI_ItemMallIAPSlot pSlot = m_IAPListItems[index];
        if (pSlot == null)
            return;

        List<S_ItemMall_Tmp> pData = m_ItemMallData[0].m_TempShowData;

        if (pData == null || pData.Count == 0)
            return;

        int clickID = pData.FindIndex(r => r.GUID.Equals(pSlot.m_GUID));

        if (clickID < 0 || clickID >= pData.Count)
            return;

        m_IAPNowClickDataGUID = pSlot.m_GUID;
        m_IAPNowClickDataIndex = clickID;
        m_IAPNowClickLocalID = pSlot.m_LocalID;




        // 請求畫面更新 clickID
        RefreshIAPSelectContent();
        ScaleButton();
    }

    //****** End Type.IAP ------------



    // Type.Goods 物品時, 先取得第一個GUID來初始化
    public void GoodsInitClickGUID()
    {
        // Same seeding as IAPInitClickGUID for the Goods list at index 1, with its own stored
        // index and GUID.
        List<S_ItemMall_Tmp> pData = m_ItemMallData[1].m_TempShowData;

        if (pData == null || pData.Count == 0)
            return;

        if (m_GoodsNowClickDataIndex >= pData.Count)
            m_GoodsNowClickDataIndex = 0;

        S_ItemMall_Tmp pItemMallTemplate = pData[m_GoodsNowClickDataIndex];
        if (pItemMallTemplate == null)
            return;

        m_GoodsNowClickDataGUID = pItemMallTemplate.GetGUID();
    }

    /// <summary>
    /// Builds the Goods strip with the same rules as CreateIAPSlot: one clone per shown entry, big
    /// reference slot when MaxBuyCount is 0 or more, x offset growing by each step width, and
    /// ContentLength set to the total. It returns early while slots exist.
    /// </summary>
    public void CreateGoodsSlot()
    {
        //如果已經有創造出來的物件，就不再新創
        if (m_GoodsListItems.Count > 0)
            return;

        //內容長度，每創一個item就會增加
        float xChange = 0;

        // Create slot.
        // 1是Goods的商品
        // 這個迴圈會去走訪每個資料
        for (int i = 0, icount = m_ItemMallData[1].m_TempShowData.Count; i < icount; ++i)
        {
            S_ItemMall_Tmp itemMallTemplate = m_ItemMallData[1].m_TempShowData[i];

            if (itemMallTemplate != null)
            {
                bool bIsBigSlot = false;
                // x軸每次成長的距離
                float iCurButtonX = m_GoodsButtonX;
                GameObject RefObj = m_GoodsListItemRefObj;

                // 有最大值的情況下
                if (itemMallTemplate.MaxBuyCount >= 0)
                {
                    bIsBigSlot = true;
                    RefObj = m_GoodsListItemRefObj_Big;
                    iCurButtonX = m_GoodsBigButtonX;
                }

                //直接抓ref來複製
                GameObject Obj = (GameObject)Instantiate(RefObj);

                Obj.name = RefObj.name + i.ToString();

                Obj.transform.parent = RefObj.transform.parent;

                Obj.transform.localScale = RefObj.transform.localScale;
                //只改了X軸，會移動一個固定的距離
                Obj.transform.localPosition = new Vector3(RefObj.transform.localPosition.x + xChange, RefObj.transform.localPosition.y, RefObj.transform.localPosition.z);

                cUI_ItemMallGoodsSlot slot = new cUI_ItemMallGoodsSlot();
                slot.Init(Obj);
                slot.m_IsBigSlot = bIsBigSlot;
                int nowBuyCount = WelriNia.GetItemMallBuyCount(itemMallTemplate);
                slot.SetData(itemMallTemplate, nowBuyCount);

                slot.m_Base.gameObject.SetActive(true);
                slot.m_Base.OnClickUIItem += OnGoodsSlotButtonClick;

                m_GoodsListItems.Add(slot);

                xChange += iCurButtonX; //該新item的起始點
            }
        }


        //更新那個物件可以滑動的範圍，與內容物件數量成正比
        m_ScrollableAreaGoodsList.ContentLength = xChange;


        m_ScrollableAreaGoodsList.OnScroll -= CheckIfGoodsShowNew;
        // Removing before adding keeps a single visibility handler however often the strip is
        // rebuilt.
        m_ScrollableAreaGoodsList.OnScroll += CheckIfGoodsShowNew;

        m_GoodsListItemRefObj.SetActive(false);
        m_GoodsListItemRefObj_Big.SetActive(false);
    }

    /// <summary>
    /// Destroys every cloned goods slot and empties the list.
    /// </summary>
    public void RemoveGoodsSlot()
    {
        while (m_GoodsListItems.Count != 0)
        {
            cUI_ItemMallGoodsSlot slot = m_GoodsListItems[0];
            m_GoodsListItems.RemoveAt(0);
            Destroy(slot.m_Base.gameObject);
        }
    }
    /// <summary>
    /// Goods version of the visibility check: a discounted, not-yet-seen slot whose ButtonGraphic
    /// lies inside the strip's collider bounds is added to the seen-set and saved. The argument is
    /// not read.
    /// </summary>
    public void CheckIfGoodsShowNew(tk2dUIScrollableArea scrollableArea)
    {
        Bounds itemboxsize = m_ScrollableAreaGoodsList.gameObject.GetComponent<BoxCollider>().bounds;

        int ItemCount = 0;

        foreach (cUI_ItemMallGoodsSlot slot in m_GoodsListItems)
        {

            //只針對有折扣的做可見性判定
            if (GameDataDB.ItemMallDB.GetData(slot.m_GUID).DiscountPrice != -1)
            {
                if (!Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewDiscountItemMallItem(slot.m_GUID))
                {
                    Transform Graphics = slot.m_Base.transform.Find("ButtonGraphic").transform;
                    Vector3 boxvector = new Vector3(Graphics.position.x, Graphics.position.y, itemboxsize.center.z);

                    //重點是這個contains，判斷指定點是否含在內
                    if (itemboxsize.Contains(boxvector))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewDiscountItemMallItem(slot.m_GUID);
                        Project2App.instance.m_GameDataManager.SaveData();
                    }
                }
                ItemCount++;
            }
        }

    }



    // 更改item的內容
    public void RefreshGoodsSlot()
    {
        // Goods version of the reuse pass: hides slots that are no longer shown, then repositions
        // and refreshes the rest in shown order and resets ContentLength.
        int iTempShowDataCount = m_ItemMallData[1].m_TempShowData.Count;

        //1. Remove ---------
        foreach (cUI_ItemMallGoodsSlot slot in m_GoodsListItems)
        {
            bool bIsNeedRemove = true;
            for (int i = 0; i < iTempShowDataCount; ++i)
            {
                S_ItemMall_Tmp itemMallTemplate = m_ItemMallData[1].m_TempShowData[i];

                if (itemMallTemplate != null)
                {
                    if (slot.m_GUID == itemMallTemplate.GetGUID())
                    {
                        bIsNeedRemove = false;
                        break;
                    }
                }
            }

            if (bIsNeedRemove)
                slot.m_Base.gameObject.SetActive(false);
        }

        //2. Refresh ---------
        float xChange = 0;

        for (int i = 0; i < iTempShowDataCount; ++i)
        {
            S_ItemMall_Tmp itemMallTemplate = m_ItemMallData[1].m_TempShowData[i];

            if (itemMallTemplate != null)
            {
                int findIndex = m_GoodsListItems.FindIndex(r => r.m_GUID.Equals(itemMallTemplate.GetGUID()));

                if (findIndex >= 0)
                {
                    // x軸每次成長的距離
                    float iCurButtonX = m_GoodsButtonX;
                    GameObject RefObj = m_GoodsListItemRefObj;

                    if (itemMallTemplate.MaxBuyCount >= 0)
                    {
                        RefObj = m_GoodsListItemRefObj_Big;
                        iCurButtonX = m_GoodsBigButtonX;
                    }

                    // Unlike the IAP pass, goods slots are refreshed here without the bought
                    // count.
                    m_GoodsListItems[findIndex].SetData(itemMallTemplate);
                    m_GoodsListItems[findIndex].m_Base.gameObject.SetActive(true);
                    m_GoodsListItems[findIndex].m_Base.transform.localPosition = new Vector3(RefObj.transform.localPosition.x + xChange, RefObj.transform.localPosition.y, RefObj.transform.localPosition.z);

                    // 該新item的起始點
                    xChange += iCurButtonX;
                }
            }
        }

        //更新那個物件可以滑動的範圍
        m_ScrollableAreaGoodsList.ContentLength = xChange;

    }

    // Goods選取的那格的外觀
    void RefreshGoodsSelectContent()
    {
        // Moves the select marker to the goods slot whose GUID is the current selection; without a
        // match the markers are left as they are.
        if (m_GoodsListItems == null || m_GoodsListItems.Count == 0)
            return;

        if (m_GoodsNowClickDataIndex >= m_GoodsListItems.Count)
            m_GoodsNowClickDataIndex = 0;

        int findIndex = m_GoodsListItems.FindIndex(r => r.m_GUID.Equals(m_GoodsNowClickDataGUID));

        if (findIndex < 0 || findIndex >= m_GoodsListItems.Count)
            return;

        foreach (cUI_ItemMallGoodsSlot slot in m_GoodsListItems)
        {
            slot.m_SelectContent.SetActive(false);
        }
        m_GoodsListItems[findIndex].m_SelectContent.SetActive(true);
    }


    /// <summary>
    /// Goods version of the slot click: finds the slot by ancestry, maps its GUID to an index in
    /// the shown list, stores index, GUID and local ID, moves the marker and runs ScaleButton.
    /// </summary>
    void OnGoodsSlotButtonClick(tk2dUIItem uiItem)
    {
        //判定哪個格子被按到
        int index = 0;
        foreach (cUI_ItemMallGoodsSlot slot in m_GoodsListItems)
        {
            if (uiItem.transform.IsChildOf(slot.m_Base.transform))
                break;
            ++index;
        }

        cUI_ItemMallGoodsSlot pSlot = m_GoodsListItems[index];
        if (pSlot == null)
            return;

        List<S_ItemMall_Tmp> pData = m_ItemMallData[1].m_TempShowData;

        if (pData == null || pData.Count == 0)
            return;

        int clickID = pData.FindIndex(r => r.GUID.Equals(pSlot.m_GUID));
        if (clickID < 0 || clickID >= pData.Count)
            return;

        m_GoodsNowClickDataGUID = pSlot.m_GUID;
        m_GoodsNowClickDataIndex = clickID;
        m_GoodsNowClickLocalID = pSlot.m_LocalID;
        // 請求畫面更新 clickID
        RefreshGoodsSelectContent();

        ScaleButton();
    }

    /// <summary>
    /// Goods version of ScrollIAPSlot: selects the template and sets Value to the summed widths of
    /// earlier entries divided by ContentLength, falling back to index 0 when the template is not
    /// shown.
    /// </summary>
    public void ScrollGoodsSlot(S_ItemMall_Tmp itemMallTmp)
    {
        //以初始化資料數量為index上限

        int index = 0;
        List<S_ItemMall_Tmp> ItemList = ItemList = m_ItemMallData[1].m_TempShowData;

        index = ItemList.FindIndex(x => x.GetGUID().Equals(itemMallTmp.GetGUID()));

        if (index == -1)
            index = 0;

        float offset = 0;
        for (int i = 0; i < index; ++i)
        {
            if (ItemList[i].MaxBuyCount > 0)
                offset += m_GoodsBigButtonX;
            else
                offset += m_GoodsButtonX;
        }

        m_GoodsNowClickDataGUID = itemMallTmp.GetGUID();
        m_GoodsNowClickDataIndex = index;
        m_ScrollableAreaGoodsList.Value = offset / m_ScrollableAreaGoodsList.ContentLength;
    }




    /// <summary>
    /// Refilters all lists, then rebuilds only the active tab. Special and Protect use recycling
    /// list controllers whose pools are created on first need; Protect is handed its shown list by
    /// reference here. IAP and Goods reseed the selection, destroy and recreate all slots, mark the
    /// selection, reposition through the reuse pass, and run the visibility check once so entries
    /// already on screen count as seen without a scroll.
    /// </summary>
    public void RefreshSlotAll()
    {
        RefreshItemMallData();

        if (m_Type == ENUM_ItemMallSellType.Special)
        {
            if (!m_SpecialItemDynamicListController.m_Created)
            {
                m_SpecialItemDynamicListController.CreateListGraphics();
            }
            m_SpecialItemDynamicListController.UpdateListGraphics();
            m_SpecialItemDynamicListController.RefreshAllListObject();
            m_SpecialItemDynamicListController.InitClickGUID();
        }
        if (m_Type == ENUM_ItemMallSellType.Protect)
        {
            m_ProtectDynamicListController.m_DisplayData = m_ItemMallData[2].m_TempShowData;
            if (!m_ProtectDynamicListController.m_Created)
            {
                m_ProtectDynamicListController.CreateListGraphics();
            }
            m_ProtectDynamicListController.UpdateListGraphics();
            m_ProtectDynamicListController.RefreshAllListObject();
            m_ProtectDynamicListController.InitClickGUID();
        }
        if (m_Type == ENUM_ItemMallSellType.IAP)
        {
            IAPInitClickGUID();
            RemoveIAPSlot();

            CreateIAPSlot();

            RefreshIAPSelectContent();

            RefreshIAPSlot();

            CheckIfIAPShowNew(null);
        }
        if (m_Type == ENUM_ItemMallSellType.Goods)
        {
            GoodsInitClickGUID();
            RemoveGoodsSlot();

            CreateGoodsSlot();

            RefreshGoodsSelectContent();

            RefreshGoodsSlot();
            CheckIfGoodsShowNew(null);
        }
    }



    // 過濾目前的資料是否可以販賣
    public void GetShowDataByFilter(List<S_ItemMall_Tmp> InData, ref List<S_ItemMall_Tmp> OutData, S_ItemMallFilter Filter)
    {
        // Empties OutData and leaves it empty when the player has no castle building. Otherwise it
        // copies, in input order, the entries that pass every check: Show not 0; inside the
        // Begin/End window, where "-1" means no bound and the current time is UTC now plus the
        // game's time correction; for expansion items, only the level currently buyable; remaining
        // purchases available; and the paired newcomer rule below.
        OutData.Clear();

        //無主堡則無法使用道具商城
        if (Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle() == null)
        {
            return;
        }

        foreach (S_ItemMall_Tmp itemMallTemplate in InData)
        {
            if (itemMallTemplate.Show == 0)
                continue;

            //1.設定的可顯示時間
            //1.a 有開始時間與結束時間
            if (itemMallTemplate.BeginTime != "-1" && itemMallTemplate.EndTime != "-1")
            {
                DateTime StartTime = itemMallTemplate.GetBeginTime();
                DateTime EndTime = itemMallTemplate.GetEndTime();
                DateTime NowTime = DateTime.UtcNow;
                NowTime = WelriNia.DateTimeAddCorrectionTime(NowTime);

                //開始還沒到
                if (NowTime.Ticks < StartTime.Ticks)
                    continue;

                //超過結束時間
                else if (NowTime.Ticks > EndTime.Ticks)
                    continue;
            }
            //1.b 只有開始時間
            else if (itemMallTemplate.BeginTime != "-1")
            {
                DateTime StartTime = itemMallTemplate.GetBeginTime();
                DateTime NowTime = DateTime.UtcNow;
                NowTime = WelriNia.DateTimeAddCorrectionTime(NowTime);

                //開始還沒到
                if (NowTime.Ticks < StartTime.Ticks)
                    continue;
            }
            //1.c 只有結束時間
            else if (itemMallTemplate.EndTime != "-1")
            {
                DateTime EndTime = itemMallTemplate.GetEndTime();
                DateTime NowTime = DateTime.UtcNow;
                NowTime = WelriNia.DateTimeAddCorrectionTime(NowTime);

                //超過結束時間
                if (NowTime.Ticks > EndTime.Ticks)
                    continue;
            }

            //擴充空間的道具只會顯示目前可購買的那一級
            if (itemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker
                || itemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen
                || itemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv
                )
            {
                // Expansion levels are encoded in the last two GUID digits plus one; e.g. GUID
                // 1103 is level 4 and shows only when GetCanBuySpaceExpandLv returns 4, so each
                // expansion type shows at most one level at a time.
                int i = (itemMallTemplate.GUID % 100) + 1;
                int iSpaceExpandLv = 1;

                if (itemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker)
                    iSpaceExpandLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
                else if (itemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen)
                    iSpaceExpandLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                else if (itemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
                    iSpaceExpandLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);

                if (i < iSpaceExpandLv || i > iSpaceExpandLv)
                    continue;
            }

            //2 檢查可以購買次數
            if (WelriNia.IfItemMallBuyCountAvailable(itemMallTemplate))
            {
                //新手折扣的道具
                S_FunctionSwitch_Tmp pFunctionSwitch = GameDataDB.FunctionSwitchDB.GetData(8);
                // FunctionSwitch 8 names two paired GUIDs. Within one day of character creation
                // only Value2 is shown, and only while Value1 still has purchases available;
                // afterwards only Value1 is shown, and only while Value2 still has purchases
                // available. Example: ten hours after creation the Value1 entry fails the GUID
                // test and is skipped.
                if (itemMallTemplate.GetGUID() == pFunctionSwitch.Value1
                || itemMallTemplate.GetGUID() == pFunctionSwitch.Value2)
                {
                    TimeSpan pRemainTime = WelriNia.RemainTime(Project2App.instance.roleSystem.GetRoleData().baseRoleData.createTime.AddDays(1));
                    int iWillCheck_GUID, iCantCheck_GUID;

                    if (pRemainTime.TotalSeconds > 0)
                    {
                        iWillCheck_GUID = pFunctionSwitch.Value2;
                        iCantCheck_GUID = pFunctionSwitch.Value1;
                    }
                    else
                    {
                        iWillCheck_GUID = pFunctionSwitch.Value1;
                        iCantCheck_GUID = pFunctionSwitch.Value2;
                    }

                    if (itemMallTemplate.GetGUID() != iWillCheck_GUID ||
                   !WelriNia.IfItemMallBuyCountAvailable(GameDataDB.ItemMallDB.GetData(iCantCheck_GUID)))
                        continue;
                }

                OutData.Add(itemMallTemplate);
            }
        }
    }

    /// <summary>
    /// Returns the first store item whose LocalId equals the template's GooglePlayID, or null when
    /// the store reported none.
    /// </summary>
    public PurchasableItem GetIAPItem(S_ItemMall_Tmp itemMallTmp)
    {
        PurchasableItem result = null;
        for (int i = 0; i < m_IAP_Items.Length; ++i)
        {
            if (m_IAP_Items[i].LocalId == itemMallTmp.GooglePlayID)
            {
                result = m_IAP_Items[i];
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Store items cached in Awake; FilterIAPData and GetIAPItem match templates against them by
    /// ID.
    /// </summary>
    public PurchasableItem[] m_IAP_Items { get; private set; }

    //依目前分頁切換顯示的列表
    void RefreshUIForType()
    {
        // Hides all four list areas and stops the IAP countdown poll, then shows only the active
        // tab's area. The IAP tab also starts UpdateIAPSlots once per second after a one-second
        // delay, and the next call here stops it again.
        m_ProtectDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_SpecialItemDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_ScrollableAreaIAPList.gameObject.SetActive(false);
        m_ScrollableAreaGoodsList.gameObject.SetActive(false);

        if (IsInvoking("UpdateIAPSlots"))
            CancelInvoke("UpdateIAPSlots");

        switch (m_Type)
        {
            case ENUM_ItemMallSellType.Goods:
                m_ScrollableAreaGoodsList.gameObject.SetActive(true);
                break;
            case ENUM_ItemMallSellType.Protect:
                m_ProtectDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                break;
            case ENUM_ItemMallSellType.IAP:
                m_ScrollableAreaIAPList.gameObject.SetActive(true);
                InvokeRepeating("UpdateIAPSlots", 1.0f, 1.0f);
                break;
            case ENUM_ItemMallSellType.Special:
                m_SpecialItemDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Ticks the remaining-time display of slots flagged m_DoUpdate. As soon as one reports a
    /// change the loop stops and the whole tab is rebuilt, so the time-window filter is applied
    /// again.
    /// </summary>
    void UpdateIAPSlots()
    {
        bool bIsChange = false;
        foreach (cUI_ItemMallIAPSlot slot in m_IAPListItems)
        {
            if (slot.m_DoUpdate)
            {
                bIsChange = slot.UpdateRemainTime();
                if (bIsChange)
                    break;
            }
        }

        if (bIsChange)
        {
            RefreshSlotAll();
        }
    }

    /// <summary>
    /// Returns false for a missing template or for any service type other than Item_Normal, and
    /// true when MaxHeap is -1. Otherwise it compares the owned count of the item with that GUID
    /// against MaxHeap; e.g. MaxHeap 5 with 5 owned returns false and, if asked, shows a message.
    /// </summary>
    public bool CheckItemMaxHeapCanBuy(int itemGUID, bool bShowMessage)
    {
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return false;

        if (itemMallTmp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal)
            return false;

        if (itemMallTmp.MaxHeap == -1)
            return true;

        //判斷背包的東西有沒有超過
        int nowCount = 0;

        S_ItemData pItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMallTmp.GetGUID());
        if (pItemData != null)
        {
            nowCount += pItemData.count;
        }

        if (nowCount >= itemMallTmp.MaxHeap)
        {
            if (bShowMessage)
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1407), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            return false;
        }
        return true;

    }

    //檢查是否可以購買
    public bool CheckCanBuy(int itemGUID, bool bShowMessage)
    {
        // Runs the purchase gates in order and stops at the first failure, optionally showing its
        // message: barrack level for barrack expansions, the point cap for type-0 entries, castle
        // level for every other type, then the sell-time window, a priceless money type, and the
        // newcomer sale expiry, which fails without a message.
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
        {
            Debug.Log("無法取得道具樣板 GUID: " + itemGUID);
            return false;
        }

        //1 等級判定 與共通判定

        //1特別的道具
        if (itemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetBarrackLv() < itemMallTmp.RequireLV)
            {
                if (bShowMessage)
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3205), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
                return false;
            }
        }
        else if ((int)itemMallTmp.ServiceType == 0)
        {
            // 這個道具加起來會超過上限的話=無法購買
            if (itemMallTmp.Count + Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint() > 10000000)
            {
                if (bShowMessage)
                {
                    // The message names the point currency and the cap; e.g. 9,995,000 points held
                    // plus a 6,000 pack totals 10,001,000 and is refused.
                    string strMessage = string.Format(GameDataDB.StrID(1451), GameDataDB.StrID(903), 10000000);
                    Singleton<GUIMessageBox>.instance.Show(strMessage, GameDataDB.StrID(1450), ENUM_MessageBoxType.OK);
                }
                return false;
            }
        }
        else
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() < itemMallTmp.RequireLV)
            {
                if (bShowMessage)
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(147), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
                return false;
            }
        }




        //2. 該道具現在是否服務時間
        if (Project2App.instance.roleSystem.GetRoleData().CheckSellTime(itemMallTmp) == false)
        {
            if (bShowMessage)
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1421), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            return false;
        }

        // 該道具定價為無價
        if (itemMallTmp.MoneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless)
        {
            if (bShowMessage)
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1422), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            return false;
        }

        // 新手特價道具，若已過一天則不能購買
        if (WelriNia.CheckIfNewbieOnSale(itemMallTmp.GetGUID()))
        {
            // A newcomer sale item stops being buyable once a full day has passed since character
            // creation.
            if (WelriNia.RemainTime(Project2App.instance.roleSystem.GetRoleData().baseRoleData.createTime.AddDays(1)).TotalSeconds <= 0)
                return false;
        }

        return true;
    }

    /// <summary>
    /// For a template linked to a gift box (RelationGUID other than -1), checks each gift against
    /// its reward limit; at the first gift that does not fit it shows a message with that reward's
    /// cap and name and returns false. The message is always shown here, and gold or SP shortfalls
    /// also start user guide 40 if it has not played. Templates without a gift box pass.
    /// </summary>
    public bool CheckGiftboxSpace(int itemGUID)
    {
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
        {
            Debug.Log("無法取得道具樣板 GUID: " + itemGUID);
            return false;
        }

        int number = 0;
        string Name_CH = "";

        if (itemMallTmp.RelationGUID != -1)
        {
            S_GiftBox_Tmp GiftBoxTemplate = GameDataDB.GiftBoxDB.GetData(itemMallTmp.RelationGUID);
            if (GiftBoxTemplate == null)
                Debug.LogError(string.Format("取不到IAP禮包資料,ID:{0}", itemMallTmp.RelationGUID));

            for (int i = 0; i < GiftBoxTemplate.Gifts.Count; ++i)
            {
                S_GiftData gift = GiftBoxTemplate.Gifts[i];

                if (!WelriNia.CheckRewardLimitEnough(gift.Type, gift.Count, gift.ID))
                {
                    switch (gift.Type)
                    {
                        case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                            number = 10000000;
                            Name_CH = GameDataDB.StrID(903);
                            break;

                        case ENUM_GiftType.ENUM_GiftType_Gold:
                            number = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
                            Name_CH = GameDataDB.StrID(901);
                            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                            {
                                Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                            }
                            break;

                        case ENUM_GiftType.ENUM_GiftType_SP:
                            number = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
                            Name_CH = GameDataDB.StrID(902);
                            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                            {
                                Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                            }
                            break;

                        case ENUM_GiftType.ENUM_GiftType_Citizen:
                            number = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                            Name_CH = GameDataDB.StrID(909);
                            break;

                        case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                        case ENUM_GiftType.ENUM_GiftType_Item:
                            number = GameDataDB.ItemMallDB.GetData(gift.ID).MaxHeap;
                            Name_CH = GameDataDB.ItemMallDB.GetData(gift.ID).Name_CH;
                            break;

                        case ENUM_GiftType.ENUM_GiftType_EP_STR:
                        case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                        case ENUM_GiftType.ENUM_GiftType_EP_INT:
                        case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                            number = 100000;
                            // The EP names use string ID 1432 plus the type's distance from EP_STR
                            // in the enum.
                            Name_CH = GameDataDB.StrID(1432 + (gift.Type - ENUM_GiftType.ENUM_GiftType_EP_STR));
                            break;
                    }

                    string strMessage = string.Format(GameDataDB.StrID(1451), Name_CH, number);
                    Singleton<GUIMessageBox>.instance.Show(strMessage, GameDataDB.StrID(1450), ENUM_MessageBoxType.OK);
                    return false;
                }
            }
        }


        return true;
    }

    /// <summary>
    /// Disables the active tab's buy buttons and tweens them and the description to 1.1 by 1.2
    /// scale over 0.1 s; the description tween calls OnScaleComplete on this object to tween
    /// everything back. The state refresh then runs at once, not after the tween, re-enabling the
    /// buttons the current selection allows, and the description text is updated.
    /// </summary>
    public void ScaleButton()
    {
        switch (m_Type)
        {
            case ENUM_ItemMallSellType.Goods:
                m_GoodsUseButton.enabled = false;
                m_GoodsBuyButton.enabled = false;

                iTween.ScaleTo(m_GoodsUseButton.gameObject, iTween.Hash(
                   "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear));

                iTween.ScaleTo(m_GoodsBuyButton.gameObject, iTween.Hash(
                    "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
            case ENUM_ItemMallSellType.Protect:
                m_ProtectBuyButton.enabled = false;

                iTween.ScaleTo(m_ProtectBuyButton.gameObject, iTween.Hash(
                     "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
            case ENUM_ItemMallSellType.IAP:
                m_IAPBuyButton.enabled = false;

                iTween.ScaleTo(m_IAPBuyButton.gameObject, iTween.Hash(
                     "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
            case ENUM_ItemMallSellType.Special:
                m_ProtectBuyButton.enabled = false;

                iTween.ScaleTo(m_SpecialBuyButton.gameObject, iTween.Hash(
                       "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
        }

        iTween.ScaleTo(m_DescText.gameObject, iTween.Hash(
            "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleComplete", "oncompletetarget", this.gameObject));

        OnScaleButtonCompleteRefreshData();
        RefreshDescText();
    }
    /// <summary>
    /// Callback from the description tween; returns the active tab's buy buttons and the
    /// description to normal scale over 0.1 s.
    /// </summary>
    public void OnScaleComplete()
    {
        switch (m_Type)
        {
            case ENUM_ItemMallSellType.Goods:
                iTween.ScaleTo(m_GoodsUseButton.gameObject, iTween.Hash(
                 "x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));

                iTween.ScaleTo(m_GoodsBuyButton.gameObject, iTween.Hash(
                    "x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
            case ENUM_ItemMallSellType.Protect:
                iTween.ScaleTo(m_ProtectBuyButton.gameObject, iTween.Hash(
                    "x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
            case ENUM_ItemMallSellType.IAP:
                iTween.ScaleTo(m_IAPBuyButton.gameObject, iTween.Hash(
                    "x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
            case ENUM_ItemMallSellType.Special:
                iTween.ScaleTo(m_SpecialBuyButton.gameObject, iTween.Hash(
                 "x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
                break;
        }

        iTween.ScaleTo(m_DescText.gameObject, iTween.Hash(
            "x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
    }
    /// <summary>
    /// Decides whether the active tab's buy button may be pressed and shows its disabled overlay
    /// otherwise. The Goods and Protect branches only turn buttons on; turning them off is left to
    /// ScaleButton, which runs first. On those two tabs the buy label becomes RGB 212,197,175 when
    /// enabled and white when not.
    /// </summary>
    public void OnScaleButtonCompleteRefreshData()
    {
        S_ItemMall_Tmp itemMallTmp = null;
        bool bChangeToEnable = true;

        switch (m_Type)
        {
            case ENUM_ItemMallSellType.Goods:
                m_GoodsUseButton_Disable.gameObject.SetActive(true);
                m_GoodsBuyButton_Disable.gameObject.SetActive(true);

                int itemGUID = m_GoodsNowClickDataGUID;
                itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
                if (itemMallTmp == null)
                {
                    bChangeToEnable = false;
                }
                else
                {
                    if (itemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal)
                    {
                        // Normal items must pass both the stack cap and the general gates; other
                        // goods need only the general gates.
                        if (!(CheckItemMaxHeapCanBuy(itemGUID, false) && CheckCanBuy(itemGUID, false)))
                        {
                            bChangeToEnable = false;

                        }
                    }
                    else
                    {
                        if (!CheckCanBuy(itemGUID, false))
                        {
                            bChangeToEnable = false;
                        }
                    }
                }

                if (bChangeToEnable)
                {
                    m_GoodsUseButton.enabled = true;
                    m_GoodsBuyButton.enabled = true;

                    m_GoodsUseButton_Disable.gameObject.SetActive(false);
                    m_GoodsBuyButton_Disable.gameObject.SetActive(false);

                    m_GoodsBuyText.color = WelriNia.ConvertRGBToColor(212, 197, 175);
                }
                else
                {
                    m_GoodsBuyText.color = Color.white;
                }
                break;
            case ENUM_ItemMallSellType.Protect:
                m_ProtectBuyButton_Disable.gameObject.SetActive(true);

                // Protect is enabled only once the protection cooldown has run out.
                TimeSpan pCDTime = WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD);
                if (pCDTime.TotalSeconds <= 0)
                {
                    m_ProtectBuyButton.enabled = true;

                    m_ProtectBuyButton_Disable.gameObject.SetActive(false);

                    m_ProtectBuyText.color = WelriNia.ConvertRGBToColor(212, 197, 175);
                }
                else
                {
                    m_ProtectBuyText.color = Color.white;
                }

                break;

            case ENUM_ItemMallSellType.IAP:
                itemMallTmp = GameDataDB.ItemMallDB.GetData(m_IAPNowClickDataGUID);
                if (itemMallTmp == null)
                {
                    bChangeToEnable = false;
                }
                else
                {
                    // The 15- and 30-day cards share one held-card field and the 90-day card has
                    // its own; while the matching field is not -1 another card of that kind cannot
                    // be bought.
                    if (itemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15 || itemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30)
                    {
                        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_TmpID != -1)
                            bChangeToEnable = false;
                    }

                    if (itemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_90)
                    {
                        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_Ninety_TmpID != -1)
                            bChangeToEnable = false;
                    }
                }

                if (bChangeToEnable)
                {
                    m_IAPBuyButton.enabled = true;

                    m_IAPBuyButton_Disable.gameObject.SetActive(false);
                }
                else
                {
                    m_IAPBuyButton.enabled = false;

                    m_IAPBuyButton_Disable.gameObject.SetActive(true);
                }
                break;

            case ENUM_ItemMallSellType.Special:
                // check chip can change
                int iChangeCount = m_SpecialItemDynamicListController.GetCitizenChipChangeCount();
                if (iChangeCount > 0)
                {
                    m_SpecialBuyButton.enabled = true;
                    m_SpecialBuyButton_Disable.gameObject.SetActive(false);
                }
                else
                {
                    m_SpecialBuyButton.enabled = false;
                    m_SpecialBuyButton_Disable.gameObject.SetActive(true);
                }
                break;
        }
    }
    /// <summary>
    /// The special tab takes its text from its controller. Other tabs look up the selected GUID,
    /// with Protect's coming from its controller, and an unknown GUID returns before the layout
    /// update, leaving the old text. A null Note_CH shows empty text, and NeedsLayout with
    /// ForceUpdate lays the text out at once.
    /// </summary>
    public void RefreshDescText()
    {
        int itemGUID = -1;

        switch (m_Type)
        {
            case ENUM_ItemMallSellType.Goods:
                itemGUID = m_GoodsNowClickDataGUID;
                break;
            case ENUM_ItemMallSellType.Protect:
                itemGUID = m_ProtectDynamicListController.m_NowClickGUID;
                break;
            case ENUM_ItemMallSellType.IAP:
                itemGUID = m_IAPNowClickDataGUID;
                break;
        }

        if (m_Type == ENUM_ItemMallSellType.Special)
        {
            m_DescText.UnwrappedText = m_SpecialItemDynamicListController.GetDescription();
        }
        else
        {
            S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);

            if (itemMallTmp == null)
                return;

            if (itemMallTmp.Note_CH != null)
        {
            m_DescText.UnwrappedText = itemMallTmp.Note_CH;
        }
        else
        {
            m_DescText.UnwrappedText = "";
        }
        }
        m_DescText.NeedsLayout = true;
        m_DescText.ForceUpdate();
    }

    /// <summary>
    /// Uses CloseEX so the close button is disabled before closing.
    /// </summary>
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    /// <summary>
    /// Ignores indexes outside 0–3, recolors the tab labels with the selected one brighter, and
    /// stores the new tab in m_Type. Badges, visible area and slots are refreshed after that
    /// assignment because RefreshSlotAll and RefreshUIForType act on m_Type. The button animation
    /// is skipped until Open has run once.
    /// </summary>
    void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        int index = toggleButtonGroup.SelectedIndex;
        if (index < 0 || index >= 4)
            return;

        for (var i = 0; i < 4; i++)
        {
            if (i != toggleButtonGroup.SelectedIndex)
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(130, 145, 150);
            }
            else
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(235, 230, 220);
            }
        }

        m_Type = (ENUM_ItemMallSellType)toggleButtonGroup.SelectedIndex;

        RefreshNewDiscountItem();
        RefreshUIForType();
        RefreshSlotAll();

        if (m_FirstOpen)
        {
            // 請求
            ScaleButton();
        }
    }

    /// <summary>
    /// Only writes a log line; the use button has no action.
    /// </summary>
    void OnGoodsUseButtonClick(tk2dUIItem uiItem)
    {
        Debug.Log("OnGoodsUseButtonClick()");
    }
    /// <summary>
    /// Gatekeeper for a goods purchase. Normal items fail first if already at the stack cap, then
    /// if one more pack would overflow it; e.g. MaxHeap 10, 8 owned and Count 3 gives 11, which
    /// exceeds 10, so a message names the cap. Gift box space is checked next, and the money type
    /// picks the payment path; coupon and cash types do nothing here.
    /// </summary>
    void OnGoodsBuyButtonClick(tk2dUIItem uiItem)
    {
        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;

        if (itemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal)
        {
            if (!CheckItemMaxHeapCanBuy(itemGUID, true))
                return;
        }
        int nowCount = 0;

        S_ItemData pItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMallTmp.GetGUID());
        if (pItemData != null)
        {
            nowCount += pItemData.count;
        }

        if (itemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal)
        {
            //不是無限個且超過上限
            if (itemMallTmp.MaxHeap > 0 && nowCount + itemMallTmp.Count > itemMallTmp.MaxHeap)
            {
                string strMessage = string.Format(GameDataDB.StrID(1408), itemMallTmp.Name_CH, itemMallTmp.MaxHeap);
                Singleton<GUIMessageBox>.instance.Show(strMessage, GameDataDB.StrID(181), ENUM_MessageBoxType.OK);
                return;
            }
        }

        if (!CheckGiftboxSpace(itemGUID))
            return;

        //根據資料裡面的貨幣類型決定購買方式
        switch (itemMallTmp.MoneyType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_Gold:
                OnBuyGoodsUseGold();
                break;
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                OnBuyGoodsUseSoul();
                break;
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                OnBuyGoodsUseGem();
                break;
            case ENUM_MoneyType.ENUM_MoneyType_Coupon:
            case ENUM_MoneyType.ENUM_MoneyType_Cash:
                break;
        }
    }
    /// <summary>
    /// Confirm-box callback; rereads the selected goods GUID at click time and sends a buy request
    /// for one unit.
    /// </summary>
    protected void OnBuyGoodsOKClick(tk2dUIItem uiItem)
    {
        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;

        // 送出執行購買物品
        JsonSlot_ItemMall.ItemMallBuy(itemGUID, 1, 0, 0, 0, 0);
    }
    /// <summary>
    /// The price is the discount price unless that is -1. With enough gold a plain confirm box
    /// opens; otherwise the shortfall is converted to a point cost by GetResourceBuyPrice and a
    /// confirm box offers to cover it, e.g. price 500 with 320 gold leaves a shortfall of 180 gold
    /// to be priced in points.
    /// </summary>
    void OnBuyGoodsUseGold()
    {
        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;
        if (itemMallTmp.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Gold)
            return;

        int iPrice = itemMallTmp.Price;
        if (itemMallTmp.DiscountPrice != -1)
            iPrice = itemMallTmp.DiscountPrice;



        // 夠錢的判斷
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold >= iPrice)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPrice, WelriNia.GetMoneyStringByType(itemMallTmp.MoneyType), itemMallTmp.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnBuyGoodsOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        // 不夠錢的時候
        else
        {
            //不足部分
            int iNeedConsume = iPrice - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

            //確認購買對話框
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1403));

            int ConsumpItemMallPoint = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, iNeedConsume, ref ConsumpItemMallPoint);
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1510), iNeedConsume, WelriNia.GetMoneyStringByType(itemMallTmp.MoneyType), ConsumpItemMallPoint, GameDataDB.StrID(903), itemMallTmp.Name_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldGoodsByGemOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, ConsumpItemMallPoint);
        }
    }

    /// <summary>
    /// Recomputes the shortfall and point cost at confirm time instead of reusing the figures
    /// shown, so gold gained or spent in between is reflected. Too few points opens the prompt that
    /// leads to the IAP tab; otherwise the manager records the use and buys one unit. A point cost
    /// of 0 or less sends nothing.
    /// </summary>
    void OnBuyGoldGoodsByGemOKClick(tk2dUIItem uiItem)
    {
        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;
        if (itemMallTmp.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Gold)
            return;

        int iPrice = itemMallTmp.Price;
        if (itemMallTmp.DiscountPrice != -1)
            iPrice = itemMallTmp.DiscountPrice;

        int iNeedConsume = iPrice - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

        int ConsumpItemMallPoint = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, iNeedConsume, ref ConsumpItemMallPoint);

        int needItemMallPoint = ConsumpItemMallPoint;

        if (needItemMallPoint > 0)
        {
            // 玩家的寶石不夠多
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needItemMallPoint)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                return;
            }

            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(
                2400,
                1,
                itemGUID,
                iNeedConsume,
                ENUM_ItemMallUseType.ItemMallBuyGoldGoods
            );
        }


    }

    /// <summary>
    /// SP counterpart of the gold path: enough SP opens a plain confirm box, a shortfall is priced
    /// in points through the SP resource rate and offered in the confirm box.
    /// </summary>
    void OnBuyGoodsUseSoul()
    {
        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;
        if (itemMallTmp.MoneyType != ENUM_MoneyType.ENUM_MoneyType_SP)
            return;

        int iPrice = itemMallTmp.Price;
        if (itemMallTmp.DiscountPrice != -1)
            iPrice = itemMallTmp.DiscountPrice;

        // 夠錢購買
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp >= iPrice)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPrice, WelriNia.GetMoneyStringByType(itemMallTmp.MoneyType), itemMallTmp.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnBuyGoodsOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        //不夠就用寶石補足
        else
        {
            int iNeedConsume = iPrice - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1403));

            int ConsumpItemMallPoint = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, iNeedConsume, ref ConsumpItemMallPoint);
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1510), iNeedConsume, WelriNia.GetMoneyStringByType(itemMallTmp.MoneyType), ConsumpItemMallPoint, GameDataDB.StrID(903), itemMallTmp.Name_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuySoulGoodsByGemOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, ConsumpItemMallPoint);
        }
    }
    /// <summary>
    /// SP counterpart of the confirm-time recheck; too few points leads to the IAP prompt,
    /// otherwise the manager records the use and buys, and a cost of 0 or less sends nothing.
    /// </summary>
    void OnBuySoulGoodsByGemOKClick(tk2dUIItem uiItem)
    {
        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;
        if (itemMallTmp.MoneyType != ENUM_MoneyType.ENUM_MoneyType_SP)
            return;

        int iPrice = itemMallTmp.Price;
        if (itemMallTmp.DiscountPrice != -1)
            iPrice = itemMallTmp.DiscountPrice;

        int iNeedConsume = iPrice - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;

        int ConsumpItemMallPoint = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, iNeedConsume, ref ConsumpItemMallPoint);

        int needItemMallPoint = ConsumpItemMallPoint;

        if (needItemMallPoint > 0)
        {
            // 玩家的寶石不夠多
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needItemMallPoint)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                return;
            }

            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(
                2401,
                1,
                itemGUID,
                iNeedConsume,
                ENUM_ItemMallUseType.ItemMallBuySoulGoods
            );
        }
    }
    /// <summary>
    /// Points have no top-up path through another currency, so a shortfall goes straight to the
    /// prompt that leads to the IAP tab.
    /// </summary>
    void OnBuyGoodsUseGem()
    {
        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;
        if (itemMallTmp.MoneyType != ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)
            return;

        int iPrice = itemMallTmp.Price;
        if (itemMallTmp.DiscountPrice != -1)
            iPrice = itemMallTmp.DiscountPrice;

        // 夠錢購買
        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= iPrice)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPrice, WelriNia.GetMoneyStringByType(itemMallTmp.MoneyType), itemMallTmp.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnBuyGoodsOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
            return;
        }
        //不夠就告知要去儲值
        Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    /// <summary>
    /// Refuses while the protection cooldown is running, then runs CheckCanBuy with messages. The
    /// price, discounted if set, is compared with the item-mall point balance regardless of the
    /// template's MoneyType to choose between a confirm box and the IAP prompt.
    /// </summary>
    void OnProtectBuyButtonClick(tk2dUIItem uiItem)
    {
        int itemGUID = m_ProtectDynamicListController.m_NowClickGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;

        //1.冷卻時間的判定
        TimeSpan pCDTime = WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD);
        if (pCDTime.TotalSeconds > 0)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1418), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            return;
        }

        //2.判斷是否可以購買
        if (!CheckCanBuy(itemGUID, true))
            return;

        int iPrice = itemMallTmp.Price;

        if (itemMallTmp.DiscountPrice != -1)
            iPrice = itemMallTmp.DiscountPrice;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= iPrice)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPrice, WelriNia.GetMoneyStringByType(itemMallTmp.MoneyType), itemMallTmp.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnProtectBuyOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }
    /// <summary>
    /// Confirm callback; rereads the Protect controller's selected GUID and sends a buy request for
    /// one unit.
    /// </summary>
    protected void OnProtectBuyOKClick(tk2dUIItem uiItem)
    {
        int itemGUID = m_ProtectDynamicListController.m_NowClickGUID;
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;

        // 送出執行購買物品
        JsonSlot_ItemMall.ItemMallBuy(itemGUID, 1, 0, 0, 0, 0);
    }

    /// <summary>
    /// OK callback of the insufficient-points prompt.
    /// </summary>
    public void OnGoToIAPOKClick(tk2dUIItem uiItem)
    {
        GoToIAP();
    }

    /// <summary>
    /// Switches the tab group to IAP, closes and forgets every window queued in m_WaitCloseUIList,
    /// and opens the shop if it is not already active.
    /// </summary>
    public void GoToIAP()
    {
        m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_ItemMallSellType.IAP;

        if (m_WaitCloseUIList.Count > 0)
        {
            foreach (cSingleton pUI in m_WaitCloseUIList)
            {
                pUI.Close();
            }
            m_WaitCloseUIList.Clear();
        }

        if (gameObject.activeInHierarchy == false)
        {
            OpenEX();
        }
    }

    /// <summary>
    /// Opens the shop on the Goods entry at position index of the freshly rebuilt shown list; a
    /// negative index does nothing, and the index must be below that list's count.
    /// </summary>
    public void GoToGoods(int index = -1)
    {
        if (index < 0)
            return;

        CollectItemMallData();
        FilterIAPData();
        RefreshItemMallData();

        S_ItemMall_Tmp pItemMallTemplate = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData[index];
        GoToItem(pItemMallTemplate);
        m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_ItemMallSellType.Goods;

        if (m_WaitCloseUIList.Count > 0)
        {
            foreach (cSingleton pUI in m_WaitCloseUIList)
            {
                pUI.Close();
            }
            m_WaitCloseUIList.Clear();
        }

        if (gameObject.activeInHierarchy == false)
        {
            OpenEX();
        }
    }


    /// <summary>
    /// Rebuilds the catalogue, then finds which type's collected list holds the template's GUID,
    /// falling back to type 0 when none does. Searching collected rather than shown data means an
    /// entry hidden by the filter still picks its tab. After switching tabs and rebuilding slots,
    /// only IAP and Goods scroll to the entry; other types log an editor error.
    /// </summary>
    public void GoToItem(S_ItemMall_Tmp itemMallTmp)
    {
        //用來根據傳入的item的GUID找道具相對應的Tab位置

        bool ifData = false;
        int itemMallType;

        CollectItemMallData();
        FilterIAPData();
        RefreshItemMallData();

        for (itemMallType = 0; itemMallType < 4; ++itemMallType)
        {
            for (int j = 0; j < m_ItemMallData[itemMallType].m_CollectData.Count; j++)
            {
                if (itemMallTmp.GetGUID() == m_ItemMallData[itemMallType].m_CollectData[j].GetGUID())
                {
                    ifData = true;
                    break;
                }
            }

            if (ifData)
                break;
        }

        if (itemMallType >= 4)
            itemMallType = 0;

        m_TagToggleButtonGroup.SelectedIndex = itemMallType;
        RefreshSlotAll();

        switch ((ENUM_ItemMallSellType)itemMallType)
        {
            case ENUM_ItemMallSellType.IAP:
                ScrollIAPSlot(itemMallTmp);
                break;
            case ENUM_ItemMallSellType.Goods:
                ScrollGoodsSlot(itemMallTmp);
                break;
            default:
                WelriNia.DebugErrorLogForUnityEditor("GoToItem Type 錯誤");
                break;
        }

        if (m_WaitCloseUIList.Count > 0)
        {
            foreach (cSingleton pUI in m_WaitCloseUIList)
            {
                pUI.Close();
            }
            m_WaitCloseUIList.Clear();
        }

        if (gameObject.activeInHierarchy == false)
        {
            OpenEX();
        }
    }

    /// <summary>
    /// Looks up the template by database ID and delegates to GoToItem, logging an error when the ID
    /// is unknown.
    /// </summary>
    public void GoToItemByDBID(int DBID)
    {

        S_ItemMall_Tmp itemMallTemplate = GameDataDB.ItemMallDB.GetData(DBID);
        if (itemMallTemplate != null)
        {
            GoToItem(itemMallTemplate);
        }
        else
        {

            Debug.LogError("GoToItemByDBID can't get item data");
        }

    }

    /// <summary>
    /// Cancel callback of the IAP prompt; forgets the queued windows so they stay open.
    /// </summary>
    public void OnGoToIAPCancelClick(tk2dUIItem uiItem)
    {
        m_WaitCloseUIList.Clear();
    }


    /// <summary>
    /// Enforces a 10-second wait between payment attempts through m_CDTime_IAP, whose default
    /// DateTime value lets the first click through. Each click past the wait logs an analytics
    /// event with the English name; the purchase and gift box checks then run, and the wait starts
    /// only after the payment request is sent.
    /// </summary>
    void OnIAPBuyButtonClick(tk2dUIItem uiItem)
    {
        Debug.Log("OnIAPBuyButtonClick()");

        int itemGUID = m_IAPNowClickDataGUID;

        if (m_CDTime_IAP > DateTime.UtcNow)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
            return;
        }

        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (itemMallTmp == null)
            return;

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("Item", itemMallTmp.Name_EN);
        Project2App.instance.m_TalkingDataManager.OnEvent("ClickIAPBuyButton", args);


        //1.判斷是否可以購買
        if (!CheckCanBuy(itemGUID, true))
            return;
        //判斷該筆超出可堆疊上限
        if (!CheckGiftboxSpace(itemGUID))
            return;

        //2.執行購買程序
        Project2App.instance.itemmallSystem.DoPayment(ENUM_PaymentType.Normal, itemGUID);
        m_CDTime_IAP = DateTime.UtcNow;
        m_CDTime_IAP = m_CDTime_IAP.AddSeconds(10.0);

    }


    /// <summary>
    /// With citizen space left, uses the selected special item from the inventory by the index of
    /// its GUID and shows a waiting overlay until the server replies. With no space,
    /// CheckIfCanBuyMaxCitizen either shows its own box and stops, or a box offers the citizen list
    /// or the Goods tab.
    /// </summary>
    void OnSpecialPBuyButtonClick(tk2dUIItem uiItem)
    {

        if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
        {
            if (!CheckIfCanBuyMaxCitizen())
                return;

            //城民剩餘空間不足以取得指揮官晶片，可前往城民列表或商店
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
        }
        else
        {
            JsonSlot_ItemMall.UseItem(WelriNia.GetItemDataIndexByDBFID(m_SpecialItemDynamicListController.m_NowClickGUID));
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    /// <summary>
    /// Returns whether WelriNia allows raising the citizen cap; when it does not, a box offers to
    /// go to the citizen list.
    /// </summary>
    bool CheckIfCanBuyMaxCitizen()
    {
        //需檢查是否已到達累積上限
        bool cbcanbuy = WelriNia.CheckIfCanBuyMaxCitizen();

        if (!cbcanbuy)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3122));
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(102));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }

        return cbcanbuy;
    }

    /// <summary>
    /// Cancel selects the Goods tab; OK closes the shop and opens the citizen list.
    /// </summary>
    void ShowOpenCitizenListOrBuyMaxCitizenMessage()
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    /// <summary>
    /// Selecting the Goods index in the tab group switches the shop to Goods.
    /// </summary>
    public void SetCallStore(tk2dUIItem uiItem)
    {
        //轉跳到商店
        m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_ItemMallSellType.Goods;
    }

    /// <summary>
    /// Sets the flag Close reads to open the citizen list, then closes the shop.
    /// </summary>
    public void SetCallCitizenList(tk2dUIItem uiItem)
    {
        //設置前往城民列表變數
        m_CallCitizenList = true;
        //本身關閉
        CloseEX();
    }

    /// <summary>
    /// Logs an error for an unexpected gacha type but continues. Opens the summon window, hands it
    /// the selected special item GUID after Open and plays the animation, then recomputes the chip
    /// badge and rebuilds the lists.
    /// </summary>
    public void ShowSpecialCitizenSummon(ENUM_GachaType gachaType, int citizenGUID)
    {
        if (gachaType != ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
        {
            Debug.LogError("ShowSpecialCitizenSummon - 傳入轉蛋類型錯誤:" + gachaType);
        }
        Singleton<GUICitizenchipSummon>.instance.Open();
        Singleton<GUICitizenchipSummon>.instance.m_ItemmallGUID = m_SpecialItemDynamicListController.m_NowClickGUID;
        Singleton<GUICitizenchipSummon>.instance.PlaySummonAni(gachaType, citizenGUID);

        CheckCitizenChipCanChange();
        RefreshNewDiscountItem();
        RefreshSlotAll();
    }

    /// <summary>
    /// Reuses the button handler; its argument is not read, so null is passed.
    /// </summary>
    public void CallCitizenSummon()
    {
        OnSpecialPBuyButtonClick(null);
    }
}
