/*
 * Feeds the country list: it keeps the country codes in display order and fills each row from
 * them. It also shows the scroll arrows only when more content lies in that direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CountryListController : DynamicListController
{
    public tk2dSprite m_ArrowTop;
    public tk2dSprite m_ArrowBottom;
    
    /// <summary>
    /// Row itemId shows the code at that position, in the dictionary's key order.
    /// </summary>
    private List<string> m_DisplayData = new List<string>();

    private CountryChooseMenu m_CountryMenu;
    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);
        contentRoot.gameObject.GetComponent<CountryInfoSlot>().SetData(m_DisplayData[itemId], m_CountryMenu);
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
        // When all content fits, there is nothing to scroll, so both arrows are hidden.
        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_ArrowTop.gameObject.SetActive(false);
            m_ArrowBottom.gameObject.SetActive(false);
            return;
        }
        // A value of 0 is the top of the scroll range, so the up arrow is hidden, and 1 is the
        // bottom.
        if (m_ScrollableArea.Value <= 0.0f)
        {
            m_ArrowTop.gameObject.SetActive(false);
            return;
        }
        if (m_ScrollableArea.Value >= 1.0f)
        {
            m_ArrowBottom.gameObject.SetActive(false);
            return;
        }
    }

    public override int GetDisplayDataCount()
    {
        return m_DisplayData.Count;
    }

    public void SetData(CountryChooseMenu countryMenu, Dictionary<string, string> allCountryData)
    {
        m_CountryMenu = countryMenu;
        foreach (string str in allCountryData.Keys)
        {
            // Keys are appended to any codes already present.
            m_DisplayData.Add(str);
        }
    }
}
