/*
 * Queues short text messages and shows them one at a time in a screen-wide bar above a full-screen
 * input mask. Show adds to a first-in first-out list and opens the bar only when it is inactive.
 * OpenDlg takes the head entry, sets the text, schedules CloseDlg after its duration and activates
 * the bar. Close cancels that timer and calls OpenDlg again, so the next queued message appears at
 * once. A tap anywhere on screen also closes the current message.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[PrefabAttribute("Prefabs/HUD/Menu/MessageBar")] //場景中的固定位置
public class GUIMessageBar : Singleton<GUIMessageBar>
{
    public class MessageData
    {
        public string iconName;
        public string message;
        public float duration;
    }

    /// <summary>
    /// Pending messages, with index 0 shown next; a message leaves the list when it is displayed,
    /// not when it closes.
    /// </summary>
    public List<MessageData> m_MessageDataList = new List<MessageData>();

    public tk2dSlicedSprite m_MsgBG;
    public SmartTextMesh m_MessageOnlyText;
    public GameObject m_IconMessage;
    public GameObject m_InputMaskCollider;    
    public tk2dUIItem m_InputItemCollider;

    public event System.Action<tk2dUIItem> m_OKActionStore;

    protected virtual void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        this.InitPos();
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);     
        m_MsgBG.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), m_MsgBG.dimensions.y); //將背景做成全覆蓋
        // Screen-sized tap area that ends the current message, wired to OnClickSreen below.
        m_InputItemCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 10); 
        m_InputItemCollider.OnClickUIItem += OnClickSreen;
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI()); //將遮罩做成全螢幕點擊反映
    }
   
    public override void OpenEX(float scaleTime)
    {
        base.OpenEX();
        // The tap area is switched off when the bar starts animating in and back on in OpenDone,
        // so a tap during the opening cannot close it.
        m_InputItemCollider.enabled = false;
    }

    public override void OpenDone()
    {
        base.OpenDone();
        m_InputItemCollider.enabled = true;
    }

    public override void Open()
    {
        // In MainState the bar joins the map manager's input lock list, and Close removes it
        // again.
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
        // Needed when the message is closed by a tap, because the pending timer would otherwise
        // close the next message early.
        CancelInvoke("CloseDlg");
        // Shows the next queued message, if there is one; with an empty queue the bar stays
        // closed.
        OpenDlg();
        if (Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        }
    }

    public override void CloseEX()
    {
        base.CloseEX();
        m_InputItemCollider.enabled = false;
    }    

    public void Show(string message)
    {       
        Show(message, 2.0f);        
    }
    
    public void Show(string message, float duration)
    {
        MessageData messageData = new MessageData();        
        messageData.iconName = null;
        messageData.message = message;
        messageData.duration = duration;
        m_MessageDataList.Add(messageData);
        // While a message is visible, the new one waits in the queue until Close moves on to it.
        if (!this.gameObject.activeInHierarchy)
        {            
            OpenDlg();
        }
        
    }

    public void OpenDlg()
    {
        if (m_MessageDataList.Count > 0)
        {
            MessageData messageData = m_MessageDataList[0];
            m_MessageDataList.RemoveAt(0);
            if (messageData.iconName == null)
            {
                m_MessageOnlyText.gameObject.SetActive(true);
                m_IconMessage.SetActive(false);
                
                m_MessageOnlyText.UnwrappedText = messageData.message;
                m_MessageOnlyText.NeedsLayout = true;
                // A duration of -1 schedules no timer, so the message stays until it is tapped.
                if (messageData.duration != -1)
                {
                    Invoke("CloseDlg", messageData.duration);
                }

                this.gameObject.SetActive(true);
                m_MessageOnlyText.ForceUpdate();
                OpenEX();
            }
        }
    }
        

    public void CloseDlg()
    {
        Close();
    }

    void OnClickSreen(tk2dUIItem clickedUIItem)
    {
        CloseDlg();
    }    
}
