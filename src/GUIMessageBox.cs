/*
 * Queued modal message box with a caption, text, OK and close buttons, an optional per-message OK
 * callback, an optional server disconnect after closing, and timed popups without an OK button.
 * The Show overloads pass extra options through pending fields, which the core Show copies into a
 * MessageData and then resets. OpenDlg dequeues the head entry and applies those options. An OK
 * callback is subscribed to both buttons and to the screen tap area and kept in m_OKActionStore.
 * An OK click unsubscribes it through ClearOKAction, while any other close runs the stored
 * callbacks once through ClearAllAction. Close then shows the next queued message before any
 * disconnect.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[PrefabAttribute("Prefabs/HUD/Menu/MessageBox")] //場景中的固定位置
public class GUIMessageBox : Singleton<GUIMessageBox>
{
    public class MessageData
    {
        public string m_Caption;
        public string m_Message;
        public ENUM_MessageBoxType m_Type;
        public System.Action<tk2dUIItem> m_Action;
        public bool m_NeedDisconnect;
        public bool m_IsPopUp;
        public float m_Duration;
    }

    /// <summary>
    /// Options set by the PopUp and needDisconnect overloads just before they call the core Show,
    /// which copies them into the queued MessageData.
    /// </summary>
    private bool m_PendingDisconnect;
    private bool m_PendingPopUp;
    private float m_PendingPopUpDuration;

    /// <summary>
    /// Set by OpenDlg from the shown dialog's data, so it applies only to the dialog that requested
    /// it, and is read on Close.
    /// </summary>
    private bool m_DisconnectOnClose;

    /// <summary>
    /// Queued requests; OpenDlg removes index 0 when it shows it.
    /// </summary>
    public List<MessageData> m_MessageDataList = new List<MessageData>();

    public tk2dSlicedSprite m_MsgBG;
    public tk2dUIItem m_CloseButton;
    public TextMesh m_CaptionText;
    public SmartTextMesh m_MessageText;
    public tk2dUIItem m_OKButton;
    public TextMesh m_OKButtonText;
    public GameObject m_InputMaskCollider;
    /// <summary>
    /// Full-screen tap area. It closes the box only when a callback was set, because
    /// OnOKButtonClick is added to it only in SetOKButtonOnClick.
    /// </summary>
    public tk2dUIItem m_InputItemCollider;

    /// <summary>
    /// Callbacks currently subscribed through SetOKButtonOnClick, kept so they can later be removed
    /// from every control or run on close.
    /// </summary>
    public event System.Action<tk2dUIItem> m_OKActionStore;

    protected virtual void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        this.InitPos();
        
        // Both buttons close the box the same way.
        m_OKButton.OnClickUIItem += OnOKButtonClick;
        m_CloseButton.OnClickUIItem += OnOKButtonClick;
        m_OKButtonText.text = GameDataDB.StrID(101); 

        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);

        m_MsgBG.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), m_MsgBG.dimensions.y); //將背景做成全覆蓋
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI()); //將遮罩做成全螢幕點擊反映
    }

    public override void OpenEX(float scaleTime)
    {
        base.OpenEX();
        // The tap area is off during the opening animation and is turned on in OpenDone, so a tap
        // cannot close a box that is still opening.
        m_InputItemCollider.enabled = false;
    }

    public override void OpenDone()
    {
        base.OpenDone();
        m_InputItemCollider.enabled = true;
    }

    public override void Open()
    {
        if (Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        }
        m_InputMaskCollider.SetActive(true);
        base.Open();

        
    }

    public override void Close()
    {
        base.Close();
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().color = new Color(1, 1, 1, 1);
        bool disconnect = m_DisconnectOnClose;
        m_DisconnectOnClose = false;
        // Stops a popup's timer when the box was closed some other way, so the timer cannot close
        // the next message early.
        CancelInvoke("CloseDlg");
        // Runs any callback still stored, meaning one whose box closed without an OK click, before
        // the next message can add its own.
        ClearAllAction();
        OpenDlg();
        if (Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        }

        if( disconnect )
        {
            // Disconnects after the next dialog has been opened; the flag was taken before OpenDlg
            // set it for that dialog.
            Project2App.instance.serverSevice.DisconnectGameServer();
        }
    }

    public override void CloseEX()
    {
        base.CloseEX();
        m_InputItemCollider.enabled = false;
    }

    void ClearOKAction()
    {
        if (m_OKActionStore != null)
        {
            List<Delegate> delegates = new List<Delegate>();
            // Removes each stored callback from all three controls. It also takes one
            // OnOKButtonClick off the tap area per callback, matching the one SetOKButtonOnClick
            // added with it.
            foreach (System.Action<tk2dUIItem> actioninvocation in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= actioninvocation;
                m_CloseButton.OnClickUIItem -= actioninvocation;
                m_InputItemCollider.OnClickUIItem -= actioninvocation;
                m_InputItemCollider.OnClickUIItem -= OnOKButtonClick;
                delegates.Add(actioninvocation);
            }

            foreach (Delegate del in delegates)
            {
                m_OKActionStore -= (Action<tk2dUIItem>)del;
            }
        }
    }

    /// <summary>
    /// Invokes each stored action once before unsubscribing it from every button; after an OK click
    /// the store is already empty, so nothing runs twice.
    /// </summary>
    void ClearAllAction()
    {
        if (m_OKActionStore != null)
        {
            List<Delegate> delegates = new List<Delegate>();
            foreach (System.Action<tk2dUIItem> actioninvocation in m_OKActionStore.GetInvocationList())
            {
                // The callback always receives m_OKButton as its argument, whatever closed the
                // box.
                actioninvocation(m_OKButton);
                m_OKButton.OnClickUIItem -= actioninvocation;
                m_CloseButton.OnClickUIItem -= actioninvocation;

                m_InputItemCollider.OnClickUIItem -= actioninvocation;
                m_InputItemCollider.OnClickUIItem -= OnOKButtonClick;
                delegates.Add(actioninvocation);
            }

            foreach (Delegate del in delegates)
            {
                m_OKActionStore -= (Action<tk2dUIItem>)del;
            }
        }
    }

    public void Show(string message, string caption, ENUM_MessageBoxType type)
    {        
        Show(message, caption, type, null);        
    }

    //只有在debuggame 才會顯示
    public void DebugShow(string message, string caption, ENUM_MessageBoxType type)
    {
        // Debug.isDebugBuild is true in the editor and in development builds, so release builds
        // drop these messages.
        if (Debug.isDebugBuild)
        {
            Show(message, caption, type, null);
        }
    }

    public void PopUp(string message, string caption, float duration)
    {
        // The OK button is hidden and the timer scheduled by OpenDlg when this popup is shown.
        m_PendingPopUp = true;
        m_PendingPopUpDuration = duration;
        Show(message, caption, ENUM_MessageBoxType.POPUP, null);
    }

    public void Show(string message, string caption, ENUM_MessageBoxType type, Action<tk2dUIItem> action)
    {
        MessageData messageData = new MessageData();
        messageData.m_Caption = caption;
        messageData.m_Message = message;
        messageData.m_Type = type;
        messageData.m_Action = action;
        // Takes the options of the calling overload and resets them so they do not carry over.
        messageData.m_NeedDisconnect = m_PendingDisconnect;
        messageData.m_IsPopUp = m_PendingPopUp;
        messageData.m_Duration = m_PendingPopUpDuration;
        m_PendingDisconnect = false;
        m_PendingPopUp = false;
        m_MessageDataList.Add(messageData);
        // If a box is already showing, the request waits in the queue until Close moves on to it.
        if (!this.gameObject.activeInHierarchy)
        {            
            OpenDlg();
        }
        // Logs every request, including those that wait in the queue.
        ZalleNo.Log(MsgLv.ENUM_Event, @"MsgBox message = {0}", message);
    }

    public void Show(string message, string caption, ENUM_MessageBoxType type, Action<tk2dUIItem> action, bool needDisconnect)
    {
        // Passed through the pending field so the core Show queues it with this message.
        m_PendingDisconnect = needDisconnect;
        Show( message, caption, type, action );
    }

    public void OpenDlg()
    {
        if (m_MessageDataList.Count > 0)
        {
            MessageData messageData = m_MessageDataList[0];
            m_MessageDataList.RemoveAt(0);            
            m_CaptionText.text = TextMeshHelper.WarpWord(messageData.m_Caption, 24);
            m_CaptionText.GetComponent<MitShadowText>().UpdateFont();
            m_MessageText.UnwrappedText = messageData.m_Message;
            m_MessageText.NeedsLayout = true;
            this.gameObject.SetActive(true);
            m_MessageText.ForceUpdate();
            // A null action subscribes nothing, so the store stays empty and Close has nothing to
            // run.
            if( messageData.m_Action != null )
            {
                SetOKButtonOnClick(messageData.m_Action);
            }
            m_DisconnectOnClose = messageData.m_NeedDisconnect;
            // Set for every message, so a normal box shown after a popup gets its OK button back.
            m_OKButton.gameObject.SetActive(!messageData.m_IsPopUp);
            if (messageData.m_IsPopUp)
            {
                // Closes the popup after m_Duration seconds; for example, PopUp(msg, cap, 3)
                // closes three seconds after it appears.
                Invoke("CloseDlg", messageData.m_Duration);
            }
            OpenEX();
        }
    }

    public void CloseDlg()
    {
        Close();
    }

    void OnOKButtonClick( tk2dUIItem clickedUIItem)
    {
        ClearOKAction();
        CloseDlg();
    }

    void SetOKButtonOnClick( System.Action<tk2dUIItem> action )
    {
        // Each call adds one more subscription, and callbacks build up until they are cleared on
        // an OK click or on Close.
        m_OKButton.OnClickUIItem += action;
        m_CloseButton.OnClickUIItem += action;
        m_InputItemCollider.OnClickUIItem += action;
        m_InputItemCollider.OnClickUIItem += OnOKButtonClick;
        m_OKActionStore += action;
    }

    public void SetOKButtonText( string text )
    {
        m_OKButtonText.text = text;
    }
}
