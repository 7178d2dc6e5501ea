/*
 * Shows broadcast messages in a two-line ticker that scrolls each new text up. AddMessage writes
 * into a fixed pool of m_MaxMessage slots, recycling an old slot when every slot is full, and
 * starts the display coroutine if the banner is hidden. Each pass of UpdateMessage asks
 * GetNextDataIndex for the next slot to show. It shows that text, waits m_ShowTime, and then
 * starts itself again. A slot leaves the pool once its removeTime has passed. During a battle,
 * messages that are not system messages are held back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// A DateTime of 0 ticks marks a time that is not set. An empty message marks a free slot.
/// </summary>
internal class BroadcastMsgData
{
    public DateTime createTime;
    public DateTime removeTime;
    public string message;
    public bool isSystemMsg;

    public BroadcastMsgData()
    {
        SetEmpty();
    }

    public void SetEmpty()
    {
        message = null;
        createTime = new DateTime(0);
        removeTime = new DateTime(0);
        isSystemMsg = false;
    }
}

public class BroadcastMessage : Singleton<BroadcastMessage>
{
    private List<string> m_MessageList = new List<string>();
    public TextMesh m_MessageText1;
    public TextMesh m_MessageText2;
    /// <summary>
    /// m_ShowTime is the wait between ticker passes. m_StayTime is how long after its first showing
    /// a message may still be picked. With the defaults of 5 and 1, a message is cleared on the
    /// next pass after it is shown, so it appears once.
    /// </summary>
    public float m_ShowTime = 5.0f;
    public int m_StayTime = 1;
    public tk2dUIMask m_TopMask;
    public tk2dUIMask m_BottomMask;
    public int m_MaxMessage = 10;
    public int m_DelayTime = 8;

    List<BroadcastMsgData> m_MsgDataList;
    int m_Index = 0;
    /// <summary>
    /// m_DataIndex is the slot last shown. -1 means there is nothing to show, and -2 means messages
    /// exist but are all held back for now. m_Index picks which of the two text meshes is used
    /// next.
    /// </summary>
    int m_DataIndex = -1;

    /// <summary>
    /// Centres the banner at half the GUI camera's native width and widens both masks to the screen
    /// width.
    /// </summary>
    protected virtual void Awake()
    {
        Vector3 trans = this.gameObject.transform.localPosition;
        trans.x = Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionWidth / 2;
        this.gameObject.transform.localPosition = trans;

        Vector2 maskSize = m_TopMask.size;
        maskSize.x = SpriteHelper.GetScreenWidthForUI();
        m_TopMask.size = maskSize;
        m_BottomMask.size = maskSize;
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Slots are created on the first call. A new message takes the first slot with an empty text.
    /// If there is none, GetNextRemovedData picks a slot to overwrite.
    /// </summary>
    public void AddMessage(string message, ENUM_FixSystemMsgType type = ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown)
    {
        if(m_MsgDataList == null)
        {
            m_MsgDataList = new List<BroadcastMsgData>();
            for(int i = 0; i < m_MaxMessage; i++)
            {
                BroadcastMsgData data = new BroadcastMsgData();
                m_MsgDataList.Add(data);
            }
        }

        int freeSlot = m_MsgDataList.FindIndex(x => { return string.IsNullOrEmpty(x.message); });
        BroadcastMsgData curData = null;
        if (freeSlot != -1)
        {
            curData = m_MsgDataList[freeSlot];
        }
        else {
            curData = GetNextRemovedData();
        }
        curData.message = message;
        curData.createTime = System.DateTime.UtcNow;
        curData.removeTime = new DateTime(0);
        // Types below 10 become system messages, which are shown even during a battle. Gacha
        // messages get a createTime m_DelayTime seconds in the future, so with the default of 8
        // they wait 8 seconds before being eligible.
        if ((int)type < 10)
        {
            curData.isSystemMsg = true;
        }else if(type == ENUM_FixSystemMsgType.ENUM_FixSysMsg_Gacha || type == ENUM_FixSystemMsgType.ENUM_FixSysMsg_Gacha_CitizenChip){
            curData.createTime = curData.createTime.AddSeconds(m_DelayTime);
        }

        // An inactive banner means no display coroutine is running. Both texts are hidden and the
        // cycle restarts from text 1.
        if (!this.gameObject.activeInHierarchy)
        {
            m_MessageText1.gameObject.SetActive(false);
            m_MessageText2.gameObject.SetActive(false);
            Open();
            m_Index = 0;
            StartCoroutine(UpdateMessage());
        }
    }

    /// <summary>
    /// The first choice is the slot whose removeTime has already passed and is the earliest. If no
    /// slot has passed its removeTime, the slot with the oldest createTime is reused.
    /// </summary>
    private BroadcastMsgData GetNextRemovedData()
    {
        //移除中的最早的
        BroadcastMsgData retMsgData = null;
        System.DateTime curTime = System.DateTime.UtcNow;
        for (int i = 0; i < m_MsgDataList.Count; i++)
        {
            if (m_MsgDataList[i].removeTime.Ticks != 0 && m_MsgDataList[i].removeTime < curTime)
            {
                curTime = m_MsgDataList[i].removeTime;
                retMsgData = m_MsgDataList[i];
            }
        }
        if (retMsgData == null)
        {
            //沒有正在移除中的,移除最早出現的
            curTime = System.DateTime.MaxValue;
            for (int i = 0; i < m_MsgDataList.Count; i++)
            {
                if (m_MsgDataList[i].createTime < curTime)
                {
                    curTime = m_MsgDataList[i].createTime;
                    retMsgData = m_MsgDataList[i];
                }
            }
        }
        return retMsgData;
    }

    /// <summary>
    /// Scans round-robin from the slot after the last one shown, wrapping at m_MaxMessage. Each
    /// slot is visited at most once. For example, from 9 with 10 slots it checks 0 next. Empty
    /// slots are skipped, and slots past their removeTime are emptied. A slot is chosen when its
    /// createTime has arrived and its removeTime is unset or still ahead. Returning to the start
    /// slot without a match gives -2 if something was held back, otherwise -1.
    /// </summary>
    private void GetNextDataIndex()
    {
        int firstIndex = -1;
        bool foundIndex = false;
        bool noMessage = false;
        BroadcastMsgData curMsgData = null;

        System.DateTime curTime = System.DateTime.UtcNow;
        while (!foundIndex)
        {
            m_DataIndex++;
            if (m_DataIndex >= m_MaxMessage)
            {
                m_DataIndex = 0;
            }

            if (firstIndex == -1)
            {
                firstIndex = m_DataIndex;
            }else if (firstIndex == m_DataIndex && foundIndex == false)
            {
                //找不到可印的index
                if (noMessage)
                {
                    //噴過空文字
                    m_DataIndex = -2;
                }
                else
                {
                    m_DataIndex = -1;
                }
                return;
            }

            curMsgData = m_MsgDataList[m_DataIndex];
            if (string.IsNullOrEmpty(curMsgData.message))
            {
                continue;
            }
            else
            {
                S_CombatData combatData = Project2App.instance.combatManager.GetCombatData();
                if (combatData != null)
                {
                    if (combatData.state == ENUM_CombatState.ENUM_CombatState_BattleConfirm ||
                        combatData.state == ENUM_CombatState.ENUM_CombatState_Battling)
                    {
                        //戰鬥中不噴廣播強制更新
                        if (!curMsgData.isSystemMsg)
                        {
                            noMessage = true;
                            continue;
                        }
                    }
                }

                if(curMsgData.createTime > curTime)
                {
                    //應該延遲噴
                    noMessage = true;
                }
                else
                {
                    // A removeTime that is unset or still in the future means the slot is still
                    // eligible to show.
                    if (curMsgData.removeTime > curTime || curMsgData.removeTime.Ticks == 0)
                    {
                        if (curMsgData.createTime <= curTime)
                        {
                            //有字而且還沒噴過，可以直接印出來
                            foundIndex = true;
                        }
                    }
                    else
                    {
                        //有文字，印過，可以清空
                        if (curMsgData.removeTime <= curTime)
                        {
                            curMsgData.SetEmpty();
                            continue;
                        }
                    }
                }
            }
        }
    }

    IEnumerator UpdateMessage()
    {
        
        GetNextDataIndex();
        // With no message to show, the banner hides itself and the loop ends; the next AddMessage
        // starts it again. While messages are only held back (-2), the texts hide and the loop
        // tries again after m_ShowTime.
        if(m_DataIndex < 0)
        {
            if (m_DataIndex == -2)
            {
                m_MessageText1.gameObject.SetActive(false);
                m_MessageText2.gameObject.SetActive(false);
                m_DataIndex = -1;
                yield return new WaitForSeconds(m_ShowTime);
                StartCoroutine(UpdateMessage());
                yield break;
            }
            this.gameObject.SetActive(false);
            m_DataIndex = -1;
            yield break;
        }


        if (!this.gameObject.activeInHierarchy)
        {
            Open();
        }

        TextMesh messageText = null;
        if (m_Index % 2 == 0)
        {
            messageText = m_MessageText1;
        }
        else
        {
            messageText = m_MessageText2;
        }

        BroadcastMsgData curData = m_MsgDataList[m_DataIndex];
        
        // The incoming text starts at y = -42 and tweens up 40 to y = -2 over half a second.
        Vector3 trans = messageText.transform.localPosition;
        trans.y = -42;
        messageText.transform.localPosition = trans;
        messageText.transform.DOLocalMoveY(trans.y + 40, 0.5f);
        messageText.text = curData.message;
        messageText.GetComponent<MitOutlineText>().UpdateFont();
        messageText.gameObject.SetActive(true);

        // removeTime is set only at the first showing, so it counts m_StayTime from then and later
        // passes do not extend it.
        if(curData.removeTime.Ticks == 0)
        {
            curData.removeTime = System.DateTime.UtcNow;
            curData.removeTime = curData.removeTime.AddSeconds(m_StayTime);
        }
        m_Index++;

        // After m_Index advances, messageText is the other mesh, which holds the previous message.
        // That mesh moves up 40 at the same time, so the old line leaves as the new one arrives.
        if (m_Index % 2 == 0)
        {
            messageText = m_MessageText1;
        }
        else
        {
            messageText = m_MessageText2;
        }

        trans = messageText.transform.localPosition;
        messageText.transform.DOLocalMoveY(trans.y + 40, 0.5f);
        yield return new WaitForSeconds(m_ShowTime);
        
        // Each pass starts a fresh coroutine rather than looping, so exactly one chain of passes
        // runs until GetNextDataIndex returns -1.
        StartCoroutine(UpdateMessage());
    }
}
