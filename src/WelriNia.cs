using Facebook.Unity;
using LitJson;
using MsgPack.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Robot;

public class WelriNia : MonoBehaviour
{
    public static void InsertionSort<T>(IList<T> list, Comparison<T> comparison)
    {
        if (list == null)
            throw new ArgumentNullException("list");
        if (comparison == null)
            throw new ArgumentNullException("comparison");

        var count = list.Count;
        for (int j = 1; j < count; j++)
        {
            var key = list[j];

            int i = j - 1;
            for (; i >= 0 && comparison(list[i], key) > 0; i--)
            {
                list[i + 1] = list[i];
            }
            list[i + 1] = key;
        }
    }

    public static string TimeSpanToString(TimeSpan value)
    {
        StringBuilder timeStr = new StringBuilder();
        TimeSpan sDefault = new TimeSpan(0);
        if (value <= sDefault)
            return "";

        string strTimeDay = GameDataDB.StrID(185);
        string strTimeHour = GameDataDB.StrID(186);
        string strTimeMin = GameDataDB.StrID(187);
        string strTimeSec = GameDataDB.StrID(188);

        if (value.Days > 0)
        {
            timeStr.Append(value.Days.ToString());
            timeStr.Append(strTimeDay);
            timeStr.Append(" ");
            timeStr.Append(value.Hours.ToString());
            timeStr.Append(strTimeHour);
        }
        else if (value.Hours > 0)
        {
            timeStr.Append(value.Hours.ToString());
            timeStr.Append(strTimeHour);
            timeStr.Append(" ");            
            timeStr.Append(value.Minutes.ToString());
            timeStr.Append(strTimeMin);
        }
        else if (value.Minutes > 0)
        {
            timeStr.Append(value.Minutes.ToString());
            timeStr.Append(strTimeMin);
            timeStr.Append(" ");            
            timeStr.Append(value.Seconds.ToString());
            timeStr.Append(strTimeSec);
        }
        else if (value.Seconds >= 0f)
        {
            // .. view in seconds
            timeStr.Append(value.Seconds.ToString());
            timeStr.Append(strTimeSec);
        }
        else
        {
            return "";
        }       
        return timeStr.ToString();
    }

    public static string TimeSpanToString(long value)
    {
        StringBuilder timeStr = new StringBuilder();        
        if (value <= 0)
            return "0s";
        
        string strTimeDay = GameDataDB.StrID(185);
        string strTimeHour = GameDataDB.StrID(186);
        string strTimeMin = GameDataDB.StrID(187);
        string strTimeSec = GameDataDB.StrID(188);

        long totalSeconds = value; 
        long days = totalSeconds / (60 * 60 * 24);
        long totalSeconds_DaysPart = totalSeconds % (60 * 60 * 24);
        
        long hours = totalSeconds_DaysPart / (60 * 60);
        long totalSeconds_HoursPart = totalSeconds_DaysPart % (60 * 60);
        
        long minutes = totalSeconds_HoursPart / 60;
        long totalSeconds_MinPart = totalSeconds_HoursPart % 60;
        
        long seconds = totalSeconds_MinPart;

        if (days > 0)
        {
            timeStr.Append(days.ToString());
            timeStr.Append(strTimeDay);
            timeStr.Append(" ");
            timeStr.Append(hours.ToString());
            timeStr.Append(strTimeHour);
        }
        else if (hours > 0)
        {
            timeStr.Append(hours.ToString());
            timeStr.Append(strTimeHour);
            timeStr.Append(" ");
            timeStr.Append(minutes.ToString());
            timeStr.Append(strTimeMin);
        }
        else if (minutes > 0)
        {
            timeStr.Append(minutes.ToString());
            timeStr.Append(strTimeMin);
            timeStr.Append(" ");
            timeStr.Append(seconds.ToString());
            timeStr.Append(strTimeSec);
        }
        else if (seconds > 0)
        {
            // .. view in seconds
            timeStr.Append(seconds.ToString());
            timeStr.Append(strTimeSec);
        }
        else
        {
            return "";
        }
        return timeStr.ToString();
    }

    public static string TimeSpanToMixMinuteString(TimeSpan value)
    {
        StringBuilder timeStr = new StringBuilder();
        TimeSpan sDefault = new TimeSpan(0);
        if (value <= sDefault)
            return "";

        string strTimeDay = GameDataDB.StrID(185);
        string strTimeHour = GameDataDB.StrID(186);
        string strTimeMin = GameDataDB.StrID(187);
        string strTimeSec = GameDataDB.StrID(188);

        if (value.Days > 0)
        {
            timeStr.Append(value.Days.ToString());
            timeStr.Append(strTimeDay);
            timeStr.Append(" ");
            timeStr.Append(value.Hours.ToString());
            timeStr.Append(strTimeHour);
        }
        else if (value.Hours > 0)
        {
            timeStr.Append(value.Hours.ToString());
            timeStr.Append(strTimeHour);
            timeStr.Append(" ");
            timeStr.Append(value.Minutes.ToString());
            timeStr.Append(strTimeMin);
        }
        else if (value.Minutes > 0)
        {
            timeStr.Append(value.Minutes.ToString());
            timeStr.Append(strTimeMin);
            timeStr.Append(" ");
            timeStr.Append(value.Seconds.ToString());
            timeStr.Append(strTimeSec);
        }
        else if (value.Seconds >= 0f)
        {
            timeStr.Append("1");
            timeStr.Append(strTimeMin);
        }
        else
        {
            return "";
        }
        return timeStr.ToString();
    }

    public static float GetCameraPosCorrFactor(float value)
    {
        if (value <= 0.5f)
            return 0.7700f;
        else if (value <= 0.6f)
            return 0.8500f;
        else if (value <= 0.7f)
            return 0.9000f;
        else if (value <= 0.8f)
            return 0.9400f;
        else if (value <= 0.9f)
            return 0.9700f;
        else if (value <= 1.0f)
            return 1.0000f;
        else if (value <= 1.1f)
            return 1.0219f;
        else if (value <= 1.2f)
            return 1.0369f;
        else if (value <= 1.3f)
            return 1.0525f;
        else if (value <= 1.4f)
            return 1.0640f;
        else if (value <= 1.5f)
            return 1.0744f;
        else
        {
            return 1.0000f;
        }
    }

    public static TimeSpan CacluLeftTime(DateTime beginTime, TimeSpan requiredTime)
    {
        TimeSpan leftTime = new TimeSpan(0);
        DateTime now = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        leftTime = requiredTime - (now - beginTime);
        return leftTime;
    }

    public static TimeSpan ElapsedTime(DateTime date)
    {
        TimeSpan leftTime = new TimeSpan(0);
        DateTime now = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        leftTime = now - date;
        return leftTime;
    }

    public static TimeSpan RemainTime(DateTime date)
    {
        TimeSpan leftTime = new TimeSpan(0);
        DateTime now = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        leftTime = date - now;
        return leftTime;
    }

