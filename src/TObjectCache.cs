/*
 * Caches objects created from asset elements under a name and parents each cached GameObject
 * beneath one shared root. The root is created on first need and renamed after each addition to
 * show the cache name, the number of objects parented and the cache size. Clear destroys the root
 * with everything under it and empties the cache.
 */
using UnityEngine;
using System.Collections.Generic;




public class TObjectCache<T> where T : Object 
{
	string				m_Name;
	Dictionary<string,T> m_GameObjectCache = new Dictionary<string,T>();
	GameObject			m_RootObj;
	int					m_Count;
	

	public TObjectCache( string Name )
	{
		m_Name = Name;
	}
	

	public void Clear() {
		m_GameObjectCache.Clear();
		if (m_RootObj != null) {
			Object.Destroy(m_RootObj);
		}
		m_RootObj = null;
		m_Count = 0;
	}
	public T GetObjectFromCache(string Name, IAssetElement pAsset, bool bShowNotLoadMessage = true )
	{
        T CompName = default(T);

		if( m_GameObjectCache.ContainsKey(Name) ) {
			CompName = m_GameObjectCache[Name];
		}
		else {
			// An uncached, unloaded asset returns null, and the warning is suppressed when
			// bShowNotLoadMessage is false.
			if (false == pAsset.IsLoaded())
            {
                if (bShowNotLoadMessage)
                {
                    Debug.LogWarning("角色[" + pAsset.GetName() + "]還未載入");
                }
				return default(T);
			}


            CompName = pAsset.CreateGameObjectFromAssetAndRelease() as T;

            if (CompName == null) {
				Debug.LogWarning( "資源["+Name+"]無法載入" );
				return default(T);
			}
			
			m_GameObjectCache.Add( Name, CompName);

			AddRoot (CompName as GameObject);
	    }
		
		if (CompName == null)
			Debug.LogWarning ("暫存器中無法取得[" + Name + "]的元件");
		return CompName;

	}

	public bool AddObjectToCache(string Name, IAssetElement pAsset)
	{
		if( ! pAsset.IsLoaded() ) {
			return false;
		}


		if( m_GameObjectCache.ContainsKey(Name) ) {
			return true;
		}


        T CompPrefab = pAsset.CreateGameObjectFromAssetAndRelease() as T;


		if( CompPrefab == null ) {
			Debug.LogWarning( "資源[" + Name + "]無法產生 " );
			return false;
		}


        GameObject Obj = CompPrefab as GameObject;
        if (Obj != null)
        {
            // Prefabs added here are deactivated, unlike objects created by GetObjectFromCache.
            Obj.SetActive(false);
        }

        m_GameObjectCache.Add(Name, CompPrefab);

		AddRoot (CompPrefab as GameObject);

		return true;
	}

	public void AddRoot( GameObject NewObj ) {
		if (NewObj == null)
			return;

		if (m_RootObj == null) {
			m_RootObj= new GameObject();
		}
		// Saves and restores the local position so the object keeps its own offset once it sits
		// under the root.
		Vector3 vecOldPos = NewObj.transform.localPosition;
		NewObj.transform.parent = m_RootObj.transform;
		NewObj.transform.localPosition = Vector3.zero;
		NewObj.transform.localPosition += vecOldPos;

		m_Count ++;
		// For a cache named Fx holding three GameObjects the root reads Fx[3,3]. Non-GameObject
		// entries return early above, so they raise only the second number.
		m_RootObj.gameObject.name = string.Format ("{0}[{1},{2}]", m_Name, m_Count, m_GameObjectCache.Count);
	}
}
