/*
 * Keeps two lists of inactive tourist objects, one for each prefab, built by Init from the agent
 * manager's preloaded prefabs and parented under its tourist container. Each getter returns the
 * first entry that is not active in the hierarchy. The caller activates it, so that object is not
 * handed out again until it is deactivated. Init must run before either getter, because the lists
 * are created there.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using DG.Tweening.Core;

public class TouristPool : MonoBehaviour
{
	protected static TouristPool _instance;

	public int pooledAmount = 3;
	public bool willGrow = true;
	
	public GameObject pooledTouristMan;
	public GameObject pooledTouristWoman;

	List<GameObject> pooledTouristMans;
	List<GameObject> pooledTouristWomans;

	public static TouristPool instance { get { return _instance; } }

	void Awake()
	{
		// Whichever pool wakes last becomes the shared instance.
		_instance = this;
	}

	public void Init()
	{
		// The capacity of 3 is only a starting size: the loops add pooledAmount objects, so a
		// value of 5 makes each list grow to 5.
		pooledTouristMans = new List<GameObject>(3);
		pooledTouristWomans = new List<GameObject>(3);

		for (int i = 0; i < pooledAmount; i++)
		{
			GameObject obj = Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8000000_TouristMan"]);
			obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			obj.SetActive(false);
			// AttachUI runs once for each created object, not each time it is handed out.
			obj.GetComponent<Tourist>().AttachUI();
			pooledTouristMans.Add(obj);
		}

		for (int i = 0; i < pooledAmount; i++)
		{
			GameObject obj = Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8001000_TouristWoman"]);
			obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			obj.SetActive(false);
			obj.GetComponent<Tourist>().AttachUI();
			pooledTouristWomans.Add(obj);
		}
	}

	public GameObject GetPooledTouristMan()
	{
		for (int i = 0; i < pooledTouristMans.Count; i++)
		{
			if (!pooledTouristMans[i].activeInHierarchy)
			{
				return pooledTouristMans[i];
			}
		}

		// If every entry is active and willGrow is set, a new object is added and returned still
		// inactive; otherwise the caller gets null.
		if (willGrow)
		{
			GameObject obj = Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8000000_TouristMan"]);
			obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			obj.SetActive(false);
			obj.GetComponent<Tourist>().AttachUI();
			pooledTouristMans.Add(obj);
			return obj;
		}
		return null;
	}
	
	public GameObject GetPooledTouristWoman()
	{
		for (int i = 0; i < pooledTouristWomans.Count; i++)
		{
			if (!pooledTouristWomans[i].activeInHierarchy)
			{
				return pooledTouristWomans[i];
			}
		}
		
		// Same growth rule as for men, using the woman prefab.
		if (willGrow)
		{
			GameObject obj = Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8001000_TouristWoman"]);
			obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			obj.SetActive(false);
			obj.GetComponent<Tourist>().AttachUI();
			pooledTouristWomans.Add(obj);
			return obj;
		}
		return null;
	}
}
