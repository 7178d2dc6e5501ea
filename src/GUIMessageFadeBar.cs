/*
 * Shows one message at a time with a 0.15-second fade-in of background and text. On any left mouse
 * press it fades both out and then closes. A message sent while the bar is visible is dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[PrefabAttribute("Prefabs/HUD/Menu/MessageFadeBar")] //場景中的固定位置
public class GUIMessageFadeBar : Singleton<GUIMessageFadeBar>
{
    private List<string> m_MessageList;

    public tk2dSlicedSprite m_MsgBG;
    public TextMesh m_MessageText;

    protected virtual void Awake()
    {        
        this.InitPos();        
    }

    // Use this for initialization
    void Start()
    {
        
    }

    void Update()
    {
        // Update runs only while the object is active, so any left click during display starts the
        // fade-out.
        if( Input.GetMouseButtonDown(0) )
        {
            CloseEX();
        }
    }

    public override void CloseEX()
    {
        DOTween.Kill(m_MsgBG.color);
        DOTween.ToAlpha(() => m_MsgBG.color, x => m_MsgBG.color = x, 0, 0.15f);

        DOTween.Kill(m_MessageText.color);
        // Close is chained to the text fade only; both fades last 0.15 seconds.
        DOTween.ToAlpha(() => m_MessageText.color, x => m_MessageText.color = x, 0, 0.15f).OnComplete(Close);
    }

    public override void Close()
    {
        base.Close();
    }

    public override void Open()
    {     
        base.Open();

        DOTween.Kill(m_MsgBG.color);
        // Alpha starts at 0 on each open so the fade-in is visible; the text keeps its colour and
        // only its alpha is reset.
        m_MsgBG.color = new Color(1, 1, 1, 0);

        DOTween.ToAlpha(() => m_MsgBG.color, x => m_MsgBG.color = x, 1, 0.15f);

        DOTween.Kill(m_MessageText.color);
        Color color = m_MessageText.color;
        color.a = 0;
        m_MessageText.color = color;
        DOTween.ToAlpha(() => m_MessageText.color, x => m_MessageText.color = x, 1, 0.15f);
    }

    public void ShowMessage(string message)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            m_MessageText.text = message;
            Open();
        }
    }
}
