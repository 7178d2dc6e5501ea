/*
 * Binds a scrolling guild list to two guild lists held by the game's guild system: a default list
 * and a search-result list. InitGuildList must run before the list is drawn, because it takes both
 * list references and starts on the default one. The Switch methods only swap which reference is
 * shown. Callers then run UpdateListGraphics and RefreshAllListObject, which call back into
 * GetDisplayDataCount and CustomizeListObject for each visible slot.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GuildDynamicListController : DynamicListController
{
    public tk2dSprite m_ArrowTop;
    public tk2dSprite m_ArrowBottom;
    /// <summary>
    /// These hold the guild system's own list objects, not copies, so changes made there show up
    /// here on the next refresh.
    /// </summary>
    private List<S_GuildBaseData> m_DefaultGuildList;
    private List<S_GuildBaseData> m_SearchGuildResult;
    private List<S_GuildBaseData> m_GuildListToShow;

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);
        cUI_GuildListSlot slot = contentRoot.gameObject.GetComponent<cUI_GuildListSlot>();
        // itemId indexes the list currently selected for display, so it must stay below
        // GetDisplayDataCount.
        slot.SetData(m_GuildListToShow[itemId]);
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

        // When everything fits, both arrows hide; otherwise Value 0 means scrolled to the top
        // (hide the up arrow) and 1 means the bottom (hide the down arrow).
        if(m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_ArrowTop.gameObject.SetActive(false);
            m_ArrowBottom.gameObject.SetActive(false);
        }else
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
        // Returning 0 before InitGuildList has run lets the base class draw an empty list instead
        // of reading a null list.
        if (m_GuildListToShow == null)
        {
            return 0;
        }
        else
        {
            return m_GuildListToShow.Count;
        }
    }
    
    public void InitGuildList()
    {
        m_DefaultGuildList = Project2App.instance.m_GuildSystem.m_DefaultGuildList;
        m_SearchGuildResult = Project2App.instance.m_GuildSystem.m_SearchGuildResult;
        m_GuildListToShow = m_DefaultGuildList;
    }

    public void SwitchToDefaultGuildList()
    {
        // Switching compares references, so a second call while already on the target list does
        // nothing.
        if (m_GuildListToShow == m_SearchGuildResult)
        {
            m_GuildListToShow = m_DefaultGuildList;
        }
    }

    public void SwitchToSearchGuildList()
    {
        if (m_GuildListToShow == m_DefaultGuildList)
        {
            m_GuildListToShow = m_SearchGuildResult;
        }
    }
}
