/*
 * Downloads an XML update list from the patch server and builds one C_ResourceWebPath for each
 * child of the UpdateList element, keyed by the child's name. LoadAllResourcePath must finish
 * before the lookups are used. For an unknown folder the lookups log a warning and return null, an
 * empty string or 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class ResourceWebPathMgr
{
	static Dictionary<string, C_ResourceWebPath> m_AllResourcePath = new Dictionary<string, C_ResourceWebPath>();

	/// <summary>
	/// 從Server下載清單後，將清單內容設定到此類別中
	/// </summary>
	public static IEnumerator LoadAllResourcePath(Project2ConfigReader ConfigReader)
	{
		// Cleared first, so during the download, and after a failed one, every lookup sees no
		// folders.
		m_AllResourcePath.Clear();

		//加上「時間」防止Server Cache舊資料
		string FileName = "UpdateList.xml?" + string.Format("{0:dd/MM/yyyy_HH:mm:ss}", DateTime.Now);
		string RootPath = "http://" + ConfigReader.GetPatchServerConfig().ServerURL;
		RootPath += "android";

		string URL = string.Format("{0}/{1}", RootPath, FileName);

		WWW www = new WWW(URL);
		yield return www;

		// If the request is not done, no list is parsed but the coroutine still yields true. An
		// error string makes it yield false and stop.
		if (www.isDone)
		{
			if (www.error != null && www.error.Length > 0)
			{
				Debug.LogWarning("下載資源列表[" + URL + "]錯誤:" + www.error);
				yield return false;
				yield break;
			}

			ZalleNo.Log(MsgLv.ENUM_DBF, "從資源列表[" + URL + "]載入資源清單");
			LoadResourceListFromFile(www.text, RootPath);
		}

		yield return true;
	}

	/// <summary>
	/// 依設定檔的項目設定各項資料
	/// </summary>
	/// <param name="ResourceList">設定檔的內容</param>
	/// <param name="root_url">下載的根路徑</param>
	private static void LoadResourceListFromFile(string ResourceList, string root_url)
	{
		XmlDocument _XmlDocument = new XmlDocument();
		// A null XmlResolver stops LoadXml from resolving external resources such as DTDs.
		// Malformed text makes LoadXml throw, and nothing here catches it.
		_XmlDocument.XmlResolver = null;
		//讀入清單內容
		_XmlDocument.LoadXml(ResourceList);

		//得到特定元件
		XmlNode RootNode = _XmlDocument.SelectSingleNode("descendant::UpdateList");
		if (RootNode == null)
			return;

		//讀取每一個資料夾
		int Size = RootNode.ChildNodes.Count;
		for (int i = 0; i < Size; i++)
		{
			// The child node's Name is both the dictionary key and the middle segment of every
			// file path in that folder. A repeated name makes the Add below throw.
			XmlNode pChildNode = RootNode.ChildNodes[i];
			//取得Xml的資料夾名稱
			string DirName = pChildNode.Name;

			//針對此資料夾建立要有的下載管理元件進行檔案設定
			C_ResourceWebPath pResourceWebPath = new C_ResourceWebPath();
			//呼叫此函式將此資料夾內的所有檔案路徑設定完成
			pResourceWebPath.ParserFromXmlNode(pChildNode, root_url, DirName);
			//顯示此資料夾內共有幾筆資料
			ZalleNo.Log(MsgLv.ENUM_DBF, "資源[" + DirName + "]有[" + pResourceWebPath.GetSize() + "]筆資料");

			//將資料夾名稱與下載管理元件對映起來
			m_AllResourcePath.Add(DirName, pResourceWebPath);
		}
	}

	/// <summary>
	/// 查詢資料夾的下載管理元件
	/// </summary>
	/// <param name="ResourceName">資料夾名稱，例如：Language</param>
	/// <returns></returns>
	public static C_ResourceWebPath GetResourcePath(string ResourceName)
	{
		if (m_AllResourcePath.ContainsKey(ResourceName))
		{
			return m_AllResourcePath[ResourceName];
		}

		Debug.LogWarning("下載資源列表中沒有此項[" + ResourceName + "]記錄");
		return null;
	}

	/// <summary>
	/// 查詢檔案的下載路徑
	/// </summary>
	/// <param name="ResourceName">資料夾名稱，例如：Language</param>
	/// <param name="FileName">檔名</param>
	/// <returns></returns>
	public static string GetPath(string ResourceName, string FileName)
	{
		if (m_AllResourcePath.ContainsKey(ResourceName))
		{
			return m_AllResourcePath[ResourceName].GetPath(FileName);
		}

		Debug.LogWarning("下載資源列表中沒有此項[" + ResourceName + "]記錄");
		return "";
	}

	/// <summary>
	/// 查詢檔案的版本資訊
	/// </summary>
	/// <param name="ResourceName">資料夾名稱，例如：Language</param>
	/// <param name="FileName">檔名</param>
	/// <returns></returns>
	public static int GetVersionInt(string ResourceName, string FileName)
	{
		// An unknown folder gives 0, the same value C_ResourceWebPath.GetVersionInt returns for an
		// unknown file or a version that cannot be parsed.
		if (m_AllResourcePath.ContainsKey(ResourceName))
		{
			return m_AllResourcePath[ResourceName].GetVersionInt(FileName);
		}

		Debug.LogWarning("下載資源列表中沒有此項[" + ResourceName + "]記錄");
		return 0;
	}

	public static int GetResourceSize(string ResourceName)
	{
		if (m_AllResourcePath.ContainsKey(ResourceName))
		{
			return m_AllResourcePath[ResourceName].GetSize();
		}

		Debug.LogWarning("下載資源列表中沒有此項[" + ResourceName + "]記錄");
		return 0;
	}
}
