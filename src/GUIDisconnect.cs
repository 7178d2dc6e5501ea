using UnityEngine;

/// <summary>
/// Exposes the most recently awakened instance; stays null until some GUIDisconnect has run Awake.
/// </summary>
public class GUIDisconnect : MonoBehaviour
{
	protected static GUIDisconnect _instance = null;
	public GameObject m_MiddleCenterAnchor = null;
	
	public static GUIDisconnect instance
	{
		get
		{
			return _instance; 
		}
	}
	
	protected virtual void Awake()
	{
		_instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Registers the scene object named "tk2dCamera" as the GUI camera, so that object must
		// already exist when Start runs.
		Project2App.instance.mit2DSystem.SetGUICamera(GameObject.Find("tk2dCamera"));
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
