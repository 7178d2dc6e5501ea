/*
 * Holds a fixed table of per-build packing profiles, keyed by operator type, and answers questions
 * about the profile in use. Init fills the table once through one builder per key.
 * GetNowPackingInfo then picks the entry whose key equals C_ResourceControl.NowOperatorType, so
 * that static must be set and Init must have run before a lookup, or every query only logs
 * warnings. The ref overload reports, for one resource type, whether that type is packed with the
 * main program and the profile's ResourcePackTime. CheckLoadUpdateListFail uses the same flags to
 * word its warning when an update list can't be loaded.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One packing profile: which resource types are packed with the main program, plus store, payment
/// and analytics settings for that build.
/// </summary>
public class S_PackingInfo
{
	/// <summary>
	/// Passed back to callers through the ref overload of GetNowPackingInfo, whatever resource type
	/// is asked for.
	/// </summary>
	public int ResourcePackTime;

	/// <summary>
	/// Each b-prefixed resource flag is true when that resource type is packed with the main
	/// program; GetNowPackingInfo and CheckLoadUpdateListFail pick a flag by ENUM_GameResourceType.
	/// </summary>
	public bool bDBF;

	public bool bLanguage;

	public bool bSound;

	public bool bScene;

	/// <summary>
	/// Read by the ref overload of GetNowPackingInfo but not by CheckLoadUpdateListFail, which has
	/// no case for Texture or Character.
	/// </summary>
	public bool bTexture;

	public bool bCharacter;

	/// <summary>
	/// None of the Init builders assign this or AppsFlyerID, so every profile keeps these initial
	/// values.
	/// </summary>
	public string AppleAppID = "YOUR_APPLE_APP_ID";

	public string AppsFlyerID = "YOUR_APPSFLYER_DEV_KEY";

	public string CurrencyType = "";

	public bool bGooglePlay;

	public bool biTuneStore;

	/// <summary>
	/// Set to Null in the DEV and LOCAL profiles and to Normal in all the others.
	/// </summary>
	public ENUM_PaymentType emPaymentType;

	/// <summary>
	/// Either a fixed name, or for AWS1, TT and IS a value chosen from the running platform at the
	/// moment Init executes.
	/// </summary>
	public string DistributionChannel = "";

	public string TalkingDataID = "";

	public string OpeningLogo = "";

	public bool UseNameRule;
}

public static class PackingInfoMgr
{
	/// <summary>
	/// Builds the profiles the first time it runs. Once the table holds any entry the method
	/// returns at once, so a second call never repeats the Dictionary.Add calls, which would throw
	/// on the duplicate keys.
	/// </summary>
	public static void Init()
	{
		if (PackingInfoMgr.m_PackingInfos.Count != 0)
		{
			return;
		}
		// Each builder adds exactly one distinct key, so the table ends up with eight profiles.
		PackingInfoMgr.InitDEV();
		PackingInfoMgr.InitLOCAL();
		PackingInfoMgr.InitTEST();
		PackingInfoMgr.InitTEST_SHH();
		PackingInfoMgr.InitAWS1();
		PackingInfoMgr.InitTT();
		PackingInfoMgr.InitIS();
		PackingInfoMgr.InitTEMP2();
		Init();
	}

	/// <summary>
	/// DEV profile: no resource type is packed with the main program, both store flags are on and
	/// the payment type is Null.
	/// </summary>
	private static void InitDEV()
	{
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2015051818;
		s_PackingInfo.bDBF = false;
		s_PackingInfo.bLanguage = false;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = false;
		s_PackingInfo.bTexture = false;
		s_PackingInfo.bCharacter = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = true;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Null;
		s_PackingInfo.DistributionChannel = "GooglePlay";
		s_PackingInfo.TalkingDataID = "YOUR_TALKINGDATA_APP_ID_DEV";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("DEV", s_PackingInfo);
	}

	/// <summary>
	/// bTexture and bCharacter are not assigned here and keep their default false, the same values
	/// DEV sets explicitly.
	/// </summary>
	private static void InitLOCAL()
	{
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2015051818;
		s_PackingInfo.bDBF = false;
		s_PackingInfo.bLanguage = false;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = true;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Null;
		s_PackingInfo.DistributionChannel = "GooglePlay";
		s_PackingInfo.TalkingDataID = "";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("LOCAL", s_PackingInfo);
	}

	/// <summary>
	/// TEST packs DBF, Language and Scene data with the main program, and shares its
	/// ResourcePackTime with TT.
	/// </summary>
	private static void InitTEST()
	{
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2016120711;
		s_PackingInfo.bDBF = true;
		s_PackingInfo.bLanguage = true;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = true;
		s_PackingInfo.bTexture = false;
		s_PackingInfo.bCharacter = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = false;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Normal;
		s_PackingInfo.DistributionChannel = "GooglePlay";
		s_PackingInfo.TalkingDataID = "YOUR_TALKINGDATA_APP_ID_DEV";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("TEST", s_PackingInfo);
	}

	private static void InitTEST_SHH()
	{
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2016042118;
		s_PackingInfo.bDBF = true;
		s_PackingInfo.bLanguage = true;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = true;
		s_PackingInfo.bTexture = false;
		s_PackingInfo.bCharacter = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = false;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Normal;
		s_PackingInfo.DistributionChannel = "GooglePlay";
		s_PackingInfo.TalkingDataID = "";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("TEST_SHH", s_PackingInfo);
	}

	/// <summary>
	/// The channel is chosen from Application.platform when Init runs, so the stored value stays
	/// fixed for the rest of the session.
	/// </summary>
	private static void InitAWS1()
	{
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2016081801;
		s_PackingInfo.bDBF = true;
		s_PackingInfo.bLanguage = true;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = true;
		s_PackingInfo.bTexture = false;
		s_PackingInfo.bCharacter = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = false;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Normal;
		if (Application.platform == RuntimePlatform.Android)
		{
			// The channel is the text GooglePlay_ followed by whatever
			// GetOwnDistributionChannelVerson returns; a return value of X gives GooglePlay_X.
			s_PackingInfo.DistributionChannel = "GooglePlay_" + MitApkConfig.GetHolder().GetOwnDistributionChannelVerson();
		}
		else
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				s_PackingInfo.DistributionChannel = "IOS";
			}
			else
			{
				// Any platform other than Android and iPhone, the editor included, lands here.
				s_PackingInfo.DistributionChannel = "OtherPlatform";
			}
		}
		s_PackingInfo.TalkingDataID = "YOUR_TALKINGDATA_APP_ID";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("AWS1", s_PackingInfo);
	}
	/// <summary>
	/// Differs from TEST only in DistributionChannel, which is platform-dependent here, and in
	/// TalkingDataID.
	/// </summary>
	private static void InitTT() {
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2016120711;
		s_PackingInfo.bDBF = true;
		s_PackingInfo.bLanguage = true;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = true;
		s_PackingInfo.bTexture = false;
		s_PackingInfo.bCharacter = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = false;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Normal;
		if (Application.platform == RuntimePlatform.Android)
		{
			s_PackingInfo.DistributionChannel = "GooglePlay_" + MitApkConfig.GetHolder().GetOwnDistributionChannelVerson();
		}
		else
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				s_PackingInfo.DistributionChannel = "IOS";
			}
			else
			{
				s_PackingInfo.DistributionChannel = "OtherPlatform";
			}
		}
		s_PackingInfo.TalkingDataID = "YOUR_TALKINGDATA_APP_ID";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("TT", s_PackingInfo);
	}
	/// <summary>
	/// Identical to TT except for its ResourcePackTime.
	/// </summary>
	private static void InitIS() {
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2019061217;
		s_PackingInfo.bDBF = true;
		s_PackingInfo.bLanguage = true;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = true;
		s_PackingInfo.bTexture = false;
		s_PackingInfo.bCharacter = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = false;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Normal;
		if (Application.platform == RuntimePlatform.Android)
		{
			s_PackingInfo.DistributionChannel = "GooglePlay_" + MitApkConfig.GetHolder().GetOwnDistributionChannelVerson();
		}
		else
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				s_PackingInfo.DistributionChannel = "IOS";
			}
			else
			{
				s_PackingInfo.DistributionChannel = "OtherPlatform";
			}
		}
		s_PackingInfo.TalkingDataID = "YOUR_TALKINGDATA_APP_ID";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("IS", s_PackingInfo);
	}	
	/// <summary>
	/// Fixed GooglePlay channel and empty TalkingDataID, the same as TEST_SHH apart from
	/// ResourcePackTime.
	/// </summary>
	private static void InitTEMP2() {
		S_PackingInfo s_PackingInfo = new S_PackingInfo();
		s_PackingInfo.ResourcePackTime = 2016010618;
		s_PackingInfo.bDBF = true;
		s_PackingInfo.bLanguage = true;
		s_PackingInfo.bSound = false;
		s_PackingInfo.bScene = true;
		s_PackingInfo.bTexture = false;
		s_PackingInfo.bCharacter = false;
		s_PackingInfo.CurrencyType = "TWD";
		s_PackingInfo.bGooglePlay = true;
		s_PackingInfo.biTuneStore = false;
		s_PackingInfo.emPaymentType = ENUM_PaymentType.Normal;
		s_PackingInfo.DistributionChannel = "GooglePlay";
		s_PackingInfo.TalkingDataID = "";
		s_PackingInfo.OpeningLogo = "";
		s_PackingInfo.UseNameRule = false;
		PackingInfoMgr.m_PackingInfos.Add("TEMP2", s_PackingInfo);
	}

	/// <summary>
	/// Returns null with a warning when the key is absent, which also happens if Init has not run
	/// yet. The key is set by Project2ConfigReader.GetOperatorSetting from ConnectSettingURL,
	/// unless that value is XX.
	/// </summary>
	public static S_PackingInfo GetNowPackingInfo()
	{
		string nowOperatorType = C_ResourceControl.NowOperatorType;
		S_PackingInfo result;
		if (!PackingInfoMgr.m_PackingInfos.ContainsKey(nowOperatorType))
		{
			Debug.LogWarning("GetPackingInfo:無法取得版本[" + nowOperatorType + "]的打包資訊");
			result = null;
		}
		else
		{
			result = PackingInfoMgr.m_PackingInfos[nowOperatorType];
		}
		return result;
	}

	/// <summary>
	/// Results come back through the ref arguments. ResourcePackTime is overwritten for any type
	/// once a profile exists, while bInResource is set only for the six handled types. With no
	/// profile, both arguments keep the caller's values. Example: with NowOperatorType TEST and
	/// emType Scene, bInResource becomes true and ResourcePackTime becomes 2016120711; with emType
	/// Sound, bInResource becomes false.
	/// </summary>
	public static void GetNowPackingInfo(ENUM_GameResourceType emType, ref bool bInResource, ref int ResourcePackTime)
	{
		S_PackingInfo nowPackingInfo = PackingInfoMgr.GetNowPackingInfo();
		if (nowPackingInfo == null)
		{
			Debug.LogWarning("無法取得目前的打包資訊");
		}
		else
		{
			ResourcePackTime = nowPackingInfo.ResourcePackTime;
			ENUM_GameResourceType enum_GameResourceType = emType;
			if (enum_GameResourceType != ENUM_GameResourceType.DBF)
			{
				if (enum_GameResourceType != ENUM_GameResourceType.Language)
				{
					if (enum_GameResourceType != ENUM_GameResourceType.Sound)
					{
						if (enum_GameResourceType != ENUM_GameResourceType.Scene)
						{
							if (enum_GameResourceType != ENUM_GameResourceType.Texture)
							{
                                // Any type outside the six handled ones leaves bInResource
                                // untouched and only logs a warning.
                                if(enum_GameResourceType != ENUM_GameResourceType.Character)
                                    Debug.LogWarning("GetNowPackingInfo:沒有針對類型[" + emType + "]設計取得方式");
                                else
                                    bInResource = nowPackingInfo.bCharacter;
                            }
                            else
								bInResource = nowPackingInfo.bTexture;
                        }
						else
						{
							bInResource = nowPackingInfo.bScene;
						}
					}
					else
					{
						bInResource = nowPackingInfo.bSound;
					}
				}
				else
				{
					bInResource = nowPackingInfo.bLanguage;
				}
			}
			else
			{
				bInResource = nowPackingInfo.bDBF;
			}
		}
	}

	/// <summary>
	/// Only logs and decides nothing. The message depends on the failed type's flag: a packed type
	/// is reported as present but unable to update, and an unpacked type as not loadable at all.
	/// </summary>
	public static void CheckLoadUpdateListFail(ENUM_GameResourceType emType, string URL, string ErrorMsg)
	{
		S_PackingInfo nowPackingInfo = PackingInfoMgr.GetNowPackingInfo();
		if (nowPackingInfo == null)
		{
			Debug.LogWarning("無法取得目前的打包資訊:" + ErrorMsg);
		}
		else
		{
			// This default is only read after one of the four handled cases has assigned it.
			bool isBundled = false;
			ENUM_GameResourceType enum_GameResourceType = emType;
			if (enum_GameResourceType != ENUM_GameResourceType.DBF)
			{
				if (enum_GameResourceType != ENUM_GameResourceType.Language)
				{
					if (enum_GameResourceType != ENUM_GameResourceType.Sound)
					{
						// Texture, Character and any other type reach this branch and return after
						// two warnings, since the method has no flag lookup for them.
						if (enum_GameResourceType != ENUM_GameResourceType.Scene)
						{
							Debug.LogWarning("CheckLoadUpdateListFail:沒有辦法找到[" + emType + "]對應的資料");
							Debug.LogWarning(string.Concat(new object[]{"載入資源[", emType, "]失敗:", ErrorMsg}));
							return;
						}
						isBundled = nowPackingInfo.bScene;
					}
					else
					{
						isBundled = nowPackingInfo.bSound;
					}
				}
				else
				{
					isBundled = nowPackingInfo.bLanguage;
				}
			}
			else
			{
				isBundled = nowPackingInfo.bDBF;
			}
			if (isBundled)
			{
				Debug.LogWarning(string.Concat(new object[]
				{
					"資源[",
					emType,
					"]有和主程式一起打包,但是無法由URL[",
					URL,
					"]中載入更新資料,會無法正確更新,錯誤訊息:",
					ErrorMsg
				}));
			}
			else
			{
				Debug.LogWarning(string.Concat(new object[]
				{
					"資源[",
					emType,
					"]沒有和主程式一起打包,而且也無法由URL[",
					URL,
					"]中載入,錯誤訊息:",
					ErrorMsg
				}));
			}
		}
	}

	/// <summary>
	/// Maps an operator-type name to its profile; filled by the Init builders and not modified
	/// anywhere else in this class.
	/// </summary>
	private static Dictionary<string, S_PackingInfo> m_PackingInfos = new Dictionary<string, S_PackingInfo>();
}
