/*
 * Shows a pop-up command menu for a guild member entry. Show compares the viewer's title with the
 * member's and checks guild membership to pick a command set, and shows nothing when the member is
 * the player. ShowByType then activates the frame, stacks the chosen buttons centred on 0, grows
 * the frame to fit, places it at the given point pushed back inside the screen, and scales it in
 * from half size. IfClickOnButton lets the caller test a screen point against the visible buttons,
 * and every button handler only hides the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GUIGuildMemberCommand : MonoBehaviour
{
    public tk2dSlicedSprite m_FrameSprite;
    public tk2dSprite m_arrow;
    /// <summary>
    /// Buttons visible for the current command set, in top-to-bottom order. SetButtons rebuilds the
    /// list, and the frame sizing and click tests read it.
    /// </summary>
    List<tk2dUIItem> m_Buttons = new List<tk2dUIItem>();
    public tk2dUIItem m_VisitButton;
    public tk2dUIItem m_KickOutButton;
    public tk2dUIItem m_PromoteButton;
    public tk2dUIItem m_DemoteButton;
    public tk2dUIItem m_PracticeButton;
    /// <summary>
    /// Space between stacked buttons, in the same units as the button height.
    /// </summary>
    public int m_GapSize;
    public float m_DefaultArrowX,m_DefaultArrowY;

    /// <summary>
    /// Frame height for a single button; each extra button adds its height plus one gap.
    /// </summary>
    public float m_FrameOriginalY;
    float m_ButtonSizeY; 

    DateTime m_CDTime;

    S_GuildMemberData m_MemberData;

    public Action m_VisitCallback;
    void Awake()
    {
        m_VisitButton.OnClickUIItem += OnVisitButtonClick;
        m_KickOutButton.OnClickUIItem += OnKickOutButtonClick;
        m_PromoteButton.OnClickUIItem += OnPromoteButtonClick;
        m_DemoteButton.OnClickUIItem += OnDemoteButtonClick;
        m_PracticeButton.OnClickUIItem += OnPracticeButtonClick;
        m_CDTime = DateTime.UtcNow;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Relies on the title enum's order: Member is lowest and Chief highest. A viewer outside the
    /// member's guild gets visit only. A plain member, or a viewer not ranked above the target,
    /// gets visit and practice. Elders and chiefs get kick and rank commands for lower titles. A
    /// higher title other than Elder or Chief leaves the default NOT_MEMBER.
    /// </summary>
    public void Show(Enum_MemberTitle myTitle,S_GuildMemberData memberData,Vector3 pos)
    {
        m_MemberData = memberData;
        ENU_GUILD_MEMBER_COMMAND cmdType = ENU_GUILD_MEMBER_COMMAND.NOT_MEMBER;
        if(Project2App.instance.m_GuildSystem.GetGuildDBIDByRoleDBID(memberData.roleDBID) != Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID)
        {
            cmdType = ENU_GUILD_MEMBER_COMMAND.NOT_MEMBER;
        }
        else if( myTitle <= Enum_MemberTitle.Enum_MemberTitle_Member || myTitle <= memberData.title)
        {
            cmdType = ENU_GUILD_MEMBER_COMMAND.SAME_TITLE;
        }
        else if(myTitle == Enum_MemberTitle.Enum_MemberTitle_Elder)
        {
            cmdType = ENU_GUILD_MEMBER_COMMAND.ELDER_TO_MEMBER;
        }
        else if(myTitle == Enum_MemberTitle.Enum_MemberTitle_Chief)
        {
            if( memberData.title == Enum_MemberTitle.Enum_MemberTitle_Member)
            {
                cmdType = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_MEMBER;
            }
            else
            {
                cmdType = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_ELDER;
            }
        }

        // The player's own entry opens no menu, although m_MemberData has already been stored.
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == memberData.roleDBID)
        {
            return;
        }

        ShowByType(cmdType,pos);
    }

    public void ShowByType(ENU_GUILD_MEMBER_COMMAND type,Vector3 pos)
    {
        m_FrameSprite.gameObject.SetActive(true);
        SetButtons(type);
        UpdateFrameSize();
        UpdatePosition(pos);

        // Starts at half scale and grows to full over 0.1 s.
        m_FrameSprite.transform.localScale = new Vector3(0.5f,0.5f,1);
        DG.Tweening.ShortcutExtensions.DOScale(m_FrameSprite.transform,new Vector3(1,1,1),0.1f);
    }

    void SetButtons(ENU_GUILD_MEMBER_COMMAND type)
    {
        // Reset
        m_VisitButton.gameObject.SetActive(false);
        m_KickOutButton.gameObject.SetActive(false);
        m_PromoteButton.gameObject.SetActive(false);
        m_DemoteButton.gameObject.SetActive(false);
        m_PracticeButton.gameObject.SetActive(false);
        m_Buttons.Clear();
        // Set Button State
        switch(type)
        {
            case ENU_GUILD_MEMBER_COMMAND.NOT_MEMBER:

                m_Buttons.Add(m_VisitButton);
                break;
            case ENU_GUILD_MEMBER_COMMAND.SAME_TITLE:
                m_Buttons.Add(m_VisitButton);
                m_Buttons.Add(m_PracticeButton);
                break;
            case ENU_GUILD_MEMBER_COMMAND.ELDER_TO_MEMBER:
                m_Buttons.Add(m_VisitButton);
                m_Buttons.Add(m_PracticeButton);
                m_Buttons.Add(m_KickOutButton);
                break;
            case ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_MEMBER:
                m_Buttons.Add(m_VisitButton);
                m_Buttons.Add(m_PromoteButton);
                m_Buttons.Add(m_PracticeButton);
                m_Buttons.Add(m_KickOutButton);
                break;
            case ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_ELDER:
                m_Buttons.Add(m_VisitButton);
                m_Buttons.Add(m_PromoteButton);
                m_Buttons.Add(m_DemoteButton);
                m_Buttons.Add(m_PracticeButton);
                m_Buttons.Add(m_KickOutButton);
                break;
        }

        // Set Button Positon
        tk2dSprite buttonSprite = m_VisitButton.transform.Find(@"ButtonGraphic").GetComponent<tk2dSprite>();
        // The height is measured once on the visit button's graphic, truncated to an integer, and
        // used for every button.
        m_ButtonSizeY = (int)buttonSprite.GetComponent<Renderer>().bounds.size.y;
        int buttonCount = m_Buttons.Count;
        int gapCount = buttonCount - 1;
        // Gives the top button's y so the stack is centred on 0. For example, 3 buttons of height
        // 40 with gap 10 give 40*1 + 10*1 = 50, and the loop then places them at 50, 0 and -50.
        float extremePosition = m_ButtonSizeY * ((buttonCount - 1) / 2.0f) + m_GapSize * (gapCount / 2.0f);
        for(int i = 0 ; i < buttonCount ; i++)
        {
            Component button = m_Buttons[i];
            button.gameObject.SetActive(true);
            Vector3 position = button.transform.localPosition;
            position.y = extremePosition - m_ButtonSizeY * (i) - m_GapSize * (i);
            button.transform.localPosition = position;
        }
    }

    void UpdateFrameSize()
    {
        Vector2 size = m_FrameSprite.dimensions;
        // For example, an original height of 60 with 3 buttons, height 40 and gap 10, gives 60 +
        // 2*50 = 160.
        size.y = m_FrameOriginalY + (m_Buttons.Count - 1) * (m_ButtonSizeY + m_GapSize);
        m_FrameSprite.dimensions = size;
    }

    void UpdatePosition(Vector3 pos)
    {
        // Keeps the frame's current depth and takes only x and y from the target.
        pos.z = m_FrameSprite.transform.position.z;
        m_FrameSprite.transform.position = pos;
        RecalculatePos(pos);
    }

    //計算frame經過螢幕調整後的位置
    public void RecalculatePos(Vector3 pos)
    {
        // Compares the renderer's world bounds directly with the screen's pixel size. The arrow is
        // reset to its defaults on each call, and any overflow moves the frame back by that amount
        // while the arrow's local offset moves the opposite way. For example, max.x 1030 on a
        // 1024-wide screen moves the frame 6 left and the arrow 6 right; min.x -8 moves the frame
        // 8 right and the arrow 8 left.
        Bounds bounds = m_FrameSprite.GetComponent<Renderer>().bounds;
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        float changed;
        Vector3 framePos = new Vector3(pos.x,pos.y,pos.z);
        Vector3 arrowPos = m_arrow.transform.localPosition;
        arrowPos.x = m_DefaultArrowX;
        arrowPos.y = m_DefaultArrowY;
        if(bounds.max.x > screenWidth || bounds.min.x < 0)
        {
            if(bounds.max.x > screenWidth)
            {
                changed = bounds.max.x - screenWidth;
                framePos.x -= changed;
                arrowPos.x += changed;
            }
            else
            {
                framePos.x -= bounds.min.x;
                arrowPos.x += bounds.min.x;
            }
        }

        if(bounds.max.y > screenHeight || bounds.min.y < 0)
        {
            if(bounds.max.y > screenHeight)
            {
                changed = bounds.max.y - screenHeight;
                framePos.y -= changed;
                arrowPos.y += changed;
            }
            else
            {
                framePos.y -= bounds.min.y;
                arrowPos.y += bounds.min.y;
            }
        }

        m_FrameSprite.transform.position = framePos;
        m_arrow.transform.localPosition = arrowPos;
    }

    public bool IfClickOnButton(Vector3 mousePosition)
    {
        // Casts from the GUI camera and returns true if any button in m_Buttons has its
        // BoxCollider hit. Hidden buttons are not in the list and so never count.
        Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(mousePosition);
        RaycastHit hit;
        bool result = false;
        for(int i = 0 ; i < m_Buttons.Count ; i++)
        {
            if(m_Buttons[i].GetComponent<BoxCollider>().Raycast(ray,out hit,float.PositiveInfinity))
            {
                result = true;
            }
        }
        return result;
    }

    public bool  GetShow()
    {
        return m_FrameSprite.gameObject.activeInHierarchy;
    }

    public void SetHide()
    {
        m_FrameSprite.gameObject.SetActive(false);
        // Stops the pop-in tween without completing it; the next ShowByType resets the scale to
        // 0.5 anyway.
        DG.Tweening.ShortcutExtensions.DOKill(m_FrameSprite.transform,false);
    }

    public void OnVisitButtonClick(tk2dUIItem uiItem)
    {
        SetHide();
    }

    public void OnKickOutButtonClick(tk2dUIItem uiItem)
    {
        SetHide();
    }

    public void OnPromoteButtonClick(tk2dUIItem uiItem)
    {
        SetHide();
    }

    public void OnDemoteButtonClick(tk2dUIItem uiItem)
    {
        SetHide();
    }

    public void OnPracticeButtonClick(tk2dUIItem uiItem)
    {
        SetHide();
    }
}