    public static Color ConvertRGBToColor(int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    public static Color ConvertRGBToColor(int r, int g, int b, int a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static string GetMoneyStringByType(ENUM_MoneyType emType)
    {
        string sRetStr = "";
        switch (emType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_Gold:
                sRetStr = GameDataDB.StrID(901);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                sRetStr = GameDataDB.StrID(902);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_Coupon:
                sRetStr = GameDataDB.StrID(904);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_Cash:
                sRetStr = GameDataDB.StrID(905);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                sRetStr = GameDataDB.StrID(903);
                break;
            default:
                break;
        }
        return sRetStr;
    }

    public static void ChangeLayersRecursively(Transform trans, string name)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, name);
        }
    }

    public static bool IsTargetInCollider(GameObject target, GameObject collider)
    {
        RaycastHit hit;
        Vector3 upward = new Vector3(0.0f, 0.0f, 1.0f);
        Vector3 TargetPos = target.transform.position;
        TargetPos.y += 55.0f;
        TargetPos.z = -100.0f;
        Ray ret = new Ray(TargetPos, upward);
        Collider testCollider = collider.GetComponent<Collider>();

        if (testCollider.Raycast(ret, out hit, Mathf.Infinity))
        {
            return true;
        }
        return false;
    }

    public static float AngleBetweenPoints(Vector3 from, Vector3 to)
    {
        float deltaY = to.y - from.y;
        float deltaX = to.x - from.x;
        return (Mathf.Atan2(deltaY, deltaX) * 180) / Mathf.PI;
    }

    public static void CaptureScreenshot()
    {
        string sNowTime = DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToString("_HH-mm-ss");
        ScreenCapture.CaptureScreenshot(string.Format("Screenshot_{0}.png", sNowTime));
    }

    public static IEnumerator GetCaptureScreenshot(string filename, Material image)
    {        
        string path = "";
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            path = Application.persistentDataPath;           
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            path = Application.dataPath;            
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            path = Application.dataPath;
            path = path.Replace("/Assets", "");
        }

        Debug.Log("path: " + path);

        WWW www = new WWW("file://" + path + "/" + filename);
        
        yield return www;
        image.mainTexture = www.texture;
    }

    public static IEnumerator CaptureScreenshot2()
    {
        yield return new WaitForEndOfFrame();
        // create a texture, the size of the screen
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        tex.Apply();
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);

        // encode as png
        byte[] png = tex.EncodeToPNG();

        tex.Compress(false);

        string sNowTime = DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToString("_HH-mm-ss");                
        string filename = string.Format("Screenshot_{0}.png", sNowTime);
       
        string path = "";
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        { 
            path = Application.persistentDataPath; 
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            path = Application.dataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            path = Application.dataPath;
            path = path.Replace("/Assets", "");
        }
        path += "/ScreenShot";
        Debug.Log("截圖成功!" + "路徑: " + path);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
            Debug.Log(string.Format("The directory {0} was created.", path));
        }
        
        File.WriteAllBytes(path + "/" + filename, png);
    }

    public static IEnumerator GetCaptureScreenshot2(string filename, Material image)
    {
        string path = "";

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            path = Application.persistentDataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            path = Application.dataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            path = Application.dataPath;
            path = path.Replace("/Assets", "");
        }
        path += "/ScreenShot";

        Debug.Log("path: " + path);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
            Debug.Log(string.Format("The directory {0} was created.", path));
        }

        WWW www = new WWW("file://" + path + "/" + filename);
        yield return www;
        image.mainTexture = www.texture;
    }

    public static float CacluteZFromY(float y)
    {
        return (y - 10000f) * 0.00001f - 0.1f;
    }

    public static bool CheckRewardLimitEnough(ENUM_GiftType giftType, int amount, int giftID)
    {
        int nowQuantity = 0;
        int max = 0;
        switch (giftType)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                {
                    nowQuantity = Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint();
                    max = 10000000;//先放制約
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Gold:
                {
                    nowQuantity = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
                    max = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_SP:
                {
                    nowQuantity = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
                    max = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                {
                    nowQuantity = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
                    max = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
            case ENUM_GiftType.ENUM_GiftType_Item:
                {
                    S_ItemMall_Tmp tmpTarget = GameDataDB.ItemMallDB.GetData(giftID);
                    max = tmpTarget.MaxHeap;
                    S_ItemData nowItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(tmpTarget.GetGUID());
                    if (nowItemData != null)
                    {
                        nowQuantity = nowItemData.count;
                    }
                    else
                    {
                        nowQuantity = 0;
                    }
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                {
                    int nowEPType = (int)giftType - 7;//EPtype從0開始
                    nowQuantity = Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[nowEPType];
                    max = 100000;
                }
                break;
        }

        if (nowQuantity + amount > max)
        {
            return false;
        }

        return true;
    }

    public static void CheckMailRewardLimitEnough(S_MailData mailData, out ENUM_GiftType giftType, out int giftID)
    {
        List<RewardItemData> rewardDatas = new List<RewardItemData>();
        S_GiftBox_Tmp mailPackageTmp = new S_GiftBox_Tmp();
        rewardDatas = GetRewardItemList(mailData, ref mailPackageTmp);
        giftType = ENUM_GiftType.ENUM_GiftType_Null;
        giftID = -1;
        RewardItemData nowRewardItem;
        for (int index = 0; index < rewardDatas.Count; index++)
        {
            nowRewardItem = rewardDatas[index];
            if (CheckRewardLimitEnough(nowRewardItem.m_GiftType, nowRewardItem.m_Amount, nowRewardItem.m_GiftID) == false)
            {                
                giftType = nowRewardItem.m_GiftType;
                giftID = nowRewardItem.m_GiftID;
                return;
            }
        }        
    }

    public static string GetRewardOverString(ENUM_GiftType giftType, int giftID)
    {
        string retRewardOverString = "";

        string strRewardName = "";
        switch (giftType)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
            case ENUM_GiftType.ENUM_GiftType_Gold:
            case ENUM_GiftType.ENUM_GiftType_SP:
                {
                    if (giftType == ENUM_GiftType.ENUM_GiftType_ItemmallPoint)
                    {
                        strRewardName = GameDataDB.StrID(903);
                    }
                    else if (giftType == ENUM_GiftType.ENUM_GiftType_Gold)
                    {
                        strRewardName = GameDataDB.StrID(901);
                    }
                    else
                    {
                        strRewardName = GameDataDB.StrID(902);
                    }
                    retRewardOverString = string.Format(GameDataDB.StrID(7017), strRewardName);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                {
                    strRewardName = GameDataDB.StrID(1432 + (int)giftType - 7);
                    strRewardName = strRewardName.Replace("\n", " ");
                    retRewardOverString = string.Format(GameDataDB.StrID(7017), strRewardName);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                {
                    strRewardName = GameDataDB.ItemMallDB.GetData(giftID).Name_CH;
                    strRewardName = strRewardName.Replace("[L]", " ");
                    retRewardOverString = string.Format(GameDataDB.StrID(7018), strRewardName);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:
                {
                    strRewardName = GameDataDB.StrID(907);
                    retRewardOverString = string.Format(GameDataDB.StrID(7018), strRewardName);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                {
                    retRewardOverString = GameDataDB.StrID(7016);
                }
                break;
            default:
                break;
        }

        return retRewardOverString;
    }

    public static string GetRewardName(ENUM_GiftType giftType, int giftID)
    {
        string retRewardOverString = "";
        switch (giftType)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                retRewardOverString = GameDataDB.StrID(903);
                break;
            case ENUM_GiftType.ENUM_GiftType_Gold:
                retRewardOverString = GameDataDB.StrID(901);
                break;
            case ENUM_GiftType.ENUM_GiftType_SP:
                retRewardOverString = GameDataDB.StrID(902);
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                retRewardOverString = GameDataDB.StrID(1432 + (int)giftType - 7);
                retRewardOverString = retRewardOverString.Replace("\n", " ");
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
            case ENUM_GiftType.ENUM_GiftType_Citizen:
            case ENUM_GiftType.ENUM_GiftType_Item:
                retRewardOverString = GameDataDB.ItemMallDB.GetData(giftID).Name_CH;
                retRewardOverString = retRewardOverString.Replace("[L]", " ");
                break;
            default:
                break;
        }
        return retRewardOverString;
    }

    public static int GetAttackDPS(S_Citizen_Tmp citizenTemplete, int CustomAttack)
    {
        int DPSValue = 0;
        S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(citizenTemplete.SkillID_N);
        if (skillTmp == null)
        {
            Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", SkillID_N: " + citizenTemplete.SkillID_N);
            return DPSValue;
        }
        if (skillTmp.Effect_Power == 0)
            return DPSValue;

        DPSValue = Mathf.RoundToInt(CustomAttack * skillTmp.Effect_Power * 0.01f * 1000f / skillTmp.Touch_AttackDelay);
        return DPSValue;
    }

    public static void DebugErrorLogForUnityEditor(string message)
    {
        #if UNITY_EDITOR
        Debug.LogError(message);
        #endif
    }

    public static bool CheckIfEventAvailable()
    {
        S_EventData eventData = Project2App.instance.roleSystem.GetRoleData().eventData;
        bool result = false;
        for (int i = 0; i < eventData.tmpID.Length; i++)
        {
            if (eventData.tmpID[i] >= 0)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public static bool GetLongestEventRemainTime(ref string remainTime)
    {
        S_EventData eventData = Project2App.instance.roleSystem.GetRoleData().eventData;
        DateTime dateTimeMax = WelriNia.DateTimeAddCorrectionTime(DateTime.UtcNow);
        dateTimeMax.AddYears(1);
        DateTime dateTimeNow = DateTime.UtcNow;
        TimeSpan longestTimeSpan = dateTimeMax - (dateTimeNow + Project2App.instance.CorrectionTime);
        bool result = false;
        for (int i = 0; i < eventData.tmpID.Length; i++)
        {
            if (eventData.tmpID[i] >= 0)
            {
                S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData(eventData.tmpID[i]);
                if (eventTmp != null)
                {
                    var dateTimeEnd = eventData.endTime[i];

                    TimeSpan addTimeByChallengeEventType;
                    if(eventTmp.IsChallenge == 1)
                    {
                        addTimeByChallengeEventType = new TimeSpan(48, 0, 0);
                    }
                    else
                    {
                        addTimeByChallengeEventType = new TimeSpan(0, 0, 0);
                    }

                    TimeSpan remainTiemSpan = dateTimeEnd - (dateTimeNow + Project2App.instance.CorrectionTime + addTimeByChallengeEventType);
                    TimeSpan zeroTimeSpan = new TimeSpan(0);
                    if (remainTiemSpan <= zeroTimeSpan)
                    {
                        remainTiemSpan = zeroTimeSpan;
                    }
                    if (remainTiemSpan > longestTimeSpan)
                    {
                        longestTimeSpan = remainTiemSpan;
                    }
                    result = true;
                }
            }
        }
        if (result)
        {
            remainTime = String.Format("{0}", WelriNia.TimeSpanToString(longestTimeSpan));
        }

        return result;
    }

    // add offset time to DataTime type
    public static System.DateTime DateTimeAddCorrectionTime(System.DateTime time)
    {
        return time.Add(Project2App.instance.CorrectionTime);
    }

    public static string GetRealOpenID(string openID)
    {
        string retRealOpenID = "";
        if (String.IsNullOrEmpty(openID))
            return retRealOpenID;

        retRealOpenID = openID.Remove(0, 2);
        return retRealOpenID;
    }

    public static string ConvertProduceAbility(int value)
    {
        string numberText = ConvertProduceAbilityWithPlusSign(value);
        numberText = string.Format("+{0}", numberText);
        return numberText;
    }

    public static string ConvertProduceAbilityWithPlusSign(int value)
    {
        float a = ((float)value) / 10.0f;

        return string.Format("{0:N1}%", a);
    }

    public static bool m_InviteAfterBindFlag = false;

    public static void AddItemMallBuyCount(int tmpGUID)
    {
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(tmpGUID);
        if (itemMallTmp != null)
        {
            if (itemMallTmp.MaxBuyCount != -1)
            {
                var buyHistoryDatas = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
                var retData = buyHistoryDatas.Find(x => x.itemDBFID.Equals(itemMallTmp.GetGUID()));
                if (retData != null)
                {
                    retData.count++;
                }
                else
                {
                    S_ItemMallBuyHistory newBuyHistoryData = new S_ItemMallBuyHistory();
                    newBuyHistoryData.itemDBFID = itemMallTmp.GetGUID();
                    newBuyHistoryData.count = 1;
                    buyHistoryDatas.Add(newBuyHistoryData);
                }
            }
        }
        else
        {
            DebugErrorLogForUnityEditor("AddItemMallBuyCount 找不到樣板, GUID:" + tmpGUID);
        }
    }

    public static bool IfItemMallBuyCountAvailable(S_ItemMall_Tmp itemMallTmp)
    {        
        if(itemMallTmp.MaxBuyCount <= 0)
        {
            return true;
        }

        var buyHistoryDatas = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
        var retData = buyHistoryDatas.Find(x => x.itemDBFID.Equals(itemMallTmp.GetGUID()));
        if (retData == null)
        {
            return true;
        }
        else
        {
            if(retData.count < itemMallTmp.MaxBuyCount)
            {
                return true;
            }
        }
        return false;
    }

    public static int GetItemMallBuyCount(S_ItemMall_Tmp itemMallTmp)
    {
        var buyHistoryDatas = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
        var retData = buyHistoryDatas.Find(x => x.itemDBFID.Equals(itemMallTmp.GetGUID()));
        if (retData == null)
        {
            return 0;
        }
        return retData.count;
    }

    // 列出費氏數列, i從0開始算
    public static int GetFibonacciNumber(int first, int second, int n)
    {
        int fibonacciValue = 0;
        for (int i = 0; i < n; i++)
        {
            if (i == 0)
            {
                fibonacciValue = first;
            }
            else if (i == 1)
            {
                fibonacciValue = second;
            }
            else if (i >= 2)
            {
                fibonacciValue = first + second;
                first = second;
                second = fibonacciValue;
            }
        }        
        return fibonacciValue;
    }

    public static bool CheckIfAdAvaliable(S_AD_Tmp adTmp)
    {
        if (adTmp.BeginTime != "-1")
        {
            var remainTime = RemainTime(adTmp.GetBeginTime());
            if (remainTime.TotalSeconds > 0)
            {
                return false;
            }
        }
        
        if (adTmp.EndTime != "-1")
        {
            var remainTime = RemainTime(adTmp.GetEndTime());
            if (remainTime.TotalSeconds <= 0)
            {
                return false;
            }
        }

        if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfAdShow(adTmp.GetGUID()) == false)
        {
            return false;
        }

        return true;
    }

    // get ad datas not already shown by array order
    public static List<S_AD_Tmp> GetAdDataToShow()
    {
        List<S_AD_Tmp> retAdDatas = new List<S_AD_Tmp>();
        S_AD_Tmp checkAdTmp;

        GameDataDB.AdDB.ResetByOrder();

        int nowGachaNewbieAdGUID = Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress;

        if(nowGachaNewbieAdGUID >= 0)
        {
            if (nowGachaNewbieAdGUID > 0 && Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree)
            {
                nowGachaNewbieAdGUID -= 1;
            }

            if (nowGachaNewbieAdGUID < GetGachaNewbieCount())
            {
                checkAdTmp = GameDataDB.AdDB.GetData(nowGachaNewbieAdGUID);
                retAdDatas.Add(checkAdTmp);
            }
        }
        
        for (int i = 0; i < GameDataDB.AdDB.GetDataSize(); i++)
        {
            checkAdTmp = GameDataDB.AdDB.GetDataByOrder();

            if (checkAdTmp.GetGUID() <= 6)
            {
                continue;
            }

            if(CheckIfAdAvaliable(checkAdTmp) == false)
            {
                continue;
            }
            retAdDatas.Add(checkAdTmp);
        }
        return retAdDatas;
    }

    // check if show ad for question button and ad date
    public static bool CheckIfShowAd()
    {
        GameDataDB.AdDB.ResetByOrder();

        int nowGachaNewbieAdGUID = Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress;

        for (int i = 0; i < GameDataDB.AdDB.GetDataSize(); i++)
        {
            S_AD_Tmp checkAdTmp = GameDataDB.AdDB.GetDataByOrder();

            if (checkAdTmp.GetGUID() <= 6)
            {
                if(nowGachaNewbieAdGUID >= 0 && nowGachaNewbieAdGUID < GetGachaNewbieCount())
                {
                    return true;
                }
                else
                {
                    continue;
                }
            }

            if (CheckIfAdAvaliable(checkAdTmp) == false)
            {                
                continue;
            }
            return true;            
        }
        return false;
    }

    public static TimeSpan GetNextAdFinishRemainTime()
    {
        List<S_AD_Tmp> adDatas = GetAdDataToShow();

        TimeSpan retTimeSpan;
        TimeSpan MaxTimeSpan = new TimeSpan(999, 10, 10, 10);// set a high time span
        for (int i = 0; i < adDatas.Count; i++)
        {
            S_AD_Tmp adTmp = adDatas[i];
            if(adTmp.EndTime != "-1")
            {
                retTimeSpan = RemainTime(adTmp.GetEndTime());
                if(retTimeSpan < MaxTimeSpan)
                {
                    MaxTimeSpan = retTimeSpan;
                }
            }            
        }
        return MaxTimeSpan;
    }

    // true: can update AD time
    public static bool CheckIfShowAdTimeExpired()
    {
        DateTime nowDateTime = DateTime.UtcNow;
        DateTime adTime = Project2App.instance.m_GameDataManager.m_GameSystemData.NextAdShowTime;

        if (nowDateTime < adTime)
        {
            return false;
        }
        return true;
    }

    public static List<RewardItemData> GetRewardItemList(S_MailData mailData, ref S_GiftBox_Tmp refGiftBoxTmp)
    {
        List<RewardItemData> rewardItemDataList = new List<RewardItemData>();
        S_GiftBox_Tmp mailPackageTmp = null;
        RewardItemData nowRewardItemData = null;
        
        if (mailData.mailType != ENUM_MailType.ENUM_MailType_Sys_ReparationIAP)
        {
            if (mailData.giftBoxID != -1)
            {
                mailPackageTmp = GameDataDB.GiftBoxDB.GetData(mailData.giftBoxID);
                if(mailPackageTmp == null)
                {
                    DebugErrorLogForUnityEditor("無法取得禮包樣版");
                }
                else
                {
                    for (int i = 0; i < mailPackageTmp.Gifts.Count; i++)
                    {
                        S_GiftData refGiftData = mailPackageTmp.Gifts[i];
                        if (refGiftData.Count > 0) // Count判定有可能是-1
                        {
                            nowRewardItemData = new RewardItemData();
                            nowRewardItemData.m_GiftType = refGiftData.Type;
                            nowRewardItemData.m_GiftID = refGiftData.ID;
                            nowRewardItemData.m_Amount = refGiftData.Count;
                            rewardItemDataList.Add(nowRewardItemData);
                        }
                    }
                }
            }

            if (mailData.moneyType != ENUM_MoneyType.ENUM_MoneyType_Priceless && mailData.moneyCount > 0)
            {
                nowRewardItemData = new RewardItemData();
                switch (mailData.moneyType)
                {
                    case ENUM_MoneyType.ENUM_MoneyType_Gold:
                        nowRewardItemData.m_GiftType = ENUM_GiftType.ENUM_GiftType_Gold;
                        break;
                    case ENUM_MoneyType.ENUM_MoneyType_SP:
                        nowRewardItemData.m_GiftType = ENUM_GiftType.ENUM_GiftType_SP;
                        break;
                    case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                        nowRewardItemData.m_GiftType = ENUM_GiftType.ENUM_GiftType_ItemmallPoint;
                        break;
                    default:
                        nowRewardItemData.m_GiftType = ENUM_GiftType.ENUM_GiftType_Null;
                        DebugErrorLogForUnityEditor("貨幣類型錯誤");
                        break;
                }
                nowRewardItemData.m_GiftID = -1;
                nowRewardItemData.m_Amount = mailData.moneyCount;
                if (nowRewardItemData.m_GiftType != ENUM_GiftType.ENUM_GiftType_Null)
                {
                    rewardItemDataList.Add(nowRewardItemData);
                }
            }
        }
        else
        {
            var ItemMallTmp = GameDataDB.ItemMallDB.GetData(mailData.giftBoxID);
            if(ItemMallTmp == null)
            {
                DebugErrorLogForUnityEditor("取不到 item mall 樣板");
                return rewardItemDataList;
            }

            if(ItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15 ||
                ItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30)
            {
                return rewardItemDataList;
            }
            
            if (ItemMallTmp.Count > 0)
            {
                nowRewardItemData = new RewardItemData();
                nowRewardItemData.m_GiftType = ENUM_GiftType.ENUM_GiftType_ItemmallPoint;
                nowRewardItemData.m_GiftID = -1;
                nowRewardItemData.m_Amount = ItemMallTmp.Count;
                rewardItemDataList.Add(nowRewardItemData);
            }

            mailPackageTmp = GameDataDB.GiftBoxDB.GetData(ItemMallTmp.RelationGUID);
            if (mailPackageTmp == null)
            {
                DebugErrorLogForUnityEditor("無法取得禮包樣版");
                return rewardItemDataList;
            }

            for (int i = 0; i < mailPackageTmp.Gifts.Count; i++)
            {
                S_GiftData refGiftData = mailPackageTmp.Gifts[i];
                if (refGiftData.Count > 0) // Count判定有可能是-1
                {
                    nowRewardItemData = new RewardItemData();
                    nowRewardItemData.m_GiftType = refGiftData.Type;
                    nowRewardItemData.m_GiftID = refGiftData.ID;
                    nowRewardItemData.m_Amount = refGiftData.Count;
                    rewardItemDataList.Add(nowRewardItemData);
                }
            }
        }

        if(refGiftBoxTmp != null)
            refGiftBoxTmp = mailPackageTmp;
        return rewardItemDataList;
    }

    public static void InitAssignedCitizenCount()
    {
        m_LastBarrackCitizenCount = GetAssignedCitizenCount();
    }

    public static int GetAssignedCitizenCount()
    {
        int[] citizenGUIDList = Project2App.instance.roleSystem.GetRoleData().barrackData.citizenGUID;
        int AssignedCount = 0;
        for(int i = 0; i < citizenGUIDList.Length; i++)
        {
            if (citizenGUIDList[i] >= 0)
                AssignedCount += 1;
        }
        return AssignedCount;
    }

    public static int m_LastBarrackCitizenCount = -1;
    public static void CheckAndShowCitizenCountChangedMsg()
    {
        if (m_LastBarrackCitizenCount != GetAssignedCitizenCount())
        {
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3217));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3218));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OpenBarrack);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(CancelOpenBarrack);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    public static void OpenBarrack(tk2dUIItem uiItem)
    {
		Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
    }
    public static void CancelOpenBarrack(tk2dUIItem uiItem)
    {
        InitAssignedCitizenCount();
    }

    public static bool CheckIfCanBuyMaxCitizen()
    {
        int canBuySpaceExpandLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);

        bool isCanBuy = false;

        for(int GUID = 1100; GUID <= 1109; GUID++)
        {
            S_ItemMall_Tmp refItemMallTmp = GameDataDB.ItemMallDB.GetData(GUID);
            if(refItemMallTmp != null && refItemMallTmp.Show != 0 &&
                refItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen &&
                (refItemMallTmp.GUID % 100 +1) >= canBuySpaceExpandLv)
            {
                isCanBuy = true;
                break;
            }
        }
        return isCanBuy;
    }

    public static void CheckFriendList()
	{
		List<string> fbIDList;
		List<string> deleteFriend_Fb = new List<string>();
		List<int> deleteFriend_Slot = new List<int>();

		Dictionary<int, S_FriendData> nowFinendData = Project2App.instance.roleSystem.GetRoleData().friendData;
		fbIDList = Project2App.instance.FacebookSys.GetAllFriendID();
		if(fbIDList == null)
		{
			fbIDList = new List<string>();
		}

		bool isNotFriend = false;
		string nowFbID = "";

		for(int i = 0; i < fbIDList.Count; i++)
		{
			//判斷facebook是否還是friend
			nowFbID = fbIDList[i];
			isNotFriend = false;
			foreach(var keys in nowFinendData)
			{
				string openid  = keys.Value.openID.Split('_')[1];
				if(string.Equals(nowFbID, openid))
				{
					isNotFriend = true;
					break;
				}
			}
			if(!isNotFriend)
			{
				deleteFriend_Fb.Add(nowFbID);
			}
		}

		//facebook中過還是friend的數量+ 玩家本身好友列表的數量 > 最大上限時， 需要刪去多的數量
		if(nowFinendData.Count + deleteFriend_Fb.Count > 100)
		{
			int needRemoveCount = 100 - nowFinendData.Count;
			int needDeleteCount = (nowFinendData.Count + deleteFriend_Fb.Count)- 100;
			//找出已經不是friend的資料，刪除
			int count = 0;
			foreach(var keys in nowFinendData)
			{
				nowFbID = keys.Value.openID.Split('_')[1];
				isNotFriend = false;
				for(int i = 0; i < fbIDList.Count; i++)
				{
					if(string.Equals(nowFbID, fbIDList[i]))
					{
						isNotFriend = true;
						break;
					}
				}
				if(!isNotFriend)
				{
					count++;
					deleteFriend_Slot.Add(keys.Key);
				}
				if(count == needDeleteCount)
				{
					break;
				}
			}

			if(deleteFriend_Fb.Count > deleteFriend_Slot.Count + needRemoveCount)
			{
				int subCount = deleteFriend_Fb.Count - deleteFriend_Slot.Count - needRemoveCount;
				deleteFriend_Fb.RemoveRange(0, subCount);
			}

			while(deleteFriend_Slot.Count > 0)
			{
                JsonSlot_Friend.DelFriend(deleteFriend_Slot[0]);
				deleteFriend_Slot.RemoveAt(0);
			}
		}
			
		while(deleteFriend_Fb.Count > 0)
		{
			string[] fbList;
			if(deleteFriend_Fb.Count > 10)
			{
				List<string> temp = new List<string>();
				do
				{
					temp.Add(deleteFriend_Fb[0]);
					deleteFriend_Fb.RemoveAt(0);
				}while(temp.Count < 10);
				fbList = temp.ToArray();
			}
			else
			{
				fbList = deleteFriend_Fb.ToArray();
				deleteFriend_Fb.Clear();
			}
			JsonSlot_Friend.AddFriend(fbList);
		}
	}

    public static void InviteFbFriend(bool inviteFriendByDailyMission = false)
    {
        m_InviteFriendByDailyMission = inviteFriendByDailyMission;
        if ((int)Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == 0)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1832));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1833));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnInviteAfterBindButtonClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();            
        }
        else
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1834));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1835));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnInviteOKButtonClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();            
        }        
    }

    public static void OnInviteAfterBindButtonClick(tk2dUIItem clickedUIItem)
    {
        m_InviteAfterBindFlag = true;
        Singleton<GUIOption>.instance.OnFbButtonClick(clickedUIItem);
    }

    public static void OnInviteOKButtonClick(tk2dUIItem clickedUIItem)
    {        
        Project2App.instance.FacebookSys.FBAppRequest(OnFBInviteDone);
    }

    public static bool m_InviteFriendByDailyMission = false;

    public static void OnFBInviteDone(IAppRequestResult result)
    {
        if (result.Error != null)
        {
            Debug.LogWarning("邀請失敗! " + "Facebook錯誤代碼: " + result.Error);
            return;
        }

        FB_AppRequest Response = JsonMapper.ToObject<FB_AppRequest>(result.RawResult);
        Debug.LogWarning("FBResult_AppRequest:" + result.ToString());

        if (Response.to != null && Response.to.Length != 0)
        {
            if (m_InviteFriendByDailyMission)
            {
                Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_InviteFriend, 0, 0);
                m_InviteFriendByDailyMission = false;
                if(Singleton<GUIMissionListMenu>.m_IsAwake &&
                    Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUIMissionListMenu>.instance.InitDailyMissionList(false);
                }
            }
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();
            eventData.Add("FriendCount", Project2App.instance.roleSystem.GetRoleData().friendData.Count);
            Project2App.instance.m_TalkingDataManager.OnEvent("SendInvitation", eventData);
        }
    }

    public static void CheckNewGachaItemmallActivity()
    {
        List<int> NewGachaItemmallGUIDs = CollectGachaItemmallGUID();
        List<int> lastGachaItemmallGUIDs = Project2App.instance.m_GameDataManager.m_GameSystemData.GetGachaItemmallGUID();

        //是否為新的活動
        for (int i = 0; i < NewGachaItemmallGUIDs.Count; i++)
        {
            int nowOpenGUID = NewGachaItemmallGUIDs[i];
            if(lastGachaItemmallGUIDs.FindIndex(x => x.Equals(nowOpenGUID)) == -1)
            {
                //new Item.
                Project2App.instance.m_GameDataManager.m_GameSystemData.SetNewGachaGUID(nowOpenGUID);
            }
        }

        //刪除
        for (int j = 0; j < lastGachaItemmallGUIDs.Count; j++)
        {
            int lastOpenGUID = lastGachaItemmallGUIDs[j];
            if(NewGachaItemmallGUIDs.FindIndex(x => x.Equals(lastOpenGUID)) == -1)
            {
                //clear item.
                Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewGachaGUID(lastOpenGUID);
            }
        }
        Project2App.instance.m_GameDataManager.m_GameSystemData.SetGachaItemmallGUID(NewGachaItemmallGUIDs);
        Project2App.instance.m_GameDataManager.SaveData();
    }

    private static List<int> CollectGachaItemmallGUID()
    {
        List<int> tempGachaList = new List<int>();
        int GachaNewbieCount = GetGachaNewbieCount();
        //收集資料
        #region 找出現在上架中的ItemMall TemplateData
        S_ItemMall_Tmp itemmallTmp;
        int itemMallTempDataSize = GameDataDB.ItemMallDB.GetDataSize();
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < itemMallTempDataSize; i++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetDataByOrder();
            if (itemmallTmp.GUID >= 100 && itemmallTmp.GUID <= 999
                && itemmallTmp.ServiceType >= ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IM 
                && itemmallTmp.ServiceType <= ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IMNewbieFree                
                && itemmallTmp.MoneyType == ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)
            {
                if(itemmallTmp.BeginTime != "-1" && itemmallTmp.EndTime != "-1")
                {
                    var dateTimeBegin = itemmallTmp.GetBeginTime();
                    var dateTimeEnd = itemmallTmp.GetEndTime();
                    if (System.DateTime.UtcNow.Ticks < dateTimeBegin.Ticks)
                    {
                        continue;
                    }
                    if (System.DateTime.UtcNow.Ticks > dateTimeEnd.Ticks)
                    {
                        continue;
                    }
                }
                
                //可以進入商城再顯示
                if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(10) ||
                    itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IM)
                {
                    //只顯示新手轉蛋最新一個
                    if(itemmallTmp.GetGUID() >= 220 && itemmallTmp.GetGUID() < (220 + GachaNewbieCount))
                    {
                        int gachaNewbieProgress = Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress;
                        if(gachaNewbieProgress <0 || Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree == false || 
                            itemmallTmp.GetGUID() != (220 + gachaNewbieProgress - 1))
                        {
                            continue;
                        }
                    }
                    tempGachaList.Add(itemmallTmp.GetGUID());
                }
            }
        }
        #endregion
        return tempGachaList;
    }

    public static void UpdateGachaLvItemmallSavedata(int nowLv)
    {
        //變更
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.GetGachaLvItemmall() != nowLv)
        {
            Project2App.instance.m_GameDataManager.m_GameSystemData.SetGachaLvItemmall(nowLv);
            Project2App.instance.m_GameDataManager.m_GameSystemData.SetNewGachaItemmall(true);
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }

    public static bool IfGotNewGachaItemmall()
    {
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewGachaCount() > 0)
            return true;
        else
            return false;
    }

    public static bool CheckIfIsNewGacha(int GUID)
    {
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewGachaGUIDs().FindIndex(x => x.Equals(GUID)) == -1)
        {
            return false;
        }
        return true;
    }

    public static int GetGachaNewbieItemmallGUID()
    {
        int nowGachaNewbieAdGUID = Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress;

        if (nowGachaNewbieAdGUID >= 0)
        {
            if (nowGachaNewbieAdGUID > 0 && Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree)
            {
                nowGachaNewbieAdGUID -= 1;
            }
        }
        else
        {
            Debug.LogError("沒有新手轉蛋不應該進這裡");
        }

        return 220 + nowGachaNewbieAdGUID;
    }

    public static int GetGachaNewbieCount()
    {
        int gachaNewbieCount = 0;

        #region 找出現在上架中的ItemMall TemplateData
        int itemMallTempDataSize = GameDataDB.ItemMallDB.GetDataSize();
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < itemMallTempDataSize; i++)
        {
            if (GameDataDB.ItemMallDB.GetDataByOrder().ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IMNewbieFree)
            {
                gachaNewbieCount++;
            }
        }
        #endregion

        return gachaNewbieCount;
    }

    public static int GetTrophyIndex(int pvpExp)
    {
        GameDataDB.PvpLvDB.ResetByOrder();
        int nowShowPvpIndex = 0;
        int nowDataSize = GameDataDB.PvpLvDB.GetDataSize();

        for (nowShowPvpIndex = 0; nowShowPvpIndex < nowDataSize; nowShowPvpIndex++)
        {
            S_PvpLv_Tmp pvpTmp = GameDataDB.PvpLvDB.GetDataByOrder();
            int score = 0;
            if (pvpTmp == null)
            {
                score = 0;
            }
            else
            {
                score = pvpTmp.Score + 1;//表示已經到達下級
            }

            if (pvpExp < score)
            {
                break;
            }
        }

        return nowShowPvpIndex;
    }

    public static int GetSetupedTrapCount(int tmpGUID)
    {
        int retCount = 0;
        foreach (var keys in Project2App.instance.roleSystem.GetRoleData().trapData)
        {
            if (keys.Value.tmpID == tmpGUID && keys.Value.roadGUID != -1)
            {
                retCount++;
            }
        }
        return retCount;
    }

    public static int GetTrapTotalEnableCount(int tmpGUID)
    {
        int retCount = 0;
        S_Trap_Tmp tmp = GameDataDB.TrapDB.GetData(tmpGUID);
        for(int i = 0; i < tmp.EnableLv.Count; i++)
        {
            if(tmp.EnableLv[i] < 0)
            {
                break;
            }
            retCount++;
        }
        return retCount;
    }

    public static int GenerateTrapGUID()
    {
        List<int> listGUID = new List<int>();
        foreach (var keys in Project2App.instance.roleSystem.GetRoleData().trapData)
        {
            listGUID.Add(keys.Value.guid);
        }

        listGUID.Sort();
        int retGUID = 0;
        foreach(int value in listGUID)
        {
            if (retGUID < value)
            {
                break;
            }
            retGUID++;
        }
        
        return retGUID;
    }

    public static void ConvertTrapDBToUnitDB()
    {
        GameDataDB.TrapDB.ResetByOrder();
        int tempDataSize = GameDataDB.TrapDB.GetDataSize();
        for (int i = 0; i < tempDataSize; i++)
        {
            S_Trap_Tmp nowTrapTemp = GameDataDB.TrapDB.GetDataByOrder();
            S_Unit_Tmp newUnitTemp = new S_Unit_Tmp();
            newUnitTemp.GUID = nowTrapTemp.GetGUID();
            newUnitTemp.Name_EN = nowTrapTemp.Name_EN;
            newUnitTemp.Name_CH = nowTrapTemp.Name_CH;
            newUnitTemp.Note_EN = nowTrapTemp.Note_EN;
            newUnitTemp.Note_CH = nowTrapTemp.Note_CH;
            newUnitTemp.TipGUID = nowTrapTemp.TipGUID;
            newUnitTemp.Type = ENUM_UnitType.ENUM_UnitType_Trap;
            newUnitTemp.Order = nowTrapTemp.Order;
            newUnitTemp.EnableLv = nowTrapTemp.EnableLv[0]; // 只有第一次是EnableLv
            newUnitTemp.Level = nowTrapTemp.Level;
            
            for (int level = 1; level <= 20; level++)
            {
                int MaxCountAtLevel = 0;
                for (int levelCount = 0; levelCount < nowTrapTemp.EnableLv.Count; levelCount++)
                {
                    if(nowTrapTemp.EnableLv[levelCount] == -1)
                    {
                        continue;
                    }
                    if (nowTrapTemp.EnableLv[levelCount] <= level)
                    {
                        MaxCountAtLevel++;
                    }
                }
                newUnitTemp.MaxCount.Add(MaxCountAtLevel);
            }
            
            newUnitTemp.SpaceX = 2; // 因為原本是一格=50,50
            newUnitTemp.SpaceY = 2;
            newUnitTemp.UnitResID = nowTrapTemp.UnitResID;
            GameDataDB.UnitDB.AddData(newUnitTemp);
            GameDataDB.UnitDB.GetData(newUnitTemp.GetGUID());
        }   
    }

    public static int GetDecoBuiltCount(S_Unit_Tmp unitTmp)
    {
        if (unitTmp == null)
            return 0;

        int retCount = 0;
        int unitTypeStart = unitTmp.GUID / 20;
        foreach (var keys in Project2App.instance.roleSystem.GetRoleData().buildingData)
        {
            if (keys.Value.tmpID / 20 == unitTypeStart)
                retCount++;
        }
        return retCount;
    }

    public static bool CheckIfStageCompleted(int stageGUID)
    {
        S_PveLevelData nowData = null;
        Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(stageGUID, out nowData);
        if (nowData == null)
        {
            return false;
        }
        if (nowData.score >= 1)
        {
            return true;
        }
        else
            return false;
    }

    // 參考資料: HTML Tags 在 Unity 5 TextMesh Pro 的支援
    public static string RemoveHTMLCode(string originalString, int startIndex)
    {
        string retString = "";

        char[] tempSource = originalString.ToCharArray();
        List<string> tempDelString = new List<string>();

        tempDelString.Add("<b");
        tempDelString.Add("<i");
        tempDelString.Add("<size");
        tempDelString.Add("<color=");
        tempDelString.Add("<material=");
        tempDelString.Add("<quad material");
        tempDelString.Add("</");

        bool findDel = false;
        retString = originalString;

        int cutIndex = startIndex;
        for (; cutIndex < tempSource.Length; cutIndex++)
        {
            string tempString = originalString.Substring(cutIndex);

            foreach (string nowData in tempDelString)
            {
                if(tempString.Length >= nowData.Length) // 剩餘字串大於比較長度
                {
                    string checkString = originalString.Substring(cutIndex, nowData.Length);

                    if(nowData == checkString)
                    {
                        findDel = true;
                        break;
                    }
                }
            }
            if(findDel)
            {
                break;
            }
        }
        
        // 回傳HTML刪改資料
        if(findDel)
        {
            int nextEndIndex =  originalString.IndexOf(">", cutIndex);

            if (nextEndIndex >= 0)
            {
                string tempResult = originalString.Remove(cutIndex, (nextEndIndex - cutIndex) + 1);
                retString = RemoveHTMLCode(tempResult, cutIndex);
            }
            else
            {
                DebugErrorLogForUnityEditor("字串可能有誤" + originalString);
            }
        }

        return retString;
    }

    // emoji 在字卡中需要特別處理
    public static string ReplaceSpecialWord(string inputText)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(inputText);
        List<byte> tempBytesList = new List<byte>();

        for (int i = 0; i < bytes.Length; i++)
        {
            byte nowByte = bytes[i];
            if (nowByte >= 240) // 大於240,可能需要4個byte去處理同個word
            {
                bytes[i] = 0xE2;
                bytes[i + 1] = 0x8A;
                bytes[i + 2] = 0xA0;
                bytes[i + 3] = 0;
                i = i + 3;
            }
        }

        for (int i = 0; i < bytes.Length; i++)
        {
            byte nowByte = bytes[i];
            if (nowByte > 0)
            {
                tempBytesList.Add(nowByte);
            }
        }
        return Encoding.UTF8.GetString(tempBytesList.ToArray());
    }

    public static bool CheckPVEHaveScore(int hardLv, int stageIndex)
    {
        S_PveLevelData nowLevelData = null;
        Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(stageIndex, out nowLevelData);

        int areaIndex = stageIndex / 10;
        int nowHardLv = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[areaIndex]; // 目前該邊界難度
        if(hardLv != nowHardLv)
        {
            return false;
        }

        if (nowLevelData == null)
        {
            return false;
        }
        if (nowLevelData.score <= 0)
        {
            return false;
        }
        return true;
    }

    // 計算item mall是否有上架折價商品
    public static bool GetIfItemmallOnSale()
    {
        #region 整理必須檢查的goods        
        List<S_ItemMall_Tmp> itemmallTmpList = new List<S_ItemMall_Tmp>();

        S_ItemMall_Tmp itemmallTmp;
        //基石
        for (int GUID = 1000; GUID <= 1002; GUID++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetData(GUID);
            if (itemmallTmp != null && itemmallTmp.Show != 0 && 
                itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker)
            {
                itemmallTmpList.Add(itemmallTmp);
            }
        }

        //市民空間
        for (int GUID = 1100; GUID <= 1109; GUID++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetData(GUID);
            if (itemmallTmp != null && itemmallTmp.Show != 0 &&
                itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen)
            {
                itemmallTmpList.Add(itemmallTmp);
            }
        }

        //兵營空間
        for (int GUID = 1200; GUID <= 1217; GUID++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetData(GUID);
            if (itemmallTmp != null && itemmallTmp.Show != 0 &&
                itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
            {
                itemmallTmpList.Add(itemmallTmp);
            }
        }

        //一般道具
        for (int GUID = 10000; GUID <= 10099; GUID++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetData(GUID);
            if (itemmallTmp != null && itemmallTmp.Show != 0 &&
                itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal)
            {
                itemmallTmpList.Add(itemmallTmp);
            }
        }

        //轉蛋券
        int itemMallTempDataSize = GameDataDB.ItemMallDB.GetDataSize();
        for (int GUID = 13000; GUID <= 13989; GUID++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetData(GUID);
            if (itemmallTmp != null && itemmallTmp.Show != 0) 
            {
                if(itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal ||
                    itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_GiftBox)
                {
                    itemmallTmpList.Add(itemmallTmp);
                }
            }
        }
        
        //用戶保護罩
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < itemMallTempDataSize; i++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetDataByOrder();

            if (itemmallTmp.GUID >= 2000 && itemmallTmp.GUID <= 2003 && itemmallTmp.Show != 0 &&
               itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_CombatProtect)
            {
                itemmallTmpList.Add(itemmallTmp);
            }
        }

        //新手禮包
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < itemMallTempDataSize; i++)
        {
            itemmallTmp = GameDataDB.ItemMallDB.GetDataByOrder();
            if (itemmallTmp.GUID >= 0 && itemmallTmp.GUID <= 99 && itemmallTmp.Show != 0 &&
                itemmallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Debut)
            {
                var FuncSwitchNewPlayerGiftlConfig_EN = GameDataDB.FunctionSwitchDB.GetData(8);
                if(itemmallTmp.GetGUID() == FuncSwitchNewPlayerGiftlConfig_EN.Value1 ||
                    itemmallTmp.GetGUID() == FuncSwitchNewPlayerGiftlConfig_EN.Value2)
                {
                    var resultTimeSpan = WelriNia.RemainTime(Project2App.instance.roleSystem.GetRoleData().baseRoleData.createTime.AddDays(1d));
                    int ShowGUID;
                    int HideGUID;
                    if (resultTimeSpan.TotalSeconds > 0)
                    {
                        ShowGUID = FuncSwitchNewPlayerGiftlConfig_EN.Value2;
                        HideGUID = FuncSwitchNewPlayerGiftlConfig_EN.Value1;
                    }
                    else
                    {
                        ShowGUID = FuncSwitchNewPlayerGiftlConfig_EN.Value1;
                        HideGUID = FuncSwitchNewPlayerGiftlConfig_EN.Value2;
                    }

                    var nowData = GameDataDB.ItemMallDB.GetData(HideGUID);
                    if (ShowGUID != itemmallTmp.GetGUID() || WelriNia.IfItemMallBuyCountAvailable(nowData) == false)
                    {
                        continue;//新手禮包時間外不顯示
                    }
                }

                itemmallTmpList.Add(itemmallTmp);
            }
        }
        #endregion

        #region 檢查每個ItemMall TemplateData        
        foreach(S_ItemMall_Tmp itemmallData in itemmallTmpList)
        {
            if (itemmallData.BeginTime != "-1" && itemmallData.EndTime != "-1")
            {
                var dateTimeBegin = itemmallData.GetBeginTime();
                var dateTimeEnd = itemmallData.GetEndTime();
                var dateTimeNow = WelriNia.DateTimeAddCorrectionTime(DateTime.UtcNow);
                if (dateTimeNow.Ticks < dateTimeBegin.Ticks)
                {
                    continue;
                }
                if (dateTimeNow.Ticks > dateTimeEnd.Ticks)
                {
                    continue;
                }
            }
            else if (itemmallData.BeginTime != "-1")
            {
                var dateTimeBegin = itemmallData.GetBeginTime();
                var dateTimeNow = WelriNia.DateTimeAddCorrectionTime(DateTime.UtcNow);
                if (dateTimeNow.Ticks < dateTimeBegin.Ticks)
                {
                    continue;
                }                
            }
            else if(itemmallData.EndTime !="-1")
            {
                var dateTimeEnd = itemmallData.GetEndTime();
                var dateTimeNow = WelriNia.DateTimeAddCorrectionTime(DateTime.UtcNow);
                if (dateTimeNow.Ticks > dateTimeEnd.Ticks)
                {
                    continue;
                }
            }

            if (itemmallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker ||
                    itemmallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen ||
                    itemmallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
            {
                int nowItemmallRefValue = itemmallData.GUID % 100 + 1;
                int refValue = 1;
                if (itemmallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker)
                {
                    refValue = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
                }
                else if (itemmallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen)
                {
                    refValue = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                }
                else if (itemmallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
                {
                    refValue = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);
                }

                if (nowItemmallRefValue < refValue || nowItemmallRefValue > refValue)
                {
                    continue;
                }
            }

            if (itemmallData.DiscountPrice != -1)
            {
                if (Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewDiscountItemMallItem(itemmallData.GetGUID()) == false)
                {
                    return true;
                }
            }
        }
        #endregion

        return false;
    }

    // 檢查該道具是否為新手禮包
    public static bool CheckIfNewbieOnSale(int GUID)
    {
        var FuncSwitchNewPlayerGiftlConfig_EN = GameDataDB.FunctionSwitchDB.GetData(8);
        if (GUID == FuncSwitchNewPlayerGiftlConfig_EN.Value2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static int GetCitizenChipCanChangeTotalAmount()
    {
        int canChangeAmount = 0;
        S_ItemMall_Tmp temItemMall;

        for (int GUID = 14000; GUID <= 14999; GUID++)
        {
            temItemMall = GameDataDB.ItemMallDB.GetData(GUID);
            if (temItemMall != null && temItemMall.Show != 0)
            {
                int refAmount = GetCitizenChipCanChangeAmountByTemplate(temItemMall);
                canChangeAmount += refAmount;
            }
        }

        return canChangeAmount;
    }

    // 取得市民晶片可以交換數量
    public static int GetCitizenChipCanChangeAmountByGUID(int GUID)
    {
        int canChangeAmount = 0;
        S_ItemMall_Tmp temItemMall;
        temItemMall = GameDataDB.ItemMallDB.GetData(GUID);
        if(temItemMall == null)
        {
            Debug.LogError("GetCitizenChipCanChangeAmountByGUID error, GUID:" + GUID);
            return canChangeAmount;
        }
        canChangeAmount = GetCitizenChipCanChangeAmountByTemplate(temItemMall);
        return canChangeAmount;
    }

    public static int GetCitizenChipCanChangeAmountByTemplate(S_ItemMall_Tmp itemMallTemplete)
    {
        int canChangeAmount = 0;
        if (itemMallTemplete == null)
        {
            Debug.LogError("itemMallTemplete is null");
            return canChangeAmount;
        }

        S_ItemData nowItemData;
        nowItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMallTemplete.GetGUID());
        if(nowItemData != null)
        {
            canChangeAmount = nowItemData.count;
        }
        return canChangeAmount / itemMallTemplete.Price;
    }

    public static int GetItemDataIndexByDBFID(int itemDBFID)
    {
        int foundIndex = -1;
        foreach (var keys in Project2App.instance.roleSystem.GetRoleData().itemData)
        {
            if ((long)keys.Value.itemDBFID == itemDBFID)
            {
                foundIndex = keys.Key;
            }
        }
        return foundIndex;
    }

    public static void AutoCreatList<T>(ref T[] listBase, Transform parent, float moveX, float moveY) where T : Component
    {
        if (listBase[1] != null)
        {
            return;
        }

        GameObject baseObject = listBase[0].gameObject;
        for (int i = 0; i < listBase.Length; i++)
        {
            GameObject newObj = GameObject.Instantiate(baseObject) as GameObject;
            newObj.transform.parent = parent;
            newObj.transform.localPosition = baseObject.transform.localPosition + new Vector3(moveX * i, moveY * i, 0);
            newObj.name = String.Format("{0}{1}", baseObject.name, i);
            newObj.SetActive(true);
            listBase[i] = newObj.GetComponent<T>();
        }
        baseObject.SetActive(false);
    }
}
