/*
 * Runs one shared confirmation dialog: callers set the title, message and button labels, add
 * handlers for the OK, Cancel and exit buttons, and then open the box. Each caller handler is
 * attached both to the button's click event and to a matching store event, so the clear methods
 * can later find and detach exactly what callers added. Clicking OK clears its handlers and calls
 * the full Close, which resets the texts and drops every stored handler. Cancel and exit clear
 * only their own handlers and call CloseEX. Open registers a backspace handler with GUIRoot that
 * behaves like Cancel.
 */
using System.Collections.Generic;
using UnityEngine;

[Prefab("Prefabs/HUD/Menu/OKCancelBox")] //註冊生成物件。
public class GUIOKCancelBox : Singleton<GUIOKCancelBox>
{
    public tk2dUIItem m_ExitButton;
    public tk2dUIItem m_OKButton;
    public tk2dUIItem m_CancelButton;
    public TextMesh m_OKText;
    public TextMesh m_CancelText;
    public tk2dSprite m_OKIcon;
    public tk2dSprite m_CancelIcon;
    public TextMesh m_TitleText;
    public SmartTextMesh m_MessageText;
    public GameObject m_InputMaskCollider;
    public GameObject m_InputItemCollider;

    /// <summary>
    /// Each store mirrors the handlers added to one button through its SetXButtonOnClick method, so
    /// the box can list and detach them.
    /// </summary>
    public event System.Action<tk2dUIItem> m_ExitActionStore;
    public event System.Action<tk2dUIItem> m_OKActionStore;
    public event System.Action<tk2dUIItem> m_CancelActionStore;

    protected virtual void Awake()
    {
        InitDefaultUIData();

        InitPos();

        // The box's own handlers come first, also on its first opening (Start runs only then): an OK handler
        // that opens the box again with a new handler must not have it cleared by the box's own OK.
        m_ExitButton.OnClickUIItem += OnExitButtonClick;
        m_OKButton.OnClickUIItem += OnOKButtonClick;
        m_CancelButton.OnClickUIItem += OnCancelButtonClick;
    }

    // Use this for initialization
    void Start()
    {
        // The mask and item colliders are stretched to the full UI screen size, with depth 1 for
        // the mask and 10 for the item collider; the mask sprite gets the same width and height.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        m_InputItemCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 10.0f);

        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The object is activated before base.OpenEX, and the message layout is forced, because
    /// SetMessage only flags NeedsLayout.
    /// </summary>
    public override void OpenEX()
    {
        gameObject.SetActive(true);
        m_MessageText.ForceUpdate();

        base.OpenEX();
    }

    /// <summary>
    /// Unlike OpenEX, this locks map input, enables OK and Cancel again after a CloseEX, and
    /// registers with GUIRoot so that backspace calls OnBackSpaceClose.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        m_OKButton.enabled = true;
        m_CancelButton.enabled = true;

        gameObject.SetActive(true);

        base.Open();

        Singleton<GUIRoot>.instance.AddOpenUI(gameObject, OnBackSpaceClose, UICloseCondition.Backspace);
    }

    /// <summary>
    /// After base.Close this restores the default texts and drops all stored handlers, then unlocks
    /// map input and unregisters from GUIRoot. Nothing a caller set survives, so each use must set
    /// its title, message and handlers again.
    /// </summary>
    public override void Close()
    {
        base.Close();
        InitPos();

        InitDefaultUIData();

        ClearAllAction();

        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        Singleton<GUIRoot>.instance.RemoveOpenUI(gameObject);
    }

    public override void CloseEX()
    {
        base.CloseEX();

        // OK and Cancel stay disabled until Open runs again; OpenEX does not enable them.
        m_OKButton.enabled = false;
        m_CancelButton.enabled = false;
    }

    void InitDefaultUIData()
    {
        m_TitleText.text = TextMeshHelper.WarpWord("", 44);
        m_TitleText.GetComponent<MitShadowText>().UpdateFont();

        // The default message is format string 103 filled with an empty argument.
        m_MessageText.UnwrappedText = string.Format(GameDataDB.StrID(103), "");

        m_OKText.text = GameDataDB.StrID(101);
        m_OKText.GetComponent<MitShadowText>().UpdateFont();

        m_CancelText.text = GameDataDB.StrID(102);
        m_CancelText.GetComponent<MitShadowText>().UpdateFont();

        m_OKIcon.SetSprite("Icon_OK_new");
    }


    /// <summary>
    /// Detaches every stored exit handler from the button and then empties the store. Removal is by
    /// delegate, so a handler added twice appears twice in the invocation list and is removed
    /// twice.
    /// </summary>
    void ClearExitAction()
    {
        if (m_ExitActionStore != null)
        {
            // The store is changed only in the second loop, after its invocation list has been
            // read in full.
            var clearList = new List<System.Delegate>();
            foreach (var Action in m_ExitActionStore.GetInvocationList())
            {
                m_ExitButton.OnClickUIItem -= Action as System.Action<tk2dUIItem>;
                clearList.Add(Action);
            }

            foreach (var clearitem in clearList)
            {
                m_ExitActionStore -= (System.Action<tk2dUIItem>)clearitem;
            }
        }
    }

    /// <summary>
    /// Same two-loop pattern as ClearExitAction, for the OK button.
    /// </summary>
    void ClearOKAction()
    {
        if (m_OKActionStore != null)
        {
            var clearList = new List<System.Delegate>();
            foreach (var Action in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= Action as System.Action<tk2dUIItem>;
                clearList.Add(Action);
            }

            foreach (var clearitem in clearList)
            {
                m_OKActionStore -= (System.Action<tk2dUIItem>)clearitem;
            }
        }
    }

