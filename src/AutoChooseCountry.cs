/*
 * Looks up the player's country once from the device position and stores it. If the role data
 * already has a country, nothing runs. Otherwise a coroutine waits for location services and reads
 * one latitude/longitude fix. It sends that fix to a reverse geocoding web service and reads the
 * XML reply. The country code is saved through the role sync call only if it matches a Name_Code
 * in the country table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using Robot;


public class AutoChooseCountry : MonoBehaviour
{
    void Start()
    {
        ChooseCountry();
    }


	public void ChooseCountry()
	{
        string country = Project2App.instance.roleSystem.GetRoleData().baseRoleData.country;
        if (country != "" && country != "0")
        {
            //有<country>紀錄表示已經抓到國家，或是玩家曾經有手動抓過國家。抓一次即可，不必每次重新執行
            return;
        }

        StartCoroutine(getCoordinates());
	}


    IEnumerator getCoordinates()
    {
        // 留1秒緩衝讓GPS執行
        yield return new WaitForSeconds(1);

        ZalleNo.Log(MsgLv.ENUM_MainScene, $"------------ 開始自動查詢國家");

        // 啟動定位服務
        Input.location.Start();

        // 等待20秒，直到視窗定位完成
        int waitTime = 20;
        // The loop ends early as soon as the status leaves Initializing. After 20 one-second
        // waits, waitTime reaches 0, and the check below treats that as a failure.
        while (Input.location.status == LocationServiceStatus.Initializing && waitTime > 0)
        {
            yield return new WaitForSeconds(1);
            waitTime--;
        }

        // 如果超過20秒還是Initializing,或是連線失敗,那就回傳Failed.
        if (waitTime < 1 || Input.location.status == LocationServiceStatus.Failed)
        {
            Input.location.Stop();
            Debug.LogError("------------location service failed");
            yield break;
        }


        LocationInfo locationInfo = Input.location.lastData;
        float latitude = locationInfo.latitude;
        float longitude = locationInfo.longitude;
        Input.location.Stop();


        // 用經緯度換回國家的查詢網址
        string url = @"https://maps.googleapis.com/maps/api/geocode/xml?latlng="
                 + latitude.ToString(CultureInfo.InvariantCulture) + ',' + longitude.ToString(CultureInfo.InvariantCulture) + "&sensor=true";

        WWW www = new WWW(url);

        yield return www;

        if (www.error != null)
        {
            Debug.LogError($"------------www map data error : {www.error}");
            yield break;
        }

        XmlDocument doc = new XmlDocument();
        // With no resolver, the XML loader does not fetch external DTDs or entities that the reply
        // refers to.
        doc.XmlResolver = null;
        doc.LoadXml(www.text);


        // The reply's first status element must read OK. Any other status is logged with the
        // coordinates, and no country is stored.
        if (doc.GetElementsByTagName("status").Item(0).ChildNodes.Item(0).Value != "OK")
        {
            string erromsg = $"------------ unity平台上查詢不到國家 reverse xml error :{doc.GetElementsByTagName("status").Item(0).ChildNodes.Item(0).Value},latitude = {latitude}, longitude= {longitude} ";
            ZalleNo.Log(MsgLv.ENUM_MainScene, erromsg);
            yield break;
        }

        // 只找到最裡層的國家國碼
        string getCountryCode = null;
        bool isFindCountry = false;
        // Only the first result element is scanned. Each address_component overwrites
        // getCountryCode with its short_name. The loop stops after the first component whose type
        // is country, so the saved code is that component's short_name.
        foreach (XmlNode resultNode in doc.GetElementsByTagName("result").Item(0).ChildNodes)
        {
            if(resultNode.Name == "address_component")
            {
                foreach (XmlNode tmpNode in resultNode.ChildNodes)
                {
                    if(tmpNode.Name == "short_name")
                    {
                        getCountryCode = tmpNode.FirstChild.Value;
                    }

                    if(tmpNode.Name == "type" && tmpNode.FirstChild.Value == "country")
                    {
                        isFindCountry = true;
                    }
                }

                if(isFindCountry)
                {
                    break;
                }
            }
        }


        if(isFindCountry && getCountryCode != null)
        {
            ZalleNo.Log(MsgLv.ENUM_MainScene, "------------ 自動抓取玩家國家 Country Code : " + getCountryCode);

            // 從國家資料庫資料檢查,標準化國家國碼+儲存
            GameDataDB.CountryDB.ResetByOrder();
            // The loop reads the table row by row after ResetByOrder. It stores the code and ends
            // the coroutine on the first match. A code that is not in the table is dropped without
            // being saved.
            for(int i = 0 ; i < GameDataDB.CountryDB.GetDataSize() ; i ++)
            {
                if(GameDataDB.CountryDB.GetDataByOrder().Name_Code == getCountryCode)
                {
                    JsonSlot_RoleSync.RoleSetString(ENUM_RoleSyncType.ENUM_RoleSyncType_Country, getCountryCode);
                    yield break;
                }
            }

        }

    }


}
