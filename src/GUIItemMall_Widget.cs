/*
 * Declares the description text, three recycling list controllers for shop entries, and the
 * priority comparer that sorts shown lists. Each controller extends DynamicListController, which
 * reuses a fixed pool of content objects while scrolling: CreateListGraphics wraps every pooled
 * object in a slot, CustomizeListObject fills a pooled object with data entry itemId, and clicks
 * are mapped back to absolute data indexes. Each keeps its selection as an index into
 * m_DisplayData plus that entry's GUID, which GUIItemMall reads for descriptions and purchases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class GUIItemMall : Singleton<GUIItemMall>
{
    public SmartTextMesh m_DescText;

    // 指揮官晶片 動態資料隊列控制.
    public SpecialItemDynamicListController m_SpecialItemDynamicListController;

    /// <summary>
    /// Recycling list for goods slots; the selection starts at index 0 with GUID -1 until
    /// InitClickGUID or a click sets it.
    /// </summary>
    [Serializable]
    public class GoodsDynamicListController : DynamicListController
    {
        // 編輯器輸入.
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;

        // 紀錄按下哪個按鈕.
        public int m_NowClickDataIndex { get; private set; }
        public int m_NowClickDataGUID { get; private set; }

        // 裝載所有的客製化選項
        public List<cUI_ItemMallGoodsSlot> m_SlotList = new List<cUI_ItemMallGoodsSlot>();

        // 顯示用的道具
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();

        // 預設為0
        public GoodsDynamicListController()
        {
            m_NowClickDataIndex = 0;
            m_NowClickDataGUID = -1;
        }

        /// <summary>
        /// Takes the GUID of the entry at the stored index, resetting the index to 0 when the data
        /// shrank below it; empty data leaves the GUID unchanged.
        /// </summary>
        public void InitClickGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            //初始化時確認id是否存在
            if (m_NowClickDataIndex >= m_DisplayData.Count)
                m_NowClickDataIndex = 0;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickDataIndex];
            if (pItemMallTemplate == null)
                return;

            m_NowClickDataGUID = pItemMallTemplate.GetGUID();
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// After the base creates the pool, wraps every pooled object in a slot and hooks its
        /// click, so m_SlotList parallels the pool and is matched by root transform.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            for (int i = 0, icount = m_UnusedContentItems.Count; i < icount; ++i)
            {
                cUI_ItemMallGoodsSlot slot = new cUI_ItemMallGoodsSlot();
                slot.Init(m_UnusedContentItems[i].gameObject);
                slot.m_Base.OnClickUIItem += OnSlotButtonClick;

                m_SlotList.Add(slot);
            }
        }

        /// <summary>
        /// Runs when pooled object contentRoot is given data entry itemId; fills its slot and
        /// lights the select marker only for the selected index, so the marker follows the data as
        /// pooled objects are reused.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int findIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

            if (findIndex < 0)
                return;

            m_SlotList[findIndex].SetData(m_DisplayData[itemId]);

            m_SlotList[findIndex].m_SelectContent.SetActive(false);

            // 選取中的道具顯示選取外觀
            if (m_NowClickDataIndex != -1)
            {
                if (itemId == m_NowClickDataIndex)
                {
                    m_SlotList[findIndex].m_SelectContent.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Blanks the slot of a pooled object that no longer shows data.
        /// </summary>
        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);
            int findIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

            if (findIndex < 0)
                return;

            m_SlotList[findIndex].SetEmpty();
        }

        /// <summary>
        /// Same arrow rule as the strips in GUIItemMall.Update: both hidden when the content fits,
        /// the left one at Value 0 and the right one at 1.
        /// </summary>
        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();


            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);

            //判斷箭頭
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else
            {

                //判斷可捲動的上限
                if (m_ScrollableArea.Value <= 0)
                    m_Arrow_L.gameObject.SetActive(false);

                else if (m_ScrollableArea.Value >= 1)
                    m_Arrow_R.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Scroll value is (index + 1) / count; e.g. index 1 of 4 gives 0.5 and the last index
        /// gives 1.0.
        /// </summary>
        public void SetClickIndex(int index)
        {
            m_NowClickDataIndex = index;
            m_ScrollableArea.Value = (float)(index + 1) / m_DisplayData.Count;
        }


        // 請求更新 - Select Slot 外觀.
        void RefreshSelectContent()
        {
            // Moves the marker to the slot whose GUID matches the selected entry; if that entry is
            // not in a pooled slot, the markers are left as they are.
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            if (m_NowClickDataIndex >= m_DisplayData.Count)
                m_NowClickDataIndex = 0;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickDataIndex];
            if (pItemMallTemplate == null)
                return;

            int findIndex = m_SlotList.FindIndex(r => r.m_GUID.Equals(pItemMallTemplate.GetGUID()));

            if (findIndex < 0 || findIndex >= m_SlotList.Count)
                return;


            foreach (cUI_ItemMallGoodsSlot slot in m_SlotList)
            {
                slot.m_SelectContent.SetActive(false);
            }
            m_SlotList[findIndex].m_SelectContent.SetActive(true);
        }

        /// <summary>
        /// m_CachedContentItems lists the pooled objects in display order starting at data index
        /// m_FirstCachedItem, so the absolute index is that base plus the clicked object's
        /// position; e.g. base 6 and the third object give 8. Results outside the data are ignored;
        /// otherwise the GUID is stored, the marker updated and the shop's ScaleButton run.
        /// </summary>
        protected void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int relIndex = 0;
            int clickID = -1;

            foreach (Transform child in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(child))
                {
                    clickID = relIndex;
                    break;
                }
                ++relIndex;
            }
            m_NowClickDataIndex = m_FirstCachedItem + clickID;

            if (m_NowClickDataIndex < 0 || m_NowClickDataIndex >= m_DisplayData.Count)
                return;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickDataIndex];
            if (pItemMallTemplate == null)
                return;

            m_NowClickDataGUID = pItemMallTemplate.GetGUID();

            // 請求畫面更新 clickID
            RefreshSelectContent();

            Singleton<GUIItemMall>.instance.ScaleButton();
        }
    };


    /// <summary>
    /// Same recycling list for Protect entries with the selection in m_NowClickID and
    /// m_NowClickGUID; RefreshSlotAll assigns m_DisplayData, and the shop reads m_NowClickGUID for
    /// the description and the Protect buy flow.
    /// </summary>
    [Serializable]
    public class ProtectDynamicListController : DynamicListController
    {
        // 編輯器輸入.
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;

        // 紀錄按下哪個按鈕.
        public int m_NowClickID { get; private set; }
        public int m_NowClickGUID { get; private set; }

        // 裝載所有的客製化選項
        public List<cUI_ItemMallProtectSlot> m_SlotList = new List<cUI_ItemMallProtectSlot>();

        // 顯示用的道具
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();

        // 預設為0
        public ProtectDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickGUID = -1;
        }

        /// <summary>
        /// Same seeding rule as the goods controller: the index falls back to 0 when out of range,
        /// and empty data keeps the old GUID.
        /// </summary>
        public void InitClickGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            if (m_NowClickID >= m_DisplayData.Count)
                m_NowClickID = 0;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null)
                return;

            m_NowClickGUID = pItemMallTemplate.GetGUID();
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            for (int i = 0, icount = m_UnusedContentItems.Count; i < icount; ++i)
            {
                cUI_ItemMallProtectSlot slot = new cUI_ItemMallProtectSlot();
                slot.Init(m_UnusedContentItems[i].gameObject);
                slot.m_Base.OnClickUIItem += OnSlotButtonClick;

                m_SlotList.Add(slot);
            }
        }

        /// <summary>
        /// Fills the pooled slot for itemId and marks it only when it is the selected entry.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int findIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

            if (findIndex < 0)
                return;

            m_SlotList[findIndex].SetData(m_DisplayData[itemId]);

            m_SlotList[findIndex].m_SelectContent.SetActive(false);

            // 選取中的道具顯示選取外觀
            if (m_NowClickID != -1)
            {
                if (itemId == m_NowClickID)
                {
                    m_SlotList[findIndex].m_SelectContent.SetActive(true);
                }
            }
        }

        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int findIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

            if (findIndex < 0)
                return;

            m_SlotList[findIndex].SetEmpty();
        }

        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();


            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);

            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else
            {

                //判斷可捲動的上限
                if (m_ScrollableArea.Value <= 0)
                    m_Arrow_L.gameObject.SetActive(false);

                else if (m_ScrollableArea.Value >= 1)
                    m_Arrow_R.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Same scroll rule: (index + 1) / count.
        /// </summary>
        public void SetClickIndex(int index)
        {
            m_NowClickID = index;
            m_ScrollableArea.Value = (float)(index + 1) / m_DisplayData.Count;
        }

        // 請求更新 - Select Slot 外觀.
        void RefreshSelectContent()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            if (m_NowClickID >= m_DisplayData.Count)
                m_NowClickID = 0;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null)
                return;

            int findIndex = m_SlotList.FindIndex(r => r.m_GUID.Equals(pItemMallTemplate.GetGUID()));

            if (findIndex < 0 || findIndex >= m_SlotList.Count)
                return;


            foreach (cUI_ItemMallProtectSlot slot in m_SlotList)
            {
                slot.m_SelectContent.SetActive(false);
            }
            m_SlotList[findIndex].m_SelectContent.SetActive(true);
        }

        /// <summary>
        /// Maps the clicked pooled object to its absolute data index, stores the GUID, moves the
        /// marker and asks the shop to re-evaluate the buy button.
        /// </summary>
        protected void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int relIndex = 0;
            int clickID = -1;


            foreach (Transform child in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(child))
                {
                    clickID = relIndex;
                    break;
                }
                ++relIndex;
            }
            m_NowClickID = m_FirstCachedItem + clickID;

            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
                return;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null)
                return;

            m_NowClickGUID = pItemMallTemplate.GetGUID();

            // 請求畫面更新 clickID
            RefreshSelectContent();
            Singleton<GUIItemMall>.instance.ScaleButton();

        }
    };
    /// <summary>
    /// Inspector-assigned controller for the Protect tab; its scroll handler is attached in
    /// OnEnable.
    /// </summary>
    public ProtectDynamicListController m_ProtectDynamicListController;


    /// <summary>
    /// Same recycling pattern for IAP slots, with no SetClickIndex.
    /// </summary>
    [Serializable]
    public class IAPDynamicListController : DynamicListController
    {
        // 編輯器輸入.
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;
        // 紀錄按下哪個按鈕.
        public int m_NowClickID { get; private set; }
        public int m_NowClickGUID { get; private set; }

        // 裝載所有的客製化選項
        public List<cUI_ItemMallIAPSlot> m_SlotList = new List<cUI_ItemMallIAPSlot>();

        // 顯示用的道具
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();

        // 預設為0
        public IAPDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickGUID = -1;
        }

        public void InitClickGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            if (m_NowClickID >= m_DisplayData.Count)
                m_NowClickID = 0;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null)
                return;

            m_NowClickGUID = pItemMallTemplate.GetGUID();

        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            for (int i = 0, icount = m_UnusedContentItems.Count; i < icount; ++i)
            {
                cUI_ItemMallIAPSlot slot = new cUI_ItemMallIAPSlot();
                slot.Init(m_UnusedContentItems[i].gameObject);
                slot.m_Base.OnClickUIItem += OnSlotButtonClick;

                m_SlotList.Add(slot);
            }
        }

        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int findIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

            if (findIndex < 0)
                return;

            m_SlotList[findIndex].SetData(m_DisplayData[itemId]);

            m_SlotList[findIndex].m_SelectContent.SetActive(false);

            // 選取中的道具顯示選取外觀
            if (m_NowClickID != -1)
            {
                if (itemId == m_NowClickID)
                {
                    m_SlotList[findIndex].m_SelectContent.SetActive(true);
                }
            }
        }

        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int findIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

            if (findIndex < 0)
                return;

            m_SlotList[findIndex].SetEmpty();
        }

        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();


            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);

            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else
            {

                //判斷可捲動的上限
                if (m_ScrollableArea.Value <= 0)
                    m_Arrow_L.gameObject.SetActive(false);

                else if (m_ScrollableArea.Value >= 1)
                    m_Arrow_R.gameObject.SetActive(false);
            }

        }

        // 請求更新 - Select Slot 外觀.
        void RefreshSelectContent()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            if (m_NowClickID >= m_DisplayData.Count)
                m_NowClickID = 0;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null)
                return;

            int findIndex = m_SlotList.FindIndex(r => r.m_GUID.Equals(pItemMallTemplate.GetGUID()));

            if (findIndex < 0 || findIndex >= m_SlotList.Count)
                return;


            foreach (cUI_ItemMallIAPSlot slot in m_SlotList)
            {
                slot.m_SelectContent.SetActive(false);
            }
            m_SlotList[findIndex].m_SelectContent.SetActive(true);
        }

        /// <summary>
        /// Maps the click to an absolute index from m_FirstCachedItem, ignores results outside the
        /// data, then stores the GUID and triggers ScaleButton.
        /// </summary>
        protected void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int relIndex = 0;
            int clickID = -1;

            foreach (Transform child in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(child))
                {
                    clickID = relIndex;
                    break;
                }
                ++relIndex;
            }

            //實際元素的位置
            m_NowClickID = m_FirstCachedItem + clickID;

            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
                return;

            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];

            if (pItemMallTemplate == null)
                return;

            m_NowClickGUID = pItemMallTemplate.GetGUID();

            // 請求畫面更新 clickID
            RefreshSelectContent();
            Singleton<GUIItemMall>.instance.ScaleButton();
        }
    };


    // 依TopPriority由大到小排序
    public class TopPriorityComparer : IComparer<S_ItemMall_Tmp>
    {
        /// <summary>
        /// Orders by TopPriority from high to low by negating CompareTo; e.g. 5 against 2 yields
        /// -1, so 5 comes first. When either side is null the pair counts as equal.
        /// </summary>
        public int Compare(S_ItemMall_Tmp x, S_ItemMall_Tmp y)
        {
            int result = 0;
            if (x != null && x != null)
            {
                if (y != null && y != null)
                {
                    result = -x.TopPriority.CompareTo(y.TopPriority);
                }
            }
            return result;
        }
    }

}
