/*
 * Keeps a static registry of six resource databases keyed by game resource type. Init fills it
 * once; the other methods index into it and depend on that. In RunTime mode, PreLoadResource
 * fetches a type's preload bundles through the WWW cache and passes dbf and language text to their
 * loaders. PrepareDownloadNewResource gathers the Sound, Texture and Character elements flagged
 * for re-download into the shared m_NewElements, and ten coroutines then split that list into ten
 * index ranges. Each successful download stores its version in PlayerPrefs under its URL and
 * clears the element's re-download flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Robot;

public static class ResourceMgr
{
	/// <summary>
	/// Runs only once. A non-empty registry means the databases already exist, so a second call
	/// does not re-add keys, which Dictionary.Add would reject, and does not run
	/// PackingInfoMgr.Init again.
	/// </summary>
	public static void Init()
	{
		if (m_ResourceDB.Count != 0)
		{
			return;
		}
		m_ResourceDB.Add(ENUM_GameResourceType.DBF, new DBFTextAssetDB());
		m_ResourceDB.Add(ENUM_GameResourceType.Language, new LanguageTextDB());
		m_ResourceDB.Add(ENUM_GameResourceType.Sound, new SoundClipDB());
		m_ResourceDB.Add(ENUM_GameResourceType.Scene, new SceneDataDB());
		m_ResourceDB.Add(ENUM_GameResourceType.Texture, new TextureDB());
		m_ResourceDB.Add(ENUM_GameResourceType.Character, new CharacterDB());

		PackingInfoMgr.Init();
	}

	/// <summary>
	/// Every database is initialised with the current C_ResourceControl.NowResourceType. The
	/// indexers require Init to have run first; otherwise they throw KeyNotFoundException.
	/// </summary>
	public static void InitResourceDB()
	{
		m_ResourceDB[ENUM_GameResourceType.DBF].InitDB(C_ResourceControl.NowResourceType);
		m_ResourceDB[ENUM_GameResourceType.Language].InitDB(C_ResourceControl.NowResourceType);
		m_ResourceDB[ENUM_GameResourceType.Sound].InitDB(C_ResourceControl.NowResourceType);
		m_ResourceDB[ENUM_GameResourceType.Scene].InitDB(C_ResourceControl.NowResourceType);
		m_ResourceDB[ENUM_GameResourceType.Texture].InitDB(C_ResourceControl.NowResourceType);
		m_ResourceDB[ENUM_GameResourceType.Character].InitDB(C_ResourceControl.NowResourceType);
	}

	/// <summary>
	/// Resets all six databases in the same order as InitResourceDB. Like that method, it requires
	/// a populated registry.
	/// </summary>
	public static void ResetResourceDB()
	{
		m_ResourceDB[ENUM_GameResourceType.DBF].ResetDB();
		m_ResourceDB[ENUM_GameResourceType.Language].ResetDB();
		m_ResourceDB[ENUM_GameResourceType.Sound].ResetDB();
		m_ResourceDB[ENUM_GameResourceType.Scene].ResetDB();
		m_ResourceDB[ENUM_GameResourceType.Texture].ResetDB();
		m_ResourceDB[ENUM_GameResourceType.Character].ResetDB();
	}

	/// <summary>
	/// Initialises a single type, and always with ENUM_ResourceType.Developer whatever the current
	/// resource type is. An unregistered type is only logged.
	/// </summary>
	public static void InitResourceDB_ForUnitTest(ENUM_GameResourceType emType)
	{
		if (!m_ResourceDB.ContainsKey(emType))
		{
			Debug.LogWarning("要初始的類型[" + emType + "]不存在");
			return;
		}

		m_ResourceDB[emType].InitDB(ENUM_ResourceType.Developer);
	}

	/// <summary>
	/// Coroutine that initialises one database and, only in RunTime mode, works through its preload
	/// list one request at a time. It ends by yielding true in every path, including the one for an
	/// unregistered type.
	/// </summary>
	public static IEnumerator PreLoadResource(ENUM_GameResourceType emType)
	{
		if (!m_ResourceDB.ContainsKey(emType))
		{
			Debug.LogWarning("要初始的類型[" + emType + "]不存在");
			yield return true;
			yield break;
		}

		m_ResourceDB[emType].InitDB(C_ResourceControl.NowResourceType);

		//只有在ENUM_ResourceType.RunTime時才要作下載的動作
		if (C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime)
		{
			//下載是依GameResourceType而進行的，所以必頇一個类型一個类型個別下載
			List<IAssetElement> DownloadList = new List<IAssetElement>();
			m_ResourceDB[emType].GetPreLoadAsset(DownloadList);
			// Only the DBF pass drives the patch progress bar. Its total is the full count of the
			// preload list.
			if (emType == ENUM_GameResourceType.DBF && DownloadList.Count > 0)
			{
				GUIPatch.instance.StartShowProgressBar(DownloadList.Count, 0);
			}

			foreach (IAssetElement pAsset in DownloadList)
			{
				//只有AssetBundle的資料要下載
				if (pAsset.GetAssetLocation() == ENUM_AssetLocation.AssetBundle)
				{
					//在WebPlayer是用網址抓檔案
					string url = pAsset.GetAssetPath();
					int version = pAsset.GetAssetVersionInt();
					ZalleNo.Log(MsgLv.ENUM_DBF, "下載[" + url + "] Version[" + version + "]");
					WWW www = WWW.LoadFromCacheOrDownload(url, version);

					yield return www;

					// The count advances once per finished request, before the success check, so a
					// failed download still moves the bar.
					if (emType == ENUM_GameResourceType.DBF)
					{
						GUIPatch.instance.AddPatchingCount();
					}

					//必須先下載完成增加count
					//檢查物件是否有下載到資料
					if (CheckDownLoad(www) == true)
					{
						// Dispatch goes by the element's game resource name string, not by emType.
						// Names other than dbf and language are only logged.
						switch (pAsset.GetGameResourceName())
						{
							//目前可以預載的有DBF、Language，由於是文字檔，所以直接載下來
							case "dbf":
								TDataAsset<GameResourceType_DBF, TextAsset>.AddDataToAssetBundleLoader(pAsset.GetName(), www);

								//因為是DBF所以增加為了顯示進度列
								Singleton<GUILoading>.instance.AddResourceValue(pAsset.GetName());
								break;

							case "language":
								TDataAsset<GameResourceType_Language, TextAsset>.AddDataToAssetBundleLoader(pAsset.GetName(), www);
								break;

							default:
								Debug.LogWarning("InitDBFResource:沒有針對類型[" + pAsset.GetGameResourceName() + "]設計要加入到哪一個AssetBundleLoader中");
								break;
						}
					}
				}
			}
		}

		yield return true;
	}

	/// <summary>
	/// Must run before the DownloadNewResourceCoroutine methods. It refills the shared
	/// m_NewElements with flagged Sound, Texture and Character elements, in that order, and sizes
	/// the progress bar to their total.
	/// </summary>
	public static void PrepareDownloadNewResource()
	{
		m_NewElements.Clear();

		//取得下載的項目
		m_ResourceDB[ENUM_GameResourceType.Sound].GetNeedReDownLoadAsset(m_NewElements);
		m_ResourceDB[ENUM_GameResourceType.Texture].GetNeedReDownLoadAsset(m_NewElements);
		m_ResourceDB[ENUM_GameResourceType.Character].GetNeedReDownLoadAsset(m_NewElements);

		if (m_NewElements.Count > 0)
		{
			GUIPatch.instance.StartShowProgressBar(m_NewElements.Count, 1);
		}
	}

	/// <summary>
	/// Handles the first of ten index ranges of m_NewElements, each holding ceil(Count / 10) items.
	/// Example: 25 items give a segment of 3, so this coroutine takes indices 0 to 2. With 5 items
	/// the segment is 1, so the first five coroutines take one item each and the other five stop at
	/// once.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine1()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 0; i < segment; i++)
		{
			// Ends the range early once i passes the end of the list. This happens in the last
			// ranges when Count is not a multiple of the segment size.
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			// Advanced after every finished request, successful or not, to match the total set in
			// PrepareDownloadNewResource.
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				// Reached only when CheckDownLoad succeeds, so a failed entry keeps its
				// re-download flag set.
				m_NewElements[i].SetNeedDownLoadFromServer(false);

				// Unload(true) releases the bundle together with any objects loaded from it.
				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Second range, indices segment to 2 * segment - 1; with 25 items that is 3 to 5. The steps
	/// match DownloadNewResourceCoroutine1.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine2()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = segment; i < 2 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Third range; with 25 items that is indices 6 to 8.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine3()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 2 * segment; i < 3 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Fourth range; with 25 items that is indices 9 to 11.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine4()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 3 * segment; i < 4 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Fifth range; with 25 items that is indices 12 to 14.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine5()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 4 * segment; i < 5 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Sixth range; with 25 items that is indices 15 to 17.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine6()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 5 * segment; i < 6 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Seventh range; with 25 items that is indices 18 to 20.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine7()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 6 * segment; i < 7 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Eighth range; with 25 items that is indices 21 to 23.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine8()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 7 * segment; i < 8 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Ninth range. With 25 items it starts at 24 and stops at 25 because of the Count check.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine9()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 8 * segment; i < 9 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Tenth range, starting at 9 * segment. With 25 items that start is 27, which is past the end
	/// of the list, so the loop exits immediately.
	/// </summary>
	public static IEnumerator DownloadNewResourceCoroutine10()
	{
		//使用WWW的方式，一個個下載
		int segment = Mathf.CeilToInt(m_NewElements.Count / 10.0f);
		for (int i = 9 * segment; i < 10 * segment; i++)
		{
			if (m_NewElements.Count <= i)
			{
				break;
			}

			//在WebPlayer是用網址抓檔案
			string url = m_NewElements[i].GetAssetPath();
			int version = m_NewElements[i].GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] Version[" + version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(url, version);

			yield return www;
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + url + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(url, version);

				m_NewElements[i].SetNeedDownLoadFromServer(false);

				www.assetBundle.Unload(true);
			}
		}
	}

	/// <summary>
	/// Queries the Sound database itself instead of reading m_NewElements, then downloads each
	/// flagged element in turn. It counts progress and stores versions the same way as the range
	/// coroutines.
	/// </summary>
	public static IEnumerator DownloadNewResource_Sound()
	{
		List<IAssetElement> DownloadList = new List<IAssetElement>();
		m_ResourceDB[ENUM_GameResourceType.Sound].GetNeedReDownLoadAsset(DownloadList);

		foreach (IAssetElement pAsset in DownloadList)
		{
			//在WebPlayer是用網址抓檔案
			string URL = pAsset.GetAssetPath();
			int Version = pAsset.GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + URL + "] Version[" + Version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(URL, Version);
			yield return www;

			//在這邊表示有把一個檔案下載完成了
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + URL + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(URL, Version);

				pAsset.SetNeedDownLoadFromServer(false);

				//使用一個資料釋放一個AssetBundle
				//雖然釋放了記憶體，但WWW的暫存檔仍然存在，所以不影響使用
				www.assetBundle.Unload(true);
			}
		}

		yield return true;
	}

	/// <summary>
	/// Same sequence as DownloadNewResource_Sound, applied to the Texture database.
	/// </summary>
	public static IEnumerator DownloadNewResource_Texture()
	{
		List<IAssetElement> DownloadList = new List<IAssetElement>();
		m_ResourceDB[ENUM_GameResourceType.Texture].GetNeedReDownLoadAsset(DownloadList);

		foreach (IAssetElement pAsset in DownloadList)
		{
			//在WebPlayer是用網址抓檔案
			string URL = pAsset.GetAssetPath();
			int Version = pAsset.GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + URL + "] Version[" + Version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(URL, Version);
			yield return www;

			//在這邊表示有把一個檔案下載完成了
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + URL + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(URL, Version);

				pAsset.SetNeedDownLoadFromServer(false);

				//使用一個資料釋放一個AssetBundle
				//雖然釋放了記憶體，但WWW的暫存檔仍然存在，所以不影響使用
				www.assetBundle.Unload(true);
			}
		}

		yield return true;
	}

	/// <summary>
	/// Same sequence as DownloadNewResource_Sound, applied to the Character database.
	/// </summary>
	public static IEnumerator DownloadNewResource_Character()
	{
		List<IAssetElement> DownloadList = new List<IAssetElement>();
		m_ResourceDB[ENUM_GameResourceType.Character].GetNeedReDownLoadAsset(DownloadList);

		foreach (IAssetElement pAsset in DownloadList)
		{
			//在WebPlayer是用網址抓檔案
			string URL = pAsset.GetAssetPath();
			int Version = pAsset.GetAssetVersionInt();
			ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + URL + "] Version[" + Version + "]");
			WWW www = WWW.LoadFromCacheOrDownload(URL, Version);
			yield return www;

			//在這邊表示有把一個檔案下載完成了
			GUIPatch.instance.AddPatchingCount();

			//檢查物件是否有下載到資料
			if (CheckDownLoad(www) == true)
			{
				ZalleNo.Log(MsgLv.ENUM_DBF, "更新[" + URL + "] 成功.");
				//只要更新成功表示資料已經都有下載成功，此時就可以把此筆資料改為false
				PlayerPrefs.SetInt(URL, Version);

				pAsset.SetNeedDownLoadFromServer(false);

				//使用一個資料釋放一個AssetBundle
				//雖然釋放了記憶體，但WWW的暫存檔仍然存在，所以不影響使用
				www.assetBundle.Unload(true);
			}
		}

		yield return true;
	}

	/// <summary>
	/// Returns true only for a non-null request that has finished with a null or empty error. A
	/// request still in progress counts as a failure.
	/// </summary>
	public static bool CheckDownLoad(WWW www)
	{
		if (www == null)
		{
			Debug.LogError("傳入的資源是空的 ");
			return false;
		}

		if (!www.isDone)
		{
			Debug.LogError("下載URL[" + www.url + "]未完成");
			return false;
		}

		// isDone is already known to be true here, so any non-empty error string means the
		// download failed.
		if (www.isDone && www.error != null && www.error.Length > 0)
		{
			Debug.LogError("下載URL[" + www.url + "]失敗 Error:" + www.error);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns default(T) for a null query, an unregistered type or no match in that database. A
	/// match is converted with as, so a match of a different type also gives default.
	/// </summary>
	public static T GetResource<T>(ENUM_GameResourceType emType, ResourceQuery Query) where T : IAssetElement
	{
		if (Query == null)
		{
			Debug.LogWarning("要查詢的條件是空的");
			return default(T);
		}

		if (!m_ResourceDB.ContainsKey(emType))
		{
			Debug.LogWarning("要查詢的類型[" + emType + "]不存在");
			return default(T);
		}

		IAssetElement pAssetData = m_ResourceDB[emType].GetResource(Query);
		if (pAssetData == null)
		{
			return default(T);
		}

		return pAssetData as T;
	}

	/// <summary>
	/// Delegates to the type's database. An unregistered type gives 0 after a warning.
	/// </summary>
	public static int GetPreLoadAssetSize(ENUM_GameResourceType emType)
	{
		if (!m_ResourceDB.ContainsKey(emType))
		{
			Debug.LogWarning("要查詢的類型[" + emType + "]不存在");
			return 0;
		}

		return m_ResourceDB[emType].GetPreLoadAssetSize();
	}

	/// <summary>
	/// Returns the live registry rather than a copy, so changes made by a caller are seen by every
	/// method here.
	/// </summary>
	public static Dictionary<ENUM_GameResourceType, IResourceDB> GetResourceDB()
	{
		return m_ResourceDB;
	}

	public static void ReleaseAssetBundle(ENUM_GameResourceType emType)
	{
		if (!m_ResourceDB.ContainsKey(emType))
		{
			Debug.LogWarning("要查詢的類型[" + emType + "]不存在");
			return;
		}

		m_ResourceDB[emType].ReleaseAssetBundle();
	}

	/// <summary>
	/// Releases five types; Scene is not among them.
	/// </summary>
	public static void ReleaseAssetBundleAll()
	{
		ReleaseAssetBundle(ENUM_GameResourceType.DBF);
		ReleaseAssetBundle(ENUM_GameResourceType.Language);
		ReleaseAssetBundle(ENUM_GameResourceType.Sound);
		ReleaseAssetBundle(ENUM_GameResourceType.Texture);
		ReleaseAssetBundle(ENUM_GameResourceType.Character);
	}

	/// <summary>
	/// Filled once by Init; every indexer lookup in this class assumes that call has already
	/// happened.
	/// </summary>
	static Dictionary<ENUM_GameResourceType, IResourceDB> m_ResourceDB = new Dictionary<ENUM_GameResourceType, IResourceDB>();

	/// <summary>
	/// Shared by PrepareDownloadNewResource, which fills it, and the ten range coroutines, which
	/// read it by index. Refilling it while they run changes which items they see.
	/// </summary>
	static List<IAssetElement> m_NewElements = new List<IAssetElement>();
}
