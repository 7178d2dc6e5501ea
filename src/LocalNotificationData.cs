/*
 * Schedules local notifications from the current role state and the event table, and cancels them
 * by ID. SetNotificationForAllNeed runs the per-feature schedulers; each computes the seconds
 * until something finishes or starts and passes them to LocalNotificationSys.AddNotification under
 * an ID taken from the enum. CancelAllNotification cancels every enum ID below NewbieGacha1, so
 * the newbie gacha series survives and is handled only by NotificationForNewbieGacha and
 * CancelNewbieGachaNotification. Times come from UTC plus CorrectionTime or from ServerTimeNow.
 */
using UnityEngine;
using System;

public class LocalNotificationData
{
    /// <summary>
    /// Values are the unique notification IDs passed to the plugin; the building block 100 to 104
    /// gives up to five separate building reminders, and MAX evaluates to 10007.
    /// </summary>
    public enum ENUM_LocalNotificationType
    {
        BuildingBuildAndUpgrade1 = 100, //建築完成or升級完成
        BuildingBuildAndUpgrade2 = 101, //建築完成or升級完成
        BuildingBuildAndUpgrade3 = 102, //建築完成or升級完成
        BuildingBuildAndUpgrade4 = 103, //建築完成or升級完成
        BuildingBuildAndUpgrade5 = 104, //建築完成or升級完成

        GodPowerUpgrade = 200, //神力升級完成
        GodPowerPray = 300, //祈禱神符完成

        EventBegin = 400, //節慶開始
        EventEnd = 401, //節慶結束

        PVPList = 500, //PVP列表可刷新
        ResourceProduction = 600, //資源生滿
        SlotBonusAvailable = 700, //免費Slot可用
        /// <summary>
        /// IDs from here up are at or above the cancel cutoff used in CancelAllNotification.
        /// </summary>
        NewbieGacha1 = 10000, //新手扭蛋1
        NewbieGacha2 = 10001, //新手扭蛋2
        NewbieGacha3 = 10002, //新手扭蛋3
        NewbieGacha4 = 10003, //新手扭蛋4
        NewbieGacha5 = 10004, //新手扭蛋5
        NewbieGacha6 = 10005, //新手扭蛋6
        NewbieGacha7 = 10006, //新手扭蛋7

        MAX,
    }
    //******************************
    /// <summary>
    /// 設定所有NotificationForService
    /// </summary>
    public void SetNotificationForAllNeed()
    {
        //建築物
        NotificationForBuildingComplete();
        //神力
        NotificationForGodPowerUpgradeComplete();
        // Resource production and the newbie gacha series are not scheduled here.
        NotificationForGodPowerPrayComplete();
        //活動
        NotificationForEventBegin();
        NotificationForEventEnd();
        //PVP
        NotificationForPVPList();

        //免費Slot敲機
        NotificationForFreeSlotBonus();
    }

    /// <summary>
    /// 取消應該上一次設定的所有NotificationForService
    /// </summary>
    public void CancelAllNotification()
    {
        // Enum.GetValues includes MAX, which is also skipped by the cutoff below.
        foreach (ENUM_LocalNotificationType tLocalNotificationType in Enum.GetValues(typeof(ENUM_LocalNotificationType)))
        {
            // IDs 100 through 700 are cancelled, including ResourceProduction, which is never
            // scheduled in this class.
            if ((int)tLocalNotificationType < (int)ENUM_LocalNotificationType.NewbieGacha1) //不要取消開服推播
            {
                Project2App.instance.LocalNotificationSys.CancelNotification((int)tLocalNotificationType);
            }
        }
    }

