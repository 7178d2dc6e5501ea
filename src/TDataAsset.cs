/*
 * Fetches an object of type T either from Resources or from an asset bundle, as chosen by
 * m_emAssetLocation. SetName, IsLoaded and Release each dispatch on that location, so the location
 * has to be set before SetName is called. IsLoaded also does the loading: for bundles it is meant
 * to be polled until it returns true, and it caches the asset in m_GameObjectAsset. Bundles are
 * fetched through one static AssetBundleLoader per closed generic type. Releasing an element
 * unloads its bundle from that loader.
 */
using UnityEngine;


// 共用D破壞(繼承自IGameResourceType) , T再利用(繼承UnityEngine.Object)時會使用
public class TDataAsset<D,T> : IAssetElement where D : IGameResourceType where T : UnityEngine.Object
{
    protected T m_GameObjectAsset;                        // 欲Load的Asset
    protected string m_DebugClassName = "TDataAsset<T>";

    // 假如是子類別的變數想要放在靜態內，但使用子類別的靜態變數會被綁在一起。
    // 假設T是一個play的基類型,現在宣告出兩個不同的的class,一個是繼承於play的stage,一個是繼承於play的battle,假如使用play的靜態變數會使stage和battle會同一個,但stage和battle各自宣告靜態變數即可避免。  
    // ex stage : play{
    // public static string test; 
    // }
    protected static AssetBundleLoader m_AssetBundleLoader = new AssetBundleLoader();
    protected static string m_ResourceRoot = "";

    // 已經讀入了
    public override bool IsLoaded()
    {
        switch (m_emAssetLocation)
        {
            case ENUM_AssetLocation.Resource:
                return Resource_IsLoaded();
            case ENUM_AssetLocation.AssetBundle:
                return AssetBundle_IsLoaded();
        }

        // Locations other than Resource and AssetBundle never load.
        Debug.LogWarning(m_DebugClassName + ".IsLoaded:沒有針對[" + m_emAssetLocation + "]設計");

        return false;

    }

    // 放資源         
    public override void Release()
    {
        switch (m_emAssetLocation)
        {
            case ENUM_AssetLocation.Resource:
                Resource_Release();
                break;
            case ENUM_AssetLocation.AssetBundle:
                AssetBundle_Release();
                break;
            default:
                Debug.LogWarning(m_DebugClassName + ".IsLoaded:沒有針對[" + m_emAssetLocation + "]設計");
                break;
        }

    }

    //快取GameObejct
    public T GetGameObjectAsset()
    {
        return m_GameObjectAsset;
    }

    public override Object CreateGameObjectFromAssetAndRelease()
    {
        if (m_GameObjectAsset == null)
        {
            Debug.LogWarning(m_DebugClassName + ".CreateGameObjectAssetAndRelease:資源還沒有取得");
            return null;
        }

        // Instantiated before Release, because Release clears the cached asset.
        Object NewObj = Object.Instantiate(m_GameObjectAsset);

        Release();
        return NewObj;
    }

    public override void SetName(string Name)
    {
        switch (m_emAssetLocation)
        {
            case ENUM_AssetLocation.Resource:
                Resource_SetName(Name);
                break;
            case ENUM_AssetLocation.AssetBundle:
                AssetBundle_SetName(Name);
                break;
            default:
                Debug.LogWarning(m_DebugClassName + ".SetName:設定Name[" + Name + "]沒有針對[" + m_emAssetLocation + "]設計");
                break;
        }
    }

    // 從Resouce matrialPath裡無副檔名的路徑取得Prefab
    protected void Resource_SetName(string Name)
    {
        m_Name = Name;
        // m_ResourceRoot is empty here, so the path equals the name, taken relative to a Resources
        // folder.
        m_GameObjectAssetPath = m_ResourceRoot + Name;
    }


    public bool Resource_IsLoaded()
    {
        if (m_GameObjectAsset != null)
            return true;

        // Loads synchronously; a missing asset logs a warning and is tried again on the next call.
        m_GameObjectAsset = Resources.Load(m_GameObjectAssetPath, typeof(T)) as T;

        if (m_GameObjectAsset == null)
        {
            Debug.LogWarning(m_DebugClassName + "指定的料件不存在:" + m_GameObjectAssetPath);
            
            return false;
        }

        return true;

    }

    protected void Resource_Release()
    {
        m_GameObjectAsset = null;
    }


    public static void AddDataToAssetBundleLoader(string name, WWW www)
    {
        m_AssetBundleLoader.AddNewData_ForDownLoadSuccess(name, www);
    }

    #region 下載相關

    // 設定對應的檔案
    protected void AssetBundle_SetName(string Name)
    {
        m_Name = Name;
        GetAssetBundleInfo_FromResourcePath(Name, m_DebugClassName, 0);        
    }


    protected bool AssetBundle_IsLoaded()
    {
        // Without a download path the loader is never asked.
        if (CheckAssetPath(m_DebugClassName) == false)
            return false;        

        if (m_GameObjectAsset == null)
        {
            // Each call polls the loader; the first call for this name asks Project2App to start
            // the download and returns null.
            m_GameObjectAsset = m_AssetBundleLoader.GetDownLoadT_ByIAssetElement<T>(this);            
        }
        
        
        if (m_GameObjectAsset != null)
        {   
            return true;            
        }

        return false;
    }


    protected void AssetBundle_Release()
    {
        m_GameObjectAsset = null;
        // Unloads the bundle and removes its entry, so loading again downloads anew.
        m_AssetBundleLoader.ReleaseAsset(GetName());
        
    }
    #endregion

    public void SetGameObjectAsset(Object myObject)
    {
        // Anything that is not a T leaves the cached asset null.
        m_GameObjectAsset = myObject as T;
    }

    public void DestroyGameObjectAsset()
    {
        switch (m_emAssetLocation)
        {            
            case ENUM_AssetLocation.AssetBundle:
                // allowDestroyingAssets is true because the object comes from a bundle as an asset
                // rather than a scene instance; for the Resource location only the reference is
                // dropped.
                GameObject.DestroyImmediate(m_GameObjectAsset, true);
                break;
        }
        m_GameObjectAsset = null;
    }     

    
}
