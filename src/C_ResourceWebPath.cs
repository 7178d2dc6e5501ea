/*
 * Maps file names from one folder of a downloaded update list to their download URL, Time
 * attribute and Dir value. ParserFromXmlNode rebuilds the map from the child elements of an XML
 * node. The getters then look a name up and return an empty string, or 0 from GetVersionInt, when
 * the name is absent.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class C_ResourceWebPath
{
	/// <summary>
	/// 檔案型態
	/// </summary>
	public struct FileInfo
	{
		//檔案的URL(Web版本下載點)
		public string Path;
		//檔案的時間
		public string Time;
		//檔案的版本，格式為：yyyy-MM-dd-hh-mm
		public string Version;
	}

	/// <summary>
	/// 將檔名與檔案對映起來
	/// </summary>
	private Dictionary<string, FileInfo> m_ResourcePath = new Dictionary<string, FileInfo>();

	public C_ResourceWebPath()
	{
	}

	public int GetSize()
	{
		if (m_ResourcePath != null)
		{
			return m_ResourcePath.Count;
		}

		return 0;
	}

	//從設定檔讀取所有檔案
	//影響：當設定檔資料有改變Root_Url、ResourceName、Dir的時候必頇要更新此函式
	public bool ParserFromXmlNode(XmlNode node, string root_url, string ResourceName)
	{
		// The map is cleared before the null check, so a null node leaves it empty and the call
		// returns false.
		m_ResourcePath.Clear();

		if (node == null)
		{
			return false;
		}

		//處理第一個階層的路徑
		foreach (XmlElement element in node.ChildNodes)
		{
			// Each child is cast to XmlElement by the foreach, so every child node is expected to
			// be an element. A missing attribute comes back from GetAttribute as an empty string
			// and becomes an empty part of the path.
			string FileName = element.GetAttribute("Name");//得到檔名「Name」
			string Dir = element.GetAttribute("Dir");//得到檔案目錄「Dir」
			string Time = element.GetAttribute("Time");//得到檔案確切時間「Time」
			if (Time.Length == 0)
			{
				Debug.Log("FileName[" + FileName + "] Dir[" + Dir + "] FileTime[" + Time + "]");
			}

			//將FileName結合成實際的檔案路徑「Root_URL/ResourceName/Dir/FileName」
			string ResourcePath = string.Format("{0}/{1}/{2}/{3}", root_url, ResourceName, Dir, FileName);

			//將Name及檔案路徑建立Key-Value的對映
			//意義：以單純的FileName當成Key要去取得URL資訊
			if (m_ResourcePath.ContainsKey(FileName))
			{
				// A repeated Name keeps the first entry; later ones are only logged.
				Debug.LogWarning("[" + root_url + "]ResourcePath的設定中有重覆的FileName[" + FileName + "]");
			}
			else
			{
				// Example: root R, folder Sound, Dir v1 and Name a.bin give the path
				// R/Sound/v1/a.bin.
				FileInfo pFile = new FileInfo();
				pFile.Path = ResourcePath;
				pFile.Time = Time;
				// Version holds the Dir attribute, which GetVersionInt later strips of dashes and
				// parses.
				pFile.Version = Dir;

				m_ResourcePath.Add(FileName, pFile);
			}
		}

		return true;
	}

	/// <summary>
	/// 查詢檔案的下載路徑
	/// </summary>
	/// <param name="FileName">要查詢的檔名</param>
	/// <returns></returns>
	public string GetPath(string FileName)
	{
		if (m_ResourcePath == null)
		{
			return "";
		}

		if (m_ResourcePath.ContainsKey(FileName))
		{
			return m_ResourcePath[FileName].Path;
		}

		return "";
	}

	public string GetTime(string FileName)
	{
		if (m_ResourcePath == null)
		{
			return "";
		}

		if (m_ResourcePath.ContainsKey(FileName))
		{
			return m_ResourcePath[FileName].Time;
		}

		return "";
	}

	/// <summary>
	/// 查詢檔案的版本
	/// </summary>
	/// <param name="FileName">要查詢的檔名</param>
	/// <returns></returns>
	public string GetVersion(string FileName)
	{
		if (m_ResourcePath == null)
		{
			return "";
		}

		if (m_ResourcePath.ContainsKey(FileName))
		{
			return m_ResourcePath[FileName].Version;
		}

		return "";
	}

	/// <summary>
	/// 取得版本，去除「-」後轉為int
	/// </summary>
	public int GetVersionInt(string FileName)
	{
		// Example: Dir 1-2-3 becomes 123. An unknown name, non-digit text, or a digit string above
		// int.MaxValue all give 0, because a failed TryParse leaves iVersion at 0.
		string strVersion = GetVersion(FileName);
		if (strVersion.Length == 0)
		{
			return 0;
		}

		//清除字串中所有的「-」
		strVersion = strVersion.Replace("-", "");

		int iVersion = 0;
		int.TryParse(strVersion, out iVersion);

		return iVersion;
	}
}
