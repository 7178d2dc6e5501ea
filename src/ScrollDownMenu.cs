/*
 * Drives a drop-down menu of strings. A button toggles a scrolling list controlled by
 * ScrollListDynamicListController. SetDataToShow must run before Start, because Start reads the
 * string list to size the background and list area. OnEnable and OnDisable tie the scroll area's
 * scroll event to the controller for as long as the menu is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollDownMenu : MonoBehaviour 
{
    public tk2dUIItem m_ShowListButton;
    public TextMesh m_SelectedText;
    public tk2dSlicedSprite m_ListBG;
    public ScrollListDynamicListController m_ScrollListDynamicListController;

    /// <summary>
    /// Most slots shown before the list needs scrolling; longer lists are capped at this many
    /// slots.
    /// </summary>
    public int m_MaxListAmount;
	private List<string> m_stringList;

    virtual protected void Awake()
    {
        m_ShowListButton.OnClickUIItem += this.OnShowMenueButtonClick;
    }

    // Use this for initialization
    void Start () 
	{
        float listHeight = 0;
        int showListSlotCount = m_stringList.Count;
        if(m_stringList.Count > m_MaxListAmount)
        {
            showListSlotCount = m_MaxListAmount;
        }
        // The background already fits one slot, so it grows by (slots - 1) slot heights. For
        // example, with 40-unit slots, 7 strings and a cap of 5, it grows by 40 × 4 = 160.
        listHeight = m_ScrollListDynamicListController.m_SlotRefObj.GetComponent<BoxCollider>().size.y * (showListSlotCount-1);
        Vector2 dim = m_ListBG.dimensions;
        dim.y += listHeight;
        m_ListBG.dimensions = dim;
        
        m_ScrollListDynamicListController.AdjustYPosition(listHeight);
        // The list starts hidden and only opens when the button is clicked.
        m_ScrollListDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		m_ScrollListDynamicListController.CreateListGraphics();
        m_ScrollListDynamicListController.UpdateListGraphics();
        m_ScrollListDynamicListController.RefreshAllListObject();
    }
    void OnEnable()
    {
        m_ScrollListDynamicListController.m_ScrollableArea.OnScroll += m_ScrollListDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        // Unity's overloaded bool test skips the unsubscribe when the scroll area has already been
        // destroyed, as can happen during teardown.
        if (m_ScrollListDynamicListController.m_ScrollableArea)
        {
            m_ScrollListDynamicListController.m_ScrollableArea.OnScroll -= m_ScrollListDynamicListController.OnScroll;
        }
    }

    public void SetDataToShow(List<string> stringList)
    {
        m_stringList = stringList;
        m_ScrollListDynamicListController.SetListToShow(stringList);  
    }

    public void ShowList(bool ifShowList)
    {
        if (ifShowList)
        {
            m_ScrollListDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
        }
        else
        {
            m_ScrollListDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        }
    }

    public void SetSelectedText(int index)
    {
        // index is a position in the list passed to SetDataToShow, so it must be within that
        // list's range.
        m_SelectedText.text = m_stringList[index];
    }

    void OnShowMenueButtonClick(tk2dUIItem uiItem)
    {
        if (m_ScrollListDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
        {
            ShowList(false);
        }
        else
        {
            ShowList(true);
        }
    }
    
}
