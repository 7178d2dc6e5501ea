/*
 * Slide-in panel that lists guild mercenaries sorted by cost, highest first, and lets the player
 * hire the selected one into the slot chosen in the guild menu. Awake parks the panel below the
 * origin and builds the recycled slot graphics. Show(true) slides the panel up to a reference
 * point in GUIGuildMenu and opens it, which refreshes and sorts the list. Show(false) slides it
 * back and closes it when the tween ends. Selection lives in MercenaryListDynamicListController: a
 * slot click pulses and enables the add button, and the add button reads the clicked mercenary
 * from the controller and calls HireMercenary.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[PrefabAttribute("Prefabs/HUD/Menu/MercenryListMenu")]
public class GUIMercenaryListMenu : Singleton<GUIMercenaryListMenu>
{
    List<MercenaryData> m_MercenaryList = new List<MercenaryData>();

    public tk2dUIItem       m_CloseButton;
    public tk2dUIItem       m_AddButton;
    public tk2dSprite       m_AddButtonDisableSprite;

    Vector2[]                           m_MiniSize = new Vector2[3];
    Vector3[]                           m_MiniStartLocalPosForMiddleCenterAnchor = new Vector3[3];
    Vector3[]                           m_MiniStartLocalPosForLowerCenterAnchor = new Vector3[3];

    tk2dCamera                          m_tk2dCamera;
    float                               m_StartY;

    // UI

    public MercenaryListDynamicListController                       m_MercenaryListDynamicListController;
    
#region InitControl
    protected virtual void Awake()
    {
        InitPos();
        m_tk2dCamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<tk2dCamera>();

        Vector2 v = m_tk2dCamera.NativeResolution;
        // Half the native height below the origin is the parked, hidden position; e.g. a 640-high
        // native resolution gives m_StartY = -320.
        m_StartY = -(v.y / 2.0f);

        // Slot objects and their click, drag and drop handlers are built here, before any refresh
        // fills them.
        m_MercenaryListDynamicListController.CreateListGraphics();
        // Holds the guild system's own list object; RefreshListAll asks the system to refresh
        // before copying from it.
        m_MercenaryList = Project2App.instance.m_GuildSystem.m_MercenaryDataList;

        Vector3 v2 = base.gameObject.transform.localPosition;
        v2.y = m_StartY;
        base.gameObject.transform.localPosition = v2;
    }

    void Start()
    {
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_AddButton.OnClickUIItem += OnAddButtonClick;
    }

    void Update()
    {
        // Each frame forces a layout of the role name text on every slot active in the hierarchy;
        // inactive recycled slots are skipped.
        for (int i = 0; i < m_MercenaryListDynamicListController.m_SlotList.Count; i++)
        {
            var listSlot = m_MercenaryListDynamicListController.m_SlotList[i];

            if (!listSlot.gameObject.activeInHierarchy)
                continue;

            listSlot.m_RoleName.NeedsLayout = true;
            listSlot.m_RoleName.ForceUpdate();
        }
    }

    void OnEnable()
    {
        // The scroll handler is attached only while the menu is enabled and removed again in
        // OnDisable, so each subscription is paired with one removal.
        m_MercenaryListDynamicListController.m_ScrollableArea.OnScroll += m_MercenaryListDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        m_MercenaryListDynamicListController.m_ScrollableArea.OnScroll -= m_MercenaryListDynamicListController.OnScroll;
    }
#endregion
    
    public void Show(bool moveIn)
    {
        if (moveIn)
        {
            float to = Singleton<GUIGuildMenu>.instance.m_MercenaryListPosRef.transform.localPosition.y;
            base.transform.DOLocalMoveY(to, 0.15f).SetEase(Ease.Linear);
            Open();
        }
        else
        {
            Singleton<GUIGuildMenu>.instance.m_GuildMercenary.UnselectMercenarySlot();
            // The close button stays disabled during the 0.15 s slide out; Close, run when the
            // tween completes, re-enables it and snaps Y back to m_StartY.
            m_CloseButton.enabled = false;
            base.transform.DOLocalMoveY(m_StartY, 0.15f).SetEase(Ease.Linear).OnComplete(this.Close);
        }
    }

    public override void Open()
    {
        // Data is refreshed before base.Open, and the menu is then registered with GUIRoot so
        // Backspace calls OnBackSpaceClose.
        RefreshListAll();

        base.Open();

        Singleton<GUIRoot>.instance.AddOpenUI(this.gameObject, OnBackSpaceClose,UICloseCondition.Backspace);
    }

    public override void Close()
    {
        base.Close();
        m_CloseButton.enabled = true;

        Vector3 v2 = base.gameObject.transform.localPosition;
        v2.y = m_StartY;
        base.gameObject.transform.localPosition = v2;
    }

    public override void CloseEX()
    {
        Singleton<GUIGuildMenu>.instance.m_GuildMercenary.UnselectMercenarySlot();
        m_CloseButton.enabled = false;

        base.CloseEX();
    }

    public void SetNonSelected()
    {
        SetAddButtonEnable(false);
        m_MercenaryListDynamicListController.UnselectAll();
    }


    #region ui

    void SetAddButtonEnable(bool enable)
    {
        m_AddButton.enabled = enable;
        m_AddButtonDisableSprite.gameObject.SetActive(!enable);
    }

    public void RefreshListAll()
    {
        Project2App.instance.m_GuildSystem.RefreshMercenaryList();

        // Sorting a copy leaves the guild system's list order unchanged; the sorted copy becomes
        // the controller's display data before the slots are resized and redrawn.
        List<MercenaryData> cloneList = new List<MercenaryData>();
        foreach(MercenaryData item in m_MercenaryList)
        {
            cloneList.Add(item);
        }

        WelriNia.InsertionSort(cloneList, Compare);
        m_MercenaryListDynamicListController.m_DisplayData = cloneList;

        m_MercenaryListDynamicListController.UpdateListGraphics();
        m_MercenaryListDynamicListController.RefreshAllListObject();
    }

    public void ScalemAddButton()
    {
        // Pulses the button to 110% over 0.1 s; the add button is enabled only when the pulse
        // peaks, and it then shrinks back to full size.
        m_AddButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1.0f), 0.1f).SetEase(Ease.Linear).OnComplete(OnScaleAddButtonComplete);
    }

    public void OnScaleAddButtonComplete()
    {
        SetAddButtonEnable(true);
        m_AddButton.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.Linear);
    }

    #endregion

    #region Slot

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        Show(false);
        Singleton<GUIRoot>.instance.RemoveOpenUI(this.gameObject);
    }
    
	void OnBackSpaceClose()
	{
        Show(false);
	}

    void OnAddButtonClick(tk2dUIItem uiItem)
    {
        int roleDBID = m_MercenaryListDynamicListController.GetNowClickMercenaryRoleDBID();
        int slotIndex = Singleton<GUIGuildMenu>.instance.m_GuildMercenary.m_SelectedSlotIndex;

        // Slot availability is checked first, and an OK message box is shown on failure; hiring
        // happens only when both a mercenary and a slot are selected, meaning neither value is -1.
        if( !Singleton<GUIGuildMenu>.instance.m_GuildMercenary.CheckIfSlotAvaliable(slotIndex))
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3569),GameDataDB.StrID(3568),ENUM_MessageBoxType.OK);
            return;
        }

        if ( roleDBID != -1 && slotIndex != -1)
        {
            Singleton<GUIGuildMenu>.instance.m_GuildMercenary.HireMercenary(roleDBID, slotIndex);
        }
    }

    #endregion

    #region compare

    /// <summary>
    /// Orders mercenaries by cost, highest first, for the insertion sort: x.cost 50 and y.cost 30
    /// give -1, so x comes first. If either side is null, both costs count as 0 and the pair is
    /// treated as equal.
    /// </summary>
    public int Compare(MercenaryData x, MercenaryData y)
    {
        int value = 0;

        int costA = 0;
        int costB = 0;

        if (x != null && x != null && y != null && y != null)
        {
            costA = x.cost;
            costB = y.cost;
        }

        if (costA > costB)
            value = -1;
        else if (costA < costB)
            value = 1;
        else
            value = 0;

        return value;
    }


    #endregion compare


}
