/*
 * Drives a three-tab event menu. Tab titles come from the string table, and the toggle group's
 * change event swaps which EventList panel is visible. Badges next to the first two tabs count the
 * listed events that carry a new flag. OpenEX refreshes the counts, switches to the challenge tab
 * when the role has no regular event, and selects the remembered tab before the base open runs.
 * Open and Close register and unregister the menu as a pair with the translucent mask, the map
 * input lock and GUIRoot. The last selected tab is kept in a static field, so it survives closing
 * and reopening.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

[Prefab( "Prefabs/HUD/Menu/EventMenu ")]
public class GUIEventMenu : Singleton<GUIEventMenu>
{
    public GameObject m_InputMaskCollider = null;
    public tk2dUIItem m_CloseButton = null;
    public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag = null;
    public List<TextMeshPro> m_EventCountText = null;
    public List<tk2dSlicedSprite> m_EventCountFrame = null;
    /// <summary>
    /// There is one panel per tab, indexed by the ENUM_EVENT_TAG_TYPE value cast to int. Only
    /// indices 0 and 1 are ever filled with data or shown.
    /// </summary>
    public EventList[] m_EventList = new EventList[3];
    public cSingleton m_Parent = null;
    /// <summary>
    /// This is static so the chosen tab persists across reopenings. OnPressTagBtn writes it, and
    /// Start and OpenEX copy it back into SelectedIndex.
    /// </summary>
    public static ENUM_EVENT_TAG_TYPE m_EventTagType = ENUM_EVENT_TAG_TYPE.REGULAR;

    protected virtual void Awake()
    {
    }

    
    private void Start()
    {
        InitPos();
        // Stretches the mask collider over the whole UI screen so that clicks landing outside the
        // menu's items hit this collider.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);

        InitToogleTagTitle();

        // Start does not call OnPressTagBtn itself, so the panels change only through OnChange or
        // through OpenEX.
        m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;

        m_ToggleButtonGroupTag.SelectedIndex = (int)m_EventTagType;

    }


    // Update is called once per frame
    void Update()
    {

    }


    public void  InitToogleTagTitle()
    {
        for (int i = 0; i < 3; i++)
        {
            // Titles use consecutive string IDs: tab 0 reads 2408, tab 1 reads 2409 and tab 2
            // reads 2410. Each toggle button needs a child named Text that carries a TextMesh.
            m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID(2408 + i);
        }
    }

   
    public virtual void OpenEX()
    {
        this.gameObject.SetActive(true);

        // Lists and badges for the first two tabs are loaded before the regular-event check, so
        // both badges are current even for the tab that is not shown.
        InitNewEventCount();

        //如果沒有一般活動就要自動切到挑戰活動分頁
        if (!CheckHasNormalEvent())
        {
            m_EventTagType = ENUM_EVENT_TAG_TYPE.CHALLENGE;
            ZalleNo.Log(MsgLv.ENUM_Event, "沒有一般活動，自動切到挑戰活動分頁");
        }
        // Disables the regular tab's RadioBtn item when no regular event exists, so the player
        // cannot switch to an empty tab.
        m_ToggleButtonGroupTag.ToggleBtns[(int)ENUM_EVENT_TAG_TYPE.REGULAR].transform.Find("RadioBtn").GetComponent<tk2dUIItem>().enabled = CheckHasNormalEvent();
        m_ToggleButtonGroupTag.SelectedIndex = (int)m_EventTagType;
        // Called directly so the panels are rebuilt even when SelectedIndex did not change.
        OnPressTagBtn(m_ToggleButtonGroupTag);
        // base.OpenEX runs last, after the selected panel has already been filled.
        base.OpenEX();
    }


    public override void Open()
    {
        base.Open();

        WelriNia.ChangeLayersRecursively(this.transform, "GUI");
        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
        // Places the shared translucent mask 10 units beyond this menu's local z.
        Project2App.instance.SetTranslucentMaskZValue(this.transform.localPosition.z + 10f);
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);

        // Close removes this GUIRoot entry again.
        GUIRoot.instance.AddOpenUI(this,UICloseCondition.Both);

        //TD紀錄
        Dictionary<string, object> kv = new Dictionary<string, object>();
        // The role's game level is sent as a string under the key Level with the EnterEventMenu
        // event.
        kv.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
        Project2App.instance.m_TalkingDataManager.OnEvent("EnterEventMenu", kv);
    }


    public override void OpenDone()
    {
    }


    public override void Close()
    {
        base.Close();
        // Restores unit scale so the next open starts from 1,1,1.
        base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        // Each registration made in Open is undone here: mask list, mask z, input lock, then the
        // GUIRoot entry.
        Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.ResetTranslucentMaskZValue();
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);

        GUIRoot.instance.RemoveOpenUI(this);

        // Releases the event texture type on every close.
        Project2App.instance.m_TextureManager.UnLoadTexture(MitTextureManager.ENUM_TextureType.ENUM_TextureType_Event);
    }


    public override void CloseEX()
    {
        base.CloseEX();
        // Moves the hierarchy to the TouchDisabled layer after closing, the counterpart of the GUI
        // layer set in Open.
        WelriNia.ChangeLayersRecursively(this.transform, "TouchDisabled");
    }


    void OnEnable()
    {

    }


    void OnDisable()
    {
    }


    void UpdateNewEventCount(int index)
    {
        // Counts slots whose m_IsNew flag is set. For example, three new entries show the frame
        // with the text 3, and zero hides the frame.
        int newCount = 0;
        foreach (var temp in m_EventList[index].m_EventShowDataList)
        {
            if (temp.m_SlotData.m_IsNew == true)
            {
                newCount++;
            }
        }
        if (newCount > 0)
        {
            m_EventCountFrame[index].gameObject.SetActive(true);
            m_EventCountText[index].text = Convert.ToString(newCount);
        }
        else
        {
            m_EventCountFrame[index].gameObject.SetActive(false);
        }
    }
    


    void InitNewEventCount()
    {
        for (int index = 0; index < 3; index++)
        {
            // The condition admits only indices 0 and 1, so the third list is never loaded here.
            if (index < 3 - 1)
            {
                m_EventList[index].GetDataToShow((ENUM_EVENT_TAG_TYPE)index);
                UpdateNewEventCount(index);
            }
        }
    }

    /// <summary>
    /// 目前只可在活動過完與Online時使用
    /// </summary>
    public void UpdateEventList()
    {
        // Recomputes whether the regular tab is usable and rebuilds the current tab's panel
        // without changing the selection.
        m_ToggleButtonGroupTag.ToggleBtns[(int)ENUM_EVENT_TAG_TYPE.REGULAR].transform.Find("RadioBtn").GetComponent<tk2dUIItem>().enabled = CheckHasNormalEvent();
        OnPressTagBtn(m_ToggleButtonGroupTag);
    }


    bool CheckHasNormalEvent()
    {
        var eventData = Project2App.instance.roleSystem.GetRoleData().eventData;
        var isRegularEventOn = false;
        // Scans every template ID in the role's event data and skips IDs missing from EventDB. A
        // single entry whose IsChallenge equals REGULAR is enough to return true.
        for (int i = 0; i < eventData.tmpID.Length; i++)
        {
            var eventTmp = GameDataDB.EventDB.GetData(eventData.tmpID[i]);
            if (eventTmp != null && eventTmp.IsChallenge == (int)ENUM_EVENT_TAG_TYPE.REGULAR)
            {
                isRegularEventOn = true;
            }
        }
        return isRegularEventOn;
    }


    void OnCloseButtonClick(tk2dUIItem uiItem)
    {   
        // Goes through CloseEX rather than Close so the layer switch to TouchDisabled also
        // happens.
        CloseEX();
    }


    void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        // Tab index 2 is always tinted gray and its panel is never toggled. Tabs 0 and 1 get the
        // light color and an active panel when selected, and the gray color and an inactive panel
        // otherwise.
        for (int index = 0; index < 3; index++)
        {
            if (index >= 3 - 1)
            {
                if (index == 3 - 1)
                    //下階段功能灰色
                    toggleButtonGroup.ToggleBtns[index].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(130, 145, 150);
            }
            else
            {
                if (index != toggleButtonGroup.SelectedIndex)
                {
                    toggleButtonGroup.ToggleBtns[index].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(130, 145, 150);
                    m_EventList[index].gameObject.SetActive(false);
                }
                else
                {
                    toggleButtonGroup.ToggleBtns[index].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(235, 230, 220);
                    m_EventList[index].gameObject.SetActive(true);
                }
            }
        }
        // The selected panel is hidden, reloaded for its tab type, has its badge recounted and is
        // then shown, in that order, so the count matches the freshly loaded list.
        m_EventList[toggleButtonGroup.SelectedIndex].Hide();
        m_EventList[toggleButtonGroup.SelectedIndex].GetDataToShow((ENUM_EVENT_TAG_TYPE)toggleButtonGroup.SelectedIndex);
        UpdateNewEventCount(toggleButtonGroup.SelectedIndex);
        m_EventList[toggleButtonGroup.SelectedIndex].Show();
        // Remembered in the static field so the next OpenEX reopens on this tab.
        m_EventTagType = (ENUM_EVENT_TAG_TYPE)toggleButtonGroup.SelectedIndex;


    }
}
