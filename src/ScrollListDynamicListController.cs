/*
 * Drives the scrolling list behind the drop-down menu, used here to pick the language.
 * m_NowClickID holds the selected data index. It starts from GUIOption's current language, and
 * SetListToShow clamps it to the data range. Clicking a slot moves the highlight, writes the index
 * back to GUIOption.LanguageType, and closes the menu. The list's index order must therefore match
 * ENUM_LanguageType. AdjustYPosition grows the visible area by the same amount ScrollDownMenu adds
 * to its background.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ScrollListDynamicListController : DynamicListController
{
    public tk2dSprite m_ArrowTop;
    public tk2dSprite m_ArrowBottom;
    public tk2dUIMask m_MaskButtom;
    public tk2dSlicedSprite m_ScrollBarBG;
    public int m_NowClickID { get; private set; }
    private List<string> m_DataToShow;
    public void InitNowClickID()
    {
        // Casts the language enum to int, so the enum's numeric value doubles as the row index.
        m_NowClickID = (int)Singleton<GUIOption>.instance.LanguageType;
    }

    public void SetListToShow(List<string> list)
    {
        m_DataToShow = list;
        // An empty list gets -1, so no row matches the selection.
        if(m_DataToShow.Count == 0)
        {
            m_NowClickID = -1;
            return;
        }
        // An index out of range falls back to the first row. For example, a stored ID of 5 with 3
        // entries becomes 0.
        if(m_NowClickID < 0 || m_NowClickID >= m_DataToShow.Count)
        {
            m_NowClickID = 0;
        }
    }
    public override void CreateListGraphics()
    {
        base.CreateListGraphics();
        // Each pooled slot gets the click handler once, here, and starts with no highlight.
        foreach (Transform slot in m_UnusedContentItems)
        {
            cUI_ScrollDownMenuSlot slotScript = slot.GetComponent<cUI_ScrollDownMenuSlot>();
            slotScript.SetSelected(false);
            slotScript.m_BG_Button.OnClickUIItem += OnClickSlot;
        }


        Vector3 slotSize = m_SlotRefObj.GetComponent<BoxCollider>().size;
    }
    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);
        cUI_ScrollDownMenuSlot slotScript = contentRoot.gameObject.GetComponent<cUI_ScrollDownMenuSlot>();
        slotScript.SetData(m_DataToShow[itemId]);
        // Slots are reused while scrolling, so the highlight is set or cleared each time to match
        // the row the slot now shows.
        if (itemId == m_NowClickID)
        {
            slotScript.SetSelected(true);
        }
        else
        {
            slotScript.SetSelected(false);
        }
    }
    protected override void ClearListObject(Transform contentRoot)
    {
        base.ClearListObject(contentRoot);
    }
    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();
        m_ArrowTop.gameObject.SetActive(true);
        m_ArrowBottom.gameObject.SetActive(true);

        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_ArrowTop.gameObject.SetActive(false);
            m_ArrowBottom.gameObject.SetActive(false);
        }
        else
        {
            if (m_ScrollableArea.Value <= 0)
            {
                m_ArrowTop.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1)
            {
                m_ArrowBottom.gameObject.SetActive(false);
            }
        }
    }

    public override int GetDisplayDataCount()
    {
        // Needs SetListToShow to have run first, because m_DataToShow has no other assignment.
        return m_DataToShow.Count;
    }

    public void OnClickSlot(tk2dUIItem uiItem)
    {
        //set unclick
        foreach (Transform slot in m_CachedContentItems)
        {
            cUI_ScrollDownMenuSlot slotScript = slot.GetComponent<cUI_ScrollDownMenuSlot>();
            slotScript.SetSelected(false);
        }
        // Finds which cached slot contains the clicked button by checking whether the button is a
        // child of that slot's transform.
        int nowIndex = m_CachedContentItems.FindIndex((x) => uiItem.transform.IsChildOf(x));
        m_CachedContentItems[nowIndex].GetComponent<cUI_ScrollDownMenuSlot>().SetSelected(true);

        // Turns the slot position into a data index. For example, with m_FirstCachedItem 4 and the
        // click in cached slot 2, the selected row is 6.
        m_NowClickID = m_FirstCachedItem + nowIndex;
        Singleton<GUIOption>.instance.LanguageType = (ENUM_LanguageType)m_NowClickID;
        Singleton<GUIOption>.instance.m_LanguageScrollDownMenu.ShowList(false);
    }

    public void AdjustYPosition(float adjustY)
    {
        // Moves the bottom arrow and bottom mask down by adjustY. It also adds adjustY to the
        // scroll bar background's x dimension and to both the visible length and the collider
        // height, so the area matches the taller background.
        Vector3 pos = m_ArrowBottom.transform.localPosition;
        pos.y -= adjustY;
        m_ArrowBottom.transform.localPosition = pos;

        pos = m_MaskButtom.transform.localPosition;
        pos.y -= adjustY;
        m_MaskButtom.transform.localPosition = pos;

        Vector2 dim = m_ScrollBarBG.dimensions;
        dim.x += adjustY;
        m_ScrollBarBG.dimensions = dim;

        m_ScrollableArea.VisibleAreaLength += adjustY;
        Vector3 size = m_ScrollableArea.GetComponent<BoxCollider>().size;
        size.y += adjustY;
        m_ScrollableArea.GetComponent<BoxCollider>().size = size;
    }
}
