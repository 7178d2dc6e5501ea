/*
 * Recycling scroll list for mercenary slots that tracks which display-data index the player
 * clicked and highlights that entry. GUIMercenaryListMenu fills m_DisplayData and calls
 * UpdateListGraphics and RefreshAllListObject; CustomizeListObject then binds data to a slot and
 * restores the highlight on whichever recycled slot now shows the clicked index. Clicks, drags and
 * drops on a slot button are mapped back to a display index from m_FirstCachedItem plus the slot's
 * position among the cached items. Clicks update the selection and pulse the menu's add button,
 * and drags hand the mercenary to GUIExchangeInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;

[System.Serializable]
public class MercenaryListDynamicListController : DynamicListController
{
    /// <summary>
    /// Index into m_DisplayData of the last clicked entry; -1 means nothing is selected.
    /// </summary>
    public int m_NowClickID
    {
        get;
        private set;
    }

    /// <summary>
    /// Role DB id of the clicked entry, kept alongside the index so a slot can be found by
    /// mercenary.
    /// </summary>
    public int m_NowClickRoleDBID
    {
        get;
        private set;
    }

    public List<cUI_GuildMercenaryListSlot> m_SlotList = new List<cUI_GuildMercenaryListSlot>();
    public List<MercenaryData> m_DisplayData = new List<MercenaryData>();
    List<int> m_TipCitizenList = new List<int>();
    public tk2dSprite m_Arrow_L;
    public tk2dSprite m_Arrow_R;

    public MercenaryListDynamicListController()
    {
        m_NowClickID = -1;
        m_NowClickRoleDBID = -1;
    }

    

    /// <summary>
    /// Re-derives m_NowClickRoleDBID from the stored index and does nothing when there is no data
    /// or no selection; an index past the end of the list falls back to entry 0.
    /// </summary>
    public void InitCitizenGUID()
    {
        if (m_DisplayData == null || m_DisplayData.Count == 0)
            return;

        if (m_NowClickID < 0)
            return;

        if (m_NowClickID >= m_DisplayData.Count)
            m_NowClickID = 0;

        MercenaryData pMercenaryData = m_DisplayData[m_NowClickID];

        if (pMercenaryData == null)
            return;

        m_NowClickRoleDBID = pMercenaryData.roleDBID;
    }

    #region scroll
    public override int GetDisplayDataCount()
    {
        return m_DisplayData.Count;
    }
    
    public override void CreateListGraphics()
    {
        base.CreateListGraphics();
        // Each pooled slot gets its button handlers wired and is kept in m_SlotList, which
        // UnselectAll and the highlight lookups search.
        foreach (Transform prefabObject in m_UnusedContentItems)
        {
            cUI_GuildMercenaryListSlot itemObj = prefabObject.GetComponent<cUI_GuildMercenaryListSlot>();
            itemObj.m_ItemButton.OnClickUIItem += OnSlotButtonClick;
            itemObj.m_ItemButton.OnDragUIItem += OnSlotButtonDrag;
            itemObj.m_ItemButton.OnDropUIItem += OnSlotButtonDrop;
            m_SlotList.Add(itemObj);
        }
    }

    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();

        // Both arrows show by default. Both hide when all content fits; otherwise only the left
        // hides at scroll start (Value <= 0) and only the right hides at the end (>= 1).
        m_Arrow_L.gameObject.SetActive(true);
        m_Arrow_R.gameObject.SetActive(true);

        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_Arrow_L.gameObject.SetActive(false);
            m_Arrow_R.gameObject.SetActive(false);
        }
        else if(m_ScrollableArea.Value <= 0.0f)
        {
            m_Arrow_L.gameObject.SetActive(false);
        }
        else if(m_ScrollableArea.Value >= 1.0f)
        {
            m_Arrow_R.gameObject.SetActive(false);
        }
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);
        
        cUI_GuildMercenaryListSlot pContentSlot = contentRoot.gameObject.GetComponent<cUI_GuildMercenaryListSlot>();
        pContentSlot.SetData(m_DisplayData[itemId]);

        // Slots are recycled, so this slot's highlight is cleared first and only the slot now holding
        // the clicked index gets it back.
        pContentSlot.m_SelectContent.SetActive(false);
        if (m_NowClickID != -1)
        {
            int contentIndex = m_SlotList.FindIndex(r => r.transform.Equals(contentRoot));

            if (itemId == m_NowClickID)
            {
                if (contentIndex >= 0)
                {
                    m_SlotList[contentIndex].m_SelectContent.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Recycled slots are left as they are; CustomizeListObject overwrites their data and highlight
    /// when they are reused.
    /// </summary>
    protected override void ClearListObject(Transform contentRoot)
    {
    }

    public void UnselectAll()
    {
        foreach(cUI_GuildMercenaryListSlot item in m_SlotList)
        {
            item.m_SelectContent.SetActive(false);
        }
    }

    public void RefreshSelectContent()
    {
        if (m_DisplayData == null || m_DisplayData.Count == 0)
            return;

        if (m_NowClickID >= m_DisplayData.Count)
            m_NowClickID = 0;

        MercenaryData pMercenaryData = m_DisplayData[m_NowClickID];
        if (pMercenaryData == null)
            return;


        // The slot is matched by role DB id rather than by position, so the highlight lands on
        // whichever recycled slot shows that mercenary; if none does, the current highlight is
        // kept.
        int contentIndex = m_SlotList.FindIndex(r => r.m_roleDBID.Equals(pMercenaryData.roleDBID));

        if (contentIndex < 0 || contentIndex >= m_SlotList.Count)
            return;

        UnselectAll();
        m_SlotList[contentIndex].m_SelectContent.SetActive(true);
    }


    void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        int contentIndex = 0;
        int cacheId = -1;
        // Finds which cached content item contains the clicked button; e.g. m_FirstCachedItem 5
        // and a hit on the third cached item (cacheId 2) gives display index 7.
        foreach (var uiContent in m_CachedContentItems)
        {
            if (uiItem.transform.IsChildOf(uiContent))
            {
                cacheId = contentIndex;
                break;
            }
            ++contentIndex;
        }

        m_NowClickID = m_FirstCachedItem + cacheId;
        if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            return;

        MercenaryData pMercenaryData = m_DisplayData[m_NowClickID];
        if (pMercenaryData == null)
            return;

        m_NowClickRoleDBID = pMercenaryData.roleDBID;

        RefreshSelectContent();

        // The add button pulse runs only when that button is active in the hierarchy.
        GUIMercenaryListMenu pCharacterMenu = Singleton<GUIMercenaryListMenu>.instance;
        if (pCharacterMenu.m_AddButton.gameObject.activeInHierarchy)
        {
            pCharacterMenu.ScalemAddButton();
        }
    }

    void OnSlotButtonDrag(tk2dUIItem uiItem)
    {
        int contentIndex = 0;
        int cacheId = -1;
        foreach (var uiContent in m_CachedContentItems)
        {
            if (uiItem.transform.IsChildOf(uiContent))
            {
                cacheId = contentIndex;
                break;
            }
            ++contentIndex;
        }

        int nowSlotID = m_FirstCachedItem + cacheId;
        if (nowSlotID < 0 || nowSlotID >= m_DisplayData.Count)
            return;

        MercenaryData pMercenaryData = m_DisplayData[nowSlotID];
        if (pMercenaryData == null)
            return;

        // The exchange record carries the source type, the mercenary's role DB id and its display
        // index as m_SlotID.
        S_ExchangeData ExData = new S_ExchangeData();
        ExData.m_From_type = ENUM_EXCHANGE_TYPE.MERCENARY_LIST;
        ExData.m_RoleDBID = pMercenaryData.roleDBID;
        ExData.m_SlotID = nowSlotID;

        if (Singleton<GUIExchangeInfo>.instance != null)
            Singleton<GUIExchangeInfo>.instance.Drag(ExData);
    }

    void OnSlotButtonDrop(tk2dUIItem uiItem)
    {
        // Drop is forwarded only while a drag is in progress, that is, while the exchange source
        // type is not NONE.
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
            return;

        Singleton<GUIExchangeInfo>.instance.Drop();
    }

    #endregion scroll

    /// <summary>
    /// Returns -1 when nothing is clicked, which OnAddButtonClick treats as no mercenary to hire.
    /// </summary>
    public int GetNowClickMercenaryRoleDBID()
    {
        int roleDBID = -1;

        if (m_NowClickID != -1)
        {
            roleDBID = m_DisplayData[m_NowClickID].roleDBID;
        }
        return roleDBID;
    }

}
