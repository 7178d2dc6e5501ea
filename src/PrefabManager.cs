/*
 * Loads prefabs from Resources by path and keeps each one in a dictionary, so later Load or
 * Instantiate calls for the same path reuse the stored object. Entries stay until ClearAllPrefab
 * empties the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabManager : Singleton<PrefabManager>
{
    /// <summary>
    /// 實體化
    /// </summary>
    public GameObject Instantiate(string path)
    {
        return GameObject.Instantiate(Load(path));
    }

    /// <summary>
    /// 從資源搜尋出可用的prefab物件
    /// </summary>
    /// <param name="path">該 prefab 的資源路徑</param>
    public GameObject Load(string path)
    {
        if ( m_ResourcesPrefabDic.ContainsKey(path) )
        {
            return m_ResourcesPrefabDic[path];
        }

        else
        {
            // A missing asset is logged and returns null without being stored, so a later call for
            // the same path asks Resources again.
            if (Resources.Load(path) != null)
            {
                // If the asset is not a GameObject, the as cast yields null, and that null is
                // stored and returned for the path from then on.
                var prefab = Resources.Load(path) as GameObject;
                m_ResourcesPrefabDic.Add(path, prefab);
                return prefab;
            }
            else
            {
                Debug.LogError(string.Format("錯誤 !!  {0}， 此路徑找不到該物件", path));
                return null;
            }

        }
    }

    public T Load<T>(string path) where T : MonoBehaviour
    {
        GameObject obj = Load(path);

        // A null from Load is passed straight on; otherwise GetComponent returns null when the
        // object has no T component.
        if(obj == null)
            return null;

        T retValue = obj.GetComponent<T>();
        return retValue;
    }

    /// <summary>
    /// 顯示管理器的記憶體內的Prefab
    /// </summary>
    public void ShowAllPrefab()
    {
        Debug.Log("---目前Prefab管理器記憶體中的有---");
        foreach(string key in m_ResourcesPrefabDic.Keys)
        {
            Debug.Log(key);
        }
    }

    /// <summary>
    /// 清除管理器的記憶體內的Prefab
    /// </summary>
    public void ClearAllPrefab()
    {
        m_ResourcesPrefabDic.Clear();
    }

    /// <summary>
    /// 記錄從Resource 讀取的 Prefab 。
    /// Key -> Prefab備案的路徑。Value -> Prefab。
    /// </summary>
    Dictionary<string, GameObject> m_ResourcesPrefabDic = new Dictionary<string, GameObject>();
}
