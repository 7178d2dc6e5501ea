/*
 * Tracks asset bundle downloads by name in one dictionary of DownLoadData entries. A download
 * coroutine, or AddNewData_ForDownLoadSuccess for a request that has already finished, puts the
 * entry in place. GetDownLoad then polls that entry each time it is called, turning a finished WWW
 * into a cached bundle or into a failure that persists. The typed and scene helpers all go through
 * GetDownLoad. ReleaseAsset unloads the bundle and drops the entry, so the name can be fetched
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DownLoadData
{
    public WWW www;
    public bool bFaild;
    public bool bSuccess;    
    public AssetBundle theAssetBundle;                 //把下載取得的AssetBundle放這
};

public class AssetBundleLoader
{
    const int LoadMode = 1;                                                // Assetbundle的下載模式    
    /// <summary>
    /// Keyed by asset name, with at most one entry per name whatever the URL or version.
    /// </summary>
    Dictionary<string, DownLoadData> m_DownLoads = new Dictionary<string, DownLoadData>();

    public AssetBundleLoader()
    {

    }

    public IEnumerator DoDownLoad_UnityCache(string Name, string URL, int Version, DownLoadData pLoadData)
    {
        // A name already in the dictionary is left untouched, so a second request for it only logs
        // a warning.
        if (m_DownLoads.ContainsKey(Name))
        {
            Debug.LogWarning("DoDownLoad_UnityCache:重複下載["+Name+"]");
            yield break;
        }

        string Msg = string.Format("取回下載資源 Name[{0}] Path[{1}] Version[{2}]", Name, URL, Version);
        Debug.Log(Msg);

        DownLoadData pLoadData0 = new DownLoadData();
        pLoadData0.bFaild = false;
        pLoadData0.bSuccess = false;
        m_DownLoads.Add(Name, pLoadData0);

        // Callers read the entry back by name through GetDownLoad or GetWWW, since this assignment
        // only changes the local parameter.
        pLoadData = m_DownLoads[Name];
        // Unity's cache keys the bundle by URL and version, so a higher Version forces a new
        // download.
        pLoadData.www = WWW.LoadFromCacheOrDownload(URL, Version);
        yield return pLoadData0.www;

        Debug.Log(Msg + "完成");

    }

    public IEnumerator DoDownLoad_WWW(string Name, string URL, int Version, DownLoadData pLoadData)
    {
        if (m_DownLoads.ContainsKey(Name))
        {
            Debug.LogWarning("DoDownLoad_UnityCache:重複下載[" + Name + "]");
            yield break;
        }

        // Adds the version as a query string, e.g. "a.assetbundle" with Version 3 becomes
        // "a.assetbundle?3", so each version is a distinct URL.
        URL = URL + "?" + Version.ToString();

        string Msg = string.Format("增加下載資源 Name[{0}] Path[{1}]", Name, URL);
        Debug.Log(Msg);

        DownLoadData pLoadData0 = new DownLoadData();
        pLoadData0.bFaild = false;
        pLoadData0.bSuccess = false;
        m_DownLoads.Add(Name, pLoadData0);

        pLoadData = m_DownLoads[Name];
        pLoadData.www = new WWW(URL);
        yield return pLoadData0.www;        

        ZalleNo.Log(MsgLv.ENUM_DBF, Msg + "完成");
    }

    public void AddNewData_ForDownLoadSuccess(string Name,WWW www)
    {
        ZalleNo.Log(MsgLv.ENUM_DBF, "新增成功下載[" + Name + "] From[" + www.url + "]");

        DownLoadData pLoadData = new DownLoadData();
        pLoadData.bFaild = false;
        pLoadData.bSuccess = true;
        pLoadData.www = www;
        pLoadData.theAssetBundle = www.assetBundle;
        // Dictionary.Add throws if the name is already registered.
        m_DownLoads.Add(Name, pLoadData);

    }


    public AssetBundle GetDownLoad(string Name, string URL, int Version)
    {
        DownLoadData pLoadData = null;
        if (m_DownLoads.ContainsKey(Name))
        {
            pLoadData = m_DownLoads[Name];
        }
        else
        {
            // For an unknown name this only asks Project2App to start the download; pLoadData
            // stays null, so the first call returns null and later calls find the entry.
            Project2App.instance.DownloadAssertBundle(this, Name, URL, Version, pLoadData);
        }

        if (pLoadData == null)
        {
            return null;
        }

        // Failure persists: once flagged, the entry keeps returning null until ReleaseAsset
        // removes it.
        if (pLoadData.bFaild == true)
        {
            return null;
        }

        if (pLoadData.bSuccess == true)
        {
            return pLoadData.theAssetBundle;
        }

        // assetBundle is not read before the request is done, so an unfinished download just
        // reports null.
        if (pLoadData.www.isDone == false)
        {
            return null;
        }

        // A finished request with no bundle counts as failed, and its error text is logged only
        // when it is non-empty.
        if (pLoadData.www.assetBundle == null)
        {
            if (pLoadData.www.error != null && pLoadData.www.error.Length > 0)
            {
                Debug.LogWarning("下載[" + URL + "]失敗,原因:" + pLoadData.www.error);
            }
            pLoadData.bFaild = true;
            return null;
        }

        pLoadData.theAssetBundle = pLoadData.www.assetBundle;

        if (pLoadData.bSuccess != true)
        {
            ZalleNo.Log(MsgLv.ENUM_DBF, "下載[" + URL + "] 成功.");
            pLoadData.bSuccess = true;
        }

        return pLoadData.theAssetBundle;
    }

    public AssetBundle GetDownLoad_ByIAssetElement(IAssetElement AssetElemt)
    {
        return GetDownLoad(AssetElemt.GetName(), AssetElemt.GetAssetPath(), AssetElemt.GetAssetVersionInt());
    }

    /// <summary>
    /// Returns null both when the bundle is not ready and when its mainAsset is not a T.
    /// </summary>
    public T GetDownLoadT_ByIAssetElement<T>(IAssetElement AssetElemt) where T : UnityEngine.Object
    {
        AssetBundle ab = GetDownLoad_ByIAssetElement(AssetElemt);
        if (ab == null)
            return null;

        if (ab.mainAsset is T)
        {
            return ab.mainAsset as T;
        }

        return null;
    }


    /// <summary>
    /// Returns true once the bundle has loaded; the bundle itself is not returned.
    /// </summary>
    public bool GetDownLoadScene_ByIAssetElement(IAssetElement AssetElemt)
    {
        return (GetDownLoad_ByIAssetElement(AssetElemt)!=null);        
    }

    public WWW GetWWW(string Name)
    {
        if (m_DownLoads.ContainsKey(Name) == false)
            return null;

        return m_DownLoads[Name].www;

    }

    public void ReleaseAsset(string Name)
    {
        if (m_DownLoads.ContainsKey(Name) == false)
            return;

        DownLoadData pLoadData = m_DownLoads[Name];

        if (pLoadData.theAssetBundle != null)
        {
            // Unload(false) frees the bundle's data while objects already loaded from it stay
            // alive.
            pLoadData.theAssetBundle.Unload(false);
			
            Resources.UnloadAsset(pLoadData.theAssetBundle);
            pLoadData.theAssetBundle = null;

        }

        // Removing the entry lets a later GetDownLoad start a fresh download for this name.
        m_DownLoads.Remove(Name);

    }
}
