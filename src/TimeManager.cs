/*
 * Keeps cooldown and stopwatch times using Time.realtimeSinceStartup, which keeps counting while
 * Time.timeScale is 0. Cooldown starts are stored per GameObject in one dictionary and per any
 * object in another. Named stopwatches sit in a third dictionary. Nothing is removed from the
 * cooldown dictionaries except by ClearGameObjCDTimContainer, which only clears the GameObject
 * one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 時間管理器，用來算CD時間
/// </summary>
public class TimeManager : Singleton<TimeManager>
{

    // 是否是 CD時間內
    public bool IsButtonCD(GameObject gameObj, float cdTime, bool autoSetNewTime = true)
    {
        if (gameObj == null)
        {
            Debug.LogError("Error obj is Null");
            return false;
        }

        if (m_GameObjStartTimeContainer.ContainsKey(gameObj))
        {
            float btnStartTime = m_GameObjStartTimeContainer[gameObj];

            // The cooldown still runs while elapsed time is at most cdTime. For example, with
            // cdTime 1 and a start stored at 10.0, a call at 10.5 returns true. A call at 11.2
            // stores 11.2 as the new start and returns false.
            if ((Time.realtimeSinceStartup - btnStartTime) <= cdTime)
            {
                return true;
            }
            else
            {
                if (autoSetNewTime)
                    m_GameObjStartTimeContainer[gameObj] = Time.realtimeSinceStartup;
            }
        }
        else
        {
            if (autoSetNewTime)
                m_GameObjStartTimeContainer.Add(gameObj, Time.realtimeSinceStartup);
        }

        return false;
    }
    /// <summary>
    /// Same logic as IsButtonCD, but keyed by any object and with no null check.
    /// </summary>
    public bool IsCD(System.Object obj, float cdTime, bool autoSetNewTime = true)
    {
        if (m_ObjStartTimeContainer.ContainsKey(obj))
        {
            float btnStartTime = m_ObjStartTimeContainer[obj];

            if ((Time.realtimeSinceStartup - btnStartTime) <= cdTime)
            {
                return true;
            }
            else
            {
                if (autoSetNewTime)
                    m_ObjStartTimeContainer[obj] = Time.realtimeSinceStartup;
            }
        }
        else
        {
            if (autoSetNewTime)
                m_ObjStartTimeContainer.Add(obj, Time.realtimeSinceStartup);
        }

        return false;
    }
    public void SetNewTime(System.Object obj)
    {
        if (m_ObjStartTimeContainer.ContainsKey(obj))
        {
            m_ObjStartTimeContainer[obj] = Time.realtimeSinceStartup;
        }
        else
        {
            m_ObjStartTimeContainer.Add(obj, Time.realtimeSinceStartup);
        }
    }

    public void SetTimerStart(string timerName)
    {
        // Marks the singleton's GameObject to survive scene loads, so timers started before a load
        // can still be read after it.
        DontDestroyOnLoad(base.gameObject);
        float now = Time.realtimeSinceStartup;

        if (m_TimerContainer.ContainsKey(timerName))
        {
            Debug.LogWarning(string.Format(" 錯誤!! [{0}] 此計時器還沒結束!! 重複使用", timerName));
            return;
        }

        m_TimerContainer.Add(timerName, now);
    }

    public void ShowPassTime(string timerName)
    {
        float now = Time.realtimeSinceStartup;
        if (!m_TimerContainer.ContainsKey(timerName))
        {
            Debug.LogWarning(string.Format(" 錯誤!! [{0}] 沒有此計時器的名稱，請先 SetTimerStart", timerName));
            return;
        }

        float startTime = m_TimerContainer[timerName];
        float passTime = (now - startTime);

        ZalleNo.Log(MsgLv.ENUM_TestCreatMapTime, "[{0}] : 經過了 [{1}] 秒", timerName, passTime);
        // Removing the name ends the timer, so SetTimerStart can use the same name again.
        m_TimerContainer.Remove(timerName);
    }

    public float GetExcessCDTime(System.Object obj, float cdTime)
    {
        if(obj == null)
        {
            Debug.LogError("Error obj is Null");
            return 0;
        }

        float excessCDTime = 0f;
        if (m_ObjStartTimeContainer.ContainsKey(obj))
        {
            float btnStartTime = m_ObjStartTimeContainer[obj];
            // This is the time left. For example, a start at 10.0, cdTime 3 and now 11.5 give 1.5.
            // An unknown object, or a cooldown already over, gives 0.
            excessCDTime = (btnStartTime + cdTime) - Time.realtimeSinceStartup;
        }

        if(excessCDTime <= 0)
        {
            excessCDTime = 0;
        }
        return excessCDTime;
    }



    // 取得 m_GameObjStartTimeContainer 的 Size
    public int GetGameObjCDTimeContainerSize()
    {
        return m_GameObjStartTimeContainer.Count;
    }

    // 清空 m_GameObjStartTimeContainer
    public void ClearGameObjCDTimContainer()
    {
        m_GameObjStartTimeContainer.Clear();
    }


    // 用來記錄不同 obj 的時間戳記
    private Dictionary<GameObject, float> m_GameObjStartTimeContainer = new Dictionary<GameObject, float>();
    /// <summary>
    /// Keys compare by the object's own equality, so value-type or string keys share one entry per
    /// equal value.
    /// </summary>
    private Dictionary<System.Object, float> m_ObjStartTimeContainer = new Dictionary<System.Object, float>();
    private Dictionary<string, float> m_TimerContainer = new Dictionary<string, float>();
}
