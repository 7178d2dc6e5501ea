/*
 * Serves as the base type for one game asset. It holds the asset's name, download path, version,
 * storage location and a needs-download flag. Loading, naming and release are left to subclasses,
 * and any override they leave out only logs a warning. Subclasses fill in the path and version
 * through GetAssetBundleInfo_FromResourcePath. That method also compares against the version saved
 * in PlayerPrefs to decide whether the asset must be fetched from the server again.
 */
using UnityEngine;

public class IAssetElement
{
    protected string m_Name;                                 // 在資料庫裡面的ID
    protected string m_GameObjectAssetPath;                 // 拿來下載的路徑檔名
    protected int m_GameObjectAssetVersion;                   // 檔案的版本編號                
    protected bool m_bDownLoadFromServer;                   // 進來時要不要從網路下載   (補下載用?)    
    protected ENUM_AssetLocation m_emAssetLocation;         // 從資源檔或者是外部的AssetBundle取回        
        
    public IAssetElement()
        {

        }

    // 設定Name
    public virtual void SetName(string Name)
    {
        Debug.LogWarning("IAssetElement的子類型沒有實作SetName");
    }

    public virtual string GetGameResourceName()
    {
        Debug.LogWarning("IAssetElement的子類型沒有實作GetGameResourceName");
        return "";
    }


    // 是不可以Load   
    public virtual bool IsLoaded()
    {
        Debug.LogWarning("IAssetElement的子類型沒有實作IsLoaded");
        return false;
    }

    // 資源是Assetbundel,可以拿來當樣版做CreateGameObjectFromAsset
    public virtual Object CreateGameObjectFromAssetAndRelease()
    {
        Debug.LogWarning("IAssetElement的子類型沒有實作CreateGameObjectFromAssetAndRelease");
        return null;
    }

    // 放資源
    public virtual void Release()
    {
        Debug.LogWarning("IAssetElement的子類型沒有實作Release");
    }

    //外部呼叫

    public string GetName()
    {
        return m_Name;
    }

    public int GetAssetVersionInt()
    {
        return m_GameObjectAssetVersion;
    }

    public string GetAssetPath()
    {
        return m_GameObjectAssetPath;
    }

    public virtual ENUM_AssetLocation GetAssetLocation()
    {
        return m_emAssetLocation;
    }

    public bool NeedDownLoadFromServer()
    {
        return m_bDownLoadFromServer;
    }

    public void SetNeedDownLoadFromServer(bool bValue)
    {
        m_bDownLoadFromServer = bValue;
    }

    //-----------------------------------------------------------------------------------------------------------------

    #region
    protected void GetAssetBundleInfo_FromResourcePath(string Name, string DebugInfo, int Type = 0)
    {
        // Name "Hero" with Type 0 becomes "hero.assetbundle"; any nonzero Type gives
        // "hero.unity3d".
        Name = Name.ToLower();

        if (Type == 0)
            Name = Name + ".assetbundle";
        else
            Name = Name + ".unity3d";

        string ResourceGameName = GetGameResourceName();

        // Path and version are looked up by the subclass's game resource name together with the
        // file name.
        m_GameObjectAssetPath = ResourceWebPathMgr.GetPath(ResourceGameName, Name);
        m_GameObjectAssetVersion = ResourceWebPathMgr.GetVersionInt(ResourceGameName, Name);

        if (m_GameObjectAssetPath == null || m_GameObjectAssetPath.Length == 0)
        {
            Debug.LogWarning("在" + DebugInfo + "中無法取得[" + Name + "]在ResourceWebPathMgr資源[" + ResourceGameName + "]中對應的目錄");
        }

        // Must run after the path is set, because the path is the PlayerPrefs key it reads.
        CheckReloadFromServer();
    }

    // 檢查AssetPath
    protected bool CheckAssetPath(string DebugInfo)
    {
        if (m_GameObjectAssetPath == null || m_GameObjectAssetPath.Length == 0)
        {
            Debug.LogWarning(DebugInfo + ".IsLoad->資源[" + m_Name + "]沒有對應的網路位址");
            return false;
        }
        
        return true;        
    }
    #endregion


    private void CheckReloadFromServer() // 要在GetAssetBundleInfo_FromResourcePath後才取得網址
    {
        // A missing key gives 0. Stored 2 against version 3 logs and sets the flag; stored 0 sets
        // the flag without logging; stored 3 or more leaves the flag alone.
        int iLocalVersion = PlayerPrefs.GetInt(m_GameObjectAssetPath, 0);
        
        if (iLocalVersion < m_GameObjectAssetVersion)
        {
                  
            if (iLocalVersion > 0)
                Debug.Log("資源[" + m_GameObjectAssetPath + "]需重新下載version[" + m_GameObjectAssetVersion + "]");

            // Only ever sets the flag; nothing here clears it once it is true.
            SetNeedDownLoadFromServer(true);
        }
    }


}