    /// <summary>
    /// Same two-loop pattern as ClearExitAction, for the cancel button.
    /// </summary>
    void ClearCancelAction()
    {
        if (m_CancelActionStore != null)
        {
            var clearList = new List<System.Delegate>();
            foreach (var Action in m_CancelActionStore.GetInvocationList())
            {
                m_CancelButton.OnClickUIItem -= Action as System.Action<tk2dUIItem>;
                clearList.Add(Action);
            }

            foreach (var clearitem in clearList)
            {
                m_CancelActionStore -= (System.Action<tk2dUIItem>)clearitem;
            }
        }
    }

    /// <summary>
    /// Clears all three stores. Only the exit group is also invoked before removal; the OK and
    /// cancel groups are just detached.
    /// </summary>
    void ClearAllAction()
    {
        if (m_ExitActionStore != null)
        {
            var clearList = new List<System.Delegate>();
            foreach (var Action in m_ExitActionStore.GetInvocationList())
            {
                System.Action<tk2dUIItem> action = Action as System.Action<tk2dUIItem>;
                // Each stored exit handler is called once with the exit button, so closing through
                // OK still notifies exit listeners.
                action(m_ExitButton);
                m_ExitButton.OnClickUIItem -= action;
                clearList.Add(Action);
            }

            foreach (var clearitem in clearList)
            {
                m_ExitActionStore -= (System.Action<tk2dUIItem>)clearitem;
            }
        }

        if (m_OKActionStore != null)
        {
            var clearList = new List<System.Delegate>();
            foreach (var Action in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= Action as System.Action<tk2dUIItem>;
                clearList.Add(Action);
            }

            foreach (var clearitem in clearList)
            {
                m_OKActionStore -= (System.Action<tk2dUIItem>)clearitem;
            }
        }

        if (m_CancelActionStore != null)
        {
            var clearList = new List<System.Delegate>();
            foreach (var Action in m_CancelActionStore.GetInvocationList())
            {
                m_CancelButton.OnClickUIItem -= Action as System.Action<tk2dUIItem>;
                clearList.Add(Action);
            }

            foreach (var clearitem in clearList)
            {
                m_CancelActionStore -= (System.Action<tk2dUIItem>)clearitem;
            }
        }
    }

    public void SetTitle(string title)
    {
        m_TitleText.text = title;
        m_TitleText.GetComponent<MitShadowText>().UpdateFont();
    }

    /// <summary>
    /// This only marks the text for layout; OpenEX forces the layout when the box is shown.
    /// </summary>
    public void SetMessage(string message)
    {
        m_MessageText.UnwrappedText = message;
        m_MessageText.NeedsLayout = true;
    }

    public void SetOKButtonText(string text)
    {
        m_OKText.text = text;
        m_OKText.GetComponent<MitShadowText>().UpdateFont();
    }

    public void SetOKButtonIcon(string imageName)
    {
        m_OKIcon.SetSprite(imageName);
    }

    public void SetCancelButtonText(string text)
    {
        m_CancelText.text = text;
        m_CancelText.GetComponent<MitShadowText>().UpdateFont();
    }

    public void SetCancelButtonIcon(string imageName)
    {
        m_CancelIcon.SetSprite(imageName);
        m_CancelIcon.GetComponent<MitShadowText>().UpdateFont();
    }

    /// <summary>
    /// Handlers accumulate: each call adds another one, and all of them run on a click until a
    /// clear removes them.
    /// </summary>
    public void SetExitButtonOnClick(System.Action<tk2dUIItem> action)
    {
        m_ExitButton.OnClickUIItem += action;

        m_ExitActionStore += action;
    }

    /// <summary>
    /// Drops only the caller exit handlers before CloseEX; the OK and cancel handlers stay stored.
    /// </summary>
    void OnExitButtonClick(tk2dUIItem uiItem)
    {
        ClearExitAction();

        CloseEX();
    }

    public void SetOKButtonOnClick(System.Action<tk2dUIItem> action)
    {
        m_OKButton.OnClickUIItem += action;

        m_OKActionStore += action;
    }

    /// <summary>
    /// Uses the full Close, which also fires the stored exit handlers and clears the cancel
    /// handlers.
    /// </summary>
    void OnOKButtonClick(tk2dUIItem uiItem)
    {
        ClearOKAction();

        Close();
    }

    public void SetCancelButtonOnClick(System.Action<tk2dUIItem> action)
    {
        m_CancelButton.OnClickUIItem += action;

        m_CancelActionStore += action;
    }

    /// <summary>
    /// Drops only the caller cancel handlers before CloseEX; the OK and exit handlers stay stored.
    /// </summary>
    void OnCancelButtonClick(tk2dUIItem uiItem)
    {
        ClearCancelAction();

        CloseEX();
    }

    /// <summary>
    /// Backspace acts as cancel: the caller cancel handlers run with the cancel button, as on a
    /// click.
    /// </summary>
    void OnBackSpaceClose()
    {
        // Captured first because OnCancelButtonClick empties the store and detaches these handlers
        // from the button, so they would otherwise never run.
        System.Action<tk2dUIItem> cancelAction = m_CancelActionStore;
        OnCancelButtonClick(null);
        if (cancelAction != null)
            cancelAction(m_CancelButton);
    }
}