    //******************************
    //由於IOS有距制推播數量, 因此我們不通知城改等級, 改通知建築物等級
    void NotificationForBuildingComplete()
    {
        // Offset from the BuildingBuildAndUpgrade1 ID, one per building reminder, up to
        // BuildingBuildAndUpgrade5.
        int id_UniqueMagic = 0;
        // Iterates the role's building dictionary; the offset stops growing once five reminders
        // are set.
        foreach (var BuildingData in Project2App.instance.roleSystem.GetRoleData().buildingData)
        {
            // Completed buildings are also examined; the remaining-time test below drops any whose
            // build time has already elapsed.
            if (BuildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Completed ||
                BuildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            {
                S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(BuildingData.Value.tmpID);
                DateTime nowTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

                var totalBuildTime = new System.TimeSpan(0, 0, unitTmp.BuildTime);
                var passBuildTime = nowTime - BuildingData.Value.createTime;
                // Remaining = BuildTime − (now − createTime); for example BuildTime 3600 s and a
                // building created 1000 s ago leave 2600 s, scheduled at 2601 s.
                var restTime = totalBuildTime - passBuildTime;
                if (restTime.TotalSeconds > 0)
                {
                    string msg = string.Format(GameDataDB.StrID(500), unitTmp.Level, unitTmp.Name_CH);
                    Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(restTime.TotalSeconds + 1), (int)ENUM_LocalNotificationType.BuildingBuildAndUpgrade1 + id_UniqueMagic);
                    Debug.Log("設定本地推播, 在" + (int)(restTime.TotalSeconds + 1) + "秒後, 顯示: " + msg);
                    id_UniqueMagic++;
                    // After the fifth reminder the offset becomes 5, which exceeds 104 − 100 = 4,
                    // so the loop stops.
                    if (id_UniqueMagic > (int)ENUM_LocalNotificationType.BuildingBuildAndUpgrade5 - (int)ENUM_LocalNotificationType.BuildingBuildAndUpgrade1)
                    {
                        break;
                    }
                }
            }
        }
    }

