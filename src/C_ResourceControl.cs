/*
 * Holds global resource and session settings as static fields, with helpers that resolve the game
 * language from the OS on first use, append a version query to download URLs, turn a date-time
 * string into an integer version, and log the accumulated download size.
 */
using System;
using UnityEngine;
using Robot;

public static class C_ResourceControl {

    public static string NowOperatorType = "TEST";
    public static ENUM_ResourceType NowResourceType = ENUM_ResourceType.Developer;
	public static bool DBF_Encode = true;
	
	public static string Setting_Http_Url = "203.0.113.10/GameWeb/Setting.config";
    
    //Client    版本次數
    public static string ClientVersion = "2012-09-25";
    public static int ClientVersionInt = 0;

    //使用者資料部份
    public static string LoginID = "";
    public static string SID = "";

	/// <summary>
	/// 根據系統作業系統語言,決定遊戲語系
	/// </summary>
	/// <value>The now language type.</value>
	public static ENUM_LanguageType NowLanguageType{
		get{
			// Tables read without the application (tests) use the default language.
			if(Project2App.instance == null || Project2App.instance.m_GameDataManager == null) return ENUM_LanguageType.ENUM_LanguageType_ZHTW;
			// The OS language is read only while the stored value is Null, and the result is
			// written back, so later calls skip this and its logging. Traditional Chinese, generic
			// Chinese and any other language map to ZHTW; only Simplified Chinese maps to ZHCN.
			if(Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_Null){
		        SystemLanguage sysLanguage = Application.systemLanguage;
                Debug.LogFormat("sysLanguage: {0}", sysLanguage);
                ZalleNo.Log("sysLanguage: {0}", sysLanguage);
                switch (sysLanguage) {
	                    
	                case SystemLanguage.ChineseTraditional: {
							Project2App.GetGameSystemData().languageType = ENUM_LanguageType.ENUM_LanguageType_ZHTW;
		                    break;
	                    }
		                    
	                case SystemLanguage.Chinese: {
							Project2App.GetGameSystemData().languageType = ENUM_LanguageType.ENUM_LanguageType_ZHTW;
		                    break;
	                    }
		                    
		            case SystemLanguage.ChineseSimplified: {
							Project2App.GetGameSystemData().languageType = ENUM_LanguageType.ENUM_LanguageType_ZHCN;
		                    break;
	                    }

	                default: {
							Project2App.GetGameSystemData().languageType = ENUM_LanguageType.ENUM_LanguageType_ZHTW;
		                    break;
	                    }
	            }
			}

			return Project2App.GetGameSystemData().languageType;
		}

	}

    //强制更改资源实际文件的版本，根据项目需求修改
	public static string TransferURL_ForVerion(string OrgURL, string strTime){
        string strOutURL = OrgURL;

		// A null or empty time falls back to ClientVersion as the query string.
		if(strTime == null || strTime.Length == 0){
			Debug.LogWarning("下載資源["+OrgURL+"]檔案時間無法取得,使用Client版本時間["+C_ResourceControl.ClientVersion+"]" );
            strOutURL = strOutURL + "?" + C_ResourceControl.ClientVersion;
		}
		else{
			// Spaces become underscores, so "2012-09-25 10:30:00" becomes "2012-09-25_10:30:00",
			// 19 characters, and is used; any other length, such as a bare date, falls back to
			// ClientVersion.
			string strChangeTime = strTime.Replace(" ","_");
			
			if(strChangeTime.Length != 19){
				Debug.LogWarning("下載資源["+OrgURL+"]檔案時間不正確["+strChangeTime+"],使用Client版本時間["+C_ResourceControl.ClientVersion+"]" );
				strOutURL = strOutURL + "?" + C_ResourceControl.ClientVersion;
			}
			else{                
                strOutURL = strOutURL + "?" + strChangeTime;
            }
		}
		return strOutURL;
	}
	
	/// <summary>
	/// 把YYYY-MM-DD HH:mm:ss,轉成YYYYMMDDHH整數
	/// </summary>
	/// <returns>The client version int.</returns>
	public static int GetClientVersion_Int(string strClientVersion){
		if(strClientVersion == null || strClientVersion.Length == 0){
			return 0;
		}
		
		// Stripping separators turns "2012-09-25 10:30:00" into "20120925103000"; keeping the
		// first 10 digits gives 2012092510, which still fits in an int.
		string strTemp = strClientVersion.Replace(" ","").Replace("-","").Replace(":","");
		if(strTemp.Length > 10){
			strTemp = strTemp.Substring(0,10);
		}
		int nInt = 0;
		// A failed parse leaves 0, and a shorter input such as "2012-09-25" yields the 8-digit
		// 20120925, which does not line up with 10-digit values.
		int.TryParse(strTemp,out nInt);
		
		return nInt;
	}

	public static void ShowDownLoadSize(){
		// Dividing by 1024 twice turns 1048576 bytes into 1 MB.
		float fMB = ((float)DownLoadSize / (float)1024)/ (float)1024;
		Debug.Log("DownLoadSize ["+DownLoadSize+"]Bytes ["+fMB+"] MB");
	}
	
	/// <summary>
	/// This class only reads and logs this total; it never adds to it.
	/// </summary>
	public static long DownLoadSize = 0;
}
