/*
 * Drives a scrolling list of special item-mall items on top of DynamicListController.
 * InitDisplayData builds m_DisplayData2 from two template id ranges, and CreateListGraphics wires
 * a click handler into each slot it creates. The base class then calls CustomizeListObject to bind
 * data to whichever slot shows a given index. m_NowClickID is the selected position in
 * m_DisplayData2, and m_NowClickGUID is that entry's template GUID. Clicks and SetClickIndex
 * change the selection, and GetDescription and GetCitizenChipChangeCount read the selected entry,
 * so they need a non-empty list with an index in range.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Carries an optional name, which is an empty string when the parameterless constructor is used.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class PrefabAttribute : Attribute
{
    private string _name;

    public string Name
    {
        get { return _name; }
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    public PrefabAttribute()
    {
        _name = "";
    }

    public PrefabAttribute(string name)
    {
        _name = name;
    }
}

/// <summary>
/// Plain data holders with public fields and no behaviour.
/// </summary>
public class PosData
{
    public int m_Pos;
    public string m_Data ;
}

public class ItemMallSpecialItemData
{
    public int m_Type;
    public string m_Name;
    public string m_Description;
}

[System.Serializable]
public class SpecialItemDynamicListController : DynamicListController
{

    /// <summary>
    /// Starts at 0, the first entry, while m_NowClickGUID starts at -1 until a GUID has been read
    /// from the data.
    /// </summary>
    public int m_NowClickID { get; private set; }
    public int m_NowClickGUID { get; private set; }
    public tk2dSprite m_Arrow_L;
    public tk2dSprite m_Arrow_R;

    public List<cUI_ItemMallSpecialItemSlot> m_SlotList = new List<cUI_ItemMallSpecialItemSlot>();
    public List<S_ItemMall_Tmp> m_DisplayData2 = new List<S_ItemMall_Tmp>();

    public SpecialItemDynamicListController()
    {
        m_NowClickID = 0;
        m_NowClickGUID = -1;
    }

    /// <summary>
    /// An out-of-range index is reset to 0 before the GUID is read, and nothing changes when the
    /// list is empty.
    /// </summary>
    public void InitClickGUID()
    {
        if (m_DisplayData2 == null || m_DisplayData2.Count == 0)
            return;

        if (m_NowClickID >= m_DisplayData2.Count)
            m_NowClickID = 0;

        S_ItemMall_Tmp data = m_DisplayData2[m_NowClickID];
        
        if (data == null)
            return;
        
        m_NowClickGUID = data.GetGUID();
    }

    /// <summary>
    /// The 13990–13999 templates are added whenever Show is non-zero. The 14000–14999 templates
    /// also need the player's role to hold at least one item whose DB id equals the template's
    /// GUID.
    /// </summary>
    public void InitDisplayData()
    {
        m_DisplayData2.Clear();

        // 公民晶片 13990 - 13999
        for( int i = 13990; i <= 13999; i++ )
        {
            S_ItemMall_Tmp _templet = GameDataDB.ItemMallDB.GetData(i);
            if (_templet != null && _templet.Show != 0)
                m_DisplayData2.Add(_templet);
        }

        // 房屋升級道具 14000 - 14999
        for( int i = 14000; i <= 14999; i++ )
        {
            S_ItemMall_Tmp _templet = GameDataDB.ItemMallDB.GetData(i);
            if( _templet != null && _templet.Show != 0 )
            {
                int count = 0;
                S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(_templet.GetGUID());
                if( itemData != null )
                    count += itemData.count;

                if( count > 0 )
                    m_DisplayData2.Add(_templet);
            }
        }
        
    }

    public override int GetDisplayDataCount()
    {
        return m_DisplayData2.Count;
    }

    /// <summary>
    /// Each content item the base class creates gets OnSlotButtonClick hooked to its button, and
    /// m_SlotList keeps the slots in that order.
    /// </summary>
    public override void CreateListGraphics()
    {
        base.CreateListGraphics();

        int index = 0;

        foreach (Transform tran in m_UnusedContentItems)
        {
            cUI_ItemMallSpecialItemSlot slot = tran.GetComponent<cUI_ItemMallSpecialItemSlot>();
            slot.m_ItemButton.OnClickUIItem += OnSlotButtonClick;
            m_SlotList.Add(slot);
            index++;
        }
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);

        // The slot is found by matching its transform, because contentRoot says which pooled
        // object is being reused for itemId.
        int index = m_SlotList.FindIndex(
                    delegate(cUI_ItemMallSpecialItemSlot r) { return r.transform.Equals(contentRoot); });
        if (index < 0)
            return;

        m_SlotList[index].SetData(m_DisplayData2[itemId]);
        m_SlotList[index].m_SelectContent.SetActive(false);

        // Only the row at the selected index is highlighted; every other row has its highlight
        // turned off just above.
        if (m_NowClickID != -1 && itemId == m_NowClickID )
            m_SlotList[index].m_SelectContent.SetActive(true);
    }

    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();

        m_Arrow_L.gameObject.SetActive(true);
        m_Arrow_R.gameObject.SetActive(true);

        // Both arrows are hidden when the content fits. Otherwise the left arrow is hidden at the
        // start (Value 0 or less) and the right arrow at the end (Value 1 or more).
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
            }
            else if (m_ScrollableArea.Value >= 1)
            {
                m_Arrow_R.gameObject.SetActive(false);
            }
        }
    }

    public void SetClickIndex( int index )
    {
        m_NowClickID = index;
        // The scroll position is set to (index + 1) / count; for example, index 2 of 5 entries
        // gives 3/5 = 0.6.
        m_ScrollableArea.Value = (float)(index + 1) / (float)m_DisplayData2.Count ;

    }

    private void RefreshSelectContent()
    {
        if (m_DisplayData2 == null || m_DisplayData2.Count == 0)
            return;

        if (m_NowClickID >= m_DisplayData2.Count)
            m_NowClickID = 0;

        S_ItemMall_Tmp itemData = m_DisplayData2[m_NowClickID];
        if (itemData == null )
        {
            WelriNia.DebugErrorLogForUnityEditor("RefreshSelectContent - Get data error!");
            return;
        }
            

        // The slot is matched by GUID rather than by position, because slots are pooled and their
        // order does not follow data indices.
        int slot_index = m_SlotList.FindIndex(
                    delegate(cUI_ItemMallSpecialItemSlot r) { return r.m_GUID.Equals(itemData.GetGUID()); });
        if (slot_index < 0 || slot_index >= m_SlotList.Count )
        {
            WelriNia.DebugErrorLogForUnityEditor("RefreshSelectContent - Can't find slot");
            return;
        }

        // Every highlight is cleared before the matching one is set, so only one slot appears
        // selected.
        foreach (cUI_ItemMallSpecialItemSlot slot in m_SlotList)
        {
            slot.m_SelectContent.SetActive(false);
        }
        m_SlotList[slot_index].m_SelectContent.SetActive(true);

        m_NowClickGUID = itemData.GetGUID();
    }


    protected void OnSlotButtonClick( tk2dUIItem uiItem )
    {
        int cachedVisibleIndex = 0;
        int visibleIndex = -1;
        // The clicked item's position among the cached content items, plus m_FirstCachedItem,
        // gives its index in m_DisplayData2; for example, the third cached item with a first
        // cached item of 4 gives 6.
        foreach (Transform t in m_CachedContentItems)
        {
            if (uiItem.transform.IsChildOf(t))
            {
                visibleIndex = cachedVisibleIndex;
                break;
            }

            cachedVisibleIndex += 1;
        }

        m_NowClickID = m_FirstCachedItem + visibleIndex;
        RefreshSelectContent();
        Singleton<GUIItemMall>.instance.ScaleButton();
    }
    
    public string GetDescription()
    {
        return m_DisplayData2[m_NowClickID].Note_CH;
    }

    public int GetCitizenChipChangeCount()
    {
        S_ItemMall_Tmp _itemMallInfo = m_DisplayData2[m_NowClickID];
        int guid = _itemMallInfo.GetGUID();
        int _fixCount = 0;

        // Only an entry whose GUID lies in 14000–14999 gets a count from the template; any other
        // entry returns 0.
        if (guid >= 14000 && guid <= 14999)
        {
            _fixCount = WelriNia.GetCitizenChipCanChangeAmountByTemplate(_itemMallInfo);
        }

        return _fixCount;
    }
}
