/*
 * Reads a Setting XML into server, data and user settings kept on the instance, taking the text
 * either from the Resources asset named Setting or from Resources/Setting.txt under
 * Application.dataPath. Both entry points parse the same text three times, once per section, and
 * the getters return whatever the last successful read stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class SWDConfigReader
{
	private SWDServerSetting m_ServerSetting;
	private DataSetting m_DataSetting;
	private UserSetting m_UserSetting;
	private Dictionary<string, SWDTemplateSetting> m_TemplateSettings = new Dictionary<string, SWDTemplateSetting>();

	public SWDServerSetting GetServerConfig()
	{
		return this.m_ServerSetting;
	}

	public DataSetting GetDataConfig()
	{
		return this.m_DataSetting;
	}

	public UserSetting GetUserConfig()
	{
		return this.m_UserSetting;
	}

	public Dictionary<string, SWDTemplateSetting> GetTemplateSettings()
	{
		return this.m_TemplateSettings;
	}

	/// <summary>
	/// An absent or empty asset logs an error and leaves the earlier settings untouched; otherwise
	/// all three sections are replaced.
	/// </summary>
	public void ReadConfig_FromResource()
	{
		TextAsset textAsset = (TextAsset) Resources.Load("Setting", typeof (TextAsset));
		if (textAsset == null || textAsset.text.Length == 0)
		{
			Debug.LogError("無法載入設定檔 : /Resource/Setting.txt");
		}
		else
		{
			this.m_ServerSetting = this.GetServerSetting(textAsset.text);
			this.m_DataSetting = this.GetDataSetting(textAsset.text);
			this.m_UserSetting = this.GetUserSetting(textAsset.text);
		}
	}

	/// <summary>
	/// Reads straight from disk with no check, so a missing file makes the StreamReader constructor
	/// throw before any setting changes.
	/// </summary>
	public void ReadConfig_FromFile()
	{
		string path = Application.dataPath + "/Resources/Setting.txt";
		StreamReader streamReader = new StreamReader(path);
		string text = streamReader.ReadToEnd();
		streamReader.Close();
		Debug.Log("ReadConfig: " + path);
		this.m_ServerSetting = this.GetServerSetting(text);
		this.m_DataSetting = this.GetDataSetting(text);
		this.m_UserSetting = this.GetUserSetting(text);
	}

	/// <summary>
	/// No element is optional here. A missing ServerSetting or child throws NullReferenceException,
	/// and a non-numeric value throws FormatException; a WorldID of 0 becomes 1.
	/// </summary>
	private SWDServerSetting GetServerSetting(string str)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::ServerSetting");
		SWDServerSetting swdServerSetting;
        swdServerSetting.ServerURL = xmlNode.SelectSingleNode("descendant::ServerURL").InnerText;
        swdServerSetting.ServerPort = int.Parse(xmlNode.SelectSingleNode("descendant::ServerPort").InnerText);
        swdServerSetting.Delay = int.Parse(xmlNode.SelectSingleNode("descendant::Delay").InnerText);
        swdServerSetting.Connect = int.Parse(xmlNode.SelectSingleNode("descendant::Connect").InnerText);
        swdServerSetting.WorldID = int.Parse(xmlNode.SelectSingleNode("descendant::WorldID").InnerText);
		if (swdServerSetting.WorldID == 0)
		{
            swdServerSetting.WorldID = 1;
		}
		Debug.Log("ServerURL:" + swdServerSetting.ServerURL + " Port:" + swdServerSetting.ServerPort + " WorldID:" + swdServerSetting.WorldID);
		return swdServerSetting;
	}

	/// <summary>
	/// DBF and Language are required; Assertbundles is optional, and its field stays unset when the
	/// element is absent.
	/// </summary>
	private DataSetting GetDataSetting(string str)
	{
		DataSetting dataSetting;
		dataSetting = new DataSetting();
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::DataSetting");
		dataSetting.DBF_URL = xmlNode.SelectSingleNode("descendant::DBF").InnerText;
		dataSetting.Language_URL = xmlNode.SelectSingleNode("descendant::Language").InnerText;
		XmlNode xmlNode2 = xmlNode.SelectSingleNode("descendant::Assertbundles");
		if (xmlNode2 != null)
		{
			dataSetting.Assertbundles_URL = xmlNode2.InnerText;
		}
		return dataSetting;
	}

	/// <summary>
	/// Both AccountName and Password must exist under UserSetting, or the InnerText access throws.
	/// </summary>
	private UserSetting GetUserSetting(string str)
	{
		UserSetting userSetting = new UserSetting();
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("descendant::UserSetting");
		userSetting.AccountName = xmlNode.SelectSingleNode("descendant::AccountName").InnerText;
		userSetting.Password = xmlNode.SelectSingleNode("descendant::Password").InnerText;
		return userSetting;
	}

	/// <summary>
	/// Applies the same mapping as in Project2ConfigReader: a duplicate name makes Dictionary.Add
	/// throw ArgumentException.
	/// </summary>
	private Dictionary<string, SWDTemplateSetting> covertTemplateSetting(string str)
	{
		Dictionary<string, SWDTemplateSetting> dictionary = new Dictionary<string, SWDTemplateSetting>();
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(str);
		XmlNodeList xmlNodeList = xmlDocument.SelectNodes("descendant::template");
		for (int i = 0; i < xmlNodeList.Count; i++)
		{
			SWDTemplateSetting swdTemplateSetting;
			swdTemplateSetting.name = xmlNodeList.Item(i).SelectSingleNode("descendant::name").InnerText;
			swdTemplateSetting.path = xmlNodeList.Item(i).SelectSingleNode("descendant::path").InnerText;
			dictionary.Add(swdTemplateSetting.name, swdTemplateSetting);
		}
		return dictionary;
	}
}