    void NotificationForGodPowerUpgradeComplete()
    {
        // Skips the dictionary walk entirely when no god power is upgrading.
        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            foreach (var GodPowerPair in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                // Template key is (Key + 1) × 10 + level; for example key 0 at level 3 reads
                // template 13.
                S_GodPower_Tmp gpTmp = GameDataDB.GodPowerDB.GetData((GodPowerPair.Key + 1) * 10 + GodPowerPair.Value.lv);
                DateTime nowTime = DateTime.UtcNow + Project2App.instance.CorrectionTime; ;
                var totalUpgradeTime = new System.TimeSpan(0, 0, gpTmp.UpgradeTime);
                var passUpgradeTime = nowTime - GodPowerPair.Value.upgradeTime;
                var restTime = totalUpgradeTime - passUpgradeTime;
                if (restTime.TotalSeconds > 0)
                {
                    string msg = string.Format(GameDataDB.StrID(503), gpTmp.Name_CH);
                    Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(restTime.TotalSeconds + 1), (int)ENUM_LocalNotificationType.GodPowerUpgrade);
                    Debug.Log("設定本地推播, 在" + (int)(restTime.TotalSeconds + 1) + "秒後, 顯示: " + msg);
                    // Only the first god power, in dictionary order, with time left gets a
                    // notification, since all share the single GodPowerUpgrade ID.
                    break;
                }
            }
        }
    }
    void NotificationForGodPowerPrayComplete()
    {
        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            // The remaining time comes as whole seconds from the role data; a non-positive result
            // schedules nothing.
            var restTime = new System.TimeSpan(0, 0, Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime(0));
            if (restTime.TotalSeconds > 0)
            {
                string msg = GameDataDB.StrID(504);
                Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(restTime.TotalSeconds + 1), (int)ENUM_LocalNotificationType.GodPowerPray);
                Debug.Log("設定本地推播, 在" + (int)(restTime.TotalSeconds + 1) + "秒後, 顯示: " + msg);
            }
        }
    }

    void NotificationForEventBegin()
    {
        // Event reminders are set only from castle level 3 upward.
        if (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3)
        {
            S_Event_Tmp tmpEvent = null;
            // Starting bound of seven days; only an event starting strictly sooner can be chosen,
            // so the loop keeps the soonest start.
            System.TimeSpan spanShortest = new System.TimeSpan(0, 0, 7 * 24 * 3600);
            int nCount = GameDataDB.EventDB.GetDataSize();
            int nPos = 0;
            for (int i = 0; i < nCount; ++i)
            {
                // Base event rows sit at multiples of 10; the scan stops at the first missing base
                // row.
                nPos = i * 10;
                S_Event_Tmp tmpNowEvent = GameDataDB.EventDB.GetData(nPos);
                if (tmpNowEvent == null)
                {
                    break;
                }
                // Rows are skipped unless Cycle is a weekday number 0 to 6 (compared with
                // DayOfWeek, Sunday = 0), BeginHour is 0 to 23 and DurationHour is 1 to 72.
                if (tmpNowEvent.Cycle < 0 || tmpNowEvent.Cycle > 6 || tmpNowEvent.BeginHour < 0 || tmpNowEvent.BeginHour > 23 || tmpNowEvent.DurationHour < 1 || tmpNowEvent.DurationHour > 72)
                {
                    continue;
                }

                //PVPRivalLv需要匹配
                if (tmpNowEvent.PvpLv > 0)
                {
                    // A PvP-tiered event is replaced by the row for the role's PvP level; for
                    // example base row 20 with pvpLv 3 reads row 22, which must itself carry PvpLv
                    // 3.
                    nPos = nPos + Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv - 1;
                    tmpNowEvent = GameDataDB.EventDB.GetData(nPos);
                    if (tmpNowEvent == null || tmpNowEvent.PvpLv != Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv)
                    {
                        continue;
                    }
                }

                //需要打敗冒險關卡
                if (tmpNowEvent.PveTmpID >= 0)
                {
                    // An event tied to a PvE level is considered only once that level has a score
                    // of at least 1.
                    S_PveLevelData tPveData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(tmpNowEvent.PveTmpID);
                    if (tPveData == null || tPveData.score < 1)
                    {
                        continue;
                    }
                }

                DateTime nowTime = Project2App.instance.ServerTimeNow;

                // Days until the event weekday; for example Cycle 2 (Tuesday) on a Friday (5)
                // gives −3, wrapped to 4. On the same day an already passed hour pushes it a week
                // ahead.
                int nNextDay = tmpNowEvent.Cycle - (int)nowTime.DayOfWeek;
                if (nNextDay == 0)
                {
                    if (nowTime.Hour > tmpNowEvent.BeginHour)
                    {
                        nNextDay = 7;
                    }
                }
                else if (nNextDay < 0)
                {
                    nNextDay = nNextDay + 7;
                }

                DateTime tNextEventDate = nowTime.AddDays(nNextDay);
                // The start is set to BeginHour:00:00 on that date; when the current hour equals
                // BeginHour the start is not in the future and the positive-span test below drops
                // it.
                tNextEventDate = new System.DateTime(tNextEventDate.Year, tNextEventDate.Month, tNextEventDate.Day, tmpNowEvent.BeginHour, 0, 0);
                ZalleNo.Log(tNextEventDate + tmpNowEvent.Name_CH);
                System.TimeSpan span2Event = tNextEventDate.Subtract(nowTime);

                if (span2Event.TotalSeconds > 0 && span2Event < spanShortest)
                {
                    spanShortest = span2Event;
                    tmpEvent = tmpNowEvent;
                }
            }

            if (tmpEvent != null)
            {
                string msg = string.Format(GameDataDB.StrID(501), tmpEvent.Name_CH);
                // The begin notice fires 60 seconds after the computed start.
                Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(spanShortest.TotalSeconds + 60), (int)ENUM_LocalNotificationType.EventBegin);
                ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(spanShortest.TotalSeconds + 60) + "秒後, 顯示: " + msg);
            }
        }
    }
    void NotificationForEventEnd()
    {
        // Same castle gate, table scan and filters as the begin scheduler; only the target time
        // differs.
        if (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3)
        {
            S_Event_Tmp tmpEvent = null;
            System.TimeSpan spanShortest = new System.TimeSpan(0, 0, 7 * 24 * 3600);
            int nCount = GameDataDB.EventDB.GetDataSize();
            int nPos = 0;
            for (int i = 0; i < nCount; ++i)
            {
                nPos = i * 10;
                S_Event_Tmp tmpNowEvent = GameDataDB.EventDB.GetData(nPos);
                if (tmpNowEvent == null)
                {
                    break;
                }
                if (tmpNowEvent.Cycle < 0 || tmpNowEvent.Cycle > 6 || tmpNowEvent.BeginHour < 0 || tmpNowEvent.BeginHour > 23 || tmpNowEvent.DurationHour < 1 || tmpNowEvent.DurationHour > 72)
                {
                    continue;
                }

                //PVPRivalLv需要匹配
                if (tmpNowEvent.PvpLv > 0)
                {
                    nPos = nPos + Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv - 1;
                    tmpNowEvent = GameDataDB.EventDB.GetData(nPos);
                    if (tmpNowEvent == null || tmpNowEvent.PvpLv != Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv)
                    {
                        continue;
                    }
                }

                //需要打敗冒險關卡
                if (tmpNowEvent.PveTmpID >= 0)
                {
                    S_PveLevelData tPveData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(tmpNowEvent.PveTmpID);
                    if (tPveData == null || tPveData.score < 1)
                    {
                        continue;
                    }
                }
				
                DateTime nowTime = Project2App.instance.ServerTimeNow;

                // End weekday and hour come from adding the duration to the start; for example
                // Cycle 6 at hour 20 with 30 hours gives day 7, hour 26, then carry to hour 2, day
                // 8, wrapped to 1 (Monday 02:00).
                int nEventEndDay = tmpNowEvent.Cycle + tmpNowEvent.DurationHour / 24;
                int nEventEndHour = tmpNowEvent.BeginHour + tmpNowEvent.DurationHour % 24;
                if (nEventEndHour >= 24)
                {
                    nEventEndHour -= 24;
                    nEventEndDay++;
                }
                // One wrap is enough: with Cycle at most 6 and DurationHour at most 72 the day
                // never exceeds 10.
                if (nEventEndDay > 6)
                {
                    nEventEndDay -= 7;
                }
                // Same weekday distance logic as the begin scheduler, applied to the end weekday
                // and end hour.
                int nNextDay = nEventEndDay - (int)nowTime.DayOfWeek;
                if (nNextDay == 0)
                {
                    if (nowTime.Hour > nEventEndHour)
                    {
                        nNextDay = 7;
                    }
                }
                else if (nNextDay < 0)
                {
                    nNextDay = nNextDay + 7;
                }

                DateTime tNextEventEndDate = nowTime.AddDays(nNextDay);
                tNextEventEndDate = new System.DateTime(tNextEventEndDate.Year, tNextEventEndDate.Month, tNextEventEndDate.Day, nEventEndHour, 0, 0);
                ZalleNo.Log(MsgLv.ENUM_Notifi, tNextEventEndDate + tmpNowEvent.Name_CH);
                System.TimeSpan span2Event = tNextEventEndDate.Subtract(nowTime);

                if (span2Event.TotalSeconds > 0 && span2Event < spanShortest)
                {
                    spanShortest = span2Event;
                    tmpEvent = tmpNowEvent;
                }
            }

            // The end notice fires 3660 seconds (one hour and one minute) before the end, and is
            // skipped when the end is closer than that; an end 7200 s away fires at 3540 s.
            if (tmpEvent != null && ((spanShortest.TotalSeconds - 3600 - 60) > 0))
            {
                string msg = string.Format(GameDataDB.StrID(502), tmpEvent.Name_CH);
                Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(spanShortest.TotalSeconds - 3600 - 60), (int)ENUM_LocalNotificationType.EventEnd);
                ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(spanShortest.TotalSeconds - 3600 - 60) + "秒後, 顯示: " + msg);
            }
        }
    }

    void NotificationForPVPList()
    {
        // Three refreshes per listing; nothing is scheduled once refreshRivalListCount reaches 3.
        if (3 - Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount > 0) //這次Listing可以刷新跳過
        {
            int nRivalCD = Project2App.instance.roleSystem.GetRoleData().GetPvpRivalListCD_ByCastleLv();
            int extraLeft = 3 - Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount - 1;

            // Delay = remaining extra refreshes × castle-level cooldown + the GUI's free-refresh
            // remaining time; with count 1, cooldown 600 and 120 s remaining this is 720 s,
            // scheduled at 721 s.
            System.TimeSpan spanTo = new System.TimeSpan(0, 0, extraLeft * nRivalCD + (int)Singleton<GUIPVP>.instance.GetFreeRefreshRemainTime().TotalSeconds);
            string msg = GameDataDB.StrID(505);
            Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(spanTo.TotalSeconds + 1), (int)ENUM_LocalNotificationType.PVPList);
            ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(spanTo.TotalSeconds + 1) + "秒後, 顯示: " + msg);
        }
    }

    /// <summary>
    /// Not part of SetNotificationForAllNeed; each of the seven reminders has its own ID so
    /// CancelNewbieGachaNotification can remove one.
    /// </summary>
    public void NotificationForNewbieGacha()
    {
        //發送開服敲機推播
        DateTime nowTime = Project2App.instance.ServerTimeNow;
        // Time to the next midnight of server time plus 12 hours, i.e. 12:00 the next day; at
        // 15:30:00 this is 24 − 15.5 + 12 = 20.5 hours (73800 s).
        System.TimeSpan day1 = new System.TimeSpan(24, 0, 0) - new System.TimeSpan(nowTime.Hour, nowTime.Minute, nowTime.Second) + new System.TimeSpan(12, 0, 0);
        // Each later reminder is exactly 24 hours after the previous one.
        System.TimeSpan day2 = day1 + new System.TimeSpan(24, 0, 0);
        System.TimeSpan day3 = day2 + new System.TimeSpan(24, 0, 0);
        System.TimeSpan day4 = day3 + new System.TimeSpan(24, 0, 0);
        System.TimeSpan day5 = day4 + new System.TimeSpan(24, 0, 0);
        System.TimeSpan day6 = day5 + new System.TimeSpan(24, 0, 0);
        System.TimeSpan day7 = day6 + new System.TimeSpan(24, 0, 0);

        string msg = GameDataDB.StrID(507);
        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(day1.TotalSeconds + 1), (int)ENUM_LocalNotificationType.NewbieGacha1);
        ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(day1.TotalSeconds + 1) + "秒後, 顯示: " + msg);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(day2.TotalSeconds + 1), (int)ENUM_LocalNotificationType.NewbieGacha2);
        ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(day2.TotalSeconds + 1) + "秒後, 顯示: " + msg);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(day3.TotalSeconds + 1), (int)ENUM_LocalNotificationType.NewbieGacha3);
        ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(day3.TotalSeconds + 1) + "秒後, 顯示: " + msg);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(day4.TotalSeconds + 1), (int)ENUM_LocalNotificationType.NewbieGacha4);
        ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(day4.TotalSeconds + 1) + "秒後, 顯示: " + msg);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(day5.TotalSeconds + 1), (int)ENUM_LocalNotificationType.NewbieGacha5);
        ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(day5.TotalSeconds + 1) + "秒後, 顯示: " + msg);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(day6.TotalSeconds + 1), (int)ENUM_LocalNotificationType.NewbieGacha6);
        ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(day6.TotalSeconds + 1) + "秒後, 顯示: " + msg);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(day7.TotalSeconds + 1), (int)ENUM_LocalNotificationType.NewbieGacha7);
        ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(day7.TotalSeconds + 1) + "秒後, 顯示: " + msg);
    }

    public void CancelNewbieGachaNotification(int gachaID)
    {
        // Maps gachaID onto the series by subtracting 220; gachaID 220 cancels 10000
        // (NewbieGacha1) and 226 cancels 10006 (NewbieGacha7).
        int nid = (int)ENUM_LocalNotificationType.NewbieGacha1 + gachaID - 220;
        Project2App.instance.LocalNotificationSys.CancelNotification(nid);
    }

    public void NotificationForFreeSlotBonus()
    {
        // Two free spins; nothing is scheduled once freeSpinCount reaches 2.
        int leftCount = 2 - Project2App.instance.roleSystem.GetRoleData().slotBonusData.freeSpinCount;
        if (leftCount > 0)
        {
            // Delay = (left − 1) × 18000 s + the GUI's time until the slot is available; with both
            // spins left and 100 s to wait this is 18100 s, scheduled at 18101 s.
            System.TimeSpan restTime = new System.TimeSpan(0, 0, (leftCount - 1) * 18000 + (int)Singleton<GUISlotReward>.instance.GetSlotAvailableTime().TotalSeconds);

            string msg = GameDataDB.StrID(508);
            Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), msg, (int)(restTime.TotalSeconds + 1), (int)ENUM_LocalNotificationType.SlotBonusAvailable);
            ZalleNo.Log(MsgLv.ENUM_Notifi, "設定本地推播, 在" + (int)(restTime.TotalSeconds + 1) + "秒後, 顯示: " + msg);
        }
    }

}
