/*
 * Bridges notification scheduling to an Android Java plugin and ties it to the app lifecycle. The
 * plugin object is created and initialised on first use of m_Plugin, and every call goes through
 * its static sendNotification or cancelNotification methods. Pausing while connected to the game
 * server, or quitting, asks the LocalNotificationData instance to schedule everything; resuming
 * cancels its IDs again. That data object reaches back into this class through
 * Project2App.instance.LocalNotificationSys.
 */
using UnityEngine;
using System;

public class LocalNotificationSystem
{
    AndroidJavaObject m_plugin;
    public AndroidJavaObject m_Plugin
    {
        get
        {
            // Lazy creation: the Java object is built and its static Init called only on first
            // access, so no plugin work happens before the first notification call.
            if (m_plugin == null)
            {
                m_plugin = new AndroidJavaObject("com.nortano.localnotify.LocalNotification");
                m_plugin.CallStatic("Init");
            }
            return m_plugin;
        }
    }

    public void OnApplicationInit()
    {

    }

    public void OnApplicationPause(bool paused)
    {
        // Scheduling on pause needs a live game server connection; without one nothing is
        // scheduled.
        if (paused)
        {
            if (Project2App.instance.serverSevice.IsConnectToGameServer())
            {
                SetNotificationForAllNeed();
            }
        }
        else
        {
            //取消所有推播
            CleanNotification();
        }
    }

    public void OnApplicationQuit()
    {
        // Quitting schedules without the connection check used on pause.
        SetNotificationForAllNeed();
    }

    public void AddNotification(string title, string message, int addSeconds, int unique_id = -1)
    {
        // The title is also passed as the ticker text.
        SetNotification(title, title, message, addSeconds, unique_id);
    }


    public void AddNotification(string title, string message, int hour, int minute, bool isRepeatDay, int unique_id = -1)
    {
        // Keeps the current second and today's date; a time that has already passed today is
        // moved to the same time tomorrow.
        DateTime tTarget = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, DateTime.Now.Second);
        if (tTarget <= DateTime.Now)
            tTarget = tTarget.AddDays(1);
        // The local target time is converted to UTC ticks for the plugin's absolute-time overload.
        long UtcTicks = tTarget.ToUniversalTime().Ticks;
        SetNotification(title, title, message, UtcTicks, isRepeatDay, unique_id);
    }
    void SetNotification(string tickerText, string title, string message, int addSeconds, int unique_id = -1)
    {
        // The relative overload passes an int delay in seconds; the other overload passes long UTC
        // ticks plus the repeat flag.
        m_Plugin.CallStatic("sendNotification", tickerText, title, message, addSeconds, unique_id);
    }
    void SetNotification(string tickerText, string title, string message, long UtcTicks, bool isRepeatDay, int unique_id = -1)
    {
        m_Plugin.CallStatic("sendNotification", tickerText, title, message, UtcTicks, isRepeatDay, unique_id);
    }

    void SetNotificationForAllNeed()
    {
        localNotificationData.SetNotificationForAllNeed();
        ZalleNo.Log(MsgLv.ENUM_Notifi, "Call SetNotificationForAllNeed Scuess!!");
    }

    /// <summary>
    /// Cancelling uses the same unique ID that was given when scheduling.
    /// </summary>
    public void CancelNotification(int unique_id)
    {
        m_Plugin.CallStatic("cancelNotification", unique_id);
    }

    void CancelAllNotification()
    {
        localNotificationData.CancelAllNotification();
    }

    public void CleanNotification()
    {
        CancelAllNotification();
        ZalleNo.Log("Call CleanNotification Scuess!!");
    }

    public static void NotificationMessage(string title, string message, int hour, int Minute, bool isRepeatDay)
    {
        int year = System.DateTime.Now.Year;
        int month = System.DateTime.Now.Month;
        int day = System.DateTime.Now.Day;
        DateTime newDate = new DateTime(year, month, day, hour, Minute, 0);
        NotificationMessage(title, message, newDate, isRepeatDay);
    }

    public static void NotificationMessage(string title, string message, DateTime newDate, bool isRepeatDay)
    {

    }
    /// <summary>
    /// Single data instance whose schedulers and cancel list are driven by the lifecycle methods
    /// above.
    /// </summary>
    public LocalNotificationData localNotificationData = new LocalNotificationData();
}
