/*
 * Defines a common way to store asset elements, look them up by ID and pick the concrete element
 * type for each entry. IResourceDB declares the query and listing operations. TResourceDB keeps
 * the elements in a dictionary that exists only between InitDB and ResetDB. CreateResource,
 * AddResource and ResourceTools.Add choose between an in-resource type R and an asset-bundle type
 * A. A bundle element is kept only when the entry is not packaged in resources or its bundle
 * version is newer than the pack time.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

// 查詢條件
public class ResourceQuery
{
    /// <summary>
    /// Matched exactly against the database keys; GetResource rejects a null value with a warning.
    /// </summary>
    public string ID;
      
    public ResourceQuery()
    {

    }

    public ResourceQuery(string ID)
    {
        this.ID = ID;
    }

}

// 使用任何同一種介面存取各種資源資料庫的方法, 先定義查詢用的基底類別
public abstract class IResourceDB
    {
        public abstract bool InitDB(ENUM_ResourceType RType);

        //重置資料
        public abstract void ResetDB();

        public abstract IAssetElement GetResource(ResourceQuery Query);

        // 取得所有需要重新下載的資料.
        public abstract void GetNeedReDownLoadAsset(List<IAssetElement> pList);

        // 取得所有場景資料
        public abstract void GetPreLoadAsset(List<IAssetElement> pList);

        // 取得PreLoadAsset的數量 
        public abstract int GetPreLoadAssetSize();

        public IResourceDB()
        {

        }

        // 放掉所有Assetbundle
        public virtual void ReleaseAssetBundle()
        {
            Debug.LogWarning("子類叨別沒有實作");
        }

        public T CreateResource<T, R, A>(ENUM_ResourceType RType, bool bInResource, int ResourcePackTime, string ResourceName)
            where T : IAssetElement
            where R : IAssetElement, new()
            where A : IAssetElement, new()
        {

            bool bCreateInResource = false;

            // InResource always yields R; every other type starts from an A.
            if (RType == ENUM_ResourceType.InResource)
            {
                bCreateInResource = true;
            }
            else
            {
                A Resource = new A();
                // The version compared below is the one this A holds after SetName.
                Resource.SetName(ResourceName);               

                if (bInResource == false)
                {                 
                    return Resource as T;
                }
                else
                {
                    // Version 5 with pack time 3 keeps the bundle element; version 3 or lower
                    // falls back to R and the A is dropped.
                    if (Resource.GetAssetVersionInt() > ResourcePackTime)
                    {
                    
                        return Resource as T;
                    }

                    bCreateInResource = true;
                }

            }

            if (bCreateInResource == true)
            {             
                R ResourceOut = new R();
                ResourceOut.SetName(ResourceName);                
                return ResourceOut as T;
            }

            return null;
        }




        /// <summary>
        /// Chooses by RType alone, without comparing versions; Dictionary.Add throws on a duplicate
        /// ID.
        /// </summary>
        public void AddResource<T, R, A>(ENUM_ResourceType RType, string ID, Dictionary<string, T> ResourceDB)
            where T : IAssetElement
            where R : IAssetElement, new()
            where A : IAssetElement, new()
        {
            if (RType == ENUM_ResourceType.InResource)
            {
                R Resource = new R();
                Resource.SetName(ID);
                ResourceDB.Add(ID, Resource as T);
            }
            else
            {
                A Resource = new A();
                Resource.SetName(ID);
                ResourceDB.Add(ID, Resource as T);
            }
        
        }


}


public abstract class TResourceDB<T> : IResourceDB where T : IAssetElement
{
    protected Dictionary<string, T> m_DB;

    /// <summary>
    /// Returns false and keeps the existing data when already initialized; after ResetDB it can
    /// create a fresh dictionary.
    /// </summary>
    public override bool InitDB(ENUM_ResourceType RType)
    {
        if (m_DB != null)
            return false;

      
        m_DB = new Dictionary<string, T>();
        

        return true;
    }

    public override void ResetDB()
    {
        if (m_DB != null)
        {
            m_DB.Clear();
            // With the dictionary set to null, later queries warn until InitDB runs again.
            m_DB = null;
        }
    }

    public override IAssetElement GetResource(ResourceQuery Query)
    {
        if (m_DB == null)
        {
            Debug.LogWarning("GetResource:資源的DB沒有被初始過");
            return null;
        }

        if (Query == null)
        {
            Debug.LogWarning("查詢條件是空的");
            return null;
        }

        if (Query.ID == null)
        {
            Debug.LogWarning("查詢條件的ID是空的");
            return null;
        }

        // An unknown ID returns null without a warning, unlike the checks above.
        if (m_DB.ContainsKey(Query.ID))
        {
            return m_DB[Query.ID];
        }

        return null;
    }

    // 取得所有需要重新下載的資料.
    public override void GetNeedReDownLoadAsset(List<IAssetElement> pList)
    {
        if (m_DB == null)
        {
            Debug.LogWarning("GetNeedReDownLoadAsset:資源的DB沒有被初始過");
            return;
        }

        foreach (T Value in m_DB.Values)
        {
            IAssetElement element = Value;

	     
            if (element.NeedDownLoadFromServer() == true)
	    {                
                pList.Add(element);
	    }
        }

	
    }

    /// <summary>
    /// Collects the elements stored as asset bundles; GetPreLoadAssetSize counts with the same
    /// test, so the two always agree.
    /// </summary>
    public override void GetPreLoadAsset(List<IAssetElement> pList)
    {
        foreach (T Value in m_DB.Values)
        {
            IAssetElement element = Value;
            if (element.GetAssetLocation() == ENUM_AssetLocation.AssetBundle)
            {
                pList.Add(element);
            }
        }
    }

    public override int GetPreLoadAssetSize()
    {
        int Count = 0;
        foreach (T Value in m_DB.Values)
        {
            if (Value.GetAssetLocation() == ENUM_AssetLocation.AssetBundle)
            {
                Count++;
            }
        }

        return Count;
    }
};


//-----------------------------------------------------------------------------------------------------------------
public class ResourceTools
    {
    /// <summary>
    /// Makes the same choice as CreateResource, but adds the chosen element to ResourceDB under ID;
    /// a duplicate ID makes Dictionary.Add throw.
    /// </summary>
    public void Add<T, R, A>(ENUM_ResourceType RType, string ID, bool bInResource, int ResourcePackTime, Dictionary<string, T> ResourceDB)
        where T : IAssetElement
        where R : IAssetElement, new()
        where A : IAssetElement, new()
    {


        bool bInResourceXX = false;

        if (RType == ENUM_ResourceType.InResource)
        {
            bInResourceXX = true;
        }
        else
        {
            A Resource = new A();
            Resource.SetName(ID);

            if (bInResource == false)
            {
                
                ResourceDB.Add(ID, Resource as T);
            }
            else
            {
                if (Resource.GetAssetVersionInt() > ResourcePackTime)
                {
                 
                    ResourceDB.Add(ID, Resource as T);
                }
                else
                    bInResourceXX = true;
            }

        }

        if (bInResourceXX == true)
        {
            R Resource = new R();
            Resource.SetName(ID);
            ResourceDB.Add(ID, Resource as T);
        }
    }
}
