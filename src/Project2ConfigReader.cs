/*
 * Loads the client's connection settings from a bundled ConnectSetting XML, optionally replaced by
 * a copy downloaded from a web server, and exposes the resulting server endpoints. ReadConfig is
 * the entry coroutine. GetConnectSettingURL reads OperatorSetting, which also sets
 * C_ResourceControl's operator and resource type as side effects, then finds a download URL and
 * records ClientVersion. ReadSetting parses ServerSetting and the main policy, web and patch
 * servers, then an optional AndroidReview block. When that block's Version equals ClientVersion,
 * it replaces the main server info that the getters return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Robot;

public class Project2ConfigReader
{
	private ServerSetting m_ServerSetting = new ServerSetting();

	private ServerInfo m_MainServerInfo = new ServerInfo();
	private ServerInfo m_iOSReviewServerInfo;

	/// <summary>
	/// Stays null unless the parsed text contains an AndroidReview element; CheckReviewVersion
	/// treats null as meaning there is no review server.
	/// </summary>
	private ServerInfo m_AndroidReviewVersion;

	/// <summary>
	/// Static, so it is shared across instances. GetConnectSettingURL sets it only when it finds a
	/// matching entry; otherwise it keeps its earlier value, which starts out empty.
	/// </summary>
	public static string ClientVersion = "";
	/// <summary>
	/// Endpoints for one server environment. The main one is read from the whole document, and the
	/// review one from its own wrapped sub-element.
	/// </summary>
	private class ServerInfo
	{
		public string m_Version;
		public PolicyServerSetting m_PolicyServerSetting;
		public WebServerSetting m_WebServerSetting;
		public PatchServerSetting m_PatchServerSetting;
	}

	/// <summary>
	/// These three getters read m_MainServerInfo at call time, so after a review switch they return
	/// the review endpoints.
	/// </summary>
	public PolicyServerSetting GetPolicyServerSetting()
	{
		return this.m_MainServerInfo.m_PolicyServerSetting;
	}

	public WebServerSetting GetWebServerConfig()
	{
		return this.m_MainServerInfo.m_WebServerSetting;
	}

	public PatchServerSetting GetPatchServerConfig()
	{
		return this.m_MainServerInfo.m_PatchServerSetting;
	}

	public ServerSetting GetServerConfig()
	{
		return this.m_ServerSetting;
	}

	/// <summary>
	/// Returns the URL of the descendant of LoadFromWebServer whose element name equals
	/// OperatorSetting's ConnectSettingURL; for example, ConnectSettingURL TEST selects the TEST
	/// element. Returns empty when the operator setting, LoadFromWebServer or that element is
	/// missing. The matched element must contain ClientVersion and URL, or the InnerText access
	/// throws NullReferenceException.
	/// </summary>
	private string GetConnectSettingURL(string str)
	{
		OperatorSetting operatorSetting = this.GetOperatorSetting(str);
		if (operatorSetting.ConnectSettingURL.Length == 0)
		{
			return "";
		}
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::LoadFromWebServer");
		if (xmlNode == null)
		{
			return "";
		}
		XmlNode connectSettingNode = xmlNode.SelectSingleNode("descendant::" + operatorSetting.ConnectSettingURL);
		if (connectSettingNode == null)
		{
			return "";
		}

        ClientVersion = connectSettingNode.SelectSingleNode("descendant::ClientVersion").InnerText;
        
        return connectSettingNode.SelectSingleNode("descendant::URL").InnerText;
	}

	/// <summary>
	/// A missing OperatorSetting yields an empty language and URL name and ResourceType 0, with no
	/// side effects. When the element is present, Language, ConnectSettingURL and ResourceType are
	/// all required.
	/// </summary>
	private OperatorSetting GetOperatorSetting(string str)
	{
		OperatorSetting result;
		result = default(OperatorSetting);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::OperatorSetting");
		if (xmlNode != null)
		{
			result.Language = xmlNode.SelectSingleNode("descendant::Language").InnerText;
			result.ConnectSettingURL = xmlNode.SelectSingleNode("descendant::ConnectSettingURL").InnerText;
			result.ResourceType = xmlNode.SelectSingleNode("descendant::ResourceType").InnerText;
			// This name is the key PackingInfoMgr looks up; the value XX leaves the current
			// operator type unchanged.
			if (result.ConnectSettingURL != "XX")
			{
				C_ResourceControl.NowOperatorType = result.ConnectSettingURL;
			}
			// Any ResourceType other than the text 0 switches resources to RunTime; the text 0
			// leaves NowResourceType as it was.
			if (result.ResourceType != "0")
			{
				C_ResourceControl.NowResourceType = ENUM_ResourceType.RunTime;
			}
		}
		else
		{
			result.Language = "";
			result.ConnectSettingURL = "";
			result.ResourceType = "0";
		}
		ZalleNo.Log(string.Concat(new string[]
		{
			"營運商資訊: 語言[",
			result.Language,
			"] SettingURL[",
			result.ConnectSettingURL,
			"] 打包設定[",
			C_ResourceControl.NowOperatorType,
			"]"
		}));
		return result;
	}

	/// <summary>
	/// Callers must run this coroutine to completion before the getters hold parsed values. The
	/// local text is parsed only when no URL is found; otherwise only the downloaded text is
	/// parsed, and a download error leaves the previous settings in place.
	/// </summary>
	public IEnumerator ReadConfig()
	{
		TextAsset connectSettingData = (TextAsset)Resources.Load("ConnectSetting", typeof(TextAsset));
		yield return 0;
		string url = this.GetConnectSettingURL(connectSettingData.text);
		if (Debug.isDebugBuild)
		{
			Debug.LogWarning("連線IP:" + url);
		}
		if (url.Length == 0)
		{
			this.ReadSetting(connectSettingData.text);
		}
		else
		{
			// Appends the current local time as a query string in the dd/MM/yyyy_HH:mm:ss pattern,
			// so requests made in different seconds use different URLs; the / in the pattern is
			// the culture's date separator.
			url += string.Format("?{0:dd/MM/yyyy_HH:mm:ss}", DateTime.Now);
			if (Debug.isDebugBuild)
			{
				ZalleNo.Log(MsgLv.ENUM_Login, "Read ConnectSetting From URL:" + url);
			}
			WWW www_setting_url = new WWW(url);
			yield return www_setting_url;
			if (www_setting_url.isDone)
			{
				if (www_setting_url.error == null)
				{
					// Fetched bytes are added to the shared download total only when the request
					// succeeded.
					C_ResourceControl.DownLoadSize += www_setting_url.size;
					this.ReadSetting(www_setting_url.text);
				}
				else
				{
					Debug.LogError(string.Concat(new object[]
					{
						"ReadConfig error =>",
						www_setting_url.error
					}));
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Anything before an &lt;?xml declaration is cut off first; text where the declaration is at
	/// index 0 or absent is kept whole. Sections are parsed in a fixed order, so the review check
	/// runs last and can overwrite the main info.
	/// </summary>
	public void ReadSetting(string text)
	{
        int xmlStart = text.IndexOf("<?xml");
		if (xmlStart > 0)
		{
			text = text.Substring(xmlStart);
		}
		this.m_ServerSetting = this.GetServerSetting(text);

		ReadServerInfo(text, this.m_MainServerInfo);
		ReadiOSRevewServerInfo(text, "AndroidReview", ref this.m_AndroidReviewVersion);
		CheckReviewVersion(ClientVersion, this.m_AndroidReviewVersion);
	}

	/// <summary>
	/// Fills the given instance in place. Each getter searches the descendants of the whole text it
	/// receives, so the first matching element in document order wins.
	/// </summary>
	private void ReadServerInfo(string text, ServerInfo pMainServerInfo)
	{
		pMainServerInfo.m_PolicyServerSetting = this.GetPolicyServerSetting(text);
		pMainServerInfo.m_WebServerSetting = this.GetWebServerSetting(text);
		pMainServerInfo.m_PatchServerSetting = this.GetPatchServerSetting(text);
	}

	/// <summary>
	/// Creates pServerInfo only when NodeName exists, and otherwise leaves it as passed. The
	/// element's inner XML is rewrapped in a root of the same name, for example
	/// &lt;AndroidReview&gt;…&lt;/AndroidReview&gt;, so the three server lookups see only this
	/// block. Version is optional and stays null when absent.
	/// </summary>
	private void ReadiOSRevewServerInfo(string text, string NodeName, ref ServerInfo pServerInfo)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// A null XmlResolver stops the parser from fetching external resources referenced in the
		// text.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(text);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::" + NodeName);
		if (xmlNode == null)
		{
			return;
		}
		pServerInfo = new ServerInfo();
		if (xmlNode.SelectSingleNode("descendant::Version") != null)
		{
			pServerInfo.m_Version = xmlNode.SelectSingleNode("descendant::Version").InnerText;
		}
		this.ReadServerInfo(string.Format("<{0}>{1}</{2}>", NodeName, xmlNode.InnerXml, NodeName), pServerInfo);
	}

	/// <summary>
	/// Switches only on an exact string match. A review block without Version has m_Version null,
	/// which never equals ClientVersion, because ClientVersion starts empty and InnerText never
	/// returns null.
	/// </summary>
	private void CheckReviewVersion(string Version, ServerInfo pServerInfo)
	{
		if (pServerInfo == null)
		{
			return;
		}
		if(Version != pServerInfo.m_Version)
		{
			return;
		}
		m_MainServerInfo = pServerInfo;
        Debug.Log("切換為ReviewServer");
		Project2App.instance.iOSReviewFlag = true;
    }

    /// <summary>
    /// A missing PolicyServer yields an empty IP, port 0 and state 0. When the element is present,
    /// IP, Port and State are required, and Port and State must be integers or int.Parse throws.
    /// </summary>
    private PolicyServerSetting GetPolicyServerSetting(string str)
	{
		PolicyServerSetting result;
		result = default(PolicyServerSetting);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::PolicyServer");
		if (xmlNode != null)
		{
			result.ServerIP = xmlNode.SelectSingleNode("descendant::IP").InnerText;
			result.ServerPort = int.Parse(xmlNode.SelectSingleNode("descendant::Port").InnerText);
			result.State = int.Parse(xmlNode.SelectSingleNode("descendant::State").InnerText);
		}
		else
		{
			result.ServerIP = "";
			result.ServerPort = 0;
			result.State = 0;
		}
		if (Debug.isDebugBuild)
		{
			ZalleNo.Log(string.Concat(new object[]
			{
				"PolicyServer IP:",
				result.ServerIP,
				" Port:",
				result.ServerPort,
				" State:",
				result.State
			}));
		}
		return result;
	}

    /// <summary>
    /// Returns a fresh ServerSetting when the element is missing. ServerURL, ServerPort, Delay,
    /// Connect and WorldID are required; ID and Password are optional and default to empty.
    /// </summary>
    private ServerSetting GetServerSetting(string str)
	{
        ServerSetting result = new ServerSetting();
        XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::ServerSetting");
		if (xmlNode == null)
		{
			return result;
		}
		result.ServerURL = xmlNode.SelectSingleNode("descendant::ServerURL").InnerText;
		result.ServerPort = int.Parse(xmlNode.SelectSingleNode("descendant::ServerPort").InnerText);
		result.Delay = int.Parse(xmlNode.SelectSingleNode("descendant::Delay").InnerText);
		result.Connect = int.Parse(xmlNode.SelectSingleNode("descendant::Connect").InnerText);
		result.WorldID = int.Parse(xmlNode.SelectSingleNode("descendant::WorldID").InnerText);
		result.ID = "";
		{
			if (xmlNode.SelectSingleNode("descendant::ID") != null)
			{
				result.ID = xmlNode.SelectSingleNode("descendant::ID").InnerText;
			}
		}
		result.Password = "";
		{
			if (xmlNode.SelectSingleNode("descendant::Password") != null)
			{
				result.Password = xmlNode.SelectSingleNode("descendant::Password").InnerText;
			}
		}
		// A WorldID of 0 becomes 1; any other parsed value, negatives included, is kept.
		if (result.WorldID == 0)
		{
			result.WorldID = 1;
		}
		ZalleNo.Log(MsgLv.ENUM_NetWork, "ServerURL:" + result.ServerURL + " Port:" + result.ServerPort + " WorldID:" + result.WorldID);
		return result;
	}

	/// <summary>
	/// A missing WebServer element logs an error and returns default(WebServerSetting); when the
	/// element is present, a URL child is required.
	/// </summary>
	private WebServerSetting GetWebServerSetting(string str)
	{
		WebServerSetting result;
		result = default(WebServerSetting);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::WebServer");
		if (xmlNode == null)
		{
			Debug.LogError("還沒有設定WebServer的資訊");
			result = default(WebServerSetting);
		}
		else
		{
			result.ServerURL = xmlNode.SelectSingleNode("descendant::URL").InnerText;
			if (Debug.isDebugBuild)
			{
				ZalleNo.Log(MsgLv.ENUM_NetWork, "WebServerURL:" + result.ServerURL);
			}
		}
		return result;
	}

	/// <summary>
	/// Follows the same pattern as GetWebServerSetting, for the PatchServer element.
	/// </summary>
	private PatchServerSetting GetPatchServerSetting(string str)
	{
		PatchServerSetting result;
		result = default(PatchServerSetting);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::PatchServer");
		if (xmlNode == null)
		{
			Debug.LogError("還沒有設定WebServer的資訊");
			result = default(PatchServerSetting);
		}
		else
		{
			result.ServerURL = xmlNode.SelectSingleNode("descendant::URL").InnerText;
			if (Debug.isDebugBuild)
			{
				ZalleNo.Log(MsgLv.ENUM_NetWork, "PatchServerURL:" + result.ServerURL);
			}
		}
		return result;
	}

	/// <summary>
	/// Maps each template element's name text to its name and path. A repeated name makes
	/// Dictionary.Add throw ArgumentException, and a template without name or path throws
	/// NullReferenceException.
	/// </summary>
	private Dictionary<string, TemplateSetting> covertTemplateSetting(string str)
	{
		Dictionary<string, TemplateSetting> dictionary = new Dictionary<string, TemplateSetting>();
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNodeList xmlNodeList = xmlDocument.SelectNodes("descendant::template");
		for (int i = 0; i < xmlNodeList.Count; i++)
		{
			TemplateSetting templateSetting;
			templateSetting.name = xmlNodeList.Item(i).SelectSingleNode("descendant::name").InnerText;
			templateSetting.path = xmlNodeList.Item(i).SelectSingleNode("descendant::path").InnerText;
			dictionary.Add(templateSetting.name, templateSetting);
		}
		return dictionary;
	}

	/// <summary>
	/// Overwrites the named file under Application.dataPath's Mit Assets/Resources folder with its
	/// .tmp sibling; File.Copy throws if the .tmp file is absent.
	/// </summary>
	private void CopyConfig(string FileName)
	{
		string configPath = Application.dataPath + "//Mit Assets//Resources//" + FileName;
		string tmpPath = configPath + ".tmp";
		Debug.Log("CopyConfig From[" + tmpPath + "] To[" + configPath + "]");
		File.Copy(tmpPath, configPath, true);
	}

	private void DelConfig(string FileName)
	{
		string configPath = Application.dataPath + "//Mit Assets//Resources//" + FileName;
		Debug.Log("DelConfig [" + configPath + "]");
		File.Delete(configPath);
	}

	/// <summary>
	/// Returns true when the first Setting element's version attribute equals Version. A missing
	/// attribute or a different value deletes ConnectSetting.xml, restores it from
	/// ConnectSetting.xml.tmp and returns false. Text without a Setting element makes the
	/// Attributes access throw.
	/// </summary>
	private bool CheckVersion(string Version, string str)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::Setting");
		bool versionMatches = true;
		if (xmlNode.Attributes["version"] == null)
		{
			versionMatches = false;
		}
		else
		{
			if (Version != xmlNode.Attributes["version"].Value)
			{
				versionMatches = false;
			}
		}
		bool result;
		if (versionMatches)
		{
			result = true;
		}
		else
		{
			this.DelConfig("ConnectSetting.xml");
			this.CopyConfig("ConnectSetting.xml");
			result = false;
		}
		return result;
	}
}
